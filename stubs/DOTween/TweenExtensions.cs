// Stand-in for DOTween (DG.Tweening): TweenExtensions, the control calls the game makes on a tween.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            // DOTween also fires the tween's onPause callback when it pauses a playing tween; this
            // stub only clears the flag.
            t.m_IsPlaying = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (!t.m_IsKilled && !t.m_IsComplete)
            {
                t.m_IsPlaying = true;
            }
            return t;
        }

        public static void PlayForward(this Tween t)
        {
            t.m_IsBackwards = false;
            t.Play();
        }

        public static void PlayBackwards(this Tween t)
        {
            if (t.m_IsKilled)
            {
                return;
            }
            t.m_IsBackwards = true;
            if (t.m_IsComplete)
            {
                t.m_IsComplete = false;
                t.m_CompletedLoops = t.m_CompletedLoops > 0 ? t.m_CompletedLoops - 1 : 0;
            }
            t.m_IsPlaying = true;
        }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            t.Restart(includeDelay, changeDelayTo);
        }

        // Jumps to the end and calls onComplete.
        public static void Complete(this Tween t)
        {
            t.Complete(true);
        }

        // withCallbacks false jumps to the end without calling onComplete.
        public static void Complete(this Tween t, bool withCallbacks)
        {
            t.Complete(withCallbacks);
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete)
            {
                t.Complete(true);
            }
            t.Kill();
        }

        public static bool IsPlaying(this Tween t)
        {
            return !t.m_IsKilled && t.m_IsPlaying;
        }

        public static bool IsComplete(this Tween t)
        {
            return t.m_IsComplete;
        }
    }
}
