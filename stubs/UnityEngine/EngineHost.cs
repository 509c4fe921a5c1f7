// Part of the plain engine stand-in (not an engine API): the frame runner used by the host and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Runs frames and owns the object lists, lifecycle messages, Invoke timers, coroutines and
    /// deferred destroys.
    /// </summary>
    public static class EngineHost
    {
        private const double TimeEpsilon = 0.0001;

        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Time;
        }

        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        private static readonly List<GameObject> s_AssetRoots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static List<Action> s_NextFrame = new List<Action>();
        private static string s_PersistentDataPath;
        private static bool s_Quit;

        /// <summary>Raised by Reset after all objects are gone; frameworks clear their statics on it.</summary>
        public static event Action Resetting;

        /// <summary>The folder Application.persistentDataPath names (created on first use).</summary>
        public static string PersistentDataPath
        {
            get
            {
                try
                {
                    Directory.CreateDirectory(PersistentDataFolder);
                }
                catch (Exception)
                {
                }
                return PersistentDataFolder;
            }
            set { s_PersistentDataPath = value; }
        }

        /// <summary>The folder without creating it.</summary>
        internal static string PersistentDataFolder
        {
            get
            {
                if (string.IsNullOrEmpty(s_PersistentDataPath))
                {
                    // With no path set, a folder under the system temp path is used; Unity's
                    // folder is fixed for each app.
                    s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "engine-standin-data");
                }
                return s_PersistentDataPath;
            }
        }

        /// <summary>The root objects of the scene (placeholder prefabs are not in the scene).</summary>
        public static List<GameObject> RootObjects
        {
            get
            {
                List<GameObject> list = new List<GameObject>();
                foreach (GameObject go in s_Roots)
                {
                    if (!go.m_Destroyed)
                    {
                        list.Add(go);
                    }
                }
                return list;
            }
        }

        /// <summary>Index by reference (Object.Equals treats all destroyed objects as equal).</summary>
        internal static int IndexOfRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        internal static bool RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = IndexOfRef(list, item);
            if (i < 0)
            {
                return false;
            }
            list.RemoveAt(i);
            return true;
        }

        // ---- frame ----

        /// <summary>One frame: Time, pending Starts, Updates, next-frame engine callbacks, Invoke
        /// timers, coroutines, LateUpdates, deferred destroys.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);

            List<Action> nextFrame = s_NextFrame;
            s_NextFrame = new List<Action>();

            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_LiveEnabled && !mb.m_Started)
                {
                    mb.m_Started = true;
                    EngineMessages.Call(mb, EngineMessages.For(mb.GetType()).Start);
                }
            }

            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_LiveEnabled && mb.m_Started)
                {
                    EngineMessages.Call(mb, EngineMessages.For(mb.GetType()).Update);
                }
            }

            foreach (Action action in nextFrame)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            RunInvokes();
            RunCoroutines();

            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_LiveEnabled && mb.m_Started)
                {
                    EngineMessages.Call(mb, EngineMessages.For(mb.GetType()).LateUpdate);
                }
            }

            RunDestroys();
        }

        /// <summary>Destroys every object at once (OnDisable/OnDestroy run), clears the engine's
        /// statics (Time, PlayerPrefs cache, log handlers, Camera.main, ...), then raises Resetting.</summary>
        public static void Reset()
        {
            for (int pass = 0; pass < 5 && s_Roots.Count > 0; pass++)
            {
                foreach (GameObject root in s_Roots.ToArray())
                {
                    DestroyNow(root);
                }
            }
            foreach (GameObject root in s_Roots.ToArray())
            {
                MarkDestroyed(root);
            }
            foreach (GameObject asset in s_AssetRoots)
            {
                MarkDestroyed(asset);
            }
            foreach (MonoBehaviour mb in s_Behaviours)
            {
                mb.m_Destroyed = true;
            }
            s_Roots.Clear();
            s_AssetRoots.Clear();
            s_Behaviours.Clear();
            s_Invokes.Clear();
            foreach (Coroutine c in s_Coroutines)
            {
                c.m_Done = true;
            }
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_NextFrame = new List<Action>();
            s_Quit = false;

            Time.ResetState();
            Application.ResetState();
            PlayerPrefs.ResetState();
            Resources.ResetState();
            Camera.ResetState();

            Action handler = Resetting;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>Time passes in the background: the real-time clock moves without frames.</summary>
        public static void PassRealtime(float seconds)
        {
            Time.s_Realtime += Math.Max(0f, seconds);
        }

        /// <summary>Sends OnApplicationPause(paused) to the behaviours of active objects.</summary>
        public static void SetApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy)
                {
                    EngineMessages.Call(mb, EngineMessages.For(mb.GetType()).OnApplicationPause, paused);
                }
            }
        }

        /// <summary>The app quits: OnApplicationQuit to the behaviours of active objects, and
        /// PlayerPrefs are saved. Objects are left as they are.</summary>
        public static void Quit()
        {
            if (s_Quit)
            {
                return;
            }
            s_Quit = true;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy)
                {
                    EngineMessages.Call(mb, EngineMessages.For(mb.GetType()).OnApplicationQuit);
                }
            }
            PlayerPrefs.Save();
        }

        // ---- placeholders ----

        /// <summary>A blank prefab-like object outside the scene (no lifecycle runs on it, it is not
        /// in RootObjects or found by Find). GetComponent&lt;T&gt;() adds a missing component and
        /// Transform.Find(path) makes a missing child on first ask. Instantiate gives a live copy
        /// that behaves the same way.</summary>
        public static GameObject CreatePlaceholder(string name)
        {
            GameObject go = new GameObject(name, true, false);
            go.m_IsPlaceholder = true;
            s_AssetRoots.Add(go);
            return go;
        }

        /// <summary>A placeholder that is in the scene (for objects the stand-in makes on its own,
        /// such as Camera.main's).</summary>
        internal static GameObject CreateScenePlaceholder(string name)
        {
            GameObject go = new GameObject(name);
            go.m_IsPlaceholder = true;
            return go;
        }

        internal static GameObject CreateChildPlaceholder(Transform parent, string name)
        {
            GameObject go = new GameObject(name, false, false);
            go.m_IsPlaceholder = true;
            go.m_Transform.m_Parent = parent;
            parent.m_Children.Add(go.m_Transform);
            return go;
        }

        internal static bool CanCreateBlank(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface
                && !type.ContainsGenericParameters && type != typeof(Component)
                && type != typeof(Behaviour) && type != typeof(MonoBehaviour);
        }

        // ---- components and lifecycle ----

        internal static Component AddComponentInternal(GameObject go, Type type)
        {
            if (go.m_Destroyed)
            {
                return null;
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type))
            {
                throw new ArgumentException("AddComponent requires a Component type: " + type);
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return go.m_Transform;
            }
            if (!CanCreateBlank(type))
            {
                Debug.LogError("Cannot add component of abstract type " + type.Name + " to " + go.name);
                return null;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                s_Behaviours.Add(mb);
            }
            EngineSerialization.FillSerializedFields(c);
            if (mb != null)
            {
                mb.m_Ready = true;
                RefreshBehaviour(mb);
            }
            return c;
        }

        /// <summary>Runs Awake once the behaviour is in the scene, then OnEnable/OnDisable whenever
        /// "enabled and active in hierarchy" changes.</summary>
        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || !mb.m_Ready || mb.m_GameObject == null || mb.m_GameObject.m_Destroyed)
            {
                return;
            }
            GameObject go = mb.m_GameObject;
            bool inScene = go.IsInScene;
            // Awake runs as soon as the behaviour is in the scene, even on an inactive object;
            // Unity waits until the object is active in the hierarchy.
            if (inScene && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                EngineMessages.Call(mb, EngineMessages.For(mb.GetType()).Awake);
                if (mb.m_Destroyed || go.m_Destroyed)
                {
                    return;
                }
            }
            bool active = go.activeInHierarchy;
            bool want = inScene && mb.m_Awoken && mb.m_Enabled && active && !go.m_BeingDestroyed;
            if (want == mb.m_LiveEnabled)
            {
                return;
            }
            mb.m_LiveEnabled = want;
            if (want)
            {
                EngineMessages.Call(mb, EngineMessages.For(mb.GetType()).OnEnable);
            }
            else
            {
                if (!active)
                {
                    StopAllCoroutines(mb);
                }
                EngineMessages.Call(mb, EngineMessages.For(mb.GetType()).OnDisable);
            }
        }

        internal static void RefreshHierarchy(GameObject go)
        {
            if (go.m_Destroyed)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    RefreshBehaviour(mb);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                RefreshHierarchy(child.m_GameObject);
            }
        }

        // ---- Instantiate ----

        internal static Object CloneObject(Object original, Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original is Component comp ? comp.m_GameObject : (GameObject)original;

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(source, null, map, pairs);
            clone.name = source.name + "(Clone)";

            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                EngineSerialization.CopySerializedFields(pair.Key, pair.Value, map);
                if (pair.Key is Behaviour sb)
                {
                    ((Behaviour)pair.Value).m_Enabled = sb.m_Enabled;
                }
            }

            Transform ct = clone.m_Transform;
            Transform st = source.m_Transform;
            if (parent != null && !parent.m_Destroyed)
            {
                ct.m_Parent = parent;
                parent.m_Children.Add(ct);
                if (worldPositionStays)
                {
                    ct.rotation = st.rotation;
                    ct.position = st.position;
                }
            }
            else
            {
                s_Roots.Add(clone);
                ct.m_LocalPosition = st.position;
                ct.m_LocalRotation = st.rotation;
            }

            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                if (pair.Value is MonoBehaviour mb)
                {
                    mb.m_Ready = true;
                }
            }
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                if (pair.Value is MonoBehaviour mb)
                {
                    RefreshBehaviour(mb);
                }
            }

            if (original is GameObject)
            {
                return clone;
            }
            Object result;
            return map.TryGetValue(original, out result) ? result : null;
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject clone = new GameObject(source.name, false, false);
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.m_IsPlaceholder = source.m_IsPlaceholder;
            map[source] = clone;
            if (parent != null)
            {
                clone.m_Transform.m_Parent = parent;
                parent.m_Children.Add(clone.m_Transform);
            }
            foreach (Component c in source.m_Components)
            {
                if (c.m_Destroyed)
                {
                    continue;
                }
                Component cc;
                if (c is Transform)
                {
                    cc = clone.m_Transform;
                }
                else
                {
                    cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    cc.m_GameObject = clone;
                    clone.m_Components.Add(cc);
                    if (cc is MonoBehaviour mb)
                    {
                        s_Behaviours.Add(mb);
                    }
                }
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                if (!child.m_Destroyed)
                {
                    CloneTree(child.m_GameObject, clone.m_Transform, map, pairs);
                }
            }
            return clone;
        }

        // ---- destroy ----

        internal static void DestroyDeferred(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed || IndexOfRef(s_PendingDestroy, obj) >= 0)
            {
                return;
            }
            s_PendingDestroy.Add(obj);
        }

        private static void RunDestroys()
        {
            for (int pass = 0; pass < 10 && s_PendingDestroy.Count > 0; pass++)
            {
                Object[] due = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object obj in due)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.m_BeingDestroyed)
            {
                return;
            }
            List<GameObject> all = new List<GameObject>();
            Collect(go, all);
            foreach (GameObject g in all)
            {
                g.m_BeingDestroyed = true;
            }
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components)
                {
                    if (c is MonoBehaviour mb && !mb.m_Destroyed)
                    {
                        behaviours.Add(mb);
                    }
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.m_LiveEnabled)
                {
                    mb.m_LiveEnabled = false;
                    EngineMessages.Call(mb, EngineMessages.For(mb.GetType()).OnDisable);
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                StopAllCoroutines(mb);
                CancelInvokes(mb, null);
                if (mb.m_Awoken)
                {
                    EngineMessages.Call(mb, EngineMessages.For(mb.GetType()).OnDestroy);
                }
            }
            go.m_Transform.DetachFromParent();
            RemoveRef(s_AssetRoots, go);
            MarkDestroyed(go);
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                Collect(child.m_GameObject, all);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb)
                {
                    mb.m_LiveEnabled = false;
                    RemoveRef(s_Behaviours, mb);
                    StopAllCoroutines(mb);
                    CancelInvokes(mb, null);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                MarkDestroyed(child.m_GameObject);
            }
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.m_BeingDestroyed)
                {
                    return;
                }
                mb.m_BeingDestroyed = true;
                if (mb.m_LiveEnabled)
                {
                    mb.m_LiveEnabled = false;
                    EngineMessages.Call(mb, EngineMessages.For(mb.GetType()).OnDisable);
                }
                StopAllCoroutines(mb);
                CancelInvokes(mb, null);
                if (mb.m_Awoken)
                {
                    EngineMessages.Call(mb, EngineMessages.For(mb.GetType()).OnDestroy);
                }
                RemoveRef(s_Behaviours, mb);
            }
            if (c.m_GameObject != null)
            {
                RemoveRef(c.m_GameObject.m_Components, c);
            }
            c.m_Destroyed = true;
        }

        // ---- find ----

        internal static IEnumerable<Object> EnumerateActiveObjects(Type type)
        {
            foreach (GameObject root in s_Roots.ToArray())
            {
                foreach (Object o in EnumerateActive(root, type))
                {
                    yield return o;
                }
            }
        }

        private static IEnumerable<Object> EnumerateActive(GameObject go, Type type)
        {
            if (go.m_Destroyed || !go.m_ActiveSelf)
            {
                yield break;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    yield return c;
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                foreach (Object o in EnumerateActive(child.m_GameObject, type))
                {
                    yield return o;
                }
            }
        }

        // ---- engine callbacks on the next frame ----

        /// <summary>Runs an action during the next RunFrame (after the Updates).</summary>
        internal static void PostNextFrame(Action action)
        {
            s_NextFrame.Add(action);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            if (owner.m_Destroyed || string.IsNullOrEmpty(method))
            {
                return;
            }
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.s_Time + Math.Max(0f, delay) });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                if (ReferenceEquals(e.Owner, owner) && e.Method == method)
                {
                    return true;
                }
            }
            return false;
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e))
                {
                    continue;
                }
                if (e.Owner.m_Destroyed)
                {
                    s_Invokes.Remove(e);
                    continue;
                }
                if (e.Time > Time.s_Time + TimeEpsilon)
                {
                    continue;
                }
                s_Invokes.Remove(e);
                EngineMessages.CallByName(e.Owner, e.Method);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started: the routine is null.");
                return null;
            }
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '"
                    + (owner.m_GameObject == null ? "" : owner.m_GameObject.name) + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine c)
        {
            if (c != null && ReferenceEquals(c.m_Owner, owner))
            {
                Finish(c);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, owner))
                {
                    Finish(c);
                }
            }
        }

        private static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done)
                {
                    continue;
                }
                if (c.m_Owner.m_Destroyed)
                {
                    Finish(c);
                    continue;
                }
                bool ready = c.m_WaitsForSeconds
                    ? Time.s_Time + TimeEpsilon >= c.m_ResumeTime
                    : Time.frameCount >= c.m_ResumeFrame;
                if (ready)
                {
                    Step(c);
                }
            }
        }

        private static void Step(Coroutine c)
        {
            for (int guard = 0; guard < 100000; guard++)
            {
                if (c.m_Done)
                {
                    return;
                }
                if (c.m_Stack.Count == 0)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    c.m_Stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                WaitForSeconds wait = yielded as WaitForSeconds;
                c.m_WaitsForSeconds = wait != null;
                if (wait != null)
                {
                    c.m_ResumeTime = Time.s_Time + wait.m_Seconds;
                }
                else
                {
                    // Anything else yielded, a Coroutine included, resumes on the next frame here;
                    // Unity waits for a yielded Coroutine to finish.
                    c.m_ResumeFrame = Time.frameCount + 1;
                }
                return;
            }
            // Reached after 100000 moves with no wait yielded; Unity has no such cap, so such a
            // routine would never let the frame end.
            Debug.LogError("Coroutine did not yield; stopped.");
            Finish(c);
        }
    }
}
