// Stand-in for Unity's engine (UnityEngine): Application, Screen, SystemInfo, Debug, LayerMask, audio, Collider2D, WWW, AndroidJavaObject, attributes. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese, ChineseSimplified, ChineseTraditional, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Unknown
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string dataPath { get; internal set; } = Environment.CurrentDirectory;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only LAN or no network is reported here, whereas Unity also gives
        /// ReachableViaCarrierDataNetwork on a mobile data connection.
        /// </summary>
        public static NetworkReachability internetReachability =>
            Host.NetworkReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        // From CultureInfo.CurrentUICulture: zh-Hant/TW/HK/MO → ChineseTraditional, other zh → ChineseSimplified.
        public static SystemLanguage systemLanguage
        {
            get
            {
                var c = CultureInfo.CurrentUICulture;
                return c.TwoLetterISOLanguageName switch
                {
                    "zh" => c.Name.Contains("Hant") || c.Name is "zh-TW" or "zh-HK" or "zh-MO" ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified,
                    "en" or "iv" => SystemLanguage.English,
                    "fr" => SystemLanguage.French,
                    "de" => SystemLanguage.German,
                    "it" => SystemLanguage.Italian,
                    "ja" => SystemLanguage.Japanese,
                    "ko" => SystemLanguage.Korean,
                    "pt" => SystemLanguage.Portuguese,
                    "ru" => SystemLanguage.Russian,
                    "es" => SystemLanguage.Spanish,
                    _ => SystemLanguage.Unknown,
                };
            }
        }

        /// <summary>
        /// Prints the URL instead of opening it in the default browser as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed value in this stub, whereas Unity returns the device's own model name.
        /// </summary>
        public static string deviceModel => "PC";
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// Only prints the name, whereas Unity saves a PNG of the screen to that file.
        /// </summary>
        public static void CaptureScreenshot(string filename) => Console.WriteLine("CaptureScreenshot: " + filename);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception exception) => Host.Fail(exception);
    }

    public struct LayerMask
    {
        /// <summary>
        /// A fixed table in this stub, whereas Unity reads layer names from the project's tag and
        /// layer settings; an unknown name gives -1 in both.
        /// </summary>
        public static int NameToLayer(string layerName) => layerName switch
        {
            "Default" => 0, "TransparentFX" => 1, "Ignore Raycast" => 2, "Water" => 4, "UI" => 5, "Pet" => 8, _ => -1,
        };
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public class AudioClip : Object
    {
        public AudioClip() { }
        public AudioClip(string name) => this.name = name;
    }

    // No sound device: playing only changes state.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, unlike Unity, where it turns false when a non-looping
        /// clip reaches its end.
        /// </summary>
        public void Play() => isPlaying = clip is not null;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// An empty body here, whereas Unity plays the clip once, scaled by volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
    }

    // A circle for the 2D trigger pass (see Host).
    public class Collider2D : Behaviour
    {
        public float radius;
    }

    // A real HTTP GET in the background. The client follows HttpClient.DefaultProxy at each request.
    // While Host.NetworkReachable is false it fails at once, as with no network. Dispose has nothing
    // to release here.
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new(new SocketsHttpHandler { Proxy = new DefaultProxyRelay(), UseProxy = true });
        volatile bool done;

        public WWW(string url)
        {
            this.url = url;
            if (Host.NetworkReachable) Task.Run(Fetch);
            else { error = "Cannot resolve destination host"; done = true; }
        }

        public string url { get; }
        public bool isDone => done;
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = Array.Empty<byte>();
        public string text => Encoding.UTF8.GetString(bytes);

        async Task Fetch()
        {
            try
            {
                using var response = await client.GetAsync(url).ConfigureAwait(false);
                bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) error = $"{(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception e) { error = e.Message; }
            done = true;
        }

        public void Dispose() { }

        sealed class DefaultProxyRelay : IWebProxy
        {
            public ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri destination) => HttpClient.DefaultProxy.GetProxy(destination);
            public bool IsBypassed(Uri host) => HttpClient.DefaultProxy.IsBypassed(host);
        }
    }

    // The Java side: one instance per class name per Host.Reset, a C# class of that full name in
    // this (Stubs) assembly; Call invokes its public method of that name and argument count.
    public class AndroidJavaObject : IDisposable
    {
        internal static readonly Dictionary<string, object> instances = new();
        readonly object target;

        public AndroidJavaObject(string className, params object[] args)
        {
            if (instances.TryGetValue(className, out target)) return;
            var type = typeof(AndroidJavaObject).Assembly.GetType(className)
                ?? throw new InvalidOperationException("java.lang.ClassNotFoundException: " + className);
            instances[className] = target = Activator.CreateInstance(type, args);
        }

        public void Call(string methodName, params object[] args) => Invoke(methodName, args);

        public T Call<T>(string methodName, params object[] args)
        {
            var r = Invoke(methodName, args);
            return r is null ? default : r is T t ? t : (T)Convert.ChangeType(r, typeof(T), CultureInfo.InvariantCulture);
        }

        object Invoke(string name, object[] args)
        {
            args ??= new object[] { null };
            var m = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length)
                ?? throw new InvalidOperationException($"java.lang.NoSuchMethodError: {target.GetType().FullName}.{name} with {args.Length} argument(s)");
            var ps = m.GetParameters();
            var converted = args.Select((a, i) => a is null || ps[i].ParameterType.IsInstanceOfType(a) ? a
                : Convert.ChangeType(a, ps[i].ParameterType, CultureInfo.InvariantCulture)).ToArray();
            try { return m.Invoke(m.IsStatic ? null : target, converted); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        public void Dispose() { }
    }
}
