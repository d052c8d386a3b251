// Test harness: a fresh engine over its own data folder, the player's scenes and the player's commands.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Farm : IDisposable
{
    public readonly string Dir = Directory.CreateTempSubdirectory("farm").FullName;
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    /// <summary>What the game and the stand-ins printed (analytics, ads, links, vibration...).</summary>
    public string Log => log.ToString();

    /// <summary>Prefs written to the prefs file before the engine reads it, as a player would edit it.</summary>
    public Farm(string ints = "", string floats = "", string strings = "")
    {
        Stubs.TimeServer.Start();
        Console.SetOut(TextWriter.Synchronized(log));
        File.WriteAllText(Path.Combine(Dir, "PlayerPrefs.json"),
            "{\"ints\":{" + ints + "},\"floats\":{" + floats + "},\"strings\":{" + strings + "}}");
        Host.Reset(Dir);
        Scenes.Register();
        Tianti.AppLogger.Events.Clear();
        com.valroro.valrorolib.RewardAdActivity.closeEarly = false;
    }

    public static GameManager Game => GameManager.Instance;
    public static UICanvas Ui => Game.uiCanvas.GetComponent<UICanvas>();

    /// <summary>
    /// Scene 0 to the farm (open at 2.68 s), then game time held while the time server answers
    /// (its answer can take a second of wall time), so every test starts at 2.7 s.
    /// </summary>
    public Farm Launch()
    {
        Host.LoadScene(0);
        Wait(2.7f);
        var clock = Stopwatch.StartNew();
        while (Game.dj == null && Game.offlineStr == null)
        {
            Assert.True(clock.Elapsed.TotalSeconds < 20, "no server time");
            Thread.Sleep(1);
            Host.Step(0);
        }
        Host.Step(0);
        return this;
    }

    /// <summary>One player command, its frames run.</summary>
    public void Do(string command)
    {
        var run = Program.Run(command);
        while (run.MoveNext())
            Host.Step();
    }

    public void Wait(float seconds) => Do("wait " + seconds);

    /// <summary>Runs frames, a little slower than the wall clock lets them, until the condition holds.</summary>
    public void Until(Func<bool> condition, float seconds = 20)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
            Host.Step();
            Thread.Sleep(1);
        }
    }

    public static GameObject Find(string path) => Scenes.Find(path);
    public static string Text(string path) => Find(path).GetComponent<Text>().text;
    public static bool Shown(string path) => Find(path).activeInHierarchy;
    public static int Int(string key) => PlayerPrefs.GetInt(key);

    /// <summary>The leave time "offline" as the game saves it (GameManager's millisecond stamp), s seconds ago.</summary>
    public static string Ago(double s) => "\"offline\":\"" + Stamp(s) + "\"";
    public static string Stamp(double s) => ((DateTime.Now.AddSeconds(-s) - new DateTime(1970, 1, 1).ToLocalTime()).Ticks / 10000).ToString();

    public void Dispose()
    {
        Console.SetOut(console);
        Assert.Empty(Host.Exceptions.Select(e => e.ToString()));
        Directory.Delete(Dir, true);
    }
}
