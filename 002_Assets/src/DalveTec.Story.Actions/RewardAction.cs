/*
 * Holds an int array of rewards edited in the inspector; entering the state finishes the step in
 * the same frame.
 */
using HutongGames.PlayMaker;
using GarviRio;
using UnityEngine;

namespace DalveTec.Story.Actions
{
    [ActionCategory("DalveTec/Story")]
    public class RewardAction : FsmStateAction
    {
        #region Inspector Params

        [ArrayEditor(VariableType.Int, "Reward")]
        public FsmArray rewards;

        #endregion

        public override void OnEnter()
        {
            base.OnEnter();
            Finish();
        }
    }
}
