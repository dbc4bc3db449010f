/*
 * Switches between menu panels under MenuContainer, with one panel open at a time. Start maps each
 * child button to a panel named "C_" plus the text after the last underscore in the button's name,
 * and wires the click to ChangeMenu. ChangeMenu closes the current panel through DeselectMenu and
 * plays the new panel's tween forward. It then calls any UIMenuButtonCustomChange on the button
 * and moves the MenuSelect marker. A ChangeMenu call made before Start is stored and replayed at
 * the end of Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Script for the main menu, with or without tweening animation (requires tweens).
/// Drag the script onto your menu's parent first. You can then set up your buttons
/// to move the script's game object to whichever position.
/// </summary>

[AddComponentMenu("Wargame/Menu/Menu Navigation")]
public class UIMenuNavigation : MonoBehaviour
{
	/// <summary>
	/// Transform on which to tween for the sake of animation.
	/// </summary>
    public TweenToTransform MenuSelect;
    public Transform DefaultTransformPos;
    public GameObject MenuContainer;

    /// <summary>
    /// Menu requested before m_Menus was filled. Start replays it once and then clears it.
    /// </summary>
    private string m_StartMenu = null;
    private bool m_StartMenuInstant;

    /// <summary>
    /// Tween of the open panel; null when no panel is open.
    /// </summary>
    private UITweener m_CurrentMenu = null;
    //Button,Transform,Transform
    private Dictionary<string, MenuInfo> m_Menus = new Dictionary<string, MenuInfo>();

	private void Start ()
    {
        UIButton[] lButtonList = GetComponentsInChildren<UIButton>(true);
        foreach (UIButton lButton in lButtonList)
        {
            Transform lButtonTrans = null;
            UIMenuButtonCustomPos lCustomPos = lButton.GetComponent<UIMenuButtonCustomPos>();
            if (lCustomPos == null)
            {
                lButtonTrans = lButton.transform;
            }
            else
            {
                lButtonTrans = lCustomPos.SelectMenuPos;
            }
            // For example, button "B_Options" gives the menu name "Options" and looks up panel
            // "C_Options". Two buttons with the same suffix make Dictionary.Add throw.
            string MenuName = lButton.name.Substring(lButton.name.LastIndexOf('_') + 1);
            UIButton LinkedButton = lButton;
            // Null when no panel matches. Such a button still runs its UIMenuButtonCustomChange
            // and moves MenuSelect.
            Transform LinkedTrans = MenuContainer.transform.Find("C_" + MenuName);
            EventDelegate.Add(lButton.onClick, delegate()
            {
                ChangeMenu(MenuName);
            });

            m_Menus.Add(MenuName, new MenuInfo(LinkedButton, LinkedTrans, lButtonTrans));
        }

        if (m_StartMenu != null)
        {
            ChangeMenu(m_StartMenu, m_StartMenuInstant);
        }
        m_StartMenu = null;
	}

    public bool IsCurrentMenu(Transform _Menu)
    {
        return m_CurrentMenu != null
            && _Menu != null
            && m_CurrentMenu.transform == _Menu;
    }

    public MenuInfo GetMenu(string _MenuName)
    {
        if (m_Menus.ContainsKey(_MenuName))
        {
            return m_Menus[_MenuName];
        }
        return null;
    }

	public void ChangeMenu (string _MenuName, bool _Instant = false)
    {
        // An unknown name is stored rather than rejected, so a call made before Start takes effect
        // once the buttons are registered. After Start, a stored name is never replayed.
        if (m_Menus.ContainsKey(_MenuName) == false)
        {
            m_StartMenu = _MenuName;
            m_StartMenuInstant = _Instant;
            return;
        }

		ChangeMenu(m_Menus[_MenuName], _Instant);
	}

    public void ChangeMenu(MenuInfo _NewMenu, bool _Instant = false)
    {
        // Stops here if the requested panel is already open or the current panel's check refuses
        // the change.
        if (!DeselectMenu(_NewMenu, _Instant))
        {
            return;
        }

        if (_NewMenu.MenuTransform != null)
        {
            m_CurrentMenu = _NewMenu.MenuTransform.gameObject.GetComponent<UITweener>();
            if (m_CurrentMenu != null)
            {
                if (_Instant)
                {
                    // Sample(1f, true) jumps to the tween's end state with no animation;
                    // PlayForward animates to it.
                    m_CurrentMenu.Sample(1f, true);
                }
                else
                {
                    m_CurrentMenu.PlayForward();
                }
            }
        }

        //Call MenuButton function
        UIMenuButtonCustomChange lMenuButtonCC = _NewMenu.MenuButton.GetComponent<UIMenuButtonCustomChange>();
        if (lMenuButtonCC != null)
        {
            lMenuButtonCC.ChangeMenu(_NewMenu.MenuTransform);
        }

		if (MenuSelect != null)
        {
            MenuSelect.TweenTo(_NewMenu.MenuSelectPos);
        }
    }

    /// <summary>
    /// Closing plays the current tween in reverse, or jumps to its start when instant. With no new
    /// menu, or a new menu without a panel, the marker returns to DefaultTransformPos. Returns
    /// false and changes nothing when the target is already open or a
    /// UIMenuSelectionCheckBeforeChange vetoes the change.
    /// </summary>
    public bool DeselectMenu(MenuInfo _NewMenu = null, bool _Instant = false)
    {
        if (m_CurrentMenu != null)
        {
            if (_NewMenu != null
            && IsCurrentMenu(_NewMenu.MenuTransform))
            {
                return false;
            }

            UIMenuSelectionCheckBeforeChange lCheck = m_CurrentMenu.GetComponent<UIMenuSelectionCheckBeforeChange>();
            if (lCheck != null
            && !lCheck.CanChangeMenu(this, _NewMenu))
            {
                return false;
            }

            if (_Instant)
            {
                m_CurrentMenu.Sample(0f, true);
            }
            else
            {
                m_CurrentMenu.PlayReverse();
            }
        }
        // Cleared even when no panel was open, so a successful call always leaves no panel marked
        // as open.
        m_CurrentMenu = null;

        if (_NewMenu == null
        || _NewMenu.MenuTransform == null)
        {
            if (MenuSelect != null
            && DefaultTransformPos != null)
            {
                MenuSelect.TweenTo(DefaultTransformPos);
            }
        }
        return true;
    }

    /// <summary>
    /// Links one button, its panel (which may be null) and the position MenuSelect moves to.
    /// </summary>
    public class MenuInfo
    {
        public UIButton MenuButton;
        public Transform MenuTransform;
        public Transform MenuSelectPos;

        public MenuInfo(UIButton _MenuButton, Transform _MenuTransform, Transform _MenuSelectPos)
        {
            MenuButton = _MenuButton;
            MenuTransform = _MenuTransform;
            MenuSelectPos = _MenuSelectPos;
        }
    }
}
