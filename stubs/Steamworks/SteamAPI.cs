// Stand-in for Steamworks.NET's SteamAPI and CallResult<T>: the Steam client answers, but no user is signed in.
// Asynchronous calls finish at once; their results wait until SteamAPI.RunCallbacks hands them to the CallResult
// that was Set for that call, as the real client does on the game's main thread.
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public static class SteamAPI
    {
        private static ulong _nextCall = 1;

        /// <summary>Results of finished calls, by call handle.</summary>
        private static readonly Dictionary<ulong, object> Finished = new Dictionary<ulong, object>();

        /// <summary>Call results waiting for their call, by call handle.</summary>
        private static readonly Dictionary<ulong, CallResult> Waiting = new Dictionary<ulong, CallResult>();

        public static bool Init()
        {
            return true;
        }

        public static void Shutdown()
        {
            Finished.Clear();
            Waiting.Clear();
        }

        /// <summary>Hands every finished call's result to the CallResult that waits for it.</summary>
        public static void RunCallbacks()
        {
            foreach (ulong call in Waiting.Keys.Where(Finished.ContainsKey).ToList())
            {
                CallResult callResult = Waiting[call];
                object result = Finished[call];
                Waiting.Remove(call);
                Finished.Remove(call);
                callResult.Dispatch(result);
            }
        }

        internal static SteamAPICall_t Finish(object result)
        {
            var call = new SteamAPICall_t(_nextCall++);
            Finished[call.m_SteamAPICall] = result;
            return call;
        }

        internal static void Wait(SteamAPICall_t call, CallResult callResult)
        {
            foreach (ulong other in Waiting.Where(pair => pair.Value == callResult).Select(pair => pair.Key).ToList())
            {
                Waiting.Remove(other);
            }
            Waiting[call.m_SteamAPICall] = callResult;
        }
    }

    public abstract class CallResult
    {
        internal abstract void Dispatch(object result);
    }

    /// <summary>Receives the result of one asynchronous call at a time (a new Set replaces the old call).</summary>
    public sealed class CallResult<T> : CallResult
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate _func;

        private CallResult(APIDispatchDelegate func)
        {
            _func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T>(func);
        }

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
            {
                _func = func;
            }
            SteamAPI.Wait(hAPICall, this);
        }

        internal override void Dispatch(object result)
        {
            _func?.Invoke((T)result, false);
        }
    }
}
