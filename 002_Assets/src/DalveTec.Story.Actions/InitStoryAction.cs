/*
 * Fires the init-story event on entry and finishes at once, so the state's FINISHED transition can
 * follow when its actions are done.
 */
using HutongGames.PlayMaker;
using GarviRio;
using TGame;
using DalveTec.Events;

namespace DalveTec.Story.Actions
{
    /// <summary>
    /// 初始化。
    /// </summary>
    [ActionCategory("DalveTec/Story")]
    public class InitStoryAction : FsmStateAction
    {
        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Event.Fire(InitStoryEventArgs.EventID, new InitStoryEventArgs());
            Finish();
        }
    }
}
