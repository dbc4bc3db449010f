/*
 * Runs one AI player's movement phase as a state of the Brain state machine. Setup takes the
 * squadrons to move and sorts them. Update then moves them one at a time, gated by
 * m_CanNextSquadronMove, so that a move finishes or a short delay passes before the next one
 * starts. For each squadron, MoveSquadron runs pathfinding, marks transports as retrieving or
 * leaving, scores every reachable node with ComputeNodeScore and moves to the best node if its
 * score is positive. OnEndMove then turns the squadron toward adjacent enemies and may unload its
 * units back into the queue. When every squadron is done, or the opponent has lost its
 * headquarters, control passes to the attack state or the wait state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BrainStateMove : State<Brain>
{
    /// <summary>
    /// Strength at or below which a squadron counts as damaged. Supply transports look for such
    /// squadrons, a weak squadron scores boarding a supply transport, and a carrier this weak
    /// unloads all its units after moving.
    /// </summary>
    private const int MIN_STRENGTH_TO_HEAL = 2;
    /// <summary>
    /// Seconds that WaitForNextSquadronToMove keeps the gate closed between two squadrons' moves.
    /// </summary>
    private const float MOVEMENT_DELAY = 0.4f;
    /// <summary>
    /// Hex distance within which a non-full own building must lie for a supply transport that stops
    /// retrieving to be marked as leaving.
    /// </summary>
    private const int MIN_DIST_TO_BUILDING = 3;
    /// <summary>
    /// Carried-unit count below which a transport keeps collecting units. It is used both when
    /// classifying transports in MoveSquadron and when scoring their nodes.
    /// </summary>
    private const int MIN_SQUADRONS_TO_CARRY = 4;

    /// <summary>
    /// Gate for the move loop in Update. It is cleared while a move or the delay runs, and set
    /// again when WaitForNextSquadronToMove finishes.
    /// </summary>
    private bool m_CanNextSquadronMove = true;
    /// <summary>
    /// Sorted queue for this phase. Unloaded units are inserted into it, unselectable squadrons are
    /// removed from it, and the attack state receives it at the end.
    /// </summary>
    private List<Squadron> m_ActiveSquadrons;
    /// <summary>
    /// Cursor into m_ActiveSquadrons. It advances only when the squadron at that index stays in the
    /// list.
    /// </summary>
    private int m_CurrentSquadron;
    /// <summary>
    /// Number of squadrons whose turn has ended, whether by finishing a move in OnEndMove, failing
    /// to move, or being skipped. The phase ends once this reaches the queue length.
    /// </summary>
    private int m_MovedSquadrons;
    /// <summary>
    /// When true, moves are limited to nodes from which the squadron can still attack, units unload
    /// on arrival, and the phase hands over to BrainStateAttack.
    /// </summary>
    private bool m_WillAttackAfter;

    /// <summary>
    /// Case of the opponent's headquarters, read only by the transport ship scoring in
    /// ComputeNodeScore.
    /// </summary>
    private Case m_EnemyHQCase;
    /// <summary>
    /// Transports marked by MoveSquadron as collecting units this phase; attack squadrons get a
    /// bonus for boarding them. Both lists are cleared only in Setup, so the marks last for the
    /// whole phase.
    /// </summary>
    private List<Squadron> m_TransportRetrievingUnits = new List<Squadron>();
    /// <summary>
    /// Transports marked as unloading; OnEndMove makes every unit leave them.
    /// </summary>
    private List<Squadron> m_TransportLeavingUnits = new List<Squadron>();

    public BrainStateMove() { }

    public override void Start()
    {
        base.Start();
        Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " Start Moving");
    }

    public override void End()
    {
        base.End();
        Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " End Moving");
    }

    /// <summary>
    /// Comparer used to order the moving squadrons. Squadrons that have a GarrisonLeft set come
    /// first, then transports. Among peers the weakest goes first, and on equal strength the one
    /// with fewer total action points goes first.
    /// </summary>
    private static int SortMovingSquadrons(Squadron a, Squadron b)
    {
        if ((a.GarrisonLeft == null) == (b.GarrisonLeft == null) && a.Skills.TransportSquad == b.Skills.TransportSquad)
        {
            if (a.CurrentStrength == b.CurrentStrength)
            {
                return a.TotalActionPoints.CompareTo(b.TotalActionPoints);
            }
            else
            {
                return a.CurrentStrength.CompareTo(b.CurrentStrength);
            }
        }
        else
        {
            if ((a.GarrisonLeft == null) != (b.GarrisonLeft == null))
            {
                return a.GarrisonLeft != null ? -1 : 1;
            }
            else
            {
                // This branch is reached only when both squadrons have the same GarrisonLeft state
                // but differ in TransportSquad, so the transport is ordered first.
                return a.Skills.TransportSquad ? -1 : 1;
            }
        }
    }

    public void Setup(bool _WillAttackAfter, List<Squadron> _MovingSquadrons)
    {
        // A copy, so the sorting and the later inserts and removals don't change the caller's
        // list.
        m_ActiveSquadrons = new List<Squadron>(_MovingSquadrons);
        m_ActiveSquadrons.Sort(SortMovingSquadrons);
        
        m_CurrentSquadron = 0;
        m_MovedSquadrons = 0;
        m_WillAttackAfter = _WillAttackAfter;
        Building enemyHQ = BuildingsManager.Instance.GetHeadquarters(m_FSM.LinkedPlayer.OpponentSide);
        // With no enemy headquarters found, the brain goes straight to the wait state and
        // m_EnemyHQCase is left as it was.
        if (enemyHQ == null)
        {
            m_FSM.ChangeState<DefaultStateWait<Brain>>();
        }
        else
        {
            m_EnemyHQCase = enemyHQ.GetComponent<Case>();
        }
        // Transport roles are rebuilt each phase as MoveSquadron reaches each transport.
        m_TransportRetrievingUnits.Clear();
        m_TransportLeavingUnits.Clear();
    }
    
    /// <summary>
    /// Callback passed to Squadron.Move and run when a move finishes. It turns the squadron toward
    /// enemies, may unload carried units into the queue, starts the delay in the cases where
    /// MoveSquadron left the gate closed, and counts the squadron as done.
    /// </summary>
    private void OnEndMove(Squadron _EndMoveSquadron)
    {
        _EndMoveSquadron.ClearPathfinding();
        // A squadron without a LinkedCase skips turning and unloading; only the delay is started
        // for it.
        if (_EndMoveSquadron.LinkedCase != null)
        {
            int[] scores_facing = new int[_EndMoveSquadron.LinkedCase.SurroundingCases.Length];
            for (int i = 0; i < scores_facing.Length; ++i)
            {
                scores_facing[i] = 0;
            }
            for (int i = 0; i < scores_facing.Length; ++i)
            {
                // Each enemy found at rotation index i adds one to direction i and to the two
                // directions beside it; with six sides, (i+5)%6 is i-1. For example, a lone enemy
                // at index 2 gives the scores 0,1,1,1,0,0.
                Case currentcase = _EndMoveSquadron.LinkedCase.SurroundingCases[HexagonHelper.GetRotationToSideOrReverse(i)];
                if (currentcase.LinkedSquadron != null && currentcase.LinkedSquadron.Informations.Country != _EndMoveSquadron.Informations.Country)
                {
                    scores_facing[(i+5)%scores_facing.Length]++;
                    scores_facing[i]++;
                    scores_facing[(i + 1) % scores_facing.Length]++;
                }
            }
            int pickedDir = -1;
            int pickedScore = -1;
            for (int i = 0; i < scores_facing.Length; ++i)
            {
                if (_EndMoveSquadron.CanTurnToward(i) && scores_facing[i]>0)
                {
                    // A direction replaces the current pick only with a strictly higher score, so
                    // ties keep the lowest index. It must also have two or more enemies in its
                    // arc, or be flanked by two scores of 1. In the lone-enemy example, direction
                    // 2 (score 1 with neighbours 1 and 1) qualifies while 1 and 3 do not, so the
                    // squadron turns straight at the enemy.
                    if (pickedDir == -1 || scores_facing[i] > pickedScore)
                    {
                        if (scores_facing[i] > 1 || (scores_facing[(i+5)%scores_facing.Length]==1 && scores_facing[(i+1)%scores_facing.Length]==1))
                        {
                            pickedDir = i;
                            pickedScore = scores_facing[i];
                        }
                    }
                }
            }
            // With no qualifying direction, the facing is left unchanged.
            if (pickedDir != -1)
            {
                _EndMoveSquadron.TurnToward(pickedDir);
            }
            // Unloading happens only when an attack follows, and never on Water360 or Deepwater
            // cases.
            if (m_WillAttackAfter && !_EndMoveSquadron.LinkedCase.name.Contains("Water360") && !_EndMoveSquadron.LinkedCase.name.Contains("Deepwater"))
            {
                bool isTransportShip = _EndMoveSquadron.Informations.Type == Squadron.eType.TransportShip;
                // Every unit leaves a carrier that is marked as leaving or has strength 2 or less.
                // Otherwise a transport ship keeps its units, and any other carrier releases only
                // the unhurt ones.
                bool leaveAllUnits = this.m_TransportLeavingUnits.Contains(_EndMoveSquadron) || _EndMoveSquadron.CurrentStrength <= MIN_STRENGTH_TO_HEAL;
                // Units are collected first and exited in a second loop, so the carrier's contents
                // don't change while they are being enumerated.
                List<Squadron> exitingSquadrons = new List<Squadron>();
                foreach (Squadron unit in _EndMoveSquadron)
                {
                    if (leaveAllUnits || (!isTransportShip && !unit.IsHurt))
                    {
                        exitingSquadrons.Add(unit);
                    }
                }
                foreach (Squadron unit in exitingSquadrons)
                {
                    if (_EndMoveSquadron.ExitUnit(unit, true))
                    {
                        // Each released unit is inserted at the cursor rather than appended, and
                        // the longer queue makes the end check in Update wait for it too.
                        // Inserting at the same index puts later units ahead of earlier ones.
                        m_ActiveSquadrons.Insert(m_CurrentSquadron, unit);
                    }
                }
            }
            // MoveSquadron left the gate closed for transports, so their delay starts here.
            if (_EndMoveSquadron.Skills.TransportSquad)
            {
                m_FSM.StartCoroutine(WaitForNextSquadronToMove());
            }
        }
        else
        {
            // A squadron that ends without a case also reopens the gate, after the delay.
            m_FSM.StartCoroutine(WaitForNextSquadronToMove());
        }
        // Successful moves are counted only here; Update counts failed and skipped squadrons
        // itself.
        m_MovedSquadrons++;
    }

    /// <summary>
    /// Scores one reachable node for a squadron, and MoveSquadron picks the highest. Transport
    /// ships, supply transports and all other squadrons each use their own formula. Only relative
    /// values matter, apart from MoveSquadron rejecting any best score of 0 or less.
    /// </summary>
    private int ComputeNodeScore(Squadron _CurrentSquadron, SquadronPathNode _CurrentNode)
    {
        int currentScore = 0;
        if (_CurrentSquadron.Informations.Type == Squadron.eType.TransportShip)
        {
            // TRANSPORT SHIP
            List<Squadron> allSquadrons = SquadronsManager.Instance.GetSquadronsFromCountry(_CurrentSquadron.Informations.Country);
            // Counts the carriable ground combat squadrons, and, among them, those that could
            // reach the node this turn and lie farther from the enemy headquarters than the node
            // does.
            int groundSquadrons = 0;
            int availableGroundSquadrons = 0;
            float enemyHQ_dist = Vector3.Distance(m_EnemyHQCase.transform.position, _CurrentNode.NodeCase.transform.position);
            Vector3 clusteringVector = Vector3.zero;
            // Unit direction from the ship's case to the node being scored.
            Vector3 moveTowardEnemyHQVector = _CurrentNode.NodeCase.transform.position - _CurrentSquadron.LinkedCase.transform.position;
            moveTowardEnemyHQVector.Normalize();
            foreach (Squadron currentSquad in allSquadrons)
            {
                if(currentSquad.IsSelectable)
                {
                    int currentNodeDist = HexagonHelper.GetDistance(currentSquad.LinkedCase, _CurrentNode.NodeCase);
                    float enemyHQ_sqaddist = Vector3.Distance(currentSquad.LinkedCase.transform.position, m_EnemyHQCase.transform.position);
                    // When an attack follows, the attack cost is held back from the points
                    // available for moving.
                    int accessibleActionPoint = m_WillAttackAfter ? currentSquad.CurrentActionPoints-currentSquad.CurrentAttackCost : currentSquad.CurrentActionPoints;
                    if (currentSquad != _CurrentSquadron && currentSquad.Informations.MovementType == Squadron.eMovementType.Ground && !currentSquad.Skills.TransportSquad && currentSquad.Skills.CombatSquad && _CurrentSquadron.CanGarrisonUnit(currentSquad))
                    {
                        groundSquadrons++;
                        // A squadron can reach the node when hex distance minus one, plus the
                        // ship's case move modifier, is below its spare points, and the node isn't
                        // water. For example, distance 3, modifier 0 and 4 spare points give 2 <
                        // 4.
                        if (currentNodeDist - 1 + _CurrentSquadron.LinkedCase.MoveModifier < accessibleActionPoint && !_CurrentNode.NodeCase.name.Contains("Water360") && !_CurrentNode.NodeCase.name.Contains("Deepwater"))
                        {
                            if (enemyHQ_sqaddist > enemyHQ_dist)
                            {
                                availableGroundSquadrons++;
                            }
                        }
                        else
                        {
                            Vector3 moveTowardCurrentSquadVector = currentSquad.LinkedCase.transform.position - _CurrentSquadron.LinkedCase.transform.position;
                            moveTowardCurrentSquadVector.Normalize();
                            // Squadrons that can't reach the node pull the ship toward them,
                            // weighted by their distance from the enemy headquarters.
                            clusteringVector += enemyHQ_sqaddist*moveTowardCurrentSquadVector;
                        }
                    }
                }
            }
            clusteringVector.Normalize();
            // Squared, so each extra boardable squadron is worth more: 1 gives 150, 2 give 600, 3
            // give 1350.
            currentScore += 150 * availableGroundSquadrons * availableGroundSquadrons;
            float dotMoveTowardEnemy = Vector3.Dot(clusteringVector, moveTowardEnemyHQVector);
            // Adds between -200 and 200 for how well the move points at the stranded squadrons. A
            // zero clustering vector stays zero after Normalize and adds nothing.
            currentScore += (int)(200 * dotMoveTowardEnemy);

            // Same test MoveSquadron uses to mark the ship as retrieving. While collecting, nodes
            // farther from the enemy headquarters score higher, by the squared distance.
            if (_CurrentSquadron.NumGarrisonedUnits() < MIN_SQUADRONS_TO_CARRY && !_CurrentSquadron.IsFull && groundSquadrons > 0)
            {
                currentScore += (int)(enemyHQ_dist * enemyHQ_dist); // Grouping
            }
            else
            {
                // Force attack
                int maxCaseDist = Map.Instance.SizeX > Map.Instance.SizeZ ? Map.Instance.SizeX * Map.Instance.SizeX : Map.Instance.SizeZ * Map.Instance.SizeZ;
                currentScore += (int)(maxCaseDist * maxCaseDist / (enemyHQ_dist * enemyHQ_dist));
                // When leaving, water nodes get a small extra bonus.
                if (_CurrentNode.NodeCase.name.Contains("Water360") || _CurrentNode.NodeCase.name.Contains("Deepwater"))
                {
                    currentScore += 50;
                }
            }
        }
        else if(_CurrentSquadron.Informations.Type == Squadron.eType.SupplyCar || _CurrentSquadron.Informations.Type == Squadron.eType.SupplyTrain)
        {
            // TRANSPORT
            List<Squadron> allSquadrons = SquadronsManager.Instance.GetSquadronsFromCountry(_CurrentSquadron.Informations.Country);
            // Counts the damaged carriable squadrons, and those of them that could reach the node
            // this turn.
            int squaddamaged = 0;
            int availablesquaddamaged = 0;

            Vector3 clusteringVector = Vector3.zero;
            Vector3 consolidationVector = Vector3.zero;
            Vector3 moveTowardCentroid = _CurrentNode.NodeCase.transform.position - _CurrentSquadron.LinkedCase.transform.position;
            moveTowardCentroid.Normalize();
            foreach (Squadron currentSquad in allSquadrons)
            {
                if (currentSquad.IsSelectable)
                {
                    int currentNodeDist = HexagonHelper.GetDistance(currentSquad.LinkedCase, _CurrentNode.NodeCase);
                    int accessibleActionPoint = m_WillAttackAfter ? currentSquad.CurrentActionPoints - currentSquad.CurrentAttackCost : currentSquad.CurrentActionPoints;
                    if (currentSquad != _CurrentSquadron && !currentSquad.Skills.TransportSquad && _CurrentSquadron.CanGarrisonUnit(currentSquad))
                    {
                        if (currentSquad.CurrentStrength <= MIN_STRENGTH_TO_HEAL)
                        {
                            squaddamaged++;
                            if (currentNodeDist - 1 + _CurrentSquadron.LinkedCase.MoveModifier < accessibleActionPoint)
                            {
                                availablesquaddamaged++;
                            }
                            else
                            {
                                // Weighted by current over full strength, so the squadrons that
                                // have lost more strength pull less. The offset isn't normalized,
                                // so farther squadrons also pull harder.
                                float damagedRatio = (float)currentSquad.CurrentStrength / currentSquad.Skills.Strength;
                                Vector3 moveTowardCurrentSquadVector = currentSquad.LinkedCase.transform.position - _CurrentSquadron.LinkedCase.transform.position;
                                consolidationVector += damagedRatio * moveTowardCurrentSquadVector;
                            }
                        }
                        Vector3 otherSquadDir = currentSquad.LinkedCase.transform.position - _CurrentSquadron.LinkedCase.transform.position;
                        otherSquadDir.Normalize();
                        // Every carriable non-transport squadron adds its unit direction, whether
                        // damaged or not.
                        clusteringVector += otherSquadDir;
                    }
                }
            }
            consolidationVector.Normalize();
            // Squared, as in the ship case: 2 reachable damaged squadrons add 800.
            currentScore += 200 * availablesquaddamaged * availablesquaddamaged;

            float dotConsolidation = Vector3.Dot(consolidationVector, moveTowardCentroid);
            // Adds up to plus or minus 120 for moving toward the damaged squadrons that can't
            // reach the node.
            currentScore += (int)(120 * dotConsolidation);

            int numDamaged = 0;
            foreach (Squadron unit in _CurrentSquadron)
            {
                if (unit.CurrentStrength <= MIN_STRENGTH_TO_HEAL)
                {
                    numDamaged++;
                }
            }

            // Three modes. While still collecting damaged squadrons, nothing more is added. With
            // nothing damaged anywhere, the influence and clustering terms used by attack
            // squadrons are added. Anything else pulls the transport toward the nearest non-full
            // own building.
            if (_CurrentSquadron.CurrentStrength > MIN_STRENGTH_TO_HEAL && numDamaged < MIN_SQUADRONS_TO_CARRY && !_CurrentSquadron.IsFull && squaddamaged > 0)
            {
            }
            else if (_CurrentSquadron.CurrentStrength > MIN_STRENGTH_TO_HEAL && numDamaged == 0 && squaddamaged == 0)
            {
                // Adds up to 10 where total influence is near zero plus up to 20 by vulnerability,
                // truncated to an int.
                currentScore += (int)(10 * (1f - Mathf.Abs(m_FSM.InfluenceMapping.GetTotalInfluencePercentAt(_CurrentNode.PosX, _CurrentNode.PosZ))) + (20 * m_FSM.InfluenceMapping.GetVulnerabilityPercentAt(_CurrentNode.PosX, _CurrentNode.PosZ)));
                clusteringVector.Normalize();
                float dotClustering = Vector3.Dot(clusteringVector, moveTowardCentroid);
                currentScore += (int)(25 * dotClustering);
            }
            else
            {
                //Force go back up to a building
                List<Building> allPlayerBuildings = BuildingsManager.Instance.GetBuildingsFromCountry(_CurrentSquadron.Informations.Country);
                int nearestBuildingDist = -1;
                foreach (Building currentBuilding in allPlayerBuildings)
                {
                    int buildingDist = HexagonHelper.GetDistance(currentBuilding.GetComponent<Case>(), _CurrentNode.NodeCase);
                    if(!currentBuilding.IsFull)
                    {
                        if(nearestBuildingDist == -1 || buildingDist < nearestBuildingDist)
                        {
                            nearestBuildingDist = buildingDist;
                        }
                    }
                }
                // If every own building is full, no building term is added.
                if (nearestBuildingDist != -1)
                {
                    float buildingDist = nearestBuildingDist * nearestBuildingDist;
                    // A distance of 0 is replaced by 0.5 instead of being squared, so standing on
                    // the building doubles the numerator rather than dividing by zero. With
                    // maxCaseDist 400, distance 0 adds 320000, distance 1 adds 160000 and distance
                    // 2 adds 40000.
                    if (nearestBuildingDist == 0)
                    {
                        buildingDist = 0.5f;
                    }

                    int maxCaseDist = Map.Instance.SizeX > Map.Instance.SizeZ ? Map.Instance.SizeX * Map.Instance.SizeX : Map.Instance.SizeZ * Map.Instance.SizeZ;
                    currentScore += (int)(maxCaseDist * maxCaseDist / buildingDist);
                }
            }
        }
        else 
        {
            // ATTACK SQUADRON
            currentScore += (int)(10 * (1f - Mathf.Abs(m_FSM.InfluenceMapping.GetTotalInfluencePercentAt(_CurrentNode.PosX, _CurrentNode.PosZ))) + (20 * m_FSM.InfluenceMapping.GetVulnerabilityPercentAt(_CurrentNode.PosX, _CurrentNode.PosZ)));
            List<Squadron> opponentSquadrons = SquadronsManager.Instance.GetSquadronsFromCountry(m_FSM.LinkedPlayer.OpponentSide);
            // Sum of unit directions toward every selectable opponent this squadron can attack.
            // The dot product below adds up to plus or minus 25 for moving toward them.
            Vector3 averageAgainstDirection = Vector3.zero;
            Vector3 currentDir = _CurrentNode.NodeCase.transform.position - _CurrentSquadron.LinkedCase.transform.position;
            currentDir.Normalize();
            foreach (Squadron opponent in opponentSquadrons)
            {
                if (opponent.IsSelectable && _CurrentSquadron.CanAttack(opponent))
                {
                    Vector3 opponentDir = opponent.LinkedCase.transform.position - _CurrentSquadron.LinkedCase.transform.position;
                    opponentDir.Normalize();
                    averageAgainstDirection += opponentDir;
                }
            }
            averageAgainstDirection.Normalize();
            float dotOpponent = Vector3.Dot(averageAgainstDirection, currentDir);
            currentScore += (int)(25 * dotOpponent);
            
            currentScore += _CurrentNode.NodeCase.GroundAttackModifier;
            currentScore += _CurrentNode.NodeCase.GroundDefenseModifier;
            Building building = _CurrentNode.NodeCase.GetComponent<Building>();
            if (building != null)
            {
                if (building.InstInformations.IsOwned && building.InstInformations.Owner == _CurrentSquadron.Informations.Country)
                {
                    // Own building
                    if (building.IsFull)
                    {
                        // Keeps the node below zero, and so out of MoveSquadron's choice, unless
                        // the other terms exceed 100000.
                        currentScore -= 100000;
                    }
                    else
                    {
                        // Heal
                        currentScore += (_CurrentSquadron.Skills.Strength - _CurrentSquadron.CurrentStrength) * 5;
                    }
                }
                else if (_CurrentSquadron.Informations.MovementType == Squadron.eMovementType.Ground)
                {
                    // Ground squadrons get 50 for a building that has no owner or isn't alive.
                    if (!building.InstInformations.IsOwned || !building.IsAlive)
                    {
                        currentScore += 50;
                    }
                }
            }
            else
            {
                // A node without a building loses 10 per adjacent enemy.
                foreach(Case surrounding in _CurrentNode.NodeCase.SurroundingCases)
                {
                    if(surrounding.LinkedSquadron != null && surrounding.LinkedSquadron.Informations.Country != _CurrentSquadron.Informations.Country)
                    {
                        currentScore-=10;
                    }
                }
            }
            if(_CurrentNode.NodeCase.LinkedSquadron != null && _CurrentNode.NodeCase.LinkedSquadron.Skills.TransportSquad)
            {
                Squadron transporter = _CurrentNode.NodeCase.LinkedSquadron;
                // Transport ship
                if (transporter.Informations.Type == Squadron.eType.TransportShip)
                {
                    // Boarding a ship requires it to be above strength 2, able to carry this
                    // combat squadron, and marked as retrieving; otherwise the node gets -100000.
                    // The bonus grows with how full the ship is: 2 of 4 carried gives 150 + 50.
                    if (transporter.CurrentStrength > MIN_STRENGTH_TO_HEAL && transporter.CanGarrisonUnit(_CurrentSquadron) && _CurrentSquadron.Skills.CombatSquad && m_TransportRetrievingUnits.Contains(transporter))
                    {
                        currentScore += 150 + (int)(100f * transporter.NumGarrisonedUnits() / transporter.Skills.MaxUnitTransport);
                    }
                    else
                    {
                        currentScore -= 100000;
                    }
                }
                // Transport road square
                else if(transporter.Informations.Type == Squadron.eType.SupplyCar || transporter.Informations.Type == Squadron.eType.SupplyTrain)
                {
                    if (transporter.CanGarrisonUnit(_CurrentSquadron))
                    {
                        // A supply transport takes weak squadrons, or any squadron it can carry
                        // when it is retrieving. The strength ratio is cast to an int, so it adds
                        // 1 at full strength and 0 below it.
                        if (_CurrentSquadron.CurrentStrength <= MIN_STRENGTH_TO_HEAL || m_TransportRetrievingUnits.Contains(transporter))
                        {
                            currentScore += 150 + (int)(100f * transporter.NumGarrisonedUnits() / transporter.Skills.MaxUnitTransport);
                            currentScore += 100 + (int)((float)_CurrentSquadron.CurrentStrength / _CurrentSquadron.Skills.Strength);
                        }
                    }
                }
            }
            // Each reachable target adds 10, plus 5 per adjacent friendly squadron that comes
            // earlier in the queue, scaled by this squadron's strength over the target's. For
            // example, 2 such neighbours and strength 6 against 3 add 20 * 6 / 3 = 40.
            List<GameObject> squadrons_in_range = SquadronsManager.Instance.GetSquadronsReachable(_CurrentSquadron, _CurrentNode.NodeCase);
            foreach (GameObject currentSquad in squadrons_in_range)
            {
                Squadron currentSquadComponent = currentSquad.GetComponent<Squadron>();
                int caseScore = 10;

                // Reward for clustering
                foreach (Case surrounding in currentSquadComponent.LinkedCase.SurroundingCases)
                {
                    if (surrounding.LinkedSquadron != null && surrounding.LinkedSquadron.Informations.Country == _CurrentSquadron.Informations.Country)
                    {
                        int surroundingIndex = this.m_ActiveSquadrons.IndexOf(surrounding.LinkedSquadron);
                        if (surroundingIndex != -1 && surroundingIndex < m_CurrentSquadron)
                        {
                            caseScore += 5;
                        }
                    }
                }

                currentScore += (int)((float)caseScore * _CurrentSquadron.CurrentStrength / currentSquadComponent.CurrentStrength);

                Quaternion lookAt = Quaternion.LookRotation(currentSquadComponent.transform.position - _CurrentNode.NodeCase.transform.position);
                // Both angles lie in 0 to 360, so one wrap brings the difference into 0 to 359. A
                // difference within 90 degrees means the target faces roughly along the line from
                // the node to it, away from the node, which adds 15.
                int angleDiff = Mathf.RoundToInt(currentSquadComponent.transform.localEulerAngles.y - lookAt.eulerAngles.y);
                if (angleDiff < 0)
                {
                    angleDiff += 360;
                }
                if (angleDiff > 270 || angleDiff < 90)
                {
                    currentScore += 15;
                }
            }
            // Adds 80 per reachable building and 10 per reachable case.
            List<GameObject> buildings_in_range = SquadronsManager.Instance.GetBuildingsReachable(_CurrentSquadron, _CurrentNode.NodeCase);
            currentScore += buildings_in_range.Count * 80;
            List<GameObject> cases_in_range = SquadronsManager.Instance.GetCasesReachable(_CurrentSquadron, _CurrentNode.NodeCase);
            currentScore += cases_in_range.Count * 10;
            int currentNodeDist = HexagonHelper.GetDistance(_CurrentSquadron.LinkedCase, _CurrentNode.NodeCase);
            
            // Score for distance to plan
            foreach (AIPathNode endNode in m_FSM.SquadronEndNodes[_CurrentSquadron])
            {
                Building endBuilding = endNode.NodeCase.GetComponent<Building>();
                AIPathNode nearestPathNode;
                float dist = endNode.GetCaseDistanceFromPath(_CurrentNode.NodeCase, out nearestPathNode);

                if(dist < 1f)
                {
                    dist = 1f;
                }
                float score = 2f * nearestPathNode.NumMoves / endNode.NumMoves;
                score *= nearestPathNode.NumMoves * nearestPathNode.NumMoves / dist;
               
                if (!endBuilding.InstInformations.IsOwned)
                {
                    score *= _CurrentSquadron.Skills.Strength * 1.5f;
                }
                else if (endBuilding.InstInformations.Owner == _CurrentSquadron.Informations.Country)
                {
                    // For an own building the factor is the missing strength, so a squadron at
                    // full strength gets 0 from this goal.
                    score *= (_CurrentSquadron.Skills.Strength - _CurrentSquadron.CurrentStrength) * 1f;
                }
                else
                {
                    score *= _CurrentSquadron.CurrentStrength * 1f;
                }

                // The move distance is added only when the base reaches 1, and for moves longer
                // than 1 the sum is divided by half the distance.
                float progressiveScore = (score < 1f) ? 0 : currentNodeDist * 2;
                float disapearingScore = (currentNodeDist <= 1) ? 1 : currentNodeDist/2f;
                currentScore += (int)((score + progressiveScore) / disapearingScore);
            }

        }
        return currentScore;
    }

    /// <summary>
    /// Runs pathfinding for one squadron, records its transport role and starts a move to its
    /// best-scoring node. It returns false when the squadron has no case, no node was scored, the
    /// best score is 0 or less, or Move refuses.
    /// </summary>
    private bool MoveSquadron(Squadron _CurrentSquadron)
    {
        int maxReachableNodeIndex = -1;
        int maxReachableNodeScore = -1;
        List<SquadronPathNode> reachableNodes = null;
        if (_CurrentSquadron.LinkedCase != null)
        {
            _CurrentSquadron.StartPathfinding();
            // Pathfinding is started and computed before the reachable nodes are read.
            m_FSM.ComputePathfindingForSquadron(_CurrentSquadron);
            reachableNodes = _CurrentSquadron.GetReachableNodes();
            if (_CurrentSquadron.Informations.Type == Squadron.eType.TransportShip)
            {
                List<Squadron> allSquadrons = SquadronsManager.Instance.GetSquadronsFromCountry(_CurrentSquadron.Informations.Country);
                int groundSquadrons = 0;
                foreach (Squadron currentSquad in allSquadrons)
                {
                    if (currentSquad.IsSelectable && currentSquad != _CurrentSquadron && currentSquad.Informations.MovementType == Squadron.eMovementType.Ground && !currentSquad.Skills.TransportSquad && currentSquad.Skills.CombatSquad && _CurrentSquadron.CanGarrisonUnit(currentSquad))
                    {
                        groundSquadrons++;
                    }
                }
                // Same retrieving test as the ship branch of ComputeNodeScore; a ship that fails
                // it is marked as leaving.
                if(_CurrentSquadron.NumGarrisonedUnits() < MIN_SQUADRONS_TO_CARRY && !_CurrentSquadron.IsFull && groundSquadrons > 0)
                {
                    m_TransportRetrievingUnits.Add(_CurrentSquadron);
                }
                else
                {
                    m_TransportLeavingUnits.Add(_CurrentSquadron);
                }
            }
            else if(_CurrentSquadron.Informations.Type == Squadron.eType.SupplyCar || _CurrentSquadron.Informations.Type == Squadron.eType.SupplyTrain)
            {
                List<Squadron> allSquadrons = SquadronsManager.Instance.GetSquadronsFromCountry(_CurrentSquadron.Informations.Country);
                int squaddamaged = 0;
                foreach (Squadron currentSquad in allSquadrons)
                {
                    if (currentSquad.IsSelectable && currentSquad != _CurrentSquadron && !currentSquad.Skills.TransportSquad && _CurrentSquadron.CanGarrisonUnit(currentSquad))
                    {
                        if (currentSquad.CurrentStrength <= MIN_STRENGTH_TO_HEAL)
                        {
                            squaddamaged++;
                        }
                    }
                }
                int numDamaged = 0;
                foreach (Squadron unit in _CurrentSquadron)
                {
                    if (unit.CurrentStrength <= MIN_STRENGTH_TO_HEAL)
                    {
                        numDamaged++;
                    }
                }
                // Retrieving when the transport isn't full and either nothing is damaged anywhere,
                // or fewer than 4 carried units are damaged while damaged squadrons exist.
                if (!_CurrentSquadron.IsFull && ((numDamaged == 0 && squaddamaged == 0) || (numDamaged < MIN_SQUADRONS_TO_CARRY && squaddamaged > 0)))
                {
                    m_TransportRetrievingUnits.Add(_CurrentSquadron);
                }
                else
                {
                    List<Building> allPlayerBuildings = BuildingsManager.Instance.GetBuildingsFromCountry(_CurrentSquadron.Informations.Country);
                    int nearestBuildingDist = -1;
                    foreach (Building currentBuilding in allPlayerBuildings)
                    {
                        int buildingDist = HexagonHelper.GetDistance(currentBuilding.GetComponent<Case>(), _CurrentSquadron.LinkedCase);
                        if (!currentBuilding.IsFull)
                        {
                            if (nearestBuildingDist == -1 || buildingDist < nearestBuildingDist)
                            {
                                nearestBuildingDist = buildingDist;
                            }
                        }
                    }
                    // Marked as leaving only if a non-full own building lies within
                    // MIN_DIST_TO_BUILDING. If every building is full, the distance stays -1.
                    if(nearestBuildingDist != -1 && nearestBuildingDist <= MIN_DIST_TO_BUILDING)
                    {
                        m_TransportLeavingUnits.Add(_CurrentSquadron);
                    }
                }
            }
            // When an attack follows, only nodes from which the squadron can still attack are
            // scored. The first scored node is always taken, and only strictly higher scores
            // replace it, so ties keep the earlier node.
            for (int i = 0; i < reachableNodes.Count; i++)
            {
                if (!m_WillAttackAfter || _CurrentSquadron.CanMoveAndAttackFromNode(reachableNodes[i]))
                {
                    int score = ComputeNodeScore(_CurrentSquadron, reachableNodes[i]);
                    if (maxReachableNodeIndex == -1 || score > maxReachableNodeScore)
                    {
                        maxReachableNodeIndex = i;
                        maxReachableNodeScore = score;
                    }
                }
            }
        }
        // Move is called only once a node with a positive score has been found.
        if (maxReachableNodeIndex != -1 && maxReachableNodeScore > 0 && _CurrentSquadron.Move(reachableNodes[maxReachableNodeIndex], OnEndMove))
        {
            Debug.Log(_CurrentSquadron + " moved to " + reachableNodes[maxReachableNodeIndex].NodeCase);
            // For transports, and for moves onto a building or onto another squadron, the gate is
            // closed without a timer and OnEndMove is left to start the delay. Other moves start
            // the delay right away.
            if(_CurrentSquadron.Skills.TransportSquad || reachableNodes[maxReachableNodeIndex].NodeCase.GetComponent<Building>() != null || (reachableNodes[maxReachableNodeIndex].NodeCase.LinkedSquadron != null && reachableNodes[maxReachableNodeIndex].NodeCase.LinkedSquadron != _CurrentSquadron))
            {
                m_CanNextSquadronMove = false;
            }
            else
            {
                m_FSM.StartCoroutine(WaitForNextSquadronToMove());
            }
            return true;
        }
        else
        {
            Debug.Log(_CurrentSquadron + " couldn't move anywhere!");
            return false;
        }
    }

    /// <summary>
    /// Closes the gate, waits MOVEMENT_DELAY seconds of scaled game time, then opens it again.
    /// </summary>
    private IEnumerator WaitForNextSquadronToMove()
    {
        m_CanNextSquadronMove = false;
        yield return new WaitForSeconds(MOVEMENT_DELAY);
        m_CanNextSquadronMove = true;
    }

    public override void Update()
    {
        base.Update();
        // Losing the opponent's headquarters ends the phase at once, even with squadrons left.
        bool weHaveWon = !BuildingsManager.Instance.HasHeadquarters(m_FSM.LinkedPlayer.OpponentSide);
        // Waits for the gate, so a running move or delay finishes before the state changes.
        if (m_CanNextSquadronMove && (weHaveWon || m_MovedSquadrons >= m_ActiveSquadrons.Count))
        {
            if(weHaveWon)
            {
                m_FSM.ChangeState<DefaultStateWait<Brain>>();
            }
            else if (m_WillAttackAfter)
            {
                m_FSM.ChangeState<BrainStateAttack>().Setup(m_ActiveSquadrons);
            }
            else
            {
                m_FSM.ChangeState<DefaultStateWait<Brain>>();
            }
            return;
        }

        // Moves as many squadrons this frame as the gate allows, usually one, since a started move
        // closes it. A failed or skipped move leaves the gate open, so the loop goes straight on
        // to the next squadron.
        while (m_CanNextSquadronMove && m_CurrentSquadron < m_ActiveSquadrons.Count)
        {
            Squadron currentSquadron = m_ActiveSquadrons[m_CurrentSquadron];
            if (currentSquadron.IsSelectable)
            {
                // With an attack to follow, squadrons that can't move and attack in one turn stay
                // where they are and count as done.
                if (!m_WillAttackAfter || currentSquadron.Skills.CanMoveAndAttack)
                {
                    if (!MoveSquadron(currentSquadron))
                    {
                        currentSquadron.ClearPathfinding();
                        m_MovedSquadrons++;
                    }
                }
                else
                {
                    m_MovedSquadrons++;
                }

                m_CurrentSquadron++;
            }
            else
            {
                // Unselectable squadrons are dropped without advancing the cursor, so the next
                // squadron slides into this index.
                m_ActiveSquadrons.RemoveAt(m_CurrentSquadron);
            }
            // Runs for every squadron visited, including one just dropped from the queue.
            currentSquadron.ReenterGarrison();
        }
    }
}
