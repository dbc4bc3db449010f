/*
 * Builds, for one squadron, a tree of SquadronPathNode objects rooted at its current case, so
 * callers can ask whether a case lies in it. Setup must run first to link the squadron.
 * ComputeAllPaths then clears the tree and calls FindPath on the origin and on each in-map
 * position produced by the HexagonHelper loop. FindPath links each case with its six neighbours
 * and attaches nodes to the tree through ConnectParent. Nodes not yet connected are kept in
 * m_Interconnections, so later visits reuse the same instances.
 */
using System.Collections.Generic;

public class SquadronPathfinding
{
	private Squadron	m_LinkedSquadron;
	private bool		m_IsAirSquadron;
	/// <summary>
	/// Nodes linked to each other but not yet attached to the tree; FindExistingPathNode searches
	/// them before searching the tree.
	/// </summary>
	private List<SquadronPathNode>	m_Interconnections = new List<SquadronPathNode>();

	// index [row parity] [direction] [x increment, z increment]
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

	public SquadronPathNode	StartNode { get; private set; }
	public bool				PathComputed { get; private set; }

	public void		Setup(Squadron _ToLink)
	{
		m_LinkedSquadron = _ToLink;
		// Air squadrons treat every case as costing 1.
		m_IsAirSquadron = m_LinkedSquadron.Informations.MovementType == Squadron.eMovementType.Air;
	}

	public void		Clear()
	{
		// The start node is reused across recomputations, and its children are cleared rather than
		// the node being replaced. If the squadron has no case, the previous setup of the start
		// node is kept.
		if (StartNode == null)
			StartNode = new SquadronPathNode();
		if (m_LinkedSquadron.LinkedCase != null)
			StartNode.Setup(m_LinkedSquadron, m_LinkedSquadron.LinkedCase, 0);
		StartNode.ChildrenNode.Clear();
		m_Interconnections.Clear();
		PathComputed = false;
	}

	public bool		IsCaseInPath(Case _Case)
	{
		// Searches only the tree under StartNode, so interconnected nodes that never got a parent
		// count as outside it.
		return StartNode.GetChildrenNodeFromCase(_Case) != null;
	}

	private void	CheckFindPath(int _PosX, int _PosZ)
	{
		if (_PosX >= 0 && _PosX < Map.Instance.SizeX &&
			_PosZ >= 0 && _PosZ < Map.Instance.SizeZ)
			FindPath(_PosX, _PosZ, m_LinkedSquadron.Informations.MovementType);
	}

	public void		ComputeAllPaths()
	{
		Clear();

		int	X, Z;
		StartNode.NodeCase.GetTiledPositionFromName(out X, out Z);

		FindPath(X, Z, m_LinkedSquadron.Informations.MovementType);

		// Passes the current action points as the extent of the loop; CheckFindPath drops
		// positions outside the map.
		HexagonHelper.HexagonLoopAroundPositionInsideOutside(X, Z, m_LinkedSquadron.CurrentActionPoints, CheckFindPath);

		PathComputed = true;
	}

	private SquadronPathNode	FindExistingPathNode(int _PosX, int _PosZ)
	{
		for (int i = 0; i < m_Interconnections.Count; ++i)
			if (m_Interconnections[i].PosX == _PosX && m_Interconnections[i].PosZ == _PosZ)
				return m_Interconnections[i];

		return StartNode.GetChildrenNodeFromPos(_PosX, _PosZ);
	}

	private void	FindPath(int _PosX, int _PosZ,
		Squadron.eMovementType _MoveType)
	{
		Case	CheckCase = Map.Instance.MappedCases[_PosX, _PosZ];

		//If no case
		if (CheckCase == null)
			return;

		int	x, z;
		if (CheckCase.Type == Case.eType.Custom)
		{
			CheckCase.GetTiledPositionFromName(out x, out z);
			// A Custom case is processed only at the cell that matches its own tiled position;
			// other cells mapped to the same case are skipped.
			if (x != _PosX || z != _PosZ)
				return;
		}

		SquadronPathNode	CurrentNode;

		// If is the origin
		if (CheckCase == StartNode.NodeCase)
			CurrentNode = StartNode;
		else
		{
			// Check if already element
			CurrentNode = FindExistingPathNode(_PosX, _PosZ);

			// If not found, create new pathnode
			if (CurrentNode == null)
			{
				CurrentNode = new SquadronPathNode();
				CurrentNode.Setup(m_LinkedSquadron, CheckCase,
					m_IsAirSquadron ? 1 : CheckCase.MoveModifier);
			}
		}

		// Stop checking if not walkable
		if (CurrentNode.IsWalkable || CurrentNode.IsReachable || CurrentNode == StartNode)
		{
			int		OriginIndex = _PosX;
			int		OppositIndex = _PosZ;
			int		OddState = OppositIndex % 2;

			//For every neighbour
			for (int i = 0; i < 6; i++)
			{
				int	X = OriginIndex + s_Neighbours[OddState, i, 0];
				int	Z = OppositIndex + s_Neighbours[OddState, i, 1];

				//Check if neighbour exists
				if (X >= 0 && X < Map.Instance.SizeX &&
					Z >= 0 && Z < Map.Instance.SizeZ)
				{
					Case				NeighbourCase = Map.Instance.MappedCases[X, Z];
					// Existing nodes are accepted without further checks. New nodes need a case,
					// the Custom anchor and Building test, and must be reachable or walkable.
					SquadronPathNode	NeighboursNode = FindExistingPathNode(X, Z);
					bool				CorrectCase = false;

					if (NeighboursNode == null)
					{
						if (NeighbourCase != null)
						{
							NeighboursNode = new SquadronPathNode();
							if (NeighbourCase.Type == Case.eType.Custom)
							{
								NeighbourCase.GetTiledPositionFromName(out x, out z);
								CorrectCase = x == X && z == Z &&
									NeighbourCase.GetComponent<Building>() != null;
							}
							else
								CorrectCase = true;

							if (CorrectCase)
								NeighboursNode.Setup(m_LinkedSquadron, NeighbourCase,
									m_IsAirSquadron ? 1 : NeighbourCase.MoveModifier);
							CorrectCase = CorrectCase && (NeighboursNode.IsReachable || NeighboursNode.IsWalkable);
						}
						else
							NeighbourCase = null;
					}
					else
						CorrectCase = true;

					// If neighbour passes check
					if (NeighboursNode != null && CorrectCase)
					{
						CurrentNode.AddNeighbourIfReachable(i, NeighboursNode);

						// When current is already in the tree, it adopts the neighbour if that
						// neighbour is orphaned or the route through current is shorter. For
						// example, current at 3, neighbour modifier 2 and neighbour at 6 give 6 >
						// 5, so the neighbour is reparented.
						if (CurrentNode == StartNode ||
							CurrentNode.ParentNode != null)
						{
							if (NeighboursNode != CurrentNode.ParentNode &&
								NeighboursNode != StartNode &&
								(NeighboursNode.ParentNode == null ||
								NeighboursNode.DistanceToStart > CurrentNode.DistanceToStart + NeighboursNode.MoveModifier))
							{
								NeighboursNode.ConnectParent(CurrentNode, true);
							}
						}
						else if (NeighboursNode == StartNode ||
							NeighboursNode.ParentNode != null)
						{
							// Current is orphaned but the neighbour is in the tree, so current is
							// hung under the neighbour.
							CurrentNode.ConnectParent(NeighboursNode, true);
						}
						else
						{
							// Neither node is in the tree yet, so they are linked both ways and
							// recorded, so that FindExistingPathNode returns these same instances
							// later.
							CurrentNode.Interconnect(NeighboursNode);
							NeighboursNode.Interconnect(CurrentNode);

							if (!m_Interconnections.Contains(CurrentNode))
								m_Interconnections.Add(CurrentNode);
							if (!m_Interconnections.Contains(NeighboursNode))
								m_Interconnections.Add(NeighboursNode);
						}
					}
                }
			}
		}
	}
}
