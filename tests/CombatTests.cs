using System;
using UnityEngine;
using Xunit;
using static SquadronsManagerTests;

// Jobs 11 to 13: attack, repair and trenches as a player runs them on the first French campaign map (grid in
// host/MapPrefabs.cs), then the rules they rest on: attack modifiers, counter-attacks and kills, level-ups, trenches
public class CombatTests : IDisposable
{
	/// <summary>
	/// The rolls are fixed per test; the next test starts from the default seed again
	/// </summary>
	public void Dispose()
	{
		EngineHost.SetRandomSeed(0);
	}

	static void PlayFirstMap()
	{
		TestHost.Start();
		TestHost.Run("wait 7\nclick B_Campaign\nwait 0.5\nclick B_Campaign_FR\nwait 0.5\nclick C_Map_Button 1\nclick B_Validate\nwait 8\nclick B_Continue\nwait 1\nclick B_QuitTutorial\nwait 2");
	}

	[Fact]
	public void AttackKillsTheTargetAndTheCounterAttackHurts()
	{
		PlayFirstMap();
		string targets = TestHost.Run("tap 1 3\nclick B_Move\ntap 3 3\ntap 3 3\nwait 3\ntap 3 3\nclick B_Attack\nscreen");
		Assert.Contains("cases AttackValid: 4.3\n", targets);

		// The counter-attack rolls 7: 6 + 7 against armor 2 kills 1 + 11 / 2 = 6; the attack rolls 17: 1 + 21 / 2 = 11
		EngineHost.SetRandomSeed(7);
		string fight = TestHost.Run("tap 4 3\ntap 4 3\nwait 4\nscreen");
		Assert.Contains("unit FR Infantry Infantry_FR_1.3 case 3.3_Plain-Summer-0 strength 4/10", fight);
		Assert.Contains("unit DE Infantry Infantry_DE_4.3 case - strength 0/10", fight);
		Assert.Contains("L_Score: 460\n  L_Nom: PLAYERNAME_DE\n  L_Resources: 0\n  L_Score: 260\n", fight);
		Assert.DoesNotContain("cases Attack", fight);
		// Experience of a fight and of a win
		Assert.Equal(8, Unit("Infantry_FR_1.3").XP);
		// The dead unit sinks, then leaves the map
		Assert.DoesNotContain("Infantry_DE_4.3", TestHost.Run("wait 11\nscreen"));
	}

	[Fact]
	public void AMapWithNoCaseInASlotShowsTheAttackRangeAndPassesTheTurn()
	{
		PlayFirstMap();
		UnityEngine.Object.Destroy(HostGame.FindCase("2.3"));
		TestHost.Run("wait 0.1");
		Map.Instance.SetupMappedCases();
		Assert.Contains("cases AttackAll: 0.3 1.2 1.4 2.2 2.4\n", TestHost.Run("tap 1 3\nclick B_Attack\nscreen"));
		TestHost.Run("tap 1 3\nclick S_Sandglass");
		Assert.True(HostGame.WaitFor(() => GameManager.Instance.CurrentTurn == 2, 60.0f));
	}

	[Fact]
	public void RepairUnitRepairsAHurtOwnBuildingAtTheEnd()
	{
		PlayFirstMap();
		// An enemy hit of 20 against armor 5: 8 - (1 + 20 / 5) = 3
		HostGame.FindCase("0.2").GetComponent<Building>().SetupDefense(20, 0);
		Assert.Contains("button B_Repair \"MENU_REPAIR\"\n", TestHost.Run("tap 1 2\nscreen"));
		Assert.Contains("cases AttackValid: 0.1 0.2 0.3 2.2\n", TestHost.Run("click B_Repair\nscreen"));

		Assert.Contains("FR Headquarters strength 3/8", TestHost.Run("tap 0 2\ntap 0 2\nwait 1\nscreen"));
		string repaired = TestHost.Run("wait 3\nscreen");
		Assert.Contains("FR Headquarters strength 4/8", repaired);
		Assert.DoesNotContain("trench", repaired);
	}

	[Fact]
	public void RepairUnitDigsAPlainCaseThenFillsTheTrench()
	{
		PlayFirstMap();
		Assert.Contains("trench 2.2_TrenchHole-Summer-0\n", TestHost.Run("tap 1 2\nclick B_Repair\ntap 2 2\ntap 2 2\nwait 4\nscreen"));

		// One action a turn: filled back in the next one, on a plain case of any skin
		Unit("Sappers_FR_1.2").ResetActionPoints();
		Assert.DoesNotContain("trench", TestHost.Run("tap 1 2\nclick B_Repair\ntap 2 2\ntap 2 2\nwait 4\nscreen"));
		Assert.StartsWith("2.2_Plain-Summer-", HostGame.FindCase("2.2").name);
	}

	/// <summary>
	/// The attacker's final attack and the target's final defense, with a roll of 4 (seed 1)
	/// </summary>
	static (int, int) Roll(Squadron _Attacker, Squadron _Target)
	{
		EngineHost.SetRandomSeed(1);
		_Attacker.ChangeState<SquadronStateAttack>().SetupAttack(_Target.gameObject, out int attack, out int defense);
		_Attacker.ChangeState<SquadronStateBasic>();
		return (attack, defense);
	}

	[Fact]
	public void RearRangeAndNeighboursChangeTheAttack()
	{
		PlayFirstMap();
		Squadron target = Unit("Infantry_DE_4.3"), infantry = Place("Ground/Infantry_FR", Squadron.eCountry.FR, 3, 3);
		// Firepower 6 + 4 against armor 2, facing the attacker; a target out of reach gives nothing
		Assert.Equal((10, 2), Roll(infantry, target));
		Assert.Equal((0, 0), Roll(infantry, Unit("Infantry_DE_4.1")));
		// From behind: + 15
		target.transform.localEulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
		Assert.Equal((25, 2), Roll(infantry, target));
		// Armor - 5 for each other friend of the attacker around the target, + 5 for each other enemy
		Place("Ground/Infantry_FR", Squadron.eCountry.FR, 5, 3);
		Assert.Equal((25, -3), Roll(infantry, target));
		Place("Ground/Infantry_DE", Squadron.eCountry.DE, 4, 4);
		Assert.Equal((25, 2), Roll(infantry, target));
		// Ranged, 2 cases away: - 5 a case beyond the first, the enemies around are left out
		Assert.Equal((9 + 4 + 15 - 5, 2 - 10), Roll(Place("Ground/ArtilleryLight_FR", Squadron.eCountry.FR, 2, 3), target));
	}

	[Fact]
	public void TargetsOutOfTheirReachDoNotStrikeBack()
	{
		PlayFirstMap();
		Place("Ground/ArtilleryLight_FR", Squadron.eCountry.FR, 2, 3);
		Place("Ground/Infantry_FR", Squadron.eCountry.FR, 4, 2);
		EngineHost.SetRandomSeed(1);
		// Artillery 9 + 4 - 5 against armor 2 - 5 (the infantry next to the target): 1 + 11 / 2 kills
		string fight = TestHost.Run("tap 2 3\nclick B_Attack\ntap 4 3\ntap 4 3\nwait 4\nscreen");
		Assert.Contains("ArtilleryLight_FR(Clone) case 2.3_Plain-Summer-0 strength 8/8", fight);
		Assert.Contains("Infantry_DE_4.3 case 4.3_Plain-Summer-0 strength 4/10", fight);
		Assert.Equal(0, Unit("Infantry_DE_4.3").XP);

		// A building does not strike back either: 6 + roll 16 against armor 5, + 5 for each German unit next to it, takes 1 + 7 / 5
		EngineHost.SetRandomSeed(4);
		string siege = TestHost.Run("tap 4 2\nclick B_Attack\nscreen\ntap 5 2\ntap 5 2\nwait 4\nscreen");
		Assert.Contains("cases AttackValid: 4.1 4.3 5.2\n", siege);
		Assert.Contains("DE Headquarters strength 6/8", siege);
		Assert.Contains("Infantry_FR(Clone) case 4.2_Plain-Summer-0 strength 10/10", siege);
	}

	[Fact]
	public void ExperienceRaisesLevelsAndTheirGains()
	{
		PlayFirstMap();
		Squadron unit = Unit("Infantry_FR_1.1");
		// 4 a fight, 4 more a win, 10 a level: level 1 gives + 2 attack and + 1 defense
		for (int i = 0; i < 3; ++i)
			unit.EndAttack(true, 0);
		unit.EndAttack(false, 0);
		Assert.Equal((1, 2), (unit.Level, unit.XP));
		Assert.Equal((8, 3), (unit.GetBaseAttackValue(Squadron.eMovementType.Ground), unit.GetBaseDefenseValue()));
		// Two levels at once; the third level adds an action point, usable at once
		for (int i = 0; i < 5; ++i)
			unit.WonAttack();
		Assert.Equal((3, 2, 4, 4), (unit.Level, unit.XP, unit.CurrentActionPoints, unit.TotalActionPoints));
		Assert.Contains("Infantry_FR_1.1 case 1.1_Plain-Summer-0 strength 10/10 level 3 ap 4/4", TestHost.Run("screen"));
	}

	[Fact]
	public void AUnitDiesWithItsLoadAndItsSideLosesTheirCost()
	{
		PlayFirstMap();
		Squadron car = Unit("SupplyCar_FR_0.0"), infantry = Unit("Infantry_FR_1.1");
		Assert.True(car.GarrisonUnit(infantry));
		car.EndAttack(false, 6);
		Assert.False(infantry.IsAlive);
		// Lost on its own turn: 120 + 100 from the French score to the German one
		Assert.Contains("L_Score: 140\n  L_Nom: PLAYERNAME_DE\n  L_Resources: 0\n  L_Score: 580\n", TestHost.Run("wait 5\nscreen"));
		Assert.True(car.transform.position.y < 0.0f);
		Assert.DoesNotContain("SupplyCar_FR_0.0", TestHost.Run("wait 6\nscreen"));
	}

	/// <summary>
	/// Makes the case X.Z a trench piece of the winter map facing that angle
	/// </summary>
	static void Trench(string _Id, string _Piece, float _Angle)
	{
		GameObject caze = HostGame.FindCase(_Id);
		caze.name = _Id + "_" + _Piece + "-Winter-0";
		caze.GetComponent<Case>().Type = Case.eType.Trench;
		caze.transform.localEulerAngles = new Vector3(0.0f, _Angle, 0.0f);
	}

	static void DigOrFill(int _X, int _Z)
	{
		TrenchHelper.DigOrFillOnCase(_X, _Z);
		TestHost.Run("wait 0.1");
		Map.Instance.SetupMappedCases();
	}

	[Fact]
	public void TrenchesTakeTheSeasonAndFillingOneReshapesTheTrenchItJoined()
	{
		TestHost.Start();
		TestHost.Run("wait 7");
		MapLoader.Instance.LoadMap("FR_Verdun");
		TestHost.Run("wait 7\nclick B_Continue\nwait 0.5");
		DigOrFill(2, 3);
		Assert.Contains("trench 2.3_TrenchHole-Winter-0\n", TestHost.Run("screen"));

		// An end facing right joins a straight piece (18: its other side is 180 degrees away), which becomes an end
		Trench("2.1", "TrenchEnd", 270.0f);
		Trench("3.1", "Trench18", 90.0f);
		DigOrFill(2, 1);
		Assert.StartsWith("2.1_Plain-Winter-", HostGame.FindCase("2.1").name);
		Assert.Equal("3.1_TrenchEnd-Winter-0", HostGame.FindCase("3.1").name);
		Assert.Equal(270.0f, HostGame.FindCase("3.1").transform.localEulerAngles.y, 3);
		// An end that loses its only join becomes a hole
		Trench("2.1", "TrenchEnd", 270.0f);
		Trench("3.1", "TrenchEnd", 90.0f);
		DigOrFill(3, 1);
		Assert.Equal("2.1_TrenchHole-Winter-0", HostGame.FindCase("2.1").name);
	}
}
