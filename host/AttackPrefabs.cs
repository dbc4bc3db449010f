// The start program's pieces that attacks, repairs and trenches need: the info bar's armor label that
// selecting a unit fills in.
using UnityEngine;

public static partial class Prefabs
{
	static void RegisterAttack()
	{
		GameObject bar = Make.Prefabs["Prefabs/GUI/Menus/InfoBar"];
		if (bar.transform.Find("L_Armor") == null)
			Make.Label(bar, "L_Armor");
	}
}
