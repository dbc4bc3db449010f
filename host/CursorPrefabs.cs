// The start program's unit info menu, as the cursor's squadron menu shows it: besides the info
// bar's labels, description, side, attack cost, action points, production cost and a close button.
using UnityEngine;

public static partial class Prefabs
{
	static void RegisterCursor()
	{
		GameObject menu = Make.Prefabs["Prefabs/GUI/Menus/InfoMenu"];
		Make.Label(menu, "L_UnitDesc").gameObject.AddComponent<UILocalize>();
		Toggle(menu, "S_UnitIcon", "Flag_FR", "Flag_DE");
		Counter<UICounterSprite>(menu, "C_AttackCost", 8);
		Counter<UICounterSprite>(menu, "C_PA", 8);
		Make.Label(menu, "L_CostNb");
		EventDelegate.Add(Make.Button(menu, "B_Close", "MENU_CLOSE").onClick, menu.GetComponent<UIExtendedUnitInfos>().CloseMenu);
	}
}
