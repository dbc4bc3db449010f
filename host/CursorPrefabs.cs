// The start program's unit info prefabs, as the cursor's squadron menu shows them: the info bar
// (name, level, attacks, armor) and the info menu, which adds description, side, attack cost,
// action points, production cost and a close button.
using UnityEngine;

public static partial class Prefabs
{
	static void RegisterCursor()
	{
		UnitInfos(Make.Prefabs["Prefabs/GUI/Menus/InfoBar"]);
		GameObject menu = Make.Prefabs["Prefabs/GUI/Menus/InfoMenu"];
		UnitInfos(menu);
		Make.Label(menu, "L_UnitDesc").gameObject.AddComponent<UILocalize>();
		Toggle(menu, "S_UnitIcon", "Flag_FR", "Flag_DE");
		Counter<UICounterSprite>(menu, "C_AttackCost", 8);
		Counter<UICounterSprite>(menu, "C_PA", 8);
		Make.Label(menu, "L_CostNb");
		EventDelegate.Add(Make.Button(menu, "B_Close", "MENU_CLOSE").onClick, menu.GetComponent<UIExtendedUnitInfos>().CloseMenu);
	}

	/// <summary>
	/// What UIUnitInfos finds by name: the unit's name, its level sprite, its three attacks and its armor
	/// </summary>
	static void UnitInfos(GameObject _Menu)
	{
		Make.Label(_Menu, "L_UnitName").gameObject.AddComponent<UILocalize>();
		MultiState(_Menu, "S_Lvl", "Lvl_0", "Lvl_0", "Lvl_1", "Lvl_2", "Lvl_3", "Lvl_4", "Lvl_5", "Lvl_6", "Lvl_7", "Lvl_8");
		foreach (string label in new[] { "L_Ground", "L_Air", "L_Sea", "L_Armor" })
			Make.Label(_Menu, label);
	}
}
