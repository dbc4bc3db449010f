/*
 * Builds a tree of map cases for a squadron, rooted at the start, where DistanceToStart is the sum
 * of MoveModifier along the parent chain. ConnectParent moves a node and its subtree under a new
 * parent and recomputes distances. Nodes queued with Interconnect are offered a shorter route when
 * UpdateInterconnections runs after such a move. Reverse turns the chain from a node up to the
 * root into a path starting at that node. Lookups search either the subtree below a node or its
 * ancestors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SquadronPathNode : IEquatable<SquadronPathNode>, IComparable<SquadronPathNode>
{
    public int DistanceToStart { get; private set; }
    public int MoveModifier { get; private set; }

    private int m_PosX;
    private int m_PosZ;

    /// <summary>
    /// One slot per hexagon side, indexed 0 to 5.
    /// </summary>
    private SquadronPathNode[] m_ReachableNeighbours = new SquadronPathNode[6];

    public int PosX { get { return m_PosX; } }
    public int PosZ { get { return m_PosZ; } }

    public Case NodeCase { get; private set; }
    public SquadronPathNode ParentNode { get; private set; }
    public SquadronPathNode PathChild { get; private set; }
    public List<SquadronPathNode> ChildrenNode { get; private set; }
    public List<SquadronPathNode> InterconnectionChildrenNode { get; private set; }

    public bool IsReachable { get; private set; }
    public bool IsWalkable { get; private set; }

    public bool IsParentReachable { get { return (this.ParentNode != null && this.ParentNode.IsReachable); } }

    /// <summary>
    /// Resets every link, list and neighbour slot so a node can be set up again; the neighbour
    /// array is reused rather than reallocated.
    /// </summary>
    public void Setup(Squadron _Squad, Case _NewCase, int _MoveModifier)
    {
        this.NodeCase = _NewCase;
        this.NodeCase.GetTiledPositionFromName(out this.m_PosX, out this.m_PosZ);
        this.IsReachable = this.NodeCase.IsReachable(_Squad);
        this.IsWalkable = this.NodeCase.IsWalkable(_Squad, true);
        this.ParentNode = null;
        this.ChildrenNode = new List<SquadronPathNode>();
        this.InterconnectionChildrenNode = new List<SquadronPathNode>();
        this.DistanceToStart = 0;
        this.MoveModifier = _MoveModifier;
        for (int i = 0; i < 6; i++)
            this.m_ReachableNeighbours[i] = null;
    }

    /// <summary>
    /// Requires a parent. Recursion covers the whole subtree: with a parent at 4 and MoveModifier 2
    /// this node becomes 6, and each child adds its own modifier to 6.
    /// </summary>
    private void UpdateDistance()
    {
        this.DistanceToStart = this.ParentNode.DistanceToStart + this.MoveModifier;
        foreach (SquadronPathNode child in this.ChildrenNode)
            child.UpdateDistance();
    }

    /// <summary>
    /// _ParentNode must not be null. Detaching from the old parent first keeps a node in at most
    /// one ChildrenNode list; passing true then pushes queued interconnections through the new
    /// distance.
    /// </summary>
    public void ConnectParent(SquadronPathNode _ParentNode, bool _UpdateInterconnection)
    {
        if (this.ParentNode != null)
            this.ParentNode.ChildrenNode.Remove(this);
        this.ParentNode = _ParentNode;
        if (!this.ParentNode.ChildrenNode.Contains(this))
            this.ParentNode.ChildrenNode.Add(this);
        this.UpdateDistance();

        if (_UpdateInterconnection)
            this.UpdateInterconnections();
    }

    /// <summary>
    /// Flips parent links from this node up to the root, so this node ends without a parent and the
    /// former root points to its former child. All children and interconnection lists are cleared,
    /// leaving a bare chain, and DistanceToStart is not recomputed.
    /// </summary>
    public void Reverse()
    {
        SquadronPathNode formerParent = null, current = this, formerChild = null;

        do
        {
            current.ChildrenNode.Clear();
            current.InterconnectionChildrenNode.Clear();
            formerParent = current.ParentNode;
            current.ParentNode = formerChild;
            formerChild = current;
            current = formerParent;
        }
        while (current != null);
    }

    public void Interconnect(SquadronPathNode _InterconnectNode)
    {
        if (!this.InterconnectionChildrenNode.Contains(_InterconnectNode))
            this.InterconnectionChildrenNode.Add(_InterconnectNode);
    }

    private void UpdateInterconnections()
    {
        // Dropping the parent first keeps it from being reparented under this node.
        this.InterconnectionChildrenNode.Remove(this.ParentNode);
        for (int i = 0; i < this.InterconnectionChildrenNode.Count; i++)
        {
            SquadronPathNode tmp = this.InterconnectionChildrenNode[i];
            // A queued node is adopted only if it does not itself queue this node's parent, and it
            // either has no parent or gets a shorter distance. With this node at 3 and the other
            // at 7 with modifier 2, 7 > 5, so it moves under this node at 5.
            if (!tmp.InterconnectionChildrenNode.Contains(this.ParentNode) &&
                (tmp.ParentNode == null || tmp.DistanceToStart > this.DistanceToStart + tmp.MoveModifier))
                tmp.ConnectParent(this, false);
            else
            {
                // Stepping the index back after removal keeps the next entry from being skipped.
                i--;
                this.InterconnectionChildrenNode.Remove(tmp);
            }
        }
        // Adopted nodes pass on their own queues only after this node has placed all of its own,
        // and the list is then emptied so nothing is offered twice.
        foreach (SquadronPathNode child in this.InterconnectionChildrenNode)
            child.UpdateInterconnections();
        this.InterconnectionChildrenNode.Clear();
    }

    /// <summary>
    /// An unreachable neighbour leaves the slot as it was, which after Setup is null.
    /// </summary>
    public void AddNeighbourIfReachable(int _NeighbourSide, SquadronPathNode _Neighbour)
    {
        if (_Neighbour.IsReachable)
            this.m_ReachableNeighbours[_NeighbourSide] = _Neighbour;
    }

    public bool IsNeighbourReachable(int _NumNeighbour)
    {
        return(this.m_ReachableNeighbours[_NumNeighbour] != null);
    }

    /// <summary>
    /// Returns the lowest side index that holds a reachable neighbour, or -1 when none does.
    /// </summary>
    public int HasNeighbourReachable()
    {
        for (int i = 0; i < 6; i++)
        {
            if (this.m_ReachableNeighbours[i] != null)
                return (i);
        }
        return (-1);
    }

    /// <summary>
    /// Depth-first search of this node and its subtree; the first match in child order wins, and
    /// null means no match.
    /// </summary>
    public SquadronPathNode GetChildrenNodeFromPos(int _PosX, int _PosZ)
    {
        if (this.m_PosX == _PosX && this.m_PosZ == _PosZ)
            return (this);

        SquadronPathNode tmp = null;
        foreach (SquadronPathNode child in this.ChildrenNode)
        {
            tmp = child.GetChildrenNodeFromPos(_PosX, _PosZ);
            if (tmp != null)
                return (tmp);
        }
        return (null);
    }

    public SquadronPathNode GetChildrenNodeFromCase(Case _Case)
    {
        if (this.NodeCase == _Case)
            return (this);

        SquadronPathNode tmp = null;
        foreach (SquadronPathNode child in this.ChildrenNode)
        {
            tmp = child.GetChildrenNodeFromCase(_Case);
            if (tmp != null)
                return (tmp);
        }
        return (null);
    }

    /// <summary>
    /// Searches this node and its ancestors up to the root, never the subtree.
    /// </summary>
    public SquadronPathNode GetParentNodeFromPos(int _PosX, int _PosZ)
    {
        SquadronPathNode tmp = this;

        do
        {
            if (tmp.m_PosX == _PosX && tmp.m_PosZ == _PosZ)
                return (tmp);
            tmp = tmp.ParentNode;
        }
        while (tmp != null);
        return (null);
    }

    public SquadronPathNode GetParentNodeFromCase(Case _Case)
    {
        SquadronPathNode tmp = this;

        do
        {
            if (tmp.NodeCase == _Case)
                return (tmp);
            tmp = tmp.ParentNode;
        }
        while (tmp != null);
        return (null);
    }

    public override bool Equals(System.Object obj)
    {
        if (obj == null)
            return false;

        SquadronPathNode tmp = obj as SquadronPathNode;
        if (tmp == null)
            return false;
        else
            return Equals(tmp);
    }

    public override int GetHashCode()
    {
        if (NodeCase == null)
            return this.m_PosX * Map.Instance.SizeX + this.m_PosZ;
        else
            return NodeCase.GetHashCode();
    }

    public bool Equals(SquadronPathNode other)
    {
        if (other == null)
            return (false);

        if (NodeCase == null)
            return (m_PosX.Equals(other.m_PosX) && m_PosZ.Equals(other.m_PosZ));
        else
            return NodeCase.Equals(other.NodeCase);
    }

    /// <summary>
    /// Orders by DistanceToStart, so sorting puts nodes nearest the start first; a null argument
    /// throws.
    /// </summary>
    public int CompareTo(SquadronPathNode otherNode)
    {
        if (otherNode != null)
            return this.DistanceToStart.CompareTo(otherNode.DistanceToStart);
        else
            throw new ArgumentException("Object is not a SquadronPathNode");
    }

    public static bool operator ==(SquadronPathNode a, SquadronPathNode b)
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

    public static bool operator !=(SquadronPathNode a, SquadronPathNode b)
    {
        return !(a == b);
    }
}
