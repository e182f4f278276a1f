/*
 * Event argument that carries a target Transform. The id it uses in the event system is the hash
 * code of this class's Type.
 */
using GameFramework.Event;
using UnityEngine;

namespace DalveTec.Events
{
    public class PlayVfxEventArgs : GameEventArgs
    {
        // 额外的参数，在传输过程中携带数据
        public Transform m_target { get; set; }

        /// <summary>
        /// Leaves m_target null until the property is set.
        /// </summary>
        public PlayVfxEventArgs()
        {
        }

        public PlayVfxEventArgs(Transform transform)
        {
            m_target = transform;
        }

        public static int EventID
        {
            get
            {
                return typeof(PlayVfxEventArgs).GetHashCode();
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
        /// Clear does not reset m_target.
        /// </summary>
        public override void Clear()
        {
        }
    }
}
