// Stand-in for PlayMaker (HutongGames.PlayMaker): Fsm, the state machine a PlayMakerFSM runs.
// Entering a state calls OnEnter on its actions in order; each frame OnUpdate goes to the actions not finished;
// when every action of the state has finished, the FSM sends itself FINISHED. An event follows the active state's
// transition of that name (OnExit on the old state's actions first); a state without one stays.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class Fsm
    {
        private const int MaxLoops = 1000;

        internal FsmState[] m_States = new FsmState[0];
        internal string m_OwnerName = string.Empty;
        private FsmState m_Active;
        private FsmState m_Pending;
        private bool m_Running;
        private bool m_Busy;
        private bool m_FinishedSent;

        public string StartState { get; set; }

        internal string ActiveStateName
        {
            get { return m_Active != null ? m_Active.Name : string.Empty; }
        }

        public void Event(string fsmEventName)
        {
            if (!m_Running || m_Active == null || m_Pending != null)
            {
                return;
            }
            string target;
            // Only the active state's own transitions are looked up, so an event is dropped unless
            // that state lists it; PlayMaker also follows the FSM's global transitions, which this
            // class does not have.
            if (fsmEventName == null || !m_Active.m_Transitions.TryGetValue(fsmEventName, out target))
            {
                return;
            }
            FsmState next = Find(target);
            if (next == null)
            {
                Debug.LogError(string.Format("PlayMakerFSM {0}: state '{1}' has a transition {2} to a missing state '{3}'",
                    m_OwnerName, m_Active.Name, fsmEventName, target));
                return;
            }
            m_Pending = next;
            if (!m_Busy)
            {
                Run();
            }
        }

        // Enters the start state (the first state if StartState names none).
        internal void Start()
        {
            if (m_Running || m_States.Length == 0)
            {
                return;
            }
            FsmState start = Find(StartState);
            if (start == null)
            {
                if (!string.IsNullOrEmpty(StartState))
                {
                    Debug.LogWarning(string.Format("PlayMakerFSM {0}: no start state '{1}', starting at '{2}'", m_OwnerName, StartState, m_States[0].Name));
                }
                start = m_States[0];
            }
            m_Running = true;
            m_Pending = start;
            Run();
        }

        // Leaves the active state (OnExit) and stops.
        internal void Stop()
        {
            if (!m_Running)
            {
                return;
            }
            m_Running = false;
            m_Pending = null;
            FsmState old = m_Active;
            m_Active = null;
            if (old != null)
            {
                foreach (FsmStateAction action in old.Actions)
                {
                    Call(action, action.OnExit, "OnExit");
                }
            }
        }

        internal void Update()
        {
            if (!m_Running || m_Active == null || m_Busy)
            {
                return;
            }
            FsmState state = m_Active;
            m_Busy = true;
            try
            {
                foreach (FsmStateAction action in state.Actions)
                {
                    if (!action.m_Finished)
                    {
                        Call(action, action.OnUpdate, "OnUpdate");
                    }
                    if (m_Pending != null || m_Active != state)
                    {
                        break;
                    }
                }
                CheckFinished();
            }
            finally
            {
                m_Busy = false;
            }
            Run();
        }

        internal void OnActionFinished(FsmState state)
        {
            if (state == m_Active && !m_Busy)
            {
                CheckFinished();
            }
        }

        private void CheckFinished()
        {
            if (!m_Running || m_Active == null || m_Pending != null || m_FinishedSent)
            {
                return;
            }
            foreach (FsmStateAction action in m_Active.Actions)
            {
                if (!action.m_Finished)
                {
                    return;
                }
            }
            m_FinishedSent = true;
            Event("FINISHED");
        }

        // Makes the pending transitions, one after the other.
        private void Run()
        {
            if (m_Busy)
            {
                return;
            }
            m_Busy = true;
            try
            {
                int loops = 0;
                while (m_Running && m_Pending != null)
                {
                    if (++loops > MaxLoops)
                    {
                        Debug.LogError(string.Format("PlayMakerFSM {0}: more than {1} transitions at once, stopped at '{2}'", m_OwnerName, MaxLoops, m_Pending.Name));
                        m_Pending = null;
                        break;
                    }
                    FsmState next = m_Pending;
                    m_Pending = null;
                    if (m_Active != null)
                    {
                        foreach (FsmStateAction action in m_Active.Actions)
                        {
                            Call(action, action.OnExit, "OnExit");
                        }
                    }
                    m_Active = next;
                    m_FinishedSent = false;
                    foreach (FsmStateAction action in next.Actions)
                    {
                        action.m_Finished = false;
                    }
                    foreach (FsmStateAction action in next.Actions)
                    {
                        Call(action, action.OnEnter, "OnEnter");
                        if (m_Pending != null || m_Active != next || !m_Running)
                        {
                            break;
                        }
                    }
                    CheckFinished();
                }
            }
            finally
            {
                m_Busy = false;
            }
        }

        private FsmState Find(string stateName)
        {
            foreach (FsmState state in m_States)
            {
                if (state.Name == stateName)
                {
                    return state;
                }
            }
            return null;
        }

        // An action that throws is logged, as Unity logs a throwing callback, and the FSM goes on.
        internal void Call(FsmStateAction action, Action callback, string what)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("PlayMakerFSM {0}: {1}.{2} failed: {3}", m_OwnerName, action.GetType().Name, what, e));
            }
        }
    }
}
