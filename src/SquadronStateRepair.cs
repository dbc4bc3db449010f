/*
 * Makes a squad repair a building. Setup saves the facing, turns toward the building unless
 * IsTwoCasesLong is set, and starts the repair animation. Update plays particles on the building
 * on the first frame and ends through EndAttack after 3.5 s. End restores the facing and applies
 * REPAIR_VALUE.
 */
using UnityEngine;

public class SquadronStateRepair : State<Squadron>
{
	Building m_ToRepair = null;
	bool m_PlayParticles = false;
	Vector3 m_OldSquadronEulerAngles;

	public void Setup( Building _ToRepair )
	{
		m_ToRepair = _ToRepair;
		m_OldSquadronEulerAngles = m_FSM.transform.localEulerAngles;
		
		if( m_FSM.Skills.IsTwoCasesLong == false )
		{
			m_FSM.transform.rotation = Quaternion.LookRotation( m_ToRepair.transform.position - m_FSM.transform.position );
		}
		m_PlayParticles = true;
		m_FSM.ChangeAnimationState( Squadron.eAnimationType.Repair );
	}

	public override void Update()
	{
		base.Update();

		if( Duration >= 3.5f )
		{
			m_FSM.EndAttack( false, 0 );
		}
		else if( m_PlayParticles == true && m_ToRepair != null )
		{
			m_PlayParticles = false;
			if( m_FSM.SquadronElements != null )
			{
				foreach( Squadron.SquadronParticleElement Element in m_FSM.SquadronElements )
				{
					foreach( ParticleSystem PS in Element.ParticlesAlly )
					{
						PS.transform.position = new Vector3( m_ToRepair.transform.position.x, PS.transform.position.y, m_ToRepair.transform.position.z );
						PS.Play();
					}
				}
			}
		}
	}

	public override void End()
	{
		base.End();
		m_FSM.transform.localEulerAngles = m_OldSquadronEulerAngles;

		m_ToRepair.Repair( Building.REPAIR_VALUE );
	}
}
