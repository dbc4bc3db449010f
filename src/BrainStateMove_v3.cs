/*
 * Runs one AI turn phase in which the brain moves its squadrons one at a time on a hex map and,
 * when asked, hands them on to an attack phase. Setup copies and sorts the squadron list, and
 * Update walks through it. For each selectable squadron, MoveSquadron runs pathfinding, scores
 * every reachable node with ComputeNodeScore and moves to the best one. A shared flag,
 * m_CanNextSquadronMove, holds the loop back until a short delay or the OnEndMove callback lets
 * the next squadron go. Transports are sorted into two lists, those retrieving units and those
 * leaving with them, and these lists shape both the later scores and the unloading done in
 * OnEndMove.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BrainStateMove_v3 : State<Brain>
{
    /// <summary>
    /// Units at or below this current strength count as hurt in the supply logic, so supply cars
    /// and trains go to collect them and they seek those cars. For example, strength 2 is hurt and
    /// strength 3 is not.
    /// </summary>
    private const int MIN_STRENGTH_TO_HEAL = 2;
    /// <summary>
    /// Seconds WaitForNextSquadronToMove holds the loop before the next squadron may move.
    /// </summary>
    private const float MOVEMENT_DELAY = 0.4f;

    /// <summary>
    /// A supply transport that has stopped collecting joins the leaving list only if a non-full
    /// building of its country is within this many hex cases.
    /// </summary>
    private const int MIN_DIST_TO_BUILDING = 3;
    /// <summary>
    /// A transport carrying fewer units than this, and not full, keeps collecting while candidate
    /// units remain.
    /// </summary>
    private const int MIN_SQUADRONS_TO_CARRY = 4;

    /// <summary>
    /// Working copy of the squadrons for this phase. Update removes entries that are no longer
    /// selectable, and OnEndMove inserts units that leave a transport.
    /// </summary>
    private List<Squadron> m_ActiveSquadrons = null;

    /// <summary>
    /// Index of the next squadron Update will process. ComputeNodeScore also uses it to tell
    /// squadrons that have already acted (index below it) from those still waiting.
    /// </summary>
    private int m_CurrentSquadron = 0;
    /// <summary>
    /// Counts squadrons that have finished or given up their move. Update ends the phase once this
    /// reaches the list count.
    /// </summary>
    private int m_MovedSquadrons = 0;
    /// <summary>
    /// Gate for the move loop. It is cleared while a move must finish or a delay runs, and set
    /// again by WaitForNextSquadronToMove.
    /// </summary>
    private bool m_CanNextSquadronMove = true;
    /// <summary>
    /// When set, nodes are kept only if the squadron can still attack from them, action points are
    /// reduced by the attack cost, and units leave transports on arrival.
    /// </summary>
    private bool m_WillAttackAfter = false;

    /// <summary>
    /// Case under the opponent headquarters. The transport-ship scoring measures distances to it.
    /// </summary>
    private Case m_EnemyHQCase = null;
    /// <summary>
    /// Transports judged in MoveSquadron to still be collecting units. Combat units only get a
    /// bonus for boarding a ship that is in this list.
    /// </summary>
    private List<Squadron> m_TransportRetrievingUnits = new List<Squadron>();
    /// <summary>
    /// Transports judged ready to unload. OnEndMove empties all of their units on arrival.
    /// </summary>
    private List<Squadron> m_TransportLeavingUnits = new List<Squadron>();

    // DEBUG
    private bool DEBUG_AllTheWay = true;

    private Vector2 DEBUG_SrollPos = Vector2.zero;

    /// <summary>
    /// Index in m_ActiveSquadrons of the unit whose node scores the debug GUI shows, or -1 when
    /// none. While it is set and stepping is on, Update stops moving units.
    /// </summary>
    private int DEBUG_ShowCurrentUnit = -1;
    private int DEBUG_SelectedNode = -1;
    /// <summary>
    /// Parallel to DEBUG_ReachableNodes: a world position and a score log for each scored node of
    /// the last squadron moved.
    /// </summary>
    private List<Vector3> DEBUG_ReachableNodesPos = new List<Vector3>();
    private List<string> DEBUG_ReachableNodes = new List<string>();

    public BrainStateMove_v3()
    {
    }

    /// <summary>
    /// Start and End only add a log line around the base state behaviour.
    /// </summary>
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
    /// Sort comparison for Setup. Squadrons with a GarrisonLeft value come first, then transport
    /// squads, then the rest. Within the same group the order is by ascending current strength and
    /// then by ascending total action points. For example, with neither having GarrisonLeft, a
    /// transport compared to a plain unit returns -1, so the transport comes first. Moving
    /// transports early fills the retrieving and leaving lists before combat units are scored.
    /// </summary>
    private static int SortMovingSquadrons(Squadron a, Squadron b)
    {
        // The same group means both have or both lack GarrisonLeft, and both have or both lack the
        // transport skill.
        if ((a.GarrisonLeft == null) == (b.GarrisonLeft == null) &&
            a.Skills.TransportSquad == b.Skills.TransportSquad)
        {
            if (a.CurrentStrength == b.CurrentStrength)
            {
                return a.TotalActionPoints.CompareTo(b.TotalActionPoints);
            }

            return a.CurrentStrength.CompareTo(b.CurrentStrength);
        }
        else
        {
            // Groups differ. The GarrisonLeft difference is checked before the transport
            // difference.
            if ((a.GarrisonLeft == null) != (b.GarrisonLeft == null))
            {
                return a.GarrisonLeft != null ? -1 : 1;
            }

            return a.Skills.TransportSquad ? -1 : 1;
        }
    }

    /// <summary>
    /// Prepares a phase. The caller's list is copied, so removals and insertions here do not touch
    /// it. Counters and transport lists are reset. If the opponent has no headquarters, the brain
    /// switches straight to waiting, because several scores need the HQ position.
    /// </summary>
    public void Setup(bool _WillAttackAfter, List<Squadron> _MovingSquadrons)
    {
        m_ActiveSquadrons = new List<Squadron>(_MovingSquadrons);
        m_ActiveSquadrons.Sort(SortMovingSquadrons);

        m_CurrentSquadron = 0;
        m_MovedSquadrons = 0;

        m_WillAttackAfter = _WillAttackAfter;

        Building enemyHQ = BuildingsManager.Instance.GetHeadquarters(m_FSM.LinkedPlayer.OpponentSide);

        if (enemyHQ == null)
        {
            m_FSM.ChangeState<DefaultStateWait<Brain>>();
        }
        else
        {
            m_EnemyHQCase = enemyHQ.GetComponent<Case>();
        }

        m_TransportRetrievingUnits.Clear();
        m_TransportLeavingUnits.Clear();
    }

    /// <summary>
    /// Callback passed to Squadron.Move and run when a squadron finishes moving. It turns the
    /// squadron to face nearby enemies, may unload its passengers into the move queue, may restart
    /// the move delay, and counts the squadron as moved.
    /// </summary>
    private void OnEndMove(Squadron _EndMoveSquadron)
    {
        _EndMoveSquadron.ClearPathfinding();

        // Orientation moves
        if (_EndMoveSquadron.LinkedCase != null)
        {
            // One counter per side of the hex. A side scores for an enemy on it and for enemies on
            // the two sides next to it.
            int[] closeToEnemy = new int[_EndMoveSquadron.LinkedCase.SurroundingCases.Length];

            for (int i = 0; i < closeToEnemy.Length; i++)
            {
                closeToEnemy[i] = 0;
            }

            for (int i = 0; i < closeToEnemy.Length; i++)
            {
                // The neighbour is read through GetRotationToSideOrReverse(i), so counter i lines
                // up with the facing that TurnToward(i) uses.
                Case currentCase = _EndMoveSquadron.LinkedCase.SurroundingCases[HexagonHelper.GetRotationToSideOrReverse(i)];

                if (currentCase.LinkedSquadron != null &&
                    currentCase.LinkedSquadron.Informations.Country != _EndMoveSquadron.Informations.Country)
                {
                    // With six sides, (i + 5) % 6 is the previous side, so an enemy adds one to
                    // its own side and one to each side next to it.
                    closeToEnemy[(i + 5) % closeToEnemy.Length]++;
                    closeToEnemy[i]++;
                    closeToEnemy[(i + 1) % closeToEnemy.Length]++;
                }
            }

            int bestOrientation = -1;
            int bestScore = -1;

            // Picks the turnable side with the highest count. It must be above 1, or be a lone
            // enemy whose two neighbours both show exactly 1. For a single enemy on side 2 the
            // counts are 0,1,1,1,0,0. Side 2 qualifies, but sides 1 and 3 fail, because one of
            // their neighbours is 0. On equal counts the lower index wins.
            for (int i = 0; i < closeToEnemy.Length; i++)
            {
                if (_EndMoveSquadron.CanTurnToward(i) &&
                    closeToEnemy[i] > 0)
                {
                    if (bestOrientation == -1 ||
                        closeToEnemy[i] > bestScore)
                    {
                        if (closeToEnemy[i] > 1 ||
                            (closeToEnemy[(i + 5) % closeToEnemy.Length] == 1 && closeToEnemy[(i + 1) % closeToEnemy.Length] == 1))
                        {
                            bestOrientation = i;
                            bestScore = closeToEnemy[i];
                        }
                    }
                }
            }

            if (bestOrientation != -1)
            {
                _EndMoveSquadron.TurnToward(bestOrientation);
            }

            // Move out of transport
            if (m_WillAttackAfter && !_EndMoveSquadron.LinkedCase.name.Contains("Water360") &&
                                                                    !_EndMoveSquadron.LinkedCase.name.Contains("Deepwater"))
            {
                bool isTransportShip = _EndMoveSquadron.Informations.Type == Squadron.eType.TransportShip;
                bool isLeaving = m_TransportLeavingUnits.Contains(_EndMoveSquadron);

                List<Squadron> squadronsToMove = new List<Squadron>();

                // Enumerating the squadron yields its carried units. All of them leave from a
                // transport in the leaving list. Otherwise, only units that are not hurt leave,
                // and none leave from a transport ship.
                foreach (Squadron squad in _EndMoveSquadron)
                {
                    if (isLeaving || (!isTransportShip && !squad.IsHurt))
                    {
                        squadronsToMove.Add(squad);
                    }
                }

                // Exits run over a separate list so that the squadron's contents do not change
                // during the enumeration above.
                foreach (Squadron squad in squadronsToMove)
                {
                    if (_EndMoveSquadron.ExitUnit(squad, true))
                    {
                        // Units that exit are inserted at the current index, so they are handled
                        // next and raise the count the end condition waits for.
                        m_ActiveSquadrons.Insert(m_CurrentSquadron, squad);
                    }
                }
            }

            // A transport's move blocked the loop in MoveSquadron, so the delay is restarted here
            // to release it.
            if (_EndMoveSquadron.Skills.TransportSquad)
            {
                m_FSM.StartCoroutine(WaitForNextSquadronToMove());
            }
        }
        else
        {
            // With no case, for example after entering a transport, the loop is released through
            // the delay as well.
            m_FSM.StartCoroutine(WaitForNextSquadronToMove());
        }

        m_MovedSquadrons++;
    }

    /// <summary>
    /// Returns an integer desirability for moving the squadron to the node and builds a readable
    /// log of each term in _DEBUG. There are three scoring modes: transport ships, supply cars and
    /// trains, and all other units. MoveSquadron keeps the highest score and moves only if it is
    /// above zero.
    /// </summary>
    private int ComputeNodeScore(Squadron _CurrentSquadron, SquadronPathNode _CurrentNode, out string _DEBUG)
    {
        int score = 0;
        // The log starts with the node case. The score is put in front of it at the end, and
        // DEBUG_GUI cuts the text at the first space to read that score back.
        _DEBUG = string.Empty + _CurrentNode.NodeCase;

        // Transport specific
        if (_CurrentSquadron.Informations.Type == Squadron.eType.TransportShip)
        {
            // Transport ship: rates the node by how many friendly ground combat units could board
            // there and by which way the unreachable ones lie.
            List<Squadron> ourMovableSquads = SquadronsManager.Instance.GetSquadronsFromCountry(_CurrentSquadron.Informations.Country);

            // 150 from transport density
            int numGroundSquads = 0;
            int numGroundSquadsReachable = 0;

            float enemyHQDist = Vector3.Distance(m_EnemyHQCase.transform.position, _CurrentNode.NodeCase.transform.position);

            Vector3 goingToMove1 = Vector3.zero;
            Vector3 transportForward = _CurrentNode.NodeCase.transform.position - _CurrentSquadron.LinkedCase.transform.position;
            transportForward.Normalize();

            foreach (Squadron squad in ourMovableSquads)
            {
                if (squad.IsSelectable)
                {
                    int distCurToSquad = HexagonHelper.GetDistance(squad.LinkedCase, _CurrentNode.NodeCase);
                    float enemyHQDistSquad = Vector3.Distance(squad.LinkedCase.transform.position, m_EnemyHQCase.transform.position);

                    // When an attack follows, the squad's attack cost is set aside, so only the
                    // remaining points count toward reaching the transport.
                    int squadActPoints = m_WillAttackAfter ? squad.CurrentActionPoints - squad.CurrentAttackCost : squad.CurrentActionPoints;

                    if (squad != _CurrentSquadron &&
                        squad.Informations.MovementType == Squadron.eMovementType.Ground &&
                        !squad.Skills.TransportSquad &&
                        squad.Skills.CombatSquad &&
                        _CurrentSquadron.CanGarrisonUnit(squad))
                    {
                        numGroundSquads++;

                        // A squad counts as reachable when its distance to the node, less one,
                        // plus the ship case's move modifier is below its points, and the node is
                        // not open water. It must also lie farther from the enemy HQ than the
                        // node, so that boarding moves it forward.
                        if (distCurToSquad - 1 + _CurrentSquadron.LinkedCase.MoveModifier < squadActPoints &&
                            !_CurrentNode.NodeCase.name.Contains("Water360") &&
                            !_CurrentNode.NodeCase.name.Contains("Deepwater"))
                        {
                            if (enemyHQDistSquad > enemyHQDist)
                            {
                                numGroundSquadsReachable++;
                            }
                        }
                        else
                        {
                            // Unreachable squads pull the heading toward themselves, weighted by
                            // their distance to the enemy HQ, so the units farthest back pull
                            // hardest.
                            Vector3 toMoving = squad.LinkedCase.transform.position - _CurrentSquadron.LinkedCase.transform.position;
                            toMoving.Normalize();
                            goingToMove1 += enemyHQDistSquad * toMoving;
                        }
                    }
                }
            }

            goingToMove1.Normalize();
            _DEBUG += "\nUnreachable toward " + goingToMove1;

            // The reachable count is squared, so 2 reachable squads add 600 and 3 add 1350.
            score += (150 * numGroundSquadsReachable * numGroundSquadsReachable);

            _DEBUG += "\nReachable " + numGroundSquadsReachable + " => 150 * " + numGroundSquadsReachable * numGroundSquadsReachable + " => " + (150 * numGroundSquadsReachable * numGroundSquadsReachable) + " : " + score;

            // The dot product of two unit vectors lies between -1 and 1, so this adds between -200
            // and 200, depending on whether the node is toward the unreachable squads.
            float dotForMove1 = Vector3.Dot(goingToMove1, transportForward);
            score += (int)(200 * dotForMove1);

            _DEBUG += "\nUnreachable 200 * " + dotForMove1 + " => " + (int)(200 * dotForMove1) + " : " + score;

            // far from enemy HQ if needed to retrieve units
            if (_CurrentSquadron.NumGarrisonedUnits() < MIN_SQUADRONS_TO_CARRY &&
                !_CurrentSquadron.IsFull &&
                numGroundSquads > 0)
            {
                score += (int)(enemyHQDist * enemyHQDist);

                _DEBUG += "\nFar from HQ 2 * " + enemyHQDist * enemyHQDist + " : " + score;
            }
            else
            {
                // close to enemy HQ to keep squad there
                int maxCaseDist = Map.Instance.SizeX > Map.Instance.SizeZ ? Map.Instance.SizeX * Map.Instance.SizeX :
                                                                          Map.Instance.SizeZ * Map.Instance.SizeZ;
                // maxCaseDist is the larger map side squared. For a 20 x 30 map it is 900, so the
                // numerator is 810000, and a node 10 units from the HQ adds 8100. Closer nodes
                // grow fast.
                score += (int)((maxCaseDist * maxCaseDist) / (enemyHQDist * enemyHQDist));

                _DEBUG += "\nClose to HQ " + (maxCaseDist * maxCaseDist) + "/" + (enemyHQDist * enemyHQDist) + " => " + (int)((maxCaseDist * maxCaseDist) / (enemyHQDist * enemyHQDist)) + " : " + score;

                // 50 if better in full water
                if (_CurrentNode.NodeCase.name.Contains("Water360") ||
                    _CurrentNode.NodeCase.name.Contains("Deepwater"))
                {
                    score += 50;

                    _DEBUG += "\nBetter in full water 50 : " + score;
                }
            }
        }

            // Supply specific
        else if (_CurrentSquadron.Informations.Type == Squadron.eType.SupplyCar ||
                 _CurrentSquadron.Informations.Type == Squadron.eType.SupplyTrain)
        {
            // Supply car or train: collects friendly units at or below MIN_STRENGTH_TO_HEAL, and
            // otherwise stays near friends or goes back to a building.
            List<Squadron> otherSquads = SquadronsManager.Instance.GetSquadronsFromCountry(_CurrentSquadron.Informations.Country);

            int numHurtSquads = 0;
            int numHurtSquadsReachable = 0;

            Vector3 goingToMove1 = Vector3.zero;
            Vector3 goingToMove2 = Vector3.zero;
            Vector3 supplyForward = _CurrentNode.NodeCase.transform.position - _CurrentSquadron.LinkedCase.transform.position;
            supplyForward.Normalize();

            foreach (Squadron squad in otherSquads)
            {
                if (squad.IsSelectable)
                {
                    int distCurToSquad = HexagonHelper.GetDistance(squad.LinkedCase, _CurrentNode.NodeCase);

                    int squadActPoints = m_WillAttackAfter ? squad.CurrentActionPoints - squad.CurrentAttackCost : squad.CurrentActionPoints;

                    // 200 * hurt squad density
                    if (squad != _CurrentSquadron &&
                        !squad.Skills.TransportSquad &&
                        _CurrentSquadron.CanGarrisonUnit(squad))
                    {
                        if (squad.CurrentStrength <= MIN_STRENGTH_TO_HEAL)
                        {
                            numHurtSquads++;

                            if (distCurToSquad - 1 + _CurrentSquadron.LinkedCase.MoveModifier < squadActPoints)
                            {
                                numHurtSquadsReachable++;
                            }
                            else
                            {
                                // The pull of an unreachable hurt squad is weighted by its
                                // fraction of full strength. The vector is not normalised, so
                                // farther squads also pull harder.
                                float weight = (float)squad.CurrentStrength / squad.Skills.Strength;

                                Vector3 toMoving = squad.LinkedCase.transform.position - _CurrentSquadron.LinkedCase.transform.position;
                                goingToMove2 += weight * toMoving;
                            }
                        }

                        // 25 * (non hurt squad mvt - supply mvt) density
                        Vector3 toMoving2 = squad.LinkedCase.transform.position - _CurrentSquadron.LinkedCase.transform.position;
                        toMoving2.Normalize();
                        goingToMove1 += toMoving2;
                    }
                }
            }

            goingToMove2.Normalize();
            _DEBUG += "\nUnreachable toward " + goingToMove2;

            // For example, 2 reachable hurt squads add 200 * 4 = 800.
            score += (200 * numHurtSquadsReachable * numHurtSquadsReachable);

            _DEBUG += "\nReachable " + numHurtSquadsReachable + " => 200 * " + numHurtSquadsReachable * numHurtSquadsReachable + " => " + (200 * numHurtSquadsReachable * numHurtSquadsReachable) + " : " + score;

            float dotForMove2 = Vector3.Dot(goingToMove2, supplyForward);
            score += (int)(120 * dotForMove2);

            _DEBUG += "\nUnreachable 120 * " + dotForMove2 + " => " + (int)(120 * dotForMove2) + " : " + score;

            int numHurtUnits = 0;

            // Counts the hurt units already aboard this supply.
            foreach (Squadron squad in _CurrentSquadron)
            {
                if (squad.CurrentStrength <= MIN_STRENGTH_TO_HEAL)
                {
                    numHurtUnits++;
                }
            }

            // While collecting, no extra term is added, so the reachability and heading terms
            // above decide the node.
            if (numHurtUnits < MIN_SQUADRONS_TO_CARRY && !_CurrentSquadron.IsFull && numHurtSquads > 0)
            {
                _DEBUG += "\nStill needs units";

                // 0 Avoid circular movement
            }
            else if (numHurtUnits == 0 && numHurtSquads == 0)
            {
                // influence * 10 : support friends
                // * 20 : support dangerous zones
                score += (int)(
                    10 * (1 - Mathf.Abs(m_FSM.InfluenceMapping.GetTotalInfluencePercentAt(_CurrentNode.PosX, _CurrentNode.PosZ))) +
                    20 * m_FSM.InfluenceMapping.GetVulnerabilityPercentAt(_CurrentNode.PosX, _CurrentNode.PosZ));

                _DEBUG += "\nNone hurt, go toward friends " + score;

                goingToMove1.Normalize();
                _DEBUG += "\nFriends toward " + goingToMove1;

                float dotForFriends = Vector3.Dot(goingToMove1, supplyForward);
                score += (int)(25 * dotForFriends);

                _DEBUG += "\nFriends 25 * " + dotForFriends + " => " + (int)(25 * dotForFriends) + " : " + score;
            }
                // close to a building with space
            else
            {
                // Carrying hurt units with no more to collect: the nearest non-full friendly
                // building, measured from the node, sets the bonus.
                List<Building> myBuildings = BuildingsManager.Instance.GetBuildingsFromCountry(_CurrentSquadron.Informations.Country);

                int closest = -1;

                foreach (Building building in myBuildings)
                {
                    int buildingDist = HexagonHelper.GetDistance(building.GetComponent<Case>(), _CurrentNode.NodeCase);

                    if (!building.IsFull)
                    {
                        if (closest == -1 || buildingDist < closest)
                        {
                            closest = buildingDist;
                        }
                    }
                }

                if (closest != -1)
                {
                    float dist = closest * closest;
                    // A node on the building itself would divide by zero, so 0.5 is used instead,
                    // which doubles the bonus of a distance of 1. For a 20 x 30 map, the numerator
                    // is 810000, and a building 3 cases away gives 810000 / 9 = 90000.
                    if (closest == 0)
                    {
                        dist = 0.5f;
                    }

                    int maxCaseDist = Map.Instance.SizeX > Map.Instance.SizeZ ? Map.Instance.SizeX * Map.Instance.SizeX :
                                                                            Map.Instance.SizeZ * Map.Instance.SizeZ;
                    score += (int)((maxCaseDist * maxCaseDist) / dist);

                    _DEBUG += "\nClose to Building " + (maxCaseDist * maxCaseDist) + "/" + dist + " => " + (int)((maxCaseDist * maxCaseDist) / dist) + " : " + score;
                }
            }
        }
            // Other Specific
        else
        {
            // 10 * influence : support friends
            // 20 * vulnerability : support dangerous zones
            score += (int)(
                10 * (1 - Mathf.Abs(m_FSM.InfluenceMapping.GetTotalInfluencePercentAt(_CurrentNode.PosX, _CurrentNode.PosZ))) +
                20 * m_FSM.InfluenceMapping.GetVulnerabilityPercentAt(_CurrentNode.PosX, _CurrentNode.PosZ));

            _DEBUG += " Base " + score;

            // 25 density enemy squad
            List<Squadron> enemySquads = SquadronsManager.Instance.GetSquadronsFromCountry(m_FSM.LinkedPlayer.OpponentSide);

            Vector3 attackingMove = Vector3.zero;
            Vector3 attackingForward = _CurrentNode.NodeCase.transform.position - _CurrentSquadron.LinkedCase.transform.position;
            attackingForward.Normalize();

            // Sums unit vectors toward each selectable enemy this squadron can attack, from its
            // current case, so nodes in the direction of most targets score up to 25.
            foreach (Squadron squad in enemySquads)
            {
                if (squad.IsSelectable &&
                    _CurrentSquadron.CanAttack(squad))
                {
                    Vector3 toSquad = squad.LinkedCase.transform.position - _CurrentSquadron.LinkedCase.transform.position;
                    toSquad.Normalize();

                    attackingMove += toSquad;
                }
            }

            attackingMove.Normalize();
            _DEBUG += "\nAttackable toward " + attackingMove;

            float dotForMove1 = Vector3.Dot(attackingMove, attackingForward);
            score += (int) (25 * dotForMove1);

            _DEBUG += "\nAttackable 25 * " + dotForMove1 + " => " + (int) (25 * dotForMove1) + " : " + score;

            // modifier
            score += _CurrentNode.NodeCase.GroundAttackModifier;
            score += _CurrentNode.NodeCase.GroundDefenseModifier;

            _DEBUG += "\nModifier : " + _CurrentNode.NodeCase.GroundAttackModifier + "/" + _CurrentNode.NodeCase.GroundDefenseModifier + " : " + score;

            // if building
            Building casedBuilding = _CurrentNode.NodeCase.GetComponent<Building>();
            if (casedBuilding != null)
            {
                _DEBUG += "\n\nBuilding";
                if (casedBuilding.InstInformations.IsOwned &&
                    casedBuilding.InstInformations.Owner == _CurrentSquadron.Informations.Country)
                {
                    // friendly and full : do not stay in
                    // not full : missing strength * 5
                    if (casedBuilding.IsFull)
                    {
                        // A friendly full building gets a penalty large enough to outweigh the
                        // usual terms. MoveSquadron also refuses any best score of 0 or below.
                        score -= 100000;

                        _DEBUG += "\nFull -100000 : " + score;
                    }
                    else
                    {
                        // A friendly building with room rewards hurt squads: 5 points per point of
                        // missing strength.
                        score += (_CurrentSquadron.Skills.Strength - _CurrentSquadron.CurrentStrength) * 5;

                        _DEBUG += "\nNot Full " + (_CurrentSquadron.Skills.Strength - _CurrentSquadron.CurrentStrength) * 5 + " : " + score;
                    }
                }
                else // enemy or neutral : 50 : capture
                {
                    if (_CurrentSquadron.Informations.MovementType == Squadron.eMovementType.Ground)
                    {
                        // Only ground units get the capture bonus, and only for unowned buildings
                        // or ones that are not alive.
                        if (!casedBuilding.InstInformations.IsOwned ||
                            !casedBuilding.IsAlive)
                        {
                            score += 50;

                            _DEBUG += "\nCapture 50 : " + score;
                        }
                    }
                }
            }
            else
            {
                // otherwise, count density enemy squads in surrounding cases
                _DEBUG += "\n\nCase";
                Case[] surrCases = _CurrentNode.NodeCase.SurroundingCases;
                // Off buildings, each adjacent case holding a squadron of another country costs
                // 10.
                foreach (Case surrCase in surrCases)
                {
                    _DEBUG += "\nSurrounding Case " + surrCase;
                    if (surrCase.LinkedSquadron != null &&
                        surrCase.LinkedSquadron.Informations.Country != _CurrentSquadron.Informations.Country)
                    {
                        score -= 10;

                        _DEBUG += "\nEnemy Arround -" + 10 + " : " + score;
                    }
                }
            }

            // if transport
            if (_CurrentNode.NodeCase.LinkedSquadron != null &&
                _CurrentNode.NodeCase.LinkedSquadron.Skills.TransportSquad)
            {
                Squadron trans = _CurrentNode.NodeCase.LinkedSquadron;

                // 150 : ship
                if (trans.Informations.Type == Squadron.eType.TransportShip)
                {
                    // can transport : +250
                    if (trans.CanGarrisonUnit(_CurrentSquadron) &&
                        _CurrentSquadron.Skills.CombatSquad &&
                        m_TransportRetrievingUnits.Contains(trans))
                    {
                        // 150 plus the percentage the ship is already full, for example 150 + 50
                        // for 2 of 4 slots taken.
                        score += 150 + (int)(100f * trans.NumGarrisonedUnits() / trans.Skills.MaxUnitTransport);

                        _DEBUG += "\nTransport ship nearby " + trans + " 150 +  " + (int)(100f * trans.NumGarrisonedUnits() / trans.Skills.MaxUnitTransport) + " : " + score;
                    }
                    else
                    {
                        score -= 100000;

                        _DEBUG += "\nNot interesting transport -100000 : " + score;
                    }
                }
                    // car/train
                else if (trans.Informations.Type == Squadron.eType.SupplyCar ||
                         trans.Informations.Type == Squadron.eType.SupplyTrain)
                {
                    if (trans.CanGarrisonUnit(_CurrentSquadron))
                    {
                        // can transport + hurt : +150
                        if (_CurrentSquadron.CurrentStrength <= MIN_STRENGTH_TO_HEAL ||
                            m_TransportRetrievingUnits.Contains(trans))
                        {
                            score += 150 + (int)(100f * trans.NumGarrisonedUnits() / trans.Skills.MaxUnitTransport);

                            _DEBUG += "\nTransport ship nearby " + trans + " 150 +  " + (int)(100f * trans.NumGarrisonedUnits() / trans.Skills.MaxUnitTransport) + " : " + score;

                            // can transport : + 100
                            score += 100 + (int)((float)_CurrentSquadron.CurrentStrength / _CurrentSquadron.Skills.Strength);
                        }
                    }
                }
            }

            // foreach attackable : 10 with modifier
            List<GameObject> attacables = SquadronsManager.Instance.GetSquadronsReachable(_CurrentSquadron, _CurrentNode.NodeCase);
            foreach (GameObject attacable in attacables)
            {
                Squadron enemySquad = attacable.GetComponent<Squadron>();

                _DEBUG += "\n\nAttackable " + enemySquad;
                int allies = 10;
                foreach (Case neighbour in enemySquad.LinkedCase.SurroundingCases)
                {
                    _DEBUG += "\nSurrounding Case " + neighbour;
                    if (neighbour.LinkedSquadron != null &&
                        neighbour.LinkedSquadron.Informations.Country == _CurrentSquadron.Informations.Country)
                    {
                        // Friendly neighbours of the target count as support only if they are in
                        // this phase's list before the current index, that is, if they have
                        // already moved.
                        int index = m_ActiveSquadrons.IndexOf(neighbour.LinkedSquadron);
                        if (index != -1 &&
                            index < m_CurrentSquadron)
                        {
                            allies += 5;
                            _DEBUG += "\nMoved squadron " + 5;
                        }
                    }
                }

                // For example, with two supporting neighbours the allies value is 20. At strength
                // 6 against 3 that adds 20 * 6 / 3 = 40.
                score += (int)((float)allies * _CurrentSquadron.CurrentStrength / enemySquad.CurrentStrength);

                _DEBUG += "\nAttackable " + (float)_CurrentSquadron.CurrentStrength / enemySquad.CurrentStrength  + " Allies " + allies + " => " + (int)((float)allies * _CurrentSquadron.CurrentStrength / enemySquad.CurrentStrength) + " : " + score;

                // + 15 if behind the attackable squad
                Quaternion lookAt = Quaternion.LookRotation(enemySquad.transform.position - _CurrentNode.NodeCase.transform.position);
                // Both yaw angles are in 0 to 360, so the difference is between -360 and 360, and
                // one wrap brings it into 0 to 360. A result within 90 degrees means the enemy
                // faces roughly the same way the attacker looks, so the node is behind it. For
                // example, yaws of 10 and 0 give 10, which adds 15.
                int faceTo = Mathf.RoundToInt(enemySquad.transform.localEulerAngles.y - lookAt.eulerAngles.y);
                if (faceTo < 0)
                {
                    faceTo += 360;
                }

                if (faceTo > 270 || faceTo < 90)
                {
                    score += 15;
                    _DEBUG += "\nBehind Attackable " + 15 + " : " + score;
                }
            }

            // + 80 per attackable/repairable building
            List<GameObject> buildingsReachable = SquadronsManager.Instance.GetBuildingsReachable(_CurrentSquadron, _CurrentNode.NodeCase);
            // Each building that can be attacked or repaired from the node is worth 80.
            score += buildingsReachable.Count * 80;

            _DEBUG += "\n\nAttackable/Repairable Building * 80 " + buildingsReachable.Count * 80 + " : " + score;

            // + 10 per digable case
            List<GameObject> digableTilesReachable = SquadronsManager.Instance.GetCasesReachable(_CurrentSquadron, _CurrentNode.NodeCase);
            score += digableTilesReachable.Count * 10;

            _DEBUG += "\n\nDig * 10 " + digableTilesReachable.Count * 10 + " : " + score;

            // -distance : go toward objectives
            int dist = HexagonHelper.GetDistance(_CurrentSquadron.LinkedCase, _CurrentNode.NodeCase);
            _DEBUG += "\n\nDistance to case " + dist;

            // for each path end node
            foreach (AIPathNode endNode in m_FSM.SquadronEndNodes[_CurrentSquadron])
            {
                _DEBUG += "\n\n*** Check " + endNode.NodeCase + " G " + endNode.G;

                Building endNodeBuilding = endNode.NodeCase.GetComponent<Building>();

                // try to find it in path
                AIPathNode nodeInPath;
                // Returns how far the node lies from that path and the path node it matches.
                // Distances below 1 are raised to 1 so the division further down stays finite and
                // an on-path node is not boosted beyond 1.
                float fCaseDist = endNode.GetCaseDistanceFromPath(_CurrentNode.NodeCase, out nodeInPath);

                if (fCaseDist < 1)
                {
                    fCaseDist = 1;
                    _DEBUG += "\nOn Path";
                }

                _DEBUG += "\nDistance " + fCaseDist + " G " + nodeInPath.G + " Moves " + nodeInPath.NumMoves;

                // Reached our numMoves, the best, the closer to the end of the path the better
                float finalScore = (nodeInPath.NumMoves * 2.0f) / (endNode.NumMoves);

                _DEBUG += "\nClose to the end ? " + (finalScore / 2f) + " => " + finalScore;

                // numMoves * numMoves / distance (witch is already include our distance from searched)
                finalScore *= (nodeInPath.NumMoves * nodeInPath.NumMoves) / fCaseDist;

                _DEBUG += "\nBase NumMoves² " + nodeInPath.NumMoves * nodeInPath.NumMoves + " * Dist => " + (nodeInPath.NumMoves * nodeInPath.NumMoves) / fCaseDist + " ==>> " + finalScore;

                // * Strength if enemy building
                if (!endNodeBuilding.InstInformations.IsOwned)
                {
                    finalScore *= _CurrentSquadron.Skills.Strength * 1.5f;

                    _DEBUG += "\nCapture " + _CurrentSquadron.Skills.Strength + " * 1.5 => " + 1.5f * _CurrentSquadron.Skills.Strength + " ==>> " + finalScore;
                }
                    // * misingStrength if friendly building
                else if (endNodeBuilding.InstInformations.Owner == _CurrentSquadron.Informations.Country)
                {
                    finalScore *= (_CurrentSquadron.Skills.Strength - _CurrentSquadron.CurrentStrength) * 1.0f;

                    _DEBUG += "\nFriend " + (_CurrentSquadron.Skills.Strength - _CurrentSquadron.CurrentStrength) + " * 1 => " + 1.0f * (_CurrentSquadron.Skills.Strength - _CurrentSquadron.CurrentStrength) + " ==>> " + finalScore;
                }
                    // or * curStrength if enemy squad
                else
                {
                    finalScore *= _CurrentSquadron.CurrentStrength * 1.0f;

                    _DEBUG += "\nEnemy " + _CurrentSquadron.CurrentStrength + " * 1 => " + 1.0f * _CurrentSquadron.CurrentStrength + " ==>> " + finalScore;
                }

                // Add Dist to final score to avoid don't move part
                float distToObj1 = (finalScore < 1) ? 0 : (dist * 2.0f);

                // Divide by distance to prior closest case
                float distToObj2 = (dist <= 1) ? 1 : (dist / 2.0f);

                score += (int)((finalScore + distToObj1) / distToObj2);

                _DEBUG += "\nDist " + dist + " Mod " + distToObj1 + " / " + distToObj2 + " c/2 " + (dist / 2) + " => " + (int)((finalScore + distToObj1) / distToObj2) + " : " + score;
            }
        }

        _DEBUG = score + " " + _DEBUG;

        return score;
    }

    // Move a squadron and return true if it's moving
    private bool MoveSquadron(Squadron _CurrentSquadron)
    {
        int bestNode = -1;
        int bestScore = -1;
        List<SquadronPathNode> reachableNodes = null;

        if (_CurrentSquadron.LinkedCase != null)
        {
            // Pathfinding state is opened here and cleared in OnEndMove, or in Update when no move
            // happens.
            _CurrentSquadron.StartPathfinding();

            m_FSM.ComputePathfindingForSquadron(_CurrentSquadron);

            reachableNodes = _CurrentSquadron.GetReachableNodes();

            DEBUG_ReachableNodesPos.Clear();
            DEBUG_ReachableNodes.Clear();

            // Transport Specific : Want to move far away close to HQ
            // => Update : Lists transport which want to leave / retrieve units
            if (_CurrentSquadron.Informations.Type == Squadron.eType.TransportShip)
            {
                List<Squadron> ourMovableSquads = SquadronsManager.Instance.GetSquadronsFromCountry(_CurrentSquadron.Informations.Country);

                int numGroundSquads = 0;

                foreach (Squadron squad in ourMovableSquads)
                {
                    if (squad.IsSelectable &&
                        squad != _CurrentSquadron &&
                        squad.Informations.MovementType == Squadron.eMovementType.Ground &&
                        !squad.Skills.TransportSquad &&
                        squad.Skills.CombatSquad &&
                        _CurrentSquadron.CanGarrisonUnit(squad))
                    {
                        numGroundSquads++;
                    }
                }

                if (_CurrentSquadron.NumGarrisonedUnits() < MIN_SQUADRONS_TO_CARRY &&
                    !_CurrentSquadron.IsFull &&
                    numGroundSquads > 0)
                {
                    m_TransportRetrievingUnits.Add(_CurrentSquadron);
                }
                else
                {
                    m_TransportLeavingUnits.Add(_CurrentSquadron);
                }
            }
                // Supply Specific => Update : Lists cars which want to leave/retrieve units
            else if (_CurrentSquadron.Informations.Type == Squadron.eType.SupplyCar ||
                     _CurrentSquadron.Informations.Type == Squadron.eType.SupplyTrain)
            {
                List<Squadron> ourMovableSquads = SquadronsManager.Instance.GetSquadronsFromCountry(_CurrentSquadron.Informations.Country);

                int numHurtSquads = 0;

                foreach (Squadron squad in ourMovableSquads)
                {
                    if (squad.IsSelectable &&
                        squad != _CurrentSquadron &&
                        !squad.Skills.TransportSquad &&
                        _CurrentSquadron.CanGarrisonUnit(squad) &&
                        squad.CurrentStrength <= MIN_STRENGTH_TO_HEAL)
                    {
                        numHurtSquads++;
                    }
                }

                int numHurtUnits = 0;

                foreach (Squadron squad in _CurrentSquadron)
                {
                    if (squad.CurrentStrength <= MIN_STRENGTH_TO_HEAL)
                    {
                        numHurtUnits++;
                    }
                }

                // A supply is retrieving when it has room and either no one is hurt or it is still
                // collecting. Otherwise it leaves only if a non-full friendly building is within
                // MIN_DIST_TO_BUILDING of its current case, and if not it joins neither list.
                if (!_CurrentSquadron.IsFull &&
                    ((numHurtUnits == 0 && numHurtSquads == 0) || (numHurtUnits < MIN_SQUADRONS_TO_CARRY && numHurtSquads > 0)))
                {
                    m_TransportRetrievingUnits.Add(_CurrentSquadron);
                }
                else
                {
                    List<Building> myBuildings = BuildingsManager.Instance.GetBuildingsFromCountry(_CurrentSquadron.Informations.Country);

                    int closest = -1;

                    foreach (Building building in myBuildings)
                    {
                        int buildingDist = HexagonHelper.GetDistance(building.GetComponent<Case>(), _CurrentSquadron.LinkedCase);

                        if (!building.IsFull)
                        {
                            if (closest == -1 || buildingDist < closest)
                            {
                                closest = buildingDist;
                            }
                        }
                    }

                    // closest stays -1 when no non-full building exists.
                    if (closest != -1 && closest <= MIN_DIST_TO_BUILDING)
                    {
                        m_TransportLeavingUnits.Add(_CurrentSquadron);
                    }
                }
            }

            // Try move to all reachable nodes
            for (int i = 0; i < reachableNodes.Count; i++)
            {
                // Are we able to move and attack from this node
                if (!m_WillAttackAfter || _CurrentSquadron.CanMoveAndAttackFromNode(reachableNodes[i]))
                {
                    string DEBUG_nodeLog = string.Empty;
                    int nodeScore = ComputeNodeScore(_CurrentSquadron, reachableNodes[i], out DEBUG_nodeLog);

                    DEBUG_ReachableNodesPos.Add(reachableNodes[i].NodeCase.transform.position);
                    DEBUG_ReachableNodes.Add(DEBUG_nodeLog);

                    // The highest score wins. On a tie the first node found is kept.
                    if (bestNode == -1 || nodeScore > bestScore)
                    {
                        bestNode = i;
                        bestScore = nodeScore;
                    }
                }
            }
        }

        // Moves only for a positive best score, so the large penalties and negative totals keep
        // the squadron in place. Squadron.Move calls OnEndMove when the move ends.
        if (bestNode != -1 && bestScore > 0 && _CurrentSquadron.Move(reachableNodes[bestNode], OnEndMove))
        {
            Debug.Log(_CurrentSquadron + " moved to " + reachableNodes[bestNode].NodeCase);

            // if we've moved into a transport, capture or repair a building, or ended in range of an enemy:
            // wait for the squad to have done his job before moving the next squadron
            if (_CurrentSquadron.Skills.TransportSquad ||
                reachableNodes[bestNode].NodeCase.GetComponent<Building>() != null ||
                (reachableNodes[bestNode].NodeCase.LinkedSquadron != null && reachableNodes[bestNode].NodeCase.LinkedSquadron != _CurrentSquadron))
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
        }

        return false;
    }

    /// <summary>
    /// Closes the gate, waits MOVEMENT_DELAY seconds, then reopens it. It runs on the brain's
    /// MonoBehaviour through StartCoroutine.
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

        // A missing opponent headquarters counts as a win and ends the phase at once.
        bool weHaveWon = !BuildingsManager.Instance.HasHeadquarters(m_FSM.LinkedPlayer.OpponentSide);

        // The end check runs only when the gate is open, so a move that is still in progress
        // finishes first.
        if (m_CanNextSquadronMove)
        {
            // End Condition
            if (weHaveWon || m_MovedSquadrons >= m_ActiveSquadrons.Count)
            {
                if (weHaveWon)
                {
                    m_FSM.ChangeState<DefaultStateWait<Brain>>();
                }
                else if (m_WillAttackAfter)
                {
                    // Hands the possibly changed squadron list to the attack state.
                    m_FSM.ChangeState<BrainStateAttack_v3>().Setup(m_ActiveSquadrons);
                }
                else
                {
                    m_FSM.ChangeState<DefaultStateWait<Brain>>();
                }

                return;
            }
        }

        // Move each unit
        while ((DEBUG_AllTheWay || DEBUG_ShowCurrentUnit == -1) &&
               m_CanNextSquadronMove &&
               m_CurrentSquadron < m_ActiveSquadrons.Count)
        {
            Squadron currentSquadron = m_ActiveSquadrons[m_CurrentSquadron];

            // if moveable update
            if (currentSquadron.IsSelectable)
            {
                if (!m_WillAttackAfter || currentSquadron.Skills.CanMoveAndAttack)
                {
                    // A squadron that could not move is counted here. One that moved is counted
                    // later by OnEndMove.
                    if (!MoveSquadron(currentSquadron))
                    {
                        currentSquadron.ClearPathfinding();
                        m_MovedSquadrons++;
                    }

                    // DEBUG
                    DEBUG_ShowCurrentUnit = m_CurrentSquadron;
                }
                else
                {
                    // With an attack to follow, a squadron that cannot both move and attack is
                    // counted as done without moving.
                    m_MovedSquadrons++;

                    // DEBUG
                    DEBUG_ShowCurrentUnit = -1;
                }

                m_CurrentSquadron++;
            }
                // else destroyed or captured, remove it
            else
            {
                // Removing the entry without raising the index makes the next squadron take its
                // place.
                m_ActiveSquadrons.RemoveAt(m_CurrentSquadron);
            }

            // Runs for every squadron visited in this pass, including ones just removed from the
            // list.
            currentSquadron.ReenterGarrison();
        }
    }

    #region DEBUG
    /// <summary>
    /// Debug overlay for the step-by-step view. It shows the path costs toward each end node of the
    /// shown unit and a score button for each scored node. It also shows the log of the chosen node
    /// and NEXT and END buttons that resume Update.
    /// </summary>
    public void DEBUG_GUI()
    {
        // While DEBUG_AllTheWay is set (its default, or once END is pressed), this resets the pause
        // every GUI frame, and Update runs without stopping.
        if (DEBUG_AllTheWay)
        {
            DEBUG_ShowCurrentUnit = -1;
            return;
        }

        if (DEBUG_ShowCurrentUnit != -1)
        {
            // Scores for next node
            foreach (AIPathNode nodeEnd in m_FSM.SquadronEndNodes[m_ActiveSquadrons[DEBUG_ShowCurrentUnit]])
            {
                GUI.color = new Color(1, 0, 0, 1);
                // Walks each end node back through its parent nodes, labelling every case on the
                // path with its G value.
                for (AIPathNode curNode = nodeEnd;
                    curNode != null;
                    curNode = curNode.ParentNode)
                {
                    Vector3 pos = Camera.main.WorldToScreenPoint(curNode.NodeCase.transform.position);
                    GUI.Button(new Rect(pos.x - 15, Camera.main.pixelHeight - pos.y - 20, 30, 20),
                                string.Empty + curNode.G);
                }
            }

            GUI.color = Color.white;

            for (int i = 0; i < DEBUG_ReachableNodes.Count; i++)
            {
                Vector3 pos = Camera.main.WorldToScreenPoint(DEBUG_ReachableNodesPos[i]);

                // The button label is the score, which ComputeNodeScore placed before the first
                // space of the log.
                if (GUI.Button(new Rect(pos.x - 20, Camera.main.pixelHeight - pos.y - 10, 40, 20), DEBUG_ReachableNodes[i].Substring(0, DEBUG_ReachableNodes[i].IndexOf(" "))))
                {
                    DEBUG_SelectedNode = i;
                    Debug.Log(DEBUG_ReachableNodes[DEBUG_SelectedNode]);
                }
            }

            if (DEBUG_SelectedNode != -1)
            {
                // One line of the log takes 20 pixels of the scroll area's content height.
                int height = DEBUG_ReachableNodes[DEBUG_SelectedNode].Split('\n').Length;

                DEBUG_SrollPos = GUI.BeginScrollView(new Rect(10, Camera.main.pixelHeight - 120, Camera.main.pixelWidth - 20, 100), DEBUG_SrollPos, new Rect(0, 0, Camera.main.pixelWidth - 20, height * 20));
                GUI.Label(new Rect(0, 0, Camera.main.pixelWidth - 20, height * 20), DEBUG_ReachableNodes[DEBUG_SelectedNode]);
                GUI.EndScrollView();
            }

            if (GUI.Button(new Rect(10, 150, 50, 20), "NEXT"))
            {
                // Clearing the shown unit lets the Update loop go on to the next squadron.
                DEBUG_ShowCurrentUnit = -1;
                DEBUG_SelectedNode = -1;
            }
        }

        if (GUI.Button(new Rect(10, 180, 50, 20), "END"))
        {
            DEBUG_AllTheWay = true;
        }
    }
    #endregion
}
