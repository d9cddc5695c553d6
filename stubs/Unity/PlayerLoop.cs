// Stand-in for Unity's player loop: the host calls PlayerLoop.Step once a frame, which runs the
// MonoBehaviour messages (Awake when added, then Start, FixedUpdate, Update, coroutines, OnGUI, and
// OnDestroy for what was destroyed) and advances Time.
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
        private static readonly List<Object> _toDestroy = new List<Object>();

        /// <summary>Every GameObject that has not been destroyed.</summary>
        public static IEnumerable<GameObject> GameObjects =>
            _behaviours.Select(b => b.gameObject).Distinct().ToList();

        internal static void Added(MonoBehaviour behaviour)
        {
            _behaviours.Add(behaviour);
            Send(behaviour, "Awake");
            Send(behaviour, "OnEnable");
        }

        /// <summary>Runs one frame of <paramref name="deltaTime"/> seconds.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            foreach (MonoBehaviour b in Live()) { if (!b.Started) { b.Started = true; Send(b, "Start"); } }
            foreach (MonoBehaviour b in Live()) Send(b, "FixedUpdate");
            foreach (MonoBehaviour b in Live()) Send(b, "Update");
            foreach (MonoBehaviour b in Live()) RunRoutines(b);
            foreach (MonoBehaviour b in Live()) Send(b, "OnGUI");
            foreach (Object obj in _toDestroy.ToList()) Destroy(obj, true);
            _toDestroy.Clear();
        }

        /// <summary>Destroys every GameObject at once, as when the game quits.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in _behaviours.ToList()) Destroy(b.gameObject, true);
            _toDestroy.Clear();
        }

        internal static void Destroy(Object obj, bool now)
        {
            if (obj is null || obj.Destroyed) return;
            if (!now) { _toDestroy.Add(obj); return; }
            obj.Destroyed = true;
            switch (obj)
            {
                case GameObject go:
                    go.transform.SetParent(null);
                    foreach (Transform child in go.transform.Children.ToList()) Destroy(child.gameObject, true);
                    foreach (Component c in go.Components.Skip(1).ToList()) Destroy(c, true);
                    break;
                case MonoBehaviour b:
                    _behaviours.Remove(b);
                    Send(b, "OnDisable");
                    Send(b, "OnDestroy");
                    b.gameObject.Components.Remove(b);
                    break;
                case Component c:
                    c.gameObject.Components.Remove(c);
                    break;
            }
        }

        private static List<MonoBehaviour> Live() =>
            _behaviours.Where(b => !b.Destroyed && b.isActiveAndEnabled).ToList();

        private static void RunRoutines(MonoBehaviour b)
        {
            foreach (IEnumerator routine in b.Routines.ToList())
            {
                if (!b.Routines.Contains(routine)) continue;
                if (routine.Current is WaitForSeconds wait && _waits.TryGetValue(routine, out float until) && Time.time < until) continue;
                _waits.Remove(routine);
                if (!routine.MoveNext()) { b.Routines.Remove(routine); continue; }
                if (routine.Current is WaitForSeconds next) _waits[routine] = Time.time + next.Seconds;
            }
        }

        private static readonly Dictionary<IEnumerator, float> _waits = new Dictionary<IEnumerator, float>();

        private static void Send(MonoBehaviour b, string message)
        {
            for (Type type = b.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                try
                {
                    object result = method.Invoke(b, null);
                    if (result is IEnumerator routine) b.StartCoroutine(routine);
                }
                catch (TargetInvocationException ex)
                {
                    Debug.LogException(ex.InnerException);
                }
                return;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime => deltaTime;
        public static float time { get; private set; }
        public static float unscaledTime => time;
        public static float realtimeSinceStartup => time;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float seconds)
        {
            deltaTime = seconds;
            time += seconds;
            frameCount++;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogError(object message) => Console.Error.WriteLine("[Error] " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("[Exception] " + exception);
    }
}
