/*
 * Runs one element's part of an attack. Setup arms a shot countdown and a hit countdown and
 * enables the component, and Update counts both down. When the shot time expires, a dying element
 * falls, sounds and plays death particles, then disables itself. A living element plays shot
 * particles and sound, and HIT_TIME later a hit sound on the opponent before disabling.
 */
using UnityEngine;

public class SquadronAttackComponent : MonoBehaviour
{
	const float HIT_TIME = 0.2f;

	bool m_IsDead = false;

	float m_ShootTimer = 0.0f;
	float m_HitTimer = 0.0f;

	Squadron m_ParentSquadron = null;
	Squadron.SquadronParticleElement m_Element = null;
	GameObject m_Opponent = null;

	public float Setup( Squadron _Parent, GameObject _Opponent, Squadron.SquadronParticleElement _LinkedElement, bool _IsDead )
	{
		float RANDOM_RANGE = 0.6f;
		m_IsDead = _IsDead;
		// Shot delay is StartAttack plus a value from 0 to 1.2, so StartAttack 1.0 gives 1.0 to
		// 2.2 seconds. The caller uses the returned delay to time the opponent's particles.
		m_ShootTimer = _Parent.Skills.StartAttack + RANDOM_RANGE + Random.Range( -RANDOM_RANGE, RANDOM_RANGE );
		m_HitTimer = m_ShootTimer + HIT_TIME;
		m_ParentSquadron = _Parent;
		m_Opponent = _Opponent;
		m_Element = _LinkedElement;
		enabled = true;
		return m_ShootTimer;
	}

	void Update () 
	{
		m_ShootTimer -= Time.deltaTime;
		m_HitTimer -= Time.deltaTime;

		if( m_Element.ObjectAnimator != null )
		{
			m_Element.ObjectAnimator.SetFloat( "ShootTime", m_ShootTimer );
		}

		if( m_ShootTimer <= 0.0f )
		{
			// Pushing the timer far out keeps the shot from repeating in the frames before the hit
			// disables the component.
			m_ShootTimer = 3.50f;
			if( m_IsDead )
			{
				if ( m_Element.ObjectAnimator != null )
				{
					m_Element.ObjectAnimator.SetInteger( "State", (int)Squadron.eAnimationType.Fall );
					gameObject.AddComponent<SquadronDeathComponent>();
				}
				SoundManager.Instance.PlayOneShotSFX(m_ParentSquadron.Sounds.Dead, m_ParentSquadron.transform.position);
				if( m_Element.ParticlesDeath != null )
				{
					foreach ( ParticleSystem PS in m_Element.ParticlesDeath )
					{
						PS.transform.position = new Vector3( m_Element.ObjectGO.transform.position.x, PS.transform.position.y, m_Element.ObjectGO.transform.position.z );
						PS.Play();
					}
				}
				enabled = false;
			}
			else
			{
				if( m_Element.ParticlesAlly != null )
				{
					foreach ( ParticleSystem PS in m_Element.ParticlesAlly )
					{
						PS.transform.position = m_Element.BoneTransform.position;
						PS.Play();
					}
				}
				SoundManager.Instance.PlayOneShotSFX(m_ParentSquadron.Sounds.Shoot, m_Element.BoneTransform.position);
			}
		}

		if( m_IsDead == false && m_HitTimer <= 0.0f )
		{
			m_HitTimer = 3.50f;
			SoundManager.Instance.PlayOneShotSFX(m_ParentSquadron.Sounds.Hit, m_Opponent.transform.position);
			enabled = false;
		}
	}
}
