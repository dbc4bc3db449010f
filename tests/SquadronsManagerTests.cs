using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The reach rules that attacking, repairing, digging and the computer opponent rest on, on the first French
// campaign map (grid in host/MapPrefabs.cs)
public class SquadronsManagerTests
{
	static SquadronsManager Manager { get { return SquadronsManager.Instance; } }

	static void LoadMap()
	{
		TestHost.Start();
		TestHost.Run("wait 7");
		MapLoader.Instance.LoadMap("FR_Marne");
		TestHost.Run("wait 7\nclick B_Continue\nwait 0.5");
	}

	internal static Squadron Unit(string _Name)
	{
		return GameObject.FindObjectsOfType<Squadron>().First(s => s.name == _Name);
	}

	/// <summary>
	/// A unit of that prefab put on the case X.Z, facing that angle
	/// </summary>
	internal static Squadron Place(string _Prefab, Squadron.eCountry _Country, int _X, int _Z, float _Angle = 90.0f)
	{
		GameObject unit = Manager.CreateSquadron(Make.Prefabs["Prefabs/Squadrons/" + _Prefab], _Country);
		unit.transform.position = HostGame.FindCase(_X + "." + _Z).transform.position;
		unit.transform.localEulerAngles = new Vector3(0.0f, _Angle, 0.0f);
		unit.SetActive(true);
		TestHost.Run("wait 0.1");
		return unit.GetComponent<Squadron>();
	}

	static List<string> Names(List<GameObject> _Objects)
	{
		return _Objects.ConvertAll(o => o.name);
	}

	[Fact]
	public void RangesFollowTheTargetsMovementType()
	{
		LoadMap();
		Squadron artillery = Unit("ArtilleryLight_FR_0.5"), infantry = Unit("Infantry_FR_1.3");
		Squadron near = Place("Ground/Infantry_DE", Squadron.eCountry.DE, 1, 5);
		Squadron far = Place("Ground/Infantry_DE", Squadron.eCountry.DE, 3, 5);
		Squadron plane = Place("Air/FokkerDrI_DE", Squadron.eCountry.DE, 2, 4);

		// Ground range above the minimum (1) up to the maximum (3); no air range
		Assert.False(Manager.IsReachable(artillery, near, null));
		Assert.True(Manager.IsReachable(artillery, far, null));
		Assert.False(Manager.IsReachable(artillery, plane, null));
		Assert.Equal(3, Manager.GetRangeForAttack(artillery, far));
		// Infantry: ground and air up to 1
		Assert.True(Manager.IsReachable(infantry, plane, null));
		Assert.False(Manager.IsReachable(infantry, near, null));
		Assert.Equal(1, Manager.GetRangeForAttack(infantry, plane));
		Assert.Contains(far.gameObject, Manager.GetSquadronsReachable(artillery, null));
		Assert.DoesNotContain(near.gameObject, Manager.GetSquadronsReachable(artillery, null));
	}

	[Fact]
	public void TwoCaseUnitsReachFromTheirNearestCase()
	{
		LoadMap();
		// Facing left, its rear stands on the right neighbour
		Squadron tank = Place("Ground/SaintChamond_FR", Squadron.eCountry.FR, 2, 1, 270.0f);
		Squadron target = Place("Ground/Infantry_DE", Squadron.eCountry.DE, 5, 1);
		Assert.StartsWith("3.1_", tank.SecondaryLinkedCase.name);

		Assert.Equal(2, Manager.GetDistanceBetweenFighters(tank, target));
		Assert.True(Manager.IsReachable(tank, target, null));
		// From its front case alone the target is 3 cases away, beyond its range of 2
		Assert.False(Manager.IsReachable(tank, target, tank.LinkedCase));
		Assert.DoesNotContain(target.gameObject, Manager.GetSquadronsReachable(tank, tank.LinkedCase));
	}

	[Fact]
	public void BuildingsAreGroundTargetsOfTheEnemyOrRepairsOfTheOwner()
	{
		LoadMap();
		Building frenchHQ = HostGame.FindCase("0.2").GetComponent<Building>(), germanHQ = HostGame.FindCase("5.2").GetComponent<Building>();
		Squadron infantry = Place("Ground/Infantry_FR", Squadron.eCountry.FR, 4, 2);
		Squadron sappers = Unit("Sappers_FR_1.2");

		Assert.True(Manager.IsReachable(infantry, germanHQ, null));
		Assert.Contains("5.2_Headquarters_1-Summer-0", Names(Manager.GetOpponentsReachable(infantry)));
		Assert.False(Manager.IsReachable(Unit("Infantry_FR_1.1"), germanHQ, null));
		// An own building next to a combat unit is no target; a repair unit reaches it once it is hurt
		Assert.DoesNotContain(frenchHQ.gameObject, Manager.GetBuildingsReachable(Unit("Infantry_FR_1.1"), null));
		Assert.Empty(Manager.GetBuildingsReachable(sappers, null));
		frenchHQ.SetupDefense(20, 0);
		Assert.Equal(new[] { frenchHQ.gameObject }, Manager.GetBuildingsReachable(sappers, null));
	}

	[Fact]
	public void RepairUnitsReachFreePlainCases()
	{
		LoadMap();
		Squadron sappers = Place("Ground/Sappers_FR", Squadron.eCountry.FR, 3, 3);

		// Around 3.3: a forest (3.2), a German unit (4.3) and a city (3.4) are left out
		Assert.Equal(new[] { "2.3_Plain-Summer-0", "4.2_Plain-Summer-0", "4.4_Plain-Summer-0" },
			Names(Manager.GetCasesReachable(sappers, null)).OrderBy(n => n));
		Assert.Empty(Manager.GetCasesReachable(Unit("Infantry_FR_1.3"), null));
		// From another case, within the ground range of 1 only
		Assert.Equal(2, Manager.GetCasesReachable(sappers, HostGame.FindCase("2.2").GetComponent<Case>()).Count);
	}
}
