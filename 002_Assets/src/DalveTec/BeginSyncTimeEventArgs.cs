/*
 * Event with no payload; Id returns the static EventID taken from the type's hash code, so
 * subscribers and fired instances match.
 */
using GarviRio;
using GameFramework.Event;

namespace DalveTec
{
	namespace Events
	{		
		public class BeginSyncTimeEventArgs : GameEventArgs
		{
			public BeginSyncTimeEventArgs ()
			{
			}
			
			public  static int EventID { get { return typeof(BeginSyncTimeEventArgs).GetHashCode(); } }
			public override int Id { get { return EventID; } }
			public override void Clear ()
			{
                
			}
		} 
	}
}
