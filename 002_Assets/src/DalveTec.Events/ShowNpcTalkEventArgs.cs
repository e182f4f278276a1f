/*
 * Event payload for an NPC line: the npc number, a string dialog id and a
 * NpcTalkAction.DialogType, all set by the constructor. Here the speaker property is Npc, not
 * NpcID as in ShowNpcEventArgs.
 */
using GameFramework.Event;
using DalveTec.Story.Actions;

namespace DalveTec.Events
{
    public class ShowNpcTalkEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(ShowNpcTalkEventArgs).GetHashCode();

        public ShowNpcTalkEventArgs(int npc, string dialogID, NpcTalkAction.DialogType type)
        {
            Npc = npc;
            DialogID = dialogID;
            Type = type;
        }

        public override int Id => EventID;

        public int Npc { get; private set; }
        public string DialogID { get; private set; }
        public NpcTalkAction.DialogType Type { get; private set; }

        public override void Clear()
        {
        }
    }
}
