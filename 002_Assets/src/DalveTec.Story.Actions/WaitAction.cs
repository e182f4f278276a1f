/*
 * Waits duration seconds of frame time, then finishes. The check comes before the add, so a
 * duration of 0 finishes on the first update, and 1 at 0.5 per frame finishes on the third.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace DalveTec.Story.Actions
{
    /// <summary>
    /// 等待。
    /// </summary>
    [ActionCategory("DalveTec/Story")]
    public class WaitAction : FsmStateAction
    {
        #region Inspector Params

        public float duration;

        #endregion

        private float m_timer;

        public override void OnEnter()
        {
            base.OnEnter();
            m_timer = 0;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (m_timer >= duration)
            {
                Finish();
                return;
            }
            m_timer += Time.deltaTime;
        }
    }
}
