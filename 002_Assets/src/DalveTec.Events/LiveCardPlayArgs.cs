/*
 * Event arguments that carry one CardInfo for a live card play; the card is set through the
 * constructor or the property.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class LiveCardPlayArgs : GameEventArgs
    {
        public CardInfo m_CardInfo { get; set; }
        
        public LiveCardPlayArgs()
        {
        }

        public LiveCardPlayArgs(CardInfo card)
        {
            m_CardInfo = card;
        }
    
        public static int EventID => typeof(LiveCardPlayArgs).GetHashCode();
        public override int Id => EventID;

        public override void Clear()
        {
            // Drops the card reference so a cleared instance holds no stale card.
            m_CardInfo = null;
        }
    }
}
