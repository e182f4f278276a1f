// Stand-in for DOTween (DG.Tweening): Tween, Tweener and TweenerCore, the tween objects the shortcuts return.
// A tween moves one value from its start (read when it starts, after its delay) to its end over its duration,
// advanced by TweenRunner once a frame by Time.deltaTime.
using System;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public TweenCallback onComplete;

        internal UnityEngine.Object m_Target;
        internal float m_Duration;
        internal float m_Delay;
        internal float m_DelayElapsed;
        internal float m_Position;
        internal int m_Loops = 1;
        internal int m_CompletedLoops;
        internal LoopType m_LoopType;
        /// <summary>
        /// Linear by default in this stub, while DOTween's default ease is OutQuad.
        /// </summary>
        internal Ease m_Ease = Ease.Linear;
        internal bool m_AutoKill = true;
        internal bool m_IsPlaying = true;
        internal bool m_IsBackwards;
        internal bool m_IsComplete;
        internal bool m_IsKilled;
        internal bool m_HasStarted;

        internal Tween(UnityEngine.Object target, float duration)
        {
            m_Target = target;
            m_Duration = duration;
            TweenRunner.Add(this);
        }

        // Reads the start value.
        internal abstract void Startup();

        // Sets the value at eased fraction t (0 = start, 1 = end).
        internal abstract void Apply(float t);

        internal bool IsTargetDestroyed
        {
            get { return m_Target is object && m_Target == null; }
        }

        internal void EnsureStarted()
        {
            if (!m_HasStarted)
            {
                m_HasStarted = true;
                Startup();
            }
        }

        // Sets the value for loop number 'loop' at raw fraction f of that loop.
        internal void ApplyAt(int loop, float f)
        {
            // Incremental loops replay like Restart in this stub, unlike DOTween, which adds the
            // change again on each loop.
            if (m_LoopType == LoopType.Yoyo && loop % 2 == 1)
            {
                f = 1f - f;
            }
            // Only InCubic is eased in this stub; every other Ease, OutQuad included, runs linear,
            // unlike DOTween, which applies each ease's own curve.
            Apply(m_Ease == Ease.InCubic ? f * f * f : f);
        }

        internal void Advance(float dt)
        {
            if (m_IsKilled || !m_IsPlaying || m_IsComplete)
            {
                return;
            }
            if (IsTargetDestroyed)
            {
                Kill();
                return;
            }
            if (m_IsBackwards)
            {
                if (!m_HasStarted)
                {
                    m_IsPlaying = false;
                    return;
                }
                m_Position -= dt;
                if (m_Position <= 0f)
                {
                    m_Position = 0f;
                    m_IsPlaying = false;
                }
                ApplyAt(m_CompletedLoops, m_Duration > 0f ? m_Position / m_Duration : 0f);
                return;
            }
            if (m_DelayElapsed < m_Delay)
            {
                m_DelayElapsed += dt;
                if (m_DelayElapsed < m_Delay)
                {
                    return;
                }
                dt = m_DelayElapsed - m_Delay;
            }
            EnsureStarted();
            m_Position += dt;
            while (m_Position >= m_Duration)
            {
                if (m_Loops >= 0 && m_CompletedLoops + 1 >= m_Loops)
                {
                    Complete(true);
                    return;
                }
                m_CompletedLoops++;
                m_Position = m_Duration > 0f ? m_Position - m_Duration : 0f;
                if (m_Duration <= 0f)
                {
                    break;
                }
            }
            ApplyAt(m_CompletedLoops, m_Duration > 0f ? m_Position / m_Duration : 1f);
        }

        internal void Complete(bool withCallbacks)
        {
            if (m_IsKilled || m_IsComplete)
            {
                return;
            }
            if (IsTargetDestroyed)
            {
                Kill();
                return;
            }
            EnsureStarted();
            int lastLoop = m_Loops > 0 ? m_Loops - 1 : m_CompletedLoops;
            ApplyAt(lastLoop, 1f);
            m_CompletedLoops = lastLoop + 1;
            m_Position = m_Duration;
            m_IsComplete = true;
            m_IsPlaying = false;
            m_IsBackwards = false;
            if (withCallbacks && onComplete != null)
            {
                try
                {
                    onComplete();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("DOTween onComplete callback failed: " + e);
                }
            }
            if (m_AutoKill && m_IsComplete)
            {
                Kill();
            }
        }

        internal void Kill()
        {
            m_IsKilled = true;
            m_IsPlaying = false;
        }

        internal void Restart(bool includeDelay, float changeDelayTo)
        {
            if (m_IsKilled || IsTargetDestroyed)
            {
                return;
            }
            EnsureStarted();
            if (changeDelayTo >= 0f)
            {
                m_Delay = changeDelayTo;
            }
            m_DelayElapsed = includeDelay ? 0f : m_Delay;
            m_Position = 0f;
            m_CompletedLoops = 0;
            m_IsComplete = false;
            m_IsBackwards = false;
            ApplyAt(0, 0f);
            m_IsPlaying = true;
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration) : base(target, duration)
        {
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly Func<T1> m_Getter;
        private readonly Action<T1> m_Setter;
        private readonly Func<T1, float, T1> m_Evaluate;
        private T1 m_StartValue;

        internal TweenerCore(UnityEngine.Object target, float duration, Func<T1> getter, Action<T1> setter, Func<T1, float, T1> evaluate)
            : base(target, duration)
        {
            m_Getter = getter;
            m_Setter = setter;
            m_Evaluate = evaluate;
        }

        internal override void Startup()
        {
            m_StartValue = m_Getter();
        }

        internal override void Apply(float t)
        {
            m_Setter(m_Evaluate(m_StartValue, t));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct ColorOptions
    {
    }

    public struct FloatOptions
    {
    }

    public struct VectorOptions
    {
    }

    public struct StringOptions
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
    /// <summary>
    /// Empty in this stub, unlike DOTween's Path, which holds the waypoints; DOPath keeps its
    /// points in its own closure instead.
    /// </summary>
    public class Path
    {
    }
}
