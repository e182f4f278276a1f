/*
 * Event carrying the value passed as addGrade, exposed through the property AddGride; the
 * constructor is its only setter.
 */
using GameFramework.Event;

namespace DalveTec.Events
{
    public class PlayerExpChangedEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(PlayerExpChangedEventArgs).GetHashCode();

        public PlayerExpChangedEventArgs(int addGrade)
        {
            AddGride = addGrade;
        }

        public override int Id => EventID;

        public int AddGride { get; private set; }

        public override void Clear()
        {
        }
    }
}
