/*
 * Event arguments with no data, raised to signal that a card play has ended.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class CardPlayEndEventArgs : GameEventArgs {
        public CardPlayEndEventArgs() {
        }

        /// <summary>
        /// The ID comes from the type's hash, so every instance shares one ID.
        /// </summary>
        public static int EventID => typeof(CardPlayEndEventArgs).GetHashCode();
        public override int Id => EventID;

        public override void Clear() {
        }
    }
}
