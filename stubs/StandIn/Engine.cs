// Stand-in for the Unity player: the frame loop, the objects' life cycle, coroutines, Invoke, Instantiate and the scene registry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        const int DontDestroyOnLoadScene = -1;
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static string PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "Persistent");
        public static bool QuitRequested;
        public static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();
        public static readonly List<int> LoadedScenes = new List<int>();

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, float time)> s_Invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object target, float time)> s_Destroys = new List<(Object, float)>();
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly Dictionary<int, string> s_SceneNames = new Dictionary<int, string> { { DontDestroyOnLoadScene, "DontDestroyOnLoad" } };
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation operation)> s_PendingLoads = new List<(string, LoadSceneMode, AsyncOperation)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<GameObject> s_Deferred = new List<GameObject>();
        static int s_Defer;
        static int s_NextScene;
        static int s_ActiveScene;
        static int s_LoadingScene;
        static bool s_BuildingPrefab;

        // ---- Objects

        internal static void Register(GameObject go)
        {
            go.m_IsPrefab = s_BuildingPrefab;
            go.m_SceneHandle = s_LoadingScene != 0 ? s_LoadingScene : s_ActiveScene;
            if (!go.m_IsPrefab)
                s_Objects.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.gameObject;
            if (go.m_IsPrefab)
                return;
            if (c is MonoBehaviour mb)
                s_Behaviours.Add(mb);
            if (go.activeInHierarchy)
                Wake(go);
        }

        /// <summary>Builds a prefab: its objects are in no scene and get no message until they are instantiated.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            s_BuildingPrefab = true;
            try
            {
                return build();
            }
            finally
            {
                s_BuildingPrefab = false;
            }
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.m_Children.ToArray())
                foreach (GameObject g in Hierarchy(child.gameObject))
                    yield return g;
        }

        static IEnumerable<GameObject> Roots() => s_Objects.Where(g => g.transform.parent == null);

        internal static GameObject Find(string name)
        {
            if (!name.Contains('/'))
                return s_Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
            GameObject go = Resolve(name.TrimStart('/'));
            return go != null && go.activeInHierarchy ? go : null;
        }

        /// <summary>A slash path from a root object, inactive objects included.</summary>
        public static GameObject Resolve(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            foreach (GameObject root in Roots().Where(g => g.name == parts[0]))
            {
                Transform t = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
                if (t != null)
                    return t.gameObject;
            }
            return null;
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive = false)
            => s_Objects.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.m_Components).Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed);

        internal static Scene SceneOf(GameObject go) => new Scene { m_Handle = go.transform.root.gameObject.m_SceneHandle };

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null && go.transform.parent != null)
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else if (go != null)
                go.m_SceneHandle = DontDestroyOnLoadScene;
        }

        /// <summary>Sets a field as a scene file would, private ones too.</summary>
        public static void Set(this object target, string field, object value)
        {
            switch (Field(target.GetType(), field))
            {
                case FieldInfo f:
                    f.SetValue(target, value);
                    break;
                case PropertyInfo p:
                    p.SetValue(target, value);
                    break;
                default:
                    throw new MissingFieldException(target.GetType().Name, field);
            }
        }

        /// <summary>The field, else the writable property, of that name in the type or the first of its bases that has one, private ones too.</summary>
        public static MemberInfo Field(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members);
                if (f != null)
                    return f;
                PropertyInfo p = t.GetProperty(name, Members);
                if (p != null && p.CanWrite)
                    return p;
            }
            return null;
        }

        // ---- Life cycle

        static void Wake(GameObject go)
        {
            if (go.m_IsPrefab)
                return;
            if (s_Defer > 0)
            {
                if (!s_Deferred.Contains(go))
                    s_Deferred.Add(go);
                return;
            }
            foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.m_Destroyed || !go.activeInHierarchy)
                    continue;
                if (!mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    Send(mb, "Awake");
                }
                if (mb.enabled && !mb.m_OnEnableCalled && go.activeInHierarchy)
                {
                    mb.m_OnEnableCalled = true;
                    Send(mb, "OnEnable");
                }
            }
        }

        static void EndDefer()
        {
            if (--s_Defer > 0)
                return;
            GameObject[] deferred = s_Deferred.ToArray();
            s_Deferred.Clear();
            foreach (GameObject go in deferred)
                if (go && go.activeInHierarchy)
                    Wake(go);
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableCalled)
                return;
            mb.m_OnEnableCalled = false;
            Send(mb, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (GameObject g in Hierarchy(go))
            {
                if (active && g.activeInHierarchy)
                    Wake(g);
                else if (!active)
                    foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                    {
                        Disable(mb);
                        StopCoroutines(mb);
                    }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.m_Awoken || !mb.gameObject.activeInHierarchy)
                return;
            if (mb.enabled && !mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = true;
                Send(mb, "OnEnable");
            }
            else if (!mb.enabled)
                Disable(mb);
        }

        static MethodInfo Message(Type type, string name)
        {
            if (s_Messages.TryGetValue((type, name), out MethodInfo m))
                return m;
            for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(Members).FirstOrDefault(x => x.Name == name);
            return s_Messages[(type, name)] = m;
        }

        /// <summary>Sends an engine message (Awake, Update, OnTriggerEnter...) to a behaviour; an exception is logged, as the engine does.</summary>
        public static bool Send(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = Message(mb.GetType(), name);
            if (m == null)
                return false;
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine)
                    StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        // ---- Destroy

        internal static void Destroy(Object obj, float delay)
        {
            if (obj)
                s_Destroys.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            // A Transform falls through every branch below, so nothing happens to it and no
            // message is logged. Unity logs an error when asked to destroy a Transform component.
            if (obj is GameObject go)
            {
                List<GameObject> all = Hierarchy(go).ToList();
                foreach (MonoBehaviour mb in all.SelectMany(g => g.m_Components).OfType<MonoBehaviour>().ToArray())
                    Disable(mb);
                foreach (MonoBehaviour mb in all.SelectMany(g => g.m_Components).OfType<MonoBehaviour>().ToArray())
                    if (mb.m_Awoken)
                        Send(mb, "OnDestroy");
                go.transform.parent?.m_Children.Remove(go.transform);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components)
                        Forget(c);
                    g.m_Destroyed = true;
                    s_Objects.Remove(g);
                }
            }
            else if (obj is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.m_Awoken)
                    Send(mb, "OnDestroy");
                Forget(mb);
                mb.gameObject.m_Components.Remove(mb);
            }
            else if (obj is Component c && !(c is Transform))
            {
                Forget(c);
                c.gameObject.m_Components.Remove(c);
            }
            else if (!(obj is Component))
                obj.m_Destroyed = true;
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb)
            {
                s_Behaviours.Remove(mb);
                StopCoroutines(mb);
                s_Invokes.RemoveAll(i => i.target == mb);
            }
        }

        // ---- Instantiate

        internal static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Clone(original, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), true);
                copy.m_Destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            s_Defer++;
            try
            {
                GameObject root = CopyHierarchy(source, map);
                root.name = source.name + "(Clone)";
                if (parent != null)
                    root.transform.SetParent(parent, false);
                foreach (KeyValuePair<object, object> pair in map.ToArray())
                    if (pair.Key is Component from)
                        CopyFields(from, pair.Value, map, true);
                return (Object)map[original];
            }
            finally
            {
                EndDefer();
            }
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.transform.GetType()) { tag = source.tag, layer = source.layer };
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.m_Components.Skip(1))
            {
                Component added = copy.AddComponentInternal(c.GetType());
                if (c is Behaviour b)
                    ((Behaviour)added).m_Enabled = b.m_Enabled;
                ComponentAdded(added);
                map[c] = added;
            }
            foreach (Transform child in source.transform.m_Children)
                CopyHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static bool IsSerialized(FieldInfo f)
            => !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
               && !typeof(Delegate).IsAssignableFrom(f.FieldType);

        // The engine's own components keep all their state; the project's keep their serialized fields, as a scene file would.
        static void CopyFields(object from, object to, Dictionary<object, object> map, bool isComponent)
        {
            Assembly engine = typeof(Engine).Assembly;
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (isComponent && (t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Transform)))
                    break;
                foreach (FieldInfo f in t.GetFields(Members))
                {
                    bool all = t.Assembly == engine && !f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute));
                    if (all || IsSerialized(f))
                        f.SetValue(to, Remap(f.GetValue(from), map, all));
                }
            }
        }

        static object Remap(object value, Dictionary<object, object> map, bool keepOther)
        {
            if (value == null || value is string || value.GetType().IsValueType)
                return value;
            if (map.TryGetValue(value, out object mapped))
                return mapped;
            if (value is Object)
                return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), map, keepOther), i);
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    list.Add(Remap(item, map, keepOther));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
                return Clone(value, map, false);
            // Some fields are public or [SerializeField] but hold a class that lacks
            // [Serializable]. In a project component's copy such a field is set to null here.
            // Unity does not serialize such a field, so its clone keeps whatever the constructor
            // and field initializers gave it.
            return keepOther ? value : null;
        }

        static object Clone(object value, Dictionary<object, object> map, bool isObject)
        {
            object copy = RuntimeHelpers.GetUninitializedObject(value.GetType());
            ConstructorInfo ctor = value.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            ctor?.Invoke(copy, null);
            CopyFields(value, copy, map, false);
            if (isObject)
                foreach (FieldInfo f in typeof(Object).GetFields(Members).Where(f => f.Name != "m_Id"))
                    f.SetValue(copy, f.GetValue(value));
            return copy;
        }

        // ---- Coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Routine = routine };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (c.m_Stack.Count > 0)
            {
                IEnumerator top = c.m_Stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        c.m_Stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (top.Current is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                c.m_Waiting = top.Current;
                c.m_ResumeFrame = Time.frameCount + 1;
                if (c.m_Waiting is WaitForSeconds wait)
                    c.m_ResumeTime = Time.time + wait.m_Seconds;
                return;
            }
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.m_Waiting)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case WaitForSeconds _:
                    return !endOfFrame && Time.time >= c.m_ResumeTime - 1e-4f;
                case Coroutine other:
                    return !endOfFrame && other.m_Done;
                case AsyncOperation operation:
                    return !endOfFrame && operation.isDone;
                default:
                    // Any other yielded value, null included, resumes the coroutine after Update
                    // in the next frame. Unity resumes a WaitForFixedUpdate right after the next
                    // FixedUpdate instead.
                    return !endOfFrame && Time.frameCount >= c.m_ResumeFrame;
            }
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (!c.m_Done && Ready(c, endOfFrame))
                    Step(c);
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c == null)
                return;
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
            => StopCoroutine(s_Coroutines.Find(c => c.m_Owner == owner && c.m_Routine == routine));

        static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines.Where(c => c.m_Owner == owner).ToArray())
                StopCoroutine(c);
        }

        internal static void Invoke(MonoBehaviour target, string method, float time) => s_Invokes.Add((target, method, Time.time + time));

        // ---- Scenes

        /// <summary>Registers a scene: its builder creates the objects and sets the fields that the scene file would hold.</summary>
        public static void RegisterScene(string name, Action build) => s_Builders[name] = build;

        internal static bool IsSceneRegistered(string name) => name != null && s_Builders.ContainsKey(name);

        internal static string SceneName(int handle) => s_SceneNames.TryGetValue(handle, out string name) ? name : null;

        internal static void LoadScene(string name, LoadSceneMode mode)
        {
            if (!IsSceneRegistered(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject root in Roots().Where(g => g.m_SceneHandle != DontDestroyOnLoadScene).ToArray())
                    DestroyNow(root);
                LoadedScenes.Clear();
            }
            // The builder runs at once, inside this call, and sceneLoaded is raised before the
            // call returns. A scene loaded through Unity's SceneManager.LoadScene appears only in
            // the next frame.
            int handle = ++s_NextScene;
            s_SceneNames[handle] = name;
            LoadedScenes.Add(handle);
            if (mode == LoadSceneMode.Single || s_ActiveScene == 0)
                s_ActiveScene = handle;
            int loading = s_LoadingScene;
            s_LoadingScene = handle;
            s_Defer++;
            try
            {
                s_Builders[name]();
            }
            finally
            {
                s_LoadingScene = loading;
                EndDefer();
            }
            SceneManager.RaiseSceneLoaded(new Scene { m_Handle = handle }, mode);
        }

        internal static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            if (!IsSceneRegistered(name))
            {
                LoadScene(name, mode);
                return null;
            }
            var operation = new AsyncOperation();
            s_PendingLoads.Add((name, mode, operation));
            return operation;
        }

        public static GameObject[] Roots(int scene) => Roots().Where(g => g.m_SceneHandle == scene).ToArray();

        public static IEnumerable<int> ScenesWithObjects()
            => LoadedScenes.Concat(Roots().Any(g => g.m_SceneHandle == DontDestroyOnLoadScene) ? new[] { DontDestroyOnLoadScene } : new int[0]);

        // ---- The frame

        static void Broadcast(string message, bool started = true)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Started == started && !mb.m_Destroyed && mb.isActiveAndEnabled)
                {
                    if (!started)
                        mb.m_Started = true;
                    Send(mb, message);
                }
        }

        /// <summary>Runs one frame of 1/60 s: pending scene loads, Start, FixedUpdate and contacts, Update, Invoke, coroutines, LateUpdate, end of frame, Destroy.</summary>
        public static void Frame()
        {
            foreach (var load in s_PendingLoads.ToArray())
            {
                s_PendingLoads.Remove(load);
                LoadScene(load.name, load.mode);
                load.operation.Complete();
            }
            UnityEngine.Networking.UnityWebRequest.Poll();
            Time.frameCount++;
            // Time.time grows by the same FrameStep every frame, however long the frame really
            // took. In the Unity player it follows the real time between frames.
            Time.time += Time.FrameStep;
            Broadcast("Start", false);
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.s_InFixedUpdate = true;
                Broadcast("FixedUpdate");
                Contacts.Stay();
                Time.s_InFixedUpdate = false;
            }
            Broadcast("Update");
            foreach (var invoke in s_Invokes.Where(i => i.time <= Time.time + 1e-5f).ToArray())
            {
                s_Invokes.Remove(invoke);
                if (invoke.target)
                    Send(invoke.target, invoke.method);
            }
            Resume(false);
            Broadcast("LateUpdate");
            Resume(true);
            foreach (var destroy in s_Destroys.Where(d => d.time <= Time.time + 1e-5f).ToArray())
            {
                s_Destroys.Remove(destroy);
                DestroyNow(destroy.target);
            }
        }

        /// <summary>The program ends, as the player does: every active behaviour gets OnApplicationQuit once.</summary>
        public static void Quit()
        {
            // Only OnApplicationQuit is sent here. When the Unity player quits, it also tears down
            // the loaded objects, which brings OnDisable and OnDestroy, and this stub sends
            // neither.
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.isActiveAndEnabled)
                    Send(mb, "OnApplicationQuit");
        }
    }
}
