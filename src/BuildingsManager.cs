/*
 * Tracks, per country, the owned buildings, their summed income per turn, the headquarters and the
 * unit prefabs that may be produced. Awake fills every per-country table for each eCountry value.
 * AddBuilding and RemoveBuilding keep the building lists, income totals and headquarters in step,
 * while AddIncome and RemoveIncome change only the income. GameManager pays the totals each turn
 * through IncomePayment and polls HasHeadquarters to decide the game's end.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class BuildingsManager : MonoBehaviour
{
    private static BuildingsManager s_Instance = null;

    public static BuildingsManager Instance
    {
        get
        {
            if (!Exists)
            {
                // When no manager is in the scene a new GameObject is made; AddComponent runs
                // Awake at once, so the unit tables are built before Instance returns.
                GameObject bldg_mgr = new GameObject("_BuildingsManager");
                s_Instance = bldg_mgr.AddComponent<BuildingsManager>();

                GameManager gameMgr = FindObjectOfType(typeof(GameManager)) as GameManager;
                if (gameMgr != null)
                {
                    //Manager list
                    s_Instance.transform.parent = gameMgr.transform;
                }
            }
            return s_Instance;
        }
    }

    public static bool Exists
    {
        get
        {
            // UnityEngine.Object's bool conversion is false for a destroyed component, so a stale
            // reference falls through to a scene search, whose result is cached and returned.
            if (s_Instance)
                return true;
            else
            {
                s_Instance = FindObjectOfType(typeof(BuildingsManager)) as BuildingsManager;
                return s_Instance;
            }
        }
    }

    private Dictionary<Squadron.eCountry, List<Building>> m_Buildings = new Dictionary<Squadron.eCountry, List<Building>>();
    private Dictionary<Squadron.eCountry, Building> m_Headquarters = new Dictionary<Squadron.eCountry, Building>();

    private Dictionary<Squadron.eCountry, int> m_Income = new Dictionary<Squadron.eCountry, int>();
    private Dictionary<Squadron.eCountry, Dictionary<Squadron.eType, GameObject>> m_ProducibleUnitTypes = new Dictionary<Squadron.eCountry, Dictionary<Squadron.eType, GameObject>>();

    void Awake()
    {
        // Each country gets an entry in m_Buildings, m_Income and m_ProducibleUnitTypes before any
        // building is added, so lookups there never miss a key; m_Headquarters is left empty.
        Array countryValues = Enum.GetValues(typeof(Squadron.eCountry));
        foreach (Squadron.eCountry country in countryValues)
        {
            m_Buildings.Add(country, new List<Building>());
            m_Income.Add(country, 0);
            m_ProducibleUnitTypes.Add(country, new Dictionary<Squadron.eType, GameObject>());

            //Pre-load in memory Squadrons Prefabs in one version (3 countries)
            Array squaTypeValues = Enum.GetValues(typeof(Squadron.eType));
            foreach (Squadron.eType type in squaTypeValues)
            {
                // LoadSquadronPrefab takes the country by ref and may change it, so a copy is
                // passed, and comparing it afterwards shows which country the prefab belongs to.
                Squadron.eCountry tmpCountry = country;
                GameObject squadronPrefab = PrefabsCreation.LoadSquadronPrefab(type, ref tmpCountry, GameManager.Instance.CampaignMonth, GameManager.Instance.CampaignYear);

                if(squadronPrefab == null) // Tank Prefab not yet created
                {
                    continue;
                }

                //Skip prefabs loaded for another country
                if (tmpCountry != country)
                {
                    continue;
                }

                //For the specific case of choppers
                if(squadronPrefab.GetComponent<Squadron>().Skills.Cost == 0)
                {
                    continue;
                }

                // Only prefabs that exist, belong to this very country and cost more than zero
                // become producible; which prefab is loaded depends on the campaign month and
                // year.
                m_ProducibleUnitTypes[tmpCountry].Add(type, squadronPrefab);
            }
        }

        //Get rid of all unused unit prefabs
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Add this building to the pool (used in control capture)
    /// </summary>
    /// <param name="_NewBuilding">New building to add</param>
    public void AddBuilding(Building _NewBuilding)
    {
        // Buildings that are not owned are ignored. Nothing checks for duplicates: adding the same
        // building twice lists it twice and counts its income twice.
        Squadron.eCountry buildingSide = _NewBuilding.InstInformations.Owner;
        if (_NewBuilding.InstInformations.IsOwned)
        {
            m_Buildings[buildingSide].Add(_NewBuilding);
            m_Income[buildingSide] += _NewBuilding.InstInformations.IncomePerTurn;
            if (_NewBuilding.Informations.Type == Building.eType.Headquarters)
            {
                // The first headquarters added for a side is kept until it is removed; later ones
                // are ignored.
                if (!HasHeadquarters(buildingSide))
                    m_Headquarters[buildingSide] = _NewBuilding;
            }
        }
    }

    /// <summary>
    /// Remove this building from the pool (when destroyed)
    /// </summary>
    /// <param name="_Removed"></param>
    public void RemoveBuilding(Building _Removed)
    {
        Squadron.eCountry buildingSide = _Removed.InstInformations.Owner;
        // The building is searched in its current owner's list, so the owner must be the same as
        // when it was added; a building never added, or already removed, changes nothing.
        if (!m_Buildings[buildingSide].Contains(_Removed))
            return;

        m_Buildings[buildingSide].Remove(_Removed);
        m_Income[buildingSide] -= _Removed.InstInformations.IncomePerTurn;
        if (_Removed.Informations.Type == Building.eType.Headquarters)
        {
            // The side's entry is cleared whichever headquarters is removed, so HasHeadquarters
            // turns false for that side.
            m_Headquarters[buildingSide] = null;
        }
    }

    /// <summary>
    /// Getters about different informations
    /// </summary>
    /// <param name="_Side">Concerned side</param>
    /// <returns></returns>
    public Dictionary<Squadron.eType, GameObject> GetProducibleUnits(Squadron.eCountry _Side)
    {
        return m_ProducibleUnitTypes[_Side];
    }

    public bool CanProduceUnit(Squadron.eType _Type, Squadron.eCountry _Side)
    {
        return m_ProducibleUnitTypes[_Side].ContainsKey(_Type);
    }

    public GameObject GetUnitTypePrefab(Squadron.eType _Type, Squadron.eCountry _Side)
    {
        if(CanProduceUnit(_Type, _Side))
              return m_ProducibleUnitTypes[_Side][_Type];

        return null;
    }

    public Building GetHeadquarters(Squadron.eCountry _Side)
    {
        // m_Headquarters gains a key only when a headquarters is added, so for a side that never
        // had one this lookup throws KeyNotFoundException; HasHeadquarters checks the key first.
        return m_Headquarters[_Side];
    }

    public List<Building> GetBuildingsFromCountry(Squadron.eCountry _Side)
    {
        return m_Buildings[_Side];
    }

    /// <summary>
    /// Countable pay during the turn for the player in x
    /// </summary>
    /// <param name="_Player"></param>
    public void IncomePayment(GamePlayer _Player)
    {
        // Pays the side's whole income total in one call, e.g. two owned buildings of 100 and 50
        // per turn give 150.
        _Player.ChangeResources(m_Income[_Player.Side]);
    }

    public void AddIncome(Building _DeadBuilding)
    {
        m_Income[_DeadBuilding.InstInformations.Owner] += _DeadBuilding.InstInformations.IncomePerTurn;
    }

    public void RemoveIncome(Building _DeadBuilding)
    {
        m_Income[_DeadBuilding.InstInformations.Owner] -= _DeadBuilding.InstInformations.IncomePerTurn;
    }

    public bool HasHeadquarters(Squadron.eCountry _Side)
    {
        // True only when a headquarters was recorded for the side and has not been removed since.
        return m_Headquarters.ContainsKey(_Side) && m_Headquarters[_Side] != null;
    }
}
