// Stands in for DOTween's API (DOTween, ShortcutExtensions, TweenSettingsExtensions, TweenExtensions):
// the shortcuts the scripts call on a Transform/Component; every call on a null tween does nothing.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Each shortcut builds a TweenerCore through Make: its startup captures the start value, and
    /// its set writes the value for the eased fraction f by lerping each component separately, so
    /// rotations move through Euler angles. A Sequence places tweens and callbacks at time offsets
    /// through Add, and DOKill kills the entries of TweenManager.Active whose target is the same
    /// object.
    /// </summary>
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class ShortcutExtensions
    {
        private static readonly System.Random _random = new System.Random();

        // A tween on `target` that reads its start value when it starts and sets from/to by the eased fraction.
        private static TweenerCore<T1, T2, TO> Make<T1, T2, TO>(Transform target, float duration, Func<Vector3> get, Action<Vector3, float> set)
        {
            var t = new TweenerCore<T1, T2, TO> { target = target, duration = duration };
            Vector3 start = default;
            t.startup = () => start = get();
            t.set = f => set(start, f);
            return t;
        }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float f)
        {
            return new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
        }

        private static TweenerCore<Vector3, Vector3, VectorOptions> Vec(Transform target, float duration, Func<Vector3> get, Action<Vector3> put, Func<Vector3, Vector3> end)
        {
            return Make<Vector3, Vector3, VectorOptions>(target, duration, get, (s, f) => put(Lerp(s, end(s), f)));
        }

        /// <summary>
        /// The snapping argument is ignored here, whereas DOTween rounds the tweened values to
        /// whole numbers when it is true, and the same holds for the other shortcuts below that
        /// take snapping.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vec(target, duration, () => target.position, v => target.position = v, s => endValue);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vec(target, duration, () => target.localPosition, v => target.localPosition = v, s => endValue);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vec(target, duration, () => target.localPosition, v => target.localPosition = new Vector3(v.x, target.localPosition.y, target.localPosition.z), s => new Vector3(endValue, s.y, s.z));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vec(target, duration, () => target.localPosition, v => target.localPosition = new Vector3(target.localPosition.x, v.y, target.localPosition.z), s => new Vector3(s.x, endValue, s.z));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vec(target, duration, () => target.localScale, v => target.localScale = v, s => endValue);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
        {
            return Vec(target, duration, () => target.localScale, v => target.localScale = new Vector3(v.x, target.localScale.y, target.localScale.z), s => new Vector3(endValue, s.y, s.z));
        }

        private static TweenerCore<Quaternion, Vector3, QuaternionOptions> Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            Func<Vector3> get = () => local ? target.localEulerAngles : target.eulerAngles;
            Action<Vector3> put = v =>
            {
                if (local)
                {
                    target.localEulerAngles = v;
                }
                else
                {
                    target.eulerAngles = v;
                }
            };
            return Make<Quaternion, Vector3, QuaternionOptions>(target, duration, get, (s, f) => put(Lerp(s, RotationEnd(s, endValue, mode), f)));
        }

        private static Vector3 RotationEnd(Vector3 s, Vector3 e, RotateMode mode)
        {
            switch (mode)
            {
                case RotateMode.FastBeyond360:
                    return e;
                case RotateMode.LocalAxisAdd:
                    return new Vector3(s.x + e.x, s.y + e.y, s.z + e.z);
                default:
                    return new Vector3(s.x + Delta(s.x, e.x), s.y + Delta(s.y, e.y), s.z + Delta(s.z, e.z));
            }
        }

        // The shortest turn from a to b, in (-180, 180].
        private static float Delta(float a, float b)
        {
            float d = ((b - a) % 360f + 540f) % 360f - 180f;
            return d == -180f ? 180f : d;
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, false);
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, true);
        }

        // Swings around the start by `punch`, fading out and ending where it began.
        private static Tweener Punch(Transform target, Vector3 punch, float duration, int vibrato, float elasticity, Func<Vector3> get, Action<Vector3> put)
        {
            var t = Make<Vector3, Vector3[], VectorOptions>(target, duration, get, (s, f) =>
            {
                float w = (float)Math.Sin(Math.PI * Math.Max(vibrato, 1) * f) * (1f - f);
                put(Lerp(s, new Vector3(s.x + punch.x, s.y + punch.y, s.z + punch.z), w < 0f ? w * elasticity : w));
            });
            t.ease = Ease.Linear;
            return t;
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Punch(target, punch, duration, vibrato, elasticity, () => target.localEulerAngles, v => target.localEulerAngles = v);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Punch(target, punch, duration, vibrato, elasticity, () => target.localScale, v => target.localScale = v);
        }

        /// <summary>
        /// The randomness and snapping arguments are not used and z never moves. The offset follows
        /// two sine waves on x and y with random phases, while DOTween picks a random shake
        /// direction for each vibration.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            double p1 = _random.NextDouble() * Math.PI * 2, p2 = _random.NextDouble() * Math.PI * 2;
            float turns = vibrato * Math.Max(duration, 0.01f);
            var t = Make<Vector3, Vector3[], VectorOptions>(target, duration, () => target.position, (s, f) =>
            {
                float a = f >= 1f ? 0f : strength * (fadeOut ? 1f - f : 1f);
                double x = Math.PI * 2 * turns * f;
                target.position = new Vector3(s.x + a * (float)Math.Sin(x + p1), s.y + a * (float)Math.Sin(x * 1.3 + p2), s.z);
            });
            t.ease = Ease.Linear;
            return t;
        }

        /// <summary>
        /// The jump arcs come from |sin| over the whole duration inside one tween, and snapping is
        /// ignored.
        /// </summary>
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            var jump = Make<Vector3, Vector3, VectorOptions>(target, duration, () => target.localPosition, (s, f) =>
            {
                var v = Lerp(s, endValue, f);
                v.y += jumpPower * Math.Abs((float)Math.Sin(Math.PI * Math.Max(numJumps, 1) * f));
                target.localPosition = v;
            });
            jump.ease = Ease.Linear;
            var seq = new Sequence { target = target };
            seq.Add(0f, jump, null);
            return seq;
        }

        // Goes through the waypoints (the start position first; back to it when the path is closed) at even speed,
        // raising onWaypointChange with each waypoint reached.
        public static TweenerCore<Vector3, Path, PathOptions> DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // The pathType, pathMode, resolution and gizmoColor arguments are ignored, so the path
            // is always a set of straight segments between the waypoints, while DOTween curves a
            // CatmullRom path through them.
            var t = new TweenerCore<Vector3, Path, PathOptions> { target = target, duration = duration };
            var p = new Path();
            var lengths = new List<float>();
            int reached = -1;
            float last = 0f;
            t.startup = () =>
            {
                p.points.Add(target.localPosition);
                p.points.AddRange(path);
                if (p.closed)
                {
                    p.points.Add(target.localPosition);
                }
                float sum = 0f;
                for (int i = 0; i < p.points.Count; i++)
                {
                    sum += i == 0 ? 0f : Vector3.Distance(p.points[i - 1], p.points[i]);
                    lengths.Add(sum);
                }
            };
            t.set = f =>
            {
                if (f < last)
                {
                    reached = -1;
                }
                last = f;
                float d = f * lengths[lengths.Count - 1];
                int i = 0;
                while (i < lengths.Count - 1 && lengths[i + 1] <= d)
                {
                    i++;
                }
                float seg = i < lengths.Count - 1 ? lengths[i + 1] - lengths[i] : 0f;
                target.localPosition = seg > 0f ? Lerp(p.points[i], p.points[i + 1], (d - lengths[i]) / seg) : p.points[i];
                int top = p.closed && i == lengths.Count - 1 ? i - 1 : i;
                while (reached < top)
                {
                    reached++;
                    t.onWaypointChange?.Invoke(reached);
                }
            };
            t.pathData = p;
            return t;
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.Active)
            {
                if (ReferenceEquals(t.target, target))
                {
                    t.Kill(complete);
                    n++;
                }
            }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t != null)
            {
                t.autoKill = autoKillOnCompletion;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.started)
            {
                t.delay = delay;
            }
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
            {
                t.ease = ease;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && !t.started)
            {
                t.loops = loops == 0 ? 1 : loops;
            }
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s?.Add(s.duration, t, null);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s?.Add(s.LastAt, t, null);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s?.Add(s.duration, null, callback);
            return s;
        }

        /// <summary>
        /// The lockPosition and lockRotation arguments are ignored, and only the closed flag is
        /// stored.
        /// </summary>
        public static TweenerCore<Vector3, Path, PathOptions> SetOptions(this TweenerCore<Vector3, Path, PathOptions> t, bool closePath, AxisConstraint lockPosition = AxisConstraint.None, AxisConstraint lockRotation = AxisConstraint.None)
        {
            if (t?.pathData != null)
            {
                t.pathData.closed = closePath;
            }
            return t;
        }

        /// <summary>
        /// This does nothing in the stub, while DOTween turns the target to look along the path as
        /// it moves.
        /// </summary>
        public static TweenerCore<Vector3, Path, PathOptions> SetLookAt(this TweenerCore<Vector3, Path, PathOptions> t, float lookAhead, Vector3? forwardDirection = null, Vector3? up = null)
        {
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.playing = false;
            }
            return t;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            t?.Kill(complete);
        }

        public static void PlayForward(this Tween t)
        {
            Play(t, false);
        }

        public static void PlayBackwards(this Tween t)
        {
            Play(t, true);
        }

        private static void Play(Tween t, bool backwards)
        {
            if (t != null && !t.killed && !t.sequenced)
            {
                t.backwards = backwards;
                t.playing = true;
            }
        }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            if (t == null || t.killed || t.sequenced)
            {
                return;
            }
            t.Rewind(includeDelay ? 0f : t.delay);
            if (changeDelayTo >= 0f)
            {
                t.delay = changeDelayTo;
            }
            Play(t, false);
        }
    }
}
