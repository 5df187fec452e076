// Stand-in for Unity's Resources and asset types (TextAsset, Texture, Sprite, AudioClip) and the prefab layout loader, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] data) { this.data = data; }
        public string text => Encoding.UTF8.GetString(data);
    }

    public class Texture : Object { }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly string[] textExt = { ".json", ".txt", ".bytes", "" };
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out var hit)) return hit;
            string full = Path.Combine(Root, path), name = Path.GetFileName(path);
            Object r = null;
            if (type == typeof(TextAsset))
            {
                foreach (var e in textExt)
                    if (File.Exists(full + e)) { r = new TextAsset(File.ReadAllBytes(full + e)) { name = name }; break; }
            }
            else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (File.Exists(full + ".prefab"))
                {
                    var go = Prefab.Parse(File.ReadAllText(full + ".prefab"), name);
                    r = type == typeof(GameObject) ? go : go.GetComponent(type);
                }
            }
            else
            {
                // For any type other than text, prefabs and components, this stub only checks that
                // some file with the name exists and returns a blank instance named after it.
                // Unity instead loads the asset's content, such as a Texture's pixels or an
                // AudioClip's samples.
                string dir = Path.GetDirectoryName(full);
                if (Directory.Exists(dir) && Directory.GetFiles(dir, name + ".*").Length > 0)
                {
                    r = (Object)Activator.CreateInstance(type);
                    r.name = name;
                }
            }
            if (r != null) cache[(path, type)] = r;
            return r;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Select(f => Path.GetFileNameWithoutExtension(f)).Distinct()
                .OrderBy(n => n, StringComparer.Ordinal)
                .Select(n => Load<T>(path.TrimEnd('/') + "/" + n)).Where(a => a != null).ToArray();
        }
    }

    // prefab layouts: the text format of DESIGN.md, and copying of object trees
    internal static class Prefab
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly Regex token = new Regex("\\S*?\"[^\"]*\"\\S*|\\S+");

        internal static GameObject Parse(string text, string fallbackName)
        {
            GameObject root = null;
            var stack = new List<GameObject>();
            foreach (var raw in text.Replace("\r", "").Split('\n'))
            {
                if (raw.Trim().Length == 0) continue;
                int depth = (raw.Length - raw.TrimStart(' ').Length) / 2;
                var parts = token.Matches(raw).Select(m => m.Value).ToList();
                var go = new GameObject(Unquote(parts[0]), true);
                if (depth == 0) root = go;
                else
                {
                    var p = stack[depth - 1].transform;
                    go.transform.parentT = p;
                    p.children.Add(go.transform);
                }
                if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(go);
                foreach (var t in parts.Skip(1)) Apply(go, t);
            }
            if (root == null) root = new GameObject(fallbackName, true);
            return root;
        }

        static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;

        static void Apply(GameObject go, string t)
        {
            int eq = t.IndexOf('=');
            if (eq < 0)
            {
                var type = FindType(t);
                if (!typeof(Transform).IsAssignableFrom(type)) go.AddInternal((Component)Activator.CreateInstance(type, true));
                return;
            }
            string key = t.Substring(0, eq), val = Unquote(t.Substring(eq + 1));
            if (key == "tag") { go.tag = val; return; }
            if (key == "layer") { go.layer = int.Parse(val); return; }
            if (key == "active") { go.self = bool.Parse(val); return; }
            int dot = key.IndexOf('.');
            string tn = key.Substring(0, dot), member = key.Substring(dot + 1);
            var comp = go.components.FirstOrDefault(c => Named(c.GetType(), tn))
                ?? throw new Exception("layout: no component " + tn + " on " + go.name);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var f = comp.GetType().GetField(member, flags);
            if (f != null) { f.SetValue(comp, Convert(val, f.FieldType)); return; }
            var p = comp.GetType().GetProperty(member, flags)
                ?? throw new Exception("layout: no field " + key + " on " + go.name);
            p.SetValue(comp, Convert(val, p.PropertyType));
        }

        static bool Named(Type t, string n)
        {
            for (; t != null; t = t.BaseType) if (t.Name == n) return true;
            return false;
        }

        static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            try { Assembly.Load("Game"); } catch (Exception) { }
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == typeof(Object).Assembly ? 0 : 1))
            {
                if (a.IsDynamic || a.GetName().Name.StartsWith("System") || a.GetName().Name.StartsWith("Microsoft")) continue;
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                t = all.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                if (t != null) return types[name] = t;
            }
            throw new Exception("layout: unknown component " + name);
        }

        static object Convert(string v, Type t)
        {
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(string)) return v;
            if (t == typeof(int)) return int.Parse(v, inv);
            if (t == typeof(float)) return float.Parse(v, inv);
            if (t == typeof(double)) return double.Parse(v, inv);
            if (t == typeof(bool)) return bool.Parse(v);
            if (t.IsEnum) return Enum.Parse(t, v, true);
            if (t == typeof(Vector2) || t == typeof(Vector3))
            {
                var n = v.Split(',').Select(x => float.Parse(x, inv)).ToArray();
                return t == typeof(Vector2) ? new Vector2(n[0], n[1]) : new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
            }
            if (t.IsArray)
            {
                var items = v.Length == 0 ? new string[0] : v.Split(';');
                var arr = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(Convert(items[i], t.GetElementType()), i);
                return arr;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                var asset = Resources.Load(v, t);
                if (asset != null) return asset;
                string name = v.Substring(v.LastIndexOf('/') + 1);
                if (t == typeof(GameObject)) return new GameObject(name, true);
                if (typeof(Component).IsAssignableFrom(t)) return new GameObject(name, true).AddInternal((Component)Activator.CreateInstance(t, true));
                var o = (Object)Activator.CreateInstance(t, true);
                o.name = name;
                return o;
            }
            throw new Exception("layout: can't set a " + t.Name + " from " + v);
        }

        // Instantiate: a copy of the tree with its components' field values
        internal static GameObject Copy(GameObject src)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            var root = CopyTree(src, map, pairs);
            foreach (var (a, b) in pairs) CopyFields(a, b, map);
            return root;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var st = src.transform;
            var g = new GameObject(src.name, st is RectTransform) { tag = src.tag, layer = src.layer };
            g.self = src.self;
            var gt = g.transform;
            gt.localPosition = st.localPosition; gt.localRotation = st.localRotation; gt.localScale = st.localScale;
            if (st is RectTransform sr) ((RectTransform)gt).sizeDelta = sr.sizeDelta;
            map[src] = g; map[st] = gt;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = g.AddInternal((Component)Activator.CreateInstance(c.GetType(), true));
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in st.children)
            {
                var cg = CopyTree(ch.go, map, pairs);
                cg.transform.parentT = gt;
                gt.children.Add(cg.transform);
            }
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).on = b.on;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool stand = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // For game types this copies only public fields not marked NonSerialized.
                    // Unity's Instantiate also copies private fields marked SerializeField.
                    if (!stand && (!f.IsPublic || f.IsNotSerialized)) continue;
                    object v = f.GetValue(from);
                    if (v is Object o) v = map.TryGetValue(o, out var m) ? m : o;
                    else if (v is Array a)
                    {
                        var na = (Array)a.Clone();
                        for (int i = 0; i < na.Length; i++) if (na.GetValue(i) is Object e && map.TryGetValue(e, out var me)) na.SetValue(me, i);
                        v = na;
                    }
                    // other objects: the new component's own, or a fresh one for a stand-in
                    else if (v != null && !(v is string) && !v.GetType().IsValueType)
                        v = f.GetValue(to) ?? (stand && f.FieldType.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(f.FieldType) : null);
                    f.SetValue(to, v);
                }
            }
        }
    }
}
