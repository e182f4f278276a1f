/*
 * Reports that a function, given as a FunctionUnlockConfig_Type, is now unlocked; the type is
 * fixed at construction. Clear resets it to Dungeon, not to a neutral value.
 */
using Config;
using GameFramework.Event;
using GarviRio;
namespace DalveTec
{
    namespace Events
    {
        public class UnlockFunctionEvenArgs : GameEventArgs
        {
            public UnlockFunctionEvenArgs(FunctionUnlockConfig_Type funcType)
            {
                FunctionType = funcType;
            }

            public FunctionUnlockConfig_Type FunctionType { get; private set; }

            public static int EventId
            {
                get { return typeof(UnlockFunctionEvenArgs).GetHashCode(); }
            }

            public override int Id
            {
                get { return EventId; }
            }

            public override void Clear()
            {
                // Clearing sets FunctionType to Dungeon, so a cleared event is indistinguishable
                // from a Dungeon unlock.
                FunctionType = FunctionUnlockConfig_Type.Dungeon;
            }
        }
    }
}
