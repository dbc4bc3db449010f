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
		TestHost.Run("wait 7\nclick B_Campaign\nclick B_Campaign_FR\nclick C_Map_Button 1\nclick B_Validate\nwait 8\nclick B_Continue\nwait 1\nclick B_QuitTutorial\nwait 2");
	}

	[Fact]
	public void AttackKillsTheTargetAndTheCounterAttackHurts()
	{
		PlayFirstMap();
		string targets = TestHost.Run("tap 1 3\nclick B_Move\ntap 3 3\ntap 3 3\nwait 3\ntap 3 3\nclick B_Attack\nscreen");
		Assert.Contains("highlight AttackValid: 4.3\n", targets);

		// The counter-attack rolls 7: 6 + 7 against armor 2 kills 1 + 11 / 2 = 6; the attack rolls 17: 1 + 21 / 2 = 11
		EngineHost.SetRandomSeed(7);
		string fight = TestHost.Run("tap 4 3\ntap 4 3\nwait 4\nscreen");
		Assert.Contains("unit FR Infantry Infantry_FR_1.3 case 3.3_Plain-Summer-0 strength 4/10", fight);
		Assert.Contains("unit DE Infantry Infantry_DE_4.3 case - strength 0/10", fight);
		Assert.Contains("L_Score: 460\n  L_Nom: PLAYERNAME_DE\n  L_Resources: 0\n  L_Score: 260\n", fight);
		Assert.DoesNotContain("highlight", fight);
		// Experience of a fight and of a win
		Assert.Equal(8, Unit("Infantry_FR_1.3").XP);
		// The dead unit sinks, then leaves the map
		Assert.DoesNotContain("Infantry_DE_4.3", TestHost.Run("wait 11\nscreen"));
	}

	[Fact]
	public void RepairUnitRepairsAHurtOwnBuildingAtTheEnd()
	{
		PlayFirstMap();
		// An enemy hit of 20 against armor 5: 8 - (1 + 20 / 5) = 3
		HostGame.FindCase("0.2").GetComponent<Building>().SetupDefense(20, 0);
		Assert.Contains("button B_Repair \"MENU_REPAIR\"\n", TestHost.Run("tap 1 2\nscreen"));
		Assert.Contains("highlight AttackValid: 0.1 0.2 0.3 2.2\n", TestHost.Run("click B_Repair\nscreen"));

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
}
