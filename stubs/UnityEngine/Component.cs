// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour and the player loop that the host
// runs a frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float due;

        internal bool Next()
        {
            if (!routine.MoveNext()) return false;
            wait = routine.Current;
            if (wait is WaitForSeconds s) due = Time.time + s.seconds;
            return true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        bool awoken, started;

        bool Live => this && gameObject.activeInHierarchy;

        internal void Added()
        {
            awoken = started = false;
            behaviours.Add(this);
        }

        internal void Destroyed()
        {
            behaviours.Remove(this);
            if (awoken) Send("OnDestroy");
        }

        internal object Send(string message, object value = null)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
                messages[key] = method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            object[] args = method == null || method.GetParameters().Length == 0 ? null : new[] { value };
            return method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            if (coroutine.Next()) coroutines.Add(coroutine);
            return coroutine;
        }

        static void Resume(Func<Coroutine, bool> due)
        {
            foreach (var c in coroutines.ToList())
            {
                if (!c.owner.Live) coroutines.Remove(c);
                else if (due(c) && !c.Next()) coroutines.Remove(c);
            }
        }

        /// <summary>Stand-in member, not Unity's: the host runs one frame of the player loop.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var b in behaviours.ToList())
                if (b.Live && !b.awoken)
                {
                    b.awoken = true;
                    b.Send("Awake");
                }
            foreach (var b in behaviours.ToList())
                if (b.Live && b.awoken && !b.started && b.enabled)
                {
                    b.started = true;
                    if (b.Send("Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
            // Physics steps once per frame here, and no FixedUpdate, LateUpdate or OnEnable
            // message is ever sent, unlike Unity, whose player loop sends them and may run several
            // fixed steps, or none, in one frame.
            Physics.Step();
            Resume(c => c.wait is WaitForFixedUpdate);
            foreach (var b in behaviours.ToList())
                if (b.Live && b.started && b.enabled) b.Send("Update");
            // Keys are cleared before yield-null, WaitForSeconds and end-of-frame coroutines
            // resume, so GetKeyDown is false in them, unlike Unity, where a press holds for the
            // whole frame.
            Input.keysDown.Clear();
            Resume(c => c.wait == null || c.wait is WaitForSeconds && c.due <= Time.time);
            Resume(c => c.wait is WaitForEndOfFrame);
            foreach (var o in toDestroy.ToList()) DestroyNow(o);
            toDestroy.Clear();
        }

        /// <summary>Stand-in member, not Unity's: the host unloads the scene, destroying every object
        /// now, before it loads one anew.</summary>
        public static void UnloadScene()
        {
            foreach (var g in GameObject.scene.ToList()) DestroyNow(g);
            coroutines.Clear();
            toDestroy.Clear();
            Physics.touching.Clear();
            Time.time = 0;
        }
    }
}
