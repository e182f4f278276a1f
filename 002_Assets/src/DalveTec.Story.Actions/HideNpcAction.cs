/*
 * Fires the hide-NPC event and finishes in the same frame, so the state can move on at once.
 */
using HutongGames.PlayMaker;
using GarviRio;
using TGame;
using DalveTec.Events;

namespace DalveTec.Story.Actions
{
    [ActionCategory("DalveTec/Story")]
    public class HideNpcAction : FsmStateAction
    {
        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Event.Fire(HideNpcEventArgs.EventID, new HideNpcEventArgs());
            Finish();
        }
    }
}
