// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject): the scene the game's scripts live in, without a renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string m_Name = "";
        public virtual string name { get => m_Name; set => m_Name = value; }

        /// <summary>Copies a GameObject with its whole hierarchy (references inside it point at the
        /// copies); other objects are copied field by field.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)Cloner.Clone(go);
            // A component is copied alone and stays on its GameObject, whereas Unity clones the
            // component's whole GameObject and returns the copy's component.
            return (T)original.MemberwiseClone();
        }

        /// <summary>Takes effect at the end of the current step, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            // Object has no == overload here, so after the step a destroyed object still compares
            // unequal to null, unlike in Unity.
            if (obj != null) PlayerLoop.destroyQueue.Add(obj);
        }
    }

    public class ScriptableObject : Object
    {
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool m_Active = true;
        internal bool destroyed;

        public GameObject(string name) : this(name, true) { }

        /// <summary>inScene is false for the templates that Resources loads.</summary>
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = AddComponent<RectTransform>();
            if (inScene) PlayerLoop.roots.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes; Unity would also call OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value) => m_Active = value;

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T);

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Awake and OnEnable are never called here, unlike Unity, which runs them when a component
        /// is added to an active object.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the routine up to its first yield now; the frames run the rest.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = this };
            if (co.MoveNext()) PlayerLoop.coroutines.Add(co);
            return co;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal float wait;

        internal bool MoveNext()
        {
            bool more = PlayerLoop.Guard(() => routine.MoveNext());
            // Any yielded value other than WaitForSeconds resumes on the next step, so yielding a
            // Coroutine does not wait for it to finish as it does in Unity.
            wait = more && routine.Current is WaitForSeconds w ? w.seconds : 0;
            return more;
        }
    }

    /// <summary>
    /// The frame loop of the stand-in: one frame is one fixed step of Time.deltaTime. Start runs
    /// once before a behaviour's first FixedUpdate/Update, then FixedUpdate, Update, coroutines, and
    /// at the end the objects destroyed during the step go.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Step()
        {
            // LateUpdate never runs here.
            Run("FixedUpdate");
            Run("Update");
            foreach (var co in coroutines.ToList())
            {
                // Disabling the behaviour alone drops its coroutines here, while Unity stops them
                // only when the object is deactivated or destroyed.
                if (!co.owner.isActiveAndEnabled) { coroutines.Remove(co); continue; }
                co.wait -= Time.deltaTime;
                if (co.wait <= 0 && !co.MoveNext()) coroutines.Remove(co);
            }
            foreach (var obj in destroyQueue)
            {
                if (obj is GameObject go)
                {
                    go.transform.SetParent(null);
                    roots.Remove(go);
                    go.destroyed = true;
                }
                else if (obj is Component c) c.gameObject.components.Remove(c);
            }
            destroyQueue.Clear();
        }

        static void Run(string message)
        {
            foreach (var b in Active<MonoBehaviour>().ToList())
            {
                if (!b.isActiveAndEnabled) continue;
                if (!b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
                Call(b, message);
            }
        }

        /// <summary>The components of type T on the scene's objects that are active in the hierarchy.</summary>
        internal static IEnumerable<T> Active<T>()
        {
            var stack = new Stack<Transform>(roots.Select(r => r.transform).Reverse());
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (!t.gameObject.activeSelf) continue;
                foreach (var c in t.gameObject.components)
                    if (c is T found) yield return found;
                for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
            }
        }

        static void Call(MonoBehaviour b, string message)
        {
            var key = (b.GetType(), message);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m != null) Guard(() => m.Invoke(b, null));
        }

        /// <summary>As in Unity, an exception from a callback is logged and the frame goes on.</summary>
        internal static bool Guard(Func<bool> action)
        {
            try { return action(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); return false; }
        }

        internal static void Guard(Action action) => Guard(() => { action(); return true; });
    }

    /// <summary>Copies a hierarchy for Instantiate, pointing references inside it at the copies.</summary>
    static class Cloner
    {
        public static GameObject Clone(GameObject original, bool inScene = true)
        {
            var map = new Dictionary<object, object>();
            var copy = CopyTree(original, null, inScene, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, (Component)pair.Value, map);
            return copy;
        }

        static GameObject CopyTree(GameObject source, Transform parent, bool inScene, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, inScene && parent == null);
            go.SetActive(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            var rect = (RectTransform)go.transform;
            var srcRect = (RectTransform)source.transform;
            rect.position = srcRect.position;
            rect.localScale = srcRect.localScale;
            rect.offsetMin = srcRect.offsetMin;
            rect.offsetMax = srcRect.offsetMax;
            foreach (var c in source.components)
                if (!(c is Transform)) map[c] = go.AddComponent(c.GetType());
            if (parent != null) go.transform.SetParent(parent);
            foreach (Transform child in source.transform) CopyTree(child.gameObject, go.transform, inScene, map);
            return go;
        }

        /// <summary>
        /// Every field is copied, private ones included, while Unity's clone copies only serialized
        /// fields and leaves the rest at their defaults.
        /// </summary>
        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (var t = source.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.Name != nameof(MonoBehaviour.started)) f.SetValue(target, Remap(f.GetValue(source), map));
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is Events.UnityEventBase e) return e.CloneWith(target => (GameObject)Remap(target, map));
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }
}
