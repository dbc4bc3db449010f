/*
 * Reads the map catalog from XML when it wakes and keeps the campaign maps by country and the
 * multiplayer maps. Loading a map registers this loader with StartManager, shows the loading
 * screen and runs StartLoad. StartLoad loads the map prefab, then a camera prefab picked by the
 * map's season, and places both under this object. It then applies any pending multiplayer options
 * or save, and lets the loading screen call EndLoad, which reports to StartManager. Menu,
 * next-map, replay and campaign-end requests first run UnloadMap, which tears the current map down
 * and then invokes a callback that performs the request.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapLoader : MonoBehaviour
{
	#region const members
	/// <summary>
	/// Asset read by XMLHelper.Deserialize in Awake to fill CampaignMaps and MultiMaps.
	/// </summary>
	public const    string      MAP_INFOS_PATH          = "MapInfos";
    private const   string      MAP_PREFABS_PATH        = "Prefabs/MapPrefabs/";
    private const   string      CAMERA_PREFABS_PATH     = "Prefabs/Camera/";
	private const	string		MOBILE_CAMERA_PREFABS_PATH	= "Prefabs/Camera/Mobile/";
	/// <summary>
	/// The camera asset name is this prefix plus the season enum name, so a Spring map loads
	/// "Map_Spring"; the instance gets the same name.
	/// </summary>
	private	const	string		CAMERA_PREFABS_PREFIX	= "Map_";
    #endregion const members

	#region members
	/// <summary>
	/// Kept only for one load: StartLoad applies this to the GameManager, then sets it back to
	/// null.
	/// </summary>
	private UIMultiplayerOptions		m_MultiOptions;
	/// <summary>
	/// Like m_MultiOptions, this is consumed once by StartLoad and then cleared.
	/// </summary>
	private GameSave                    m_CurrentSave;
    private ResourceRequest             m_MapRequest = null;
	private ResourceRequest				m_CameraRequest = null;

	private UILoadingScreen				m_LoadingScreen;
	/// <summary>
	/// Set for the whole of a load or unload. GoToMainMenu, GoToNextMap and ReloadMap return early
	/// while it is set.
	/// </summary>
	private bool						m_IsLoading;
	#endregion members
	
	#region public interface
	/// <summary>
	/// Only countries for which the parser returned a non-null list get a key.
	/// </summary>
	public Dictionary<Squadron.eCountry, List<XMLMapInfos>> CampaignMaps { get; private set; }
	public List<XMLMapInfos> MultiMaps { get; private set; }
	
	public XMLMapInfos CurrentMap { get; private set; }
	public XMLMapInfos NextMap { get; private set; }

    public bool Loading
    {
        get
        {
			// True while either request exists and is not done: the map is requested first, then
			// the camera.
			return m_MapRequest != null && !m_MapRequest.isDone ||
				   m_CameraRequest != null && !m_CameraRequest.isDone;
        }
    }
	
	public float Progress
	{
		get
		{
			if (Loading)
			{
				// The map counts for the first three quarters and the camera, requested once the map
				// is done, for the rest; a camera at 0.6 gives 0.75 + 0.15 = 0.9.
				if (m_MapRequest.isDone)
					return 0.75f + m_CameraRequest.progress * 0.25f;
				else
					return m_MapRequest.progress * 0.75f;
			}
			else
			{
				return 1.0f;
			}
		}
	}
	#endregion public interface	
	
	#region singleton implementation	
	// Our private manager
	private static MapLoader s_Instance = null;
	// Get the manager's instance, instantiate it if not exist
	public static MapLoader Instance 
	{ 
		get 
		{ 
			if (!Exists)
			{
				GameObject singletonHolder = new GameObject("MapLoader");
				s_Instance = singletonHolder.AddComponent<MapLoader>();
			}
			
			return s_Instance; 
		} 
	}

	public static bool Exists
	{
		get 
		{
			// Uses Unity's object-to-bool conversion, so a destroyed instance counts as missing
			// and triggers a new scene search.
			if (s_Instance)
				return s_Instance;
			s_Instance = FindObjectOfType<MapLoader>();
			return s_Instance; 
		}
	}

	#endregion singleton implementation

	#region MonoBehaviourFunctions
    void Awake()
    {
		MenuManager.CreateGameHud(true);
		MenuManager.CreatePauseMenu(true);

		MapParser mapParser = XMLHelper.Deserialize<MapParser>(MAP_INFOS_PATH);
		
		CampaignMaps = new Dictionary<Squadron.eCountry, List<XMLMapInfos>>();
		foreach(Squadron.eCountry iCountry in Enum.GetValues(typeof(Squadron.eCountry)))
		{
			List<XMLMapInfos> MapsInfos = mapParser.GetMapsInfos(iCountry);
			if (MapsInfos != null)
				CampaignMaps.Add(iCountry, MapsInfos);
		}
		
		MultiMaps = mapParser.GetMapsInfosMulti();
    }
	
	void Start()
	{
		// When a map was opened with its GameManager already in the scene, that object is taken
		// over: its name is looked up as the map ID, and it is reparented under this loader.
		if (GameManager.Exists)
		{
			GameManager.Instance.transform.parent = transform;
			CurrentMap = FindMapFromID(GameManager.Instance.name);
			NextMap = GetNextMap();
			MenuManager.ShowGameHud(false, false);
		}

		StartManager.Instance.AddCallbackWhenStarted(SetupLoadingScreen);
	}
	#endregion MonoBehaviourFunctions

	#region public functions
	public void SetupLoadingScreen()
	{
		// Keeps re-registering itself with StartManager until the menu manager owns a loading
		// screen.
		if (!MenuManager.HasLoadingScreen)
		{
			StartManager.Instance.AddCallbackWhenStarted(SetupLoadingScreen);
			return;
		}

		UILoadingScreen[] result = MenuManager.LoadingScreen.GetComponentsInChildren<UILoadingScreen>(true);
		if (result.Length > 0)
			m_LoadingScreen = result[0];
	}

	public void GoToMainMenu()
	{
		if (m_IsLoading)
			return;

		if (m_LoadingScreen == null)
			SetupLoadingScreen();

		// When going Back to the Main Menu, we can set any text of deactivate the text fields 
		// (the path to Main Menu is very long and MapInfos could include something to say this!)
		m_LoadingScreen.BaseSetup(string.Empty);

		StartCoroutine(UnloadMap(() => MenuManager.ShowMainMenu()));
	}

	public void GoToNextMap()
	{
		if (m_IsLoading)
			return;

		if (NextMap == null)
		{
			//Go back to main menu
			GoToMainMenu();
			return;
		}

		if (m_LoadingScreen == null)
			SetupLoadingScreen();

		// The loading screen is set up with the next map before the unload starts, so it shows
		// that map while the old one is torn down.
		m_LoadingScreen.Setup(NextMap);
		
		StartCoroutine(UnloadMap(() =>         { LoadMap(NextMap.ID); }));
	}

	public void ReloadMap()
	{
		if (m_IsLoading ||
			CurrentMap == null)
			return;
		
		// The ID is copied because UnloadMap sets CurrentMap to null before running the callback.
		// LoadMap also refuses the ID of a map that is still loaded, so the unload has to come
		// first.
		string CurrentID = CurrentMap.ID;
		StartCoroutine(UnloadMap(() =>         { LoadMap(CurrentID); }));
	}
	
	public void EndCampaign()
	{
		if (m_LoadingScreen == null)
			SetupLoadingScreen();

		m_LoadingScreen.BaseSetup("DESCMAP_FINAL");

		StartCoroutine(UnloadMap(()=> {
										// "Lit the screen" for the last time
										m_LoadingScreen.EndLoading(()=> { MenuManager.ShowCreditsMenu(true, true, false); },
																   "MENU_END");
		                              }));
	}

	public void LoadMap(string _MapID)
	{
        // The loader registers as a manager StartManager must wait for. Every early return below
        // calls ManagerStarted to balance this.
        StartManager.Instance.AddManagerToWait(this);
        if (string.IsNullOrEmpty(_MapID) ||
            (CurrentMap != null && CurrentMap.ID == _MapID) || Loading)
        {
            Debug.Log("Trying to load map " + (string.IsNullOrEmpty(_MapID) ? "(null)" : _MapID) + (Loading ? " while we were already loading." : string.Empty));
            StartManager.Instance.ManagerStarted(this);
            return;
        }

        // A different map is still loaded; it must go through UnloadMap before another can load.
        if (CurrentMap != null)
        {
            Debug.LogWarning("A Map is already loaded: " + CurrentMap.ID);
            StartManager.Instance.ManagerStarted(this);
            return;
        }

		CurrentMap = FindMapFromID(_MapID);

        if (CurrentMap == null)
        {
            Debug.LogWarning("No map " + _MapID + " was found!!!");
            StartManager.Instance.ManagerStarted(this);
            return;
        }

		m_IsLoading = true; 
		MenuManager.ShowLoadingScreen(false, false);

		if (m_LoadingScreen == null)
			SetupLoadingScreen();
		if (m_LoadingScreen)
			m_LoadingScreen.Setup(CurrentMap);

		NextMap = GetNextMap();

        StartCoroutine(StartLoad());
    }

	public void LoadMap(UIMultiplayerOptions _MultiOptions)
	{
		m_MultiOptions = _MultiOptions;
		LoadMap(m_MultiOptions.MapID);
	}

	public void LoadMap(GameSave _MapSaved)
	{
		m_CurrentSave = _MapSaved;
		LoadMap(m_CurrentSave.MapID);
	}

    private IEnumerator StartLoad()
	{
		// The yield on each ResourceRequest below resumes the coroutine once that asset has
		// finished loading.
		yield return new WaitForSeconds(1.5f);
		
        m_MapRequest = Resources.LoadAsync<GameObject>(MAP_PREFABS_PATH + CurrentMap.ID);

        yield return m_MapRequest;
		
		GameObject gameObj = m_MapRequest.asset as GameObject;
		GameManager GameInst = gameObj.GetComponent<GameManager>();
		// Spring is the fallback season when the map prefab has no GameManager.
		GameManager.eCaseSeason GameSeason = GameManager.eCaseSeason.Spring;
		if (GameInst == null)
		{
			Debug.LogError("GameManager not set on Map Instance!!!");
		}
		else
		{
			GameSeason = GameInst.MapSeason;
		}
		
		m_CameraRequest = Resources.LoadAsync<GameObject>(CAMERA_PREFABS_PATH + CAMERA_PREFABS_PREFIX + GameSeason);

        yield return m_CameraRequest;
		
		// The camera is created before the map. Both are parented here, so UnloadMap's loop over
		// children later destroys them.
		GameObject CameraRoot = Instantiate(m_CameraRequest.asset) as GameObject;
		CameraRoot.name = CAMERA_PREFABS_PREFIX + GameSeason;
		CameraRoot.transform.parent = this.gameObject.transform;
        CameraRoot.SetActive(true);
		
		yield return new WaitForSeconds(0.5f);
		
		GameObject MapRoot = Instantiate(m_MapRequest.asset) as GameObject;
		MapRoot.name = CurrentMap.ID;
		MapRoot.transform.parent = this.gameObject.transform;
        MapRoot.SetActive(true);
		
		yield return new WaitForSeconds(0.5f);

		// We might setup the map with new options (multiplayer)
		if (m_MultiOptions != null)
		{
			GameManager.Instance.Setup(m_MultiOptions.Player1Name, m_MultiOptions.Player1Country,
									   m_MultiOptions.Player2Name, m_MultiOptions.Player2Country);
		}

		m_MultiOptions = null;
		
		yield return new WaitForSeconds(0.5f);
		
		// We might load a saved game
		if (m_CurrentSave != null)
		{
			m_CurrentSave.Load();
		}
		
		m_CurrentSave = null;
		
		// Makes the HUD available for a short time
		yield return new WaitForSeconds(2.5f);

		// "MENU_CONTINUE" is passed with EndLoad as the callback. Loading is only finished once
		// the loading screen calls EndLoad back.
		m_LoadingScreen.EndLoading(EndLoad, "MENU_CONTINUE");
    }
	
	private void EndLoad()
	{
		// Clears m_IsLoading only here, at the very end of a load.
		GameManager.Instance.LoadFromOptions();

        StartManager.Instance.ManagerStarted(this);
		MenuManager.ShowGameHud(false, false);
		m_IsLoading = false;
	}

	private IEnumerator UnloadMap(EventDelegate.Callback _WhenUnloaded)
    {
		m_IsLoading = true; 
		MenuManager.ShowLoadingScreen(false, false);

        if (CurrentMap != null)
        {	
			// The 1.5-second pause and the teardown happen only when a map is loaded; otherwise
			// the callback runs at once.
			yield return new WaitForSeconds(1.5f);

			GameObject hdObject = HudManager.Instance.gameObject;
			// Deactivating first runs HudManager.OnDisable, which destroys the HUD root and any
			// victory screen before the object itself goes.
			hdObject.SetActive(false);
			DestroyObject(hdObject);
			
			yield return new WaitForSeconds(0.2f);
			
			GameManager.Instance.gameObject.SetActive (false);
			Destroy (GameManager.Instance.gameObject);
			
			yield return new WaitForSeconds(0.2f);
			
            // Removes the camera and map roots one at a time, waiting 0.1 s after each.
            foreach (Transform t in transform)
            {
                t.gameObject.SetActive(false);
                DestroyObject(t.gameObject);
				
				yield return new WaitForSeconds(0.1f);
            }
            CurrentMap = null;

			// Runs once CurrentMap is cleared, so the map and camera assets can be released.
			Resources.UnloadUnusedAssets();
        }

		// Cleared before the callback runs; a LoadMap in the callback sets it again for the new
		// load.
		m_IsLoading = false;
		if (_WhenUnloaded != null)
			_WhenUnloaded();
    }

	/// <summary>
	/// Searches the campaign lists in dictionary order and then the multiplayer list, returning the
	/// first map whose ID matches, or null.
	/// </summary>
	public XMLMapInfos FindMapFromID(string _ID)
	{
		foreach(KeyValuePair<Squadron.eCountry, List<XMLMapInfos>> iCountry in CampaignMaps)
		{
			if (iCountry.Value != null)
			{
				foreach(XMLMapInfos iMap in iCountry.Value)
				{
					if (iMap.ID == _ID)
						return iMap;
				}
			}
		}
		//look in multi as well
		if (MultiMaps != null)
		{
			foreach(XMLMapInfos iMap in MultiMaps)
			{
				if (iMap.ID == _ID)
					return iMap;
			}
		}
		
		return null;
	}
	#endregion public functions

	#region private functions
	/// <summary>
	/// Returns the map listed right after the current one in its own list. For a list A, B, C with
	/// B current, B sets found and the next pass returns C. With C current the loop ends and null
	/// is returned.
	/// </summary>
	private XMLMapInfos GetNextMap()
	{
		if (CurrentMap == null)
			return null;

		// We need kind of a duo finder
		// We need the previous to have found it
		XMLMapInfos found = null;

		if (CurrentMap.IsMulti)
		{
			foreach(XMLMapInfos iMap in MultiMaps)
			{
				if (found != null)
					return iMap;

				if (iMap.ID == CurrentMap.ID)
					found = iMap;
			}
		}
		else
		{
			// The campaign country of the current map selects which list is walked.
			foreach(XMLMapInfos iMap in CampaignMaps[CurrentMap.CampaignCountry])
			{
				if (found != null)
					return iMap;
				
				if (iMap.ID == CurrentMap.ID)
					found = iMap;
			}
		}

		return null;
	}
	#endregion private functions
}
