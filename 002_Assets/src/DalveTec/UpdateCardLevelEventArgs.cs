/*
 * Carries a card's CardInfo from before and after a level change, so listeners can compare them.
 * Both setters are public, and Clear resets neither one.
 */
using GarviRio;
using GameFramework.Event;

namespace DalveTec
{ namespace Events {
        public class UpdateCardLevelEventArgs : GameEventArgs
	    {
		    public UpdateCardLevelEventArgs(CardInfo oldCardInfo, CardInfo cardInfo)
		    {
			    OldCardInfo = oldCardInfo;
			    CurCardInfo = cardInfo;
		    }

		    public CardInfo OldCardInfo { get; set; }
		    public CardInfo CurCardInfo { get; set; }

		    public static int EventId
		    {
			    get { return typeof(UpdateCardLevelEventArgs).GetHashCode(); }
		    }

		    public override int Id
		    {
			    get { return EventId; }
		    }

		    public override void Clear()
		    {
		    }
	    }
	
	}
}
