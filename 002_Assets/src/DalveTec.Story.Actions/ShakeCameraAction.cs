/*
 * Fires the camera-shake event with duration, strength, vibrato and a fixed randomness of 90. The
 * inherited delay is not sent, and the base class finishes the step after duration seconds.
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
    /// 镜头抖动。
    /// </summary>
    [ActionCategory("DalveTec/Story")]
    public class ShakeCameraAction : TweenAction
    {
        #region Inspector Params

        [HasFloatSlider(0, 100)]
        [Title("震动强度")]
        public float strength = 1f;
        [HasFloatSlider(0, 100)]
        [Title("震动频率")]
        public int vibrato = 10;
        /// <summary>
        /// Private, so it cannot be set from the inspector even though it sits in that region.
        /// </summary>
        private float randomness = 90;

        #endregion

        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Event.Fire(ShakeCameraEventArgs.EventID, new ShakeCameraEventArgs(duration, strength, vibrato, randomness));
        }
    }
}
