using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Attach this to an object with a group of the same sprite in order to easily check how many of this sprite are needed.
/// </summary>
/// 
[AddComponentMenu("NGUI/Interaction/Add-ons/MultiState Counter Sprite")]
public class UIMultiStateCounterSprite : MonoBehaviour 
{
    private List<UIMultiStateSprite> m_Sprites = new List<UIMultiStateSprite>();
    private int m_Maximum;
    
	#region Properties

    public int Maximum
    {
        get { return m_Maximum; }
        set { SetMaximum(value); }
    }

    #endregion

    /// <summary>
    /// Gets the number of sprites in indicated state
    /// </summary>
    /// <param name="_State">Index in sprite list</param>
    /// <returns>Number of sprites active at this index</returns>
    public int Count(int _State)
    {
        int numEntries = 0;
        // Only visible sprites up to Maximum are counted.
        for(int i = 0; i < Maximum; i++)
        {
            if(m_Sprites[i].Index == _State)
            {
                numEntries++;
            }
        }

        return numEntries;
    }

	/// <summary>
	/// Get sprites in children, sort them by index, activate them
	/// </summary>
    void Awake()
    {
        UIMultiStateSprite[] sprites = gameObject.GetComponentsInChildren<UIMultiStateSprite>(true);
        System.Array.Sort(sprites, (obj1, obj2) =>
        {
            // Ordered by the integer after the last underscore, which every child name must have.
            int n1 = int.Parse(obj1.name.Substring(obj1.name.LastIndexOf("_") + 1));
            int n2 = int.Parse(obj2.name.Substring(obj2.name.LastIndexOf("_") + 1));
            return n1.CompareTo(n2);
        });
        m_Sprites.AddRange(sprites);
        SetMaximum(m_Sprites.Count);
        // Every visible sprite starts in state 0.
        SetRange(Maximum, 0);
    }

	/// <summary>
	/// Sets the state of a number of sprites. Values are clamped to the current maximum.
	/// </summary>
	/// <param name="_Range">Number of elements to change state of</param>
	/// <param name="_State">New state</param>
	/// <param name="_From">An offset index inside the list of</param>
    public void SetRange(int _Range, int _State, int _From = 0)
    {
        int minIndex = Mathf.Clamp(_From, 0, m_Maximum);
        // For example, range 3 from 2 with maximum 4 sets indices 2 and 3.
        int maxIndex = Mathf.Clamp(minIndex + _Range, 0, m_Maximum);

        if (maxIndex < minIndex) return;

        for (int i = minIndex; i < maxIndex; i++)
        {
            m_Sprites[i].SetState(_State);
        }
    }

    public void SetMaximum(int _newMaximum)
    {
        m_Maximum = Mathf.Clamp(_newMaximum, 0, m_Sprites.Count);
        for (int i = 0; i < m_Sprites.Count; i++)
        {
            if (i < m_Maximum)
            {
                m_Sprites[i].gameObject.SetActive(true);
                // Changing the maximum resets all visible sprites to state 0.
                m_Sprites[i].SetState(0);
            }
            else
            {
                m_Sprites[i].gameObject.SetActive(false);
            }
        }
    }
}
