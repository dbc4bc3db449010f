// The start program's menu prefabs: the menu manager, the start-app menu, the main menu and its
// panels, and the popup.
using UnityEngine;

public static partial class Prefabs
{
	static void RegisterMenus()
	{
		GameObject manager = Make.Prefab("Prefabs/Manager/MenuManager");
		manager.AddComponent<MenuManager>();
	}
}
