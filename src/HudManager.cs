using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/** 
 * The HUD of the game is made of buttons, progress bars and gauges that carry information to the player.
 * Those buttons are NGUI's UI Components and are stored in UI Prefabs.
 * As we need to handle the hud from the scripts, we need a manager.
 * 
 * The HudManager creates the hud of each unit and building on the map, keeps track of the unit huds by country,
 * and displays the next turn animation and the end game screens.
 */
public class HudManager : MonoBehaviour
{

	#region members
	public GameObject UnitHudPrefab;		// Object of type UIUnitHud
	public GameObject TransportUnitHudPrefab;
	public GameObject BuildingHudPrefab;	// Object of type UIBuildingHud
	public GameObject NextTurnPrefab;

	public GameObject EndCampaignPrefab;
	public GameObject EndMultiPrefab;

	public float NextTurnDuration = 1.5f;
	public float EndGameTime = 2.0f;

	private GameObject m_NextTurn;
	private Camera m_UiCamera;

	/// <summary>
	/// Holds one list per country; Awake fills every enum value, so lookups by country never miss a
	/// key.
	/// </summary>
	private Dictionary<Squadron.eCountry, List<UIUnitHud>> m_HudByCountries = new Dictionary<Squadron.eCountry, List<UIUnitHud>>();

	private GameObject m_HudRoot;
	private GameObject m_VictoryScreen;
	#endregion members

	#region delegates
	public delegate void OnStartNextTurn();
	#endregion delegates

	#region events
	public event OnStartNextTurn OnStartNextTurnEvent;
	#endregion events

	#region singleton implementation
	// Our private manager
	private static HudManager s_Instance = null;
	// Get the manager's instance, instantiate it if not exist
	public static HudManager Instance
	{
		get
		{
			if (!Exists)
			{
				// Loads the manager prefab from Resources on first access and parents it under the
				// menu manager's object so it shares that object's lifetime.
				s_Instance = (Instantiate(Resources.Load<GameObject>("Prefabs/Manager/HudManager")) as GameObject).GetComponent<HudManager>();
				GameObject root = MenuManager.Instance.gameObject;
				if (root)
					s_Instance.transform.parent = root.transform;
			}

			return s_Instance;
		}
	}

	public static bool Exists
	{
		get
		{
			// A destroyed instance compares as false in Unity, so the cached reference is dropped
			// and searched for again.
			if (s_Instance)
				return s_Instance;
			s_Instance = FindObjectOfType<HudManager>();
			return s_Instance;
		}
	}

	public Camera UiCamera
	{
		get
		{
			if (!m_UiCamera)
			{
				m_UiCamera = MenuManager.Root.GetComponentInChildren<Camera>();
			}
			return m_UiCamera;
		}
	}
	#endregion singleton implementation
	
	#region MonoBehaviour functions
	private void Awake()
	{
		// Every country gets an empty list up front; AddHud, RemoveHud and LaunchNextTurn index
		// the dictionary directly and would throw on a missing key.
		foreach(Squadron.eCountry iCountry in Enum.GetValues(typeof(Squadron.eCountry)))
		{
			m_HudByCountries.Add(iCountry, new List<UIUnitHud>());
		}

		MenuManager.CreateGameHud(true);
		MenuManager.CreatePauseMenu(true);
		// Registers with the start manager so that SetupHud only runs once every waiting manager,
		// this one included, has reported started.
		StartManager.Instance.AddManagerToWait(this);
		StartManager.Instance.AddCallbackWhenStarted(SetupHud);
	}

	private void Start()
	{
		// The root panel must exist before SetupHud runs, because CreateHudFor returns without
		// doing anything while the root is null.
		if (m_HudRoot == null)
		{
			m_HudRoot = NGUITools.AddChild(MenuManager.Root.gameObject);
			m_HudRoot.name = "P_HudRoot";
			m_HudRoot.AddComponent<UIPanel>();
		}
		
		// Reporting started here releases the wait registered in Awake.
		StartManager.Instance.ManagerStarted(this);
	}

	private void OnDisable()
	{
		// Puts the cursor back in its waiting state so it does not act on huds that are about to
		// be destroyed.
		if (CursorSelection.Exists)
			CursorSelection.Instance.ChangeState<DefaultStateWait<CursorSelection>>();

		if (m_HudRoot)
			NGUITools.Destroy(m_HudRoot);

		if (m_VictoryScreen)
			NGUITools.Destroy(m_VictoryScreen);
	}
	#endregion MonoBehaviour functions

	#region public functions
	public void SetupHud()
	{
		CursorSelection.Instance.ChangeState<DefaultStateWait<CursorSelection>>();

		// we need to setup the HUD for each unit on the map
		Squadron[] listUnits = FindObjectsOfType<Squadron>();
		foreach (Squadron unit in listUnits)
			CreateHudFor(unit);

		Building[] listBuildings = FindObjectsOfType<Building>();
		foreach (Building building in listBuildings)
			CreateHudFor(building);

		// Make Sure everything is well ordered
		NGUITools.PushBack(m_HudRoot);
	}

	public void LaunchNextTurn(Squadron.eCountry _thisCountry)
	{
		// Reset Action Points
		Action<UIUnitHud> ResetPoints = u => u.UpdateActionPoints();
		// Walks every country, not only the one whose turn starts, so all unit huds refresh their
		// action points.
		foreach (Squadron.eCountry iCountry in Enum.GetValues(typeof(Squadron.eCountry)))
			m_HudByCountries[iCountry].ForEach(ResetPoints);

		// We need to remove any animations that could block the flow
		if (m_NextTurn)
			NGUITools.Destroy(m_NextTurn);

		// A fresh banner is built from the prefab on each turn; any previous one was removed just
		// above.
		m_NextTurn = NGUITools.AddChild(MenuManager.Root.gameObject, NextTurnPrefab);
		m_NextTurn.SetActive(true);
		NGUITools.BringForward(m_NextTurn);

		// give a short display before animation disapears; an earlier call's wait is stopped so
		// it can't end this banner early
		StopCoroutine("DestroyNextTurn");
		StartCoroutine("DestroyNextTurn");
	}
	
	private void EndGame(GameObject _VictoryScreen, bool _IsVictory)
	{
		// Stored so that OnDisable can destroy the end screen together with the hud root.
		m_VictoryScreen = _VictoryScreen;
		m_VictoryScreen.SetActive(true);
		NGUITools.BringForward(m_VictoryScreen);

		if (MapLoader.Exists)
		{
			UIButton[] allButtons = m_VictoryScreen.transform.GetComponentsInChildren<UIButton>(true);
			foreach(UIButton iBtn in allButtons)
			{
				// Mainly event for the buttons of the Victory screen, we should be able to:
				// 1 - Always Go back to the Main Menu
				if (iBtn.name.Contains("Menu"))
					EventDelegate.Add(iBtn.onClick, MapLoader.Instance.GoToMainMenu);
				// 2 - Always Go Replay the current map
				if (iBtn.name.Contains("Replay"))
					EventDelegate.Add(iBtn.onClick, MapLoader.Instance.ReloadMap);
				// 3 - Always Go to the next map if possible
				if (iBtn.name.Contains("Next"))
				{
					// Next is clickable only when a following map exists and the current save
					// allows it to be played.
					iBtn.isEnabled = MapLoader.Instance.NextMap != null && SaveManager.CurrentPlayerSave.IsMapPlayable(MapLoader.Instance.NextMap.ID);
					EventDelegate.Add(iBtn.onClick, MapLoader.Instance.GoToNextMap);
				}
				// 4 - if no next map, go to End Screen or Return Screen
				if (iBtn.name.Contains("End") && MapLoader.Instance.NextMap == null)
				{
					UILocalize text = iBtn.GetComponentInChildren<UILocalize>();
					if (_IsVictory)
					{
						text.key = "MENU_END";
						text.value = Localization.Get("MENU_END");
						// Plays the screen's tween backwards before handing control to the map
						// loader.
						EventDelegate.Add(iBtn.onClick, () => { m_VictoryScreen.GetComponent<UITweener>().PlayReverse();
																MapLoader.Instance.EndCampaign(); });
					}
					else
					{
						text.key = "MENU_RETURN";
						text.value = Localization.Get("MENU_RETURN");
						EventDelegate.Add(iBtn.onClick, () => { m_VictoryScreen.GetComponent<UITweener>().PlayReverse();
																MapLoader.Instance.GoToMainMenu(); });
					}
				}
			}
		}
		else
		{
			Debug.LogWarning("No MapLoader found on this map!!!!!");
		}
	}

	public void EndCampaign(GamePlayer _Winner, GamePlayer _P1, GamePlayer _P2)
	{
		// A draw or a bot win counts as a defeat; the score shown is then the human player's.
		bool IsVictory = _Winner != null && _Winner.ComputerBrain == null; //The winner is not the bot
		int   _Score;
		if (IsVictory)
		{
			_Score = _Winner.Score;
			SoundManager.Instance.StartVictory();
		}
		else
		{
			// Assumes exactly one of the two players has no computer brain; when neither has one,
			// P2's score is used.
			_Score = (_P1.ComputerBrain == null ? _P1.Score : _P2.Score);
			SoundManager.Instance.StartDefeat();
		}

		GameObject BaseEndGameScreen = NGUITools.AddChild(MenuManager.Root.gameObject, EndCampaignPrefab);
		BaseEndGameScreen.GetComponent<UICampaignScore>().Setup(IsVictory, _Score, EndGameTime, 0);

		EndGame(BaseEndGameScreen, IsVictory);
	}

	public void EndMulti(GamePlayer _Winner, GamePlayer _P1, GamePlayer _P2)
	{
		GameObject MultiEndGameScreen = NGUITools.AddChild(MenuManager.Root.gameObject, EndMultiPrefab);
		UIMultiplayerScore EndGameHud = MultiEndGameScreen.GetComponent< UIMultiplayerScore>();
		EndGameHud.Setup(_Winner, _P1, _P2, EndGameTime);
		if (_Winner == null)
		{
			SoundManager.Instance.StartDefeat();
		}
		else
		{
			SoundManager.Instance.StartVictory();
		}

		// In multiplayer any winner plays the victory sound, since both players can be human.
		EndGame(MultiEndGameScreen, _Winner != null);
	}

	public void CreateHudFor(Squadron _ThisUnit)
	{
		if (m_HudRoot == null)
			return;

		GameObject gHud;
		// Transport squads use their own hud prefab.
		if (_ThisUnit.Skills.TransportSquad)
			gHud = NGUITools.AddChild(m_HudRoot, TransportUnitHudPrefab);
		else
			gHud = NGUITools.AddChild(m_HudRoot, UnitHudPrefab);
		UIUnitHud uHud = gHud.GetComponent<UIUnitHud>();
		uHud.SetUnit(_ThisUnit);
	}
	
	public void CreateHudFor(Building _ThisBuilding)
	{
		if (m_HudRoot == null)
			return;

		GameObject gBuildHud = NGUITools.AddChild(m_HudRoot, BuildingHudPrefab);
		UIBuildingHud buildingHud = gBuildHud.GetComponent<UIBuildingHud>();
		buildingHud.SetBuilding(_ThisBuilding);
	}
	
	public void AddHud(UIUnitHud _ToAdd)
	{
		Squadron.eCountry country = _ToAdd.Country;
		
		// Duplicates are ignored, so adding the same hud twice keeps one entry.
		if (!m_HudByCountries[country].Contains(_ToAdd))
			m_HudByCountries[country].Add(_ToAdd);
	}
	
	public void RemoveHud(UIUnitHud _ToRemove)
	{
		Squadron.eCountry country = _ToRemove.Country;
		
		if (m_HudByCountries[country].Contains(_ToRemove))
			m_HudByCountries[country].Remove(_ToRemove);
	}
	
	public void DestroyHud(UIUnitHud _toDestroy)
	{
		// Taken out of the per-country list first, so the turn reset never touches a destroyed
		// hud.
		RemoveHud(_toDestroy);
		NGUITools.Destroy(_toDestroy.gameObject);
	}
	
	public void DestroyHud(UIBuildingHud _toDestroy)
	{
		NGUITools.Destroy(_toDestroy.gameObject);
	}
	
	private IEnumerator DestroyNextTurn()
	{
		yield return new WaitForSeconds(NextTurnDuration);
		
		if (m_NextTurn)
		{
			NGUITools.Destroy(m_NextTurn);
			m_NextTurn = null;
		}
		
		// Subscribers are called once and then cleared; each turn's listeners have to subscribe
		// again.
		if (OnStartNextTurnEvent != null)
		{
			OnStartNextTurnEvent();
			OnStartNextTurnEvent = null;
		}
	}
	#endregion public functions
}
