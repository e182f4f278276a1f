/*
 * Event payload for a self-talk line: a string dialog id and a SelfTalkAction.DialogType, both
 * fixed by the constructor. Unlike ShowNpcTalkEventArgs, it names no speaker.
 */
using GameFramework.Event;
using DalveTec.Story.Actions;

namespace DalveTec.Events
{
    public class ShowSelfTalkEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(ShowSelfTalkEventArgs).GetHashCode();

        public ShowSelfTalkEventArgs(string dialogID, SelfTalkAction.DialogType type)
        {
            DialogID = dialogID;
            Type = type;
        }

        public override int Id => EventID;

        public string DialogID { get; private set; }
        public SelfTalkAction.DialogType Type { get; private set; }

        public override void Clear()
        {
        }
    }
}
