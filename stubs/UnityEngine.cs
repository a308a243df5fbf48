// Stand-in for the Unity engine (UnityEngine): not Unity. A plain object model with Unity's life
// cycle (Awake, Start, Update, coroutines, OnMouseDown, OnMouseDrag, OnDestroy), scenes built by
// functions and a frame runner (Engine), with no rendering and no physics but a point test for 2D
// colliders. Only the members the project's scripts call, plus Engine for the host (example/ and
// the tests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public enum Space { World, Self }

    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        internal virtual bool IsDead => destroyed;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.IsDead;

        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>
        /// Only prefabs made by Engine.Prefab can be copied: the copy is rebuilt by the prefab's
        /// factory rather than cloned from the original's current state. A component passed in
        /// fails here, while Unity copies its GameObject and returns the matching component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)Engine.Instantiate(original as GameObject);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Engine.Instantiate(original as GameObject);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return (T)(Object)copy;
        }

        /// <summary>As in Unity, the object goes at the end of the frame (Engine.EndOfFrame).</summary>
        public static void Destroy(Object obj)
        {
            if (obj) Engine.pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Marks the root of whatever object is given as kept, even for a child object; Unity
            // applies this only to root objects and warns for a child.
            var go = target as GameObject ?? (target as Component).gameObject;
            go.transform.root.gameObject.persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => Engine.Find(type, false).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Find(typeof(T), false).Cast<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent;
        internal Func<GameObject> factory;
        bool active = true;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Engine.objects.Add(this);
        }

        internal GameObject(string name, Func<GameObject> factory)
        {
            this.name = name;
            this.factory = factory;
            Attach(new Transform());
        }

        public Transform transform { get; private set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        void Attach(Component c)
        {
            c.gameObject = this;
            if (c is Transform t)
            {
                if (transform != null)
                {
                    t.TakeOver(transform);
                    components.Remove(transform);
                }
                transform = t;
                components.Insert(0, t);
            }
            else
            {
                components.Add(c);
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            // Only switching an object on does anything more: Awake runs for components not yet
            // awoken. Neither OnEnable nor OnDisable is ever called, unlike Unity.
            if (value) Engine.AwakeAll();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            Engine.InitSerialized(c);
            Attach(c);
            Engine.AwakeAll();
            return c;
        }

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T);

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                var found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public static GameObject Find(string name) => Engine.Live().FirstOrDefault(g => g.activeInHierarchy && g.name == name);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        internal override bool IsDead => destroyed || gameObject.IsDead;
        internal bool awoken, started;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 local;
        public Quaternion rotation = Quaternion.identity;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        internal Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;

        public Vector3 localPosition { get => local; set => local = value; }

        public Vector3 position
        {
            // The world position is the parent's position plus the local offset, with no parent
            // rotation or scale applied, unlike Unity's Transform.
            get => parentTransform == null ? local : parentTransform.position + local;
            set => local = parentTransform == null ? value : value - parentTransform.position;
        }

        public void SetParent(Transform newParent)
        {
            var world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = world;
        }

        internal void TakeOver(Transform old)
        {
            local = old.local;
            parentTransform = old.parentTransform;
            children.AddRange(old.children);
            foreach (var child in children) child.parentTransform = this;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(old)] = this;
        }

        public Transform GetChild(int index) => children[index];

        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

        /// <summary>
        /// The Space argument is ignored and the angles are simply added to the Euler angles,
        /// whereas Unity rotates about local or world axes as asked.
        /// </summary>
        public void Rotate(float x, float y, float z, Space relativeTo) => rotation = new Quaternion(rotation.eulerAngles + new Vector3(x, y, z));
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, anchoredPosition;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            if (Engine.Step(co)) Engine.coroutines.Add(co);
            return co;
        }

        /// <summary>Unity stops by name only the coroutines started by name, and none are here.</summary>
        public void StopCoroutine(string methodName) { }

        public static void print(object message) => Debug.Log(message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var distance = Distance(current, target);
            return distance <= maxDistanceDelta || distance == 0 ? target : current + (target - current) * (maxDistanceDelta / distance);
        }

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public Quaternion(Vector3 eulerAngles) { this.eulerAngles = eulerAngles; }
        public static Quaternion identity => new Quaternion(Vector3.zero);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        /// <summary>As Unity does with an exception in a script's callback: logged, and the frame goes on.</summary>
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step of 0.05 seconds that only Engine.Frame adds to time, so 20 frames make one
        /// second; Unity measures each frame's real duration.
        /// </summary>
        public static float deltaTime = 0.05f;
        public static float time;
    }

    public static class Mathf
    {
        public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
    }

    public static class Random
    {
        static System.Random generator = new System.Random();
        public static void InitState(int seed) => generator = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live in memory and are cleared by Engine.Reset, not saved as Unity saves them. A
        /// missing key reads as an empty string, as in Unity.
        /// </summary>
        internal static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public static string GetString(string key) => values.TryGetValue(key, out var v) ? v : "";
        public static void SetString(string key, string value) => values[key] = value;
        public static bool HasKey(string key) => values.ContainsKey(key);
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        /// <summary>
        /// Always false, so no button ever reads as held, even during Engine.Click and Engine.Drag;
        /// Unity reports the real button state.
        /// </summary>
        public static bool GetMouseButton(int button) => false;
    }

    /// <summary>Missing art: a blank placeholder that has only its name.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    /// <summary>Screen and world coordinates are the same here.</summary>
    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    /// <summary>A box of this size around its object's position.</summary>
    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(1f, 1.4f);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>The topmost (smallest z, then newest) active collider at the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction is ignored: this is a point test against each collider's box, measured
            // from its object's world x and y, not a cast along a ray as in Unity.
            var hit = Engine.Find(typeof(Collider2D), false).Cast<Collider2D>()
                .Where(c => c.enabled && Math.Abs(c.transform.position.x - origin.x) <= c.size.x / 2 && Math.Abs(c.transform.position.y - origin.y) <= c.size.y / 2)
                .Select((c, i) => (c, i)).OrderBy(p => p.c.transform.position.z).ThenByDescending(p => p.i).Select(p => p.c).FirstOrDefault();
            return new RaycastHit2D { collider = hit };
        }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.Find(typeof(T), true).Cast<T>().ToArray();
    }

    /// <summary>
    /// The host's side of the stand-in: scenes and prefabs built by functions, the frame runner,
    /// mouse clicks and a reset between sessions.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static int loading;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Reset()
        {
            foreach (var go in objects) go.destroyed = true;
            objects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            scenes.Clear();
            PlayerPrefs.values.Clear();
            SceneManagement.SceneManager.Reset();
            Time.time = 0;
            loading = 0;
        }

        /// <summary>A prefab: Instantiate builds a new copy with this function.</summary>
        public static GameObject Prefab(string name, Func<GameObject> build) => new GameObject(name, build);

        internal static GameObject Instantiate(GameObject prefab)
        {
            loading++;
            var copy = prefab.factory();
            copy.name = prefab.name + "(Clone)";
            loading--;
            AwakeAll();
            return copy;
        }

        /// <summary>Builds a scene with Awake held back until every object and reference is in place.</summary>
        public static void Build(Action build)
        {
            loading++;
            build();
            loading--;
            AwakeAll();
        }

        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed).ToList();

        internal static IEnumerable<Component> Find(Type type, bool includeInactive) =>
            Live().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed)).ToList();

        internal static void InitSerialized(Component c)
        {
            for (var t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.GetValue(c) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    if (f.FieldType == typeof(string)) f.SetValue(c, "");
                    else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
            }
        }

        internal static void AwakeAll()
        {
            if (loading > 0) return;
            foreach (var go in Live())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToList())
                {
                    if (c.awoken || c.IsDead) continue;
                    c.awoken = true;
                    Call(c, "Awake");
                }
            }
        }

        /// <summary>Calls a life cycle method by name, private or inherited, if the component has it; an exception is logged.</summary>
        public static void Call(Component c, string method)
        {
            var type = c.GetType();
            if (!methods.TryGetValue((type, method), out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, method)] = m;
            }
            try
            {
                m?.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static bool Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            // Any yield other than WaitForSeconds resumes on the next frame, so yielding a nested
            // coroutine does not wait for it to finish, as it would in Unity.
            co.resumeAt = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : Time.time + 1e-3f;
            return true;
        }

        /// <summary>One frame: Start where due, Update, coroutines, then the end of the frame.</summary>
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            var running = Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Behaviour>().ToList();
            foreach (var b in running.Where(b => !b.started && b.enabled && !b.IsDead))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in running.Where(b => b.started && b.enabled && !b.IsDead && b.gameObject.activeInHierarchy))
                Call(b, "Update");
            foreach (var co in coroutines.ToList())
            {
                if (co.owner.IsDead || !co.owner.gameObject.activeInHierarchy) coroutines.Remove(co);
                else if (Time.time + 1e-4f >= co.resumeAt && !Step(co)) coroutines.Remove(co);
            }
            EndOfFrame();
        }

        public static void Wait(float seconds)
        {
            var frames = (int)Math.Ceiling(seconds / Time.deltaTime - 1e-3);
            for (var i = 0; i < frames; i++) Frame();
        }

        public static void EndOfFrame()
        {
            while (pendingDestroy.Count > 0)
            {
                var obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                Call(c, "OnDestroy");
                return;
            }
            var go = (GameObject)obj;
            foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            // OnDestroy goes to every remaining component, including ones never awoken because
            // their object was never active; Unity calls it only for objects that were once
            // active.
            foreach (var comp in go.components.ToList()) Call(comp, "OnDestroy");
            go.destroyed = true;
            go.transform.parent?.children.Remove(go.transform);
            objects.Remove(go);
        }

        /// <summary>Destroys the objects of the current scene, all but those kept by DontDestroyOnLoad.</summary>
        internal static void UnloadScene()
        {
            foreach (var go in Live().Where(g => g.transform.parent == null && !g.persistent)) DestroyNow(go);
        }

        /// <summary>The mouse goes down at a world point: OnMouseDown to the topmost object there.</summary>
        public static GameObject Click(Vector3 point)
        {
            Input.mousePosition = point;
            var hit = Physics2D.Raycast(point, Vector2.zero);
            var pressed = hit ? hit.collider.gameObject : null;
            SendMouse(pressed, "OnMouseDown");
            return pressed;
        }

        /// <summary>The held mouse moves to a world point: OnMouseDrag to the object that got OnMouseDown.</summary>
        public static void Drag(GameObject pressed, Vector3 point)
        {
            Input.mousePosition = point;
            SendMouse(pressed, "OnMouseDrag");
        }

        static void SendMouse(GameObject target, string message)
        {
            if (target)
            {
                foreach (var b in target.components.OfType<Behaviour>().Where(b => b.enabled).ToList())
                    Call(b, message);
            }
            EndOfFrame();
        }
    }
}
