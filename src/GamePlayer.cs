/*
 * Holds one player's name, side, score and resources, and adds an AI Brain component to
 * GameManager's object when the player is computer-controlled. It also counts squadrons moving and
 * notes whether one is attacking; every change re-checks whether GameManager's player buttons are
 * enabled, which happens only when none is moving and none attacking.
 */
using UnityEngine;

public class GamePlayer : ISaveInfo< GamePlayerSave >{

	public GamePlayer( int _BaseScore ) { Score = _BaseScore; Resources = 0; }

	public string				Name { get; private set; }
	public Squadron.eCountry	Side { get; private set; }
	public Squadron.eCountry	OpponentSide { get; private set; }
	public Brain				ComputerBrain { get; private set; }

	public bool					HasRemainingSquadron { get; set; }
	public bool					HasHeadquarters { get; set; }

	public int					Score { get; private set; }
	public int					Resources { get; private set; }
 
	public void Setup( string _Name, Squadron.eCountry _Side, Squadron.eCountry _OpponentSide, bool _IsAI )
	{
		Name = _Name;
		Side = _Side;
		OpponentSide = _OpponentSide;

		HasRemainingSquadron = true;
		HasHeadquarters = true;

		if( _IsAI )
		{
			ComputerBrain = GameManager.Instance.gameObject.AddComponent<Brain>();
		}
		else
		{
			ComputerBrain = null;
		}
	}

	/// <summary>
	/// Only score and resources are restored; name, side and brain come from Setup.
	/// </summary>
	public void Load( GamePlayerSave _PlayerSave )
	{
		Score = _PlayerSave.Score;
		Resources = _PlayerSave.Resources;
	}

	public void ChangeScore( int _NumChange ) { Score += _NumChange; }

	public void ChangeResources( int _NumChange )
	{
		Resources += _NumChange;
		// Resources floor at 0, so 10 minus 15 leaves 0.
		if( Resources < 0 )
			Resources = 0;
	}

	int		m_SquadronMoving = 0;
	bool	m_SquadronAttacking = false;

	void SetupNextTurn()
	{
		GameManager.Instance.EnablePlayerButtons( m_SquadronMoving <= 0 && !m_SquadronAttacking );
	}

	public void AddSquadronMoving()
	{
		m_SquadronMoving++;

		SetupNextTurn();
	}
	
	public void EndSquadronMoving()
	{
		m_SquadronMoving--;

		// Floored at 0 so an extra end call cannot leave the count negative.
		if( m_SquadronMoving <= 0 )
		{
			m_SquadronMoving = 0;
		}

		SetupNextTurn();
	}
	
	public void StartSquadronAttacking()
	{
		m_SquadronAttacking = true;

		SetupNextTurn();
	}
	
	public void EndSquadronAttacking()
	{
		m_SquadronAttacking = false;

		SetupNextTurn();
	}
}
