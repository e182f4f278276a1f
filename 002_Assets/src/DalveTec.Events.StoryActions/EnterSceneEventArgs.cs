/*
 * Immutable event payload for entering a scene. It carries the scene number, a delay and duration,
 * the move direction and its DOTween ease, and a delay before showing the scene name. It also
 * carries the transition style with its own duration and ease. Every value is fixed by the
 * constructor, and Clear resets nothing, so an instance keeps its data.
 */
using GameFramework.Event;
using DG.Tweening;

namespace DalveTec.Events.StoryActions
{
    public class EnterSceneEventArgs : GameEventArgs
    {
        /// <summary>
        /// Computed once per run from the type's hash code and shared by every instance.
        /// </summary>
        public static readonly int EventID = typeof(EnterSceneEventArgs).GetHashCode();

        /// <summary>
        /// Each nested enum holds a single value: RightToLeft and FadeInFadeOut.
        /// </summary>
        public enum Direction
        {
            RightToLeft,
        }

        public enum Transition
        {
            FadeInFadeOut,
        }

        public EnterSceneEventArgs(int scene, float delay, float duration, Direction direction, Ease ease, float showSceneNameDelay, string sceneName, Transition transitionType, float transitionDuration, Ease transitionEase)
        {
            Scene = scene;
            Delay = delay;
            Duration = duration;
            MoveDirection = direction;
            Ease = ease;
            ShowSceneNameDelay = showSceneNameDelay;
            SceneName = sceneName;
            TransitionType = transitionType;
            TransitionDuration = transitionDuration;
            TransitionEase = transitionEase;
        }

        public override int Id => EventID;

        public int Scene { get; private set; }
        public float Delay { get; private set; }
        public float Duration { get; private set; }
        public Direction MoveDirection { get; private set; }
        public Ease Ease { get; private set; }
        public float ShowSceneNameDelay { get; private set; }
        public string SceneName { get; private set; }
        public Transition TransitionType { get; private set; }
        public float TransitionDuration { get; private set; }
        public Ease TransitionEase { get; private set; }

        public override void Clear()
        {
        }
    }
}
