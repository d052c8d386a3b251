// The Unity player's part: starts the time server and scene 0, runs 60 frames a second and executes typed commands between frames.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads commands from standard input and plays them against Host one frame at a time. A command is
/// an iterator, and each of its yields hands one Host.Step back to the frame loop, so a command
/// that never yields finishes inside the frame it was read in.
/// </summary>
public static class Program
{
    /// <summary>
    /// One frame is 1/60 s of game time. The same rate turns command seconds into frame counts and
    /// paces the loop against the wall clock.
    /// </summary>
    public const int FramesPerSecond = 60;
    /// <summary>
    /// Printed for an unknown command, for a guarded case whose word does not match (such as "key
    /// enter"), and for any UsageError raised while a command runs.
    /// </summary>
    const string Usage = "commands: wait S | tap X Y | hold X Y S | click PATH [S] | type PATH TEXT | key space"
        + " | net off|on | focus off|on | show [PATH] | quit";
    /// <summary>
    /// A target with a parameterless handler of any of these names takes the mouse path in "click",
    /// which sends them in this order.
    /// </summary>
    static readonly string[] MouseMessages = { "OnMouseEnter", "OnMouseDown", "OnMouseUp", "OnMouseExit" };

    public static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        Stubs.TimeServer.Start();
        // The first argument is the directory, or the current directory when none is given.
        // Host.Reset runs before the scenes are registered and scene 0 is loaded.
        Host.Reset(args.Length > 0 ? args[0] : Directory.GetCurrentDirectory());
        Scenes.Register();
        Host.LoadScene(0);

        // A background thread fills this queue, so the blocking Console.ReadLine never stalls a
        // frame. CompleteAdding at end of input lets the loop stop once no command is left
        // running.
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        IEnumerator<object> running = null;
        for (long frame = 1; ; frame++)
        {
            // Lines are taken only while no command is running, so "wait 1" holds later lines
            // back. Queued commands that never yield, such as "net off" followed by "show", all
            // run before this frame's step.
            while (running == null && !quit && lines.TryTake(out string line))
            {
                running = Run(line);
                // Runs the new command up to its first yield, so an input it sets, such as
                // MouseDown, is in place before the next Host.Step.
                Advance(ref running);
            }
            // "quit" has already called Host.Quit, so Main returns here without reaching the
            // Host.Quit after the loop.
            if (quit)
                return;
            if (running == null && lines.IsCompleted)
                break;
            try
            {
                // An exception from a frame is printed, and the loop goes on with the next frame.
                Host.Step(1f / FramesPerSecond);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
            // Resumes the running command after the step, so every yield is followed by exactly
            // one Host.Step.
            Advance(ref running);
            // Frame n is due at n*1000/60 ms with integer division, so frame 3 is due at 50 ms. At
            // 40 ms elapsed the loop sleeps 10 ms; when it is behind, it does not sleep at all.
            long ahead = frame * 1000 / FramesPerSecond - clock.ElapsedMilliseconds;
            if (ahead > 0)
                Thread.Sleep((int)ahead);
        }
        Host.Quit();
    }

    static bool quit;

    /// <summary>
    /// Steps the running command once and clears it when it ends or throws, which frees the loop to
    /// take the next line.
    /// </summary>
    static void Advance(ref IEnumerator<object> running)
    {
        try
        {
            if (running != null && !running.MoveNext())
                running = null;
        }
        catch (Exception e)
        {
            // Bad arguments print the usage text to standard output, while any other exception
            // goes to standard error.
            if (e is UsageError)
                Console.WriteLine(Usage);
            else
                Console.Error.WriteLine(e);
            running = null;
        }
    }

    /// <summary>
    /// Thrown by argument parsing so that Advance prints the usage text in place of a stack trace.
    /// </summary>
    class UsageError : Exception
    {
    }

    /// <summary>One command; each yield lets one frame run before it goes on.</summary>
    public static IEnumerator<object> Run(string line)
    {
        // Empty entries are dropped, so "tap  10   20" reads as three words. A blank line does
        // nothing.
        string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0)
            yield break;
        string arg = a.ElementAtOrDefault(1);
        switch (a[0])
        {
            case "wait":
                // "wait 0.5" yields 30 times, so 30 frames run. Zero or negative seconds yield
                // none.
                for (int i = Frames(a, 1); i > 0; i--)
                    yield return null;
                break;
            case "tap":
                // Mouse down and mouse up each get their own frame. Point parses before the press,
                // so a bad X or Y throws before anything is pressed.
                Host.MouseDown(Point(a));
                yield return null;
                Host.MouseUp(Point(a));
                yield return null;
                break;
            case "hold":
                // The touch begins for one frame, stays still for S seconds' worth of frames, ends
                // for one frame and is then cleared. "hold 10 20 1" spans 62 frames.
                Host.SetTouch(Point(a), TouchPhase.Began);
                yield return null;
                Host.SetTouch(Point(a), TouchPhase.Stationary);
                for (int i = Frames(a, 3); i > 0; i--)
                    yield return null;
                Host.SetTouch(Point(a), TouchPhase.Ended);
                yield return null;
                Host.ClearTouch();
                break;
            case "click":
                GameObject target = Shown(arg ?? throw new UsageError());
                if (!target)
                    break;
                Button button = target.GetComponent<Button>();
                Toggle toggle = target.GetComponent<Toggle>();
                // Any mouse handler on the target wins over a Button or Toggle. Otherwise a
                // disabled control is reported, a Button's onClick runs, or a Toggle is flipped,
                // all without using a frame.
                if (MouseMessages.Any(m => Receives(target, m)))
                {
                    Send(target, "OnMouseEnter");
                    Send(target, "OnMouseDown");
                    // The press lasts one frame by default, or the given seconds with a minimum of
                    // one frame: "click P 0" holds 1 frame and "click P 0.5" holds 30.
                    for (int i = a.Length > 2 ? Math.Max(1, Frames(a, 2)) : 1; i > 0; i--)
                        yield return null;
                    Send(target, "OnMouseUp");
                    Send(target, "OnMouseExit");
                }
                else if ((button && !button.interactable) || (toggle && !toggle.interactable))
                    Console.WriteLine(arg + ": not interactable");
                else if (button)
                    button.onClick.Invoke();
                else if (toggle)
                    toggle.isOn = !toggle.isOn;
                else
                    Console.WriteLine(arg + ": nothing to click");
                break;
            case "type":
                // The text is the rest of the line after the path, because the line is split into
                // at most three words. "type Test/InputField hello world" sets "hello world", and
                // no text sets an empty string.
                GameObject box = Shown(arg ?? throw new UsageError());
                InputField field = box ? box.GetComponent<InputField>() : null;
                if (field)
                    field.text = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(2) ?? "";
                else if (box)
                    Console.WriteLine(arg + ": no input field");
                break;
            // "key" with any word but "space" matches no case and prints the usage text. The same
            // happens for "net" or "focus" with a word other than on or off.
            case "key" when arg == "space":
                Host.KeyDown(KeyCode.Space);
                yield return null;
                break;
            case "net" when arg == "on" || arg == "off":
                Host.NetworkReachable = arg == "on";
                break;
            case "focus" when arg == "on" || arg == "off":
                Host.Focus(arg == "on");
                break;
            case "show":
                Show(arg);
                break;
            case "quit":
                Host.Quit();
                quit = true;
                break;
            default:
                Console.WriteLine(Usage);
                break;
        }
    }

    /// <summary>Prints every shown Text and Slider under PATH (all roots when null), one line each.</summary>
    public static void Show(string path)
    {
        if (path == null)
        {
            foreach (GameObject root in Host.Roots.ToList())
                Print(root.transform, root.name);
            return;
        }
        GameObject top = Shown(path);
        if (top)
            Print(top.transform, path.Trim('/'));
    }

    static void Print(Transform t, string path)
    {
        // Tests the object's own active flag, so an inactive object and its whole subtree are left
        // out.
        if (!t.gameObject.activeSelf)
            return;
        Text text = t.GetComponent<Text>();
        // Newlines are written as \n so that each Text stays on one output line.
        if (text)
            Console.WriteLine(path + ": " + (text.text ?? "").Replace("\n", "\\n"));
        Slider slider = t.GetComponent<Slider>();
        // Value and maximum are printed in invariant culture, for example
        // "UICanvas/TopPanel/LevelBar/Progress: 0/1".
        if (slider)
            Console.WriteLine(path + ": " + slider.value.ToString(CultureInfo.InvariantCulture) + "/"
                + slider.maxValue.ToString(CultureInfo.InvariantCulture));
        foreach (Transform child in t)
            Print(child, path + "/" + child.name);
    }

    /// <summary>The object at path if it is shown; otherwise says why not and returns null.</summary>
    static GameObject Shown(string path)
    {
        // Scenes.Find also returns inactive objects. The activeInHierarchy test here reports a
        // child of a hidden panel as not shown.
        GameObject go = Scenes.Find(path);
        if (!go)
            Console.WriteLine(path + ": no such object");
        else if (!go.activeInHierarchy)
            Console.WriteLine(path + ": not shown");
        else
            return go;
        return null;
    }

    static bool Receives(GameObject go, string message)
    {
        // Uses reflection to look for an instance method of that name with no parameters, public
        // or non-public, on each MonoBehaviour of the object.
        return go.GetComponents<MonoBehaviour>().Any(m =>
            m.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
    }

    static void Send(GameObject go, string message)
    {
        if (Receives(go, message))
            go.SendMessage(message);
    }

    static float Number(string[] a, int i)
    {
        // Parsing uses the invariant culture, so "0.5" is accepted and "0,5" is not.
        if (i >= a.Length || !float.TryParse(a[i], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            throw new UsageError();
        return value;
    }

    static int Frames(string[] a, int i)
    {
        // Converts seconds to the nearest whole frame count, so 1.5 s gives 90 frames.
        return (int)Math.Round(Number(a, i) * FramesPerSecond);
    }

    static Vector2 Point(string[] a)
    {
        return new Vector2(Number(a, 1), Number(a, 2));
    }
}
