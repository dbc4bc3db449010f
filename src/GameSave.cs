/*
 * Serializable snapshot of a match. Save copies the map ID, turn, date, current player, both
 * players, squadrons and buildings from the running managers, and Load pushes them back. Load
 * first sets up the game manager and activates every squadron under the squadrons manager. It then
 * matches saves to scene objects by name, creates squadrons for saves left unmatched, and finally
 * clears each top-level save's Loaded flag. The squadron and building lists are null on a new
 * instance until Save fills them, and Load and Display both iterate them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class GameSave
{
	private string		m_MapID;
	private int			m_CurrentTurn;
	private string		m_SaveDate;

	private string		m_CurrentPlayerName;

	private GamePlayerSave	m_Player1 = new GamePlayerSave();
	private GamePlayerSave	m_Player2 = new GamePlayerSave();

	private List<SquadronSave> m_MapSquadrons = null;
    private List<BuildingSave> m_MapBuildings = null;
	
	// Use this for initialization
	public GameSave ()
	{
	}

	public string MapID { get{return (m_MapID);} }
	public int CurrentTurn { get{return (m_CurrentTurn);} }
	public string SaveDate { get{return (m_SaveDate);} }
	public string CurrentPlayerName { get{return (m_CurrentPlayerName);} }

	public GamePlayerSave Player1 { get{return (m_Player1);} }
	public GamePlayerSave Player2 { get{return (m_Player2);} }

		// Inner Infos
	public string P1Name { get{return m_Player1.Name;} }
	public string P2Name { get{return m_Player2.Name;} }

	public Squadron.eCountry P1Country { get{return m_Player1.Country;} }
	public Squadron.eCountry P2Country { get{return m_Player2.Country;} }

		// Save
	public void Save()
	{
		m_MapID         = MapLoader.Instance.CurrentMap.ID;
		m_CurrentTurn   = GameManager.Instance.CurrentTurn;
		// Stored as DateTime.Now text in the current culture; PlayerSave parses it back with
		// Convert.ToDateTime to find the latest save.
		m_SaveDate      = System.DateTime.Now.ToString();

		m_CurrentPlayerName = GameManager.Instance.CurrentPlayer.Name;

		// Player Save
		m_Player1.Save(GameManager.Instance.Player1);
		m_Player2.Save(GameManager.Instance.Player2);
			
		// Squadrons Save
		m_MapSquadrons = new List<SquadronSave>();
		// Passing true includes inactive children, so hidden or dead squadrons are found as well.
		Squadron[] tSquadrons = SquadronsManager.Instance.gameObject.GetComponentsInChildren<Squadron>(true);
		
		foreach (Squadron tSquad in tSquadrons)
		{
			// Keeps squadrons that are selectable or not alive; any other squadron gets no
			// top-level save here.
			if (tSquad.IsSelectable || !tSquad.IsAlive)
			{
				SquadronSave tSave = new SquadronSave();
				
				tSave.Save(tSquad);
				m_MapSquadrons.Add(tSave);
			}
		}

        // Building Save
        m_MapBuildings = new List<BuildingSave>();
        // Includes inactive buildings, as Load does.
        Building[] tBuildings = Map.Instance.gameObject.GetComponentsInChildren<Building>(true);
        foreach (Building tBuilding in tBuildings)
        {
            BuildingSave tSave = new BuildingSave();

            tSave.Save(tBuilding);
            m_MapBuildings.Add(tSave);
        }
		
	}

	/// <summary>
	/// Linear search returning the first save with that name, or null. With duplicate names, later
	/// saves are never returned here, stay unloaded, and Load then creates new squadrons for them.
	/// </summary>
	private SquadronSave FindSquadronSave(string _SquadronName)
	{
		foreach (SquadronSave tSquadSave in m_MapSquadrons)
		{
			if (tSquadSave.Name == _SquadronName)
				return (tSquadSave);
		}
		
		return (null);
	}

    /// <summary>
    /// Same first-match search over building saves; returns null when no save has that name.
    /// </summary>
    private BuildingSave FindBuildingSave(string _BuildingName)
    {
        foreach (BuildingSave tBuildingSave in m_MapBuildings)
        {
            if (tBuildingSave.Name == _BuildingName)
                return (tBuildingSave);
        }

        return (null);
    }

		// Load
	public void Load()
	{
			// Game manager
		Debug.Log("*** Loading Save of " + SaveDate + ", Map  " + MapID);
		Debug.Log("Setup Game Manager");

		GameManager.Instance.Setup(this);
		
			// Squadrons Load
		Squadron[] tSquadrons = SquadronsManager.Instance.gameObject.GetComponentsInChildren<Squadron>(true);
		// Every squadron, including inactive ones, is activated before any save is applied, so a
		// squadron without a save stays active.
		Debug.Log("Retrieve and Activate All " + tSquadrons.Length + " Squadrons");
		
			// how to retreive the unitaria Squadron
		foreach (Squadron tSquad in tSquadrons)
			tSquad.gameObject.SetActive(true);
		
			// load all squadron
		foreach (Squadron tSquad in tSquadrons)
		{
			// Matches by game object name; a scene squadron with no save only logs a warning and
			// keeps its current state.
			SquadronSave tSave = FindSquadronSave(tSquad.name);
			
			if (tSave != null)
			{
				// The full array lets the save find its held units by name.
				tSave.Load(tSquad, tSquadrons);
			}
			else
			{
				Debug.LogWarning("Fail to find save for squadron " + tSquad.name + "!");
			}
		}

            // Buildings
        Building[] tBuildings = Map.Instance.gameObject.GetComponentsInChildren<Building>(true);
        foreach (Building tBuilding in tBuildings)
        {
            // Same name matching for buildings; a building without a save keeps its scene state.
            BuildingSave tSave = FindBuildingSave(tBuilding.name);

            if (tSave != null)
            {
                tSave.Load(tBuilding, tSquadrons);
            }
            else
            {
                Debug.LogWarning("Fail to find save for building " + tBuilding.name + "!");
            }
        }
		// load every non loaded save > custom squadrons
		foreach (SquadronSave tSave in m_MapSquadrons)
		{
			// A save still not Loaded had no scene squadron of its name and was not restored as a
			// held unit, so a new squadron of the saved type and country is created for it.
			if (!tSave.Loaded)
			{
				Debug.Log("Custom creation for " + tSave.Name + " needed.");
				GameObject tGo = SquadronsManager.Instance.CreateSquadron(tSave.Type, tSave.Country);
				
				if (tGo != null)
				{
					// The created object was not part of the earlier activation pass, so it is
					// activated here.
					tGo.SetActive(true);
					
					Squadron tSquad = tGo.GetComponent<Squadron>();
					// tSquadrons was gathered before creation and does not include this new
					// squadron.
					tSave.Load(tSquad, tSquadrons);
				}
				else
				{
					Debug.LogWarning("Loading of squadron " + tSave.Name + " failed!");
				}
			}
		}

		// end Load
		foreach (SquadronSave tSave in m_MapSquadrons)
			tSave.EndLoad();
	}

	public string Display()
	{
		string tOutput;

		tOutput = "Current turn is " + m_CurrentTurn;
		tOutput += "\nCurrent Player Name\n" + m_CurrentPlayerName;

		tOutput += "\nPlayer 1 Infos\n";
		tOutput += m_Player1.Display();

		tOutput += "\nPlayer 2 Infos\n";
		tOutput += m_Player2.Display();
		
		if (m_MapSquadrons.Count > 0)
		{
			tOutput += "\n\n*** Selectable Squadrons Infos";
			
			foreach (SquadronSave tSave in m_MapSquadrons)
			{
				tOutput += "\n*********\n";
				tOutput += tSave.Display();
			}
		}

        if (m_MapBuildings.Count > 0)
        {
            tOutput += "\n*** Buildings Infos";

            foreach (BuildingSave tSave in m_MapBuildings)
            {
                tOutput += "\n*********\n";
               tOutput += tSave.Display();
            }
        }


		return (tOutput);
	}
}
