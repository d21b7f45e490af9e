// Stand-in for Unity's player loop: the frame loop the host drives. A frame advances Time by a fixed step, starts new
// scripts, sends FixedUpdate, Update, runs due Invokes and coroutines, sends LateUpdate, then destroys what was marked.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> Registered = new HashSet<MonoBehaviour>();
        private static readonly List<(Object obj, float at)> DestroyQueue = new List<(Object, float)>();
        private static readonly List<Invocation> Invocations = new List<Invocation>();

        private sealed class Invocation
        {
            public MonoBehaviour Target;
            public string Method;
            public float At;
        }

        internal static void Register(MonoBehaviour behaviour)
        {
            if (Registered.Add(behaviour))
            {
                Behaviours.Add(behaviour);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            DestroyQueue.Add((obj, Time.time + delay));
        }

        internal static void Schedule(MonoBehaviour target, string method, float delay)
        {
            Invocations.Add(new Invocation { Target = target, Method = method, At = Time.time + delay });
        }

        /// <summary>Runs one frame.</summary>
        public static void RunFrame()
        {
            Time.Advance();
            MonoBehaviour[] live = Live();
            foreach (MonoBehaviour mb in live)
            {
                if (!mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    mb.started = true;
                    mb.Send("Start");
                }
            }
            // FixedUpdate is sent exactly once a frame, since each frame is one fixed step. Unity
            // sends it once for each fixed step that fits into the frame, which can be none.
            Send(live, "FixedUpdate");
            Send(live, "Update");
            RunInvocations();
            foreach (MonoBehaviour mb in Live())
            {
                foreach (Coroutine c in mb.coroutines.ToArray())
                {
                    // Coroutines of a disabled behaviour wait here until it is enabled again.
                    // Unity keeps running them and stops them only when the GameObject is
                    // deactivated or the behaviour destroyed.
                    if (!c.done && c.lastFrame != Time.frameCount && !c.Waiting && mb.isActiveAndEnabled)
                    {
                        c.Step();
                    }
                }
            }
            Send(Live(), "LateUpdate");
            RunDestroys();
            Input.EndFrame();
        }

        /// <summary>Runs frames until that much game time has passed.</summary>
        public static void Run(float seconds)
        {
            float end = Time.time + seconds;
            do
            {
                RunFrame();
            }
            while (Time.time < end - Time.deltaTime * 0.5f);
        }

        private static MonoBehaviour[] Live()
        {
            Behaviours.RemoveAll(mb =>
            {
                bool gone = mb.destroyed;
                if (gone)
                {
                    Registered.Remove(mb);
                }
                return gone;
            });
            return Behaviours.ToArray();
        }

        private static void Send(MonoBehaviour[] behaviours, string message)
        {
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed && MonoBehaviour.FindMessage(mb.GetType(), message) != null)
                {
                    mb.Send(message);
                }
            }
        }

        private static void RunInvocations()
        {
            foreach (Invocation call in Invocations.Where(i => i.At <= Time.time + 1e-4f).ToList())
            {
                Invocations.Remove(call);
                if (!call.Target.destroyed)
                {
                    call.Target.Send(call.Method);
                }
            }
        }

        private static void RunDestroys()
        {
            foreach ((Object obj, float at) in DestroyQueue.Where(d => d.at <= Time.time + 1e-4f).ToList())
            {
                DestroyQueue.Remove((obj, at));
                obj.DestroyNow();
            }
        }

        /// <summary>Destroys every object of the scene (for a fresh start in the same process).</summary>
        public static void Clear()
        {
            foreach (GameObject root in GameObject.roots.ToArray())
            {
                root.DestroyNow();
            }
            Behaviours.Clear();
            Registered.Clear();
            DestroyQueue.Clear();
            Invocations.Clear();
        }
    }

    public static class Time
    {
        /// <summary>The fixed step of a frame.</summary>
        private const float Step = 0.02f;

        /// <summary>
        /// Every frame lasts exactly Step, whereas Unity's deltaTime varies and follows timeScale.
        /// </summary>
        public static float deltaTime => Step;

        public static float unscaledDeltaTime => Step;

        public static float fixedDeltaTime => Step;

        public static float time { get; private set; }

        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            time += deltaTime;
            frameCount++;
        }
    }
}
