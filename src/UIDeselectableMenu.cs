/*
 * Lets a menu panel close itself: Start searches under the grandparent for the UIMenuNavigation
 * whose MenuContainer is this object's parent, and Deselect closes the open menu only when that
 * menu is this panel.
 */
using UnityEngine;

[AddComponentMenu("Wargame/Menu/Deselectable Menu")]
public class UIDeselectableMenu : MonoBehaviour {

    private UIMenuNavigation m_ParentNav;

    void Start()
    {
        GameObject lTransParent = transform.parent.gameObject;
        UIMenuNavigation[] lNavigationList = lTransParent.transform.parent.gameObject.GetComponentsInChildren<UIMenuNavigation>(true);
        foreach (UIMenuNavigation lCurrentNav in lNavigationList)
        {
            if (lTransParent == lCurrentNav.MenuContainer)
            {
                m_ParentNav = lCurrentNav;
                break;
            }
        }
    }

    public void Deselect()
    {
        if(m_ParentNav != null
        && m_ParentNav.IsCurrentMenu(transform))
        {
            m_ParentNav.DeselectMenu();
        }
    }
}
