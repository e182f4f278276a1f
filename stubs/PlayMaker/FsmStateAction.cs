// Stand-in for PlayMaker (HutongGames.PlayMaker): FsmStateAction, the base of the game's story actions.
namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        internal bool m_Finished;

        public Fsm Fsm { get; internal set; }

        public FsmState State { get; internal set; }

        // Called before the template's fields are applied, as the editor does for a new action.
        public virtual void Reset()
        {
        }

        // Called once per PlayMakerFSM, after the fields are applied.
        public virtual void Awake()
        {
        }

        public virtual void OnEnter()
        {
        }

        // Called each frame while the state is active and this action is not finished.
        public virtual void OnUpdate()
        {
        }

        public virtual void OnExit()
        {
        }

        // Marks this action finished; when every action of the state is, the FSM gets FINISHED.
        public void Finish()
        {
            m_Finished = true;
            if (Fsm != null)
            {
                Fsm.OnActionFinished(State);
            }
        }
    }
}
