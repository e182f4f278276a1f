/*
 * Event payload for leaving a scene. It carries only the transition style, its duration and its
 * DOTween ease, all set by the constructor. FadeInFadeOut is the only transition value, and Clear
 * leaves the fields as they are.
 */
using GameFramework.Event;
using DG.Tweening;

namespace DalveTec.Events.StoryActions
{
    public class ExitSceneEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(ExitSceneEventArgs).GetHashCode();

        public enum Transition
        {
            FadeInFadeOut,
        }

        public ExitSceneEventArgs(Transition transitionType, float transitionDuration, Ease transitionEase)
        {
            TransitionType = transitionType;
            TransitionDuration = transitionDuration;
            TransitionEase = transitionEase;
        }

        public override int Id => EventID;

        public Transition TransitionType { get; private set; }
        public float TransitionDuration { get; private set; }
        public Ease TransitionEase { get; private set; }

        public override void Clear()
        {
        }
    }
}
