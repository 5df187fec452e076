// Stand-in for Unity's Object, GameObject, Component, Behaviour, MonoBehaviour and coroutine types, written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal string objName = "";

        public virtual string name { get => objName; set => objName = value; }

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object ob ? this == ob : (o == null && destroyed);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, default, default);

        static Object Clone(Object original, Transform parent, bool place, Vector3 pos, Quaternion rot)
        {
            GameObject src = original is Component c ? c.gameObject : (GameObject)original;
            Engine.batch++;
            GameObject copy;
            try
            {
                copy = Prefab.Copy(src);
                copy.name = src.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, false);
                if (place) { copy.transform.position = pos; copy.transform.rotation = rot; }
                copy.Enter();
            }
            finally { Engine.EndBatch(); }
            return original is Component oc ? copy.GetComponent(oc.GetType()) : copy;
        }

        public static void Destroy(Object obj) { if (obj != null) Engine.destroyQueue.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (obj != null) obj.Kill(); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            // Unity applies DontDestroyOnLoad only to root objects and warns otherwise; this stub
            // instead marks the root of the given object's hierarchy, so that whole tree survives
            // scene loads.
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in Engine.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (typeof(T) == typeof(GameObject)) { list.Add(go as T); continue; }
                foreach (var c in go.components) if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        internal virtual void Kill() { destroyed = true; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true, inScene, keep, dying;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { Enter(); }
        internal GameObject(string name, bool rect)
        {
            objName = name;
            AddInternal(rect ? new RectTransform() : new Transform());
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => self;
        public bool activeInHierarchy => self && inScene && !dying && !destroyed && (transform.parentT == null || transform.parentT.go.activeInHierarchy);


        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            if (activeInHierarchy != was) Engine.Activation(this, !was);
        }

        // puts a newly built object tree into the scene
        internal void Enter()
        {
            Register();
            if (activeInHierarchy) Engine.Activation(this, true);
        }
        void Register()
        {
            inScene = true;
            Engine.objects.Add(this);
            foreach (var c in components) if (c is MonoBehaviour m) Engine.behaviours.Add(m);
            foreach (Transform ch in transform) ch.gameObject.Register();
        }

        internal T AddInternal<T>(T c) where T : Component
        {
            c.go = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            AddInternal(c);
            if (inScene)
            {
                if (c is MonoBehaviour m) Engine.behaviours.Add(m);
                if (activeInHierarchy && c is Behaviour b) { Engine.batch++; Engine.Queue(b, true); Engine.EndBatch(); }
            }
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t && !c.destroyed) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (var go in Engine.objects) if (!go.destroyed && go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>
        /// With no receiving method this does nothing, whereas Unity's default SendMessage option
        /// logs an error when no component has the method.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToArray()) if (c is MonoBehaviour m && !m.destroyed) Engine.Send(m, methodName, value);
        }

        internal override void Kill()
        {
            if (destroyed) return;
            if (activeInHierarchy) Engine.Activation(this, false);
            dying = true;
            for (int i = transform.childCount - 1; i >= 0; i--) transform.GetChild(i).gameObject.Kill();
            foreach (var c in components.ToArray()) if (c is MonoBehaviour m && m.awoken) Engine.Send(m, "OnDestroy");
            foreach (var c in components) c.destroyed = true;
            destroyed = true;
            if (transform.parent != null && !transform.parent.destroyed) transform.parent.children.Remove(transform);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();

        internal override void Kill()
        {
            if (destroyed) return;
            // Destroying a Transform here kills the whole GameObject, whereas Unity refuses to
            // destroy a Transform and logs an error.
            if (this is Transform) { go.Kill(); return; }
            if (this is Behaviour b && b.enabled && go.activeInHierarchy) Engine.Queue(b, false);
            if (this is MonoBehaviour m && m.awoken) Engine.Send(m, "OnDestroy");
            destroyed = true;
            go.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool on = true, awoken;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (go != null && go.activeInHierarchy && awoken) { Engine.batch++; Engine.Queue(this, value); Engine.EndBatch(); }
            }
        }
        public bool isActiveAndEnabled => on && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal int gen;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopAllCoroutines() { gen++; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal Coroutine waitFor;
        internal float resumeTime;
        internal int resumeFrame, gen;
        internal bool timed;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // message methods found by name (private or inherited), cached per type
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type t, string name)
        {
            if (cache.TryGetValue((t, name), out var mi)) return mi;
            for (Type x = t; mi == null && x != typeof(MonoBehaviour); x = x.BaseType)
                foreach (var c in x.GetMethods(All)) if (c.Name == name && c.GetParameters().Length <= 1) { mi = c; break; }
            return cache[(t, name)] = mi;
        }
    }
}
