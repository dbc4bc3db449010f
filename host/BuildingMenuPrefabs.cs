// The start program's building menu: Manage and Produce tabs, the garrison buttons, a production list
// per side, and the unit button (name, cost, health, info) that both use.
using System;
using UnityEngine;

public static partial class Prefabs
{
	static void BuildingMenu()
	{
		GameObject menu = MenuPrefab("Prefabs/GUI/Menus/BuildingMenu", "BuildingMenu");
		UIBuildingMenu buildingMenu = menu.AddComponent<UIBuildingMenu>();
		GameObject manage = Tab(menu, "Manage", true);
		for (int i = 0; i < 6; ++i)
			UnitButton(Make.Child(manage, "C_Unit_" + (i + 1))).transform.localPosition = new Vector3(0.0f, -100.0f * i, 0.0f);
		manage.AddComponent<UIGarrisonHud>();

		GameObject produce = Tab(menu, "Produce", false);
		foreach (Squadron.eCountry side in Enum.GetValues(typeof(Squadron.eCountry)))
		{
			UIProductionScrollView list = Make.Child<UIProductionScrollView>(produce, "C_Production_" + side);
			list.Side = side;
			Make.Child<UITable>(Make.Child<UIScrollView>(list.gameObject, "Scroll").gameObject, "Table");
		}
		EventDelegate.Add(Make.Button(menu, "B_Close", "MENU_CLOSE").onClick, buildingMenu.CloseMenu);

		GameObject production = Make.Prefab("Prefabs/GUI/NGUI_Tools/C_Unit_Production");
		UnitButton(production).gameObject.AddComponent<UIDragScrollView>();

		// Planes and tanks come in 1916; the French infantry wears its new uniform from 1915
		foreach (string unit in new[] { "Air/SpadVII_FR", "Air/FokkerDrI_DE", "Ground/SaintChamond_FR", "Ground/A7V_DE" })
			Make.Prefabs["Prefabs/Squadrons/" + unit].GetComponent<Squadron>().Informations.AppearingYear = 1916;
		Squadron infantry = Make.Prefabs["Prefabs/Squadrons/Ground/Infantry_FR"].GetComponent<Squadron>();
		GameObject uniform = (GameObject)UnityEngine.Object.Instantiate(infantry.gameObject);
		uniform.name = "Infantry_FR_1915";
		infantry.NextSkin = new Squadron.Skin { SkinPrefab = uniform, AppearingYear = 1915 };
	}

	/// <summary>
	/// A tab toggle Tab_NAME whose content C_NAME shows while it is on
	/// </summary>
	static GameObject Tab(GameObject _Menu, string _Name, bool _On)
	{
		UIButton button = Make.Button(_Menu, "Tab_" + _Name, "MENU_" + _Name.ToUpper());
		UIToggle toggle = button.gameObject.AddComponent<UIToggle>();
		toggle.value = _On;
		TabContent tab = button.gameObject.AddComponent<TabContent>();
		tab.Content = Make.Child(_Menu, "C_" + _Name, _On);
		EventDelegate.Add(toggle.onChange, tab.Show);
		return tab.Content;
	}

	/// <summary>
	/// Info button, Stats button with the unit's name, Action button with its cost, icon and health
	/// </summary>
	static UIUnitButton UnitButton(GameObject _Button)
	{
		Make.Button(_Button, "B_Info", "MENU_INFO");
		Make.Label(Make.Button(_Button, "B_Stats").gameObject, "L_Name").gameObject.AddComponent<UILocalize>();
		Make.Label(Make.Button(_Button, "B_Action").gameObject, "L_Money");
		UIAtlas atlas = new GameObject("Atlas").AddComponent<UIAtlas>();
		foreach (string type in Enum.GetNames(typeof(Squadron.eType)))
			atlas.spriteList.Add(new UISpriteData { name = "Icon_" + type });
		Make.Child<UISprite>(_Button, "S_UnitIcon").atlas = atlas;
		Counter<UICounterSprite>(_Button, "C_PV", 6);
		return _Button.AddComponent<UIUnitButton>();
	}
}

/// <summary>
/// Inspector wiring of a tab toggle, as in a toggle group: Show shows its content while on, turns the
/// other tabs off, and keeps one tab on
/// </summary>
public class TabContent : MonoBehaviour
{
	public GameObject Content;

	public void Show()
	{
		UIToggle toggle = GetComponent<UIToggle>();
		UIToggle[] tabs = transform.parent.GetComponentsInChildren<UIToggle>();
		if (!Array.Exists(tabs, t => t.value))
			toggle.value = true;
		Content.SetActive(toggle.value);
		transform.parent.GetComponent<UIBuildingMenu>().OnToggleMenu(toggle, toggle.value);
		foreach (UIToggle other in tabs)
		{
			if (toggle.value && other != toggle)
				other.value = false;
		}
	}
}
