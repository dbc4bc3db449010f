using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuManager : MonoBehaviour
{
    #region Enums
    [System.Flags]
    public enum eShow
    {
        NONE = 0,
        START_APP = 1 << 0,
        MAIN_MENU = 1 << 1,
        POPUP_MENU = 1 << 2,
        GAME_HUD = 1 << 3,
        PAUSE_MENU = 1 << 4,
        LOADING_SCREEN = 1 << 5,
        BUILDING_MENU = 1 << 6,
        INFO_BAR = 1 << 7,
        INFO_MENU = 1 << 8,
    }
    #endregion

    #region Core
    private static MenuManager s_Instance;
    public FMODAsset ButtonClickSound;
    public FMODAsset ButtonHoverSound;

    private UIRoot m_Root;
    private eShow m_VisibilityFlags;
    #endregion

    #region Prefab
    public GameObject StartAppPrefab;
    public GameObject MainMenuPrefab;
    public GameObject PopupPrefab;
    public GameObject GameHudPrefab;
    public GameObject PauseMenuPrefab;
    public GameObject LoadingScreenPrefab;
    public GameObject BuildingMenuPrefab;
    public GameObject InfoBarPrefab;
    public GameObject InfoMenuPrefab;
    #endregion

    #region Get Set
    private Dictionary<eShow, PlayTweenOnEnable> m_Enablers = new Dictionary<eShow, PlayTweenOnEnable>();
    private bool m_Initialized = false;

    // Helpers
    public static MenuManager Instance
    {
        get
        {
            if (!Exists)
                s_Instance = ((GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/Manager/MenuManager"))).GetComponent<MenuManager>();
            return s_Instance;
        }
    }

    public static bool Exists
    {
        get
        {
            if (s_Instance)
                return s_Instance;
            s_Instance = FindObjectOfType<MenuManager>();

            return s_Instance;
        }
    }

    public static UIRoot Root { get { return !Exists ? null : Instance.m_Root; } }

    // StartApp
    public static GameObject StartApp { get { return Exists ? Instance.GetElement(eShow.START_APP) : null; } }
    public static bool HasStartApp { get { return Exists && Instance.HasElement(eShow.START_APP); } }

    // MainMenu
    public static GameObject MainMenu { get { return Exists ? Instance.GetElement(eShow.MAIN_MENU) : null; } }
    public static bool HasMainMenu { get { return Exists && Instance.HasElement(eShow.MAIN_MENU); } }

    // Popup
    public static GameObject Popup { get { return Exists ? Instance.GetElement(eShow.POPUP_MENU) : null; } }
    public static bool HasPopup { get { return Exists && Instance.HasElement(eShow.POPUP_MENU); } }

    // GameHud
    public static GameObject GameHud { get { return Exists ? Instance.GetElement(eShow.GAME_HUD) : null; } }
    public static bool HasGameHud { get { return Exists && Instance.HasElement(eShow.GAME_HUD); } }

    // PauseMenu
    public static GameObject PauseMenu { get { return Exists ? Instance.GetElement(eShow.PAUSE_MENU) : null; } }
    public static bool HasPauseMenu { get { return Exists && Instance.HasElement(eShow.PAUSE_MENU); } }

    // LoadingScreen
    public static GameObject LoadingScreen { get { return Exists ? Instance.GetElement(eShow.LOADING_SCREEN) : null; } }
    public static bool HasLoadingScreen { get { return Exists && Instance.HasElement(eShow.LOADING_SCREEN); } }

    // BuildingMenu
    public static GameObject BuildingMenu { get { return Exists ? Instance.GetElement(eShow.BUILDING_MENU) : null; } }
    public static bool HasBuildingMenu { get { return Exists && Instance.HasElement(eShow.BUILDING_MENU); } }

    // InfoBar
    public static GameObject InfoBar { get { return Exists ? Instance.GetElement(eShow.INFO_BAR) : null; } }
    public static bool HasInfoBar { get { return Exists && Instance.HasElement(eShow.INFO_BAR); } }

    // InfoMenu
    public static GameObject InfoMenu { get { return Exists ? Instance.GetElement(eShow.INFO_MENU) : null; } }
    public static bool HasInfoMenu { get { return Exists && Instance.HasElement(eShow.INFO_MENU); } }

    // Core
    public static bool Initialized { get { return Instance.m_Initialized; } }

    #endregion

    #region Helper Methods
    private bool NeedElement(eShow _flag)
    {
        return m_Enablers.ContainsKey(_flag) && !m_Enablers[_flag];
    }

    private bool HasElement(eShow _flag)
    {
        return Initialized && m_Enablers.ContainsKey(_flag) && m_Enablers[_flag];
    }

    private GameObject GetElement(eShow _flag)
    {
        if (!HasElement(_flag))
            return null;
        return m_Enablers[_flag].gameObject;
    }

    private bool IsVisible(eShow _flag)
    {
        return HasElement(_flag) && ((m_VisibilityFlags & _flag) == _flag);
    }
    #endregion

    #region Core
    private void Awake()
    {
        StartManager.Instance.AddManagerToWait(this);
        if (UIRoot.list.Count == 0)
        {
            UIPanel tUIPanel = NGUITools.CreateUI(false);

            if (tUIPanel)
                m_Root = tUIPanel.gameObject.GetComponent<UIRoot>();
            else
                Debug.LogError("No UI Root found and couldn't create it!!!");
        }
        else
        {
            m_Root = UIRoot.list[0];
        }
    }

     void SetupEnabler(PlayTweenOnEnable _Enabler, eShow _Type)
     {
         if (m_Enablers.ContainsKey(_Type))
             m_Enablers[_Type] = _Enabler;
         else
             m_Enablers.Add(_Type, _Enabler);
     }

    bool SetupPlayOnTweenEnabler(PlayTweenOnEnable _Enabler, eShow _Type, string _Name)
    {
        if (_Enabler.gameObject.name.Contains(_Name))
        {
            SetupEnabler(_Enabler, _Type);
            SetupSoundOnButtons(_Enabler.gameObject);
            if (_Enabler.gameObject.activeInHierarchy)
                m_VisibilityFlags |= _Type;
            return true;
        }
        return false;
    }

    private void Start()
    {
        PlayTweenOnEnable[] tPTOEs = m_Root.transform.GetComponentsInChildren<PlayTweenOnEnable>(true);

        m_VisibilityFlags = eShow.NONE;
        foreach (PlayTweenOnEnable telem in tPTOEs)
        {
            if (SetupPlayOnTweenEnabler(telem, eShow.START_APP, "StartApp"))
                continue;
            if (SetupPlayOnTweenEnabler(telem, eShow.MAIN_MENU, "MainMenu"))
                continue;
            if (SetupPlayOnTweenEnabler(telem, eShow.POPUP_MENU, "Popup"))
                continue;
            if (SetupPlayOnTweenEnabler(telem, eShow.GAME_HUD, "Game"))
                StartManager.Instance.AddCallbackWhenStarted(SetupGameHud);
            else if (SetupPlayOnTweenEnabler(telem, eShow.PAUSE_MENU, "Pause"))
                continue;
            else if (SetupPlayOnTweenEnabler(telem, eShow.LOADING_SCREEN, "Loading"))
                continue;
            else if (SetupPlayOnTweenEnabler(telem, eShow.BUILDING_MENU, "Building"))
                continue;
            else if (SetupPlayOnTweenEnabler(telem, eShow.INFO_BAR, "BarInfo"))
                continue;
            else if (SetupPlayOnTweenEnabler(telem, eShow.INFO_MENU, "InfoUnit"))
                continue;
#if UNITY_EDITOR
            else
                Debug.LogWarning("PlayTweenOnEnabler Named : " + telem.gameObject.name + " not attached!");
#endif
        }
        m_Initialized = true;
        if (NeedElement(eShow.START_APP))
            CreateStartApp(true);
        if (NeedElement(eShow.MAIN_MENU))
            CreateMainMenu(true);
        if (NeedElement(eShow.POPUP_MENU))
            CreatePopup(true);
        if (NeedElement(eShow.GAME_HUD))
            CreateGameHud(true);
        if (NeedElement(eShow.PAUSE_MENU))
            CreatePauseMenu(true);
        if (NeedElement(eShow.LOADING_SCREEN))
            CreateLoadingScreen(true);
        if (NeedElement(eShow.BUILDING_MENU))
            CreateBuildingMenu(true);
        if (NeedElement(eShow.INFO_BAR))
            CreateInfoBar(true);
        if (NeedElement(eShow.INFO_MENU))
            CreateInfoMenu(true);
        
        StartManager.Instance.ManagerStarted(this);
    }

    void SetupGameHud()
    {
        var tButtons = GameHud.GetComponentsInChildren<UIButton>(true);

        foreach (UIButton item in tButtons)
        {
            if (item.name.Contains("Pause"))
                EventDelegate.Add(item.onClick, () => ShowPauseMenu());
        }
    }

    private void SetupSoundOnButtons(GameObject _NewHUDWithButtons)
    {
        var tButtons = _NewHUDWithButtons.GetComponentsInChildren<UIButton>(true);
        foreach (UIButton item in tButtons)
        {
            var tSound = item.GetComponent<UIButtonSound>();
            if (tSound == null)
                item.gameObject.AddComponent<UIButtonSound>().Setup(ButtonClickSound, ButtonHoverSound);
        }
    }

    private void CreateMenu(bool _Force, eShow _Type, GameObject _Prefab)
    {
        if (!Initialized)
        {
            SetupEnabler(null, _Type);
            return;
        }

        if (HasElement(_Type) || !_Force)
            return;

        GameObject tNewPlayTween = NGUITools.AddChild(m_Root.gameObject, _Prefab);
        SetupSoundOnButtons(tNewPlayTween);

        var tPlayTween = tNewPlayTween.GetComponent<PlayTweenOnEnable>();
        SetupEnabler(tPlayTween, _Type);
        tPlayTween.SetStateInstantly(_Force);
    }

    #region CreateMenu
    public static void CreateStartApp(bool _Force = false)
    {
        Instance.CreateMenu(_Force, eShow.START_APP, Instance.StartAppPrefab);
    }

    public static void CreateMainMenu(bool _Force = false)
    {
        Instance.CreateMenu(_Force, eShow.MAIN_MENU, Instance.MainMenuPrefab);
    }

    public static void CreatePopup(bool _Force = false)
    {
        Instance.CreateMenu(_Force, eShow.POPUP_MENU, Instance.PopupPrefab);
    }

    public static void CreateGameHud(bool _Force = false)
    {
        if (!HasGameHud)
            StartManager.Instance.AddCallbackWhenStarted(() => Instance.SetupGameHud());
        Instance.CreateMenu(_Force, eShow.GAME_HUD, Instance.GameHudPrefab);
    }

    public static void CreatePauseMenu(bool _Force = false)
    {
        Instance.CreateMenu(_Force, eShow.PAUSE_MENU, Instance.PauseMenuPrefab);
    }

    public static void CreateLoadingScreen(bool _Force = false)
    {
        Instance.CreateMenu(_Force, eShow.LOADING_SCREEN, Instance.LoadingScreenPrefab);
    }

    public static void CreateBuildingMenu(bool _Force = false)
    {
        Instance.CreateMenu(_Force, eShow.BUILDING_MENU, Instance.BuildingMenuPrefab);
    }

    public static void CreateInfoBar(bool _Force = false)
    {
        Instance.CreateMenu(_Force, eShow.INFO_BAR, Instance.InfoBarPrefab);
    }

    public static void CreateInfoMenu(bool _Force = false)
    {
        Instance.CreateMenu(_Force, eShow.INFO_MENU, Instance.InfoMenuPrefab);
    }
    #endregion
	
#endregion

    #region Show/Hide
    public void ShowAdditive(eShow _ShowFlags, bool _Instant = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => ShowAdditive(_ShowFlags, _Instant));
            return;
        }
        m_VisibilityFlags |= _ShowFlags;
        UpdateVisibility(_Instant, false);
    }

    public void HideAdditive(eShow _HideMenu, bool _Instant = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => HideAdditive(_HideMenu, _Instant));
            return;
        }
        m_VisibilityFlags &= ~_HideMenu;
        UpdateVisibility(false, _Instant);
    }


    public void ShowMenu(eShow _Menu, bool _InstantIn = false, bool _InstantOut = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => ShowMenu(_Menu, _InstantIn, _InstantOut));
            return;
        }
        m_VisibilityFlags = _Menu;
        UpdateVisibility(_InstantIn, _InstantOut);
    }

    private void UpdateVisibility(bool _InstantIn, bool _InstantOut)
    {
        foreach (eShow tflag in System.Enum.GetValues(typeof(eShow)))
        {
            if (HasElement(tflag))
            {
                if (IsVisible(tflag))
                    m_Enablers[tflag].SetState(true, _InstantIn);
                else
                    m_Enablers[tflag].SetState(false, _InstantOut);
            }
        }
    }
	
#region Public
    public static void ShowStartApp(bool _InstantIn = false, bool _InstantOut = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => ShowStartApp(_InstantIn, _InstantOut));
            return;
        }
        CreateStartApp(true);
        Instance.ShowMenu(eShow.START_APP, _InstantIn, _InstantOut);
    }

    public static void ShowMainMenu(bool _InstantIn = false, bool _InstantOut = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => ShowMainMenu(_InstantIn, _InstantOut));
            return;
        }
        CreateMainMenu(true);
        UIMapScrollView.UpdateAllMapButtons();
        UIOptionsMenu.UpdateAllOptions();
        Instance.ShowMenu(eShow.MAIN_MENU, _InstantIn, _InstantOut);
        SoundManager.Instance.StartMainMenu();
    }

    public static void ShowCreditsMenu(bool _InstantCredits = false, bool _InstantIn = false, bool _InstantOut = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => ShowCreditsMenu(_InstantCredits, _InstantIn, _InstantOut));
            return;
        }

        ShowMainMenu(_InstantIn, _InstantOut);
        MainMenu.GetComponentInChildren<UIMenuNavigation>().ChangeMenu("Credits", _InstantCredits);
    }

    public static void ShowPopup(UIPopup.eType _Type, string _Text, UIPopup.OnClosePopup _ValidateCallback = null, UIPopup.OnClosePopup _CancelCallback = null, bool _HideOnValidate = true, bool _Instant = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(
                () => ShowPopup(_Type, _Text, _ValidateCallback, _CancelCallback, _HideOnValidate, _Instant));
            return;
        }

        CreatePopup(true);
        Popup.GetComponent<UIPopup>().Setup(_Type, _Text, _ValidateCallback, _CancelCallback, _HideOnValidate);
        Instance.ShowAdditive(eShow.POPUP_MENU, _Instant);
    }

    public static void ShowPopupWithParams(UIPopup.eType _Type, string _Text, UIPopup.OnClosePopup _ValidateCallback = null, UIPopup.OnClosePopup _CancelCallback = null, bool _HideOnValidate = true, bool _Instant = false, params object[] _Args)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(
                () => ShowPopupWithParams(_Type, _Text, _ValidateCallback, _CancelCallback, _HideOnValidate, _Instant, _Args));
            return;
        }

        CreatePopup(true);
        Popup.GetComponent<UIPopup>().SetupWithParams(_Type, _Text, _ValidateCallback, _CancelCallback, _HideOnValidate, _Args);
        Instance.ShowAdditive(eShow.POPUP_MENU, _Instant);
    }

    public static void HidePopup(bool _Instant = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => HidePopup(_Instant));
            return;
        }

        Instance.HideAdditive(eShow.POPUP_MENU, _Instant);
    }

    public static void ShowGameHud(bool _InstantIn = false, bool _InstantOut = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => ShowGameHud(_InstantIn, _InstantOut));
            return;
        }
        CreateGameHud(true);
        Instance.ShowMenu(eShow.GAME_HUD, _InstantIn, _InstantOut);
    }

    public static void ShowPauseMenu(bool _Instant = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => ShowPauseMenu(_Instant));
            return;
        }
        CreatePauseMenu(true);
        UIOptionsMenu.UpdateAllOptions();
        Instance.ShowAdditive(eShow.PAUSE_MENU, _Instant);
        if (GameManager.Exists)
            GameManager.Instance.PauseGame(); 
    }

    public static void ShowTutorialMenu(bool _InstantTutorial = false, bool _Instant = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => ShowTutorialMenu(_InstantTutorial, _Instant));
            return;
        }
        ShowPauseMenu(_Instant);
        PauseMenu.GetComponentInChildren<UIMenuNavigation>().ChangeMenu("Tutorial", _InstantTutorial);
    }

    public static void HidePauseMenu(bool _Instant = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => HidePauseMenu(_Instant));
            return;
        }
        Instance.HideAdditive(eShow.PAUSE_MENU, _Instant);

        if (GameManager.Exists)
        {
            GameManager.Instance.UnpauseGame(); 
        }
    }

    public static void ShowLoadingScreen(bool _InstantIn = false, bool _InstantOut = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => ShowLoadingScreen(_InstantIn, _InstantOut));
            return;
        }
        CreateLoadingScreen(true);
        Instance.ShowMenu(eShow.LOADING_SCREEN, _InstantIn, _InstantOut);
    }

    public static void ShowBuildingMenu(bool _Instant = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => ShowBuildingMenu(_Instant));
            return;
        }
        CreateBuildingMenu(true);
        Instance.ShowAdditive(eShow.BUILDING_MENU, _Instant);
    }

    public static void HideBuildingMenu(bool _Instant = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => HideBuildingMenu(_Instant));
            return;
        }
        Instance.HideAdditive(eShow.BUILDING_MENU, _Instant);
    }

    public static void ShowInfoBar(bool _Instant = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => ShowInfoBar(_Instant));
            return;
        }
        CreateInfoBar(true);
        Instance.ShowAdditive(eShow.INFO_BAR, _Instant);
    }

    public static void HideInfoBar(bool _Instant = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => HideInfoBar(_Instant));
            return;
        }
        Instance.HideAdditive(eShow.INFO_BAR, _Instant);
    }

    public static void ShowInfoMenu(bool _Instant = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => ShowInfoMenu(_Instant));
            return;
        }
        CreateInfoMenu(true);
        Instance.ShowAdditive(eShow.INFO_MENU, _Instant);
    }

    public static void HideInfoMenu(bool _Instant = false)
    {
        if (!Initialized)
        {
            StartManager.Instance.AddCallbackWhenStarted(() => HideInfoMenu(_Instant));
            return;
        }
        Instance.HideAdditive(eShow.INFO_MENU, _Instant);
    }

#endregion
#endregion
}
