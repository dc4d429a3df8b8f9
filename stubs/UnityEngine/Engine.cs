// Stand-in for the Unity engine (the host, not rebuilt): game objects and MonoBehaviours with their
// messages found by name, frames on a simulated clock, and coroutines run as Unity runs them.
// Engine is the host's side: a driver (the example, a test) runs frames and sends application events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// As in Unity, the object goes at the end of the frame (or before the next one): a
        /// component's OnDisable runs then and its coroutines end.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.destroying.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // There is only one scene, so everything already outlives it.
        }
    }

    public class GameObject : Object
    {
        public string name;
        internal readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            Engine.Add(component);
            return component;
        }
    }

    public class MonoBehaviour : Object
    {
        public GameObject gameObject { get; internal set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.Run(this, routine);
        }

        /// <summary>
        /// Ends every coroutine this component started; one that is running now goes on only to
        /// its next yield.
        /// </summary>
        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in Engine.coroutines)
            {
                if (coroutine.owner == this)
                {
                    coroutine.stopped = true;
                }
            }
        }

        internal void Send(string message, params object[] args)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal bool stopped;
        readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            routines.Push(routine);
        }

        /// <summary>
        /// Runs the routine to its next yield that waits for a later frame. A yielded IEnumerator
        /// (a nested routine or a CustomYieldInstruction) runs in its place until it ends.
        /// Returns false once the coroutine has ended or was stopped.
        /// </summary>
        internal bool Step()
        {
            while (!stopped && routines.Count > 0)
            {
                IEnumerator routine = routines.Peek();
                if (!routine.MoveNext())
                {
                    routines.Pop();
                }
                else if (stopped)
                {
                    break;
                }
                else if (routine.Current is IEnumerator nested)
                {
                    routines.Push(nested);
                }
                else
                {
                    return true;
                }
            }
            return false;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double end;

        public WaitForSecondsRealtime(float time)
        {
            end = Engine.time + time;
        }

        public override bool keepWaiting
        {
            get { return Engine.time < end; }
        }
    }

    /// <summary>
    /// Nothing scales time here, so game time and real time are the one simulated clock.
    /// </summary>
    public class WaitForSeconds : WaitForSecondsRealtime
    {
        public WaitForSeconds(float seconds) : base(seconds)
        {
        }
    }

    /// <summary>
    /// The host's side of the stand-in.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Simulated seconds a frame, so waits end by frame count and runs repeat exactly.
        /// </summary>
        public const double frameTime = 1.0 / 60.0;
        public static double time;

        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroying = new List<Object>();
        static readonly List<MonoBehaviour> starting = new List<MonoBehaviour>();

        internal static void Add(MonoBehaviour component)
        {
            live.Add(component);
            starting.Add(component);
            component.Send("Awake");
            component.Send("OnEnable");
        }

        /// <summary>
        /// Starts a coroutine, running it to its first yield at once. A null owner is the engine's
        /// own, for callbacks it answers on a later frame.
        /// </summary>
        internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            if (!coroutine.Step())
            {
                coroutines.Remove(coroutine);
            }
            return coroutine;
        }

        /// <summary>
        /// Runs one frame: pending destroys, Start of new components, then the coroutines that were
        /// waiting when the frame began.
        /// </summary>
        public static void Frame()
        {
            time += frameTime;
            DestroyPending();

            Coroutine[] waiting = coroutines.ToArray();
            foreach (MonoBehaviour component in starting.ToArray())
            {
                starting.Remove(component);
                component.Send("Start");
            }
            foreach (Coroutine coroutine in waiting)
            {
                if (!coroutine.Step())
                {
                    coroutines.Remove(coroutine);
                }
            }

            DestroyPending();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Sends OnApplicationPause to every live component, as the device does on pause and resume.
        /// </summary>
        public static void ApplicationPause(bool pause)
        {
            foreach (MonoBehaviour component in live.ToArray())
            {
                component.Send("OnApplicationPause", pause);
            }
        }

        /// <summary>
        /// Ends the app: every object is destroyed, so a driver can launch the scene again.
        /// </summary>
        public static void Quit()
        {
            destroying.AddRange(live);
            DestroyPending();
            starting.Clear();
            coroutines.Clear();
        }

        static void DestroyPending()
        {
            foreach (Object obj in destroying.ToArray())
            {
                destroying.Remove(obj);
                List<MonoBehaviour> components = obj is GameObject gameObject ? gameObject.components : new List<MonoBehaviour> { (MonoBehaviour)obj };
                foreach (MonoBehaviour component in components)
                {
                    if (live.Remove(component))
                    {
                        starting.Remove(component);
                        component.StopAllCoroutines();
                        component.Send("OnDisable");
                    }
                }
            }
        }
    }
}
