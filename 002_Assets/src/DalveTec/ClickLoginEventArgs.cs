/*
 * Event with no payload; its id is the type's hash code, shared by the static EventID and every
 * instance's Id.
 */
using GameFramework.Event;
using GarviRio;

namespace DalveTec
{
	namespace Events
	{
		public class ClickLoginEventArgs : GameEventArgs
		{
			public ClickLoginEventArgs ()
			{
			}

			public static int EventID { get { return typeof(ClickLoginEventArgs).GetHashCode (); } }

			public override int Id {
				get { return EventID; }
			}

			public override void Clear ()
			{

			}
		}
	}
}
