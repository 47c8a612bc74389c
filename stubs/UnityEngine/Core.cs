// Stand-in for the Unity engine (UnityEngine), used so the project's scripts run without Unity.
// This file: Object, GameObject, the component classes and the Transform hierarchy.
// Every GameObject's transform is a RectTransform (the stand-in only hosts UI scenes), so
// GetComponent<RectTransform>() works on any object and AddComponent<RectTransform>() returns it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int instanceId = ++lastId;
        string objectName = "";
        internal bool destroyed;

        public string name { get { return GetName(); } set { SetName(value); } }

        internal virtual string GetName() { return objectName; }
        internal virtual void SetName(string value) { objectName = value; }

        public int GetInstanceID() { return instanceId; }

        public HideFlags hideFlags { get; set; }

        // A copy made by Instantiate gets its own identity.
        internal Object CopyWithNewIdentity()
        {
            Object copy = (Object)MemberwiseClone();
            copy.instanceId = ++lastId;
            copy.destroyed = false;
            return copy;
        }

        // A destroyed object compares equal to null and converts to false.
        public static implicit operator bool(Object o) { return o != null; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other)
        {
            if (other == null) return destroyed;
            Object o = other as Object;
            return (object)o != null && this == o;
        }

        public override int GetHashCode() { return instanceId; }

        /// <summary>Destroys the object at the end of the current frame (OnDisable/OnDestroy are sent then).</summary>
        public static void Destroy(Object obj) { Engine.Destroy(obj); }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target) { Engine.DontDestroyOnLoad(target); }

        public static Object Instantiate(Object original) { return Engine.Instantiate(original); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original); }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.IsLive) continue;
                if (go is T g) result.Add(g);
                foreach (Component c in go.components)
                {
                    if (c is T t) result.Add(t);
                }
            }
            return result.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isPrefab;
        internal bool dontDestroyOnLoad;
        readonly RectTransform rectTransform;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            rectTransform = new RectTransform();
            rectTransform.owner = this;
            components.Add(rectTransform);
            if (register) Engine.Register(this);
        }

        public Transform transform { get { return rectTransform; } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = rectTransform.parentTransform;
                return active && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        internal GameObject Root
        {
            get
            {
                Transform t = rectTransform;
                while (t.parentTransform != null) t = t.parentTransform;
                return t.gameObject;
            }
        }

        // Live: in the scene (not a prefab, not destroyed) and active in the hierarchy.
        internal bool IsLive { get { return !destroyed && activeInHierarchy && !Root.isPrefab; } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            Engine.ChangeActivation(this, () => active = value);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // The components that the type's RequireComponent attributes name come first, when missing.
        // Serialized fields (public or [SerializeField]) that hold events, lists or arrays get an
        // empty one, as Unity's serializer gives them.
        internal Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return rectTransform;
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!components.Exists(c => required.m_Type0.IsInstanceOfType(c))) AddComponent(required.m_Type0);
            }
            // DisallowMultipleComponent is not checked here: a second component of such a type is
            // created and added, where Unity refuses it and returns null.
            Component component = (Component)Activator.CreateInstance(type, true);
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    bool empty = typeof(UnityEventBase).IsAssignableFrom(f.FieldType) || f.FieldType.IsArray
                        || (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>));
                    if (!serialized || !empty || f.IsInitOnly || f.GetValue(component) != null) continue;
                    f.SetValue(component, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
                }
            }
            component.owner = this;
            components.Add(component);
            if (IsLive && component is MonoBehaviour mb) Engine.Activate(mb);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            foreach (GameObject go in Engine.Subtree(this))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is T t) result.Add(t);
                }
            }
            return result.ToArray();
        }

        /// <summary>Finds an active scene object by name, or by a path "root/child/..." from a root object.</summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.IsLive) continue;
                if (slash < 0)
                {
                    if (go.name == path) return go;
                }
                else if (go.transform.parent == null && go.name == path.Substring(0, slash))
                {
                    Transform t = go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner == null ? null : owner.transform; } }

        internal override string GetName() { return owner != null ? owner.name : base.GetName(); }

        internal override void SetName(string value)
        {
            if (owner != null) owner.name = value; else base.SetName(value);
        }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = owner.GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            // Every object up the chain is searched, active or not; Unity's GetComponentInParent
            // without includeInactive only returns components on active objects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        /// <summary>A disabled behaviour gets no Start/Update calls; switching sends OnEnable/OnDisable.</summary>
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state; reset on the copies Instantiate makes.
        internal bool awoken, started, enableSent;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Vector3 scale = new Vector3(1f, 1f, 1f);
        Quaternion rot = new Quaternion(0f, 0f, 0f, 1f);

        internal Transform() { }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }

        /// <summary>World position: the local position plus the parents' positions (no rotation or scale).</summary>
        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.position + localPos; }
            set { localPos = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Vector3 localScale { get { return scale; } set { scale = value; } }

        public Quaternion rotation { get { return rot; } set { rot = value; } }

        /// <summary>The same as rotation: the stand-in does not combine the parents' rotations.</summary>
        public Quaternion localRotation { get { return rot; } set { rot = value; } }

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            // Unity throws a UnityException with this message; here it is an
            // ArgumentOutOfRangeException, so code that catches UnityException will not see it.
            if (index < 0 || index >= children.Count)
                throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return children[index];
        }

        /// <summary>Attaches to a new parent (null: scene root) as its last child; the world position stays by default.</summary>
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (parent == parentTransform) return;
            for (Transform p = parent; p != null; p = p.parentTransform)
            {
                if (p == this)
                {
                    Debug.LogError("SetParent: '" + name + "' cannot become a child of itself or of its children");
                    return;
                }
            }
            Vector3 world = position;
            Engine.ChangeActivation(gameObject, () =>
            {
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = parent;
                if (parent != null) parent.children.Add(this);
            });
            if (worldPositionStays) position = world;
        }

        /// <summary>Finds a child by name, or a descendant by a path "child/grandchild" (inactive ones too).</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part) { next = child; break; }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal void CopyValuesFrom(Transform other)
        {
            localPos = other.localPos;
            scale = other.scale;
            rot = other.rot;
            if (this is RectTransform r && other is RectTransform o)
            {
                r.sizeDelta = o.sizeDelta;
                r.pivot = o.pivot;
            }
        }
    }

    /// <summary>
    /// The anchors are taken to sit at the parent's pivot, so anchoredPosition is the x and y of
    /// localPosition.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    /// <summary>
    /// World positions are screen pixels (no canvas scaling). A rect spans its size around its
    /// position as its pivot places it.
    /// </summary>
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector3 p = rect.position;
            float left = p.x - rect.pivot.x * rect.sizeDelta.x, bottom = p.y - rect.pivot.y * rect.sizeDelta.y;
            return screenPoint.x >= left && screenPoint.x <= left + rect.sizeDelta.x && screenPoint.y >= bottom && screenPoint.y <= bottom + rect.sizeDelta.y;
        }

        /// <summary>The box around the rects of the transform and its active children, relative to the transform.</summary>
        public static Bounds CalculateRelativeRectTransformBounds(Transform trans)
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (RectTransform rect in trans.GetComponentsInChildren<RectTransform>())
            {
                Vector3 p = rect.position - trans.position;
                float left = p.x - rect.pivot.x * rect.sizeDelta.x, bottom = p.y - rect.pivot.y * rect.sizeDelta.y;
                minX = Math.Min(minX, left);
                minY = Math.Min(minY, bottom);
                maxX = Math.Max(maxX, left + rect.sizeDelta.x);
                maxY = Math.Max(maxY, bottom + rect.sizeDelta.y);
            }
            if (minX > maxX) return new Bounds();
            return new Bounds { center = new Vector3((minX + maxX) / 2f, (minY + maxY) / 2f, 0f), size = new Vector3(maxX - minX, maxY - minY, 0f) };
        }
    }

    /// <summary>Changing interactable sends OnCanvasGroupChanged to the UI behaviours of the object and its children.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        bool isInteractable = true;

        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;

        public bool interactable
        {
            get { return isInteractable; }
            set
            {
                if (isInteractable == value) return;
                isInteractable = value;
                foreach (EventSystems.UIBehaviour ui in GetComponentsInChildren<EventSystems.UIBehaviour>()) Engine.SendMessage(ui, "OnCanvasGroupChanged");
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
