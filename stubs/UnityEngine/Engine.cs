// Stand-in for Unity's player loop: scene objects, frames, coroutines, scenes, and the members the start program uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static List<(Behaviour b, bool on)> pending = new List<(Behaviour, bool)>();
        static string sceneToLoad;
        static bool inStep;
        static int depth;
        internal static int batch, frame;
        internal static bool QuitRequested;

        internal static List<GameObject> Roots => objects.FindAll(g => !g.destroyed && g.transform.parentT == null);

        // one frame of 1/60 s
        internal static void Step()
        {
            inStep = true;
            frame++;
            Time.Advance();
            Input.Latch();
            foreach (var b in behaviours.ToArray()) if (Live(b)) TryStart(b);
            // Physics and trigger checks run once per frame here, and no FixedUpdate message is
            // ever sent, whereas Unity steps physics and FixedUpdate on their own fixed timestep.
            Physics.Step();
            foreach (var b in behaviours.ToArray()) if (Live(b)) { TryStart(b); Send(b, "Update"); }
            foreach (var c in coroutines.ToArray()) if (Alive(c) && Ready(c)) Advance(c);
            coroutines.RemoveAll(c => !Alive(c));
            DG.Tweening.DOTween.Step(Time.deltaTime, Time.unscaledDeltaTime);
            foreach (var b in behaviours.ToArray()) if (Live(b)) Send(b, "LateUpdate");
            for (int i = 0; i < destroyQueue.Count; i++) destroyQueue[i].Kill();
            destroyQueue.Clear();
            behaviours.RemoveAll(b => b.destroyed);
            objects.RemoveAll(g => g.destroyed);
            inStep = false;
            if (sceneToLoad != null) { string s = sceneToLoad; sceneToLoad = null; LoadScene(s); }
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.on && b.awoken && b.go.activeInHierarchy;
        static void TryStart(MonoBehaviour b)
        {
            if (b.started) return;
            b.started = true;
            Send(b, "Start");
        }

        // a script message; an exception is printed and the frame goes on
        internal static void Send(MonoBehaviour b, string message, object arg = null)
        {
            var mi = Messages.Find(b.GetType(), message);
            if (mi == null) return;
            depth++;
            try
            {
                object r = mi.Invoke(b, BindingFlags.DoNotWrapExceptions, null, mi.GetParameters().Length == 0 ? null : new[] { arg }, null);
                if (r is IEnumerator e) b.StartCoroutine(e);
            }
            catch (Exception e) { Report(e); }
            finally { depth--; }
        }

        internal static void Report(Exception e)
        {
            // Only the first stack-trace line is logged, where Unity's console shows the whole
            // trace.
            string top = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
            Debug.LogError(e.GetType().FullName + ": " + e.Message + "\n  " + top);
        }

        // activation changes of a subtree: Awake/OnEnable or OnDisable
        internal static void Activation(GameObject go, bool on)
        {
            batch++;
            try { Walk(go, on); }
            finally { EndBatch(); }
        }
        static void Walk(GameObject go, bool on)
        {
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b)
                {
                    if (on) pending.Add((b, true));
                    else
                    {
                        if (b is MonoBehaviour m) m.gen++;
                        if (b.on && b.awoken) pending.Add((b, false));
                    }
                }
            foreach (Transform ch in go.transform) if (ch.go.self) Walk(ch.go, on);
        }

        internal static void Queue(Behaviour b, bool on)
        {
            pending.Add((b, on));
            if (batch == 0) Flush();
        }
        internal static void EndBatch()
        {
            if (--batch == 0) Flush();
        }
        static void Flush()
        {
            var mine = pending;
            pending = new List<(Behaviour, bool)>();
            foreach (var (b, on) in mine)
            {
                if (b.destroyed) continue;
                var m = b as MonoBehaviour;
                if (!on) { if (m != null) Send(m, "OnDisable"); continue; }
                if (!b.go.activeInHierarchy) continue;
                if (!b.awoken) { b.awoken = true; if (m != null) Send(m, "Awake"); }
                if (b.on && m != null && !b.destroyed && b.go.activeInHierarchy) Send(m, "OnEnable");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("StartCoroutine: " + owner.name + " is inactive, the coroutine does not start");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, gen = owner.gen };
            Advance(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        static bool Alive(Coroutine c) => !c.done && c.gen == c.owner.gen && !c.owner.destroyed;

        static bool Ready(Coroutine c)
        {
            if (frame < c.resumeFrame) return false;
            if (c.timed && Time.time + 1e-4f < c.resumeTime) return false;
            return c.waitFor == null || !Alive(c.waitFor);
        }

        static void Advance(Coroutine c)
        {
            bool more;
            depth++;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            finally { depth--; }
            if (!more) { c.done = true; return; }
            object y = c.routine.Current;
            c.resumeFrame = frame + 1;
            c.timed = false; c.waitFor = null;
            if (y is WaitForSeconds w) { c.timed = true; c.resumeTime = Time.time + w.seconds; }
            else if (y is Coroutine co) c.waitFor = co;
            else if (y is IEnumerator e) c.waitFor = StartCoroutine(c.owner, e);
            // null, a number or a WWW (done at once): the next frame
        }

        internal static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>
        /// Called outside a frame and outside any script message, the scene is built at once, while
        /// Unity always completes a scene load in a later frame.
        /// </summary>
        internal static void LoadScene(string name)
        {
            // from a script it waits for the end of the frame, as in Unity
            if (inStep || depth > 0) { sceneToLoad = name; return; }
            foreach (var g in Roots) if (!g.keep) g.Kill();
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            batch++;
            try { scenes[name](); }
            finally { EndBatch(); }
        }

        internal static GameObject LoadLayout(string filePath)
        {
            var root = Prefab.Parse(File.ReadAllText(filePath), Path.GetFileNameWithoutExtension(filePath));
            batch++;
            try { root.Enter(); }
            finally { EndBatch(); }
            return root;
        }

        /// <summary>
        /// Unlike Unity's GameObject.Find, which returns only active objects, this skips only
        /// destroyed ones, so inactive objects are found too.
        /// </summary>
        internal static GameObject Find(string path)
        {
            int i = path.IndexOf('/');
            string first = i < 0 ? path : path.Substring(0, i);
            foreach (var g in objects)
            {
                if (g.destroyed || g.name != first) continue;
                if (i < 0) return g;
                var t = g.transform.Find(path.Substring(i + 1));
                if (t != null) return t.gameObject;
            }
            return null;
        }

        internal static void PressKey(KeyCode key) => Input.pendingKeys.Add(key);
        internal static void SetMouse(Vector3 pos, bool down) => Input.SetMouse(pos, down);
    }
}
