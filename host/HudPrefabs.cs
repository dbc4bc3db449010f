// The start program's game hud prefabs: the hud manager with its unit and building huds, the game
// hud, the pause, loading, building and info menus, and the score screens.
using System.Collections.Generic;
using UnityEngine;

public static partial class Prefabs
{
	static void RegisterHud()
	{
		// Each UnitHud call builds its own template, so the plain and transport huds are separate
		// objects, and only the transport one carries SL_Transport.
		HudManager hud = Make.Prefab("Prefabs/Manager/HudManager").AddComponent<HudManager>();
		hud.UnitHudPrefab = UnitHud(false);
		hud.TransportUnitHudPrefab = UnitHud(true);
		hud.BuildingHudPrefab = new GameObject("BuildingHud");
		hud.BuildingHudPrefab.AddComponent<UIBuildingHud>();
		// The building hud shows 8 health points. Counter makes S_PV_1 to S_PV_8, and each one
		// toggles between C_PV_On and C_PV_Off.
		Counter<UICounterSprite>(hud.BuildingHudPrefab, "C_PV", 8);
		MultiState(hud.BuildingHudPrefab, "S_Faction", "Faction_FR", "Faction_DE");
		Toggle(hud.BuildingHudPrefab, "S_BG", "BG_FR", "BG_DE");
		Make.Child<UISlider>(hud.BuildingHudPrefab, "SL_Garrison");

		// The next-turn banner shows the player's localized name, the turn number and a flag that
		// toggles from Flag_FR to Flag_DE.
		hud.NextTurnPrefab = new GameObject("NextTurn");
		hud.NextTurnPrefab.AddComponent<UITurnInfos>();
		Make.Label(hud.NextTurnPrefab, "L_PlayerName").gameObject.AddComponent<UILocalize>();
		Make.Label(hud.NextTurnPrefab, "L_TurnTitle", "MENU_TURN");
		Make.Label(hud.NextTurnPrefab, "L_TurnNb");
		Toggle(hud.NextTurnPrefab, "S_Flag", "Flag_FR", "Flag_DE");

		GameObject gameHud = MenuPrefab("Prefabs/GUI/Menus/GameHud", "GameHud");
		UIButton sandglass = Make.Button(gameHud, "S_Sandglass");
		TweenRotation rotation = sandglass.gameObject.AddComponent<TweenRotation>();
		rotation.to = new Vector3(0.0f, 0.0f, 180.0f);
		// The tween stays disabled so it does not run when created; each click on the sandglass
		// plays it forward to a half turn around Z.
		rotation.enabled = false;
		EventDelegate.Add(sandglass.onClick, rotation.PlayForward);
		Make.Label(gameHud, "L_Tour");
		// There is one info block per player, C_Info_J1 and C_Info_J2. Each has a UIPlayerInfo,
		// and its labels sit under S_Infos.
		foreach (string player in new[] { "C_Info_J1", "C_Info_J2" })
		{
			GameObject infos = Make.Child(Make.Child<UIPlayerInfo>(gameHud, player).gameObject, "S_Infos");
			Make.Label(infos, "L_Nom").gameObject.AddComponent<UILocalize>();
			Make.Label(infos, "L_Resources");
			Make.Label(infos, "L_Score");
		}
		Make.Button(gameHud, "B_Pause", "MENU_PAUSE");
		HudWidgets(gameHud);
		CursorSelection cursor = Make.Child<CursorSelection>(gameHud, "Cursor");
		cursor.RotateHexagonPrefab = new GameObject("RotateHexagon");
		cursor.RotateHexagonPrefab.AddComponent<MeshRenderer>();
		cursor.RotateHexagonPrefab.AddComponent<FadeInOutObject>();
		// The action buttons start hidden under C_Actions. There is one per eTypeAction value,
		// named "B_" plus the value and captioned "MENU_" plus the value in upper case.
		GameObject actions = Make.Child(cursor.gameObject, "C_Actions", false);
		foreach (CursorSelection.eTypeAction action in System.Enum.GetValues(typeof(CursorSelection.eTypeAction)))
			Make.Button(actions, "B_" + action, "MENU_" + action.ToString().ToUpper());

		GameObject pause = MenuPrefab("Prefabs/GUI/Menus/PauseMenu", "PauseMenu");
		UIMenuNavigation navigation = Make.Child<UIMenuNavigation>(pause, "Nav");
		// PauseOptions and AddSavePanel put their panels under MenuContainer, so it must be set
		// before they are called.
		navigation.MenuContainer = Make.Child(pause, "Panels");
		Make.Button(navigation.gameObject, "B_Resume", "MENU_RESUME").gameObject.AddComponent<UIPauseResumeButton>();
		Make.Button(navigation.gameObject, "L_Save", "MENU_SAVE");
		Make.Button(navigation.gameObject, "B_Tutorial", "MENU_TUTORIAL");
		Make.Button(navigation.gameObject, "B_MainMenu", "MENU_MAINMENU").gameObject.AddComponent<UIPauseMainMenuButton>();
		PauseOptions(navigation);
		GameObject tutorial = Make.Child(navigation.MenuContainer, "C_Tutorial");
		// Like the options panel, the tutorial slides in from 2000 units to the right to its
		// resting place.
		SlideIn(tutorial, new Vector3(2000.0f, 0.0f, 0.0f), Vector3.zero);
		tutorial.AddComponent<UIDeselectableMenu>();
		Make.Label(tutorial, "L_Tutorial", "TUTORIAL_TEXT");
		// The UITutorialMenu is added in this same statement, and its OnQuitTutorial becomes the
		// quit button's click handler.
		EventDelegate.Add(Make.Button(tutorial, "B_QuitTutorial", "MENU_QUIT").onClick, tutorial.AddComponent<UITutorialMenu>().OnQuitTutorial);
		AddSavePanel(navigation.MenuContainer);

		GameObject loading = MenuPrefab("Prefabs/GUI/Menus/LoadingScreen", "LoadingScreen");
		UILoadingScreen screen = loading.AddComponent<UILoadingScreen>();
		screen.DescContainer = Make.Child(loading, "C_Desc");
		Make.Label(screen.DescContainer, "L_Desc").gameObject.AddComponent<UILocalize>();
		screen.UnitsContainer = Make.Child(loading, "C_Units");
		Make.Child<UITable>(Make.Child<UIScrollView>(screen.UnitsContainer, "Scroll").gameObject, "Table");
		screen.UnitsPrefab = new GameObject("C_Unit");
		// Each unit row's icon gets its own empty atlas.
		Make.Child<UISprite>(screen.UnitsPrefab, "S_UnitIcon").atlas = new GameObject("Atlas").AddComponent<UIAtlas>();
		Make.Label(screen.UnitsPrefab, "L_UnitName").gameObject.AddComponent<UILocalize>();
		screen.WaitingPlaceholder = Make.Label(loading, "L_Waiting", "MENU_LOADING").gameObject;
		screen.PlayButton = Make.Button(loading, "B_Continue");
		Make.Label(screen.PlayButton.gameObject, "Label").gameObject.AddComponent<UILocalize>();

		// The bar and the menu get the same labels. RegisterCursor later adds more to the InfoMenu
		// by looking it up in Make.Prefabs, so this call must come before it.
		UnitInfos(MenuPrefab("Prefabs/GUI/Menus/InfoBar", "BarInfo").AddComponent<UIUnitInfos>());
		UnitInfos(MenuPrefab("Prefabs/GUI/Menus/InfoMenu", "InfoUnit").AddComponent<UIExtendedUnitInfos>());

		GameObject mapButton = Make.Prefab("Prefabs/GUI/NGUI_Tools/C_Map_Button");
		mapButton.AddComponent<UIButton>();
		mapButton.AddComponent<UIMapInfos>();
		mapButton.AddComponent<UIDragScrollView>();
		// Made after the menus, so MenuManager gives it no click sound: the prefab has its own
		mapButton.AddComponent<UIButtonSound>().Setup(new FMODAsset { path = "event:/UI/ButtonClick" }, new FMODAsset { path = "event:/UI/ButtonHover" });
		GameObject content = Make.Child(mapButton, "C_Content");
		Make.Child<UISprite>(content, "S_IconMap");
		Make.Label(content, "L_Name").gameObject.AddComponent<UILocalize>();
		Make.Label(content, "L_Num");
		Counter<UICounterSprite>(mapButton, "C_Stars", 3);
		// BuildingMenu reads squadron prefabs from Make.Prefabs and changes them, so those units
		// must already be registered when this runs.
		BuildingMenu();
	}

	/// <summary>
	/// A menu that MenuManager shows and hides, registered under that path with a root of that name
	/// </summary>
	static GameObject MenuPrefab(string _Path, string _Name)
	{
		// With no parent, Make.Menu makes a root object. Registering it with EngineHost lets
		// scripts load it by path. Adding it to Make.Prefabs lets later helpers look it up.
		// Registering the same path again replaces the earlier entry in the dictionary.
		GameObject menu = Make.Menu(null, _Name);
		EngineHost.RegisterPrefab(_Path, menu);
		Make.Prefabs[_Path] = menu;
		return menu;
	}

	/// <summary>
	/// A unit's name, level, attack values by movement type and armor
	/// </summary>
	static void UnitInfos(UIUnitInfos _Infos)
	{
		Make.Label(_Infos.gameObject, "L_UnitName").gameObject.AddComponent<UILocalize>();
		// The sprite starts at Lvl_0, and its states list holds Lvl_1 to Lvl_8. That gives nine
		// displayed levels in all.
		MultiState(_Infos.gameObject, "S_Lvl", "Lvl_0", "Lvl_1", "Lvl_2", "Lvl_3", "Lvl_4", "Lvl_5", "Lvl_6", "Lvl_7", "Lvl_8");
		foreach (string value in new[] { "L_Ground", "L_Air", "L_Sea", "L_Armor" })
			Make.Label(_Infos.gameObject, value);
	}

	/// <summary>
	/// The hud over a unit: health, action points (move, attack, none), level and background; a transport's
	/// also shows its load
	/// </summary>
	static GameObject UnitHud(bool _Transport)
	{
		GameObject unitHud = new GameObject(_Transport ? "TransportUnitHud" : "UnitHud");
		unitHud.AddComponent<UIUnitHud>();
		Toggle(unitHud, "S_BG", "BG_FR", "BG_DE");
		Counter<UICounterSprite>(unitHud, "C_PV", 12);
		// Looping over the counter's transform visits only its direct children, the 8 point
		// sprites C_PA makes. Each point starts as PA_Move and gets PA_Attack and PA_None as its
		// other states.
		foreach (Transform point in Counter<UIMultiStateCounterSprite>(unitHud, "C_PA", 8).transform)
			point.gameObject.AddComponent<UIMultiStateSprite>().SpriteNames = new List<string> { "PA_Attack", "PA_None" };
		MultiState(unitHud, "S_Lvl", "Lvl_0", "Lvl_1", "Lvl_2", "Lvl_3", "Lvl_4", "Lvl_5", "Lvl_6", "Lvl_7", "Lvl_8");
		if (_Transport)
			Make.Child<UISlider>(unitHud, "SL_Transport");
		return unitHud;
	}

	/// <summary>
	/// A counter of sprites named _1 to _Count; a UICounterSprite's are toggle sprites
	/// </summary>
	static T Counter<T>(GameObject _Parent, string _Name, int _Count) where T : Component
	{
		// The child names come from the counter's name. For example, "C_PV" with a count of 12
		// gives S_PV_1 to S_PV_12. Under a UICounterSprite, each of these toggles between C_PV_On
		// and C_PV_Off.
		T counter = Make.Child<T>(_Parent, _Name);
		for (int i = 1; i <= _Count; ++i)
		{
			if (counter is UICounterSprite)
				Toggle(counter.gameObject, _Name.Replace("C_", "S_") + "_" + i, _Name + "_On", _Name + "_Off");
			else
				Make.Child<UISprite>(counter.gameObject, _Name.Replace("C_", "S_") + "_" + i).spriteName = "PA_Move";
		}
		return counter;
	}

	static UIToggleSprite Toggle(GameObject _Parent, string _Name, string _Sprite, string _Off)
	{
		// Transform.Find returns the first child with that name. The name must therefore be unique
		// under the parent, or the UIToggleSprite lands on an older child.
		Make.Child<UISprite>(_Parent, _Name).spriteName = _Sprite;
		UIToggleSprite toggle = _Parent.transform.Find(_Name).gameObject.AddComponent<UIToggleSprite>();
		toggle.DeactivatedSpriteName = _Off;
		return toggle;
	}

	static void MultiState(GameObject _Parent, string _Name, string _Sprite, params string[] _Others)
	{
		UISprite sprite = Make.Child<UISprite>(_Parent, _Name);
		sprite.spriteName = _Sprite;
		// The sprite shown first is _Sprite, and SpriteNames gets only the other states.
		sprite.gameObject.AddComponent<UIMultiStateSprite>().SpriteNames = new List<string>(_Others);
	}
}
