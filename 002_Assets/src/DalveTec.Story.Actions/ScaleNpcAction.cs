/*
 * Fires the scale-NPC event with the inherited delay and duration, the curve and the target scale;
 * the TweenAction base finishes the step after duration seconds of frame time, and delay is not
 * included.
 */
using UnityEngine;
using GameFramework.Event;
using UnityEngine.Events;
using HutongGames.PlayMaker;
using DG.Tweening;
using GarviRio;
using TGame;
using DalveTec.Events;

namespace DalveTec.Story.Actions
{
    /// <summary>
    /// 缩放Npc。
    /// </summary>
    [ActionCategory("DalveTec/Story")]
    public class ScaleNpcAction : TweenAction
    {
        #region Inspector Params

        [Title("目标缩放")]
        public float toScale;
        [Title("运动曲线")]
        public Ease ease = Ease.Linear;

        #endregion

        private float m_timer;

        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Event.Fire(ScaleNpcEventArgs.EventID, new ScaleNpcEventArgs(delay, duration, ease, toScale));
        }
    }
}
