/*
 * Runs an A* search over the hexagonal case grid, from a squadron's current case to a target case.
 * FindPath clears both node lists and seeds the open set with a start node. It then keeps taking
 * the first open node after sorting and expands its six neighbours through the row-parity table.
 * Air squadrons cost 1 on every case; other squadrons use each case's MoveModifier. On success
 * EndNode holds the reached node; it stays null when the target is missing or blocked, or when the
 * loop ends without reaching it.
 */
using System;

using System.Collections.Generic;
using System.Linq;

public class AIPathfinding
{
	/// <summary>
	/// Nodes waiting to be expanded; the list is re-sorted with CompareTo before each pick, so
	/// index 0 is the next node taken.
	/// </summary>
	private List<AIPathNode>	m_OpenSet = new List<AIPathNode>();
	private List<AIPathNode>	m_ClosedSet = new List<AIPathNode>();

	public AIPathNode			StartNode { get; private set; }
	public AIPathNode			EndNode { get; private set; }

	// index[row parity][direction][x increment, z increment]
	static int[,,] s_Neighbours =
	{{ // Index 0&2&4
		{ -1,  1 }, // 0
		{ -1,  0 }, // 1
		{ -1, -1 }, // 2
		{  0,  1 }, // 3
		{  1,  0 }, // 4
		{  0, -1 }  // 5
	}, { // Index 1&3&5
		{  0,  1 }, // 0
		{ -1,  0 }, // 1
		{  0, -1 }, // 2
		{  1,  1 }, // 3
		{  1,  0 }, // 4
		{  1, -1 }  // 5
	}};

	//BEGIN ASTAR
	private bool	IsCaseWalkable(Case _CurrentCase, Squadron _CurrentSquadron)
	{
		// A case is walkable when its Type is absent from the squadron's NotAccessible array; an
		// empty array makes every case walkable.
		return !Array.Exists(_CurrentSquadron.Skills.NotAccessible,
			delegate(Case.eType AreaType)
			{
				return AreaType.Equals(_CurrentCase.Type);
			});
	}

	public void		FindPath(Squadron _CurrentSquadron, Case _EndCase)
	{
		bool	ForceMoveModifier = _CurrentSquadron.Informations.MovementType == Squadron.eMovementType.Air;
		EndNode = null;
		m_OpenSet.Clear();
		m_ClosedSet.Clear();

		//Check if not null & check if destination is accessible
		if (_CurrentSquadron.LinkedCase == null || _EndCase == null
			|| !IsCaseWalkable(_EndCase, _CurrentSquadron))
			return;

		StartNode = new AIPathNode();
		StartNode.Setup(null, _CurrentSquadron.LinkedCase, 0);

		AIPathNode	DestinationNode = new AIPathNode();
		// The destination is a separate instance from every node the search creates, so the ==
		// tests against it rely on how AIPathNode compares nodes.
		DestinationNode.Setup(null, _EndCase, ForceMoveModifier ? 1 : _EndCase.MoveModifier);

		m_OpenSet.Add(StartNode);

		//If close enough
		if (StartNode == DestinationNode) return;

		StartNode.ComputeHeuristic(DestinationNode);
		while (m_OpenSet.Count > 0 && !m_ClosedSet.Contains(DestinationNode))
		{
			m_OpenSet.Sort((a, b) => a.CompareTo(b));

			AIPathNode	Current = m_OpenSet[0];
			m_OpenSet.Remove(Current);

			//End
			if (Current == DestinationNode)
			{
				EndNode = Current;
				m_ClosedSet.Add(Current);
				return;
			}

			// Closing the node before its neighbours are expanded means a neighbour that matches
			// it is skipped by the closed-set check below.
			m_ClosedSet.Add(Current);

			int		OriginIndex = Current.PosX;
			int		OppositIndex = Current.PosZ;
			// Row parity picks which half of s_Neighbours applies: at (5,4) direction 0 gives
			// (4,5), at (5,3) it gives (5,4).
			int		OddState = OppositIndex % 2;

			//For every neighbour
			for (int i = 0; i < 6; i++)
			{
				int	X = OriginIndex + s_Neighbours[OddState, i, 0];
				int	Z = OppositIndex + s_Neighbours[OddState, i, 1];

				//Check if neighbour exists
				if (X >= 0 && X < Map.Instance.SizeX && Z >= 0 && Z < Map.Instance.SizeZ)
				{
					Case		NeighbourCase = Map.Instance.MappedCases[X, Z];
					AIPathNode	NeighbourNode = new AIPathNode();
					bool		CorrectCase = false;

					//Check if accessible
					if (NeighbourCase != null && IsCaseWalkable(NeighbourCase, _CurrentSquadron))
					{
						NeighbourNode = new AIPathNode();

						if (NeighbourCase.Type == Case.eType.Custom)
						{
							int	px, pz;
							NeighbourCase.GetTiledPositionFromName(out px, out pz);
							// A Custom case counts only at the grid cell its own tiled position
							// names, and only if it carries a Building, so the same case met at
							// other cells is skipped.
							CorrectCase = px == X && pz == Z &&	NeighbourCase.GetComponent<Building>() != null;
						}
						else
							CorrectCase = true;

						if (CorrectCase)
							NeighbourNode.Setup(Current, NeighbourCase, ForceMoveModifier ? 1 : NeighbourCase.MoveModifier);
					}
					else
						NeighbourCase = null;

					//Continue if not inside closed nodes and is valid node
					if (m_ClosedSet.Contains(NeighbourNode) || NeighbourCase == null || !CorrectCase)
						continue;

					//If close enough
					if (NeighbourNode == DestinationNode)
					{
						// Returns as soon as the destination appears as a neighbour, without
						// queuing it first.
						EndNode = NeighbourNode;
						m_ClosedSet.Add(NeighbourNode);
						return;
					}

					// An open node for the same cell is replaced only when the new route has a
					// smaller G, so each cell keeps a single open entry.
					AIPathNode	Visit = m_OpenSet.Find((node) => node == NeighbourNode);

					if (Visit == null)
					{
						NeighbourNode.ComputeHeuristic(DestinationNode);
						m_OpenSet.Add(NeighbourNode);
					}
					else if (NeighbourNode.G < Visit.G)
					{
						NeighbourNode.ComputeHeuristic(DestinationNode);
						m_OpenSet.Remove(Visit);
						m_OpenSet.Add(NeighbourNode);
					}
				}
            }
		}
	}
	//END ASTAR
}
