// The start program's menu prefabs: the menu manager, the start-app menu, the main menu and its
// panels, and the popup. Hidden panels and widgets wait out of the screen (HostScreen skips them).
using UnityEngine;

public static partial class Prefabs
{
	static readonly string[] s_MainMenuPanels = { "Campaign", "Multiplayer", "Load", "Options", "Credits" };

	static void RegisterMenus()
	{
		MenuManager manager = Make.Prefab("Prefabs/Manager/MenuManager").AddComponent<MenuManager>();
		manager.ButtonClickSound = new FMODAsset { path = "event:/UI/ButtonClick" };
		manager.ButtonHoverSound = new FMODAsset { path = "event:/UI/ButtonHover" };
		manager.StartAppPrefab = StartApp();
		manager.MainMenuPrefab = MainMenu();
		manager.PopupPrefab = Popup();
		// The game's menus, when the hud prefabs registered them
		manager.GameHudPrefab = Registered("GameHud");
		manager.PauseMenuPrefab = Registered("PauseMenu");
		manager.LoadingScreenPrefab = Registered("LoadingScreen");
		manager.BuildingMenuPrefab = Registered("BuildingMenu");
		manager.InfoBarPrefab = Registered("InfoBar");
		manager.InfoMenuPrefab = Registered("InfoMenu");
	}

	static GameObject Registered(string _Name)
	{
		GameObject prefab;
		return Make.Prefabs.TryGetValue("Prefabs/GUI/Menus/" + _Name, out prefab) ? prefab : null;
	}

	/// <summary>
	/// A tween from a hidden pose out of the screen to its shown pose, played by the scripts
	/// </summary>
	static TweenPosition SlideIn(GameObject _Object, Vector3 _Hidden, Vector3 _Shown)
	{
		TweenPosition tween = _Object.AddComponent<TweenPosition>();
		tween.from = _Object.transform.localPosition = _Hidden;
		tween.to = _Shown;
		tween.duration = 0.25f;
		tween.enabled = false;
		return tween;
	}

	/// <summary>
	/// The start-app menu: a movie, then a timed title screen, each skipped by the button of its
	/// skip widget, which shows on a click
	/// </summary>
	static GameObject StartApp()
	{
		GameObject menu = Make.Menu(null, "StartApp");
		UIStartAppObject logo = Splash(menu, "Splash_Logo", "STUDIO_LOGO");
		MMT.MobileMovieTexture movie = logo.gameObject.AddComponent<MMT.MobileMovieTexture>();
		movie.Path = "intro.ogv";
		movie.Duration = 2.0f;
		Make.Child<MeshRenderer>(logo.gameObject, "MoviePlane");
		AddSubtitles(Splash(menu, "Splash_Title", "GAME_TITLE").gameObject);
		return menu;
	}

	static UIStartAppObject Splash(GameObject _Menu, string _Name, string _Title)
	{
		GameObject splash = Make.Child(_Menu, _Name, false);
		TweenPosition fade = splash.AddComponent<TweenPosition>();
		fade.duration = 0.5f;
		fade.enabled = false;
		Make.Label(splash, "L_Title", _Title);
		GameObject skip = Make.Child(splash, "SkipWidget");
		Make.Button(skip, "B_Skip", "Skip");
		UIStartAppObject startApp = splash.AddComponent<UIStartAppObject>();
		startApp.SkipWidget = SlideIn(skip, new Vector3(0, -1000, 0), new Vector3(0, -300, 0));
		return startApp;
	}

	/// <summary>
	/// The main menu: the navigation's buttons open their panel "C_" + name and close the last one,
	/// the selection marker following; the quit button asks first
	/// </summary>
	static GameObject MainMenu()
	{
		GameObject menu = Make.Menu(null, "MainMenu");
		GameObject panels = Make.Child(menu, "Panels");
		panels.AddComponent<UIWidget>();
		panels.AddComponent<AnchorToParent>();

		UIMenuNavigation navigation = Make.Child<UIMenuNavigation>(menu, "Navigation");
		navigation.MenuContainer = panels;
		navigation.DefaultTransformPos = Make.Child(menu, "SelectionDefault").transform;
		navigation.MenuSelect = Make.Child<TweenToTransform>(menu, "Selection");
		navigation.MenuSelect.gameObject.AddComponent<TweenTransform>().duration = 0.25f;

		for (int i = 0; i < s_MainMenuPanels.Length; ++i)
		{
			string name = s_MainMenuPanels[i];
			Make.Button(navigation.gameObject, "B_" + name, name).transform.localPosition = new Vector3(-500, 200 - 80 * i, 0);
			GameObject panel = Make.Child(panels, "C_" + name);
			panel.AddComponent<UIWidget>();
			SlideIn(panel, new Vector3(2000, 0, 0), new Vector3(150, 0, 0));
			panel.AddComponent<TweenRelativeToAnchor>();
			Make.Label(panel, "L_Title", name);
		}
		FillCampaignPanel(panels.transform.Find("C_Campaign").gameObject);
		panels.transform.Find("C_Load").gameObject.AddComponent<UIDeselectableMenu>();
		AddLoadSlots(panels.transform.Find("C_Load").gameObject, navigation);
		panels.transform.Find("C_Options").gameObject.AddComponent<UIDeselectableMenu>();
		FillOptionsPanel(panels.transform.Find("C_Options").gameObject);
		FillMultiplayerPanel(panels.transform.Find("C_Multiplayer").gameObject);

		// Credits: the scroller restarts each time the panel opens; the marker goes under the button
		Make.Child<UITimedSlider>(panels.transform.Find("C_Credits").gameObject, "Slider_Credits");
		GameObject credits = navigation.transform.Find("B_Credits").gameObject;
		credits.AddComponent<UIMainMenuCreditsButton>();
		GameObject markerPos = Make.Child(credits, "SelectPos");
		markerPos.transform.localPosition = new Vector3(0, -40, 0);
		credits.AddComponent<UIMenuButtonCustomPos>().SelectMenuPos = markerPos.transform;

		// The offer of the full version, gone from the full version at once
		Make.Button(menu, "B_FullVersion", "MENU_FULLVERSION").gameObject.AddComponent<FreemiumObject>();
		UIButton quit = Make.Button(menu, "B_Quit", "Quit");
		quit.transform.localPosition = new Vector3(-500, -300, 0);
		EventDelegate.Add(quit.onClick, quit.gameObject.AddComponent<UIQuitButton>().QuitApplication);
		return menu;
	}

	/// <summary>
	/// The popup: its text, and under it a button container "C_" + type for each type
	/// </summary>
	static GameObject Popup()
	{
		GameObject menu = Make.Menu(null, "Popup");
		menu.AddComponent<UIPopup>();
		GameObject text = Make.Label(menu, "L_Text").gameObject;
		text.AddComponent<UILocalize>();

		GameObject yesNo = Make.Child(text, "C_YesNo");
		Make.Button(yesNo, "B_Validate", "Yes");
		Make.Button(yesNo, "B_Cancel", "No");
		Make.Button(Make.Child(text, "C_Ok"), "B_Validate", "OK");
		Make.Child(text, "C_Load");
		GameObject list = Make.Child(text, "C_PopupList");
		Make.Child<UIPopupList>(list, "List");
		Make.Button(list, "B_Validate", "OK");
		Make.Button(list, "B_Cancel", "Cancel");
		return menu;
	}
}
