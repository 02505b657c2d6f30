// Stand-in for the Unity engine (UnityEngine), with Engine, a plain player loop that the start runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class SerializeField : Attribute
{
}

public class RequireComponent(Type type) : Attribute
{
}

public class Object
{
    public string name;
    internal bool destroyed;

    // As in the engine, a destroyed object compares equal to null.
    public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static GameObject Instantiate(GameObject original, Transform parent = null) => Instantiate(original, original.transform.position, original.transform.rotation, parent);

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
    {
        var copies = new Dictionary<Object, Object>();
        GameObject copy = Copy(original, copies);
        foreach (Component component in copies.Values.OfType<Component>())
        {
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.GetValue(component) is Object value && copies.TryGetValue(value, out Object inClone))
                {
                    field.SetValue(component, inClone);
                }
            }
        }
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        copy.transform.parent = parent;
        copy.Tree().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList().ForEach(b => b.Enable());
        return copy;
    }

    static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
    {
        var copy = new GameObject(original.name, true) { tag = original.tag, activeSelf = original.activeSelf };
        copies[original] = copy;
        copies[original.transform] = copy.transform;
        foreach (Component component in original.components.Skip(1))
        {
            var clone = (Component)component.MemberwiseClone();
            clone.gameObject = copy;
            copy.components.Add(clone);
            copies[component] = clone;
        }
        foreach (Transform child in original.transform.children)
        {
            Copy(child.gameObject, copies).transform.parent = copy.transform;
        }
        return copy;
    }

    /// <summary>
    /// The engine can also destroy a single component. This stub casts to GameObject, so passing a
    /// component throws InvalidCastException. As in the engine, the object is removed later in the
    /// frame.
    /// </summary>
    public static void Destroy(Object target) => GameObject.doomed.Add((GameObject)target);

    public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).kept = true;

    public static T[] FindObjectsOfType<T>(bool includeInactive = false) => GameObject.All(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
}

public class GameObject : Object
{
    internal static readonly List<GameObject> roots = new(), doomed = new();
    internal readonly List<Component> components = new();
    internal bool kept;
    public string tag;

    // A prefab is kept outside the scenes: never updated, never destroyed by a load.
    public GameObject(string name, bool prefab = false)
    {
        this.name = name;
        components.Add(new Transform { gameObject = this });
        if (!prefab)
        {
            roots.Add(this);
        }
    }

    public Transform transform => (Transform)components[0];
    public bool activeSelf { get; internal set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
    internal bool InScene => transform.parent is null ? roots.Contains(this) : transform.parent.gameObject.InScene;

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        if (component is MonoBehaviour behaviour && activeInHierarchy && InScene)
        {
            behaviour.Enable();
        }
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    /// <summary>
    /// This stub only sets the flag. The engine also calls OnEnable or OnDisable on the object's
    /// behaviours when its active state changes.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;

    /// <summary>
    /// A tag that no object carries gives null here. The engine throws for a tag that is not
    /// defined.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) => All().FirstOrDefault(g => g.tag == tag);

    internal IEnumerable<GameObject> Tree() => transform.children.ToList().SelectMany(c => c.gameObject.Tree()).Prepend(this);

    internal static IEnumerable<GameObject> All(bool includeInactive = false) => roots.ToList().SelectMany(r => r.Tree()).Where(g => includeInactive || g.activeInHierarchy);

    internal void DestroyNow()
    {
        if (destroyed)
        {
            return;
        }
        foreach (GameObject part in Tree().ToList())
        {
            foreach (Component component in part.components)
            {
                if (component is MonoBehaviour behaviour && part.activeInHierarchy)
                {
                    behaviour.Disable();
                }
                component.destroyed = true;
            }
            part.destroyed = true;
        }
        roots.Remove(this);
        transform.parent?.children.Remove(transform);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Transform : Component
{
    internal readonly List<Transform> children = new();
    Transform parentTransform;
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 eulerAngles => rotation.eulerAngles;
    public Vector3 forward => rotation * Vector3.forward;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];

    public Transform parent
    {
        get => parentTransform;
        set
        {
            parentTransform?.children.Remove(this);
            GameObject.roots.Remove(gameObject);
            parentTransform = value;
            if (value is null) GameObject.roots.Add(gameObject); else value.children.Add(this);
        }
    }
}

public class MonoBehaviour : Component
{
    internal bool started;
    internal List<(IEnumerator routine, Func<bool> ready)> routines = new();

    // Messages are called by name, public or private, as the engine does.
    internal void Send(string message) => GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);

    internal void Enable()
    {
        Send("Awake");
        Send("OnEnable");
    }

    internal void Disable()
    {
        Send("OnDisable");
        routines = new();
    }

    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            float start = Time.time, seconds = (routine.Current as WaitForSeconds)?.seconds ?? 0;
            routines = [.. routines, (routine, (routine.Current as WaitUntil)?.predicate ?? (() => Time.time > start && Time.time >= start + seconds))];
        }
    }

    internal void Tick()
    {
        var waiting = routines;
        routines = new();
        foreach (var (routine, ready) in waiting)
        {
            if (ready()) StartCoroutine(routine); else routines.Add((routine, ready));
        }
    }
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class WaitUntil
{
    internal readonly Func<bool> predicate;
    public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
}

public class AsyncOperation
{
}

// Stand-in only: the engine's player loop, one frame a call.
public static class Engine
{
    public static void Frame()
    {
        foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
        {
            // Here bodies move only by their velocity, with no gravity, drag or collisions. The
            // engine's Rigidbody falls under gravity by default.
            body.transform.position += body.velocity * Time.deltaTime;
        }
        var behaviours = GameObject.All().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
        {
            behaviour.started = true;
            behaviour.Send("Start");
        }
        behaviours.ForEach(b => b.Send("Update"));
        behaviours.ForEach(b => b.Tick());
        GameObject.doomed.ForEach(g => g.DestroyNow());
        GameObject.doomed.Clear();
        Input.EndFrame();
        Time.time += Time.deltaTime;
        SceneManager.EndFrame();
    }

    // Destroys everything, kept objects too, and forgets the build scenes: a fresh boot.
    public static void Reset()
    {
        GameObject.roots.ToList().ForEach(g => g.DestroyNow());
        GameObject.doomed.Clear();
        SceneManager.Reset();
        Input.Reset();
        Time.time = 0;
    }
}

public static class Time
{
    /// <summary>
    /// This stub fixes deltaTime at 0.02, whereas the engine's value changes with the real length
    /// of each frame.
    /// </summary>
    public static float deltaTime => 0.02f;
    public static float time { get; internal set; }
}

public enum KeyCode
{
    Return
}

public static class Input
{
    static readonly HashSet<KeyCode> keys = new();
    static readonly HashSet<int> buttons = new();
    static readonly Dictionary<string, float> axes = new();

    public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    public static bool GetMouseButtonDown(int button) => buttons.Contains(button);
    /// <summary>
    /// An axis that was never held reads 0 here. The engine throws ArgumentException for an axis
    /// name that is not set up in its input settings.
    /// </summary>
    public static float GetAxisRaw(string axisName) => axes.GetValueOrDefault(axisName);

    // Stand-in only: the player's keys and mouse. A press or click is seen in the next frame alone.
    public static void Press(KeyCode key) => keys.Add(key);
    public static void Click(int button) => buttons.Add(button);
    public static void Hold(string axisName, float value) => axes[axisName] = value;

    internal static void EndFrame()
    {
        keys.Clear();
        buttons.Clear();
    }

    internal static void Reset()
    {
        EndFrame();
        axes.Clear();
    }
}

public static class Application
{
    /// <summary>
    /// The engine ends the player. This stub only sends OnApplicationQuit to behaviours on active
    /// objects, and the program keeps running.
    /// </summary>
    public static void Quit() => Object.FindObjectsOfType<MonoBehaviour>().ToList().ForEach(b => b.Send("OnApplicationQuit"));
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Mathf
{
    public const float Rad2Deg = 180 / MathF.PI;

    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

    // A critically damped spring toward the nearest equivalent of target.
    public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime)
    {
        target = current + ((target - current) % 360 + 540) % 360 - 180;
        // This stub uses an exact exponential decay with no maxSpeed limit or overshoot clamp, so
        // its values can differ slightly from the engine's SmoothDampAngle.
        float omega = 2 / smoothTime, decay = MathF.Exp(-omega * Time.deltaTime);
        float change = current - target, pull = (currentVelocity + omega * change) * Time.deltaTime;
        currentVelocity = (currentVelocity - omega * pull) * decay;
        return target + (change + pull) * decay;
    }
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 forward => new(0, 0, 1);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : default;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
}

// Held as the Euler angles that it turns by.
public struct Quaternion
{
    Vector3 angles;

    public static Quaternion Euler(float x, float y, float z) => new() { angles = new(Degrees(x), Degrees(y), Degrees(z)) };

    static float Degrees(float angle) => (angle % 360 + 360) % 360;

    public Vector3 eulerAngles => angles;

    // Turns about z first, then x, then y, as the engine does.
    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Vector3 a = q.angles * (1 / Mathf.Rad2Deg);
        var turned = System.Numerics.Vector3.Transform(new(v.x, v.y, v.z), System.Numerics.Quaternion.CreateFromYawPitchRoll(a.y, a.x, a.z));
        return new(turned.X, turned.Y, turned.Z);
    }
}

public struct Color32
{
    public byte r, g, b, a;

    public Color32(byte r, byte g, byte b, byte a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
}

// A plain physics stand-in: a flat ground at y = 0.
public class CharacterController : Component
{
    public bool isGrounded { get; private set; }

    public void Move(Vector3 motion)
    {
        Vector3 to = transform.position + motion;
        isGrounded = to.y <= 0;
        transform.position = new(to.x, Math.Max(to.y, 0), to.z);
    }
}

public class Rigidbody : Component
{
    public Vector3 velocity;
}
