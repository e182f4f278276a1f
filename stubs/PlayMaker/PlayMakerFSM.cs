// Stand-in for PlayMaker's PlayMakerFSM component: runs the Fsm made from an FsmTemplate.
// The FSM enters its start state when the component starts (at once if it already has), is updated every frame,
// and, as with PlayMaker's default "reset on disable", leaves its state when disabled or destroyed
// and starts over from the start state when enabled again.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    private Fsm m_Fsm = new Fsm();
    private bool m_Started;

    public Fsm Fsm
    {
        get { return m_Fsm; }
    }

    public FsmState[] FsmStates
    {
        get { return m_Fsm.m_States; }
    }

    // The active state's name, or "" while none is.
    public string ActiveStateName
    {
        get { return m_Fsm.ActiveStateName; }
    }

    // Makes this component's own actions from the template (each awoken once).
    public void SetFsmTemplate(FsmTemplate template)
    {
        m_Fsm.Stop();
        if (template == null)
        {
            Debug.LogError("PlayMakerFSM " + name + ": SetFsmTemplate(null)");
            m_Fsm = new Fsm();
            return;
        }
        m_Fsm = template.CreateFsm(name);
        if (m_Started && isActiveAndEnabled)
        {
            m_Fsm.Start();
        }
    }

    private void Start()
    {
        m_Started = true;
        m_Fsm.Start();
    }

    private void OnEnable()
    {
        if (m_Started)
        {
            m_Fsm.Start();
        }
    }

    private void Update()
    {
        m_Fsm.Update();
    }

    private void OnDisable()
    {
        m_Fsm.Stop();
    }

    private void OnDestroy()
    {
        m_Fsm.Stop();
    }
}
