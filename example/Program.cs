/*
 * Runs the game as a console program. Main picks a platform from the arguments, registers the
 * scene builders and loads scene 0. A background thread then feeds each stdin line into a queue,
 * while the main thread steps frames at about 60 per second. In each pass of the loop, queued
 * commands run first, then the engine advances by the real elapsed time, then Poll prints what
 * changed. Poll keeps two pieces of state between calls, the last printed screen header and the
 * set of texts seen, so only differences reach the console.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using CaldaRen;
using UnityEngine;
using UnityEngine.UI;

// The typed commands, and what the screen shows (polled once a frame by the real-time loop).
public static class Commands
{
    /// <summary>
    /// Step for the frames that commands step themselves: one frame at 60 fps, so a key or a tap
    /// stays down for exactly one frame.
    /// </summary>
    const float Dt = 1 / 60f;
    static string shown;
    static HashSet<string> seen = new HashSet<string>();

    /// <summary>
    /// Returns false only for quit, which makes the main loop stop. The trimmed line is split at
    /// its first space, so "press Start game" gives the word "press" and the argument "Start game".
    /// </summary>
    public static bool Execute(string line)
    {
        var w = line.Trim().Split(' ', 2);
        var arg = w.Length > 1 ? w[1].Trim() : "";
        switch (w[0])
        {
            case "quit": return false;
            case "": break;
            case "press": Press(arg); break;
            case "key":
                // Parsing ignores case, so "key space" finds KeyCode.Space. The key goes down, one
                // frame runs, then the key goes up; without that frame in between, the press would
                // never be seen.
                if (!Enum.TryParse(arg, true, out KeyCode k)) { Console.WriteLine("no key " + arg); break; }
                EngineHost.SetKey(k, true);
                EngineHost.Frame(Dt);
                EngineHost.SetKey(k, false);
                break;
            case "tap":
                // Sets both mouse button 0 and touch, so code reading either kind of input sees
                // the tap.
                EngineHost.SetMouseButton(0, true);
                EngineHost.SetTouch(true);
                EngineHost.Frame(Dt);
                EngineHost.SetMouseButton(0, false);
                EngineHost.SetTouch(false);
                break;
            case "focus":
                // Runs one frame without focus; the focus comes back on the main loop's next
                // frame.
                EngineHost.SendFocus(false);
                EngineHost.Frame(Dt);
                EngineHost.SendFocus(true);
                break;
            default: Console.WriteLine("commands: press <Button>, key <KeyCode>, tap, focus, quit"); break;
        }
        return true;
    }

    // A button of the screen in front, by its name (or the text on it, as a host's name).
    static void Press(string name)
    {
        // Matches the first Button under the front screen whose object name, without "(Clone)",
        // equals the argument, or whose first Text child shows it. If no screen is in front, the
        // lookup finds nothing and the command prints "no button".
        var cur = UIController.Instance == null ? null : UIController.Instance.current;
        var b = cur == null ? null : cur.GetComponentsInChildren<Button>().FirstOrDefault(x =>
            x.gameObject.name.Replace("(Clone)", "") == name || x.GetComponentInChildren<Text>() != null && x.GetComponentInChildren<Text>().text == name);
        if (b == null) Console.WriteLine("no button " + name + (cur == null ? "" : " on " + cur.screenID));
        else b.onClick.Invoke();
    }

    // Prints the screen that opens and the visible texts that changed since the last call.
    public static void Poll()
    {
        var ui = UIController.Instance;
        if (ui == null) return;
        var cur = ui.current; // the screen in front, with the buttons one can press
        // The header lists the screen ID and its button names. It is null while no screen is in
        // front, so a screen that comes back after a gap is printed again.
        var head = cur == null ? null : "== " + cur.screenID + " [" + string.Join(" ", cur.GetComponentsInChildren<Button>().Select(b => b.name.Replace("(Clone)", ""))) + "]";
        if (head != shown && head != null) Console.WriteLine(head);
        shown = head;
        var now = new HashSet<string>();
        var changed = new List<string>();
        // A lazy regex strips rich-text tags and line breaks become ", ", so "<b>3</b>\nlives"
        // turns into "3, lives". Only active Texts are found, so hidden labels are left out.
        foreach (var t in ui.GetComponentsInChildren<Text>()) Show(Line(t.transform, Regex.Replace(t.text ?? "", "<.*?>", "").Replace("\n", ", ")), now, changed);
        foreach (var r in ui.GetComponentsInChildren<RawImage>())
            if (r.texture != null && !string.IsNullOrEmpty(r.texture.name)) Show("[" + r.texture.name + "]", now, changed);
        // Replacing the set means a text that disappears and later returns is printed again.
        seen = now;
        if (changed.Count > 0) Console.WriteLine("   " + string.Join(" | ", changed));
    }

    static void Show(string s, HashSet<string> now, List<string> changed)
    {
        // A text repeated within one poll is added once, and it counts as changed only if the
        // previous poll did not have it.
        if (s != null && now.Add(s) && !seen.Contains(s)) changed.Add(s);
    }

    // A text inside a player's badge, rank or round row is prefixed by whose it is.
    static string Line(Transform x, string s)
    {
        // Empty texts give null, which Show drops.
        if (s == "") return null;
        for (; x != null; x = x.parent)
        {
            // The nearest ancestor with a player badge, rank row or round row gives the owner: a
            // character's NameIDE, or for round rows the row's object name, such as "Round3". A
            // text equal to the owner is dropped, so "Dusty" on Dusty's badge prints nothing,
            // while "3" prints "Dusty: 3".
            var o = x.GetComponent<PlayerUI>() != null ? x.GetComponent<PlayerUI>().p.NameIDE
                : x.GetComponent<PlayerRankUI>() != null ? x.GetComponent<PlayerRankUI>().player.NameIDE
                : x.GetComponent<PlayerRoundUI>() != null ? x.name : null;
            if (o != null) return o == s ? null : o + ": " + s;
        }
        return s;
    }
}

public static class Program
{
    static void Main(string[] args)
    {
        var i = Array.IndexOf(args, "--platform");
        // "--platform" with no value after it falls back to desktop. "tv" maps to tvOS, "mobile"
        // to Android, and anything else to LinuxPlayer.
        var pf = i >= 0 && i + 1 < args.Length ? args[i + 1] : "desktop";
        EngineHost.SetPlatform(pf == "tv" ? RuntimePlatform.tvOS : pf == "mobile" ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer);
        Scenes.Register();
        EngineHost.LoadScene(0);

        var lines = new ConcurrentQueue<string>();
        // Runs as a background thread so it never keeps the process alive. At end of input it
        // queues "quit", so a piped script ends the program.
        new Thread(() =>
        {
            string l;
            while ((l = Console.ReadLine()) != null) lines.Enqueue(l);
            lines.Enqueue("quit");
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        var last = 0.0;
        while (true)
        {
            // Commands wait for the main scene (the pipe may be faster than the start); quit does not.
            while ((UIController.Instance != null && UIController.Instance.current != null || lines.TryPeek(out var q) && q.Trim() == "quit") && lines.TryDequeue(out var line))
                if (!Commands.Execute(line)) { EngineHost.Clear(); return; }
            var now = clock.Elapsed.TotalSeconds;
            // Advances by real time but at most 1/3 s, so a long stall such as slow startup cannot
            // skip past timed phases in a single step.
            EngineHost.Frame((float)Math.Min(now - last, 1 / 3.0)); // Unity's largest frame step
            last = now;
            Commands.Poll();
            // Aims for 1000/60 = 16 ms per frame, minus the time spent in Frame and Poll: a 5 ms
            // frame sleeps 11 ms, and an overrun sleeps nothing. Command time is not counted,
            // because now is read after the commands run.
            var wait = 1000 / 60 - (int)((clock.Elapsed.TotalSeconds - now) * 1000);
            if (wait > 0) Thread.Sleep(wait);
        }
    }
}
