/*
 * Fires the move-camera event with the inherited delay and duration, the curve and the target
 * position; the TweenAction base finishes the step after duration seconds, and delay is not
 * counted.
 */
using UnityEngine;
using GameFramework.Event;
using UnityEngine.Events;
using HutongGames.PlayMaker;
using DG.Tweening;
using GarviRio;
using TGame;
using DalveTec.Events;
using DalveTec.Events.StoryActions;

namespace DalveTec.Story.Actions
{
    /// <summary>
    /// 移动镜头。
    /// </summary>
    [ActionCategory("DalveTec/Story")]
    public class MoveCameraAction : TweenAction
    {
        #region Inspector Params

        [Title("目标位置")]
        public Vector2 destination;
        [Title("运动曲线")]
        public Ease ease = Ease.Linear;

        #endregion

        private float m_timer;

        public override void OnEnter()
        {
            // Runs first so that the base timer is reset before the event goes out.
            base.OnEnter();
            GameEntry.Event.Fire(MoveCameraEventArgs.EventID, new MoveCameraEventArgs(delay, duration, ease, destination));
        }
    }
}
