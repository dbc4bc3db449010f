/*
 * Handles garrisons and production for the brain's player. Start snapshots the player's squadrons
 * and buildings. Update heals hurt squadrons inside each building, ejects the others, and has each
 * building that can produce queue every producible unit type, most expensive first. The snapshot
 * plus the ejected squadrons then go to the move state, or the machine waits when that list is
 * empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class BrainStateBuilding_v1 : State<Brain>
{
	List<Building>	m_CurrentPlayerBuildings = null;
	List<Squadron>	m_MovingSquadron = new List<Squadron>();

	public override void		Start()
	{
		base.Start();
		
		m_MovingSquadron = new List<Squadron>(SquadronsManager.Instance.GetSquadronsFromCountry(m_FSM.LinkedPlayer.Side));
		m_CurrentPlayerBuildings = BuildingsManager.Instance.GetBuildingsFromCountry(m_FSM.LinkedPlayer.Side);

		Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " Start Building");
	}

	public override void		End()
	{
		base.End();
		Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " End Building");
	}

	/// <summary>
	/// Sorts descending by cost, then by armor; e.g. (cost 3, armor 2), (5, 1), (5, 4) sort as (5,
	/// 4), (5, 1), (3, 2).
	/// </summary>
	static int SortByPriceAndArmor(Squadron a, Squadron b)
	{
		if (a.Skills.Cost == b.Skills.Cost)
		{
			if (a.Skills.Armor == b.Skills.Armor)
				return 0;
			return a.Skills.Armor > b.Skills.Armor ? -1 : 1;
		}

		return a.Skills.Cost > b.Skills.Cost ? -1 : 1;
	}

	public override void		Update()
	{
		base.Update();

		Dictionary<Squadron.eType, GameObject>	unitList = BuildingsManager.Instance.GetProducibleUnits(m_FSM.LinkedPlayer.Side);
		List<Squadron>							unitSquadronList = new List<Squadron>();

		foreach (KeyValuePair<Squadron.eType, GameObject> unit in unitList)
			unitSquadronList.Add(unit.Value.GetComponent<Squadron>());
		unitSquadronList.Sort(SortByPriceAndArmor);

		List<Squadron>							buildingEjectedList = new List<Squadron>();

		foreach (Building building in m_CurrentPlayerBuildings)
		{
			buildingEjectedList.Clear();
			foreach (Squadron residentSquadron in building)
			{
				if (residentSquadron.IsHurt == true)
					residentSquadron.HealSquadron();
				else
					buildingEjectedList.Add(residentSquadron);
			}
			// Exits happen in a second pass, after the enumeration of the residents has finished;
			// only squadrons that actually left and are not already in the list are added.
			foreach (Squadron residentSquadron in buildingEjectedList)
			{
				if (building.ExitUnit(residentSquadron, true) == true && m_MovingSquadron.Contains(residentSquadron) == false)
					m_MovingSquadron.Add(residentSquadron);
			}

			if (building.CanProduce() == true)
			{
				foreach (Squadron producibleSquadron in unitSquadronList)
					building.ProduceUnit(producibleSquadron.Informations.Type);
			}
		}

		if (m_MovingSquadron.Count > 0)
			m_FSM.ChangeState<BrainStateMove_v1>().Setup(false, m_MovingSquadron);
		else
			m_FSM.ChangeState<DefaultStateWait<Brain>>();
	}
}
