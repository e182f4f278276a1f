/*
 * Data-free event for the start of entering a scene; its id comes from the type's hash code.
 */
using GameFramework.Event;

namespace DalveTec.Events.StoryActions
{
    public class BeginEnterSceneEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(BeginEnterSceneEventArgs).GetHashCode();

        public BeginEnterSceneEventArgs()
        {
        }

        public override int Id => EventID;

        public override void Clear()
        {
        }
    }
}
