/*
 * Runs one squad's side of a fight. SetupAttack checks reach and computes this squad's attack and
 * the opponent's defense from facing, neighbours and distance. SetupDefense turns the opponent's
 * numbers into kills, arms each element's SquadronAttackComponent and faces the target. Update
 * launches impact particles on the opponent and reports to EndAttack after ATTACK_DURATION. End
 * restores facing and credits a squad opponent if this squad died.
 */
using UnityEngine;

public class SquadronStateAttack : State<Squadron>
{
	GameObject m_Opponent = null;

	bool	m_IsAttacking = false;
	int		m_NumKills = 0;
	float	m_OpponentPSLaunchTime = 0.0f;
	bool	m_OpponentPSLaunched = false;

	Vector3 m_OldSquadronEulerAngles;

	public override void Start()
	{
		base.Start();
		GameManager.Instance.CurrentPlayer.StartSquadronAttacking();
	}
	public void SetupAttack( GameObject _Opponent, out int _FinalThisAttack, out int _FinalOpponentDefense )
	{
		m_Opponent = _Opponent;
		m_NumKills = 0;
		// Saved so End can undo the turn made in SetupDefense.
		m_OldSquadronEulerAngles = m_FSM.transform.localEulerAngles;
		_FinalThisAttack = 0;
		_FinalOpponentDefense = 0;

		Building BuildingOpponent = m_Opponent.GetComponent<Building>();
		Squadron SquadOpponent = m_Opponent.GetComponent<Squadron>();
		bool IsAgainstSquadron = ( SquadOpponent != null );

		// Out of reach, both outputs stay 0 and m_IsAttacking is not set here.
		if( ( IsAgainstSquadron == true && SquadronsManager.Instance.IsReachable( m_FSM, SquadOpponent, null ) == true ) ||
			( IsAgainstSquadron == false && SquadronsManager.Instance.IsReachable( m_FSM, BuildingOpponent, null ) == true ) )
		{
			m_IsAttacking = true;
			int BaseAttack = 0;
			bool RangeAttack = false;
			int Distance = 0;
			int Armor = 0;
			Case OpponentCase = null;
			Squadron.eCountry OpponentCountry;

			if( IsAgainstSquadron == true )
			{
				BaseAttack = m_FSM.GetBaseAttackValue( SquadOpponent.Informations.MovementType );
				RangeAttack = SquadronsManager.Instance.GetRangeForAttack( m_FSM, SquadOpponent ) > 1;
				Distance = SquadronsManager.Instance.GetDistanceBetweenFighters( m_FSM, SquadOpponent );
				Armor = SquadOpponent.GetBaseDefenseValue();
				OpponentCase = SquadOpponent.LinkedCase;
				OpponentCountry = SquadOpponent.Informations.Country;
			}
			else
			{
				BaseAttack = m_FSM.GetBaseAttackValue( Squadron.eMovementType.Ground );
				RangeAttack = SquadronsManager.Instance.GetRangeForAttack( m_FSM, BuildingOpponent ) > 1;
				Distance = SquadronsManager.Instance.GetDistanceBetweenFighters( m_FSM, BuildingOpponent );
				Armor = BuildingOpponent.Informations.Armor;
				OpponentCase = BuildingOpponent.GetComponent<Case>();
				OpponentCountry = BuildingOpponent.InstInformations.Owner;
			}

			// -----------------------
			// --- Type Malus / Bonus
			// -----------------------

			// front/flank/rear malus/bonus
			if( IsAgainstSquadron == true )
			{
				Quaternion LookRotationOpponent = Quaternion.LookRotation( m_Opponent.transform.position - m_FSM.transform.position );
				// Zero means the attacker looks the way the target faces, so it strikes from
				// behind. Any result within 90 degrees of that earns REAR_ATTACK_BONUS.
				int AttackAngle = Mathf.RoundToInt( m_Opponent.transform.localEulerAngles.y - LookRotationOpponent.eulerAngles.y );
				if ( AttackAngle < 0 )
				{
					AttackAngle += 360;
				}
				if( AttackAngle > 270 || AttackAngle < 90 )
				{
					BaseAttack += Squadron.REAR_ATTACK_BONUS;
				}
			}

			// friends and enemies around target
			int NumFriends = 0;
			int NumEnemies = 0;
			// Allies of the attacker on the target's neighbouring cases lower its armor, not
			// counting the attacker itself. The target's own allies raise it, but only in melee.
			// Two friends and one enemy with a bonus of 1 give armor -1.
			for( int i = 0; i < (int)HexagonHelper.eMovements.Total; ++i )
			{
				Squadron SquadAround = OpponentCase.SurroundingCases[i].LinkedSquadron;
				if( SquadAround != null )
				{
					if( SquadAround != m_FSM && m_FSM.Informations.Country == SquadAround.Informations.Country )
					{
						++NumFriends;
					}
					else if( RangeAttack == false && SquadAround != SquadOpponent && OpponentCountry == SquadAround.Informations.Country )
					{
						++NumEnemies;
					}
				}
			}
			Armor += ( NumEnemies - NumFriends ) * Squadron.SURROUNDING_ALLIES_BONUS;

			// range malus
			BaseAttack -= ( Distance - 1 ) * Squadron.DISTANCE_PENALTY;

			// ----------------------
			// --- Final calculation
			// ----------------------

			_FinalThisAttack = BaseAttack + Random.Range( 0, Squadron.RANDOM_BONUS );
			// The attack above loses DISTANCE_PENALTY for each case beyond the first, so distance
			// 3 with penalty 2 costs 4. It gains a random int from 0 to RANDOM_BONUS - 1, since
			// Unity's int Range excludes its maximum.
			_FinalOpponentDefense = Armor;
		}
	}

	public void SetupDefense( int _FinalOpponentAttack, int _FinalThisDefense )
	{
		// Attack 10 against defense 4, with Armor 2 and defense bonus 1, gives 1 + 6 / 3 = 3
		// kills. An attack that doesn't exceed the defense kills none.
		int Difference = _FinalOpponentAttack - _FinalThisDefense;
		int CriticalHit = m_FSM.Skills.Armor + m_FSM.CurrentDefenseBonus;
		if( Difference > 0 )
		{
			m_NumKills = 1 + ( Difference / CriticalHit );
		}

		if( m_FSM.SquadronElements != null )
		{
			int NumElementDead = 0;
			// A single element is never marked dead here. Otherwise life already lost plus new
			// kills is divided by each element's share. Strength 12 over 4 elements, with 3 lost
			// and 3 kills, gives 2, so elements 0 and 1 die.
			if( m_FSM.SquadronElements.Length > 1 )
			{
				int LifePerElement = m_FSM.Skills.Strength / m_FSM.SquadronElements.Length;
				int TotalLifeLost = m_FSM.Skills.Strength - m_FSM.CurrentStrength;
				NumElementDead = ( TotalLifeLost + m_NumKills ) / LifePerElement; 
			}

			// Already-dead elements are skipped. The launch time kept is that of the last
			// surviving element armed.
			for( int i = 0; i < m_FSM.SquadronElements.Length; ++i )
			{
				bool IsCurrentInstanceDead = ( i < NumElementDead );
				if( m_FSM.SquadronElements[i].IsDead == false )
				{
					if( IsCurrentInstanceDead == true || m_IsAttacking == true )
					{
						float LaunchTime = m_FSM.SquadronElements[i].SquadronAttackComp.Setup( m_FSM, m_Opponent, m_FSM.SquadronElements[i], IsCurrentInstanceDead );
						if( IsCurrentInstanceDead == false )
						{
							m_OpponentPSLaunchTime = LaunchTime;
						}
					}
				}
			}
		}

		if( m_IsAttacking == true )
		{
			m_FSM.ChangeAnimationState( Squadron.eAnimationType.Fight );

			if( m_FSM.Skills.IsTwoCasesLong == false && m_FSM.Skills.CanRotate == true )
			{
				m_FSM.transform.rotation = Quaternion.LookRotation( m_Opponent.transform.position - m_FSM.transform.position );
			}
		}
	}

	public override void Update()
	{			
		base.Update();

		if( Duration >= Squadron.ATTACK_DURATION )
		{
			m_FSM.EndAttack( m_IsAttacking, m_NumKills );
		}
		else if( m_IsAttacking == true && m_OpponentPSLaunched == false && Duration > m_OpponentPSLaunchTime )
		{
			// Plays once, after a surviving element's shot time. Air effects are used for an air
			// squadron when that set exists. If neither set exists, the flag stays false and this
			// check repeats every frame.
			ParticleSystem[] OpponentPs = null;
			Squadron AirOpponent = m_Opponent.GetComponent<Squadron>();
			if( AirOpponent != null && AirOpponent.Informations.MovementType == Squadron.eMovementType.Air )
			{
				OpponentPs = m_FSM.ParticlesAirOpponent;
			}
			if( OpponentPs == null )
			{
				OpponentPs = m_FSM.ParticlesOpponent;
			}

			if( OpponentPs != null )
			{
				m_OpponentPSLaunched = true;
				foreach( ParticleSystem PS in OpponentPs )
				{
					PS.transform.position = new Vector3( m_Opponent.transform.position.x, PS.transform.position.y, m_Opponent.transform.position.z );
					PS.Play();
				}
			}
		}
	}

	public override void End()
	{
		base.End();
		m_FSM.transform.localEulerAngles = m_OldSquadronEulerAngles;

		// Only a squad opponent is credited; a building target gets nothing.
		if( m_FSM.IsAlive == false )
		{
			Squadron SquadOpponent = m_Opponent.GetComponent<Squadron>();
			if( SquadOpponent != null )
			{
				SquadOpponent.WonAttack();
			}
		}
		GameManager.Instance.CurrentPlayer.EndSquadronAttacking();
	}
}
