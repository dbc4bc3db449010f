/*
 * Moves the brain's squadrons one at a time to the best-scoring reachable hex. Setup takes a copy
 * of the squadrons sorted weakest first. Each Update lets the next squadron pathfind, score every
 * reachable node through ComputeNodeScore and start a move; its OnEndMove callback turns it toward
 * adjacent enemies and counts it as finished. A coroutine pauses MOVEMENT_DELAY seconds between
 * moves. Once every squadron is counted, or the opponent's headquarters is gone, the state hands
 * over to BrainStateAttack_v2 when an attack was requested, and to the wait state otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BrainStateMove_v2 : State<Brain>
{
	#region Class Management

	public BrainStateMove_v2() { }

    #endregion

    #region State Management

    public override void Start()
	{
		// Always call super.Start() first to create the animator component
		base.Start();

        Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " Start Moving");
    }

	public override void End()
	{
		base.End();

        Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " End Moving");
    }

    #endregion

    #region Move Management

    /// <summary>
    /// Sorts ascending by CurrentStrength, then by TotalActionPoints, so the weakest squadron moves
    /// first. Example: strengths 3 and 7 put the 3 first, and two squadrons at strength 5 with 2
    /// and 4 action points put the 2 first.
    /// </summary>
    private static int SortByHealthAndActionPoints(Squadron a, Squadron b)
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

    public void Setup(bool _WillAttackAfter, List<Squadron> _MovingSquadrons)
    {
        // The list is copied, so sorting and later removals leave the caller's list unchanged.
        m_ActiveSquadrons = new List<Squadron>(_MovingSquadrons);
        m_ActiveSquadrons.Sort(SortByHealthAndActionPoints);

        m_CurrentSquadron = 0;
        m_MovedSquadrons = 0;
        m_WillAttackAfter = _WillAttackAfter;

        // With no opposing headquarters the state is left at once.
        if (!BuildingsManager.Instance.HasHeadquarters(m_FSM.LinkedPlayer.OpponentSide))
        {
            m_FSM.ChangeState<DefaultStateWait<Brain>>();
        }
    }

    /// <summary>
    /// Runs when a squadron's move finishes. It clears the path data, turns the squadron toward the
    /// side with the most adjacent enemies, and counts the squadron as moved, which Update uses to
    /// decide when the phase ends.
    /// </summary>
    private void OnEndMove(Squadron _EndMoveSquadron)
    {
        _EndMoveSquadron.ClearPathfinding();

        if (_EndMoveSquadron.LinkedCase != null)
        {
            int[] EnemyAdjacent = new int[_EndMoveSquadron.LinkedCase.SurroundingCases.Length];
            for (int i = 0; i < EnemyAdjacent.Length; i++)
            {
                EnemyAdjacent[i] = 0;
            }

            // GetRotationToSideOrReverse maps each side index to an index into SurroundingCases.
            // An enemy on side i adds one to side i and to both neighbouring sides; (i + 5) %
            // Length is the previous side when there are six cases.
            for (int i = 0; i < EnemyAdjacent.Length; i++)
            {
                Case Current = _EndMoveSquadron.LinkedCase.SurroundingCases[HexagonHelper.GetRotationToSideOrReverse(i)];

                if (Current.LinkedSquadron != null
                    && Current.LinkedSquadron.Informations.Country != _EndMoveSquadron.Informations.Country)
                {
                    EnemyAdjacent[(i + 5) % EnemyAdjacent.Length]++;
                    EnemyAdjacent[i]++;
                    EnemyAdjacent[(i + 1) % EnemyAdjacent.Length]++;
                }
            }

            // Picks the highest count and keeps the lowest index on ties. A count of 1 qualifies
            // only when both neighbours are also 1. Example: one enemy on side 2 gives counts
            // 0,1,1,1,0,0; side 1 fails because side 0 is 0, side 2 passes, and side 3 fails
            // because side 4 is 0, so the squadron faces side 2.
            int BestEnemy = -1;
            int MaxEnemy = -1;

            for (int i = 0; i < EnemyAdjacent.Length; i++)
            {
                if (EnemyAdjacent[i] > 0)
                {
                    if (BestEnemy == -1 || EnemyAdjacent[i] > MaxEnemy)
                    {
                        if (EnemyAdjacent[i] > 1 || (EnemyAdjacent[(i + 5) % EnemyAdjacent.Length] == 1 && EnemyAdjacent[(i + 1) % EnemyAdjacent.Length] == 1))
                        {
                            BestEnemy = i;
                            MaxEnemy = EnemyAdjacent[i];
                        }
                    }
                }
            }

            if (BestEnemy != -1)
            {
                Vector3 WatchRotation = new Vector3(0, HexagonHelper.ComputeRotationFromTiled(BestEnemy), 0);
                _EndMoveSquadron.transform.localEulerAngles = WatchRotation;
            }
        }

        // The squadron is counted even when it stands on no case, so every finished move advances
        // the end condition in Update.
        m_MovedSquadrons++;
    }

    /// <summary>
    /// Scores one reachable node as a sum of terms: influence, terrain modifiers, building or
    /// nearby-enemy terms, attack chances, reachable buildings and cases, and progress along each
    /// AI path the brain computed. _DEBUG receives the same breakdown as text, prefixed by the
    /// final score. Higher is better, and MoveSquadron only moves to a node scoring above 0.
    /// </summary>
    private int ComputeNodeScore(Squadron _CurrentSquadron, SquadronPathNode _CurrentNode, out string _DEBUG)
    {
        // The influence percentage is scaled by 10 and truncated toward zero by the int cast.
        int Score = (int)(10 * m_FSM.InfluenceMapping.GetTotalInfluencePercentAt(_CurrentNode.PosX, _CurrentNode.PosZ));

        _DEBUG = string.Empty + _CurrentNode.NodeCase + " Base " + Score;
        Score += _CurrentNode.NodeCase.GroundAttackModifier;
        Score += _CurrentNode.NodeCase.GroundDefenseModifier;
        _DEBUG += "\nModifier : " + _CurrentNode.NodeCase.GroundAttackModifier + "/" + _CurrentNode.NodeCase.GroundDefenseModifier + " : " + Score;

        Building CaseBuilding = _CurrentNode.NodeCase.GetComponent<Building>();
        if (CaseBuilding != null)
        {
            _DEBUG += "\n\nBuilding";
            if (CaseBuilding.InstInformations.IsOwned
                && CaseBuilding.InstInformations.Owner == _CurrentSquadron.Informations.Country)
            {
                // On an own building, a full one is pushed far down by -200 and an open one is
                // worth 5 per missing strength point. Example: Skills.Strength 10 with
                // CurrentStrength 6 adds 20, while a squadron at full strength adds 0.
                if (CaseBuilding.IsFull)
                {
                    Score -= 200;
                    _DEBUG += "\nFull -200 : " + Score;
                }
                else
                {
                    Score += (_CurrentSquadron.Skills.Strength - _CurrentSquadron.CurrentStrength) * 5;
                    _DEBUG += "\nNot Full " + ((_CurrentSquadron.Skills.Strength - _CurrentSquadron.CurrentStrength) * 5) + " : " + Score;
                }
            }
            else if (!CaseBuilding.InstInformations.IsOwned || !CaseBuilding.IsAlive)
            {
                // Unowned or dead buildings add a flat 50; a living building owned by another
                // country adds nothing here.
                Score += 50;
                _DEBUG += "\nCapture 50 : " + Score;
            }
        }
        else
        {
            _DEBUG += "\n\nCase";
            // On an open case, each adjacent enemy squadron costs 10.
            foreach (Case SurroundingCase in _CurrentNode.NodeCase.SurroundingCases)
            {
                _DEBUG += "\nSurrounding Case " + SurroundingCase;
                if (SurroundingCase.LinkedSquadron != null
                    && SurroundingCase.LinkedSquadron.Informations.Country != _CurrentSquadron.Informations.Country)
                {
                    Score -= 10; // Squadron and Case Strength
                    _DEBUG += "\nEnemy Arround -" + 10 + " : " + Score;
                }
            }
        }

        List<GameObject> Opponents = SquadronsManager.Instance.GetSquadronsReachable(_CurrentSquadron, _CurrentNode.NodeCase);
        foreach (GameObject OpponentObject in Opponents)
        {
            Squadron Opponent = OpponentObject.GetComponent<Squadron>();

            _DEBUG += "\n\nAttackable " + Opponent;
            // Allies starts at 10 and gains 5 for each of our squadrons next to the opponent that
            // sits earlier in m_ActiveSquadrons than the current index, meaning it has already
            // been handled this turn.
            int Allies = 10;
            foreach (Case SurroundingCase in Opponent.LinkedCase.SurroundingCases)
            {
                _DEBUG += "\nSurrounding Case " + SurroundingCase;
                if (SurroundingCase.LinkedSquadron != null
                    && SurroundingCase.LinkedSquadron.Informations.Country == _CurrentSquadron.Informations.Country)
                {
                    int AllyIndex = m_ActiveSquadrons.IndexOf(SurroundingCase.LinkedSquadron);
                    if (AllyIndex != -1 && AllyIndex < m_CurrentSquadron)
                    {
                        Allies += 5; // *2 Enough
                        _DEBUG += "\nMoved squadron " + 5;
                    }
                }
            }

            // Scales Allies by the strength ratio. Example: Allies 15, own strength 6 and opponent
            // strength 4 give 15 × 1.5 = 22.5, truncated to 22.
            Score += (int)(Allies * (float)_CurrentSquadron.CurrentStrength / Opponent.CurrentStrength);
            _DEBUG += "\nAttackable " + ((float)_CurrentSquadron.CurrentStrength / Opponent.CurrentStrength) + " Allies " + Allies + " => " + ((int)(Allies * (float)_CurrentSquadron.CurrentStrength / Opponent.CurrentStrength)) + " : " + Score;

            Quaternion ToLookAt = Quaternion.LookRotation(Opponent.transform.position - _CurrentNode.NodeCase.transform.position);
            // Difference between the opponent's yaw and the yaw looking from this node toward it,
            // brought into 0 to 360. A value under 90 or over 270 means the opponent faces roughly
            // away from this node, which earns 15.
            int Angle = Mathf.RoundToInt(Opponent.transform.localEulerAngles.y - ToLookAt.eulerAngles.y);
            if (Angle < 0)
            {
                Angle += 360;
            }
            if (Angle > 270 || Angle < 90)
            {
                Score += 15;
                _DEBUG += "\nBehind Attackable " + 15 + " : " + Score;
            }
        }

        List<GameObject> Buildings = SquadronsManager.Instance.GetBuildingsReachable(_CurrentSquadron, _CurrentNode.NodeCase);
        // Each reachable building adds 10, and each reachable case below adds 2.
        Score += Buildings.Count * 10;
        _DEBUG += "\n\nAttackable/Repairable Building *10 " + (Buildings.Count * 10) + " : " + Score;

        List<GameObject> Holes = SquadronsManager.Instance.GetCasesReachable(_CurrentSquadron, _CurrentNode.NodeCase);
        Score += Holes.Count * 2;
        _DEBUG += "\n\nDig *2 " + (Holes.Count * 2) + " : " + Score;


        // Hex distance from the squadron's current case, used for the path term's bonus and
        // divider below.
        int CaseDistance = HexagonHelper.GetDistance(_CurrentSquadron.LinkedCase, _CurrentNode.NodeCase);
        _DEBUG += "\n\nDistance to case " + CaseDistance;

        // Adds one term per end node of the squadron's AI paths. The node's distance from the path
        // is held at no less than 1, so the divisions below stay finite.
        foreach (AIPathNode PathNode in m_FSM.SquadronEndNodes[_CurrentSquadron])
        {
            _DEBUG += "\n\n*** Check " + PathNode.NodeCase + " G " + PathNode.G;
            Building BuildingOnPath = PathNode.NodeCase.GetComponent<Building>();

            AIPathNode ClosestNode;
            float CaseDistanceFromPath = PathNode.GetCaseDistanceFromPath(_CurrentNode.NodeCase, out ClosestNode);
            if (CaseDistanceFromPath < 1)
            {
                CaseDistanceFromPath = 1;
                _DEBUG += "\nOn Path";
            }
            _DEBUG += "\nDistance " + CaseDistanceFromPath + " G " + ClosestNode.G + " Moves " + ClosestNode.NumMoves;

            // Starts from twice the share of the path covered at the closest path node, then
            // multiplies by that node's move count squared divided by the distance from the path.
            float MoveToEnd = (2.0f * ClosestNode.NumMoves) / PathNode.NumMoves;
            _DEBUG += "\nClose to the end ? " + (MoveToEnd / 2.0f) + " => " + MoveToEnd;

            MoveToEnd *= ((ClosestNode.NumMoves * ClosestNode.NumMoves) / CaseDistanceFromPath);
            _DEBUG += "\nBase NumMoves² " + (ClosestNode.NumMoves * ClosestNode.NumMoves) + " * Dist => " + (ClosestNode.NumMoves * ClosestNode.NumMoves / CaseDistanceFromPath) + " ==>> " + MoveToEnd;

            // Weighted by the owner of the building at the path end. Unowned uses 1.5 ×
            // Skills.Strength, our own uses the missing strength (0 at full health), and an
            // enemy's uses CurrentStrength.
            if (!BuildingOnPath.InstInformations.IsOwned)
            {
                MoveToEnd *= _CurrentSquadron.Skills.Strength * 1.5f;
                _DEBUG += "\nCapture " + _CurrentSquadron.Skills.Strength + " * 1.5 => " + (1.5f * _CurrentSquadron.Skills.Strength) + " ==>> " + MoveToEnd;
            }
            else if (BuildingOnPath.InstInformations.Owner == _CurrentSquadron.Informations.Country)
            {
                MoveToEnd *= (_CurrentSquadron.Skills.Strength - _CurrentSquadron.CurrentStrength) * 1;
                _DEBUG += "\nFriend " + (_CurrentSquadron.Skills.Strength - _CurrentSquadron.CurrentStrength) + " * 1 => " + (1 * (_CurrentSquadron.Skills.Strength - _CurrentSquadron.CurrentStrength)) + " ==>> " + MoveToEnd;
            }
            else
            {
                MoveToEnd *= _CurrentSquadron.CurrentStrength * 1f;
                _DEBUG += "\nEnemy " + _CurrentSquadron.CurrentStrength + " * 1 => " + (1 * _CurrentSquadron.CurrentStrength) + " ==>> " + MoveToEnd;
            }

            // Example: the closest node is at 2 moves of a 4-move path, 1 case off the path, with
            // an unowned building and Strength 10, giving 1 × 4 × 15 = 60. A case distance of 4
            // then gives Modifier 8 and Divider 2, adding (60 + 8) / 2 = 34. A MoveToEnd below 1
            // gets no modifier, and distances of 0 or 1 divide by 1.
            float Modifier = MoveToEnd < 1 ? 0 : CaseDistance * 2;
            // A *2 Dist, +1 or /2
            float Divider = CaseDistance <= 1 ? 1 : CaseDistance / 2.0f;

            Score += (int)((MoveToEnd + Modifier) / Divider);
            _DEBUG += "\nDist " + CaseDistance + " Mod " + Modifier + " / " + Divider + " c/2 " + (CaseDistance/2) + " => " + (int)((MoveToEnd + Modifier) / Divider) + " : " + Score;
        }

        // Putting the score first lets DEBUG_GUI label each node with the text before the first
        // space.
        _DEBUG = Score + " " + _DEBUG;

        return Score;
    }

    /// <summary>
    /// Runs pathfinding for one squadron, scores its reachable nodes and starts a move to the best
    /// one. When an attack follows, only nodes it can also attack from are scored, and ties keep
    /// the earliest node. A squadron with no case, no scored node or a best score of 0 or less does
    /// not move, and false is returned.
    /// </summary>
    private bool MoveSquadron(Squadron _CurrentSquadron)
	{
        int BestNodeID = -1;
        int BestScore = -1;

        List<SquadronPathNode> PossibleNodes = null;
        if (_CurrentSquadron.LinkedCase != null)
        {
            _CurrentSquadron.StartPathfinding();
            m_FSM.ComputePathfindingForSquadron(_CurrentSquadron);

            PossibleNodes = _CurrentSquadron.GetReachableNodes();
            DEBUG_ReachableNodesPos.Clear();
            DEBUG_ReachableNodes.Clear();
            for (int i = 0; i < PossibleNodes.Count; i++)
            {
                if (!m_WillAttackAfter || _CurrentSquadron.CanMoveAndAttackFromNode(PossibleNodes[i]))
                {
                    string DEBUG;
                    int Score = ComputeNodeScore(_CurrentSquadron, PossibleNodes[i], out DEBUG);

                    DEBUG_ReachableNodesPos.Add(PossibleNodes[i].NodeCase.transform.position);
                    DEBUG_ReachableNodes.Add(DEBUG);

                    if (BestNodeID == -1 || Score > BestScore)
                    {
                        BestNodeID = i;
                        BestScore = Score;
                    }
                }
            }
        }

        // PossibleNodes is null only when BestNodeID is -1, and that check comes first, so the
        // list is never indexed in that case.
        if (BestNodeID != -1 && BestScore > 0 && _CurrentSquadron.Move(PossibleNodes[BestNodeID], OnEndMove))
        {
            Debug.Log(_CurrentSquadron + " moved to " + PossibleNodes[BestNodeID].NodeCase);
            // StartCoroutine runs the coroutine up to its first yield at once.
            // m_CanNextSquadronMove is therefore already false when this returns, and the loop in
            // Update stops until the delay passes.
            m_FSM.StartCoroutine(WaitForNextSquadronToMove());
            return true;
        }
        else
        {
            Debug.Log(_CurrentSquadron + " couldn't move anywhere!");
            return false;
        }
    }

    private IEnumerator WaitForNextSquadronToMove()
    {
        m_CanNextSquadronMove = false;
        yield return new WaitForSeconds(MOVEMENT_DELAY);
        m_CanNextSquadronMove = true;
    }

    #endregion

    private const float MOVEMENT_DELAY = 0.4f;
    private const int MIN_STRENGTH_TO_HEAL = 2;
    private List<Squadron> m_ActiveSquadrons;
    /// <summary>
    /// Index of the next squadron to handle in m_ActiveSquadrons; squadrons before it have already
    /// had their turn.
    /// </summary>
    private int m_CurrentSquadron;
    /// <summary>
    /// Counts squadrons whose turn is over. OnEndMove, a failed move, or a skip because a squadron
    /// cannot move and attack each add one.
    /// </summary>
    private int m_MovedSquadrons;
    private bool m_WillAttackAfter;
    /// <summary>
    /// Cleared for MOVEMENT_DELAY seconds after each started move.
    /// </summary>
    private bool m_CanNextSquadronMove = true;

	public override void Update()
	{
		// Always call super.Update() first to let the animator component do its thing
		base.Update();

        bool HasEnemyHQ = BuildingsManager.Instance.HasHeadquarters(m_FSM.LinkedPlayer.OpponentSide);

        // The phase ends only while no movement delay is running, once every remaining squadron is
        // counted as moved or the enemy headquarters is gone.
        if (m_CanNextSquadronMove && (!HasEnemyHQ || m_MovedSquadrons >= m_ActiveSquadrons.Count))
        {
            if (!HasEnemyHQ)
            {
                m_FSM.ChangeState<DefaultStateWait<Brain>>();
            }
            else if (m_WillAttackAfter)
            {
                // m_ActiveSquadrons still holds the squadrons in moving order, minus any removed
                // as not selectable.
                m_FSM.ChangeState<BrainStateAttack_v2>().Setup(m_ActiveSquadrons);
            }
            else
            {
                m_FSM.ChangeState<DefaultStateWait<Brain>>();
            }

            return;
        }

        // Unless DEBUG_AllTheWay is set, moves are paused while a debug unit is being shown, until
        // NEXT or END clears it.
        if (DEBUG_AllTheWay || DEBUG_ShowCurrentUnit == -1)
        {
            // Skipped and failed squadrons are handled in the same frame; the loop stops after a
            // started move, when the delay flag drops.
            while (m_CanNextSquadronMove && m_CurrentSquadron < m_ActiveSquadrons.Count)
            {
                Squadron CurrentSquadron = m_ActiveSquadrons[m_CurrentSquadron];

                if (CurrentSquadron.IsSelectable)
                {
                    if (!m_WillAttackAfter || CurrentSquadron.Skills.CanMoveAndAttack)
                    {
                        // A failed move never reaches OnEndMove, so it is counted here and its
                        // path data cleared.
                        if (!MoveSquadron(CurrentSquadron))
                        {
                            CurrentSquadron.ClearPathfinding();
                            m_MovedSquadrons++;
                        }

                        DEBUG_ShowCurrentUnit = m_CurrentSquadron;
                    }
                    else
                    {
                        // When an attack follows, squadrons that cannot both move and attack are
                        // counted as done without moving.
                        m_MovedSquadrons++;
                    }
                    m_CurrentSquadron++;
                }
                else
                {
                    // RemoveAt shifts the next squadron into this index, and the shorter list also
                    // lowers the count needed to finish.
                    m_ActiveSquadrons.RemoveAt(m_CurrentSquadron);
                }

                // Called for this iteration's squadron whether it moved, was skipped or was
                // removed.
                CurrentSquadron.ReenterGarrison();
            }
        }
	}

    #region DEBUG

    private Vector2 DEBUG_SrollPos = Vector2.zero;
    /// <summary>
    /// Index into m_ActiveSquadrons of the unit whose paths and scores are shown; -1 means none.
    /// </summary>
    private int DEBUG_ShowCurrentUnit = -1;
    private int DEBUG_SelectedNode = -1;
    private List<string> DEBUG_ReachableNodes = new List<string>();
    private List<Vector3> DEBUG_ReachableNodesPos = new List<Vector3>();
    /// <summary>
    /// Starts true, so moves run without pausing and DEBUG_GUI draws nothing until it is set false.
    /// </summary>
    private bool DEBUG_AllTheWay = true;

    /// <summary>
    /// Draws the inspection overlay for the last handled squadron. It shows each AI path traced
    /// back from its end node with its G values, a button per scored node labelled with its score,
    /// and a scroll view of the chosen node's breakdown. NEXT releases the pause in Update, and END
    /// turns pausing off.
    /// </summary>
    public void DEBUG_GUI()
    {
        if (DEBUG_AllTheWay)
        {
            DEBUG_ShowCurrentUnit = -1;
            return;
        }

        if (DEBUG_ShowCurrentUnit != -1)
        {
            // All End
            foreach (AIPathNode EndNode in m_FSM.SquadronEndNodes[m_ActiveSquadrons[DEBUG_ShowCurrentUnit]])
            {
                GUI.color = new Color(1, 0, 0, 1);

                for (AIPathNode Node = EndNode; Node != null; Node = Node.ParentNode)
                {
                    Vector3 NodePos = Camera.main.WorldToScreenPoint(Node.NodeCase.transform.position);

                    // Screen points have their origin at the bottom and GUI rects at the top, so y
                    // is flipped using pixelHeight.
                    GUI.Button(new Rect(NodePos.x - 15, Camera.main.pixelHeight - NodePos.y - 20, 30, 20), string.Empty + Node.G);
                }
            }

            // Reachable Nodes (Go to function for debug)
            GUI.color = Color.white;
            for (int i = 0; i < DEBUG_ReachableNodes.Count; i++)
            {
                Vector3 NodePos = Camera.main.WorldToScreenPoint(DEBUG_ReachableNodesPos[i]);

                if (GUI.Button(new Rect(NodePos.x - 15, Camera.main.pixelHeight - NodePos.y - 10, 30, 20), DEBUG_ReachableNodes[i].Substring(0, DEBUG_ReachableNodes[i].IndexOf(" "))))
                {
                    DEBUG_SelectedNode = i;

                    Debug.Log(DEBUG_ReachableNodes[DEBUG_SelectedNode]);
                }
            }

            // Show
            if (DEBUG_SelectedNode != -1)
            {
                // Each breakdown line gets 20 pixels of scroll height.
                int Lines = DEBUG_ReachableNodes[DEBUG_SelectedNode].Split('\n').Length;

                DEBUG_SrollPos = GUI.BeginScrollView(new Rect(10, Camera.main.pixelHeight - 120, Camera.main.pixelWidth - 20, 100), DEBUG_SrollPos, new Rect(0, 0, Camera.main.pixelWidth - 20, Lines * 20));
                GUI.Label(new Rect(0, 0, Camera.main.pixelWidth - 20, Lines * 20), DEBUG_ReachableNodes[DEBUG_SelectedNode]);
                GUI.EndScrollView();
            }

            if (GUI.Button(new Rect(10, 150, 50, 20), "NEXT"))
            {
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
