/*
 * Base for timed story steps. Entry resets the timer, each update adds frame time, and the step
 * finishes on the first update that finds the timer at or past duration. Delay is only a field
 * that subclasses may send; it does not lengthen the wait.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace DalveTec.Story.Actions
{
    /// <summary>
    /// 补间动画(缓动)Action基类。
    /// </summary>
    public abstract class TweenAction : FsmStateAction
    {
        #region Inspector Params

        [HasFloatSlider(0f, 100f)]
        [Title("延迟")]
        public float delay;
        [HasFloatSlider(0f, 100f)]
        [Title("持续时间")]
        public float duration = 1f;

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
