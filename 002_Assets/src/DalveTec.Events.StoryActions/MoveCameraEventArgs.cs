/*
 * Event payload for moving the camera: a start delay, a duration, a DOTween ease and a Vector2
 * destination. All are fixed by the constructor, and Clear keeps them.
 */
using GameFramework.Event;
using DG.Tweening;
using UnityEngine;

namespace DalveTec.Events.StoryActions
{
    public class MoveCameraEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(MoveCameraEventArgs).GetHashCode();

        public MoveCameraEventArgs(float delay, float duration, Ease ease, Vector2 destination)
        {
            Delay = delay;
            Duration = duration;
            Ease = ease;
            Destination = destination;
        }

        public override int Id => EventID;

        public float Delay { get; private set; }
        public float Duration { get; private set; }
        public Ease Ease { get; private set; }
        public Vector2 Destination { get; private set; }

        public override void Clear()
        {
        }
    }
}
