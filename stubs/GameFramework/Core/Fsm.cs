// Stand-in for the Game Framework fork: finite state machines and procedures.
using System;
using System.Collections.Generic;
using GameFramework.Fsm;

namespace GameFramework.Fsm
{
    /// <summary>
    /// Only Owner and CurrentState in this stub; Game Framework's IFsm also has the name, state
    /// list, data and timing members.
    /// </summary>
    public interface IFsm<T> where T : class
    {
        T Owner { get; }

        FsmState<T> CurrentState { get; }
    }

    public abstract class FsmState<T> where T : class
    {
        protected internal virtual void OnInit(IFsm<T> fsm)
        {
        }

        protected internal virtual void OnEnter(IFsm<T> fsm)
        {
        }

        protected internal virtual void OnUpdate(IFsm<T> fsm, float elapseSeconds, float realElapseSeconds)
        {
        }

        protected internal virtual void OnLeave(IFsm<T> fsm, bool isShutdown)
        {
        }

        protected internal virtual void OnDestroy(IFsm<T> fsm)
        {
        }

        protected void ChangeState<TState>(IFsm<T> fsm) where TState : FsmState<T>
        {
            Fsm<T> machine = fsm as Fsm<T>;
            if (machine == null)
            {
                // This stub throws ArgumentException here and InvalidOperationException in Fsm,
                // where Game Framework throws GameFrameworkException.
                throw new ArgumentException("Unknown FSM.", nameof(fsm));
            }

            machine.ChangeState(typeof(TState));
        }
    }

    internal sealed class Fsm<T> : IFsm<T> where T : class
    {
        private readonly Dictionary<Type, FsmState<T>> m_States = new Dictionary<Type, FsmState<T>>();

        public Fsm(T owner, IEnumerable<FsmState<T>> states)
        {
            Owner = owner;
            foreach (FsmState<T> state in states)
            {
                m_States.Add(state.GetType(), state);
            }

            foreach (FsmState<T> state in m_States.Values)
            {
                state.OnInit(this);
            }
        }

        public T Owner { get; }

        public FsmState<T> CurrentState { get; private set; }

        public void Start(Type stateType)
        {
            if (CurrentState != null)
            {
                throw new InvalidOperationException("The FSM is already running.");
            }

            CurrentState = GetState(stateType);
            CurrentState.OnEnter(this);
        }

        public void ChangeState(Type stateType)
        {
            FsmState<T> next = GetState(stateType);
            if (CurrentState == null)
            {
                throw new InvalidOperationException("The FSM is not running.");
            }

            CurrentState.OnLeave(this, false);
            CurrentState = next;
            CurrentState.OnEnter(this);
        }

        public void Update(float elapseSeconds, float realElapseSeconds)
        {
            if (CurrentState != null)
            {
                CurrentState.OnUpdate(this, elapseSeconds, realElapseSeconds);
            }
        }

        private FsmState<T> GetState(Type stateType)
        {
            FsmState<T> state;
            if (stateType == null || !m_States.TryGetValue(stateType, out state))
            {
                throw new InvalidOperationException("The FSM has no state '" + stateType + "'.");
            }

            return state;
        }
    }
}

namespace GameFramework.Procedure
{
    public interface IProcedureManager
    {
        ProcedureBase CurrentProcedure { get; }
    }

    public abstract class ProcedureBase : FsmState<IProcedureManager>
    {
    }

    public sealed class ProcedureManager : IProcedureManager
    {
        private Fsm<IProcedureManager> m_Fsm;

        public ProcedureBase CurrentProcedure
        {
            get { return m_Fsm == null ? null : (ProcedureBase)m_Fsm.CurrentState; }
        }

        public void Initialize(IEnumerable<ProcedureBase> procedures)
        {
            m_Fsm = new Fsm<IProcedureManager>(this, procedures);
        }

        public void StartProcedure(Type procedureType)
        {
            m_Fsm.Start(procedureType);
        }

        public void Update(float elapseSeconds, float realElapseSeconds)
        {
            if (m_Fsm != null)
            {
                m_Fsm.Update(elapseSeconds, realElapseSeconds);
            }
        }
    }
}
