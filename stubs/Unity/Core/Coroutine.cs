// Stands in for Unity's coroutines and yield instructions, driven by EngineHost.Tick.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float _until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                // Time.realtimeSinceStartup in this stub is loop time, so the wait ends once
                // enough frame deltas have been summed, however fast the host runs them, unlike
                // Unity, where it follows the wall clock even while Time.timeScale slows game
                // time.
                if (_until < 0) { _until = Time.realtimeSinceStartup + waitTime; }
                bool wait = Time.realtimeSinceStartup < _until;
                if (!wait) { _until = -1; }
                return wait;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal string _method;
        readonly IEnumerator _routine;
        object _wait;
        int _frame;
        float _until;
        internal bool _done;
        Coroutine _waiter;

        Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            _owner = owner;
            _routine = routine;
            _method = method;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine is null) { throw new NullReferenceException("routine is null"); }
            if (!owner._go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, method);
            EngineHost.s_coroutines.Add(c);
            c.Step();
            return c;
        }

        internal void Stop()
        {
            _done = true;
            EngineHost.s_coroutines.Remove(this);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in EngineHost.s_coroutines.ToArray())
            {
                if (c._owner == (object)owner) { c.Stop(); }
            }
        }

        // Runs the routine to its next yield and notes what it waits for.
        void Step()
        {
            if (_done) { return; }
            bool more;
            try
            {
                more = _routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (_done) { return; }
            if (!more)
            {
                Stop();
                var w = _waiter;
                _waiter = null;
                w?.Step();
                return;
            }
            _wait = _routine.Current;
            _frame = Time.frameCount;
            if (_wait is WaitForSeconds ws) { _until = Time.time + ws._seconds; }
            else if (_wait is IEnumerator nested) { _wait = Start(_owner, nested, null); }
            if (_wait is Coroutine child)
            {
                if (child._done) { _wait = null; } else { child._waiter = this; }
            }
        }

        // Called once per frame in the update phase (endOfFrame false) and after LateTick (true).
        internal void Poll(bool endOfFrame)
        {
            if (_done) { return; }
            if (endOfFrame)
            {
                if (_wait is WaitForEndOfFrame) { Step(); }
                return;
            }
            if (Time.frameCount <= _frame) { return; }
            switch (_wait)
            {
                case WaitForEndOfFrame:
                case Coroutine:
                    return;
                case WaitForSeconds:
                    if (Time.time >= _until) { Step(); }
                    return;
                case AsyncOperation op:
                    if (op.isDone) { Step(); }
                    return;
                default:
                    Step();
                    return;
            }
        }
    }
}
