/*
 * Moves a list of squadrons one at a time, sending each to the reachable tile with the highest
 * score. Setup copies and sorts the list, and leaves for the wait state when the opponent has no
 * headquarters. MoveSquadron recomputes pathfinding, scores each allowed tile with
 * ComputeNodeScore and starts a coroutine that blocks the next squadron for MOVEMENT_DELAY
 * seconds. OnEndMove turns the arrived squadron toward adjacent enemies and counts it. When all
 * are counted, or the headquarters falls, Update moves to the attack state or waits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BrainStateMove_v1 : State<Brain>
{
	const int		MIN_STRENGTH_TO_HEAL = 2;
	const float		MOVEMENT_DELAY = 0.4f;

	List<Squadron>	m_ActiveSquadrons;
	int				m_CurrentSquadron;
	int				m_MovedSquadrons;
	bool			m_WillAttackAfter;
	/// <summary>
	/// Held false by WaitForNextSquadronToMove during the delay; Update only moves squadrons or
	/// ends the phase while it is true.
	/// </summary>
	bool			m_CanNextSquadronMove = true;

	bool			DEBUG_AllTheWay = true;
	Vector2			DEBUG_SrollPos = Vector2.zero;
	/// <summary>
	/// Index in m_ActiveSquadrons whose paths DEBUG_GUI draws; -1 shows nothing.
	/// </summary>
	int				DEBUG_ShowCurrentUnit = -1;
	int				DEBUG_SelectedNode = -1;
	/// <summary>
	/// Parallel lists rebuilt by MoveSquadron for each squadron, holding the position and score
	/// trace of every scored tile at the same index.
	/// </summary>
	List<Vector3>	DEBUG_ReachableNodesPos = new List<Vector3>();
	List<string>	DEBUG_ReachableNodes = new List<string>();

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

	/// <summary>
	/// Sorts ascending by current strength, then by total action points; e.g. (strength 4, points
	/// 1), (2, 3), (2, 1) sort as (2, 1), (2, 3), (4, 1).
	/// </summary>
	static int SortByHealthAndActionPoints(Squadron a, Squadron b)
	{
		if (a.CurrentStrength == b.CurrentStrength)
			return a.TotalActionPoints.CompareTo(b.TotalActionPoints);
		return a.CurrentStrength.CompareTo(b.CurrentStrength);
	}

	public void					Setup(bool _WillAttackAfter, List<Squadron> _MovingSquadrons)
	{
		m_ActiveSquadrons = new List<Squadron>(_MovingSquadrons);
		m_ActiveSquadrons.Sort(SortByHealthAndActionPoints);
		m_CurrentSquadron = 0;
		m_MovedSquadrons = 0;
		m_WillAttackAfter = _WillAttackAfter;
		if (BuildingsManager.Instance.HasHeadquarters(m_FSM.LinkedPlayer.OpponentSide) == false)
			m_FSM.ChangeState<DefaultStateWait<Brain>>();
	}

	void						OnEndMove(Squadron _EndMoveSquadron)
	{
		_EndMoveSquadron.ClearPathfinding();

		// Rotate the squadron so it has 2 direction facing another enemy squadron
		if (_EndMoveSquadron.LinkedCase != null)
		{
			// One counter per direction; an enemy in direction i adds one to i and to its two
			// neighbours, (i + 5) and (i + 1) modulo the count.
			int		[] CaseValues = new int[_EndMoveSquadron.LinkedCase.SurroundingCases.Length];
		
			for (int i = 0; i < CaseValues.Length; ++i)
				CaseValues[i] = 0;

			for (int i = 0; i < CaseValues.Length; ++i)
			{
				Case	arroundingCase = _EndMoveSquadron.LinkedCase.SurroundingCases[HexagonHelper.GetRotationToSideOrReverse(i)];
				if (arroundingCase.LinkedSquadron != null && arroundingCase.LinkedSquadron.Informations.Country != _EndMoveSquadron.Informations.Country)
				{
					CaseValues[(i + 5) % CaseValues.Length]++;
					CaseValues[i]++;
					CaseValues[(i + 1) % CaseValues.Length]++;
				}
			}

			int		bestIndex = -1;
			int		bestValue = -1;
			for (int i = 0; i < CaseValues.Length; ++i)
			{
				// A direction wins with the highest count above 1, or with a count of 1 only when
				// both of its neighbours hold 1; ties keep the lower index. A single enemy at i
				// leaves 1 at i and at its two neighbours, and only i passes, so the squadron
				// faces it.
				if (CaseValues[i] > 0 && (bestIndex == -1 || CaseValues[i] > bestValue) && (CaseValues[i] > 1 || (CaseValues[(i+5) % CaseValues.Length] == 1 && CaseValues[(i + 1) % CaseValues.Length] == 1)))
				{
					bestIndex = i;
					bestValue = CaseValues[i];
				}
			}

			if (bestIndex != -1)
			{
				// HexagonHelper turns the direction index into a yaw angle; with no qualifying
				// direction the rotation is left unchanged.
				Vector3		euler = new Vector3(0, HexagonHelper.ComputeRotationFromTiled(bestIndex), 0);
				_EndMoveSquadron.transform.localEulerAngles = euler;
			}
		}

		++m_MovedSquadrons;
	}

	/// <summary>
	/// Adds integer terms for one reachable tile and returns the sum, writing each step to _DEBUG
	/// as text.
	/// </summary>
	int							ComputeNodeScore(Squadron _CurrentSquadron, SquadronPathNode _CurrentNode, out string _DEBUG)
	{
		int		score = 0;
		_DEBUG = string.Empty + _CurrentNode.NodeCase;

		// Staying put costs one point, so an otherwise equal tile elsewhere wins.
		if (_CurrentSquadron.LinkedCase == _CurrentNode.NodeCase)
		{
			--score;
			_DEBUG += "\nCurrent Case : " + score;
		}

		score += _CurrentNode.NodeCase.GroundAttackModifier;
		score += _CurrentNode.NodeCase.GroundDefenseModifier;
		_DEBUG += "\nModifier : " + _CurrentNode.NodeCase.GroundAttackModifier + "/" + _CurrentNode.NodeCase.GroundDefenseModifier + " : " + score;

		Building	nodeCaseBuilding = _CurrentNode.NodeCase.GetComponent<Building>();
		if (nodeCaseBuilding != null)
		{
			_DEBUG += "\n\nBuilding";
			if (nodeCaseBuilding.InstInformations.IsOwned == true && nodeCaseBuilding.InstInformations.Owner == _CurrentSquadron.Informations.Country)
			{
				// A full allied building gives -200 and a free one gives five times the missing
				// strength, e.g. full strength 10 with 6 left gives +20. An unowned or not alive
				// building gives +50, and an alive enemy building gives nothing.
				if (nodeCaseBuilding.IsFull == true)
				{
					score -= 200;
					_DEBUG += "\nFull -200 : " + score;
				}
				else
				{
					score += (_CurrentSquadron.Skills.Strength - _CurrentSquadron.CurrentStrength) * 5;
					_DEBUG += "\nNot Full " + (_CurrentSquadron.Skills.Strength - _CurrentSquadron.CurrentStrength) * 5 + " : " + score;
				}
			}
			else if (nodeCaseBuilding.InstInformations.IsOwned == false || nodeCaseBuilding.IsAlive == false)
			{
				score += 50;
				_DEBUG += "\nCapture 50 : " + score;
			}
		}
		else
		{
			_DEBUG += "\n\nCase";

			// On an open tile each adjacent enemy squadron subtracts 10.
			foreach (Case surroundingCase in _CurrentNode.NodeCase.SurroundingCases)
			{
				_DEBUG += "\nSurrounding Case " + surroundingCase;
				if (surroundingCase.LinkedSquadron != null && surroundingCase.LinkedSquadron.Informations.Country != _CurrentSquadron.Informations.Country)
				{
					score -= 10;
					_DEBUG += "\nEnemy Arround -" + 10 + " : " + score;
				}
			}
		}

		List<GameObject>	squadronObjectList = SquadronsManager.Instance.GetSquadronsReachable(_CurrentSquadron, _CurrentNode.NodeCase);
		foreach (GameObject currGObject in squadronObjectList)
		{
			Squadron	currSquadron = currGObject.GetComponent<Squadron>();

			_DEBUG += "\n\nAttackable " + currSquadron;
			// Each enemy squadron attackable from the tile gets a base of 10, plus 5 per allied
			// neighbour of it that sits earlier in m_ActiveSquadrons and was already handled,
			// scaled by the strength ratio: 2 such allies give 20, and strength 6 against 4 adds
			// 30.
			int		alliesValue = 10;
			foreach (Case surroundingCase in currSquadron.LinkedCase.SurroundingCases)
			{
				_DEBUG += "\nSurrounding Case " + surroundingCase;
				if (surroundingCase.LinkedSquadron != null && surroundingCase.LinkedSquadron.Informations.Country == _CurrentSquadron.Informations.Country)
				{
					int		indexAssailingSquadron = m_ActiveSquadrons.IndexOf(surroundingCase.LinkedSquadron);
					if (indexAssailingSquadron != -1 && indexAssailingSquadron < m_CurrentSquadron)
					{
						alliesValue += 5;
						_DEBUG += "\nMoved squadron " + 5;
					}
				}
			}
			score += (int)((float)alliesValue * _CurrentSquadron.CurrentStrength / currSquadron.CurrentStrength);
			_DEBUG += "\nAttackable " + (float)(_CurrentSquadron.CurrentStrength) / currSquadron.CurrentStrength + " Allies " + alliesValue + " => " + ((int)((float)alliesValue * _CurrentSquadron.CurrentStrength / currSquadron.CurrentStrength)) + " : " + score;

			// The yaw from the tile toward the target is subtracted from the target's own yaw and
			// wrapped into 0 to 359; a result under 90 or over 270 adds 15, e.g. 10 minus 350
			// gives -340, which wraps to 20.
			Quaternion	currRotation = Quaternion.LookRotation(currSquadron.transform.position - _CurrentNode.NodeCase.transform.position);
			int			movingRotationToSquadron = Mathf.RoundToInt(currSquadron.transform.localEulerAngles.y - currRotation.eulerAngles.y);
			if (movingRotationToSquadron < 0)
				movingRotationToSquadron += 360;
			if (movingRotationToSquadron > 270 || movingRotationToSquadron < 90)
			{
				score += 15;
				_DEBUG += "\nBehind Attackable " + 15 + " : " + score;
			}
		}

		// Each building reachable from the tile adds 10, and each case from GetCasesReachable adds
		// 2.
		List<GameObject>	buildingObjectList = SquadronsManager.Instance.GetBuildingsReachable(_CurrentSquadron, _CurrentNode.NodeCase);
		score += buildingObjectList.Count * 10;
		_DEBUG += "\n\nAttackable/Repairable Building *10 " + buildingObjectList.Count * 10 + " : " + score;


		List<GameObject>	caseObjectList = SquadronsManager.Instance.GetCasesReachable(_CurrentSquadron, _CurrentNode.NodeCase);
		score += caseObjectList.Count * 2;
		_DEBUG += "\n\nDig *2 " + caseObjectList.Count * 2 + " : " + score;

		// This hex distance both adds to and divides each path term below.
		int		nbMoves = HexagonHelper.GetDistance(_CurrentSquadron.LinkedCase, _CurrentNode.NodeCase);
		_DEBUG += "\n\nDistance to case " + nbMoves;

		// Each precomputed path end adds a term: twice pathNode.NumMoves over targetNode.NumMoves,
		// times pathNode.NumMoves squared over the tile's distance from the path, with that
		// distance floored at 1.
		foreach (AIPathNode targetNode in m_FSM.SquadronEndNodes[_CurrentSquadron])
		{
			_DEBUG += "\n\n*** Check " + targetNode.NodeCase + " G " + targetNode.G;
			Building	targetBuilding = targetNode.NodeCase.GetComponent<Building>();

			AIPathNode	pathNode;
			float		pathDistFromNode = targetNode.GetCaseDistanceFromPath(_CurrentNode.NodeCase, out pathNode);
			if (pathDistFromNode < 1.0f)
			{
				pathDistFromNode = 1.0f;
				_DEBUG += "\nOn Path";
			}
			_DEBUG += "\nDistance " + pathDistFromNode + " G " + pathNode.G + " Moves " + pathNode.NumMoves;

			float		bestResults = (2.0f * pathNode.NumMoves / targetNode.NumMoves);
			_DEBUG += "\nClose to the end ? " + bestResults / 2.0f + " => " + bestResults;

			bestResults = bestResults * (pathNode.NumMoves * pathNode.NumMoves / pathDistFromNode);
			_DEBUG += "\nBase NumMoves² " + pathNode.NumMoves * pathNode.NumMoves + " * Dist => " + pathNode.NumMoves * pathNode.NumMoves / pathDistFromNode + " ==>> " + bestResults;
			// An unowned target multiplies by 1.5 times full strength, an own building by the
			// missing strength (0 at full strength), and an enemy one by current strength.
			if (targetBuilding.InstInformations.IsOwned == false)
			{
				bestResults *= _CurrentSquadron.Skills.Strength * 1.5f;
				_DEBUG += "\nCapture " + _CurrentSquadron.Skills.Strength + " * 1.5 => " + 1.5f * _CurrentSquadron.Skills.Strength + " ==>> " + bestResults;
			}
			else if (targetBuilding.InstInformations.Owner == _CurrentSquadron.Informations.Country)
			{
				bestResults *= (_CurrentSquadron.Skills.Strength - _CurrentSquadron.CurrentStrength) * 1.0f;
				_DEBUG += "\nFriend " + (_CurrentSquadron.Skills.Strength - _CurrentSquadron.CurrentStrength) + " * 1 => " + 1.0f * (_CurrentSquadron.Skills.Strength - _CurrentSquadron.CurrentStrength) + " ==>> " + bestResults;
			}
			else
			{
				bestResults *= _CurrentSquadron.CurrentStrength * 1.0f;
				_DEBUG += "\nEnemy " + _CurrentSquadron.CurrentStrength + " * 1 => " + 1.0f * _CurrentSquadron.CurrentStrength + " ==>> " + bestResults;
			}

			// E.g. 12 at distance 4 gives modifier 8 and divider 2, adding (12 + 8) / 2 = 10; at
			// distance 0 or 1 the divider stays 1, and results below 1 get no distance bonus.
			float	distModifier = (bestResults < 1 ? 0 : nbMoves * 2.0f);
			float	divider = (nbMoves <= 1 ? 1.0f : nbMoves / 2.0f);
			score += (int)((bestResults + distModifier) / divider);
			_DEBUG += "\nDist " + nbMoves + " Mod " + distModifier + " / " + divider + " c/2 " + nbMoves / 2 + " => " + ((int)((bestResults + distModifier) / divider)) + " : " + score;
		}

		// The score leads the trace, followed by a space, which DEBUG_GUI uses to cut button
		// labels.
		_DEBUG = score + " " + _DEBUG;
		return score;
	}

	bool						MoveSquadron(Squadron _CurrentSquadron)
	{
		int						bestMovingNodeIndex = -1;
		int						bestResults = -1;
		List<SquadronPathNode>	tiledNodeList = null;
		if (_CurrentSquadron.LinkedCase != null)
		{
			_CurrentSquadron.StartPathfinding();
			// Pathfinding is recomputed on every call, so scores use the board as it is after
			// earlier moves.
			m_FSM.ComputePathfindingForSquadron(_CurrentSquadron);

			tiledNodeList = _CurrentSquadron.GetReachableNodes();
			DEBUG_ReachableNodesPos.Clear();
			DEBUG_ReachableNodes.Clear();

			for (int i = 0; i < tiledNodeList.Count; ++i)
			{
				// With an attack to follow, only tiles from which the squadron can still attack
				// are scored.
				if (m_WillAttackAfter == false || _CurrentSquadron.CanMoveAndAttackFromNode(tiledNodeList[i]) == true)
				{
					string		nodeDebug;
					int			nodeScore = ComputeNodeScore(_CurrentSquadron, tiledNodeList[i], out nodeDebug);
					DEBUG_ReachableNodesPos.Add(tiledNodeList[i].NodeCase.transform.position);
					DEBUG_ReachableNodes.Add(nodeDebug);

					if (bestMovingNodeIndex == -1 || nodeScore > bestResults)
					{
						bestMovingNodeIndex = i;
						bestResults = nodeScore;
					}
				}
			}
		}

		// A best score of 0 or less counts as no move, and the caller then counts the squadron as
		// done.
		if (bestMovingNodeIndex != -1 && bestResults > 0 && _CurrentSquadron.Move(tiledNodeList[bestMovingNodeIndex], OnEndMove) == true)
		{
			Debug.Log(_CurrentSquadron + " moved to " + tiledNodeList[bestMovingNodeIndex].NodeCase);
			// m_FSM hosts the coroutine, which keeps m_CanNextSquadronMove false for
			// MOVEMENT_DELAY seconds.
			m_FSM.StartCoroutine(WaitForNextSquadronToMove());
			return true;
		}

		Debug.Log(_CurrentSquadron + " couldn't move anywhere!");
		return false;
	}

	IEnumerator					WaitForNextSquadronToMove()
	{
		m_CanNextSquadronMove = false;

		yield return new WaitForSeconds(MOVEMENT_DELAY);

		m_CanNextSquadronMove = true;
	}

	public override void		Update()
	{
		base.Update();

		bool	enemyHQCaptured = !BuildingsManager.Instance.HasHeadquarters(m_FSM.LinkedPlayer.OpponentSide);
		// Ending waits for the delay after the last move to elapse; a captured headquarters ends
		// the phase even with squadrons left.
		if (m_CanNextSquadronMove == true && (enemyHQCaptured == true || m_MovedSquadrons >= m_ActiveSquadrons.Count))
		{
			if (enemyHQCaptured == true)
				m_FSM.ChangeState<DefaultStateWait<Brain>>();
			else if (m_WillAttackAfter)
				m_FSM.ChangeState<BrainStateAttack_v1>().Setup(m_ActiveSquadrons);
			else
				m_FSM.ChangeState<DefaultStateWait<Brain>>();
			return;
		}

		// DEBUG
		if (DEBUG_AllTheWay == true || DEBUG_ShowCurrentUnit == -1)
		{
			// Unless DEBUG_AllTheWay is set, a set DEBUG_ShowCurrentUnit pauses the loop after each
			// moved squadron until the debug GUI clears it.
			while (m_CanNextSquadronMove == true && m_CurrentSquadron < m_ActiveSquadrons.Count)
			{
				Squadron	currentSquadron = m_ActiveSquadrons[m_CurrentSquadron];
				if (currentSquadron.IsSelectable == true)
				{
					if (m_WillAttackAfter == false || currentSquadron.Skills.CanMoveAndAttack == true)
					{
						if (MoveSquadron(currentSquadron) == false)
						{
							currentSquadron.ClearPathfinding();
							m_MovedSquadrons++;
						}
						DEBUG_ShowCurrentUnit = m_CurrentSquadron;
					}
					else
						m_MovedSquadrons++;
					++m_CurrentSquadron;
				}
				else
					m_ActiveSquadrons.RemoveAt(m_CurrentSquadron);

				currentSquadron.ReenterGarrison();
			}
		}
	}

	/// <summary>
	/// Uses immediate-mode GUI, so it must be called while Unity processes GUI events. It draws the
	/// current squadron's path G values in red from each end back through ParentNode, then one
	/// button per scored tile labelled with its score; clicking a button shows that tile's full
	/// trace. NEXT clears the pause, and END sets DEBUG_AllTheWay.
	/// </summary>
	public void					DEBUG_GUI()
	{
		if (DEBUG_AllTheWay == true)
		{
			DEBUG_ShowCurrentUnit = -1;
			return;
		}

		if (DEBUG_ShowCurrentUnit != -1)
		{
			foreach (AIPathNode TargetNode in m_FSM.SquadronEndNodes[m_ActiveSquadrons[DEBUG_ShowCurrentUnit]])
			{
				GUI.color = new Color(1, 0, 0, 1);
				for (AIPathNode	aiNode = TargetNode; aiNode != null; aiNode = aiNode.ParentNode)
				{
					Vector3		screenPos = Camera.main.WorldToScreenPoint(aiNode.NodeCase.transform.position);
					// GUI rectangles measure y from the top while screen points measure from the
					// bottom, hence the flip.
					GUI.Button(new Rect(screenPos.x - 15, Camera.main.pixelHeight - screenPos.y - 20, 30, 20), string.Empty + aiNode.G);
				}
			}

			GUI.color = Color.white;
			for (int j = 0; j < DEBUG_ReachableNodes.Count; ++j)
			{
				Vector3		screenPos = Camera.main.WorldToScreenPoint(DEBUG_ReachableNodesPos[j]);
				if (GUI.Button(new Rect(screenPos.x - 15, Camera.main.pixelHeight - screenPos.y - 10, 30, 20), DEBUG_ReachableNodes[j].Substring(0, DEBUG_ReachableNodes[j].IndexOf(" "))))
				{
					DEBUG_SelectedNode = j;
					Debug.Log(DEBUG_ReachableNodes[DEBUG_SelectedNode]);
				}
			}

			if (DEBUG_SelectedNode != -1)
			{
				// Each trace line gets 20 pixels of scroll content height.
				int		nodeLines = DEBUG_ReachableNodes[DEBUG_SelectedNode].Split( new char[]{'\n'} ).Length;

				DEBUG_SrollPos = GUI.BeginScrollView(new Rect(10, Camera.main.pixelHeight - 120, Camera.main.pixelWidth - 20, 100), DEBUG_SrollPos, new Rect(0, 0, Camera.main.pixelWidth - 20, nodeLines * 20));
				GUI.Label(new Rect(0, 0, Camera.main.pixelWidth - 20, nodeLines * 20), DEBUG_ReachableNodes[DEBUG_SelectedNode]);
				GUI.EndScrollView();
			}

			if (GUI.Button(new Rect(10, 150, 50, 20), "NEXT"))
			{
				DEBUG_ShowCurrentUnit = -1;
				DEBUG_SelectedNode = -1;
			}
		}

		if (GUI.Button(new Rect(10, 180, 50, 20), "END"))
		{
			DEBUG_AllTheWay = true;
		}
	}
}
