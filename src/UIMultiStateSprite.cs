using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Attach this to an object with a sprite and it will allow to change from one sprite to the other
/// very easily, or simply count where you are 
/// </summary>
public class UIMultiStateSprite : MonoBehaviour 
{
    // CLASS MEMBERS

	#region class members

	/// <summary>
    /// The current state index. Change the Sprite name accordingly in the UISprite component.
	/// </summary>
	private int m_Index;
	#endregion

	#region members

	/// <summary>
	/// Storing the sprites image names so as to not need to access the UISprite.spriteName static string memory.
	/// </summary>
	List<string> m_AllSpritesNames = new List<string>();
    public List<string> SpriteNames;
    private UISprite m_Sprite;
	#endregion

	#region members

	/// <summary>
	/// Is this object initialized ?
	/// </summary>
	private bool m_Initialized = false;
	#endregion

	#region properties

	/// <summary>
	/// Readonly. Notify of the Index number
	/// </summary>
	public int Index { get { return m_Index; } }

	/// <summary>
	/// Readonly. Notify from the number of indexes.
	/// </summary>
	public int MaxIndex { get { return m_AllSpritesNames.Count - 1; } }

	#endregion
    void Start()
    {
        m_Sprite = gameObject.GetComponent<UISprite>();
        if (!m_Sprite) return;
        // Index 0 is the sprite already set on UISprite. Non-empty SpriteNames follow as 1, 2 and
        // so on.
        m_AllSpritesNames.Add(m_Sprite.spriteName);
        m_AllSpritesNames.AddRange(SpriteNames.FindAll(s => { return !string.IsNullOrEmpty(s); }));
        m_Initialized = true;
        // The component is disabled after setup. SetState still works because it is called
        // directly.
        base.enabled = false;
    }

    public void SetState(int _newIndex)
    {
        // Calls before Start or without a UISprite are ignored.
        if (!m_Initialized) return;
        // For example, with two extra names, MaxIndex is 2, so 5 becomes 2.
        int newIndex = Mathf.Clamp(_newIndex, 0, MaxIndex);
        if (newIndex == m_Index) return;
        m_Sprite.spriteName = m_AllSpritesNames[newIndex];
        m_Index = newIndex;
    }
}
