/*
 * Event argument carrying a UGuiForm and a Transform, both set only by the constructor. Its id is
 * the hash code of this class's Type.
 */
using GameFramework.Event;
using UnityEngine;
using GarviRio;
using DalveTec.UI;

namespace DalveTec.Events
{
    /// <summary>
    /// 显示基础分数
    /// </summary>
    public class ShowBaseScoreEventArgs : GameEventArgs
    {
        /// <summary>
        /// Both arguments are stored as given with no null check, and the get-only properties
        /// cannot be changed or cleared later.
        /// </summary>
        public ShowBaseScoreEventArgs(UGuiForm windowForm, Transform transform)
        {
            VfxStartTransform = transform;
            CurWindow = windowForm;
        }
        /// <summary>
        /// 播放特效的起始父节点
        /// </summary>
        public Transform VfxStartTransform { get; }
        /// <summary>
        /// 当前直播界面窗口 框架
        /// </summary>
        public UGuiForm CurWindow { get; }

        public static int EventID
        {
            get
            {
                return typeof(ShowBaseScoreEventArgs).GetHashCode();
            }
        }

        public override int Id
        {
            get
            {
                return EventID;
            }
        }

        public override void Clear()
        {
        }
    }
}
