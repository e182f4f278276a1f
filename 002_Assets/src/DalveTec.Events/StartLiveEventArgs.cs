/*
 * Empty event argument for the GameFramework event system. Its Id is the hash code of this class's
 * Type, so every instance reports the same event id.
 */
using GameFramework.Event;
using DalveTec.UI;

namespace DalveTec.Events
{
    /// <summary>
    /// 开始直播
    /// </summary>
    public class StartLiveEventArgs : GameEventArgs
    {
        public StartLiveEventArgs()
        {
        }

        public static int EventID
        {
            get
            {
                return typeof(StartLiveEventArgs).GetHashCode();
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
