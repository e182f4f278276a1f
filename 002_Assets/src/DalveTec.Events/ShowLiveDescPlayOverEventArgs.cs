/*
 * Event argument with no data. EventID and Id both return the hash code of this class's Type, so
 * one id covers every instance, and Clear does nothing.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    /// <summary>
    /// 显示直播信息 播放完毕事件
    /// </summary>
    public class ShowLiveDescPlayOverEventArgs : GameEventArgs
    {

        public ShowLiveDescPlayOverEventArgs()
        {

        }

        public static int EventID
        {
            get
            {
                return typeof(ShowLiveDescPlayOverEventArgs).GetHashCode();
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
