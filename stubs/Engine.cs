// Stand-in for the engine (UnityEngine): not the real engine; only what this game's code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Not engine API: the driver a host uses to build a scene, run frames and hear what happens.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static bool loading = true;

        /// <summary>One short line for each thing a player would see or hear happen.</summary>
        public static event Action<string> Log;
        public static bool QuitRequested { get; internal set; }
        public static bool IsLoading => loading;
        /// <summary>Scene objects (not prefabs) in creation order.</summary>
        public static List<GameObject> SceneObjects => objects.FindAll(o => !o.m_prefab);

        internal static void Say(string line) => Log?.Invoke(line);

        /// <summary>Destroys everything, resets time, input, screen and settings, and starts loading.</summary>
        public static void NewScene()
        {
            foreach (var go in objects.ToArray()) Kill(go);
            objects.Clear();
            Time.Reset();
            Input.Clear(true);
            Screen.Reset();
            QualitySettings.Reset();
            Application.targetFrameRate = -1;
            QuitRequested = false;
            Facebook.Unity.FB.Reset();
            loading = true;
        }

        /// <summary>Marks go and its children as an asset: outside the scene, no messages.</summary>
        public static void MarkPrefab(GameObject go)
        {
            go.m_prefab = true;
            foreach (var c in go.transform.m_children) MarkPrefab(c.gameObject);
        }

        /// <summary>Ends loading: Awake on every active scene object, in creation order.</summary>
        public static void LoadScene()
        {
            loading = false;
            foreach (var go in objects.ToArray()) AwakeComponents(go);
        }

        /// <summary>
        /// Only Start and Update are sent, while a Unity frame also sends LateUpdate and
        /// FixedUpdate.
        /// </summary>
        public static void Frame(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            Input.BeginFrame();
            var snapshot = objects.ToArray();
            foreach (var go in snapshot)
                foreach (var mb in Behaviours(go))
                    if (!mb.m_started && mb.m_awoken && mb.m_enabled && !mb.m_destroyed && go.activeInHierarchy)
                    {
                        mb.m_started = true;
                        Send(mb, "Start");
                    }
            foreach (var go in snapshot)
                foreach (var mb in Behaviours(go))
                    if (mb.m_started && mb.m_enabled && !mb.m_destroyed && go.activeInHierarchy) Send(mb, "Update");
            Input.Clear();
        }

        public static void Pause(bool paused)
        {
            foreach (var go in objects.ToArray())
                foreach (var mb in Behaviours(go))
                    if (mb.m_awoken && mb.m_enabled && !mb.m_destroyed && go.activeInHierarchy) Send(mb, "OnApplicationPause", paused);
        }

        static List<MonoBehaviour> Behaviours(GameObject go)
        {
            var list = new List<MonoBehaviour>();
            if (!go.m_prefab && !go.m_destroyed)
                foreach (var c in go.m_components) if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        // ---- lifecycle ----

        internal static Component NewComponent(GameObject go, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
                throw new ArgumentException("cannot add component " + type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_go = go;
            go.m_components.Add(c);
            return c;
        }

        static bool Live(GameObject go) => !loading && !go.m_prefab && !go.m_destroyed && go.activeInHierarchy;

        internal static void AwakeOne(MonoBehaviour mb)
        {
            if (mb.m_awoken || mb.m_destroyed || !Live(mb.gameObject)) return;
            mb.m_awoken = true;
            Send(mb, "Awake");
        }

        static void AwakeComponents(GameObject go)
        {
            foreach (var c in go.m_components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    if (!Live(go)) return; // an Awake turned the object off: the rest wait for it to come back
                    AwakeOne(mb);
                }
        }

        /// <summary>Called when go becomes active in the hierarchy: Awake for it and its children.</summary>
        internal static void Activate(GameObject go)
        {
            if (!Live(go)) return;
            AwakeComponents(go);
            foreach (var ch in go.transform.m_children.ToArray()) Activate(ch.gameObject);
        }

        internal static void DestroyObject(GameObject go)
        {
            go.transform.DetachQuietly();
            Kill(go);
        }

        /// <summary>
        /// Marks the object, its components and its children destroyed without sending OnDisable or
        /// OnDestroy, which Unity sends to scripts that had awoken.
        /// </summary>
        static void Kill(GameObject go)
        {
            go.m_destroyed = true;
            objects.Remove(go);
            foreach (var c in go.m_components) c.m_destroyed = true;
            foreach (var ch in go.transform.m_children.ToArray()) Kill(ch.gameObject);
        }

        // ---- messages, found by name on the most derived declaring type ----

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        static void Send(MonoBehaviour mb, string name, params object[] args)
        {
            var type = mb.GetType();
            if (!messages.TryGetValue((type, name), out var m))
            {
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && mi.GetParameters().Length == args.Length && !mi.IsAbstract) { m = mi; break; }
                messages[(type, name)] = m;
            }
            // DoNotWrapExceptions lets an exception from a message escape as thrown, so it stops
            // the rest of this frame or load, while Unity logs it and goes on with the other
            // scripts.
            m?.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original)
        {
            if (original is null || original.m_destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component || original is GameObject)
            {
                var src = original is Component c ? c.gameObject : (GameObject)original;
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var copy = CloneTree(src, null, map);
                copy.name = src.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component from && !(from is Transform)) CopyComponent(from, (Component)pair.Value, map);
                Activate(copy);
                return (Object)map[original];
            }
            var clone = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, clone, original.GetType().Assembly == typeof(Object).Assembly, null, 0);
            clone.name = original.name + "(Clone)";
            return clone;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { m_active = src.m_active };
            map[src] = go;
            map[src.transform] = go.transform;
            var t = go.transform;
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            if (parent != null) t.AttachQuietly(parent);
            foreach (var c in src.m_components)
                if (!(c is Transform)) map[c] = NewComponent(go, c.GetType());
            foreach (var ch in src.transform.m_children) CloneTree(ch.gameObject, t, map);
            return go;
        }

        static void CopyComponent(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).m_enabled = b.m_enabled;
            CopyFields(from, to, from.GetType().Assembly == typeof(Object).Assembly, map, 0);
        }

        /// <summary>
        /// Copies the fields a scene would save: all of them for the stand-in's own types, public or
        /// [SerializeField] ones for game types. The engine's own bookkeeping fields stay behind.
        /// </summary>
        static void CopyFields(object from, object to, bool all, Dictionary<object, object> map, int depth)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (all || Saved(f)) f.SetValue(to, Remap(f.GetValue(from), map, depth));
        }

        static bool Saved(FieldInfo f) => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        static object Remap(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map != null && map.TryGetValue(o, out var copy) ? copy : v;
            var type = v.GetType();
            if (v is Array a)
            {
                var n = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map, depth), i);
                return n;
            }
            if (v is IList list && type.IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(type);
                foreach (var e in list) n.Add(Remap(e, map, depth));
                return n;
            }
            // A plain [Serializable] class of the game is saved by value, as the engine does.
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && depth < 8
                && type.Assembly != typeof(object).Assembly && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var n = Activator.CreateInstance(type);
                CopyFields(v, n, false, map, depth + 1);
                return n;
            }
            // Any other value keeps its reference. A saved field holding a dictionary, or a game
            // class without [Serializable], therefore ends up shared by the original and the
            // clone. Unity skips such fields, so its clone keeps the value its constructor set.
            return v;
        }
    }
}
