// Stands in for DOTween's tweens and sequences (DG.Tweening): they advance with the player loop
// (EngineHost.LateTick) and move their targets; safe mode: a tween whose target is destroyed dies.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    /// <summary>
    /// Only three of DOTween's ease types.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        OutQuart
    }

    /// <summary>
    /// DOTween's RotateMode also has WorldAxisAdd, which is missing here.
    /// </summary>
    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        LocalAxisAdd
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    /// <summary>
    /// DOTween's PathMode also has Ignore and TopDown2D, which are missing here.
    /// </summary>
    public enum PathMode
    {
        Full3D,
        Sidescroller2D
    }

    /// <summary>
    /// Only None here; DOTween's AxisConstraint also has X, Y, Z and W.
    /// </summary>
    public enum AxisConstraint
    {
        None
    }

    public abstract class Tween
    {
        /// <summary>
        /// Only onComplete and onWaypointChange exist here; DOTween's Tween also has callbacks such
        /// as onPlay, onUpdate and onKill.
        /// </summary>
        public TweenCallback onComplete;
        public TweenCallback<int> onWaypointChange;
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true, playing = true, backwards, killed, started, complete, sequenced;

        public bool playedOnce { get; private set; }

        protected Tween()
        {
            TweenManager.Add(this);
        }

        internal float Full => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        // Moves the playhead (delay included) to `to`, applying values and, when `fire`, callbacks.
        internal void Goto(float to, bool fire)
        {
            float from = elapsed;
            bool forward = to >= from;
            elapsed = Math.Clamp(to, 0f, Full);
            if (!started)
            {
                if (Empty)
                {
                    Kill(false);
                    return;
                }
                if (!forward || elapsed < delay)
                {
                    return;
                }
                started = true;
                playedOnce = true;
                Startup();
            }
            int fromLoop = LoopOf(from, out float fromT);
            int toLoop = LoopOf(elapsed, out float toT);
            Apply(fromLoop, fromT, toLoop, toT, fire);
            if (elapsed < Full)
            {
                complete = false;
            }
            else if (forward && !complete)
            {
                complete = true;
                if (!sequenced)
                {
                    playing = false;
                }
                if (fire)
                {
                    onComplete?.Invoke();
                    if (autoKill && !sequenced)
                    {
                        Kill(false);
                    }
                }
            }
        }

        private int LoopOf(float e, out float t)
        {
            float p = e - delay;
            t = 0f;
            if (p <= 0f || duration <= 0f)
            {
                return 0;
            }
            int k = (int)Math.Floor(p / duration);
            t = p - k * duration;
            if (loops > 0 && k >= loops)
            {
                k = loops - 1;
                t = duration;
            }
            return k;
        }

        internal virtual bool Empty => false;

        internal virtual void Startup()
        {
        }

        internal abstract void Apply(int fromLoop, float fromT, int toLoop, float toT, bool fire);

        internal virtual bool TargetGone()
        {
            return target is UnityEngine.Object o && o == null;
        }

        internal void Kill(bool completeFirst)
        {
            if (killed || sequenced)
            {
                return;
            }
            if (completeFirst && loops >= 0)
            {
                Goto(Full, true);
            }
            MarkKilled();
        }

        internal virtual void MarkKilled()
        {
            killed = true;
            playing = false;
        }

        internal void Rewind(float to)
        {
            Goto(to, false);
            complete = false;
        }

        internal float Eased(float t)
        {
            float f = duration > 0f ? t / duration : 1f;
            switch (ease)
            {
                case Ease.Linear:
                    return f;
                case Ease.OutQuart:
                    return 1f - (1f - f) * (1f - f) * (1f - f) * (1f - f);
                default:
                    return 1f - (1f - f) * (1f - f);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> set;

        internal override void Startup()
        {
            startup?.Invoke();
        }

        internal override void Apply(int fromLoop, float fromT, int toLoop, float toT, bool fire)
        {
            // There is no LoopType here, so every loop replays from the start; DOTween's Yoyo and
            // Incremental loops are not reproduced.
            if (toLoop > fromLoop)
            {
                set(Eased(duration));
            }
            set(Eased(toT));
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float At, Tween Child, TweenCallback Callback)> _items = new List<(float, Tween, TweenCallback)>();
        private float _lastAt;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void Add(float at, Tween child, TweenCallback callback)
        {
            if (child != null)
            {
                if (child.killed || child.sequenced)
                {
                    return;
                }
                child.sequenced = true;
                child.loops = Math.Max(child.loops, 1);
                duration = Math.Max(duration, at + child.Full);
            }
            _items.Add((at, child, callback));
            _lastAt = at;
        }

        internal float LastAt => _lastAt;

        internal override bool Empty => _items.Count == 0;

        internal override void Apply(int fromLoop, float fromT, int toLoop, float toT, bool fire)
        {
            if (toLoop > fromLoop)
            {
                Run(fromT, duration, fire);
                Run(duration, 0f, false);
                Run(0f, toT, fire);
            }
            else
            {
                Run(fromT, toT, fire);
            }
        }

        private void Run(float a, float b, bool fire)
        {
            bool forward = b >= a;
            for (int n = 0; n < _items.Count; n++)
            {
                var (at, child, callback) = _items[forward ? n : _items.Count - 1 - n];
                if (child == null)
                {
                    if (fire && forward && ((a < at && at <= b) || (at == 0f && a == 0f && b > 0f)))
                    {
                        callback?.Invoke();
                    }
                    continue;
                }
                float local = Math.Clamp(b - at, 0f, child.Full);
                if (local != child.elapsed || (forward && b >= at && (!child.started || (!child.complete && local >= child.Full))))
                {
                    child.Goto(local, fire);
                }
            }
        }

        internal override bool TargetGone()
        {
            foreach (var item in _items)
            {
                if (item.Child != null && item.Child.TargetGone())
                {
                    return true;
                }
            }
            return false;
        }

        internal override void MarkKilled()
        {
            base.MarkKilled();
            foreach (var item in _items)
            {
                item.Child?.MarkKilled();
            }
        }
    }

    // Runs every root tween once per frame, after the scripts' Update.
    internal static class TweenManager
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            EngineHost.LateTick -= Update;
            EngineHost.LateTick += Update;
            _tweens.Add(t);
        }

        internal static IEnumerable<Tween> Active => _tweens.FindAll(t => !t.killed && !t.sequenced);

        private static void Update(float dt)
        {
            foreach (var t in Active)
            {
                if (t.killed)
                {
                    continue;
                }
                try
                {
                    if (t.TargetGone())
                    {
                        t.Kill(false);
                    }
                    else if (t.playing)
                    {
                        t.Goto(t.elapsed + (t.backwards ? -dt : dt), true);
                        if (t.backwards && t.elapsed <= 0f)
                        {
                            t.playing = false;
                            if (t.autoKill)
                            {
                                t.Kill(false);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("DOTween: " + e);
                }
            }
            _tweens.RemoveAll(t => t.killed || t.sequenced);
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener
    {
        internal DG.Tweening.Plugins.Core.PathCore.Path pathData;
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// Empty here; DOTween's VectorOptions carries the axis constraint and snapping.
    /// </summary>
    public struct VectorOptions
    {
    }

    public struct QuaternionOptions
    {
    }

    public struct PathOptions
    {
    }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    // The waypoints of a path tween (the start position first) and their running lengths.
    public class Path
    {
        internal readonly List<Vector3> points = new List<Vector3>();
        internal bool closed;
    }
}
