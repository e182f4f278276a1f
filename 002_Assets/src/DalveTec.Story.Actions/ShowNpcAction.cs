/*
 * Fires the show-NPC event with a picture id, a model id and body, face and mouth action data,
 * then finishes in the same frame. NpcTalkAction fires the same event. Reset sets both ids back to
 * 0 and the action data back to null.
 */
using HutongGames.PlayMaker;
using GarviRio;
using TGame;
using DalveTec.Events;

namespace DalveTec.Story.Actions
{
    [ActionCategory("DalveTec/Story")]
    public class ShowNpcAction : FsmStateAction
    {
        [Title("Npc图片(与模型二选一)")]
        public int npcID;
        [Title("Npc模型(与图片二选一)")]
        public int npcModel;
        [Title("肢体动作")]
        public ActionData bodyAction;
        [Title("面部动作")]
        public ActionData faceAction;
        [Title("嘴部动作")]
        public ActionData mouthAction;

        public override void Reset()
        {
            base.Reset();
            npcID = 0;
            npcModel = 0;
            bodyAction = null;
            faceAction = null;
            mouthAction = null;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Event.Fire(ShowNpcEventArgs.EventID, new ShowNpcEventArgs(npcID,npcModel, bodyAction, faceAction, mouthAction));
            Finish();
        }
    }
}
