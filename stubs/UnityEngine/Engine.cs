// Stand-in for the Unity engine (UnityEngine), used so the project's scripts run without Unity.
// This file: the frame loop (lifecycle messages, coroutines, end-of-frame destroys and scene
// loads), Instantiate's hierarchy copy, and the host-facing Engine calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The frame loop. Each frame: Time advances by Time.deltaTime; Start for every live, enabled
    /// behaviour that has not started; FixedUpdate; Update; the animators advance; coroutines;
    /// LateUpdate; OnGUI (GUI keeps what it draws; Event.current is a Repaint after it); then the
    /// objects passed to Destroy are destroyed and a scene requested by SceneManager.LoadScene is
    /// loaded. Behaviours are visited in the creation order of their GameObjects, then in component
    /// order. Messages are found by name on the script classes (public or not) and called by
    /// reflection; an exception in one is printed to stderr, kept in Exceptions, and the loop goes on.
    /// </summary>
    public static class Engine
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<Exception> exceptions = new List<Exception>();
        static string pendingScene;

        /// <summary>Number of frames run since the start or the last Reset.</summary>
        public static int FrameCount { get; private set; }

        /// <summary>Set by Application.Quit; the host ends its loop. RunFrames stops after such a frame.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Exceptions thrown by the scripts' messages and coroutines (also printed to stderr).</summary>
        public static IReadOnlyList<Exception> Exceptions { get { return exceptions; } }

        /// <summary>Runs n frames (fewer if Application.Quit is called).</summary>
        public static void RunFrames(int n)
        {
            for (int i = 0; i < n && !QuitRequested; i++) RunFrame();
        }

        /// <summary>
        /// Back to the start state: drops every object (scene, DontDestroyOnLoad and prefabs) without
        /// sending messages, clears coroutines, Resources registrations, the scene request and its
        /// handlers, input, quit flag, exceptions, the selectables, the event system and what GUI
        /// kept; time and frame count go to 0, Time.deltaTime to 1/60 s, the screen to its default
        /// size and Application's settings to their defaults.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            gameObjects.Clear();
            pendingDestroy.Clear();
            foreach (Coroutine c in coroutines) c.done = true;
            coroutines.Clear();
            exceptions.Clear();
            pendingScene = null;
            FrameCount = 0;
            QuitRequested = false;
            Time.time = 0f;
            Time.deltaTime = 1f / 60f;
            Input.Reset();
            Screen.Reset();
            Resources.Reset();
            Application.Reset();
            SceneManager.Reset();
            UI.Selectable.allSelectables.Clear();
            EventSystems.EventSystem.current = null;
            GUI.BeginFrame();
            GUI.color = Color.white;
            Event.current = new Event();
        }

        /// <summary>
        /// Turns a root GameObject into a prefab: an asset outside the scene that gets no messages,
        /// is not found by Find/FindObjectsOfType, survives scene loads and is copied into the scene
        /// by Instantiate. Objects parented under it later belong to it too; components added while
        /// under it get no Awake. Resources.Register does this for GameObjects.
        /// </summary>
        public static void MakePrefab(GameObject root)
        {
            if (root.transform.parent != null)
            {
                Debug.LogError("MakePrefab: '" + root.name + "' is not a root object");
                return;
            }
            ChangeActivation(root, () => root.isPrefab = true);
        }

        static void RunFrame()
        {
            FrameCount++;
            Time.time += Time.deltaTime;
            Input.NextFrame();

            // Start, also for behaviours that other Starts create or activate.
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in Behaviours())
                {
                    if (mb.started || !Runs(mb)) continue;
                    mb.started = true;
                    any = true;
                    Send(mb, "Start");
                }
                if (!any) break;
            }

            SendToStarted("FixedUpdate");
            SendToStarted("Update");
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.IsLive) continue;
                foreach (Component c in go.components)
                {
                    if (c is Animator a && a.enabled) a.Advance(Time.deltaTime);
                }
            }
            StepCoroutines();
            SendToStarted("LateUpdate");
            GUI.BeginFrame();
            SendToStarted("OnGUI");
            Event.current = new Event();

            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }

            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                foreach (GameObject go in gameObjects.ToArray())
                {
                    if (go.transform.parent == null && !go.isPrefab && !go.dontDestroyOnLoad) DestroyNow(go);
                }
                SceneManager.SceneLoaded(scene);
            }
        }

        static void SendToStarted(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.started && Runs(mb)) Send(mb, message);
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.IsLive) continue;
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour mb) list.Add(mb);
                }
            }
            return list;
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.gameObject != null && mb.gameObject.IsLive;
        }

        internal static IEnumerable<GameObject> AllGameObjects() { return gameObjects.ToArray(); }

        internal static void Register(GameObject go) { gameObjects.Add(go); }

        // The object and all its descendants, parents first, in child order.
        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(root.transform, list);
            return list;
        }

        static void AddSubtree(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform child in t.children) AddSubtree(child, list);
        }

        // ---------------------------------------------------------------- messages

        static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo method = FindMessage(mb.GetType(), message);
            if (method == null) return;
            object result;
            try
            {
                result = method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
                return;
            }
            if (result is IEnumerator routine) StartCoroutine(mb, routine);
        }

        internal static void SendMessage(MonoBehaviour mb, string message)
        {
            if (Runs(mb)) Send(mb, message);
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            if (messageCache.TryGetValue((type, message), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            messageCache[(type, message)] = found;
            return found;
        }

        internal static void Report(Exception e)
        {
            exceptions.Add(e);
            Console.Error.WriteLine(e.ToString());
        }

        // Awake (once) then OnEnable, for a behaviour of a live object.
        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.gameObject.IsLive) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.enableSent && !mb.destroyed && mb.gameObject.IsLive)
            {
                mb.enableSent = true;
                Send(mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (mb.enableSent)
            {
                mb.enableSent = false;
                Send(mb, "OnDisable");
            }
            StopCoroutines(mb);
        }

        // Applies a change that can switch objects of go's subtree between live and not live,
        // then sends Awake/OnEnable to those that became live and OnDisable to those that left.
        internal static void ChangeActivation(GameObject go, Action change)
        {
            List<GameObject> subtree = Subtree(go);
            bool[] before = new bool[subtree.Count];
            for (int i = 0; i < subtree.Count; i++) before[i] = subtree[i].IsLive;
            change();
            for (int i = 0; i < subtree.Count; i++)
            {
                GameObject g = subtree[i];
                if (g.IsLive == before[i]) continue;
                foreach (Component c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    if (before[i]) Deactivate(mb); else Activate(mb);
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.gameObject == null || !mb.gameObject.IsLive) return;
            if (mb.enabled) Activate(mb);
            else if (mb.enableSent)
            {
                mb.enableSent = false;
                Send(mb, "OnDisable");
            }
        }

        // ---------------------------------------------------------------- destroy, scenes

        internal static void Destroy(Object obj)
        {
            if ((object)obj == null || obj.destroyed || pendingDestroy.Contains(obj)) return;
            pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> subtree = Subtree(go);
                foreach (GameObject g in subtree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb) Deactivate(mb);
                    }
                }
                foreach (GameObject g in subtree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
                    }
                }
                Transform parent = go.transform.parentTransform;
                if (parent != null) parent.children.Remove(go.transform);
                foreach (GameObject g in subtree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                    gameObjects.Remove(g);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead");
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour mb)
                {
                    Deactivate(mb);
                    if (mb.awoken) Send(mb, "OnDestroy");
                }
                if (component.owner != null) component.owner.components.Remove(component);
                component.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component c) go = c.gameObject;
            if ((object)go != null) go.Root.dontDestroyOnLoad = true;
        }

        internal static void RequestScene(string sceneName)
        {
            if (sceneName == null)
            {
                Debug.LogError("SceneManager.LoadScene: no scene name");
                return;
            }
            pendingScene = sceneName;
        }

        // ---------------------------------------------------------------- Instantiate

        /// Copies the whole hierarchy of a GameObject (or of a component's GameObject): new
        /// GameObjects with the same names, active flags and transform values; each component is a
        /// MemberwiseClone whose fields (declared in any class between the component's class and
        /// MonoBehaviour, private ones too) are fixed up: a reference to an object or component of
        /// the original hierarchy points at its copy; lists (List&lt;T&gt;) and arrays are always
        /// copied, their elements remapped the same way; a UnityEvent gets its own copy whose
        /// listeners that target a component of the original hierarchy call the copy instead
        /// (like Unity's persistent listeners). Everything else is shared. Then Awake/OnEnable.
        internal static Object Instantiate(Object original)
        {
            if ((object)original == null || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");

            GameObject sourceRoot = original as GameObject;
            if ((object)sourceRoot == null && original is Component oc) sourceRoot = oc.gameObject;
            if ((object)sourceRoot == null) return original.CopyWithNewIdentity();

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<GameObject> sources = Subtree(sourceRoot);
            List<GameObject> copies = new List<GameObject>();
            List<Component> copiedComponents = new List<Component>();

            foreach (GameObject src in sources)
            {
                GameObject dst = new GameObject(src.name, false);
                dst.active = src.active;
                dst.transform.CopyValuesFrom(src.transform);
                map[src] = dst;
                map[src.transform] = dst.transform;
                copies.Add(dst);
                if (src != sourceRoot)
                {
                    Transform dstParent = (Transform)map[src.transform.parentTransform];
                    dst.transform.parentTransform = dstParent;
                    dstParent.children.Add(dst.transform);
                }
            }
            copies[0].transform.localPosition = sourceRoot.transform.position;

            for (int i = 0; i < sources.Count; i++)
            {
                foreach (Component c in sources[i].components)
                {
                    if (c is Transform) continue;
                    Component copy = (Component)c.CopyWithNewIdentity();
                    copy.owner = copies[i];
                    if (copy is MonoBehaviour mb)
                    {
                        mb.awoken = false;
                        mb.started = false;
                        mb.enableSent = false;
                    }
                    copies[i].components.Add(copy);
                    map[c] = copy;
                    copiedComponents.Add(copy);
                }
            }

            foreach (Component copy in copiedComponents) RemapFields(copy, map);

            foreach (GameObject dst in copies) gameObjects.Add(dst);
            foreach (GameObject dst in copies)
            {
                if (!dst.IsLive) continue;
                foreach (Component c in dst.components.ToArray())
                {
                    if (c is MonoBehaviour mb) Activate(mb);
                }
            }
            return map[original];
        }

        static void RemapFields(Component copy, Dictionary<Object, Object> map)
        {
            for (Type t = copy.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(copy);
                    object remapped = RemapValue(value, map);
                    if (!ReferenceEquals(value, remapped)) f.SetValue(copy, remapped);
                }
            }
        }

        static object RemapValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is UnityEventBase e) return e.CopyFor(map);
            if (value is Array a && a.Rank == 1)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(RemapElement(a.GetValue(i), map), i);
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value) copy.Add(RemapElement(element, map));
                return copy;
            }
            return value;
        }

        static object RemapElement(object element, Dictionary<Object, Object> map)
        {
            return element is Object o && map.TryGetValue(o, out Object m) ? m : element;
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (owner.destroyed || !owner.gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine);
            c.Step();
            if (!c.done) coroutines.Add(c);
            return c;
        }

        static void StepCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.IsLive) { c.done = true; continue; }
                c.Step();
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
            {
                if (ReferenceEquals(c.owner, owner)) c.done = true;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// A running coroutine. The first step runs inside StartCoroutine; after a yield it resumes in
    /// a later frame, after Update: yield null or any other value waits one frame, WaitForSeconds
    /// until Time.time reaches the end, a WWW until isDone, a Coroutine until that one ends; a
    /// yielded IEnumerator runs as a nested coroutine (started at once) before this one goes on.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        bool resumeAtOnce = true;
        int yieldFrame;
        float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        bool Ready()
        {
            if (resumeAtOnce) return true;
            if (Engine.FrameCount <= yieldFrame) return false;
            if (waitingFor is WaitForSeconds) return Time.time + 1e-5f >= resumeTime; // float sums of deltaTime
            if (waitingFor is WWW www) return www.isDone;
            if (waitingFor is Coroutine other) return other.done;
            return true;
        }

        internal void Step()
        {
            while (!done && Ready())
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    resumeAtOnce = true;
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    stack.Push(nested);
                    resumeAtOnce = true;
                    continue;
                }
                resumeAtOnce = false;
                waitingFor = yielded;
                yieldFrame = Engine.FrameCount;
                if (yielded is WaitForSeconds w) resumeTime = Time.time + w.seconds;
                return;
            }
        }
    }
}
