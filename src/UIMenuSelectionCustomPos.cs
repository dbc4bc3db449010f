/*
 * Component holding a Transform, SelectMenuPos, for menu selection placement.
 */
using UnityEngine;

[AddComponentMenu("Wargame/Menu/Menu Selection Custom Pos")]
public class UIMenuSelectionCustomPos : MonoBehaviour
{
    public Transform SelectMenuPos;
}
