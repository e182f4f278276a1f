/*
 * Event payload for scaling the NPC: a start delay, a duration, a DOTween ease and a single float
 * target scale. All four are set once by the constructor, and Clear leaves them unchanged.
 */
using GameFramework.Event;
using DG.Tweening;

namespace DalveTec.Events
{
    public class ScaleNpcEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(ScaleNpcEventArgs).GetHashCode();

        public ScaleNpcEventArgs(float delay, float duration, Ease ease, float toScale)
        {
            Delay = delay;
            Duration = duration;
            Ease = ease;
            ToScale = toScale;
        }

        public override int Id => EventID;

        public float Delay { get; private set; }
        public float Duration { get; private set; }
        public Ease Ease { get; private set; }
        public float ToScale { get; private set; }

        public override void Clear()
        {
        }
    }
}
