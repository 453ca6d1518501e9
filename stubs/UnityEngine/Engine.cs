// Stand-in for UnityEngine (Unity's engine API): Time, Application, Input, Debug and Gizmos, driven by EngineHost.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public static class Time
{
    internal static double now;
    public static float deltaTime { get; private set; }
    public static float time => (float)now;
    public static float timeScale { get; set; } = 1;
    public static int frameCount { get; private set; }

    internal static void Advance(float dt)
    {
        // Unity caps deltaTime at Time.maximumDeltaTime; this stub lets any step through, only
        // scaled.
        deltaTime = dt * timeScale;
        now += deltaTime;
        frameCount++;
    }

    internal static void Reset() { now = 0; deltaTime = 0; timeScale = 1; frameCount = 0; }
}

public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer, tvOS }

public static class Application
{
    public static RuntimePlatform platform { get; internal set; }
    public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
    public static int targetFrameRate { get; set; } = -1;
}

public enum KeyCode
{
    None, Space, Return, Escape, UpArrow, DownArrow, LeftArrow, RightArrow, JoystickButton0, Menu, KeypadEnter,
    Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
}

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

public struct Touch
{
    public TouchPhase phase;
}

// Keys are their KeyCode, mouse button b is -1-b, the touch is Finger. A change of what the host
// holds becomes Down/Began or Up/Ended for exactly one frame; a press released before the next
// frame still counts for that frame.
public static class Input
{
    const int Finger = -100;
    static HashSet<int> held = new HashSet<int>(), pressed = new HashSet<int>(), cur = new HashSet<int>(), prev = new HashSet<int>();

    internal static void Set(int code, bool on)
    {
        if (on) { held.Add(code); pressed.Add(code); } else held.Remove(code);
    }

    internal static void Advance()
    {
        prev = cur;
        cur = new HashSet<int>(held);
        cur.UnionWith(pressed);
        pressed.Clear();
    }

    internal static void Reset() { held.Clear(); pressed.Clear(); cur.Clear(); prev.Clear(); }

    static bool Down(int c) => cur.Contains(c) && !prev.Contains(c);
    static bool Up(int c) => !cur.Contains(c) && prev.Contains(c);
    public static bool GetKey(KeyCode key) => cur.Contains((int)key);
    public static bool GetKeyDown(KeyCode key) => Down((int)key);
    public static bool GetKeyUp(KeyCode key) => Up((int)key);
    public static bool GetMouseButtonDown(int button) => Down(-1 - button);
    public static bool GetMouseButtonUp(int button) => Up(-1 - button);
    public static int touchCount => cur.Contains(Finger) || prev.Contains(Finger) ? 1 : 0;
    /// <summary>
    /// The index is ignored here, even with no touch, while Unity throws for an index at or beyond
    /// touchCount.
    /// </summary>
    public static Touch GetTouch(int index) =>
        new Touch { phase = Down(Finger) ? TouchPhase.Began : Up(Finger) ? TouchPhase.Ended : TouchPhase.Stationary };
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
    public static void LogWarningFormat(string format, params object[] args) => Console.WriteLine("Warning: " + string.Format(format, args));
}

public static class Gizmos
{
    public static Color color { get; set; }
    public static void DrawLine(Vector3 from, Vector3 to) { }
}
