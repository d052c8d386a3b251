// Stand-in for Unity's engine (UnityEngine): MonoBehaviour, messages found by reflection, coroutines and their yield instructions. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Scheduler.Start(this, routine, null, null);

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Messages.Find(GetType(), methodName, 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
                return null;
            }
            return Scheduler.Start(this, (IEnumerator)m.Invoke(this, null), methodName, null);
        }

        public void StopCoroutine(string methodName) => Scheduler.Stop(c => ReferenceEquals(c.owner, this) && c.name == methodName);
        public void StopCoroutine(IEnumerator routine) => Scheduler.Stop(c => ReferenceEquals(c.owner, this) && ReferenceEquals(c.routine, routine));
        public void StopCoroutine(Coroutine routine) => Scheduler.Stop(c => ReferenceEquals(c.owner, this) && ReferenceEquals(c, routine));

        public static void print(object message) => Debug.Log(message);
    }

    // Unity's messages: methods of any access, declared on the behaviour's class or its bases below MonoBehaviour.
    static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new();

        internal static MethodInfo Find(Type type, string name, int argc)
        {
            if (cache.TryGetValue((type, name, argc), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length == argc);
            return cache[(type, name, argc)] = m;
        }

        internal static bool Call(MonoBehaviour target, string name, params object[] args)
        {
            var m = Find(target.GetType(), name, args.Length);
            if (m == null) return false;
            Invoke(target, m, args);
            return true;
        }

        static void Invoke(MonoBehaviour target, MethodInfo m, object[] args)
        {
            try
            {
                if (m.Invoke(target, args) is IEnumerator routine) target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Host.Fail(e.InnerException); }
            catch (Exception e) { Host.Fail(e); }
        }

        // To every behaviour of an active object; a value-less message may take one (null) argument and vice versa.
        internal static void Send(GameObject g, string name, object value)
        {
            if (!g.activeInHierarchy) return;
            bool received = false;
            foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
            {
                var type = b.GetType();
                var m = Find(type, name, value == null ? 0 : 1) ?? Find(type, name, value == null ? 1 : 0);
                if (m == null) continue;
                received = true;
                Invoke(b, m, m.GetParameters().Length == 0 ? Array.Empty<object>() : new[] { value });
            }
            if (!received) Debug.LogError($"SendMessage {name} has no receiver!");
        }

        internal static void SendAll(GameObject g, string name, params object[] args)
        {
            if (g.destroyed || !g.activeInHierarchy) return;
            foreach (var b in g.components.OfType<MonoBehaviour>().ToArray()) Call(b, name, args);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // Measured on Time.time like WaitForSeconds: the stand-in has no time scale.
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) => seconds = time;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string name;
        internal IEnumerator routine;
        internal Action onDone;
        internal bool done, endOfFrame;
        internal int frame;
        internal double until;
        internal object waitOn;
        internal Coroutine() { }
    }

    // Scene loading by LoadSceneAsync: progress climbs by 0.3 a frame to 0.9, then the scene is
    // activated at the end of the first frame that finds allowSceneActivation true.
    public class AsyncOperation : YieldInstruction
    {
        internal readonly int scene;
        internal AsyncOperation(int scene) => this.scene = scene;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    static class Scheduler
    {
        static readonly List<Coroutine> running = new();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name, Action onDone)
        {
            // Unity throws a NullReferenceException with the message "routine is null" to the
            // caller of StartCoroutine. This stub passes the exception to Host.Fail instead,
            // returns null and lets the caller go on.
            if (routine == null) { Host.Fail(new NullReferenceException("routine is null")); return null; }
            if (owner is not null && (!owner || !owner.gameObject.activeInHierarchy))
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, name = name, onDone = onDone };
            running.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Host.Fail(e); c.done = true; return; }
            if (c.done) return;
            if (!more)
            {
                c.done = true;
                if (c.onDone != null)
                    try { c.onDone(); } catch (Exception e) { Host.Fail(e); }
                return;
            }
            var y = c.routine.Current;
            c.frame = Time.frameCount;
            c.endOfFrame = false;
            c.until = double.MinValue;
            c.waitOn = null;
            switch (y)
            {
                case WaitForSeconds w: c.until = Time.now + w.seconds; break;
                case WaitForSecondsRealtime w: c.until = Time.now + w.seconds; break;
                case WaitForEndOfFrame:
                    c.endOfFrame = true;
                    if (!Host.inFrame) c.frame++;
                    break;
                case Coroutine or WWW or AsyncOperation: c.waitOn = y; break;
                case IEnumerator nested: c.waitOn = Start(c.owner, nested, null, null); break;
            }
        }

        static bool Ready(Coroutine c, bool endPhase)
        {
            if (c.endOfFrame) return endPhase && Time.frameCount >= c.frame;
            if (endPhase || Time.frameCount <= c.frame) return false;
            return c.waitOn switch
            {
                Coroutine w => w.done,
                WWW w => w.isDone,
                AsyncOperation a => a.isDone,
                _ => Time.now >= c.until,
            };
        }

        internal static void Run(bool endPhase)
        {
            foreach (var c in running.ToArray())
            {
                if (c.done) continue;
                if (c.owner is not null && (!c.owner || !c.owner.gameObject.activeInHierarchy)) { c.done = true; continue; }
                if (Ready(c, endPhase)) Advance(c);
            }
            running.RemoveAll(c => c.done);
        }

        internal static void Stop(Func<Coroutine, bool> which)
        {
            foreach (var c in running) if (!c.done && which(c)) c.done = true;
        }

        internal static void Clear()
        {
            Stop(_ => true);
            running.Clear();
        }
    }
}
