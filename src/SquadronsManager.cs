using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds every squadron of the map as children of its object, creates new ones, and gives the reach
/// rules that attacking, repairing, digging and the computer opponent rest on.
/// </summary>
public class SquadronsManager : MonoBehaviour
{
	#region Get Set
	private static SquadronsManager s_Instance = null;

	public static SquadronsManager Instance
	{
		get
		{
			// The manager normally comes with the map prefab; one is created only when none exists.
			if (!Exists)
			{
				GameObject squadronsMgr = new GameObject("_SquadronsManager");
				s_Instance = squadronsMgr.AddComponent<SquadronsManager>();
			}
			return s_Instance;
		}
	}

	public static bool Exists
	{
		get
		{
			if (s_Instance)
				return true;

			// Caches any instance already in the scene so the getter does not create a duplicate.
			s_Instance = FindObjectOfType(typeof(SquadronsManager)) as SquadronsManager;
			return s_Instance;
		}
	}
	#endregion

	#region members
	/// <summary>
	/// Every squadron of the map, alive, dead or garrisoned; filtered by country on each request, since
	/// a squadron's country may be set after it has been added (garrison setup, save loading).
	/// </summary>
	private List<Squadron> m_Squadrons = new List<Squadron>();
	#endregion

	#region MonoBehaviour
	void Awake()
	{
		// Squadrons placed under this object in the map prefab; CreateSquadron may already have added
		// some if a building asked for them first.
		foreach (Squadron squadron in GetComponentsInChildren<Squadron>(true))
		{
			AddSquadron(squadron);
		}
	}
	#endregion

	#region Squadrons list
	public void AddSquadron(Squadron _Squadron)
	{
		if (_Squadron != null && !m_Squadrons.Contains(_Squadron))
		{
			m_Squadrons.Add(_Squadron);
		}
	}

	public void RemoveSquadron(Squadron _Squadron)
	{
		m_Squadrons.Remove(_Squadron);
	}

	/// <summary>
	/// A new list on each call, so callers may change it freely
	/// </summary>
	/// <param name="_Country">The side to get</param>
	/// <returns>Every squadron of that side, including dead and garrisoned ones</returns>
	public List<Squadron> GetSquadronsFromCountry(Squadron.eCountry _Country)
	{
		List<Squadron> squadrons = new List<Squadron>();
		foreach (Squadron squadron in m_Squadrons)
		{
			if (squadron && squadron.Informations.Country == _Country)
			{
				squadrons.Add(squadron);
			}
		}
		return squadrons;
	}

	/// <summary>
	/// Garrisoned or transported squadrons count, as they are still alive
	/// </summary>
	public bool HaveAliveSquadronFromCountry(Squadron.eCountry _Country)
	{
		foreach (Squadron squadron in m_Squadrons)
		{
			if (squadron && squadron.Informations.Country == _Country && squadron.IsAlive)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A squadron the camera can look at: alive and standing on a case
	/// </summary>
	/// <returns>The first one found, or null when that side has none on the map</returns>
	public Squadron GetLookableSquadronFromCountry(Squadron.eCountry _Country)
	{
		foreach (Squadron squadron in m_Squadrons)
		{
			if (squadron && squadron.Informations.Country == _Country && squadron.IsSelectable)
			{
				return squadron;
			}
		}
		return null;
	}

	/// <summary>
	/// Refills the action points of every living squadron of that side
	/// </summary>
	public void ResetActionPoints(Squadron.eCountry _Country)
	{
		foreach (Squadron squadron in m_Squadrons)
		{
			if (squadron && squadron.Informations.Country == _Country && squadron.IsAlive)
			{
				squadron.ResetActionPoints();
			}
		}
	}
	#endregion

	#region Creation
	/// <summary>
	/// Creates a squadron from the prefab of that type available at the campaign date
	/// </summary>
	/// <returns>The new squadron's object, inactive, or null when no prefab is available</returns>
	public GameObject CreateSquadron(Squadron.eType _Type, Squadron.eCountry _Country)
	{
		// The loader may fall back on another country's prefab; the squadron still gets the asked one.
		Squadron.eCountry prefabCountry = _Country;
		GameObject prefab = PrefabsCreation.LoadSquadronPrefab(_Type, ref prefabCountry, GameManager.Instance.CampaignMonth, GameManager.Instance.CampaignYear);

		if (prefab == null)
			return null;

		return CreateSquadron(prefab, _Country);
	}

	/// <summary>
	/// Instantiates the prefab under this object, for the given side.
	/// It is returned inactive, as a garrisoned unit is: the caller garrisons it or activates it.
	/// </summary>
	public GameObject CreateSquadron(GameObject _Prefab, Squadron.eCountry _Country)
	{
		GameObject newSquadron = Instantiate(_Prefab) as GameObject;
		newSquadron.transform.parent = transform;

		Squadron squadron = newSquadron.GetComponent<Squadron>();
		squadron.Informations.Country = _Country;

		// Deactivated after its Awake has run, so its Start (which links it to the case under it)
		// waits until it is put on the map.
		newSquadron.SetActive(false);

		AddSquadron(squadron);
		return newSquadron;
	}
	#endregion

	#region Reach rules
	/// <summary>
	/// A squadron is reachable when the attacker can attack it and the distance between them is above
	/// the attacker's minimum range and up to its maximum range for the target's movement type
	/// </summary>
	/// <param name="_FromCase">The case the attacker would stand on, null for where it stands</param>
	public bool IsReachable(Squadron _Attacker, Squadron _Target, Case _FromCase)
	{
		return _Attacker.CanAttack(_Target)
			&& IsInRange(_Attacker, GetFighterCases(_Attacker, _FromCase), GetFighterCases(_Target, null), _Target.Informations.MovementType);
	}

	/// <summary>
	/// Same as for a squadron, buildings being ground targets (attacked, or repaired by a repair squad)
	/// </summary>
	public bool IsReachable(Squadron _Attacker, Building _Target, Case _FromCase)
	{
		return _Attacker.CanAttack(_Target)
			&& IsInRange(_Attacker, GetFighterCases(_Attacker, _FromCase), GetBuildingCases(_Target), Squadron.eMovementType.Ground);
	}

	/// <summary>
	/// Every squadron, building and case the squadron can attack, repair or dig from where it stands or
	/// from _FromCase; squadrons first, then buildings, then cases
	/// </summary>
	public List<GameObject> GetOpponentsReachable(Squadron _Squadron, Case _FromCase = null)
	{
		List<GameObject> opponents = GetSquadronsReachable(_Squadron, _FromCase);
		opponents.AddRange(GetBuildingsReachable(_Squadron, _FromCase));
		opponents.AddRange(GetCasesReachable(_Squadron, _FromCase));
		return opponents;
	}

	public List<GameObject> GetSquadronsReachable(Squadron _Squadron, Case _FromCase)
	{
		List<GameObject> reachables = new List<GameObject>();
		foreach (Squadron target in m_Squadrons)
		{
			if (target && IsReachable(_Squadron, target, _FromCase))
			{
				reachables.Add(target.gameObject);
			}
		}
		return reachables;
	}

	public List<GameObject> GetBuildingsReachable(Squadron _Squadron, Case _FromCase)
	{
		List<GameObject> reachables = new List<GameObject>();
		foreach (Case groundCase in GetGroundCasesInRange(_Squadron, _FromCase))
		{
			Building building = groundCase.GetComponent<Building>();
			if (building != null && _Squadron.CanAttack(building))
			{
				reachables.Add(building.gameObject);
			}
		}
		return reachables;
	}

	/// <summary>
	/// Cases to dig or fill; a building's case is a building target, never a case one
	/// </summary>
	public List<GameObject> GetCasesReachable(Squadron _Squadron, Case _FromCase)
	{
		List<GameObject> reachables = new List<GameObject>();
		foreach (Case groundCase in GetGroundCasesInRange(_Squadron, _FromCase))
		{
			if (groundCase.GetComponent<Building>() == null && _Squadron.CanAttack(groundCase))
			{
				reachables.Add(groundCase.gameObject);
			}
		}
		return reachables;
	}

	/// <summary>
	/// Hex distance between the nearest cases of the two fighters (a squadron may stand on two cases)
	/// </summary>
	public int GetDistanceBetweenFighters(Squadron _Attacker, Squadron _Target)
	{
		return GetDistanceBetweenCases(GetFighterCases(_Attacker, null), GetFighterCases(_Target, null));
	}

	public int GetDistanceBetweenFighters(Squadron _Attacker, Building _Target)
	{
		return GetDistanceBetweenCases(GetFighterCases(_Attacker, null), GetBuildingCases(_Target));
	}

	/// <summary>
	/// The attacker's maximum range against the target's movement type; above 1 the attack is ranged
	/// </summary>
	public int GetRangeForAttack(Squadron _Attacker, Squadron _Target)
	{
		int minRange, maxRange;
		GetRanges(_Attacker, _Target.Informations.MovementType, out minRange, out maxRange);
		return maxRange;
	}

	public int GetRangeForAttack(Squadron _Attacker, Building _Target)
	{
		int minRange, maxRange;
		GetRanges(_Attacker, Squadron.eMovementType.Ground, out minRange, out maxRange);
		return maxRange;
	}
	#endregion

	#region Internal methods
	/// <summary>
	/// The cases a squadron fights from: _FromCase alone when given, else its case and its second one
	/// </summary>
	private static List<Case> GetFighterCases(Squadron _Squadron, Case _FromCase)
	{
		List<Case> cases = new List<Case>(2);
		if (_FromCase != null)
		{
			cases.Add(_FromCase);
		}
		else
		{
			if (_Squadron.LinkedCase != null)
				cases.Add(_Squadron.LinkedCase);
			if (_Squadron.SecondaryLinkedCase != null)
				cases.Add(_Squadron.SecondaryLinkedCase);
		}
		return cases;
	}

	private static List<Case> GetBuildingCases(Building _Building)
	{
		List<Case> cases = new List<Case>(1);
		Case buildingCase = _Building.GetComponent<Case>();
		if (buildingCase != null)
			cases.Add(buildingCase);
		return cases;
	}

	/// <summary>
	/// Smallest hex distance between the two sets, int.MaxValue when one of them is empty
	/// </summary>
	private static int GetDistanceBetweenCases(List<Case> _From, List<Case> _To)
	{
		int distance = int.MaxValue;
		foreach (Case fromCase in _From)
		{
			foreach (Case toCase in _To)
			{
				int caseDistance = HexagonHelper.GetDistance(fromCase, toCase);
				if (caseDistance < distance)
					distance = caseDistance;
			}
		}
		return distance;
	}

	private static void GetRanges(Squadron _Attacker, Squadron.eMovementType _TargetType, out int _MinRange, out int _MaxRange)
	{
		switch (_TargetType)
		{
			case Squadron.eMovementType.Air:
				_MinRange = _Attacker.Skills.AirMinRange;
				_MaxRange = _Attacker.Skills.AirMaxRange;
				break;
			case Squadron.eMovementType.Sea:
				_MinRange = _Attacker.Skills.SeaMinRange;
				_MaxRange = _Attacker.Skills.SeaMaxRange;
				break;
			default:
				_MinRange = _Attacker.Skills.GroundMinRange;
				_MaxRange = _Attacker.Skills.GroundMaxRange;
				break;
		}
	}

	/// <summary>
	/// Above the minimum range, up to the maximum one, as CursorStateAttack draws the ranges
	/// </summary>
	private static bool IsInRange(Squadron _Attacker, List<Case> _From, List<Case> _To, Squadron.eMovementType _TargetType)
	{
		int minRange, maxRange;
		GetRanges(_Attacker, _TargetType, out minRange, out maxRange);

		int distance = GetDistanceBetweenCases(_From, _To);
		return distance > minRange && distance <= maxRange;
	}

	/// <summary>
	/// Every map case within the squadron's ground range (buildings and dug cases are ground targets),
	/// found around each case it fights from, as CursorStateAttack walks them
	/// </summary>
	private static List<Case> GetGroundCasesInRange(Squadron _Squadron, Case _FromCase)
	{
		List<Case> inRange = new List<Case>();
		List<Case> fighterCases = GetFighterCases(_Squadron, _FromCase);
		Map map = Map.Instance;

		foreach (Case fighterCase in fighterCases)
		{
			int caseX, caseZ;
			fighterCase.GetTiledPositionFromName(out caseX, out caseZ);

			HexagonHelper.HexagonLoopAroundPositionInsideOutside(caseX, caseZ, _Squadron.Skills.GroundMaxRange, (int _PosX, int _PosZ) =>
			{
				if (_PosX >= 0 && _PosX < map.SizeX && _PosZ >= 0 && _PosZ < map.SizeZ)
				{
					// A case spanning several hexes is met several times; its distance is the one of
					// the hex in its name, as HexagonHelper.GetDistance reads it.
					Case aroundCase = map.MappedCases[_PosX, _PosZ];
					if (aroundCase != null && !inRange.Contains(aroundCase))
					{
						List<Case> target = new List<Case>(1);
						target.Add(aroundCase);
						if (IsInRange(_Squadron, fighterCases, target, Squadron.eMovementType.Ground))
							inRange.Add(aroundCase);
					}
				}
			});
		}
		return inRange;
	}
	#endregion
}
