/*
 * Lets the open panel veto a menu switch by returning false.
 */
using UnityEngine;

public abstract class UIMenuSelectionCheckBeforeChange : MonoBehaviour
{
    public abstract bool CanChangeMenu(UIMenuNavigation _MenuNav, UIMenuNavigation.MenuInfo _NewMenu);
}
