/*
 * Holds two event types. One pairs a CardInfo with an ItemInfo for a compound-resolve action; the
 * other reports an item change as id, delta and resulting count. Each takes its id from its own
 * type's hash code, and neither Clear resets anything.
 */
using System.Runtime.CompilerServices;
using GameFramework.Event;
using GarviRio;

namespace DalveTec
{
	namespace Events{
		public class CompoundResolveItemEventArgs : GameEventArgs
		{
			public CompoundResolveItemEventArgs(CardInfo card,ItemInfo item)
			{
				this.CardInfo = card;
				this.ItemInfo = item;
			}

			public CardInfo CardInfo { get; private set; }
			public  ItemInfo ItemInfo { get; private set; }

			public  static int  EventID { get { return typeof(CompoundResolveItemEventArgs).GetHashCode(); } }
			public override int Id { get { return EventID; } }

			public override void Clear()
			{
			}
		}
		
		public class ItemChangedEventArgs:GameEventArgs
		{
			/// <summary>
			/// Delta and Current are both taken as given and never checked against each other; for
			/// example, Current 7 after Delta -3 means a count of 10 before the change.
			/// </summary>
			public ItemChangedEventArgs(int id, int delta, int current)
			{
				ID = id;
				Delta = delta;
				Current = current;
			}

			public int ID { get; private set; }

			public int Delta { get; private set; }

			public int Current { get; private set; }

			public static int  EventID { get { return typeof(ItemChangedEventArgs).GetHashCode(); } }
			public override int Id { get { return EventID; } }

			public override void Clear()
			{
			}
		}
	}
}
