/*
 * Story step that asks for a scene change and then waits out its timing. OnEnter fires one event
 * that carries the scene, the camera motion, the scene-name settings and the transition settings,
 * and starts listening for the begin-enter-scene event. OnUpdate does nothing until that event has
 * set m_hasSceneLoaded. From then on it adds frame time to m_timer and finishes once the timer
 * reaches the sum of transition time, camera delay and motion time. OnExit removes the listener.
 */
using System;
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
    /// 镜头变换。
    /// </summary>
    [ActionCategory("DalveTec/Story")]
    public class EnterSceneAction : FsmStateAction
    {
        public const float SHOW_NAME_DURATION = 3f;
        
        #region Inspector Params

        [Title("场景图")]
        public int scene;
        
        [HasFloatSlider(0f, 100f)]
        [Title("场景名称延迟")]
        public float showSceneNameDelay;
        [Title("场景名称")]
        public string sceneName;
        
        [Title("过渡方式")]
        public EnterSceneEventArgs.Transition transitionType;
        [Title("过渡时间")]
        public float transitionDuration;
        [Title("过渡曲线")]
        public Ease transitionEase = Ease.Linear;
        
        [HasFloatSlider(0f, 100f)]
        [Title("镜头延迟")]
        public float delay;
        [HasFloatSlider(0f, 100f)]
        [Title("运动时间")]
        public float duration = 1f;
        [Title("运动方向")]
        public EnterSceneEventArgs.Direction direction = EnterSceneEventArgs.Direction.RightToLeft;
        [Title("运动曲线")]
        public Ease ease = Ease.Linear;

        #endregion
        
        private float m_timer;
        private float m_totalDuration;
        private bool m_hasSceneLoaded;

        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Event.Fire(EnterSceneEventArgs.EventID, new EnterSceneEventArgs(scene, delay, duration, direction, ease, showSceneNameDelay, sceneName, transitionType, transitionDuration,
                transitionEase));
            m_timer = 0;
            // Cleared on each entry so that a re-entered state waits for a fresh begin event.
            m_hasSceneLoaded = false;
            // Example: transition 0.5, delay 0 and duration 1 give 1.5 seconds, counted only after
            // the begin event arrives.
            m_totalDuration = transitionDuration + delay + duration;
            GameEntry.Event.Subscribe(BeginEnterSceneEventArgs.EventID, OnBeginEnterScene);
        }

        public override void OnExit()
        {
            base.OnExit();
            GameEntry.Event.Unsubscribe(BeginEnterSceneEventArgs.EventID, OnBeginEnterScene);
        }

        private void OnBeginEnterScene(object sender, GameEventArgs e)
        {
            m_hasSceneLoaded = true;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (!m_hasSceneLoaded)
            {
                return;
            }
            // Checked before time is added, so the step finishes on the update after the timer
            // reaches the total.
            if (m_timer >= m_totalDuration)
            {
                Finish();
                return;
            }

            m_timer += Time.deltaTime;
        }
    }
}
