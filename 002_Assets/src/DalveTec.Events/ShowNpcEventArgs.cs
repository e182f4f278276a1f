/*
 * Event payload for showing an NPC: its id and its model number, plus three ActionData values for
 * body, face and mouth. All five are set only by the constructor, and Clear leaves them in place.
 */
using GameFramework.Event;
using DalveTec.Story.Actions;

namespace DalveTec.Events
{
    public class ShowNpcEventArgs : GameEventArgs
    {
        public static readonly int EventID = typeof(ShowNpcEventArgs).GetHashCode();

        public ShowNpcEventArgs(int npcID, int npcModel, ActionData bodyAction, ActionData faceAction, ActionData mouthAction)
        {
            NpcID = npcID;
            NpcModel = npcModel;
            BodyAction = bodyAction;
            FaceAction = faceAction;
            MouthAction = mouthAction;
        }

        public override int Id => EventID;

        public int NpcID { get; private set; }
        public int NpcModel { get; private set; }
        public ActionData BodyAction { get; private set; }
        public ActionData FaceAction { get; private set; }
        public ActionData MouthAction { get; private set; }

        public override void Clear()
        {
        }
    }
}
