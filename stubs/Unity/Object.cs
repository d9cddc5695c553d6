// Stand-in for UnityEngine.Object, GameObject, Component, Transform, Behaviour and MonoBehaviour
// (the Unity engine is not available here): plain objects in a hierarchy, with the MonoBehaviour
// messages run by PlayerLoop.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        internal bool Destroyed;

        public string name { get; set; } = "";

        public int GetInstanceID() => _id;

        public static void Destroy(Object obj, float delay = 0f) => PlayerLoop.Destroy(obj, false);

        public static void DestroyImmediate(Object obj) => PlayerLoop.Destroy(obj, true);

        public static void DontDestroyOnLoad(Object obj) { }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.Destroyed, bNull = b is null || b.Destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => obj != null;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && Destroyed;

        public override int GetHashCode() => _id;

        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool _active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Components.Add(new Transform { GameObjectRef = this });
            foreach (Type type in components) AddComponent(type);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)Components[0];
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => _active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.GameObjectRef = this;
            Components.Add(component);
            if (component is MonoBehaviour behaviour) PlayerLoop.Added(behaviour);
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => Components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => Components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() =>
            Components.OfType<T>().Concat(transform.Children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
    }

    public class Component : Object
    {
        internal GameObject GameObjectRef;

        public GameObject gameObject => GameObjectRef;
        public Transform transform => GameObjectRef.transform;

        public T GetComponent<T>() => GameObjectRef.GetComponent<T>();

        public T GetComponentInChildren<T>() => GameObjectRef.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => GameObjectRef.GetComponentsInChildren<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform _parent;

        public Vector3 position { get; set; }
        public Vector3 localPosition { get => position; set => position = value; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => Children.Count;

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            _parent?.Children.Remove(this);
            _parent = parent;
            parent?.Children.Add(this);
        }

        public Transform GetChild(int index) => Children[index];

        public Transform Find(string name) => Children.FirstOrDefault(c => c.gameObject.name == name);

        public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Started;
        internal readonly List<IEnumerator> Routines = new List<IEnumerator>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Routines.Add(routine);
            return new Coroutine(routine);
        }

        public void StopCoroutine(Coroutine routine) => Routines.Remove(routine?.Routine);

        public void StopAllCoroutines() => Routines.Clear();
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator Routine;
        internal Coroutine(IEnumerator routine) => Routine = routine;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
