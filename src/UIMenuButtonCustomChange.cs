/*
 * Base for buttons that run extra code when their menu opens.
 */
using UnityEngine;

public abstract class UIMenuButtonCustomChange : MonoBehaviour
{
    public abstract void ChangeMenu(Transform _LinkedMenu);
}
