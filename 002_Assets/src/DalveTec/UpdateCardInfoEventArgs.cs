/*
 * Carries an updated CardInfo to listeners; the property has a public setter. EventId is taken
 * from the type's hash code.
 */
using GameFramework.Event;
using GarviRio;

namespace DalveTec
{ namespace Events {
        public class UpdateCardInfoEventArgs : GameEventArgs
	    {
		    public UpdateCardInfoEventArgs(CardInfo cardInfo)
		    {
			    this.CardInfo = cardInfo;
		    }

		    public CardInfo CardInfo { get; set; }
		    public static int EventId
		    {
			    get { return typeof(UpdateCardInfoEventArgs).GetHashCode(); }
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
