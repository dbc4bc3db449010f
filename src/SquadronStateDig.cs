/*
 * Makes a squad dig or fill a trench on a case. Setup saves the facing and turns toward the case,
 * and Start begins the dig animation. Update fires particles, digs once, then ends through
 * EndAttack. End restores the facing and rebuilds the map's case data.
 */
using UnityEngine;

public class SquadronStateDig : State<Squadron>
{
	Vector3 m_OldSquadronEulerAngles;
	Case m_TargetCase = null;
	bool m_PlayParticles = false;
	bool m_Dug = false;

	public void Setup( Case _TargetCase )
	{
		m_TargetCase = _TargetCase;
		m_OldSquadronEulerAngles = m_FSM.transform.localEulerAngles;

		if( m_FSM.Skills.IsTwoCasesLong == false && m_FSM.Skills.CanRotate == true )
		{
			m_FSM.transform.rotation = Quaternion.LookRotation( m_TargetCase.transform.position - m_FSM.transform.position );
		}
		m_Dug = false;
	}

	public override void Start()
	{
		base.Start();
		m_FSM.ChangeAnimationState( Squadron.eAnimationType.Dig );
		m_PlayParticles = true;
	}

	public override void Update()
	{
		base.Update();

		// Particles play on the first frame, the dig happens at 1.75 s and the state ends at 3.5
		// s. The dig waits until the particle step has cleared m_PlayParticles.
		if( Duration >= 3.5f )
		{
			m_FSM.EndAttack( false, 0 );
		}
		else if( m_PlayParticles == false && m_Dug == false && Duration >= 1.75f )
		{
			m_Dug = true;
			TrenchHelper.DigOrFillOnCase( m_TargetCase );
		}
		else if( m_PlayParticles == true && m_TargetCase != null )
		{
			m_PlayParticles = false;
			if( m_FSM.SquadronElements != null )
			{
				foreach( Squadron.SquadronParticleElement Element in m_FSM.SquadronElements )
				{
					foreach ( ParticleSystem PS in Element.ParticlesAlly )
					{
						PS.transform.position = new Vector3( m_TargetCase.transform.position.x, PS.transform.position.y, m_TargetCase.transform.position.z );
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

		Map.Instance.SetupMappedCases();
	}
}
