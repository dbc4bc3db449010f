/*
 * Runs the brain's building phase with capped, randomized production. Start collects the side's
 * squadrons and buildings. Update then handles each building in turn: it may produce combat units,
 * heals hurt garrisoned squadrons and releases unhurt ones into the move list. At the end, that
 * list goes to BrainStateMove_v3 with no attack afterwards, or the state switches to waiting when
 * the list is empty. For each building, production happens before garrison handling.
 */
using UnityEngine;
using System.Collections.Generic;

public class BrainStateBuilding_v3 : State<Brain>
{
	#region Class Management

	public BrainStateBuilding_v3() { }

	#endregion

	#region State Management

	public override void Start()
	{
		// Always call super.Start() first to create the animator component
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

	#endregion

	private List<Building> m_CurrentPlayerBuildings;
    private List<Squadron> m_MovingSquadron = new List<Squadron>();
    /// <summary>
    /// A building produces in an Update only when a draw from Random.Range(0f, 1f) is at least this
    /// value, which is roughly 30 percent of the time.
    /// </summary>
    private const float RANDOM_PRODUCE = 0.7f;
    /// <summary>
    /// A type is produced while its count is below this value, so up to 2 per type can end up
    /// existing.
    /// </summary>
    private const int MAX_UNIT_TO_HAVE = 2;

    /// <summary>
    /// Sorts by descending cost, then descending armor, so the costliest types are tried first and
    /// the best armored wins among equal costs. Equal pairs compare as 0.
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

            // Every building draws its own random value, so several buildings, or none, may
            // produce in one Update.
            if (PlayerBuilding.CanProduce() && Random.Range(0f, 1f) >= RANDOM_PRODUCE)
            {
                // Get Nb of each Unit 

                List<Squadron> Squadrons = SquadronsManager.Instance.GetSquadronsFromCountry(m_FSM.LinkedPlayer.Side);
                // Counts are rebuilt from the side's current squadrons for each producing
                // building. Example: two of type A and one of type B give A 2 and B 1, so with
                // MAX_UNIT_TO_HAVE at 2 only B and types absent from the map stay eligible.
                Dictionary<Squadron.eType, int> NumSquadrons = new Dictionary<Squadron.eType, int>();

                foreach (Squadron SquadronInFSM in Squadrons)
                {
                    if (NumSquadrons.ContainsKey(SquadronInFSM.Informations.Type))
                    {
                        NumSquadrons[SquadronInFSM.Informations.Type]++;
                    }
                    else
                    {
                        NumSquadrons.Add(SquadronInFSM.Informations.Type, 1);
                    }
                }

                foreach (Squadron BestSquadron in SortedSquadron)
                {
                    if (!NumSquadrons.ContainsKey(BestSquadron.Informations.Type)
                        || NumSquadrons[BestSquadron.Informations.Type] < MAX_UNIT_TO_HAVE)
                    {
                        // Only combat squads with a ground range above zero qualify, and
                        // prototypes whose name contains "Train" are skipped. ProduceUnit comes
                        // last in the condition, so it is called only for types that pass every
                        // other check.
                        if (BestSquadron.Skills.CombatSquad && BestSquadron.Skills.GroundMaxRange > 0
                            && !BestSquadron.name.Contains("Train") && PlayerBuilding.ProduceUnit(BestSquadron.Informations.Type))
                        {
                            // The count is raised only when ProduceUnit reports success.
                            if (NumSquadrons.ContainsKey(BestSquadron.Informations.Type))
                            {
                                NumSquadrons[BestSquadron.Informations.Type]++;
                            }
                            else
                            {
                                NumSquadrons.Add(BestSquadron.Informations.Type, 1);
                            }
                        }
                    }
                }
            }

            // Hurt squadrons are healed and kept in the garrison. Unhurt ones are collected here
            // and released in the next loop, after this enumeration ends.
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

            foreach (Squadron SquadronInGarrison in SquadronInGarrisons)
            {
                // A released squadron already in the move list, such as one gathered in Start, is
                // not added twice.
                if (PlayerBuilding.ExitUnit(SquadronInGarrison, true) && !m_MovingSquadron.Contains(SquadronInGarrison))
                {
                    m_MovingSquadron.Add(SquadronInGarrison);
                }
            }
        }

        // This is reached at the end of every Update, so the state is always left after a single
        // pass.
        if (m_MovingSquadron.Count > 0)
        {
            m_FSM.ChangeState<BrainStateMove_v3>().Setup(false, m_MovingSquadron);
        }
        else
        {
            m_FSM.ChangeState<DefaultStateWait<Brain>>();
        }
    }
}
