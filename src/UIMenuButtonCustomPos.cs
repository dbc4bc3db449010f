/*
 * Marks a menu button whose selection marker goes to SelectMenuPos.
 */
using UnityEngine;

[AddComponentMenu("Wargame/Menu/Menu Selection Custom Pos")]
public class UIMenuButtonCustomPos : MonoBehaviour
{
	public Transform	SelectMenuPos;
}
