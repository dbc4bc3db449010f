using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 8, 9, 10 and 14: a unit's menu and info, moving, rotating and transporting, as a player does them on the
// first French campaign map (grid in host/MapPrefabs.cs), and the path and transport rules they rest on
public class UnitActionsTests
{
	static void PlayFirstMap()
	{
		TestHost.Start();
		TestHost.Run("wait 7\nclick B_Campaign\nwait 0.5\nclick B_Campaign_FR\nwait 0.5\nclick C_Map_Button 1\nclick B_Validate\nwait 8\nclick B_Continue\nwait 1\nclick B_QuitTutorial\nwait 2");
	}

	static Squadron Unit(string _Name)
	{
		return GameObject.FindObjectsOfType<Squadron>().First(s => s.name == _Name);
	}

	/// <summary>
	/// Move, a tap on the case X.Z, a press on it again and the release; then the walk
	/// </summary>
	static string Move(int _X, int _Z)
	{
		string at = _X + " " + _Z;
		return TestHost.Run("click B_Move\ntap " + at + "\npress " + at + "\nrelease " + at + "\nwait 3\nscreen");
	}

	static bool CursorIn<T>() where T : State<CursorSelection>
	{
		return CursorSelection.Instance.IsInState<T>();
	}

	[Fact]
	public void TappingAnOwnUnitShowsItsMenuAndInfo()
	{
		PlayFirstMap();
		Assert.DoesNotContain("B_Move", TestHost.Run("tap 4 1\nscreen"));
		Assert.Contains("  button B_Move \"MENU_MOVE\"\n  button B_Rotate \"MENU_ROTATE\"\n  button B_Info \"MENU_INFO\"\n  button B_Attack \"MENU_ATTACK\"\n"
			+ "[BarInfo]\n  L_UnitName: NAMESQUADRON_Infantry\n  L_Ground: 6-26\n  L_Air: 2-22\n  L_Sea: -\n  L_Armor: 2\n", TestHost.Run("tap 1 1\nscreen"));

		string info = TestHost.Run("click B_Info\nwait 0.5\nscreen");
		Assert.Contains("[InfoUnit]\n  L_UnitName: NAMESQUADRON_Infantry\n  L_Ground: 6-26\n  L_Air: 2-22\n  L_Sea: -\n  L_Armor: 2\n"
			+ "  L_UnitDesc: DESCSQUADRON_Infantry\n  L_CostNb: 100\n  button B_Close \"MENU_CLOSE\"\n", info);
		Assert.DoesNotContain("B_Move", info);
		UICounterSprite[] counters = MenuManager.InfoMenu.GetComponentsInChildren<UICounterSprite>();
		Assert.Equal(new[] { "C_AttackCost 1/3", "C_PA 3/3" }, counters.Select(c => c.name + " " + c.Count + "/" + c.Maximum));

		string back = TestHost.Run("click B_Close\nwait 0.5\nscreen");
		Assert.DoesNotContain("[InfoUnit]", back);
		Assert.Contains("button B_Move", back);
	}

	[Fact]
	public void MenuOffersTheUnitsOwnActionEnabledAsItCan()
	{
		PlayFirstMap();
		Assert.Contains("  button B_Info \"MENU_INFO\"\n  button B_Repair \"MENU_REPAIR\"\n[BarInfo]", TestHost.Run("tap 1 2\nscreen"));
		Assert.Contains("  button B_Info \"MENU_INFO\"\n  button B_Transport \"MENU_TRANSPORT\" (disabled)\n", TestHost.Run("tap 0 0\ntap 0 0\nscreen"));
		// An artillery that moved can't attack any more; an infantry that spent its points can neither move nor attack
		TestHost.Run("tap 0 0\ntap 0 5");
		Move(1, 5);
		Assert.Contains("  button B_Move \"MENU_MOVE\"\n  button B_Rotate \"MENU_ROTATE\"\n  button B_Info \"MENU_INFO\"\n  button B_Attack \"MENU_ATTACK\" (disabled)\n",
			TestHost.Run("tap 1 5\nscreen"));
		TestHost.Run("tap 1 5\ntap 1 1");
		Move(3, 2);
		Assert.Contains("  button B_Move \"MENU_MOVE\" (disabled)\n  button B_Rotate \"MENU_ROTATE\"\n  button B_Info \"MENU_INFO\"\n  button B_Attack \"MENU_ATTACK\" (disabled)\n",
			TestHost.Run("tap 3 2\nscreen"));
	}

	[Fact]
	public void MoveShowsTheReachableCasesAndWalksThePath()
	{
		PlayFirstMap();
		// Forests cost two points; with points left to attack, a case is a plain move
		Assert.Contains("cases Move: 0.0 0.1 0.2 0.3 1.0 2.0 2.1 2.2 2.3 3.0 3.1\ncases MoveAttack: 0.4 1.4 2.4 3.2 3.3 3.4 4.0 4.2\n",
			TestHost.Run("tap 1 1\nclick B_Move\nscreen"));
		Assert.Contains("cases selected: 1.1 3.1\n", TestHost.Run("tap 3 1\nscreen"));
		Squadron infantry = Unit("Infantry_FR_1.1");
		// Held after the second press, the pointer turns the end facing toward the case under it
		TestHost.Run("press 3 1\npress 3 2\nrelease 3 2\nwait 0.5");
		Assert.True(infantry.IsInState<SquadronStateMove>());
		Assert.True(CursorIn<CursorStateBasic>());

		string moved = TestHost.Run("wait 3\nscreen");
		Assert.Contains("unit FR Infantry Infantry_FR_1.1 case 3.1_Plain-Summer-0 strength 10/10 level 0 ap 1/3\n  facing 330\n", moved);
		Assert.DoesNotContain("cases Move", moved);
	}

	[Fact]
	public void UnreachableCaseLeavesTheMove()
	{
		PlayFirstMap();
		string screen = TestHost.Run("tap 1 3\nclick B_Move\ntap 5 2\nscreen");
		Assert.True(CursorIn<CursorStateBasic>());
		Assert.Contains("unit FR Infantry Infantry_FR_1.3 case 1.3_Plain-Summer-0 strength 10/10 level 0 ap 3/3", screen);
		Assert.DoesNotContain("cases Move", screen);
	}

	[Fact]
	public void MoveOntoABuildingGarrisonsOrCapturesIt()
	{
		PlayFirstMap();
		TestHost.Run("tap 1 1");
		Assert.Contains("building 0.2_Headquarters_1-Summer-0 FR Headquarters strength 8/8 garrison 1\n"
			+ "  garrisoned FR Infantry Infantry_FR_1.1 case - strength 10/10 level 0 ap 0/3", Move(0, 2));
		TestHost.Run("tap 1 3");
		Move(2, 4);
		TestHost.Run("tap 2 4");
		Assert.Contains("building 3.4_City_1-Summer-0 FR City strength 8/8 garrison 1\n  garrisoned FR Infantry Infantry_FR_1.3", Move(3, 4));
	}

	[Fact]
	public void PathsCostTheirCasesAndAvoidBlockedOnes()
	{
		PlayFirstMap();
		Squadron infantry = Unit("Infantry_FR_1.1"), car = Unit("SupplyCar_FR_0.0");
		infantry.StartPathfinding();
		car.StartPathfinding();
		System.Func<Squadron, string, int> cost = (unit, id) =>
		{
			SquadronPathNode node = unit.FindPathToCase(HostGame.FindCase(id).GetComponent<Case>());
			return node != null ? node.DistanceToStart : -1;
		};
		// A forest costs two, a plain or a building one; an own or free building is reachable, an enemy's is not
		Assert.Equal(new[] { 1, 3, 2, 3, -1 }, new[] { "2.1", "3.2", "0.2", "3.4", "5.2" }.Select(id => cost(infantry, id)));
		// Cases of enemies and of own units that carry none are blocked, and cases out of the points left
		Assert.Equal(new[] { -1, -1, -1, 2 }, new[] { "4.1", "1.2", "4.4", "0.0" }.Select(id => cost(infantry, id)));
		// A supply car can't enter forests
		Assert.Equal(new[] { -1, 1 }, new[] { "2.0", "1.0" }.Select(id => cost(car, id)));
	}

	[Fact]
	public void RotateTurnsTheUnitToTheTappedNeighbour()
	{
		PlayFirstMap();
		Assert.Contains("Infantry_FR_1.1 case 1.1_Plain-Summer-0 strength 10/10 level 0 ap 3/3\n  facing 330\n", TestHost.Run("tap 1 1\nclick B_Rotate\ntap 1 2\nscreen"));
		Assert.True(CursorIn<CursorStateBasic>());
		Assert.Contains("Infantry_FR_1.1 case 1.1_Plain-Summer-0 strength 10/10 level 0 ap 3/3\n  facing 270\n", TestHost.Run("tap 1 1\nclick B_Rotate\ntap 0 1\nscreen"));
	}

	[Fact]
	public void UnitsEnterATransportAndLeaveItFromItsMenu()
	{
		PlayFirstMap();
		TestHost.Run("tap 1 1");
		Move(0, 0);
		// A unit that moved in has spent its points: it leaves on the next turn
		TestHost.Run("click S_Sandglass");
		Assert.True(HostGame.WaitFor(() => GameManager.Instance.CurrentTurn == 2, 60.0f));
		Assert.Contains("[BuildingMenu]\n  button Tab_Manage \"MENU_MANAGE\"\n  button B_Info \"MENU_INFO\"\n  button B_Stats \"NAMESQUADRON_Infantry\"\n",
			TestHost.Run("wait 3\ntap 0 0\nclick B_Transport\nwait 0.5\nscreen"));
		Assert.Contains("[InfoUnit]\n  L_UnitName: NAMESQUADRON_Infantry\n", TestHost.Run("click B_Info\nwait 0.5\nscreen"));

		// Out of the transport, the unit moves from its case; an unreachable case puts it back
		Assert.Matches("cases Move: [^\n]*1\\.0", TestHost.Run("click B_Stats\nwait 0.5\nscreen"));
		Assert.Contains("  carried FR Infantry Infantry_FR_1.1 case - strength 10/10 level 0 ap 3/3", TestHost.Run("tap 5 2\nscreen"));
		string left = TestHost.Run("tap 0 0\nclick B_Transport\nwait 0.5\nclick B_Stats\nwait 0.5\ntap 1 0\npress 1 0\nrelease 1 0\nwait 3\nscreen");
		Assert.Contains("unit FR SupplyCar SupplyCar_FR_0.0 case 0.0_Plain-Summer-0 strength 6/6 level 0 ap 4/4\n  facing 90\nunit", left);
		Assert.Contains("unit FR Infantry Infantry_FR_1.1 case 1.0_Plain-Summer-0 strength 10/10 level 0 ap 2/3", left);
	}

	[Fact]
	public void UnitTurnedBackFromATransportLeavesItFreeToMove()
	{
		PlayFirstMap();
		Squadron car = Unit("SupplyCar_FR_0.0");
		TestHost.Run("tap 1 1\nclick B_Move\ntap 0 0\npress 0 0\nrelease 0 0");
		// The car can take no more by the time the infantry gets there
		car.Skills.MaxWeight = 0;
		string back = TestHost.Run("wait 6\nscreen");
		car.Skills.MaxWeight = 3;
		Assert.Contains("unit FR Infantry Infantry_FR_1.1 case 1.1_Plain-Summer-0", back);
		Assert.Contains("  button B_Move \"MENU_MOVE\"\n", TestHost.Run("tap 0 0\nscreen"));
	}

	[Fact]
	public void TransportTakesListedUnitsWithinItsLimitsAndLeavesThemInABuilding()
	{
		PlayFirstMap();
		Case car = HostGame.FindCase("0.0").GetComponent<Case>();
		Squadron sappers = Unit("Sappers_FR_1.2"), infantry = Unit("Infantry_FR_1.3");
		Assert.False(car.IsReachable(Unit("ArtilleryLight_FR_0.5")));
		TestHost.Run("tap 1 1");
		Assert.Contains("unit FR SupplyCar SupplyCar_FR_0.0 case 0.0_Plain-Summer-0 strength 6/6 level 0 ap 4/4\n  facing 90\n"
			+ "  carried FR Infantry Infantry_FR_1.1 case - strength 10/10 level 0 ap 0/3", Move(0, 0));
		// Weight left, then the number of units
		car.LinkedSquadron.Skills.MaxWeight = 1;
		Assert.False(car.IsReachable(sappers));
		car.LinkedSquadron.Skills.MaxWeight = 3;
		TestHost.Run("tap 1 2");
		Move(0, 0);
		Assert.Equal(2, car.LinkedSquadron.NumGarrisonedUnits());
		Assert.False(car.IsReachable(infantry));

		TestHost.Run("tap 0 0");
		Assert.Contains("building 0.2_Headquarters_1-Summer-0 FR Headquarters strength 8/8 garrison 3\n  garrisoned FR Infantry Infantry_FR_1.1 case -"
			+ " strength 10/10 level 0 ap 0/3\n  garrisoned FR Sappers Sappers_FR_1.2 case - strength 8/8 level 0 ap 0/3\n"
			+ "  garrisoned FR SupplyCar SupplyCar_FR_0.0 case - strength 6/6 level 0 ap 0/4", Move(0, 2));
	}
}
