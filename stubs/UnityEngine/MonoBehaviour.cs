// Stand-in for UnityEngine.MonoBehaviour: the game's scripts. Unity's messages (Awake, OnEnable, Start, Update,
// LateUpdate, FixedUpdate, OnDisable, OnDestroy) are found by name, as Unity does, and sent by the PlayerLoop;
// coroutines and Invoke run on its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();

        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] private bool _destroySent;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal static MethodInfo FindMessage(Type type, string name)
        {
            lock (Messages)
            {
                if (!Messages.TryGetValue((type, name), out MethodInfo method))
                {
                    for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                    {
                        method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                            .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                    }
                    Messages[(type, name)] = method;
                }
                return method;
            }
        }

        /// <summary>Sends a message without arguments; one that returns IEnumerator runs as a coroutine.</summary>
        internal void Send(string message)
        {
            MethodInfo method = FindMessage(GetType(), message);
            if (method == null || method.GetParameters().Length != 0)
            {
                return;
            }
            try
            {
                object result = method.Invoke(this, null);
                if (result is IEnumerator routine)
                {
                    StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal void Awaken()
        {
            if (awoken)
            {
                return;
            }
            awoken = true;
            Send("Awake");
        }

        internal override void BecomeEnabled()
        {
            Send("OnEnable");
            PlayerLoop.Register(this);
        }

        internal override void BecomeDisabled()
        {
            Send("OnDisable");
            foreach (Coroutine c in coroutines.ToArray())
            {
                c.done = true;
            }
            coroutines.Clear();
        }

        internal void SendDestroy()
        {
            if (awoken && !_destroySent)
            {
                _destroySent = true;
                Send("OnDestroy");
            }
        }

        #region Coroutines

        /// <summary>
        /// This stub does not check for an inactive GameObject. Unity refuses to start a coroutine
        /// on an inactive GameObject and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine, null);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            // If no method has this name, method is null and the Invoke call below throws. Unity
            // only logs that the coroutine could not be started.
            MethodInfo method = FindMessage(GetType(), methodName);
            var coroutine = new Coroutine(this, (IEnumerator)method.Invoke(this, null), methodName);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
                coroutines.Remove(routine);
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.Where(c => c.methodName == methodName).ToArray())
            {
                StopCoroutine(c);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.Where(c => c.Runs(routine)).ToArray())
            {
                StopCoroutine(c);
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                StopCoroutine(c);
            }
        }

        #endregion

        #region Invoke

        public void Invoke(string methodName, float time)
        {
            PlayerLoop.Schedule(this, methodName, time);
        }

        #endregion
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>A running coroutine: a stack of enumerators, stepped once a frame (or when what it waits for is done).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal readonly string methodName;
        internal bool done;
        internal int lastFrame = -1;
        private float _waitUntil = -1f;
        private Coroutine _waitFor;
        private AsyncOperation _waitOperation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            _owner = owner;
            this.methodName = methodName;
            _stack.Push(routine);
        }

        internal bool Runs(IEnumerator routine)
        {
            return _stack.Contains(routine);
        }

        internal bool Waiting => (_waitUntil >= 0f && Time.time < _waitUntil) || (_waitFor != null && !_waitFor.done)
            || (_waitOperation != null && !_waitOperation.isDone);

        /// <summary>Runs the coroutine to its next yield.</summary>
        internal void Step()
        {
            lastFrame = Time.frameCount;
            _waitUntil = -1f;
            _waitFor = null;
            _waitOperation = null;
            while (!done && _stack.Count > 0)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (!more)
                {
                    _stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        _waitUntil = Time.time + w.seconds;
                        return;
                    case Coroutine c:
                        _waitFor = c;
                        return;
                    case AsyncOperation op:
                        _waitOperation = op;
                        return;
                    case IEnumerator nested:
                        _stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
            Finish();
        }

        private void Finish()
        {
            done = true;
            _owner.coroutines.Remove(this);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected internal set; } = true;
    }
}
