// Plain stand-in for UnityEngine (core, maths, assets, UnityEngine.Rendering, UnityEngine.EventSystems), written from Lash's calls; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
public partial class Object
{
    static int ids;
    internal static readonly Dictionary<int, Object> live = new Dictionary<int, Object>();
    internal static readonly List<(Object o, float at)> doomed = new List<(Object, float)>();
    [NonSerialized] internal int id = ++ids;
    [NonSerialized] internal bool dead;
    [NonSerialized] string n = "";
    public Object() { live[id] = this; }
    public string name { get => this is Component c ? c.gameObject.n : n; set { if (this is Component c) c.gameObject.n = value; else n = value; } }
    public int GetInstanceID() => id;
    public override bool Equals(object o) => o is Object b ? this == b : o == null && !this;
    public override int GetHashCode() => id;
    public static implicit operator bool(Object o) => o is object && !o.dead;
    public static bool operator ==(Object a, Object b) { bool x = a, y = b; return !x || !y ? x == y : ReferenceEquals(a, b); }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static void Destroy(Object o) => Destroy(o, 0f);
    public static void Destroy(Object o, float t) { if (o) doomed.Add((o, Time.time + t)); }
    public static void DestroyImmediate(Object o) => Kill(o);
    internal static void Kill(Object o)
    {
        if (!o) return;
        if (o is GameObject g) g.Kill();
        else if (o is Component c) { if (c is Transform) return; c.Kill(); c.gameObject.components.Remove(c); }
        else { o.dead = true; live.Remove(o.id); }
    }
    public static T[] FindObjectsOfType<T>() where T : Object => live.Values.OfType<T>().Where(o => !(o is Component c) || c.gameObject.activeInHierarchy).Where(o => !(o is GameObject g) || g.activeInHierarchy).OrderBy(o => o.id).ToArray();
    public static T Instantiate<T>(T original) where T : Object => (T)Clone.Of(original, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone.Of(original, parent);
    public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)Clone.Of(original, parent, false, instantiateInWorldSpace);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        var r = (T)Clone.Of(original, null, true);
        var t = r is GameObject g ? g.transform : ((Component)(Object)r).transform; t.position = position; t.rotation = rotation;
        Clone.Wake(r); return r;
    }
}

// Instantiate: deep clone of a GameObject hierarchy, references inside it remapped to the clones.
static class Clone
{
    internal static Object Of(Object o, Transform parent, bool hold = false, bool world = false)
    {
        if (!o) throw new ArgumentException("Instantiate: the object is null or destroyed");
        var map = new Dictionary<Object, Object>();
        GameObject src = o is GameObject g0 ? g0 : (o as Component)?.gameObject;
        // Unity also clones assets such as ScriptableObjects and materials, but here anything that
        // is neither a GameObject nor a component throws.
        if (src == null) throw new NotSupportedException("Instantiate: only GameObjects and components are cloned");
        var root = Make(src, map);
        root.name = src.name + "(Clone)";
        foreach (var kv in map) if (kv.Key is Component k) Copy(k, kv.Value, map);
        if (parent) root.transform.SetParent(parent, false);
        if (!parent || world) { root.transform.position = src.transform.position; root.transform.rotation = src.transform.rotation; }
        held[root] = src.activeSelf;
        if (!hold) Wake(root);
        return map[o];
    }
    internal static readonly Dictionary<GameObject, bool> held = new Dictionary<GameObject, bool>();
    internal static void Wake(Object o)
    {
        var g = o as GameObject ?? ((Component)o).gameObject;
        while (g.transform.parent && !held.ContainsKey(g)) g = g.transform.parent.gameObject;
        if (held.TryGetValue(g, out var on)) { held.Remove(g); if (on) g.SetActive(true); }
    }
    static GameObject Make(GameObject src, Dictionary<Object, Object> map)
    {
        var g = new GameObject(src.name) { activeSelfField = false, layer = src.layer };
        map[src] = g;
        foreach (var c in src.components)
        {
            if (c is Transform t)
            {
                if (t is RectTransform) g.AddComponent<RectTransform>();
                map[c] = g.transform;
            }
            else map[c] = g.AddComponent(c.GetType());
        }
        foreach (var child in src.transform.children) { var k = Make(child.gameObject, map); k.activeSelfField = child.gameObject.activeSelfField; k.transform.SetParent(g.transform, false); }
        return g;
    }
    /// <summary>
    /// Copies every instance field that is not readonly, NonSerialized or a delegate, private ones
    /// included. Unity's Instantiate copies only serialized fields, meaning public ones and those
    /// marked SerializeField. So a private unmarked field keeps the original's value here but
    /// starts from its initializer in Unity.
    /// </summary>
    static void Copy(object from, object to, Dictionary<Object, Object> map)
    {
        for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(to, Remap(f.GetValue(from), map));
    }
    static object Remap(object v, Dictionary<Object, Object> map)
    {
        switch (v)
        {
            case null: return null;
            case Object o: return map.TryGetValue(o, out var m) ? m : o;
            case Array a:
                var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Remap(a.GetValue(i), map), i);
                return r;
            case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) nl.Add(Remap(e, map));
                return nl;
        }
        var ty = v.GetType();
        if (ty.IsValueType && !ty.IsPrimitive && !ty.IsEnum && ty.Namespace != "UnityEngine" && ty.Namespace != "System")
        {
            var copy = v; // boxed copy
            foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) f.SetValue(copy, Remap(f.GetValue(v), map));
            return copy;
        }
        // A reference-type value that is not an Object, array or List<T>, such as an instance of a
        // serializable class, is returned as is, so clone and original share it; Unity gives the
        // clone its own copy of a serializable class.
        return v;
    }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed partial class DefaultExecutionOrderAttribute : Attribute { public int order; public DefaultExecutionOrderAttribute(int order) { this.order = order; } }

public partial class GameObject : Object
{
    [NonSerialized] internal readonly List<Component> components = new List<Component>();
    [NonSerialized] internal bool activeSelfField = true;
    [ThreadStatic] internal static GameObject making;
    public int layer;
    public GameObject() : this("New Game Object") { }
    public GameObject(string name) { this.name = name; Attach(typeof(Transform)); }
    public GameObject(string name, params Type[] types) : this(name) { foreach (var t in types) AddComponent(t); }
    public Transform transform => (Transform)components[0];
    public GameObject gameObject => this;
    public bool activeSelf => activeSelfField;
    public bool activeInHierarchy => activeSelfField && (transform.parentField is null || transform.parentField.gameObject.activeInHierarchy);
    public void SetActive(bool on) { if (on != activeSelfField) Engine.Change(this, () => activeSelfField = on); }
    Component Attach(Type t)
    {
        var prev = making; making = this;
        try { var c = (Component)Activator.CreateInstance(t, true); components.Add(c); return c; } finally { making = prev; }
    }
    public Component AddComponent(Type t)
    {
        if (t == typeof(Transform)) return transform;
        if (t == typeof(RectTransform))
        {
            if (transform is RectTransform rt0) return rt0;
            var old = transform; var rt = (RectTransform)Attach(t); components.RemoveAt(components.Count - 1);
            components[0] = rt; rt.Take(old); old.dead = true; live.Remove(old.id); return rt;
        }
        var c = Attach(t);
        if (activeInHierarchy) Engine.Activate(c);
        return c;
    }
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.dead);
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();
    internal void Kill()
    {
        if (dead) return;
        foreach (var ch in transform.children.ToArray()) ch.gameObject.Kill();
        foreach (var c in components.ToArray()) c.Kill();
        dead = true; live.Remove(id);
        transform.parentField?.children.Remove(transform);
    }
}

public partial class Component : Object
{
    [NonSerialized] GameObject go = GameObject.making;
    [NonSerialized] internal bool awoke;
    public GameObject gameObject => go;
    public Transform transform => go.transform;
    public T GetComponent<T>() => go.GetComponent<T>();
    public Component GetComponent(Type t) => go.GetComponent(t);
    public T[] GetComponents<T>() => go.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    internal void Kill()
    {
        if (dead) return;
        if (this is Behaviour b && b.on) { b.on = false; Engine.Send(this, "OnDisable"); }
        if (awoke) Engine.Send(this, "OnDestroy");
        dead = true; live.Remove(id);
        Engine.behaviours.Remove(this);
    }
}

public partial class Behaviour : Component
{
    [NonSerialized] internal bool on, started;
    [SerializeField] bool enabledField = true;
    public bool enabled
    {
        get => enabledField;
        set
        {
            enabledField = value;
            if (value && !on && awoke && gameObject.activeInHierarchy) { on = true; Engine.Send(this, "OnEnable"); }
            else if (!value && on) { on = false; Engine.Send(this, "OnDisable"); }
        }
    }
    public bool isActiveAndEnabled => on;
}
public partial class MonoBehaviour : Behaviour { }
public partial class ScriptableObject : Object
{
    /// <summary>
    /// Creates the instance only. Unity also calls the new object's Awake and OnEnable, but nothing
    /// here sends messages to a ScriptableObject.
    /// </summary>
    public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
}
[AttributeUsage(AttributeTargets.Field)] public sealed partial class SerializeField : Attribute { }

// The loop's engine: messages by name, activation, ordering.
static class Engine
{
    internal static readonly List<Component> behaviours = new List<Component>();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();
    internal static MethodInfo Find(Type type, string msg)
    {
        if (methods.TryGetValue((type, msg), out var m)) return m;
        for (var t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
            m = t.GetMethod(msg, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
        return methods[(type, msg)] = m;
    }
    internal static void Send(Component c, string msg)
    {
        var m = Find(c.GetType(), msg);
        if (m == null) return;
        try { m.Invoke(c, null); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }
    internal static int Order(Type t) => orders.TryGetValue(t, out var o) ? o : orders[t] = t.GetCustomAttribute<DefaultExecutionOrderAttribute>(true)?.order ?? 0;
    internal static void Activate(Component c)
    {
        if (c.dead) return;
        if (!c.awoke) { c.awoke = true; if (c is Behaviour) behaviours.Add(c); Send(c, "Awake"); }
        if (c is Behaviour b && !b.dead && b.enabled && !b.on && b.gameObject.activeInHierarchy) { b.on = true; Send(b, "OnEnable"); }
    }
    internal static void Change(GameObject root, Action act)
    {
        var before = new List<(GameObject g, bool was)>();
        void Walk(Transform t) { before.Add((t.gameObject, t.gameObject.activeInHierarchy)); foreach (var ch in t.children) Walk(ch); }
        Walk(root.transform);
        act();
        foreach (var (g, was) in before)
        {
            if (g.dead || was == g.activeInHierarchy) continue;
            foreach (var c in g.components.ToArray())
                if (was) { if (c is Behaviour b && b.on && !b.dead) { b.on = false; Send(b, "OnDisable"); } }
                else if (g.activeInHierarchy) Activate(c);
        }
    }
    static List<Behaviour> Live() => behaviours.OfType<Behaviour>().Where(b => b.on && !b.dead).OrderBy(b => Order(b.GetType())).ThenBy(b => b.id).ToList();
    internal static void Phase(string msg)
    {
        for (var fresh = Live().Where(b => !b.started).ToList(); fresh.Count > 0; fresh = Live().Where(b => !b.started).ToList())
            foreach (var b in fresh) if (b.on && !b.started) { b.started = true; Send(b, "Start"); }
        foreach (var b in Live()) if (b.on && !b.dead) Send(b, msg);
    }
}

public static partial class EngineLoop
{
    static float acc;
    public static void Frame(float deltaTime = 1f / 60f)
    {
        Graphics.Draws.Clear();
        float frameTime = Time.time + deltaTime;
        acc += deltaTime;
        // Runs one FixedUpdate for each whole fixedDeltaTime held in acc, with 1e-5 of slack for
        // float drift. At 1/60 s per frame and 0.02 s steps this gives five steps every six
        // frames. Unity caps the time caught up in one frame through Time.maximumDeltaTime, but
        // nothing caps it here, so one Frame(1f) runs 50 steps.
        while (acc >= Time.fixedDeltaTime - 1e-5f)
        {
            acc -= Time.fixedDeltaTime;
            Time.time = Time.fixedTime += Time.fixedDeltaTime; Time.deltaTime = Time.fixedDeltaTime;
            Engine.Phase("FixedUpdate");
        }
        Time.time = frameTime; Time.unscaledTime += deltaTime; Time.deltaTime = deltaTime;
        Engine.Phase("Update");
        Engine.Phase("LateUpdate");
        foreach (var cam in Object.FindObjectsOfType<Camera>()) if (cam.on) Camera.onPreCull?.Invoke(cam);
        Canvas.Render();
        var due = Object.doomed.Where(d => d.at <= Time.time).ToList();
        Object.doomed.RemoveAll(d => d.at <= Time.time);
        foreach (var d in due) Object.Kill(d.o);
        Input.keys.Clear();
    }
    public static void Reset()
    {
        foreach (var o in Object.live.Values.OfType<GameObject>().Where(g => g.transform.parent == null).ToList()) Object.Kill(o);
        foreach (var o in Object.live.Values.ToList()) Object.Kill(o);
        Object.doomed.Clear(); Engine.behaviours.Clear(); Clone.held.Clear();
        acc = 0; Time.time = Time.fixedTime = Time.unscaledTime = 0; Time.deltaTime = 1f / 60f;
        Input.keys.Clear(); Graphics.Draws.Clear(); AssetBundle.loaded.Clear();
    }
}

public static partial class Time
{
    public static float time, deltaTime = 1f / 60f, fixedTime, unscaledTime;
    public static float fixedDeltaTime = 0.02f;
}

public static partial class Random
{
    static readonly System.Random rng = new System.Random();
    public static float value => (float)rng.NextDouble();
    /// <summary>
    /// Never returns max itself, since NextDouble stays below 1, whereas Unity's float Range can
    /// return either end.
    /// </summary>
    public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
}

public static partial class Debug
{
    public static void LogWarning(object m) => Console.WriteLine("Warning: " + m);
    public static void LogException(Exception e) => Console.Error.WriteLine(e);
}

public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
    F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, Mouse0, Mouse1, Mouse2 }

public static partial class Input
{
    internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
    public static void Press(KeyCode key) => keys.Add(key);
    public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    /// <summary>
    /// Reads the same set as GetKeyDown, and Frame empties that set at its end, so a pressed key
    /// counts as held for one frame only. Unity's GetKey stays true in every frame while the key is
    /// down.
    /// </summary>
    public static bool GetKey(KeyCode key) => keys.Contains(key);
}
}

namespace UnityEngine
{
public partial class Transform : Component
{
    [NonSerialized] internal Transform parentField;
    [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;
    internal void Take(Transform o)
    {
        localPosition = o.localPosition; localRotation = o.localRotation; localScale = o.localScale; parentField = o.parentField;
        if (parentField != null) parentField.children[parentField.children.IndexOf(o)] = this;
        foreach (var c in o.children) { c.parentField = this; children.Add(c); }
    }
    public Transform parent { get => parentField; set => SetParent(value, true); }
    public void SetParent(Transform p, bool worldPositionStays = true)
    {
        if (p == parentField) return;
        Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
        Engine.Change(gameObject, () =>
        {
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
        });
        if (worldPositionStays) { position = pos; rotation = rot; var ps = p ? p.lossyScale : Vector3.one; localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z); }
    }
    public Matrix4x4 localToWorldMatrix => parentField == null ? Matrix4x4.TRS(localPosition, localRotation, localScale) : parentField.localToWorldMatrix * Matrix4x4.TRS(localPosition, localRotation, localScale);
    public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
    public Vector3 position
    {
        get => parentField == null ? localPosition : parentField.TransformPoint(localPosition);
        set => localPosition = parentField == null ? value : parentField.InverseTransformPoint(value);
    }
    public Quaternion rotation
    {
        get => parentField == null ? localRotation : parentField.rotation * localRotation;
        set => localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
    }
    public Vector3 lossyScale => parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale);
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;
    public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
    public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
    public Vector3 TransformVector(Vector3 v) => localToWorldMatrix.MultiplyVector(v);
    public Vector3 InverseTransformVector(Vector3 v) => worldToLocalMatrix.MultiplyVector(v);
    public Vector3 InverseTransformDirection(Vector3 v) => Quaternion.Inverse(rotation) * v;
    public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentField) if (t == p) return true; return false; }
    public Transform Find(string path)
    {
        var t = this;
        foreach (var part in path.Split('/')) { t = t.children.FirstOrDefault(c => c.name == part); if (t == null) return null; }
        return t;
    }
    internal IEnumerable<Transform> Tree(bool inactive)
    {
        if (!inactive && !gameObject.activeInHierarchy) yield break;
        yield return this;
        foreach (var c in children.ToList()) foreach (var d in c.Tree(inactive)) yield return d;
    }
    public new T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
    public new T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
    public new T GetComponentInParent<T>() { for (var t = this; t != null; t = t.parentField) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; } return default; }
}

public partial struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => new Vector2(0, 0);
}

public partial struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public float this[int i] { get => i == 0 ? x : i == 1 ? y : z; set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; } }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 down => new Vector3(0, -1, 0);
    public static Vector3 right => new Vector3(1, 0, 0);
    public static Vector3 left => new Vector3(-1, 0, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public static Vector3 back => new Vector3(0, 0, -1);
    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => Mathf.Sqrt(sqrMagnitude);
    public Vector3 normalized { get { var m = magnitude; return m > 1e-5f ? this / m : zero; } }
    public void Normalize() => this = normalized;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override bool Equals(object o) => o is Vector3 v && v == this;
    public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2;
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 Project(Vector3 v, Vector3 n) { var d = Dot(n, n); return d < 1e-12f ? zero : n * (Dot(v, n) / d); }
    public static Vector3 ProjectOnPlane(Vector3 v, Vector3 n) => v - Project(v, n);
    public static Vector3 ClampMagnitude(Vector3 v, float max) => v.sqrMagnitude > max * max ? v.normalized * max : v;
    public static float Angle(Vector3 a, Vector3 b) { var d = Mathf.Sqrt(a.sqrMagnitude * b.sqrMagnitude); return d < 1e-12f ? 0 : Mathf.Acos(Mathf.Clamp(Dot(a, b) / d, -1, 1)) * Mathf.Rad2Deg; }
    public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
    public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
}

public partial struct Vector4
{
    public float x, y, z, w;
    public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
}

public partial struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var u = new Vector3(q.x, q.y, q.z);
        var t = 2f * Vector3.Cross(u, v);
        return v + q.w * t + Vector3.Cross(u, t);
    }
    public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
    /// <summary>
    /// Compares the absolute dot product, so q and its negation, which give the same rotation, are
    /// equal here. Unity tests the signed dot product, under which they are not equal.
    /// </summary>
    public static bool operator ==(Quaternion a, Quaternion b) => Math.Abs(Dot(a, b)) > 0.999999f;
    public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
    public override bool Equals(object o) => o is Quaternion q && q == this;
    public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode() ^ w.GetHashCode();
    public Quaternion normalized { get { var m = Mathf.Sqrt(Dot(this, this)); return m < 1e-6f ? identity : new Quaternion(x / m, y / m, z / m, w / m); } }
    public static Quaternion Inverse(Quaternion q) { var d = Dot(q, q); return new Quaternion(-q.x / d, -q.y / d, -q.z / d, q.w / d); }
    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        var n = axis.normalized; var h = angle * Mathf.Deg2Rad * 0.5f; var s = Mathf.Sin(h);
        return new Quaternion(n.x * s, n.y * s, n.z * s, Mathf.Cos(h));
    }
    // Rotation order: z, then x, then y (about fixed axes).
    public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
    public static Quaternion LookRotation(Vector3 forward, Vector3 up)
    {
        var f = forward.normalized;
        if (f.sqrMagnitude < 1e-10f) return identity;
        var r = Vector3.Cross(up, f);
        if (r.sqrMagnitude < 1e-10f) r = Vector3.Cross(Math.Abs(f.y) < 0.9f ? Vector3.up : Vector3.forward, f);
        r = r.normalized; var u = Vector3.Cross(f, r);
        return FromBasis(r, u, f);
    }
    internal static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
    {
        float m00 = r.x, m11 = u.y, m22 = f.z, tr = m00 + m11 + m22;
        if (tr > 0) { var s = Mathf.Sqrt(tr + 1) * 2; return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s); }
        if (m00 > m11 && m00 > m22) { var s = Mathf.Sqrt(1 + m00 - m11 - m22) * 2; return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s); }
        if (m11 > m22) { var s = Mathf.Sqrt(1 + m11 - m00 - m22) * 2; return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s); }
        { var s = Mathf.Sqrt(1 + m22 - m00 - m11) * 2; return new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s); }
    }
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
    {
        t = Mathf.Clamp01(t);
        var d = Dot(a, b);
        if (d < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); d = -d; }
        float k0, k1;
        if (d > 0.9995f) { k0 = 1 - t; k1 = t; }
        else { var th = (float)Math.Acos(d); var s = (float)Math.Sin(th); k0 = (float)Math.Sin((1 - t) * th) / s; k1 = (float)Math.Sin(t * th) / s; }
        return new Quaternion(a.x * k0 + b.x * k1, a.y * k0 + b.y * k1, a.z * k0 + b.z * k1, a.w * k0 + b.w * k1).normalized;
    }
}

// 4x4 matrix, mRC = row R, column C.
public partial struct Matrix4x4
{
    public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;
    public float this[int r, int c]
    {
        get { switch (r * 4 + c) { case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03; case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13; case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23; case 12: return m30; case 13: return m31; case 14: return m32; default: return m33; } }
        set { switch (r * 4 + c) { case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break; case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break; case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break; case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; default: m33 = value; break; } }
    }
    public static Matrix4x4 identity => new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 };
    public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
    {
        var m = new Matrix4x4();
        for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) m[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
        return m;
    }
    public static Matrix4x4 TRS(Vector3 p, Quaternion q, Vector3 s)
    {
        Vector3 r = q * Vector3.right * s.x, u = q * Vector3.up * s.y, f = q * Vector3.forward * s.z;
        return new Matrix4x4 { m00 = r.x, m10 = r.y, m20 = r.z, m01 = u.x, m11 = u.y, m21 = u.z, m02 = f.x, m12 = f.y, m22 = f.z, m03 = p.x, m13 = p.y, m23 = p.z, m33 = 1 };
    }
    public Vector3 MultiplyPoint3x4(Vector3 v) => new Vector3(m00 * v.x + m01 * v.y + m02 * v.z + m03, m10 * v.x + m11 * v.y + m12 * v.z + m13, m20 * v.x + m21 * v.y + m22 * v.z + m23);
    public Vector3 MultiplyVector(Vector3 v) => new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
    public Matrix4x4 inverse
    {
        get
        {   // Gauss-Jordan elimination with partial pivoting.
            Matrix4x4 a = this, r = identity;
            for (int c = 0; c < 4; c++)
            {
                int p = c; for (int i = c + 1; i < 4; i++) if (Math.Abs(a[i, c]) > Math.Abs(a[p, c])) p = i;
                if (Math.Abs(a[p, c]) < 1e-12f) return new Matrix4x4();
                for (int j = 0; j < 4; j++) { var t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; t = r[c, j]; r[c, j] = r[p, j]; r[p, j] = t; }
                var d = a[c, c]; for (int j = 0; j < 4; j++) { a[c, j] /= d; r[c, j] /= d; }
                for (int i = 0; i < 4; i++) if (i != c) { var f = a[i, c]; for (int j = 0; j < 4; j++) { a[i, j] -= f * a[c, j]; r[i, j] -= f * r[c, j]; } }
            }
            return r;
        }
    }
}

public static partial class Mathf
{
    public const float PI = (float)Math.PI, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;
    public static float Abs(float v) => Math.Abs(v);
    public static float Sqrt(float v) => (float)Math.Sqrt(v);
    public static float Sin(float v) => (float)Math.Sin(v);
    public static float Cos(float v) => (float)Math.Cos(v);
    public static float Asin(float v) => (float)Math.Asin(v);
    public static float Acos(float v) => (float)Math.Acos(v);
    public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
    public static float Exp(float v) => (float)Math.Exp(v);
    public static float Floor(float v) => (float)Math.Floor(v);
    public static int CeilToInt(float v) => (int)Math.Ceiling(v);
    public static int RoundToInt(float v) => (int)Math.Round(v);
    public static float Min(float a, float b) => a < b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b;
    public static int Min(int a, int b) => a < b ? a : b;
    public static int Max(int a, int b) => a > b ? a : b;
    public static float Clamp(float v, float a, float b) => v < a ? a : v > b ? b : v;
    public static int Clamp(int v, int a, int b) => v < a ? a : v > b ? b : v;
    public static float Clamp01(float v) => Clamp(v, 0, 1);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float Repeat(float t, float len) => Clamp(t - Floor(t / len) * len, 0, len);
    public static float DeltaAngle(float a, float b) { var d = Repeat(b - a, 360); return d > 180 ? d - 360 : d; }
    public static float LerpAngle(float a, float b, float t) => a + DeltaAngle(a, b) * Clamp01(t);
    public static float SmoothStep(float a, float b, float t) { t = Clamp01(t); t = t * t * (3 - 2 * t); return a + (b - a) * t; }
}

public partial struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new Color(1, 1, 1);
    public static Color black => new Color(0, 0, 0);
}
public partial struct Color32
{
    public byte r, g, b, a;
    public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
}

public partial struct Ray
{
    public Vector3 origin; Vector3 d;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; d = direction.normalized; }
    public Vector3 direction { get => d; set => d = value.normalized; }
}
public partial struct RaycastHit
{
    public Vector3 point, normal;
    public float distance;
}
public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

// The world is a flat floor at y = 0 on layer 11.
public static partial class Physics
{
    public const int DefaultRaycastLayers = ~(1 << 2);
    /// <summary>
    /// Only the floor plane can be hit: colliders in the scene are never tested and the trigger
    /// setting is ignored, unlike Unity. Example: origin (0, 10, 0) towards (0, -1, 1) normalises
    /// to y = -0.707, so t = 10 / 0.707 = 14.14 and the hit is at (0, 0, 10) at that distance.
    /// </summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
    {
        hit = default; direction = direction.normalized;
        if ((layerMask & 1 << 11) == 0 || direction.y > -1e-6f || origin.y < 0) return false;
        var t = origin.y / -direction.y;
        if (t > maxDistance) return false;
        hit = new RaycastHit { point = new Vector3(origin.x + direction.x * t, 0, origin.z + direction.z * t), normal = Vector3.up, distance = t };
        return true;
    }
    public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask, q);
}

public partial struct Bounds
{
    public Vector3 center, extents;
    public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
    public Vector3 size { get => extents * 2; set => extents = value * 0.5f; }
    public Vector3 min => center - extents;
    public Vector3 max => center + extents;
    public bool Contains(Vector3 p) { Vector3 a = min, b = max; return p.x >= a.x && p.y >= a.y && p.z >= a.z && p.x <= b.x && p.y <= b.y && p.z <= b.z; }
    public Vector3 ClosestPoint(Vector3 p) => Vector3.Max(min, Vector3.Min(max, p));
    public float SqrDistance(Vector3 p) => (ClosestPoint(p) - p).sqrMagnitude;
    public void Encapsulate(Vector3 p) { Vector3 a = Vector3.Min(min, p), b = Vector3.Max(max, p); center = (a + b) * 0.5f; extents = (b - a) * 0.5f; }
    public bool IntersectRay(Ray ray, out float distance)
    {
        float t0 = 0, t1 = float.PositiveInfinity; distance = 0;
        for (int i = 0; i < 3; i++)
        {
            float o = ray.origin[i], d = ray.direction[i], lo = min[i], hi = max[i];
            if (Math.Abs(d) < 1e-9f) { if (o < lo || o > hi) return false; continue; }
            float a = (lo - o) / d, b = (hi - o) / d; if (a > b) (a, b) = (b, a);
            t0 = Math.Max(t0, a); t1 = Math.Min(t1, b); if (t0 > t1) return false;
        }
        distance = t0; return true;
    }
}
public partial struct Rect
{
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public Vector2 center => new Vector2(x + width / 2, y + height / 2);
}
}

namespace UnityEngine
{
public partial class Collider : Component
{
    public Vector3 center;
    internal virtual Vector3 Half => Vector3.zero;
    /// <summary>
    /// Scales Half by the absolute lossy scale and centres the box on the world position of center,
    /// but ignores rotation. Unity's bounds enclose the rotated collider instead. A default
    /// capsule, half size (0.5, 1, 0.5), turned 90 degrees about z keeps its upright box here,
    /// where Unity would give half size (1, 0.5, 0.5).
    /// </summary>
    public Bounds bounds { get { var s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), Vector3.Scale(Half * 2, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)))); } }
}
public partial class CapsuleCollider : Collider
{
    public float radius = 0.5f, height = 2f;
    public int direction = 1;
    internal override Vector3 Half { get { var h = new Vector3(radius, radius, radius); h[direction] = Math.Max(radius, height / 2); return h; } }
}
public partial class Rigidbody : Component
{
    /// <summary>
    /// Stored only: nothing here moves the body by its velocity, as Unity's physics does for a
    /// non-kinematic Rigidbody on each physics step.
    /// </summary>
    public Vector3 velocity;
    public Vector3 position { get => transform.position; set => transform.position = value; }
}

public enum CameraType { Game = 1, SceneView = 2 }
public partial class Camera : Behaviour
{
    public delegate void CameraCallback(Camera cam);
    public static CameraCallback onPreCull;
    public CameraType cameraType = CameraType.Game;
    public int cullingMask = -1;
}
public partial class Canvas : Behaviour
{
    public delegate void WillRenderCanvases();
    public static event WillRenderCanvases willRenderCanvases;
    internal static void Render() => willRenderCanvases?.Invoke();
}
public partial class RectTransform : Transform
{
    public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100, 100);
    /// <summary>
    /// Reads and writes the local x and y whatever the anchors are. Unity measures anchoredPosition
    /// from the anchor reference point in the parent's rect, so the two match only in simple cases,
    /// such as anchors that meet at the parent's pivot.
    /// </summary>
    public Vector2 anchoredPosition { get => new Vector2(localPosition.x, localPosition.y); set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    /// <summary>
    /// The size is sizeDelta alone. Unity adds the parent's size times (anchorMax - anchorMin), so
    /// a stretched child with sizeDelta (0, 0) fills its parent there but is empty here. Pivot
    /// (0.5, 0.5) with sizeDelta (100, 50) gives x = -50, y = -25.
    /// </summary>
    public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
}

public partial class Shader : Object
{
    /// <summary>
    /// Returns a new shader for any name, known or not, where Unity returns null for a name it
    /// cannot find. Each call also gives a separate object.
    /// </summary>
    public static Shader Find(string name) => new Shader { name = name };
}
public partial class Material : Object
{
    [NonSerialized] internal readonly Dictionary<string, object> props = new Dictionary<string, object>();
    public Shader shader;
    public int renderQueue = -1;
    public Material(Shader shader) { this.shader = shader; }
    public Material(Material source) { shader = source.shader; name = source.name; renderQueue = source.renderQueue; foreach (var kv in source.props) props[kv.Key] = kv.Value; }
    public bool HasProperty(string n) => props.ContainsKey(n);
    T Get<T>(string n) => props.TryGetValue(n, out var v) && v is T t ? t : default;
    public void SetFloat(string n, float v) => props[n] = v;
    public float GetFloat(string n) => Get<float>(n);
    public void SetColor(string n, Color v) => props[n] = v;
    public Color GetColor(string n) => Get<Color>(n);
    public void SetTexture(string n, Texture v) => props[n] = v;
    public Texture GetTexture(string n) => Get<Texture>(n);
    public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
}
public enum TextureWrapMode { Repeat, Clamp }
public enum TextureFormat { RGBA32 = 4 }
public partial class Texture : Object
{
    public int width, height;
    public TextureWrapMode wrapMode;
}
public partial class Texture2D : Texture
{
    public TextureFormat format;
    public bool linear;
    public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear = false) { this.width = width; this.height = height; this.format = format; this.linear = linear; }
}
public static partial class ImageConversion
{
    // Reads the size from a PNG's IHDR chunk; anything that is not a PNG is refused.
    public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable = false)
    {
        byte[] sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
        // Unity's LoadImage also accepts JPG data, which this check turns away with false.
        if (tex == null || data == null || data.Length < 24 || !data.Take(8).SequenceEqual(sig) || System.Text.Encoding.ASCII.GetString(data, 12, 4) != "IHDR") return false;
        int Be(int o) => data[o] << 24 | data[o + 1] << 16 | data[o + 2] << 8 | data[o + 3];
        // Only the size is taken from the header: the texture gets no pixels, whereas Unity fills
        // it with the decoded image.
        tex.width = Be(16); tex.height = Be(20);
        return true;
    }
}
public partial class Sprite : Object
{
    public Texture2D texture;
    public Rect rect;
    public Vector2 pivot;
    /// <summary>
    /// pixelsPerUnit is dropped, and pivot is kept as the normalised value passed in. Unity's
    /// Sprite.pivot is in pixels, so pivot (0.5, 0.5) on a 100 by 100 rect reads back as (50, 50)
    /// in Unity but (0.5, 0.5) here.
    /// </summary>
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) => new Sprite { texture = texture, rect = rect, pivot = pivot };
}
public partial struct BoneWeight
{
    public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
    public float weight0, weight1, weight2, weight3;
}
public partial class Mesh : Object
{
    public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
    public Vector4[] tangents = new Vector4[0];
    public Vector2[] uv = new Vector2[0];
    public Color[] colors = new Color[0];
    public Color32[] colors32 = new Color32[0];
    public int[] triangles = new int[0];
    public BoneWeight[] boneWeights = new BoneWeight[0];
    public Matrix4x4[] bindposes = new Matrix4x4[0];
    public Bounds bounds;
    public Rendering.IndexFormat indexFormat;
    public int vertexCount => vertices.Length;
    public void RecalculateBounds()
    {
        if (vertices.Length == 0) { bounds = default; return; }
        var b = new Bounds(vertices[0], Vector3.zero); foreach (var v in vertices) b.Encapsulate(v); bounds = b;
    }
    public void Clear() { vertices = normals = new Vector3[0]; tangents = new Vector4[0]; uv = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; triangles = new int[0]; }
}

public partial class Renderer : Component
{
    public bool enabled = true;
    public Material[] sharedMaterials = new Material[0];
    public Material sharedMaterial { get => sharedMaterials.FirstOrDefault(); set => sharedMaterials = new[] { value }; }
    public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
    public bool receiveShadows = true;
}
public partial class SkinnedMeshRenderer : Renderer
{
    public Mesh sharedMesh;
    public Transform[] bones = new Transform[0];
    public Transform rootBone;
    public bool updateWhenOffscreen;
    public Bounds localBounds;
}
public enum LineTextureMode { Stretch, Tile }
public partial class LineRenderer : Renderer
{
    Vector3[] points = new Vector3[0];
    public bool useWorldSpace = true;
    public float widthMultiplier = 1;
    public Color startColor = Color.white, endColor = Color.white;
    public LineTextureMode textureMode;
    public int numCapVertices, numCornerVertices;
    public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
    public void SetPosition(int i, Vector3 p) => points[i] = p;
    public Vector3 GetPosition(int i) => points[i];
    public void SetPositions(Vector3[] ps) { for (int i = 0; i < Math.Min(ps.Length, points.Length); i++) points[i] = ps[i]; }
    public int GetPositions(Vector3[] ps) { int n = Math.Min(ps.Length, points.Length); Array.Copy(points, ps, n); return n; }
}

public static partial class Graphics
{
    public partial struct Draw { public Mesh mesh; public Matrix4x4 matrix; public Material material; public Camera camera; }
    public static readonly List<Draw> Draws = new List<Draw>();
    public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera = null) => Draws.Add(new Draw { mesh = mesh, matrix = matrix, material = material, camera = camera });
}

public partial class AssetBundle : Object
{
    internal static readonly List<AssetBundle> loaded = new List<AssetBundle>();
    string[] names;
    // The bundle file is plain text: one asset path per line, # comments.
    public static AssetBundle LoadFromFile(string path)
    {
        if (!File.Exists(path)) return null;
        var b = new AssetBundle { name = Path.GetFileName(path), names = File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToArray() };
        loaded.Add(b); return b;
    }
    public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => loaded.Where(b => b).ToArray();
    public string[] GetAllAssetNames() => names.ToArray();
    public T LoadAsset<T>(string n) where T : Object
    {
        if (!names.Contains(n)) return null;
        // Each call makes a new, empty object with only its name set, so two loads of one path
        // give two different objects. Unity loads the asset's contents and returns the same object
        // for repeated loads.
        var o = (T)Activator.CreateInstance(typeof(T), true); o.name = n; return o;
    }
}

public partial class AudioClip : Object
{
    float[] data = new float[0];
    public int samples, channels, frequency;
    public float length => frequency == 0 ? 0 : (float)samples / frequency;
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
    public bool SetData(float[] d, int offset) { Array.Copy(d, 0, data, offset, Math.Min(d.Length, data.Length - offset)); return true; }
}
public partial class AudioSource : Behaviour
{
    [NonSerialized] float until = float.NegativeInfinity;
    public AudioClip clip;
    public float volume = 1, spatialBlend;
    public bool loop;
    public void Play() => until = clip ? Time.time + clip.length : float.NegativeInfinity;
    public void Stop() => until = float.NegativeInfinity;
    public bool isPlaying => clip && (loop && until > float.NegativeInfinity || Time.time < until);
}
}

namespace UnityEngine.Rendering
{
public enum ShadowCastingMode { Off, On }
public enum IndexFormat { UInt16, UInt32 }
}

namespace UnityEngine.EventSystems
{
public partial class UIBehaviour : MonoBehaviour { }
public partial class EventSystem : UIBehaviour
{
    public static EventSystem current;
    public GameObject currentSelectedGameObject;
}
}
