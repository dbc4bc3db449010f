/*
 * Wait state that switches its FSM component off on entry and back on at exit.
 */
using UnityEngine;

public class DefaultStateWait<BaseFSM> : State<BaseFSM>
	where BaseFSM : FSM<BaseFSM>, new()
{	
	public override void Start()
	{
		base.Start();
		m_FSM.enabled = false;
	}
	
	public override void End()
	{
		base.End ();
		m_FSM.enabled = true;
	}
}
