/*
 * Shows a count as a row of UIToggleSprite children ordered by the number after the last
 * underscore in their names. The first Maximum sprites are active, and the first Count of those
 * are on. SetValue switches only the sprites between the old and new counts. SetMaximum shows or
 * hides sprites and resets the on or off state of the visible ones from the current count.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Attach this to an object with a group of the same sprite in order to easily check how many of this sprite are needed.
/// </summary>
[AddComponentMenu("NGUI/Interaction/Add-ons/Counter Sprite")]
public class UICounterSprite : MonoBehaviour 
{
    private List<UIToggleSprite> m_Sprites = new List<UIToggleSprite>();
    private int m_Maximum;
    private int m_CurrentCount;

    #region Properties

    public int Maximum
    {
        get { return m_Maximum; }
        set { SetMaximum(value); }
    }

    public int Count
    {
        get { return m_CurrentCount; }
        set { SetValue(value); }
    }

    #endregion

    void Awake()
    {
        UIToggleSprite[] sprites = gameObject.GetComponentsInChildren<UIToggleSprite>(true);
        System.Array.Sort(sprites, (obj1, obj2) =>
        {
            // Every name must end in "_" and an integer or int.Parse throws; sorting is numeric,
            // so "Pip_10" comes after "Pip_9".
            int n1 = int.Parse(obj1.name.Substring(obj1.name.LastIndexOf("_") + 1));
            int n2 = int.Parse(obj2.name.Substring(obj2.name.LastIndexOf("_") + 1));
            return n1.CompareTo(n2);
        });
        m_Sprites.AddRange(sprites);
        // The count starts at 0 so SetMaximum turns every visible sprite off, then SetValue turns
        // all of them on.
        m_CurrentCount = 0;
        SetMaximum(m_Sprites.Count);
        SetValue(Maximum);
    }

    public void SetValue(int _newValue)
    {
        // Example with a maximum of 5: going from 2 to 4 turns on indexes 2 and 3, and going from
        // 4 to 1 turns off indexes 1 to 3.
        int newValue = Mathf.Clamp(_newValue, 0, m_Maximum);
        int delta = newValue - m_CurrentCount;
        if (delta == 0) return;

        int minIndex = 0;
        System.Action<UIToggleSprite> lambda;
        if (delta > 0)
        {
            lambda = s => s.TurnOn();
            minIndex = m_CurrentCount;
        }
        else
        {
            lambda = s => s.TurnOff();
            delta *= -1;
            minIndex = newValue;
        }


        m_CurrentCount = newValue;
        // The count can exceed a lowered maximum. Count 5 with the maximum at 3, then SetValue(1):
        // delta 4 and slotsLeft -2, so only indexes 1 and 2 are turned off.
        int slotsLeft = m_Maximum - minIndex - delta;
        if (slotsLeft < 0) delta += slotsLeft;
        m_Sprites.GetRange(minIndex, delta).ForEach(lambda);
    }

    public void SetMaximum(int _newMaximum)
    {
        m_Maximum = Mathf.Clamp(_newMaximum, 0, m_Sprites.Count);
        for (int i = 0; i < m_Sprites.Count; i++)
        {
            if (i < m_Maximum)
            {
                m_Sprites[i].gameObject.SetActive(true);
                m_Sprites[i].SetState(i < m_CurrentCount);
            }
            else
            {
                m_Sprites[i].gameObject.SetActive(false);
            }
        }
    }
}
