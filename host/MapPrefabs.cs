// The start program's map prefabs: maps with their cases, buildings and units, the unit, case and
// particle prefabs, and the map cameras.
using System;
using UnityEngine;
using Country = Squadron.eCountry;
using Move = Squadron.eMovementType;
using UnitType = Squadron.eType;

public static partial class Prefabs
{
	const int MAP_LAYER = 8;

	/// <summary>
	/// The maps' grid (unless a map brings its own), row z = 0 first, within a ring of border cases (the neighbours of the edge cases): '.' plain, 'F' forest, 'H'/'h' headquarters, 'B'/'b' factory of the
	/// first/second side, 'C' a free city; units on plains: 'I'/'i' infantry, 'A'/'a' artillery, 'S' sappers,
	/// 'T' supply car (upper case the first side, lower case the second)
	/// </summary>
	static readonly string[] MAP_GRID = { "T.F..a", ".I..i.", "HS.F.h", ".I..i.", "B..C.b", "A....." };

	static void RegisterMaps()
	{
		foreach (string season in Enum.GetNames(typeof(GameManager.eCaseSeason)))
		{
			MapCamera(Make.Prefab("Prefabs/Camera/Map_" + season));
			for (int skin = 0; skin < 4; ++skin)
				CaseObject(Make.Prefab("Prefabs/Cases/Plain/Plain-" + season + "-" + skin), Case.eType.Plain);
			foreach (string trench in new[] { "TrenchHole", "TrenchEnd" })
				CaseObject(Make.Prefab("Prefabs/Cases/Trench/" + trench + "/" + trench + "-" + season + "-0"), Case.eType.Trench);
		}
		foreach (string particle in new[] { "PS_Shot", "PS_Smoke", "PS_Impact" })
			Make.Prefab("Prefabs/Particles/Common/" + particle).AddComponent<ParticleSystem>();
		foreach (string selection in new[] { "Hexagon", "Selection" })
		{
			GameObject prefab = Make.Prefab("Prefabs/GUI/Selection/" + selection);
			prefab.AddComponent<MeshRenderer>();
			prefab.AddComponent<CaseSelection>();
		}

		Unit(UnitType.Infantry, Move.Ground, new Squadron.Skill { Strength = 10, Armor = 2, Cost = 100, Weight = 1, Actions = 3,
			GroundMaxRange = 1, GroundFirepower = 6, AirMaxRange = 1, AirFirepower = 2 });
		Unit(UnitType.ArtilleryLight, Move.Ground, new Squadron.Skill { Strength = 8, Armor = 1, Cost = 200, Weight = 2, Actions = 2,
			GroundMinRange = 1, GroundMaxRange = 3, GroundFirepower = 9, CanMoveAndAttack = false });
		Unit(UnitType.Sappers, Move.Ground, new Squadron.Skill { Strength = 8, Armor = 2, Cost = 150, Weight = 1, Actions = 3,
			GroundMaxRange = 1, RepairSquad = true, CombatSquad = false });
		Unit(UnitType.SupplyCar, Move.Ground, new Squadron.Skill { Strength = 6, Armor = 3, Cost = 120, Weight = 3, Actions = 4,
			MaxWeight = 3, MaxUnitTransport = 2, TransportSquad = true, CombatSquad = false, NotAccessible = new[] { Case.eType.Forest },
			TransportPossible = new[] { UnitType.Infantry, UnitType.Sappers } });
		Squadron.Skill plane = new Squadron.Skill { Strength = 6, Armor = 1, Cost = 300, Weight = 9, Actions = 5,
			GroundMaxRange = 1, GroundFirepower = 4, AirMaxRange = 2, AirFirepower = 7 };
		Unit(UnitType.SpadVII, Move.Air, plane, Country.FR);
		Unit(UnitType.FokkerDrI, Move.Air, plane, Country.DE);
		Squadron.Skill tank = new Squadron.Skill { Strength = 12, Armor = 6, Cost = 400, Weight = 9, Actions = 2,
			GroundMaxRange = 2, GroundFirepower = 10, IsTwoCasesLong = true };
		Unit(UnitType.SaintChamond, Move.Ground, tank, Country.FR);
		Unit(UnitType.A7V, Move.Ground, tank, Country.DE);

		MapPrefab("FR_Marne", GameManager.eCaseSeason.Summer, 9, 1914, Country.FR, Country.DE, true);
		MapPrefab("FR_Verdun", GameManager.eCaseSeason.Winter, 2, 1916, Country.FR, Country.DE, true);
		MapPrefab("DE_Liege", GameManager.eCaseSeason.Summer, 8, 1914, Country.DE, Country.FR, true);
		MapPrefab("DE_Somme", GameManager.eCaseSeason.Summer, 7, 1916, Country.DE, Country.FR, true);
		MapPrefab("MULTI_Argonne", GameManager.eCaseSeason.Fall, 1, 1915, Country.FR, Country.DE, false);
	}

	/// <summary>
	/// A map case on the Map layer, its collider the size of a hexagon, reached by rays cast down onto the map; entering
	/// it costs 1 action point, 2 in a forest
	/// </summary>
	static Case CaseObject(GameObject _Object, Case.eType _Type)
	{
		_Object.layer = MAP_LAYER;
		_Object.AddComponent<BoxCollider>().size = new Vector3(1.0f, 0.1f, HexagonHelper.Z_TILED_TO_GLOBAL);
		Case caze = _Object.AddComponent<Case>();
		caze.Type = _Type;
		caze.MoveModifier = _Type == Case.eType.Forest ? 2 : 1;
		return caze;
	}

	/// <summary>
	/// The unit prefab of that type for each given side (every side when none): skills, informations, and the
	/// weapons bone with the particle placeholders that the squadron replaces by the common particle prefabs
	/// </summary>
	static void Unit(UnitType _Type, Move _Move, Squadron.Skill _Skills, params Country[] _Countries)
	{
		_Skills.NotAccessible = _Skills.NotAccessible ?? new Case.eType[0];
		_Skills.TransportPossible = _Skills.TransportPossible ?? new UnitType[0];
		Squadron.Information.LevelUpGain[] gains = new Squadron.Information.LevelUpGain[8];
		for (int level = 0; level < gains.Length; ++level)
			gains[level] = new Squadron.Information.LevelUpGain { AttackBonus = 2, DefenseBonus = 1, ExtraAttack = level == 4 ? 1 : 0, ActionPoints = level == 2 ? 1 : 0 };

		foreach (Country country in _Countries.Length > 0 ? _Countries : (Country[])Enum.GetValues(typeof(Country)))
		{
			GameObject prefab = Make.Prefab("Prefabs/Squadrons/" + _Move + "/" + _Type + "_" + country);
			prefab.AddComponent<Animator>();
			Squadron squadron = prefab.AddComponent<Squadron>();
			squadron.Skills = _Skills;
			squadron.Informations = new Squadron.Information { Name = "NAMESQUADRON_" + _Type, Description = "DESCSQUADRON_" + _Type, Type = _Type, Country = country, MovementType = _Move, LevelUpGains = gains };
			squadron.Sounds = new Squadron.Sound();
			Make.Child(prefab, Squadron.BONE_PS_ALLY_VEHICLE);
			Make.Child(Make.Child(prefab, Squadron.PARTICLE_SYSTEM_ALLY), "PS_Shot");
			Make.Child(Make.Child(prefab, Squadron.PARTICLE_SYSTEM_DEATH), "PS_Smoke");
			Make.Child(Make.Child(prefab, Squadron.PARTICLE_SYSTEM_OPPONENT), "PS_Impact");
		}
	}

	/// <summary>
	/// A map of MAP_GRID: its game manager (sides, computer side, date, season, music), the Map with its cases
	/// and buildings, and the units under the SquadronsManager
	/// </summary>
	static GameManager MapPrefab(string _ID, GameManager.eCaseSeason _Season, int _Month, int _Year, Country _P1, Country _P2, bool _IsP2AI, string[] _Grid = null)
	{
		_Grid = _Grid ?? MAP_GRID;
		GameObject root = Make.Prefab("Prefabs/MapPrefabs/" + _ID);
		GameManager manager = root.AddComponent<GameManager>();
		manager.CampaignMonth = _Month;
		manager.CampaignYear = _Year;
		manager.CampaignScore = new[] { 300, 330, 350 };
		manager.MapSeason = _Season;
		manager.P1Country = _P1;
		manager.P2Country = _P2;
		manager.IsP2AI = _IsP2AI;
		manager.BaseMusic = new FMODAsset { path = "event:/MUSIC/" + _ID };
		manager.AmbientMusic = new FMODAsset { path = "event:/AMBIENT/" + _Season };
		manager.FightMusic = new FMODAsset { path = "event:/MUSIC/Fight" };
		manager.NextTurnSound = new FMODAsset { path = "event:/UI/NextTurn" };

		Map map = Make.Child<Map>(root, "Map");
		map.SizeX = _Grid[0].Length;
		map.SizeZ = _Grid.Length;
		GameObject squadrons = Make.Child<SquadronsManager>(root, "SquadronsManager").gameObject;
		for (int z = -1; z <= map.SizeZ; ++z)
		{
			for (int x = -1; x <= map.SizeX; ++x)
			{
				bool border = x < 0 || z < 0 || x == map.SizeX || z == map.SizeZ;
				char letter = border ? '-' : _Grid[z][x];
				Country side = char.IsUpper(letter) ? _P1 : _P2;
				int building = "HBC".IndexOf(char.ToUpper(letter)), unit = "IAST".IndexOf(char.ToUpper(letter));
				Case.eType caseType = building >= 0 ? Case.eType.Custom : border ? Case.eType.MapBorder : letter == 'F' ? Case.eType.Forest : Case.eType.Plain;
				Building.eType buildingType = new[] { Building.eType.Headquarters, Building.eType.Factory, Building.eType.City }[Math.Max(building, 0)];
				Vector3 position;
				HexagonHelper.ComputePositionFromTiled(x, z, out position);
				GameObject caze = Make.Child(map.gameObject, x + "." + z + "_" + (building >= 0 ? buildingType + "_1" : caseType.ToString()) + "-" + _Season + "-0");
				caze.transform.position = position;
				CaseObject(caze, caseType);
				if (building >= 0)
					BuildingOn(caze, buildingType, letter != 'C', side);

				if (unit >= 0)
				{
					UnitType unitType = new[] { UnitType.Infantry, UnitType.ArtilleryLight, UnitType.Sappers, UnitType.SupplyCar }[unit];
					GameObject squadron = (GameObject)UnityEngine.Object.Instantiate(Make.Prefabs["Prefabs/Squadrons/Ground/" + unitType + "_" + side]);
					squadron.name = unitType + "_" + side + "_" + x + "." + z;
					squadron.transform.parent = squadrons.transform;
					squadron.transform.position = position;
					squadron.transform.localEulerAngles = new Vector3(0.0f, side == _P1 ? 90.0f : 270.0f, 0.0f);
				}
			}
		}
		return manager;
	}

	static void BuildingOn(GameObject _Case, Building.eType _Type, bool _IsOwned, Country _Owner)
	{
		Building building = _Case.AddComponent<Building>();
		building.Informations = new Building.BuildingInformations { Type = _Type, CanProduceUnits = _Type == Building.eType.Factory,
			Name = "NAMEBUILDING_" + _Type, Strength = 8, MaxGarrison = 4 };
		building.InstInformations = new Building.BuildingInstanceInformations { IsOwned = _IsOwned, Owner = _Owner,
			IncomePerTurn = _Type == Building.eType.Headquarters ? 100 : 50, BaseGarrison = new Building.BuildingInstanceInformations.BuildingGarrison[0] };
		building.Sounds = new Building.Sound();
	}
}
