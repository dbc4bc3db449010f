/*
 * Two brain states run a simple attack-then-build cycle. The attack state goes through its list
 * and has each selectable squadron attack the enemy headquarters if it can reach it, otherwise the
 * weakest reachable opponent. It waits for each attack's callback before starting the next, then
 * switches to the building state. The building state, in its first Update, heals hurt units in the
 * side's buildings, releases the others, and requests every producible unit type from each
 * building that can produce. It then hands the side's squadrons plus the released units to
 * BrainStateMove_v0 with no attack to follow, or goes to the wait state if there are none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BrainStateAttack_v0 : State<Brain>
{
    private int m_CurrentSquadron;
    private List<Squadron> m_AttackingSquadrons;
    private Building m_EnemyHQ;
    /// <summary>
    /// True between a started attack and OnEndAttack; it holds the loop in Update.
    /// </summary>
    private bool m_IsCurrentSquadronAttacking;

    public BrainStateAttack_v0() { }

    public override void Start()
    {
        base.Start();
        Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " Start Attacking");
    }

    public override void End()
    {
        base.End();
        Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " End Attacking");
    }

    public void Setup(List<Squadron> _AttackingSquadrons)
    {
        // Keeps the caller's list itself, so the RemoveAt calls in Update change it too.
        m_AttackingSquadrons = _AttackingSquadrons;
        m_EnemyHQ = BuildingsManager.Instance.GetHeadquarters(m_FSM.LinkedPlayer.OpponentSide);
    }

    private void OnEndAttack(Squadron _EndAttackSquadron)
    {
        m_IsCurrentSquadronAttacking = false;
    }

    private bool AttackSquadron(Squadron _CurrentSquadron)
    {
        List<GameObject> opponents = SquadronsManager.Instance.GetOpponentsReachable(_CurrentSquadron, null);
        GameObject enemyToAttack = null;
        if (opponents.Count > 0)
        {
            // The enemy headquarters is chosen whenever it is reachable. Otherwise the opponent
            // with the lowest current strength is chosen, squadron or building, and ties keep the
            // first one found.
            if (opponents.Contains(m_EnemyHQ.gameObject))
            {
                enemyToAttack = m_EnemyHQ.gameObject;
            }
            else
            {
                int minStrength = -1;
                foreach (GameObject currentOpponent in opponents)
                {
                    Squadron squadronComponent = currentOpponent.GetComponent<Squadron>();
                    Building buildingComponent = currentOpponent.GetComponent<Building>();
                    if (squadronComponent != null)
                    {
                        if (minStrength == -1 || squadronComponent.CurrentStrength < minStrength)
                        {
                            enemyToAttack = currentOpponent;
                            minStrength = squadronComponent.CurrentStrength;
                        }
                    }
                    else if (buildingComponent != null)
                    {
                        if (minStrength == -1 || buildingComponent.CurrentStrength < minStrength)
                        {
                            enemyToAttack = currentOpponent;
                            minStrength = buildingComponent.CurrentStrength;
                        }
                    }
                }
            }
        }
        if (enemyToAttack != null && _CurrentSquadron.Attack(enemyToAttack, OnEndAttack))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public override void Update()
    {
        base.Update();
        // When an attack doesn't start, the loop continues to the next squadron straight away.
        // Once an attack starts, the loop stops until OnEndAttack clears the flag on a later
        // frame.
        while (m_CurrentSquadron < m_AttackingSquadrons.Count && !m_IsCurrentSquadronAttacking)
        {
            Squadron currentSquadron = m_AttackingSquadrons[m_CurrentSquadron];
            if (currentSquadron.IsSelectable)
            {
                m_IsCurrentSquadronAttacking = AttackSquadron(currentSquadron);
                m_CurrentSquadron++;
            }
            else
            {
                // Unselectable squadrons are removed without advancing the index.
                m_AttackingSquadrons.RemoveAt(m_CurrentSquadron);
            }
        }
        // The flag is clear here only once the list is exhausted, so the building state starts
        // after the last attack ends.
        if (!m_IsCurrentSquadronAttacking)
        {
            m_FSM.ChangeState<BrainStateBuilding_v0>();
        }
    }
}

public class BrainStateBuilding_v0 : State<Brain>
{
    private List<Building> m_CurrentPlayerBuildings;
    private List<Squadron> m_MovingSquadron = new List<Squadron>();

    public BrainStateBuilding_v0() { }

    public override void Start()
    {
        base.Start();
        // Starts from every squadron of the side. Units released from buildings are appended to
        // this list if missing.
        m_MovingSquadron = new List<Squadron>(SquadronsManager.Instance.GetSquadronsFromCountry(m_FSM.LinkedPlayer.Side));
        m_CurrentPlayerBuildings = BuildingsManager.Instance.GetBuildingsFromCountry(m_FSM.LinkedPlayer.Side);
        Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " Start Building");
    }

    public override void End()
    {
        base.End();
        Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " End Building");
    }

    public override void Update()
    {
        base.Update();
        Dictionary<Squadron.eType, GameObject> producibleSquadrons = BuildingsManager.Instance.GetProducibleUnits(m_FSM.LinkedPlayer.Side);
        List<Squadron> exitingSquadrons = new List<Squadron>();
        foreach (Building currentBuilding in m_CurrentPlayerBuildings)
        {
            exitingSquadrons.Clear();
            // Hurt units are healed in place. The others are collected and exited after this loop,
            // so the building isn't changed while it is being enumerated.
            foreach (Squadron unit in currentBuilding)
            {
                if (unit.IsHurt)
                {
                    unit.HealSquadron();
                }
                else
                {
                    exitingSquadrons.Add(unit);
                }
            }
            foreach (Squadron unit in exitingSquadrons)
            {
                // A released unit joins the move list only once, even if it was already added in
                // Start.
                if (currentBuilding.ExitUnit(unit, true) && !m_MovingSquadron.Contains(unit))
                {
                    m_MovingSquadron.Add(unit);
                }
            }
            if (currentBuilding.CanProduce())
            {
                foreach (KeyValuePair<Squadron.eType, GameObject> producibleSquadron in producibleSquadrons)
                {
                    // Every producible type is requested from each building that can produce.
                    currentBuilding.ProduceUnit(producibleSquadron.Key);
                }
            }
        }
        // The state changes on its first Update, so this work runs once per entry.
        if (m_MovingSquadron.Count > 0)
        {
            m_FSM.ChangeState<BrainStateMove_v0>().Setup(false, m_MovingSquadron);
        }
        else
        {
            m_FSM.ChangeState<DefaultStateWait<Brain>>();
        }
    }
}
