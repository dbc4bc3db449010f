/*
 * Handles a squad's death on entry. It frees the squad's case, plays the dead animation and sound,
 * adds the sinking component and fires death particles for elements still alive.
 */
using UnityEngine;

public class SquadronStateDeath : State<Squadron>
{	
	public override void Start()
	{
		base.Start();
		m_FSM.UnlinkCase();
		m_FSM.ChangeAnimationState( Squadron.eAnimationType.Dead );
		m_FSM.gameObject.AddComponent<SquadronDeathComponent>();
		SoundManager.Instance.PlayOneShotSFX(m_FSM.Sounds.Dead, m_FSM.transform.position);
		if( m_FSM.SquadronElements != null )
		{
			foreach( Squadron.SquadronParticleElement Element in m_FSM.SquadronElements )
			{
				if( Element.IsDead == false )
				{
					if( Element.ParticlesDeath != null )
					{
						foreach ( ParticleSystem PS in Element.ParticlesDeath )
						{
							PS.transform.position = new Vector3( Element.ObjectGO.transform.position.x, PS.transform.position.y, Element.ObjectGO.transform.position.z );
							PS.Play();
						}
					}			
				}
			}
		}

		// The squad's Cost moves between the scores. If it is the current player's squad, that
		// player loses Cost and the opponent gains it; otherwise the reverse.
		if( GameManager.Instance.CurrentPlayer.Side == m_FSM.Informations.Country )
		{
			GameManager.Instance.CurrentPlayer.ChangeScore( -m_FSM.Skills.Cost );
			GameManager.Instance.OpponentPlayer.ChangeScore( m_FSM.Skills.Cost );
		}
		else
		{
			GameManager.Instance.CurrentPlayer.ChangeScore( m_FSM.Skills.Cost );
			GameManager.Instance.OpponentPlayer.ChangeScore( -m_FSM.Skills.Cost );
		}

		Debug.Log( m_FSM.name + " just died!!!" );
	}
}
