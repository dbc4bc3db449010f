/*
 * Handles the production phase. Start takes a copy of the player's squadrons as the moving list
 * and fetches the player's buildings. A single Update sorts the producible unit prototypes and,
 * for each building that can produce and passes a roughly 30% random roll, orders units. Only
 * combat types with a ground range above zero, a name without "Train" and fewer than two existing
 * units are ordered. Each building then heals its hurt squadrons and exits the rest into the
 * moving list. The machine switches to the move state with that list, or to the wait state if the
 * list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class BrainStateBuilding : State<Brain>
{
	private const float					RANDOM_PRODUCE = 0.7f;
	private const int					MAX_UNIT_TO_HAVE = 2;

	private	List<Building>				m_CurrentPlayerBuildings; // for the current player's side...
	/// <summary>
	/// Replaced in Start by a copy of the player's current squadrons.
	/// </summary>
	private	List<Squadron>				m_MovingSquadron = new List<Squadron>();

	public override void Start()
	{
		base.Start();
		m_MovingSquadron = new List<Squadron>(SquadronsManager.Instance.GetSquadronsFromCountry(m_FSM.LinkedPlayer.Side));
		m_CurrentPlayerBuildings = BuildingsManager.Instance.GetBuildingsFromCountry(m_FSM.LinkedPlayer.Side);

		Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " Start Building");
	}

	public override void End()
	{
		base.End();

		Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " End Building");
	}

	/// <summary>
	/// Orders higher cost first, then higher armor, e.g. cost 10 armor 2, then cost 10 armor 1,
	/// then cost 5.
	/// </summary>
	private static int SortByPriceAndArmor(Squadron a, Squadron b)
	{
		if (a.Skills.Cost == b.Skills.Cost)
		{
			if (a.Skills.Armor == b.Skills.Armor)
				return (0);
			return (a.Skills.Armor > b.Skills.Armor) ? -1 : 1;
		}
		return (a.Skills.Cost > b.Skills.Cost) ? -1 : 1;
	}


	public override void Update()
	{
		base.Update();

		//=================
		// building creation

		Dictionary<Squadron.eType, GameObject>	producibleUnits = BuildingsManager.Instance.GetProducibleUnits(m_FSM.LinkedPlayer.Side);

		List<Squadron>	desiredSortedUnits = new List<Squadron>();
		foreach (KeyValuePair<Squadron.eType, GameObject> item in producibleUnits)
		{
			desiredSortedUnits.Add(item.Value.GetComponent<Squadron>());
		}
		desiredSortedUnits.Sort(SortByPriceAndArmor);


		// Reused for every building and cleared at the top of each pass.
		List<Squadron> exitingSquadrons = new List<Squadron>();
		foreach (Building currentBuilding in m_CurrentPlayerBuildings)
		{
			//++ CREATING
			exitingSquadrons.Clear();
			if (currentBuilding.CanProduce() == true && Random.Range(0.0f, 1.0f) >= RANDOM_PRODUCE)
			{
				// Counts are rebuilt for each building that produces.
				List<Squadron> currentSqList = SquadronsManager.Instance.GetSquadronsFromCountry(m_FSM.LinkedPlayer.Side);

				Dictionary<Squadron.eType, int> squadTypeDict = new Dictionary<Squadron.eType, int>();
				foreach (Squadron currSquad in currentSqList)
				{
					if (squadTypeDict.ContainsKey(currSquad.Informations.Type))
						squadTypeDict[currSquad.Informations.Type]++;
					else
						squadTypeDict.Add(currSquad.Informations.Type, 1);
				}

				// The dictionary has one prototype per type, so each type is tried at most once
				// per building, the most expensive first.
				foreach (Squadron s in desiredSortedUnits)
				{
					// A type with 2 units is not produced again.
					if (squadTypeDict.ContainsKey(s.Informations.Type) == false || squadTypeDict[s.Informations.Type] < MAX_UNIT_TO_HAVE)
					{
						if (s.Skills.CombatSquad == true && s.Skills.GroundMaxRange > 0 && s.name.Contains("Train") == false && currentBuilding.ProduceUnit(s.Informations.Type) == true)
						{
							// Counting the new unit right away keeps one pass within the cap, e.g.
							// a type at 1 is produced once, reaches 2 and is not ordered again.
							if (squadTypeDict.ContainsKey(s.Informations.Type))
								squadTypeDict[s.Informations.Type]++;
							else
								squadTypeDict.Add(s.Informations.Type, 1);
						}
					}
				}
			}

			//++ Heal the not moving ones
			foreach (Squadron currSquad in currentBuilding)
			{
				// Hurt squadrons stay inside to heal, and only healthy ones are collected to
				// leave.
				if (currSquad.IsHurt == true)
				{
					currSquad.HealSquadron();
				}
				else
					exitingSquadrons.Add(currSquad);
			}
			//++ MOVING
			foreach (Squadron currSquad in exitingSquadrons)
			{
				// The list starts with all of the player's squadrons, so the Contains check keeps
				// a squadron from being added twice.
				if (currentBuilding.ExitUnit(currSquad, true) && m_MovingSquadron.Contains(currSquad) == false)
					m_MovingSquadron.Add(currSquad);
			}
		}
		//			CHANGE STATE

		if (m_MovingSquadron.Count > 0)
			m_FSM.ChangeState<BrainStateMove>().Setup(false, m_MovingSquadron);
		else // No squad to move
			m_FSM.ChangeState<DefaultStateWait<Brain>>();
	}
}
