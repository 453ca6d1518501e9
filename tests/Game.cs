/*
 * Base for the flow tests: it captures the console for each test's lifetime, boots the game on
 * free ports for a chosen platform, and steps EngineHost frames of simulated time until a
 * condition holds or a time limit fails the test. Tests run one at a time because they share the
 * static engine and the console. Dispose clears the engine, restores the console and fails the
 * test if its output contains "Error:".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using CaldaRen;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Game : IDisposable
{
    protected readonly StringWriter Out = new StringWriter();
    readonly TextWriter old = Console.Out;

    protected Game() { Console.SetOut(Out); }

    public void Dispose()
    {
        EngineHost.Clear();
        Console.SetOut(old);
        Assert.DoesNotContain("Error:", Out.ToString());
    }

    protected static GameController Gc => GameController.instance;
    protected static Players Ps => Gc.players;
    protected static UIScreen Cur => UIController.Instance.current;
    protected static T Ui<T>() where T : Component => UIController.Instance.GetComponentInChildren<T>(true);

    protected static void Boot(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
    {
        EngineHost.Clear();
        // Each boot gets a TCP port and a UDP port that nothing was bound to a moment ago.
        Environment.SetEnvironmentVariable("NATIVECOMM_PORT", FreePort(SocketType.Stream, ProtocolType.Tcp));
        Environment.SetEnvironmentVariable("NATIVECOMM_DISCOVERY_PORT", FreePort(SocketType.Dgram, ProtocolType.Udp));
        EngineHost.SetPlatform(platform);
        Scenes.Register();
        EngineHost.LoadScene(0);
    }

    static string FreePort(SocketType st, ProtocolType pt)
    {
        using (var s = new Socket(AddressFamily.InterNetwork, st, pt))
        {
            // Binding to port 0 lets the OS choose an unused port; the socket closes on leaving
            // the using block, so the port is free but not reserved when it is returned.
            s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            return ((IPEndPoint)s.LocalEndPoint).Port.ToString();
        }
    }

    protected static void Start(RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
    {
        Boot(platform);
        Until(() => UIController.Instance != null && UIController.Instance.current != null && Cur.screenID == ScreenID.MainMenu, 2);
    }

    protected static void Until(Func<bool> done, double seconds, bool real = false, float frame = 1 / 60f)
    {
        var clock = Stopwatch.StartNew();
        var end = Time.time + seconds;
        while (!done())
        {
            // The limit is measured on Time.time by default, so with 1/60 s frames, Until(done, 1)
            // gives up after about 60 frames; with real it is measured on the wall clock instead,
            // and each frame also sleeps 5 ms.
            Assert.True(real ? clock.Elapsed.TotalSeconds < seconds : Time.time < end, "timed out");
            EngineHost.Frame(frame);
            if (real) Thread.Sleep(5);
        }
    }

    protected static void Run(double seconds)
    {
        var end = Time.time + seconds;
        while (Time.time < end) EngineHost.Frame(1 / 60f);
    }

    protected void Do(params string[] commands)
    {
        foreach (var c in commands)
        {
            Commands.Execute(c);
            // The check follows each command, so on a failure the offending command is the last
            // one run.
            Assert.DoesNotContain("no button", Out.ToString());
        }
    }

    protected static void Shown(ScreenID id) => Assert.Equal(id, Cur.screenID);

    /// <summary>
    /// Uses activity in the hierarchy, so a child under an inactive parent counts as inactive.
    /// </summary>
    protected static bool Active(Component c) => c.gameObject.activeInHierarchy;

    protected static GameObject Root(string name) =>
        ((List<GameObject>)typeof(EngineHost).GetField("roots", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Find(g => g.name == name);

    // Waits for FIRE, then runs the commands (a press one frame later beats a computer player).
    protected void AtFire(params string[] commands)
    {
        Until(() => Gc.shootStatus == GameController.ShootStatus.Bang, 10);
        Do(commands);
        // Waiting for FIRE to end makes the next call wait for the next shot rather than the same
        // one.
        Until(() => Gc.shootStatus != GameController.ShootStatus.Bang, 10);
    }

    protected void PlayUntil(ScreenID id, params string[] atFire)
    {
        while (Cur.screenID != id)
        {
            // Each pass waits up to 30 s for FIRE or the target screen and plays one shot, so any
            // number of shots can pass before the screen shows.
            Until(() => Gc.shootStatus == GameController.ShootStatus.Bang || Cur.screenID == id, 30);
            if (Cur.screenID != id) AtFire(atFire);
        }
    }

    /// <summary>
    /// Returns null when no player has that input id.
    /// </summary>
    protected static Player Player(string inputId) => Ps.ps.Find(p => p.inputTypeId == inputId);
}
