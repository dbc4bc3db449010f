/*
 * Plays the first French campaign map through scripted input and checks the building menu's text
 * screen. TestHost.Run takes newline-separated commands (tap, click, wait, screen…) and returns
 * the screen dump, so the asserts compare button lines and resource labels. Each test starts a
 * fresh host, and the later Run calls carry on from the state left by the earlier ones. The
 * factory is the building on case 0.4.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Job 15: the building menu's Manage and Produce tabs as a player runs them; garrison limits, heal and production cost
public class BuildingMenuTests
{
	/// <summary>
	/// Taps the factory's case, whose name 0.4 is the one the Factory property looks up.
	/// </summary>
	const string OPEN_FACTORY = "tap 0 4\nwait 0.5";
	const string BUY_SUPPLY_CAR = OPEN_FACTORY + "\nclick Tab_Produce\nwait 0.5\nclick B_Action 2\nwait 0.5";

	static Building Factory { get { return HostGame.FindCase("0.4").GetComponent<Building>(); } }

	/// <summary>
	/// Builds the expected dump of one unit row: an info, a stats and an action button. A false
	/// flag appends " (disabled)"; for example ("Infantry", false, "100", true) gives a disabled
	/// stats button and an enabled action button labelled 100.
	/// </summary>
	static string UnitButton(string _Unit, bool _Stats, string _Cost, bool _Action)
	{
		return "  button B_Info \"MENU_INFO\"\n  button B_Stats \"NAMESQUADRON_" + _Unit + "\"" + (_Stats ? "" : " (disabled)")
			+ "\n  button B_Action \"" + _Cost + "\"" + (_Action ? "" : " (disabled)") + "\n";
	}

	static void PlayFirstMap()
	{
		TestHost.Start();
		TestHost.Run("wait 7\nclick B_Campaign\nwait 0.5\nclick B_Campaign_FR\nwait 0.5\nclick C_Map_Button 1\nclick B_Validate\nwait 8\nclick B_Continue\nwait 1\nclick B_QuitTutorial\nwait 2");
	}

	[Fact]
	public void FactoryBuysUnitsOfItsDateWithTheSidesResourcesAndEjectsThemNextTurn()
	{
		PlayFirstMap();
		Assert.DoesNotContain("[BuildingMenu]", TestHost.Run("tap 5 4\nwait 0.5\nscreen"));
		Assert.Contains("[BuildingMenu]\n  button Tab_Manage \"MENU_MANAGE\"\n  button Tab_Produce \"MENU_PRODUCE\"\n  button B_Close", TestHost.Run(OPEN_FACTORY + "\nscreen"));

		// In 1914 four units by price, the planes and tanks of 1916 not yet
		Assert.Contains("button Tab_Produce \"MENU_PRODUCE\"\n" + UnitButton("Infantry", false, "100", true) + UnitButton("SupplyCar", false, "120", true)
			+ UnitButton("Sappers", false, "150", true) + UnitButton("ArtilleryLight", false, "200", true) + "  button B_Close", TestHost.Run("click Tab_Produce\nwait 0.5\nscreen"));
		string bought = TestHost.Run("click B_Action 2\nwait 0.5\nscreen");
		// The car costs 120 and 30 remain, so the side held 150 before the purchase.
		Assert.Contains("L_Resources: 30\n", bought);
		// On the Manage tab a fresh unit shows cost 0, and both its stats and action buttons are
		// disabled in the turn it was bought.
		Assert.Contains("button Tab_Manage \"MENU_MANAGE\"\n" + UnitButton("SupplyCar", false, "0", false) + "  button Tab_Produce", bought);
		Assert.Contains("garrisoned FR SupplyCar SupplyCar_FR_0 case - strength 6/6 level 0 ap 0/4", bought);
		// 30 left: no infantry
		TestHost.Run("click Tab_Produce\nwait 0.5\nclick B_Action 1\nwait 0.5\nclick B_Close");
		Assert.Equal(30, GameManager.Instance.CurrentPlayer.Resources);
		Assert.Equal(1, Factory.NumGarrisonedUnits());

		TestHost.Run("click S_Sandglass");
		Assert.True(HostGame.WaitFor(() => GameManager.Instance.CurrentTurn == 2, 60.0f));
		// By the next turn the stats button is enabled, and it is the one that ejects the unit.
		Assert.Contains(UnitButton("SupplyCar", true, "0", false), TestHost.Run("wait 3\n" + OPEN_FACTORY + "\nscreen"));
		string left = TestHost.Run("click B_Stats\ntap 1 4\npress 1 4\nrelease 1 4\nwait 3\nscreen");
		Assert.Contains("\nunit FR SupplyCar SupplyCar_FR_0 case 1.4_", left);
		Assert.DoesNotContain("[BuildingMenu]", left);
		Assert.Equal(0, Factory.NumGarrisonedUnits());
	}

	[Fact]
	public void HealingAGarrisonedUnitCostsItsMissingStrengthShare()
	{
		PlayFirstMap();
		TestHost.Run(BUY_SUPPLY_CAR + "\nclick B_Close\nwait 0.5");
		Squadron car = Factory.First();
		// Sets the car to 3 of its 6 strength through reflection, without going through play.
		typeof(Squadron).GetProperty("CurrentStrength").SetValue(car, 3, null);

		// 120 x 3 / 6 = 60, more than the 30 left
		Assert.Contains(UnitButton("SupplyCar", false, "60", true), TestHost.Run(OPEN_FACTORY + "\nclick B_Action\nwait 0.5\nscreen"));
		Assert.Equal(3, car.CurrentStrength);
		GameManager.Instance.CurrentPlayer.ChangeResources(100);
		// 30 + 100 = 130, so the 60 heal now goes through: strength returns to 6 and 70 remain.
		Assert.Contains(UnitButton("SupplyCar", false, "0", false), TestHost.Run("click B_Action\nwait 0.5\nscreen"));
		Assert.Equal(6, car.CurrentStrength);
		Assert.Equal(70, GameManager.Instance.CurrentPlayer.Resources);
	}

	[Fact]
	public void FullBuildingTakesNoUnitAndProducesNoMore()
	{
		PlayFirstMap();
		GameManager.Instance.CurrentPlayer.ChangeResources(1000);
		TestHost.Run(OPEN_FACTORY);
		// Five Infantry buys at 100 each, but the fourth fills the garrison. 1150 - 4 × 100 = 750,
		// so the fifth buy is refused without cost.
		for (int i = 0; i < 5; ++i)
			TestHost.Run("click Tab_Produce\nwait 0.5\nclick B_Action 1\nwait 0.5");
		Assert.Equal(4, Factory.NumGarrisonedUnits());
		Assert.Equal(750, GameManager.Instance.CurrentPlayer.Resources);
		// GarrisonUnit reports false for a full building.
		Assert.False(Factory.GarrisonUnit(HostGame.FindCase("1.3").GetComponent<Case>().LinkedSquadron));

		string full = TestHost.Run("click B_Close\nwait 0.5\n" + OPEN_FACTORY + "\nclick Tab_Produce\nwait 0.5\nscreen");
		Assert.Contains("button Tab_Manage \"MENU_MANAGE\"\n" + UnitButton("Infantry", false, "0", false) + UnitButton("Infantry", false, "0", false)
			+ UnitButton("Infantry", false, "0", false) + UnitButton("Infantry", false, "0", false) + "  button Tab_Produce\n  button B_Close", full);
	}

	[Fact]
	public void UnitPrefabIsTheLatestSkinOfTheCampaignDate()
	{
		TestHost.Start();
		Squadron.eCountry france = Squadron.eCountry.FR;
		// The same unit type resolves to a different prefab by date. 1914 gives the base name,
		// 1916 gives the 1915 skin, and SaintChamond has no prefab until 1916.
		Assert.Equal("Infantry_FR", PrefabsCreation.LoadSquadronPrefab(Squadron.eType.Infantry, ref france, 9, 1914).name);
		Assert.Equal("Infantry_FR_1915", PrefabsCreation.LoadSquadronPrefab(Squadron.eType.Infantry, ref france, 2, 1916).name);
		Assert.Null(PrefabsCreation.LoadSquadronPrefab(Squadron.eType.SaintChamond, ref france, 9, 1914));
		Assert.NotNull(PrefabsCreation.LoadSquadronPrefab(Squadron.eType.SaintChamond, ref france, 2, 1916));
	}
}
