/*
 * Moves a list of squadrons one after another, waiting MOVEMENT_DELAY seconds after each
 * successful move. Setup copies the list and locates the opponent's headquarters cell and grid
 * position. For each squadron, SelectMovingNode picks one of the brain's precomputed path ends,
 * and MoveSquadron picks the reachable tile nearest that path. OnEndMove, failed moves and skipped
 * squadrons all raise m_SquadronsMoved; once it reaches the list size, Update switches to the
 * attack state, or to waiting if no attack follows or the headquarters is gone.
 */
using UnityEngine;
using System.Collections.Generic;

public class BrainStateMove_v0 : State<Brain>
{
	/// <summary>
	/// A squadron above this current strength heads for the headquarters, and one at or below it
	/// looks for an allied building; e.g. strength 3 goes for the headquarters, strength 2 seeks a
	/// building.
	/// </summary>
	const int		MIN_STRENGTH_TO_HEAL = 2;
	const float		MOVEMENT_DELAY = 0.4f;

	/// <summary>
	/// Both stay -1 when Setup finds no headquarters.
	/// </summary>
	int				m_EnemyHQPosX = -1;
	int				m_EnemyHQPosZ = -1;
	Case			m_EnemyHQCase;
	bool			m_EnemyHQCaptured;

	List<Squadron>	m_MovingSquadrons;
	int				m_CurrentSquadron;
	int				m_SquadronsMoved;
	/// <summary>
	/// Seconds before the next squadron may start; MoveSquadron resets it and Update counts it down
	/// by the frame time.
	/// </summary>
	float			m_NextSquadronMovement;
	bool			m_WillAttackAfter;

	public override void		Start()
	{
		base.Start();
		Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " Start Moving");
	}

	public override void		End()
	{
		base.End();
		Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " End Moving");
	}

	public void					Setup(bool _WillAttackAfter, List<Squadron> _MovingSquadrons)
	{
		Building	hq = BuildingsManager.Instance.GetHeadquarters(m_FSM.LinkedPlayer.OpponentSide);
		if (hq != null)
		{
			m_EnemyHQCase = hq.GetComponent<Case>();
			HexagonHelper.ComputePositionFromGlobal(hq.transform.position, out m_EnemyHQPosX, out m_EnemyHQPosZ);
		}

		m_MovingSquadrons = new List<Squadron>(_MovingSquadrons);
		m_CurrentSquadron = 0;
		m_SquadronsMoved = 0;
		m_WillAttackAfter = _WillAttackAfter;

		// A missing headquarters counts as already captured and ends the state at once.
		m_EnemyHQCaptured = hq == null;

		if (m_EnemyHQCaptured == true)
			m_FSM.ChangeState<DefaultStateWait<Brain>>();
	}

	void						OnEndMove(Squadron _EndMoveSquadron)
	{
		_EndMoveSquadron.ClearPathfinding();

		++m_SquadronsMoved;
	}

	AIPathNode					SelectMovingNode(Squadron _CurrentSquadron, out AIPathNode _CurrentAINode)
	{
		bool		canAttack = _CurrentSquadron.CurrentStrength > MIN_STRENGTH_TO_HEAL;
		AIPathNode	bestAINode = null;
		int			bestNbMoves = -1;
		AIPathNode	tmpAINode = null;
		AIPathNode	enemyHQAINode = null;
		_CurrentAINode = null;

		foreach (AIPathNode node in m_FSM.SquadronEndNodes[_CurrentSquadron])
		{
			if (m_EnemyHQCase == node.NodeCase)
				enemyHQAINode = node;

			// A strong squadron returns the headquarters end node the moment it is met, with
			// _CurrentAINode set to that path's node nearest the squadron's cell.
			if (canAttack == true)
			{
				if (enemyHQAINode != null)
				{
					Debug.Log(_CurrentSquadron + " found EnemyHQ, going for it!");
					node.GetCaseDistanceFromPath(_CurrentSquadron.LinkedCase, out _CurrentAINode);
					return node;
				}
			}
			else
			{
				// A weak squadron keeps the owned, alive, not full building whose end node is the
				// fewest hex steps from its path point nearest the squadron.
				Building	tmpBuilding = node.NodeCase.GetComponent<Building>();
				if (tmpBuilding.InstInformations.IsOwned == true && tmpBuilding.InstInformations.Owner == _CurrentSquadron.Informations.Country && tmpBuilding.IsAlive == true && tmpBuilding.IsFull == false)
				{
					node.GetCaseDistanceFromPath(_CurrentSquadron.LinkedCase, out tmpAINode);
					int nbMoves = HexagonHelper.GetDistance(node.PosX, node.PosZ, tmpAINode.PosX, tmpAINode.PosZ);
					if (bestNbMoves == -1 || nbMoves < bestNbMoves)
					{
						Debug.Log(_CurrentSquadron + " found better ally building " + tmpBuilding + " to heal, going for it!");
						bestNbMoves = nbMoves;
						bestAINode = node;
						_CurrentAINode = tmpAINode;
					}
				}
			}
		}

		// With no such building, a weak squadron still falls back to the headquarters node if it
		// was among the end nodes.
		if (bestAINode == null && enemyHQAINode != null)
		{
			bestAINode = enemyHQAINode;
			bestAINode.GetCaseDistanceFromPath(_CurrentSquadron.LinkedCase, out _CurrentAINode);
		}

		return bestAINode;
	}

	bool						MoveSquadron(Squadron _CurrentSquadron)
	{
		int						bestMovingNodeIndex = -1;
		List<SquadronPathNode>	tiledNodeList = null;
		if (_CurrentSquadron.LinkedCase != null)
		{
			_CurrentSquadron.StartPathfinding();
			// End nodes are computed only when missing and are otherwise reused.
			if (m_FSM.SquadronEndNodes.ContainsKey(_CurrentSquadron) == false)
				m_FSM.ComputePathfindingForSquadron(_CurrentSquadron);

			AIPathNode	currentAINode;
			AIPathNode	bestAINode = SelectMovingNode(_CurrentSquadron, out currentAINode);

			if (bestAINode != null)
			{
				Debug.Log(_CurrentSquadron + " chose to move toward " + bestAINode.NodeCase);

				AIPathNode	bestMovingAINode = null;
				int			bestMovingAINodeNbMoves = -1;

				bool		isNotEnemyHQ = bestAINode.NodeCase != m_EnemyHQCase;

				if (bestAINode != null)
				{
					int			squadronPosX, squadronPosZ;
					HexagonHelper.ComputePositionFromGlobal(_CurrentSquadron.transform.position, out squadronPosX, out squadronPosZ);
					int			squadronDistToHQ = HexagonHelper.GetDistance(m_EnemyHQPosX, m_EnemyHQPosZ, squadronPosX, squadronPosZ);

					tiledNodeList = _CurrentSquadron.GetReachableNodes();
					for (int i = 0; i < tiledNodeList.Count; ++i)
					{
						AIPathNode	closestAINode;
						int			nbMove = bestAINode.GetCaseDistanceFromPath(tiledNodeList[i], out closestAINode);

						// A tile qualifies only while the squadron is off the headquarters
						// position and the tile's nearest path point has a G no lower than the
						// squadron's own; among those, the fewest moves to the path win and ties
						// go to the higher G.
						if ((squadronDistToHQ > 0 && closestAINode.G >= currentAINode.G) &&
							(bestMovingNodeIndex == -1 || nbMove < bestMovingAINodeNbMoves || (bestMovingAINodeNbMoves == nbMove && closestAINode.G > bestMovingAINode.G))
						    )
						{
							// Heading for the headquarters with an attack to follow also requires
							// that the squadron can attack after moving to this tile.
							if (m_WillAttackAfter == false || isNotEnemyHQ == true || _CurrentSquadron.CanMoveAndAttackFromNode(tiledNodeList[i]) == true)
							{
								bestMovingNodeIndex = i;
								bestMovingAINodeNbMoves = nbMove;
								bestMovingAINode = closestAINode;
							}
						}
					}
				}
			}
		}

		if (bestMovingNodeIndex == -1 || _CurrentSquadron.Move(tiledNodeList[bestMovingNodeIndex], OnEndMove) == false)
		{
			Debug.Log(_CurrentSquadron + " couldn't move anywhere!");
			return false;
		}

		Debug.Log(_CurrentSquadron + " moved to " + tiledNodeList[bestMovingNodeIndex].NodeCase);

		m_NextSquadronMovement = MOVEMENT_DELAY;

		return true;
	}

	public override void		Update()
	{
		base.Update();

		m_NextSquadronMovement -= Time.deltaTime;

		if (m_SquadronsMoved >= m_MovingSquadrons.Count)
		{
			m_EnemyHQCaptured = !BuildingsManager.Instance.HasHeadquarters(m_FSM.LinkedPlayer.OpponentSide);
			if (m_EnemyHQCaptured == true)
				m_FSM.ChangeState<DefaultStateWait<Brain>>();
			else if (m_WillAttackAfter)
				m_FSM.ChangeState<BrainStateAttack_v0>().Setup(m_MovingSquadrons);
			else
				m_FSM.ChangeState<DefaultStateWait<Brain>>();
			return;
		}

		// Failed or skipped squadrons leave the delay expired, so several can be handled in one
		// frame.
		while (m_NextSquadronMovement <= 0.0f && m_CurrentSquadron < m_MovingSquadrons.Count)
		{
			Squadron	currentSquadron = m_MovingSquadrons[m_CurrentSquadron];
			if (currentSquadron.IsSelectable == true)
			{
				// When an attack follows, squadrons that cannot move and attack in one turn are
				// counted as done without moving.
				if (m_WillAttackAfter == false || currentSquadron.Skills.CanMoveAndAttack == true)
				{
					if (MoveSquadron(currentSquadron) == false)
					{
						currentSquadron.ClearPathfinding();
						m_SquadronsMoved++;
					}
				}
				else
					m_SquadronsMoved++;
				++m_CurrentSquadron;
			}
			else
				m_MovingSquadrons.RemoveAt(m_CurrentSquadron);

			currentSquadron.ReenterGarrison();
		}
	}
}
