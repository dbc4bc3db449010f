/*
 * Generic state machine component. Each frame, Update forwards to the current state. ChangeState
 * ends the old state, creates the new one, binds it to this machine and then starts it.
 */
using UnityEngine;
 
public class FSM<T> : MonoBehaviour where T : class
{
	protected State<T> m_CurrentState;
 
    public virtual void Update()
    {
        if (m_CurrentState != null)
            m_CurrentState.Update();
    }

    public NewState ChangeState<NewState>()
        where NewState : State<T>, new()
    {
        if (m_CurrentState != null)
            m_CurrentState.End();

        m_CurrentState = new NewState();
        m_CurrentState.SetFSM(this as T);
        m_CurrentState.Start();

        return m_CurrentState as NewState;
    }

    public State<T> GetCurrentState()
    {
        return m_CurrentState;
    }

    public RealState GetCurrentState<RealState>() 
        where RealState : State<T>
    {
        return m_CurrentState as RealState;
    }

    public bool IsInState<CheckState>()
        where CheckState : State<T>
    {
        // Compares exact types, so a subclass of CheckState does not match, and a current state
        // must already be set.
        return typeof(CheckState) == m_CurrentState.GetType();
    }
}
