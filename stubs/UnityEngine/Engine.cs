// Stand-in for Unity's player loop: the frame loop a host calls, the message lifecycle, coroutines, destruction and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal const int DontDestroyScene = -1;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly HashSet<Component> awoken = new HashSet<Component>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;
        internal static bool building;
        internal static int CurrentSceneHandle = 0;

        /// <summary>Runs one frame with the real time passed since the last one.</summary>
        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            float dt = lastFrame == 0 ? 0.016f : (float)(now - lastFrame);
            lastFrame = now;
            Frame(dt);
        }

        /// <summary>Runs one frame as if dt seconds had passed.</summary>
        public static void Frame(float dt)
        {
            Time.Advance(dt);
            foreach (AsyncOperation op in operations.ToList()) op.Tick();
            foreach (Component c in components.ToList())
                if (IsLive(c) && !started.Contains(c) && awoken.Contains(c))
                {
                    started.Add(c);
                    object r = Send(c, "Start");
                    if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
                }
            foreach (Component c in components.ToList()) if (IsLive(c) && started.Contains(c)) Send(c, "Update");
            foreach (Component c in components.ToList())
                if (c is MonoBehaviour mb && IsLive(c))
                    foreach (Coroutine co in mb.coroutines.ToList()) if (Ready(co)) Step(co);
            foreach (Component c in components.ToList()) if (IsLive(c) && started.Contains(c)) Send(c, "LateUpdate");
            foreach (var p in pendingDestroy.ToList())
                if (p.at <= Time.time)
                {
                    pendingDestroy.Remove(p);
                    DestroyNow(p.obj);
                }
            Input.EndFrame();
        }

        public static void RunFrames(int count, float dt)
        {
            for (int i = 0; i < count; i++) Frame(dt);
        }

        public static void RunFor(float seconds, float dt = 0.02f)
        {
            for (float t = 0; t < seconds; t += dt) Frame(dt);
        }

        /// <summary>Clears every object, scene and timer (between tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) if (go && go.transform.parent == null) DestroyNow(go);
            foreach (GameObject go in objects) go.destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            awoken.Clear();
            started.Clear();
            pendingDestroy.Clear();
            operations.Clear();
            building = false;
            CurrentSceneHandle = 0;
            SceneManagement.SceneManager.ResetScenes();
            Time.Reset();
            Input.EndFrame();
            AudioListener.pause = false;
        }

        /// <summary>Sends OnApplicationPause(paused) to every live component, as the OS does.</summary>
        public static void Pause(bool paused)
        {
            foreach (Component c in components.ToList())
                if (IsLive(c)) Send(c, "OnApplicationPause", paused);
        }

        static bool IsLive(Component c) => c && (!(c is Behaviour b) || b.enabled) && c.gameObject.activeInHierarchy;

        static MethodInfo Message(Type type, string name, int args)
        {
            if (messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(Flags | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return messages[(type, name)] = m;
        }

        internal static object Send(Component c, string name, params object[] args)
        {
            MethodInfo m = Message(c.GetType(), name, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void OnComponentAdded(Component c)
        {
            components.Add(c);
            if (!building && c.gameObject.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            if (!awoken.Contains(c))
            {
                awoken.Add(c);
                Send(c, "Awake");
            }
            if (c && (!(c is Behaviour b) || b.enabled) && c.gameObject.activeInHierarchy) Send(c, "OnEnable");
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (value) Wake(b);
            else Send(b, "OnDisable");
        }

        internal static IEnumerable<Transform> Subtree(Transform t)
        {
            yield return t;
            foreach (Transform c in t.children.ToList())
                foreach (Transform d in Subtree(c)) yield return d;
        }

        internal static string PathOf(Transform t) => t.parent == null ? "/" + t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;

        internal static List<(GameObject, bool)> ActiveStates(Transform t) => Subtree(t).Select(x => (x.gameObject, x.gameObject.activeInHierarchy)).ToList();

        internal static void ApplyActiveChanges(List<(GameObject go, bool was)> before)
        {
            if (building) return;
            foreach (var (go, was) in before)
            {
                bool now = go.activeInHierarchy;
                if (now == was) continue;
                foreach (Component c in go.components.ToList())
                {
                    if (!c || c is Transform) continue;
                    if (now) Wake(c);
                    else
                    {
                        if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                        if (!(c is Behaviour b) || b.enabled) Send(c, "OnDisable");
                    }
                }
            }
        }

        /// <summary>Runs a scene's builder with the lifecycle held back, then wakes what it made, as a loaded scene does.</summary>
        internal static void Build(int sceneHandle, Action builder)
        {
            int previous = CurrentSceneHandle;
            CurrentSceneHandle = sceneHandle;
            int first = objects.Count;
            building = true;
            try
            {
                builder();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.Skip(first).ToList())
                if (go && go.activeInHierarchy)
                    foreach (Component c in go.components.ToList())
                        if (!(c is Transform)) Wake(c);
            CurrentSceneHandle = sceneHandle;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj) pendingDestroy.Add((obj, Time.time + t));
        }

        /// <summary>
        /// Passing a Transform here only sets its destroyed flag and leaves its GameObject in
        /// place, whereas Unity refuses to destroy a Transform and logs an error instead.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                bool wasActive = go.activeInHierarchy;
                foreach (Component c in go.components.ToList()) RemoveComponent(c, wasActive);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                RemoveComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void RemoveComponent(Component c, bool wasActive)
        {
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            if (wasActive && (!(c is Behaviour b) || b.enabled)) Send(c, "OnDisable");
            if (awoken.Contains(c)) Send(c, "OnDestroy");
            c.destroyed = true;
            components.Remove(c);
        }

        /// <summary>Destroys every root object of a scene (not those kept by DontDestroyOnLoad).</summary>
        internal static void Unload(int sceneHandle)
        {
            foreach (GameObject go in objects.ToList())
                if (go && go.transform.parent == null && go.sceneHandle == sceneHandle) DestroyNow(go);
        }

        internal static object Clone(Object original, Transform parent)
        {
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>();
            bool wasBuilding = building;
            building = true;
            GameObject copy;
            try
            {
                copy = CloneObject(source, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform)) Remap(c, (Component)pair.Value, map);
            }
            finally
            {
                building = wasBuilding;
            }
            copy.transform._parent = null;
            copy.sceneHandle = CurrentSceneHandle;
            if (parent != null) copy.transform.SetParent(parent, false);
            if (!building)
                foreach (Transform t in Subtree(copy.transform))
                    if (t.gameObject.activeInHierarchy)
                        foreach (Component c in t.gameObject.components.ToList()) if (!(c is Transform)) Wake(c);
            return original is Component o ? map[o] : copy;
        }

        static GameObject CloneObject(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name + (map.Count == 0 ? "(Clone)" : ""));
            go.active = source.active;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            Transform st = source.transform;
            if (st is RectTransform) go.AddComponent<RectTransform>();
            Transform t = go.transform;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            map[st] = t;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachComponent(clone);
                components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in st.children)
            {
                GameObject cc = CloneObject(child.gameObject, map);
                cc.transform._parent = t;
                t.children.Add(cc.transform);
            }
            return go;
        }

        /// <summary>
        /// Every instance field from the concrete type down to Component is copied, including
        /// private and non-serialized ones, whereas Unity's Instantiate carries over only
        /// serialized fields and leaves the others at their initial values.
        /// </summary>
        static void Remap(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type type = from.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(Flags | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && f.DeclaringType.Namespace != null && f.DeclaringType.Namespace.StartsWith("UnityEngine")) continue;
                    object v = f.GetValue(from);
                    f.SetValue(to, CopyValue(v, map));
                }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out object mapped)) return mapped;
            // A byte array is returned as the same instance, so the clone shares it with the
            // original, whereas Unity gives the clone its own copy of a serialized array.
            if (v is Array arr && !(v is byte[]))
            {
                var copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            // Any value whose type, or a base type, lives in UnityEngine.Events is replaced by a
            // fresh instance, so none of its listeners reach the clone, whereas Unity keeps the
            // persistent listeners that were set in the inspector.
            for (Type t = v.GetType(); t != null; t = t.BaseType)
                if (t.Namespace == "UnityEngine.Events") return Activator.CreateInstance(v.GetType());
            // Any other reference, such as an instance of a plain serializable class, is shared
            // with the original here, whereas Unity deep-copies serialized class fields into the
            // clone.
            return v;
        }

        internal static bool Ready(Coroutine co)
        {
            if (co.done) return false;
            switch (co.waiting)
            {
                case WaitForSeconds w: return Time.time >= co.resumeTime;
                case WaitForSecondsRealtime w: return Time.realtimeSinceStartup >= co.resumeTime;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal static void Step(Coroutine co)
        {
            co.waiting = null;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    co.stack.Clear();
                    break;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waiting = y;
                if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
                if (y is WaitForSecondsRealtime r) co.resumeTime = Time.realtimeSinceStartup + r.waitTime;
                return;
            }
            co.done = true;
            co.owner.coroutines.Remove(co);
        }
    }
}
