/*
 * Resumes the main music through the audio component and finishes in the same frame it is entered.
 */
using HutongGames.PlayMaker;
using GarviRio;
using TGame;
using DalveTec.Events;

namespace DalveTec.Story.Actions
{
    [ActionCategory("DalveTec/Story")]
    public class ResetBgmAction : FsmStateAction
    {
        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Audio.ResumeMainMusic();
            Finish();
        }
    }
}
