/*
 * Base state for FSM. It holds its owning machine, set by SetFSM, and Update accumulates the
 * seconds since Start in Duration.
 */
using UnityEngine;
 
public class State<T> where T : class
{
	protected T m_FSM;

	public float Duration { get; private set; }
 
    public void SetFSM( T _FSM )
    {
        m_FSM = _FSM;
    }

    public virtual void Start()
    {
		Duration = 0.0f;
    }
    public virtual void Update()
    {
		Duration += Time.deltaTime;
    }

    public virtual void End()
    {

    }
}
