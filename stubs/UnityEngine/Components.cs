// Stand-in for UnityEngine (Unity's engine API): camera, light, animation, audio, particles and assets; state only, nothing is drawn or played.
using System.Collections.Generic;

namespace UnityEngine;

public class Camera : Behaviour
{
    internal static List<Camera> all = new List<Camera>();
    public float fieldOfView = 60, aspect = 16f / 9;
    public Camera() { all.Add(this); }

    public static Camera main
    {
        // Any enabled camera on an active object qualifies here; Unity's Camera.main takes only a
        // camera tagged MainCamera.
        get { all.RemoveAll(c => c.dead); return all.Find(c => c.enabled && c.gameObject.activeInHierarchy); }
    }
}

public class Light : Behaviour
{
    public float intensity = 1;
}

// Each layer plays one state; its normalizedTime grows by one per second of play (a state lasts a second).
public class Animator : Behaviour
{
    string[] states = { "", "", "", "" };
    float[] times = new float[4];
    List<string> names = new List<string>();
    List<int> values = new List<int>();

    public bool isInitialized => gameObject.activeInHierarchy;

    public void Play(string stateName, int layer = -1)
    {
        // Here -1 means layer 0; Unity instead plays the first state of that name on whichever
        // layer has it.
        if (layer < 0) layer = 0;
        states[layer] = stateName;
        times[layer] = 0;
    }

    public void Update(float deltaTime)
    {
        for (int i = 0; i < times.Length; i++) times[i] += deltaTime;
    }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(states[layerIndex], times[layerIndex]);
    public void SetBool(string name, bool value) => Set(name, value ? 1 : 0);
    public bool GetBool(string name) => Get(name) != 0;
    public void SetInteger(string name, int value) => Set(name, value);

    void Set(string n, int v)
    {
        int i = names.IndexOf(n);
        if (i < 0) { names.Add(n); values.Add(v); } else values[i] = v;
    }

    int Get(string n) { int i = names.IndexOf(n); return i < 0 ? 0 : values[i]; }
}

public struct AnimatorStateInfo
{
    string state;
    public float normalizedTime;
    internal AnimatorStateInfo(string state, float time) { this.state = state; normalizedTime = time; }
    public bool IsName(string name) => name == state;
}

public class Animation : Behaviour { }

public class AudioSource : Behaviour
{
    public bool mute;
    public void PlayOneShot(AudioClip clip) { }
}

public class ParticleSystem : Component
{
    public float playbackSpeed = 1;
    public bool isPlaying { get; private set; }
    public void Play() => isPlaying = true;
}

public class AudioClip : Object { }
public class Texture : Object { }
public class Sprite : Object { }

public class Texture2D : Texture
{
    public Texture2D(int width, int height) { }
}
