/*
 * Holds one step of a cost-plus-heuristic search over hexagonal map cases, linked back to the node
 * it was reached from, so a path is read by walking ParentNode to the start. Setup must run before
 * ComputeHeuristic, and F then orders nodes through CompareTo. The distance queries walk the same
 * parent chain. Two nodes count as equal when they share a case, or share a position when a case
 * is null.
 */
using System;
using UnityEngine;

public class AIPathNode : IEquatable<AIPathNode>, IComparable<AIPathNode>
{
    public int F { get; private set; }
    public int G { get; private set; }
    public int NumMoves { get; private set; }
    public Case NodeCase { get; private set; }
    public AIPathNode ParentNode { get; private set; }

    private int m_PosX;
    private int m_PosZ;

    public int PosX { get { return m_PosX; } }
    public int PosZ { get { return m_PosZ; } }

    /// <summary>
    /// G adds the move modifier to the parent's G, and NumMoves counts only steps whose modifier is
    /// non-zero. A parent with G 3 and NumMoves 1 plus a modifier of 2 gives G 5 and NumMoves 2,
    /// while a modifier of 0 gives G 3 and NumMoves 1.
    /// </summary>
    public void Setup(AIPathNode _ParentNode, Case _NewCase, int _MoveModifier)
    {
        this.ParentNode = _ParentNode;
        this.NodeCase = _NewCase;
        this.NodeCase.GetTiledPositionFromName(out this.m_PosX, out this.m_PosZ);
        this.F = 0;
        this.G = _MoveModifier;
        this.NumMoves = (_MoveModifier == 0) ? 0 : 1;
        if (this.ParentNode != null)
        {
            this.G += _ParentNode.G;
            this.NumMoves += this.ParentNode.NumMoves;
        }
    }

    public bool IsCaseInPath(SquadronPathNode _ToFind)
    {
        for (AIPathNode current = this; current != null; current = current.ParentNode)
        {
            if (current.NodeCase == _ToFind.NodeCase)
                return (true);
        }
        return (false);
    }

    /// <summary>
    /// Setup resets F to 0, so this must run after it. With G 5 and a hex distance of 4 to the end
    /// node, F becomes 9.
    /// </summary>
    public void ComputeHeuristic(AIPathNode _EndNode)
    {
        this.F = this.G + HexagonHelper.GetDistance(this.PosX, this.PosZ, _EndNode.PosX, _EndNode.PosZ);
    }

    /// <summary>
    /// Walks from this node back to the start, keeping the nearest node, and stops once a node on
    /// the position itself is found. On a tie the larger G wins: if this node (G 5) and its parent
    /// (G 3) are both 2 away, this node is kept. It never returns -1, since this node is always
    /// examined.
    /// </summary>
    public int GetCaseDistanceFromPath(int _PosX, int _PosZ, out AIPathNode _ClosestNode)
    {
        AIPathNode current = this;

        int distance = -1;
        int lastG = -1;
        _ClosestNode = this;

        while (current != null && distance != 0)
        {
            int nodeDistance = HexagonHelper.GetDistance(_PosX, _PosZ, current.PosX, current.PosZ);
            if (distance == -1 || nodeDistance < distance || (nodeDistance == distance && current.G > lastG))
            {
                distance = nodeDistance;
                lastG = current.G;
                _ClosestNode = current;
            }
            current = current.ParentNode;
        }
        return (distance);
    }

    public int GetCaseDistanceFromPath(SquadronPathNode _ToFind, out AIPathNode _ClosestNode)
    {
        return (this.GetCaseDistanceFromPath(_ToFind.PosX, _ToFind.PosZ, out _ClosestNode));
    }

    public int GetCaseDistanceFromPath(Case _ToFind, out AIPathNode _ClosestNode)
    {
        int posX, posZ;

        _ToFind.GetTiledPositionFromName(out posX, out posZ);
        return (this.GetCaseDistanceFromPath(posX, posZ, out _ClosestNode));
    }

    public override bool Equals(System.Object obj)
    {
        if (obj == null)
            return false;

        AIPathNode tmp = obj as AIPathNode;
        if (tmp == null)
            return false;
        else
            return Equals(tmp);
    }

    /// <summary>
    /// With Map.Instance.SizeX of 10, a case-less node at (3, 4) hashes to 34.
    /// </summary>
    public override int GetHashCode()
    {
        if (NodeCase == null)
            return this.m_PosX * Map.Instance.SizeX + this.m_PosZ;
        else
            return NodeCase.GetHashCode();
    }

    public bool Equals(AIPathNode other)
    {
        if (other == null)
            return (false);

        if (NodeCase == null)
            return (m_PosX.Equals(other.m_PosX) && m_PosZ.Equals(other.m_PosZ));
        else
            return NodeCase.Equals(other.NodeCase);
    }

    /// <summary>
    /// Orders by F only, so nodes with equal F compare as equal; a null argument throws.
    /// </summary>
    public int CompareTo(AIPathNode otherNode)
    {
        if (otherNode != null)
            return this.F.CompareTo(otherNode.F);
        else
            throw new ArgumentException("Object is not a AIPathNode");
    }

    public static bool operator ==(AIPathNode a, AIPathNode b)
    {
        // If both are null, or both are same instance, return true.
        if (System.Object.ReferenceEquals(a, b))
        {
            return true;
        }

        // If one is null, but not both, return false.
        if (((object)a == null) || ((object)b == null))
        {
            return false;
        }
        if (a.NodeCase == null || b.NodeCase == null)
        {
            return (a.m_PosX == b.m_PosX && a.m_PosZ == b.m_PosZ);
        }
        else
            return a.NodeCase == b.NodeCase;
    }

    public static bool operator !=(AIPathNode a, AIPathNode b)
    {
        return !(a == b);
    }
}
