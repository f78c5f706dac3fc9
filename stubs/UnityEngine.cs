// Stands in for the Unity engine: the parts of UnityEngine that the scripts in src/ call, and the
// frame loop of a Unity player. No physics: the host sends trigger and collision messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool destroyed;
    internal virtual bool Dead => destroyed;

    /// <summary>
    /// Marks the object at once, so it equals null immediately; Unity destroys it only after the
    /// current frame's update loop.
    /// </summary>
    public static void Destroy(Object obj) => obj.destroyed = true;

    // As in Unity, a destroyed object equals null.
    public static bool operator ==(Object a, Object b) => (a is null || a.Dead) && (b is null || b.Dead) || ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object other) => base.Equals(other);
    public override int GetHashCode() => base.GetHashCode();
}

public class GameObject : Object
{
    public int layer;
    public string tag = "Untagged";
    public bool activeSelf { get; private set; } = true;
    public readonly Transform transform;
    internal readonly List<Component> components = new();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        EngineLoop.objects.Add(this);
    }

    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        component.Call("Awake");
        return component;
    }

    public void SendMessage(string methodName, object value)
    {
        foreach (var component in components.ToArray()) component.Call(methodName, value);
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    internal override bool Dead => destroyed || gameObject.destroyed;

    public bool CompareTag(string tag) => gameObject.tag == tag;

    // Messages reach private methods by name, as in Unity.
    internal void Call(string method, params object[] args) =>
        GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
}

public class Transform : Component
{
    public Vector3 position;
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool started;
    internal readonly List<(IEnumerator routine, float wake)> routines = new();

    public void StartCoroutine(IEnumerator routine) => Resume(routine);

    // Runs the routine up to its next yield and keeps it until its wait is over.
    internal void Resume(IEnumerator routine)
    {
        // A yield that is not a WaitForSeconds wakes at the current time, so a routine started
        // before the coroutine step resumes in that same frame; Unity resumes a null yield in the
        // next frame.
        if (routine.MoveNext()) routines.Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
    }
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public class TextAreaAttribute : Attribute { }

public class CreateAssetMenuAttribute : Attribute
{
    public string fileName, menuName;
    public int order;
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => new();
    public Vector2 normalized => MathF.Sqrt(x * x + y * y) is var length && length > 1e-5f ? this * (1 / length) : zero;
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    /// <summary>
    /// Leaves out z, unlike Unity, whose Vector3 text shows all three components.
    /// </summary>
    public override string ToString() => $"({x:F2}, {y:F2})";
}

public static class Time
{
    public static float time { get; internal set; }
    public const float fixedDeltaTime = 0.02f;
}

public enum KeyCode { R, Z }

public static class Input
{
    static readonly Dictionary<string, float> axes = new();
    internal static readonly HashSet<KeyCode> pressed = new();

    public static float GetAxisRaw(string axisName) => axes.GetValueOrDefault(axisName);
    public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

    // For the host: an axis keeps its value; a key is down in the next frame only.
    public static void SetAxis(string axisName, float value) => axes[axisName] = value;
    public static void PressKey(KeyCode key) => pressed.Add(key);
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public struct LayerMask
{
    // Unity's built-in layers; another name takes the next user layer, as the project's settings would.
    static readonly List<string> layers = new() { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

    /// <summary>
    /// Never gives -1: Unity returns -1 for a layer name the project does not define.
    /// </summary>
    public static int NameToLayer(string layerName)
    {
        if (!layers.Contains(layerName)) layers.Add(layerName);
        return layers.IndexOf(layerName);
    }
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public Vector2 position => transform.position;
    /// <summary>
    /// Moves the transform at once, and velocity moves nothing; in Unity the body moves in the
    /// physics step.
    /// </summary>
    public void MovePosition(Vector2 position) => transform.position = position;
}

public class Collider2D : Behaviour { }

public class BoxCollider2D : Collider2D { }

public class Collision2D
{
    public Collider2D collider;
}

public class SpriteRenderer : Component
{
    public bool flipX;
}

public class Animator : Behaviour
{
    public readonly List<string> triggers = new();
    public void SetTrigger(string name) => triggers.Add(name);
}

public class ParticleSystem : Component
{
    public int particleCount;
    public void Emit(int count) => particleCount += count;
}

public class AudioClip : Object
{
    public float length;

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
        new AudioClip { name = name, length = (float)lengthSamples / frequency };
}

public class AudioSource : Behaviour
{
    public bool mute;
    public readonly List<(AudioClip clip, float volume)> played = new();
    float playingUntil;

    public bool isPlaying => Time.time < playingUntil;

    public void PlayOneShot(AudioClip clip, float volumeScale)
    {
        played.Add((clip, volumeScale));
        playingUntil = Math.Max(playingUntil, Time.time + clip.length);
    }
}

// Stands in for Unity's player loop: each Frame() is one frame of Time.fixedDeltaTime.
public static class EngineLoop
{
    public static readonly List<GameObject> objects = new();

    /// <summary>
    /// FixedUpdate runs exactly once per frame here; Unity runs it zero or more times a frame, as
    /// elapsed time requires.
    /// </summary>
    public static void Frame()
    {
        objects.RemoveAll(o => o.destroyed);
        var behaviours = objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
        Each(behaviours, b =>
        {
            if (!b.started) b.Call("Start");
            b.started = true;
        });
        Each(behaviours, b => b.Call("FixedUpdate"));
        Each(behaviours, b => b.Call("Update"));
        Each(behaviours, b =>
        {
            var due = b.routines.Where(r => r.wake <= Time.time).ToList();
            b.routines.RemoveAll(due.Contains);
            foreach (var r in due) if (Live(b)) b.Resume(r.routine);
        });
        Each(behaviours, b => b.Call("LateUpdate"));
        Input.pressed.Clear();
        Time.time += Time.fixedDeltaTime;
    }

    public static void Run(float seconds)
    {
        for (int i = 0; i < MathF.Round(seconds / Time.fixedDeltaTime); i++) Frame();
    }

    static bool Live(MonoBehaviour b) => b != null && b.gameObject.activeSelf;

    static void Each(List<MonoBehaviour> behaviours, Action<MonoBehaviour> step)
    {
        foreach (var b in behaviours) if (Live(b)) step(b);
    }
}
