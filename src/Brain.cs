/*
 * Runs the AI for one player as a state machine. FirstSetup links the player and builds an
 * influence map. It also collects every Building in the scene and stores, for each selectable
 * squadron, the pathfinding end nodes toward those buildings, then parks the machine in the wait
 * state. StartThinking rebuilds the influence map and hands all of the player's squadrons to the
 * move state. IsThinking is true in any state other than the wait state. FirstSetup must run
 * first, since m_GameBuildings and InfluenceMapping are null until then.
 */
using UnityEngine;

using System.Collections.Generic;

public class Brain : FSM<Brain>
{
	public const float					MAX_INFLUENCE			= 6.0f;

	public					GamePlayer	LinkedPlayer			{ get; private set; }
	public					Dictionary<Squadron, List<AIPathNode>>	SquadronEndNodes		{ get; private set; }

	public					InfluenceMap	InfluenceMapping	{ get; private set; }

	public					bool		IsThinking				{ get { return IsInState<DefaultStateWait<Brain>>() == false; } }

	private AIPathfinding m_Pathfinding = new AIPathfinding();
	private Building[] m_GameBuildings = null;

	private void Awake()
	{
		SquadronEndNodes = new Dictionary<Squadron, List<AIPathNode>>();
	}

	public void ComputePathfindingForSquadron( Squadron _CurrentSquadron )
	{
		List<AIPathNode> myNodeList = new List<AIPathNode>();
		foreach (Building currBuilding in m_GameBuildings)
		{
			// The result is read back from m_Pathfinding.EndNode, so a building with no end node
			// is skipped and the list can be shorter than the building count.
			m_Pathfinding.FindPath(_CurrentSquadron, currBuilding.GetComponent<Case>());
			if (m_Pathfinding.EndNode != null)
				myNodeList.Add(m_Pathfinding.EndNode);
		}
		// Update SquadronEndNodes
		if (SquadronEndNodes.ContainsKey(_CurrentSquadron))
			SquadronEndNodes[_CurrentSquadron] = myNodeList;
		else
			SquadronEndNodes.Add(_CurrentSquadron, myNodeList);
	}

	public void	FirstSetup( GamePlayer _LinkedPlayer )
	{
		LinkedPlayer = _LinkedPlayer;

		InfluenceMapping = new InfluenceMap(MAX_INFLUENCE);

		List<Squadron> playerSquadList = SquadronsManager.Instance.GetSquadronsFromCountry(LinkedPlayer.Side);

		m_GameBuildings = FindObjectsOfType<Building>();

		// Path Finding - Init
		foreach (Squadron currSquad in playerSquadList)
		{
			// consider the squadron only if not currently carried by a TransporterUnit
			if (currSquad.IsSelectable == false)
				continue;

			// Results are keyed by squadron, so calling this again for the same squadron replaces
			// its earlier node list.
			ComputePathfindingForSquadron(currSquad);
		}

		this.ChangeState<DefaultStateWait<Brain>>();
	}

	public void	StartThinking()
	{
		InfluenceMapping.CreateMap();

		// Create new Map where each cell creates influence

		this.ChangeState<BrainStateMove>().Setup(true, SquadronsManager.Instance.GetSquadronsFromCountry(LinkedPlayer.Side));
	}
}
