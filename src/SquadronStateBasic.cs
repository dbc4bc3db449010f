/*
 * Puts the squad back into its idle animation on entry.
 */
using UnityEngine;

public class SquadronStateBasic : State<Squadron> 
{
	public override void Start()
	{
		base.Start();
		m_FSM.ChangeAnimationState( Squadron.eAnimationType.Idle );
	}
}
