/*
 * Story step that fires the exit-scene event with the transition type, time and curve, then
 * finishes once that transition time has passed in frame time.
 */
using GameFramework.Event;
using HutongGames.PlayMaker;
using GarviRio;
using TGame;
using UnityEngine;
using DG.Tweening;
using DalveTec.Events;
using DalveTec.Events.StoryActions;

namespace DalveTec.Story.Actions
{
    /// <summary>
    /// 退出场景。
    /// </summary>
    [ActionCategory("DalveTec/Story")]
    public class ExitSceneAction : FsmStateAction
    {
        #region Inspector Params

        [Title("过渡方式")]
        public ExitSceneEventArgs.Transition transitionType;
        [Title("过渡时间")]
        public float transitionDuration;
        [Title("过渡曲线")]
        public Ease transitionEase = Ease.Linear;

        #endregion
        
        private float m_timer;

        public override void OnEnter()
        {
            base.OnEnter();
            m_timer = 0;
            GameEntry.Event.Fire(ExitSceneEventArgs.EventID, new ExitSceneEventArgs(transitionType, transitionDuration, transitionEase));
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // Tested before time is added: a transition time of 0 finishes on the first update,
            // and 0.5 at 0.2 seconds per frame finishes on the fourth.
            if (m_timer >= transitionDuration)
            {
                Finish();
                return;
            }
            m_timer += Time.deltaTime;
        }
    }
}
