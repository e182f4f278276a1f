// Stand-in for DOTween (DG.Tweening): ShortcutExtensions, the Transform and Component shortcuts the game calls.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// This stub ignores snapping here and in the other shortcuts of this class, unlike
        /// DOTween, which rounds to whole numbers when it is true.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration,
                () => target.position, v => target.position = v, (s, t) => TweenMath.Lerp(s, endValue, t));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration,
                () => target.localPosition, v => target.localPosition = v, (s, t) => TweenMath.Lerp(s, endValue, t));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration, () => target.localPosition,
                v =>
                {
                    Vector3 p = target.localPosition;
                    p.x = v.x;
                    target.localPosition = p;
                },
                (s, t) => new Vector3(TweenMath.Lerp(s.x, endValue, t), s.y, s.z));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration, () => target.localPosition,
                v =>
                {
                    Vector3 p = target.localPosition;
                    p.y = v.y;
                    target.localPosition = p;
                },
                (s, t) => new Vector3(s.x, TweenMath.Lerp(s.y, endValue, t), s.z));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration,
                () => target.localScale, v => target.localScale = v, (s, t) => TweenMath.Lerp(s, endValue, t));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Fast turns each axis the short way; FastBeyond360 goes to the given angles as they are (-360 is a full turn).
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // WorldAxisAdd and LocalAxisAdd fall through like FastBeyond360 here and go to
            // endValue as absolute angles, unlike DOTween, which adds them as a relative rotation.
            Vector3 from = Vector3.zero;
            Vector3 to = endValue;
            return new TweenerCore<Quaternion, Vector3, QuaternionOptions>(target, duration,
                () =>
                {
                    from = target.localEulerAngles;
                    if (mode == RotateMode.Fast)
                    {
                        to = new Vector3(from.x + TweenMath.ShortAngle(endValue.x - from.x),
                            from.y + TweenMath.ShortAngle(endValue.y - from.y), from.z + TweenMath.ShortAngle(endValue.z - from.z));
                    }
                    return target.localRotation;
                },
                q => target.localRotation = q,
                (s, t) =>
                {
                    Vector3 e = TweenMath.Lerp(from, to, t);
                    return Quaternion.Euler(e.x, e.y, e.z);
                });
        }

        // Shakes localPosition around its start, weaker towards the end if fadeOut, and ends at the start.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration,
                () => target.localPosition, v => target.localPosition = v,
                (s, t) =>
                {
                    if (t >= 1f)
                    {
                        return s;
                    }
                    // vibrato and randomness are ignored: each frame takes a fresh random
                    // direction at full power, unlike DOTween, which makes about vibrato shakes
                    // per second within the randomness angle.
                    float power = strength * (fadeOut ? 1f - t : 1f);
                    double angle = TweenMath.Random.NextDouble() * Math.PI * 2;
                    return new Vector3(s.x + power * (float)Math.Cos(angle), s.y + power * (float)Math.Sin(angle), s.z);
                });
        }

        // Moves position from where it is through the points, at even speed along straight segments.
        public static TweenerCore<Vector3, Path, PathOptions> DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // pathType, pathMode, resolution and gizmoColor are ignored, so a CatmullRom path
            // still runs on straight segments here, unlike DOTween, which curves it.
            Vector3[] points = (Vector3[])path.Clone();
            return new TweenerCore<Vector3, Path, PathOptions>(target, duration,
                () => target.position, v => target.position = v, (s, t) => TweenMath.AlongPath(s, points, t));
        }

        // Completes the tweens whose target is this component; returns how many.
        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return TweenRunner.CompleteTarget(target, withCallbacks);
        }
    }

    internal static class TweenMath
    {
        internal static readonly System.Random Random = new System.Random();

        internal static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t));
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
        }

        internal static float ShortAngle(float delta)
        {
            delta %= 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return delta;
        }

        internal static Vector3 AlongPath(Vector3 start, Vector3[] points, float t)
        {
            if (points.Length == 0)
            {
                return start;
            }
            float total = 0f;
            Vector3 prev = start;
            foreach (Vector3 p in points)
            {
                total += Distance(prev, p);
                prev = p;
            }
            if (t >= 1f || total <= 0f)
            {
                return points[points.Length - 1];
            }
            float left = total * t;
            prev = start;
            foreach (Vector3 p in points)
            {
                float d = Distance(prev, p);
                if (left <= d)
                {
                    return Lerp(prev, p, d > 0f ? left / d : 1f);
                }
                left -= d;
                prev = p;
            }
            return points[points.Length - 1];
        }

        private static float Distance(Vector3 a, Vector3 b)
        {
            float x = b.x - a.x;
            float y = b.y - a.y;
            float z = b.z - a.z;
            return (float)Math.Sqrt(x * x + y * y + z * z);
        }
    }
}
