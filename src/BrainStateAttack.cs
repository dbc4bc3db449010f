/*
 * Handles the attack phase of the brain. Setup takes the squadron list and looks up the opponent's
 * headquarters, and it must run before the first Update. Update works through the list one
 * squadron at a time. Once an attack is accepted, it waits across frames until the OnEndAttack
 * callback clears the busy flag. Squadrons that are not selectable are removed from the list. When
 * the list is used up and no attack is pending, the machine switches to the building state.
 */
using System.Collections.Generic;
using UnityEngine;

public class BrainStateAttack : State<Brain>
{
	private int					m_CurrentSquadron			= 0;
	private List<Squadron>		m_AttackingSquadrons		= null;

	private Building			m_EnemyHQ;

	/// <summary>
	/// Set when Attack accepts a target and cleared only by OnEndAttack. While it is true, Update
	/// neither picks a squadron nor changes state.
	/// </summary>
	private	bool				m_IsCurrentSquadronAttacking	= false;

	public override void Start()
	{
		base.Start();

		Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " Start Attacking");
	}

	public override void End()
	{
		base.End();

		Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " End Attacking");
	}

	public void	Setup( List<Squadron> _AttackingSquadrons )
	{
		m_AttackingSquadrons = _AttackingSquadrons;
		m_EnemyHQ = BuildingsManager.Instance.GetHeadquarters(m_FSM.LinkedPlayer.OpponentSide);
	}

	private void	OnEndAttack( Squadron _EndAttackSquadron )
	{
		m_IsCurrentSquadronAttacking = false;
	}

	/// <summary>
	/// The enemy headquarters wins if it is reachable. Otherwise the reachable squadron or building
	/// with the lowest CurrentStrength is picked, e.g. strengths 5, 3, 8 give the 3, and on ties
	/// the first one found stays. Returns true only when a target exists and Attack accepts it.
	/// </summary>
	private	bool	AttackSquadron( Squadron _CurrentSquadron )
	{
		List<GameObject> availableOpponents = SquadronsManager.Instance.GetOpponentsReachable(_CurrentSquadron);
		GameObject bestOppTarget = null;
		if (availableOpponents.Count > 0)
		{
			if (availableOpponents.Contains(m_EnemyHQ.gameObject) == true)
			{
				bestOppTarget = m_EnemyHQ.gameObject;
			}
			else
			{
				// 2nd chance to us gentle Brain => any enemy available
				int opponentStrength = -1;
				foreach (GameObject availOpp in availableOpponents)
				{
					Squadron	opponentSquad = availOpp.GetComponent<Squadron>();
					Building	opponentBuilding = availOpp.GetComponent<Building>();
					if (opponentSquad != null)
					{
						// The value -1 means no candidate has been kept yet, so the first opponent
						// is always taken.
						if (opponentStrength == -1 || opponentSquad.CurrentStrength < opponentStrength)
						{
							bestOppTarget = availOpp;
							opponentStrength = opponentSquad.CurrentStrength;
						}
					}
					else if (opponentBuilding != null)
					{
						if (opponentStrength == -1 || opponentBuilding.CurrentStrength < opponentStrength)
						{
							bestOppTarget = availOpp;
							opponentStrength = opponentBuilding.CurrentStrength;
						}
					}
				}
			}
		}
		if (bestOppTarget != null && _CurrentSquadron.Attack(bestOppTarget, OnEndAttack) == true)
			return true;
		return false;
	}

	public override void Update()
	{
		base.Update();

		// RemoveAt leaves the index unchanged, so it already points at the next squadron.
		while (m_CurrentSquadron < m_AttackingSquadrons.Count && m_IsCurrentSquadronAttacking == false)
		{
			Squadron	currentSquad = m_AttackingSquadrons[m_CurrentSquadron];

			// Consider squadron only if not carried by a TransporterUnit
			if (currentSquad.IsSelectable == true)
			{
				// check later if result of AttackSquadron is true to decide to move to the next squadron on the next frame!
				m_IsCurrentSquadronAttacking = AttackSquadron(currentSquad);
				// The index advances even if the attack fails, so the loop tries the next squadron
				// in the same frame. On success the loop exits and resumes on a later frame after
				// the callback.
				m_CurrentSquadron++;
			}
			// Remove squadron if it's currently on or inside a TransporterUnit
			else
				m_AttackingSquadrons.RemoveAt(m_CurrentSquadron);
		}

		if (m_IsCurrentSquadronAttacking == false)
		{
			// Launch Building Process
			m_FSM.ChangeState<BrainStateBuilding>();
		}
	}
}
