/*
 * Runs one attack pass over a list of squadrons. Setup stores the list and looks up the opponent's
 * headquarters. Each Update then walks the list, starting one attack at a time and waiting until
 * the OnEndAttack callback clears the busy flag before it continues. Squadrons that are no longer
 * selectable are dropped in place. When the walk ends with no attack running, the machine switches
 * to the building state.
 */
using UnityEngine;
using System.Collections.Generic;

public class BrainStateAttack_v1 : State<Brain>
{
	int						m_CurrentSquadron;
	List<Squadron>			m_AttackingSquadrons;
	Building				m_EnemyHQ;
	bool					m_IsCurrentSquadronAttacking;

	public override void	Start()
	{
		base.Start();
		Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " Start Attacking");
	}

	public override void	End()
	{
		base.End();
		Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " End Attacking");
	}

	public void				Setup(List<Squadron> _AttackingSquadrons)
	{
		m_AttackingSquadrons = _AttackingSquadrons;
		m_EnemyHQ = BuildingsManager.Instance.GetHeadquarters(m_FSM.LinkedPlayer.OpponentSide);
	}

	void					OnEndAttack(Squadron _EndAttackSquadron)
	{
		m_IsCurrentSquadronAttacking = false;
	}

	bool					AttackSquadron(Squadron _CurrentSquadron)
	{
		List<GameObject>	gObjectList = SquadronsManager.Instance.GetOpponentsReachable(_CurrentSquadron, null);
		GameObject			weakestUnit = null;

		// A reachable enemy headquarters always wins. Otherwise the squadron or building with the
		// lowest current strength is chosen, where -1 means no candidate yet and ties keep the
		// first one seen, e.g. strengths 5, 3, 3 pick the first 3.
		if (gObjectList.Count > 0)
		{
			if (gObjectList.Contains(m_EnemyHQ.gameObject) == true)
				weakestUnit = m_EnemyHQ.gameObject;
			else
			{
				int				strength = -1;
				foreach (GameObject currGObject in gObjectList)
				{
					Squadron	squadron = currGObject.GetComponent<Squadron>();
					Building	building = currGObject.GetComponent<Building>();
					if (squadron != null)
					{
						if (strength == -1 || squadron.CurrentStrength < strength)
						{
							weakestUnit = currGObject;
							strength = squadron.CurrentStrength;
						}
					}
					else if (building != null)
					{
						if (strength == -1 || building.CurrentStrength < strength)
						{
							weakestUnit = currGObject;
							strength = building.CurrentStrength;
						}
					}
				}
			}
		}

		// Returns false when nothing is reachable or Attack refuses, so Update moves straight on
		// to the next squadron in the same frame.
		return weakestUnit != null && _CurrentSquadron.Attack(weakestUnit, OnEndAttack);
	}

	public override void	Update()
	{
		base.Update();

		while (m_CurrentSquadron < m_AttackingSquadrons.Count && m_IsCurrentSquadronAttacking == false)
		{
			Squadron	currentSquadron = m_AttackingSquadrons[m_CurrentSquadron];
			if (currentSquadron.IsSelectable == true)
			{
				m_IsCurrentSquadronAttacking = AttackSquadron(currentSquadron);
				++m_CurrentSquadron;
			}
			else
				m_AttackingSquadrons.RemoveAt(m_CurrentSquadron);
		}

		if (m_IsCurrentSquadronAttacking == false)
			m_FSM.ChangeState<BrainStateBuilding_v1>();
	}
}
