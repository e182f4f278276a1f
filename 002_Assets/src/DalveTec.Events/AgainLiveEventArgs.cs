/*
 * Event argument for the GameFramework event system with a public UILiveParam field that is null
 * by default. Id is the hash code of this class's Type, so every instance reports the same id.
 */
using GameFramework.Event;
using DalveTec.UI;

namespace DalveTec.Events
{
    public class AgainLiveEventArgs : GameEventArgs
    {

        // 额外的参数，在传输过程中携带数据
        public UILiveParam m_liveParam = null;

        public AgainLiveEventArgs()
        {
        }

        public static int EventID
        {
            get
            {
                return typeof(AgainLiveEventArgs).GetHashCode();
            }
        }

        public override int Id
        {
            get
            {
                return EventID;
            }
        }

        /// <summary>
        /// Clear resets nothing, so m_liveParam keeps its last value.
        /// </summary>
        public override void Clear()
        {
        }
    }
}
