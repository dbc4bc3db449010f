/*
 * Runs the brain's building phase for one player side. Start collects every squadron and building
 * of that side. A single Update then heals or releases garrisoned squadrons and asks each
 * producing building for every producible unit type, costliest first. Finally it hands all
 * squadrons to BrainStateMove_v2 with no attack afterwards, or switches to the wait state when
 * there is nothing to move.
 */
using UnityEngine;
using System.Collections.Generic;

public class BrainStateBuilding_v2 : State<Brain>
{
	#region Class Management

	public BrainStateBuilding_v2() { }

	#endregion

	#region State Management

	public override void Start()
	{
		// Always call super.Start() first to create the animator component
		base.Start();

        // Every squadron of the side starts in the move list; squadrons released from garrisons
        // are added later if missing.
        m_MovingSquadron = new List<Squadron>(SquadronsManager.Instance.GetSquadronsFromCountry(m_FSM.LinkedPlayer.Side));
        m_CurrentPlayerBuildings = BuildingsManager.Instance.GetBuildingsFromCountry(m_FSM.LinkedPlayer.Side);

        Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " Start Building");
    }

	public override void End()
	{
		base.End();
        
        Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " End Building");
    }

	#endregion

	private List<Building> m_CurrentPlayerBuildings;
    private List<Squadron> m_MovingSquadron = new List<Squadron>();

    /// <summary>
    /// Orders by descending Skills.Cost, then descending Skills.Armor. Example: costs 30 and 20 put
    /// the 30 first, equal costs with armor 4 and 2 put the armor 4 first, and equal cost and armor
    /// compare as 0.
    /// </summary>
    private static int SortByPriceAndArmor(Squadron a, Squadron b)
    {
        if (a.Skills.Cost == b.Skills.Cost)
        {
            if (a.Skills.Armor == b.Skills.Armor)
            {
                return 0;
            }
            else
            {
                return (a.Skills.Armor > b.Skills.Armor) ? -1 : 1;
            }
        }
        else
        {
            return (a.Skills.Cost > b.Skills.Cost) ? -1 : 1;
        }
    }

    public override void Update()
	{
		// Always call super.Update() first to let the animator component do its thing
		base.Update();

        // Each dictionary value is a unit prototype whose Squadron component supplies the cost,
        // armor and type used below.
        Dictionary<Squadron.eType, GameObject> ProducibleSquadron = BuildingsManager.Instance.GetProducibleUnits(m_FSM.LinkedPlayer.Side);
        List<Squadron> SortedSquadron = new List<Squadron>();
        foreach (KeyValuePair<Squadron.eType, GameObject> Pair in ProducibleSquadron)
        {
            SortedSquadron.Add(Pair.Value.GetComponent<Squadron>());
        }
        SortedSquadron.Sort(SortByPriceAndArmor);

        List<Squadron> SquadronInGarrisons = new List<Squadron>();
        foreach (Building PlayerBuilding in m_CurrentPlayerBuildings)
        {
            SquadronInGarrisons.Clear();

            // Hurt squadrons are healed and stay inside; only unhurt ones are collected for
            // release.
            foreach (Squadron SquadronInGarrison in PlayerBuilding)
            {
                if (SquadronInGarrison.IsHurt)
                {
                    SquadronInGarrison.HealSquadron();
                }
                else
                {
                    SquadronInGarrisons.Add(SquadronInGarrison);
                }
            }

            // Exits run in a second pass, after enumeration of the building has finished. A
            // released squadron is added only if it is not already in the move list.
            foreach (Squadron SquadronInGarrison in SquadronInGarrisons)
            {
                if (PlayerBuilding.ExitUnit(SquadronInGarrison, true) && !m_MovingSquadron.Contains(SquadronInGarrison))
                {
                    m_MovingSquadron.Add(SquadronInGarrison);
                }
            }

            if (PlayerBuilding.CanProduce())
            {
                // A production request is made for every producible type in sorted order, and the
                // result of ProduceUnit is not checked.
                foreach (Squadron BestSquadron in SortedSquadron)
                {
                    PlayerBuilding.ProduceUnit(BestSquadron.Informations.Type);
                }
            }
        }

        // Update always leaves this state at its end, so the work above runs once per entry.
        if (m_MovingSquadron.Count > 0)
        {
            m_FSM.ChangeState<BrainStateMove_v2>().Setup(false, m_MovingSquadron);
        }
        else
        {
            m_FSM.ChangeState<DefaultStateWait<Brain>>();
        }
    }
}
