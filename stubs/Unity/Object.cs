// Stand-in for UnityEngine.Object, GameObject, Component, Transform, Behaviour and MonoBehaviour
// (the Unity engine is not available here): plain objects in a hierarchy, with the MonoBehaviour
// messages run by PlayerLoop.Step, Instantiate copying a hierarchy, and the attributes and enums that
// go with them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61,
    }

    public enum FindObjectsInactive
    {
        Exclude = 0,
        Include = 1,
    }

    public enum FindObjectsSortMode
    {
        None = 0,
        InstanceID = 1,
    }

    /// <summary>Marks a field Unity saves with the object even though it is not public.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    /// <summary>Runs the class's messages before (lower) or after (higher) those of other scripts.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrderAttribute : Attribute
    {
        public DefaultExecutionOrderAttribute(int order) => this.order = order;

        public int order { get; }
    }

    public class Object
    {
        private static int _nextId;

        /// <summary>Every object that has not been destroyed, by instance id.</summary>
        internal static readonly Dictionary<int, Object> Live = new Dictionary<int, Object>();

        private int _id;
        private string _name = "";
        internal bool Destroyed;
        internal bool Dying;

        public Object() => Register();

        private void Register()
        {
            _id = ++_nextId;
            Live[_id] = this;
        }

        internal void Unregister()
        {
            Destroyed = true;
            Live.Remove(_id);
        }

        /// <summary>A component shares its GameObject's name.</summary>
        public string name
        {
            get => this is Component c && c.GameObjectRef is GameObject go ? go.name : _name;
            set
            {
                if (this is Component c && c.GameObjectRef is GameObject go) go.name = value;
                else _name = value ?? "";
            }
        }

        public HideFlags hideFlags { get; set; }

        /// <summary>
        /// Ids here count up from 1 for every object made, so sorting by id gives creation order;
        /// Unity gives objects created at run time negative ids.
        /// </summary>
        public int GetInstanceID() => _id;

        public static void Destroy(Object obj, float t = 0f) => PlayerLoop.Destroy(obj, false, t);

        public static void DestroyImmediate(Object obj) => PlayerLoop.Destroy(obj, true, 0f);

        /// <summary>The stand-in never unloads a scene, so every object already survives loads.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>A copy at the original's place in the world, with no parent.</summary>
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, true);

        /// <summary>A copy under <paramref name="parent"/>, keeping the original's local placement.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Clone(original, parent, worldPositionStays);

        /// <summary>Every live object of the type: on inactive GameObjects too with <see cref="FindObjectsInactive.Include"/>.</summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            IEnumerable<T> found = Live.Values.OfType<T>().Where(o => !o.Dying);
            if (findObjectsInactive == FindObjectsInactive.Exclude)
            {
                found = found.Where(o => o switch
                {
                    GameObject go => go.activeInHierarchy,
                    Component c => c.gameObject.activeInHierarchy,
                    _ => true,
                });
            }
            return sortMode == FindObjectsSortMode.InstanceID ? found.OrderBy(o => o._id).ToArray() : found.ToArray();
        }

        private static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is null || original.Destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            switch (original)
            {
                case GameObject go:
                    return Copying.CopyHierarchy(go, parent, worldPositionStays, out _);
                case Component component:
                    Copying.CopyHierarchy(component.gameObject, parent, worldPositionStays, out Dictionary<Object, Object> map);
                    return map[component];
                default:
                    var copy = (Object)original.MemberwiseClone();
                    copy.Register();
                    copy.Dying = false;
                    copy._name = original._name + "(Clone)";
                    copy.AfterCopy();
                    return copy;
            }
        }

        /// <summary>Gives a copied asset its own copies of the collections it holds.</summary>
        internal virtual void AfterCopy() { }

        public static bool operator ==(Object a, Object b)
        {
            // As in Unity: a destroyed object equals null, but two objects are equal only when they are one.
            if (a is null || b is null) return (a is null || a.Destroyed) && (b is null || b.Destroyed);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => obj != null;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && Destroyed;

        public override int GetHashCode() => _id;

        /// <summary>
        /// Returns the name alone, whereas Unity's Object.ToString adds the type name in
        /// parentheses after it.
        /// </summary>
        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool ActiveSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var transform = new Transform { GameObjectRef = this };
            Components.Add(transform);
            Transform.Roots.Add(transform);
            foreach (Type type in components) AddComponent(type);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)Components[0];
        /// <summary>
        /// Any int is stored here, whereas Unity logs an error and keeps the old layer when the
        /// value is outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => ActiveSelf;
        public bool activeInHierarchy => ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>The stand-in has one scene, which every GameObject is in.</summary>
        public Scene scene => new Scene(1);

        public void SetActive(bool value)
        {
            if (ActiveSelf == value) return;
            ActiveSelf = value;
            PlayerLoop.Refresh(this);
        }

        /// <summary>The active GameObject with this name, or at this path ("Parent/Child", "/Root/Child").</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool fromRoot = name.StartsWith("/");
            string[] steps = parts.Where(p => p.Length > 0).ToArray();
            if (steps.Length == 0) return null;
            foreach (Transform root in Transform.Roots.ToList())
            {
                foreach (Transform candidate in Transform.SelfAndBelow(root))
                {
                    if (!candidate.gameObject.activeInHierarchy || candidate.gameObject.name != steps[steps.Length - 1]) continue;
                    Transform at = candidate;
                    bool matches = true;
                    for (int i = steps.Length - 2; i >= 0 && matches; i--)
                    {
                        at = at.parent;
                        matches = at != null && at.gameObject.name == steps[i];
                    }
                    if (matches && (!fromRoot || at.parent == null)) return candidate.gameObject;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = CreateComponent(type);
            if (component is MonoBehaviour behaviour) PlayerLoop.Added(behaviour);
            return component;
        }

        /// <summary>Adds a component without sending it any message; a Transform type replaces the transform.</summary>
        internal Component CreateComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                Transform old = transform;
                if (old.GetType() == type) return old;
                var replacement = (Transform)Activator.CreateInstance(type, true);
                replacement.GameObjectRef = this;
                replacement.TakeOver(old);
                Components[0] = replacement;
                old.Unregister();
                return replacement;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.GameObjectRef = this;
            Components.Add(component);
            if (component is MonoBehaviour behaviour) PlayerLoop.Track(behaviour);
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => Components.FirstOrDefault(type.IsInstanceOfType);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => Components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).ToArray();

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            result.AddRange(InChildren<T>(includeInactive));
        }

        public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (Transform at = transform; at != null; at = at.parent)
            {
                if (includeInactive || at.gameObject.activeInHierarchy) found.AddRange(at.gameObject.Components.OfType<T>());
            }
            return found.ToArray();
        }

        private IEnumerable<T> InChildren<T>(bool includeInactive) =>
            Transform.SelfAndBelow(transform)
                .Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.Components.OfType<T>());
    }

    public class Component : Object
    {
        internal GameObject GameObjectRef;

        public GameObject gameObject => GameObjectRef;
        public Transform transform => GameObjectRef.transform;

        public T GetComponent<T>() => GameObjectRef.GetComponent<T>();

        public Component GetComponent(Type type) => GameObjectRef.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => GameObjectRef.TryGetComponent(out component);

        public T[] GetComponents<T>() => GameObjectRef.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GameObjectRef.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GameObjectRef.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => GameObjectRef.GetComponentsInChildren(includeInactive, result);

        public T GetComponentInParent<T>(bool includeInactive = false) => GameObjectRef.GetComponentInParent<T>(includeInactive);

        public T[] GetComponentsInParent<T>(bool includeInactive = false) => GameObjectRef.GetComponentsInParent<T>(includeInactive);
    }

    /// <summary>A place in the hierarchy: local position, rotation and scale under a parent.</summary>
    public class Transform : Component, IEnumerable
    {
        /// <summary>The transforms that have no parent, in scene order.</summary>
        internal static readonly List<Transform> Roots = new List<Transform>();

        internal List<Transform> Children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.localToWorldMatrix.MultiplyPoint3x4(localPosition);
            set => localPosition = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint3x4(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : Quaternion.Multiply(_parent.rotation, localRotation);
            set => localRotation = _parent == null ? value : Quaternion.Multiply(Quaternion.Inverse(_parent.rotation), value);
        }

        /// <summary>The world scale, read as Unity does: exact without rotation, approximate with it.</summary>
        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return _parent == null ? local : _parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.AffineInverse();

        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => Children.Count;

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (parent == this || (parent != null && parent.IsChildOf(this)))
            {
                Debug.LogError($"Cannot put '{name}' under itself or its own child.");
                return;
            }
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            SetParentRaw(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            PlayerLoop.Refresh(gameObject);
        }

        private static float Divide(float a, float b) => b == 0f ? a : a / b;

        /// <summary>Moves the transform under <paramref name="parent"/> as its last child, keeping its local values.</summary>
        internal void SetParentRaw(Transform parent)
        {
            if (_parent != null) _parent.Children.Remove(this);
            else Roots.Remove(this);
            _parent = parent;
            if (parent != null) parent.Children.Add(this);
            else if (!Dying && !Destroyed) Roots.Add(this);
        }

        /// <summary>Takes the place of <paramref name="old"/>: its parent, children and local values.</summary>
        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            _parent = old._parent;
            List<Transform> siblings = _parent != null ? _parent.Children : Roots;
            int index = siblings.IndexOf(old);
            if (index >= 0) siblings[index] = this;
            else siblings.Add(this);
            Children = old.Children;
            foreach (Transform child in Children) child._parent = this;
            old._parent = null;
            old.Children = new List<Transform>();
        }

        private List<Transform> Siblings => _parent != null ? _parent.Children : Roots;

        public int GetSiblingIndex() => Math.Max(0, Siblings.IndexOf(this));

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings;
            if (!siblings.Remove(this)) return;
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, whereas Unity
        /// throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => Children[index];

        /// <summary>The child with this name, or the descendant at this path ("Child/Grandchild").</summary>
        public Transform Find(string n)
        {
            Transform at = this;
            foreach (string step in n.Split('/'))
            {
                if (step.Length == 0) continue;
                at = at.Children.FirstOrDefault(c => c.gameObject.name == step);
                if (at == null) return null;
            }
            return at;
        }

        /// <summary>Whether this is <paramref name="parent"/> or lies somewhere below it.</summary>
        public bool IsChildOf(Transform parent)
        {
            for (Transform at = this; at != null; at = at._parent)
            {
                if (ReferenceEquals(at, parent)) return true;
            }
            return false;
        }

        public Vector3 TransformPoint(Vector3 position) => localToWorldMatrix.MultiplyPoint3x4(position);

        public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();

        /// <summary>The transform and everything below it, depth first.</summary>
        internal static IEnumerable<Transform> SelfAndBelow(Transform root)
        {
            yield return root;
            foreach (Transform child in root.Children.ToList())
            {
                foreach (Transform below in SelfAndBelow(child)) yield return below;
            }
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour behaviour) PlayerLoop.Refresh(behaviour);
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool EnableSent;
        internal bool Started;
        internal readonly List<Coroutine> Routines = new List<Coroutine>();

        /// <summary>Runs the routine at once up to its first yield, then once a frame from PlayerLoop.Step.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Routines.Add(coroutine);
            PlayerLoop.Resume(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine routine in Routines) routine.Finished = true;
            Routines.Clear();
        }
    }

    public class YieldInstruction { }

    /// <summary>A running routine: the stack of routines it has yielded into, and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal float ResumeAt;
        internal bool AtEndOfFrame;
        internal Coroutine Awaited;
        internal bool Finished;
        internal int LastFrame = -1;
        internal bool LastInEndOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>How Instantiate copies a GameObject hierarchy.</summary>
    internal static class Copying
    {
        /// <summary>
        /// Copies the GameObject, its children and their components, then copies each component's field
        /// values (references to objects inside the copied hierarchy point at their copies; lists and
        /// arrays are copied), and only then sends Awake and OnEnable to the copies that are active.
        /// </summary>
        internal static GameObject CopyHierarchy(GameObject original, Transform parent, bool worldPositionStays, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            GameObject root = CopyObjects(original, map);
            root.transform.SetParentRaw(parent);
            if (worldPositionStays)
            {
                root.transform.position = original.transform.position;
                root.transform.rotation = original.transform.rotation;
            }
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            }
            root.name = original.name + "(Clone)";
            PlayerLoop.Refresh(root);
            return root;
        }

        private static GameObject CopyObjects(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { layer = original.layer, hideFlags = original.hideFlags };
            copy.ActiveSelf = original.ActiveSelf;
            map[original] = copy;
            Transform from = original.transform;
            if (from.GetType() != typeof(Transform)) copy.CreateComponent(from.GetType());
            Transform to = copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[from] = to;
            foreach (Component component in original.Components.Skip(1))
            {
                map[component] = copy.CreateComponent(component.GetType());
            }
            foreach (Transform child in from.Children)
            {
                GameObject childCopy = CopyObjects(child.gameObject, map);
                childCopy.transform.SetParentRaw(to);
            }
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                // The engine's own bookkeeping (owner, hierarchy, message state) belongs to the copy.
                if (type == typeof(Component) || type == typeof(Transform) || type == typeof(MonoBehaviour)) continue;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized) continue;
                    field.SetValue(to, CopyValue(field.GetValue(from), field.GetValue(to), map));
                }
            }
        }

        private static object CopyValue(object value, object own, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                case string _:
                    return value;
                case Delegate _:
                    return own;
                case UnityEngine.Events.UnityEventBase unityEvent when own is UnityEngine.Events.UnityEventBase ownEvent:
                    // As in Unity, a copy keeps the event's persistent calls but none of the listeners added at run time.
                    return unityEvent.CopyPersistentInto(ownEvent);
                case Array array when array.Rank == 1:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(Remap(array.GetValue(i), map), i);
                    return arrayCopy;
            }
            Type type = value.GetType();
            if (type.IsValueType) return value;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var listCopy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) listCopy.Add(Remap(item, map));
                return listCopy;
            }
            // Other collections keep what the copy was made with; plain objects are shared, but serializable ones are copied.
            if (type.Namespace != null && type.Namespace.StartsWith("System.Collections")) return own;
            return Remap(value, map);
        }

        private static object Remap(object item, Dictionary<Object, Object> map)
        {
            if (item is Object obj) return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            Type type = item?.GetType();
            // As in Unity, a [Serializable] object of the game's is copied, field by field as a component is.
            if (type == null || !type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace?.StartsWith("System") == true) return item;
            object copy = Activator.CreateInstance(type, true);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!field.IsNotSerialized) field.SetValue(copy, CopyValue(field.GetValue(item), field.GetValue(copy), map));
            }
            return copy;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly int _handle;

        internal Scene(int handle) => _handle = handle;

        public bool IsValid() => _handle != 0;
    }
}
