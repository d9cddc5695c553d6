// Stand-in for Unity's player loop: the host calls PlayerLoop.Step once a frame, which runs the
// MonoBehaviour messages (Awake and OnEnable when a script first becomes active, then Start,
// FixedUpdate, Update, coroutines, LateUpdate, OnGUI, and OnDisable/OnDestroy for what was disabled or
// destroyed) in DefaultExecutionOrder, and advances Time and Input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<(Object Target, float At)> _toDestroy = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, int> _orders = new Dictionary<Type, int>();
        private static bool _inEndOfFrame;

        /// <summary>Runs one frame of <paramref name="deltaTime"/> seconds.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            foreach (MonoBehaviour b in Live())
            {
                if (!b.Started && Runs(b))
                {
                    b.Started = true;
                    Send(b, "Start");
                }
            }
            // FixedUpdate runs exactly once per Step in this stub, and fixedTime simply equals
            // time. Unity runs FixedUpdate zero or more times a frame on its own fixed timestep.
            foreach (MonoBehaviour b in Live()) if (Runs(b)) Send(b, "FixedUpdate");
            foreach (MonoBehaviour b in Live()) if (Runs(b)) Send(b, "Update");
            RunRoutines(false);
            foreach (MonoBehaviour b in Live()) if (Runs(b)) Send(b, "LateUpdate");
            Canvas.ForceUpdateCanvases();
            // OnGUI is sent once per Step here, whereas Unity sends it once for each GUI event,
            // usually several times a frame.
            foreach (MonoBehaviour b in Live()) if (Runs(b)) Send(b, "OnGUI");
            RunRoutines(true);
            DestroyDue();
            Input.EndFrame();
        }

        /// <summary>Destroys every object at once, as when the game quits, and lets go of held input.</summary>
        public static void Quit()
        {
            // Unlike Unity, this Quit sends no OnApplicationQuit. Scripts get only the OnDisable
            // and OnDestroy that destruction brings.
            foreach (Transform root in Transform.Roots.ToList()) Destroy(root.gameObject, true, 0f);
            foreach (Object obj in Object.Live.Values.ToList()) Destroy(obj, true, 0f);
            _toDestroy.Clear();
            _behaviours.Clear();
            Input.Reset();
        }

        internal static void Track(MonoBehaviour behaviour) => _behaviours.Add(behaviour);

        internal static void Added(MonoBehaviour behaviour) => Refresh(behaviour);

        /// <summary>Sends Awake, OnEnable or OnDisable to the scripts at and below <paramref name="root"/> whose state changed.</summary>
        internal static void Refresh(GameObject root)
        {
            if (root.Dying) return;
            foreach (Transform at in Transform.SelfAndBelow(root.transform).ToList())
            {
                foreach (MonoBehaviour b in at.gameObject.Components.OfType<MonoBehaviour>().ToList()) Refresh(b);
            }
        }

        /// <summary>Awake the first time the script is active, then OnEnable or OnDisable as it turns on or off.</summary>
        internal static void Refresh(MonoBehaviour b)
        {
            if (b.Destroyed || b.Dying || b.gameObject.Dying) return;
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b.Awoken)
            {
                b.Awoken = true;
                Send(b, "Awake");
                if (b.Destroyed || b.Dying) return;
                active = b.gameObject.activeInHierarchy;
            }
            bool wanted = active && b.enabled && b.Awoken;
            if (wanted && !b.EnableSent)
            {
                b.EnableSent = true;
                Send(b, "OnEnable");
            }
            else if (!wanted && b.EnableSent)
            {
                b.EnableSent = false;
                Send(b, "OnDisable");
            }
            // Deactivating a GameObject stops the coroutines of its scripts.
            if (!active) b.StopAllCoroutines();
        }

        internal static void Destroy(Object obj, bool now, float delay)
        {
            if (obj is null || obj.Destroyed || obj.Dying) return;
            if (!now)
            {
                _toDestroy.Add((obj, Time.time + delay));
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component component:
                    DestroyComponent(component);
                    break;
                default:
                    obj.Dying = true;
                    obj.Unregister();
                    break;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.Dying || go.Destroyed) return;
            go.Dying = true;
            foreach (Component component in go.Components.Skip(1).ToList()) DestroyComponent(component);
            foreach (Transform child in go.transform.Children.ToList()) DestroyGameObject(child.gameObject);
            Transform transform = go.transform;
            transform.Dying = true;
            transform.SetParentRaw(null);
            transform.Unregister();
            go.Unregister();
        }

        private static void DestroyComponent(Component component)
        {
            if (component.Dying || component.Destroyed) return;
            component.Dying = true;
            if (component is MonoBehaviour b)
            {
                if (b.EnableSent)
                {
                    b.EnableSent = false;
                    Send(b, "OnDisable");
                }
                if (b.Awoken) Send(b, "OnDestroy");
                b.StopAllCoroutines();
                _behaviours.Remove(b);
            }
            component.gameObject.Components.Remove(component);
            component.Unregister();
        }

        private static void DestroyDue()
        {
            foreach (var due in _toDestroy.Where(d => d.At <= Time.time).ToList())
            {
                _toDestroy.Remove(due);
                Destroy(due.Target, true, 0f);
            }
        }

        private static bool Runs(MonoBehaviour b) => !b.Destroyed && !b.Dying && b.isActiveAndEnabled;

        private static List<MonoBehaviour> Live() =>
            _behaviours.Where(b => !b.Destroyed).OrderBy(b => OrderOf(b.GetType())).ToList();

        private static int OrderOf(Type type)
        {
            if (!_orders.TryGetValue(type, out int order))
            {
                order = type.GetCustomAttribute<DefaultExecutionOrderAttribute>()?.order ?? 0;
                _orders[type] = order;
            }
            return order;
        }

        private static void RunRoutines(bool endOfFrame)
        {
            _inEndOfFrame = endOfFrame;
            try
            {
                foreach (MonoBehaviour b in Live())
                {
                    foreach (Coroutine routine in b.Routines.ToList())
                    {
                        if (routine.Finished || b.Destroyed || !b.gameObject.activeInHierarchy) continue;
                        if (routine.AtEndOfFrame != endOfFrame) continue;
                        // What yielded in this part of this frame waits for the next frame.
                        if (routine.LastFrame == Time.frameCount && routine.LastInEndOfFrame == endOfFrame) continue;
                        if (routine.Awaited != null && !routine.Awaited.Finished) continue;
                        if (Time.time < routine.ResumeAt) continue;
                        Resume(routine);
                    }
                }
            }
            finally
            {
                _inEndOfFrame = false;
            }
        }

        /// <summary>Runs the routine to its next yield; a yielded routine runs inside it until it ends.</summary>
        internal static void Resume(Coroutine routine)
        {
            routine.AtEndOfFrame = false;
            routine.Awaited = null;
            routine.ResumeAt = 0f;
            while (routine.Stack.Count > 0 && !routine.Finished)
            {
                IEnumerator top = routine.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    break;
                }
                if (routine.Finished) return;
                if (!moved)
                {
                    routine.Stack.Pop();
                    continue;
                }
                routine.LastFrame = Time.frameCount;
                routine.LastInEndOfFrame = _inEndOfFrame;
                switch (top.Current)
                {
                    case IEnumerator nested:
                        routine.Stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.Finished) continue;
                        routine.Awaited = other;
                        return;
                    case WaitForSeconds wait:
                        routine.ResumeAt = Time.time + wait.Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        routine.AtEndOfFrame = true;
                        return;
                    default:
                        return;
                }
            }
            routine.Finished = true;
            routine.Owner.Routines.Remove(routine);
        }

        private static void Send(MonoBehaviour b, string message)
        {
            MethodInfo method = MessageOf(b.GetType(), message);
            if (method == null) return;
            try
            {
                object result = method.Invoke(b, null);
                if (result is IEnumerator routine && !b.Destroyed && !b.Dying) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
        }

        private static MethodInfo MessageOf(Type type, string message)
        {
            if (_messages.TryGetValue((type, message), out MethodInfo found)) return found;
            for (Type at = type; at != null && at != typeof(MonoBehaviour); at = at.BaseType)
            {
                found = at.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            _messages[(type, message)] = found;
            return found;
        }
    }

    /// <summary>Frame time, advanced by PlayerLoop.Step; scaled time follows <see cref="timeScale"/>.</summary>
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedTime { get; private set; }
        public static float realtimeSinceStartup => (float)realtimeSinceStartupAsDouble;
        public static double realtimeSinceStartupAsDouble { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float seconds)
        {
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
            fixedTime = time;
            unscaledTime += seconds;
            // Real time here advances by the stepped seconds, not by the wall clock as in Unity,
            // so it always equals unscaled time.
            realtimeSinceStartupAsDouble += seconds;
            frameCount++;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("[Error] " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("[Exception] " + exception);
    }
}
