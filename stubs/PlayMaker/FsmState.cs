// Stand-in for PlayMaker (HutongGames.PlayMaker): FsmState, a named state with its actions and its transitions.
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    public class FsmState
    {
        // Event name -> name of the state it leads to.
        internal readonly Dictionary<string, string> m_Transitions;

        internal FsmState(string name, string description, FsmStateAction[] actions, Dictionary<string, string> transitions)
        {
            Name = name;
            Description = description;
            Actions = actions;
            m_Transitions = transitions ?? new Dictionary<string, string>();
        }

        public string Name { get; }

        public string Description { get; set; }

        public FsmStateAction[] Actions { get; }
    }
}
