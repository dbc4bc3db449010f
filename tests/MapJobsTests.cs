using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Jobs 4 to 7: map lists, loading a map, the first-launch tutorial and the turn cycle, as a player runs them
public class MapJobsTests
{
	const string LOAD_FIRST_MAP = "click B_Campaign\nwait 0.5\nclick B_Campaign_FR\nwait 0.5\nclick C_Map_Button 1\nclick B_Validate\nwait 8";

	static void StartToMainMenu()
	{
		TestHost.Start();
		TestHost.Run("wait 7");
	}

	/// <summary>
	/// Loads the first French campaign map and quits the tutorial: turn 1 of the French side
	/// </summary>
	static void PlayFirstMap()
	{
		StartToMainMenu();
		TestHost.Run(LOAD_FIRST_MAP + "\nclick B_Continue\nwait 1\nclick B_QuitTutorial\nwait 2");
	}

	[Fact]
	public void CampaignMapsAreListedByDateLaterOnesDisabled()
	{
		StartToMainMenu();
		// A best score above two of the map's three thresholds (300, 330, 350)
		SaveManager.CurrentPlayerSave.SaveCampaignStatus("FR_Marne", 335);
		string screen = TestHost.Run("click B_Campaign\nwait 0.5\nclick B_Campaign_FR\nwait 0.5\nscreen");

		Assert.Contains("button C_Map_Button \"MAPNAME_FR_Marne\"\n    L_Num: 1\n    C_Stars: 2 on\n"
			+ "  button C_Map_Button \"MAPNAME_FR_Verdun\" (disabled)\n    L_Num: 2\n    C_Stars: 0 on\n", screen);
		Assert.DoesNotContain("MAPNAME_DE", screen);
	}

	[Fact]
	public void LoadingScreenListsTheUnitsThenContinueStartsTheGame()
	{
		StartToMainMenu();
		string loading = TestHost.Run(LOAD_FIRST_MAP + "\nscreen");
		Assert.Contains("[LoadingScreen]\n  L_Desc: DESCMAP_FR_Marne\n  L_UnitName: NAMESQUADRON_Infantry\n  L_UnitName: NAMESQUADRON_ArtilleryLight\n"
			+ "  L_UnitName: NAMESQUADRON_Sappers\n  L_UnitName: NAMESQUADRON_SupplyCar\n  button B_Continue \"MENU_CONTINUE\"", loading);

		string game = TestHost.Run("click B_Continue\nwait 1\nscreen");
		Assert.Contains("L_Nom: PLAYERNAME_FR\n  L_Resources: 0\n  L_Score: 360\n  L_Nom: PLAYERNAME_DE", game);
		Assert.DoesNotContain("[LoadingScreen]", game);
		Assert.Equal(8, Regex.Matches(game, "\nunit ").Count);
		Assert.Equal(8, GameObject.FindObjectsOfType<UIUnitHud>().Length);
		Assert.Equal(5, GameObject.FindObjectsOfType<UIBuildingHud>().Length);
	}

	[Fact]
	public void RefusedLoadLeavesTheWayBackToTheMainMenu()
	{
		PlayFirstMap();
		// The map already open is not loaded again
		MapLoader.Instance.LoadMap("FR_Marne");
		Assert.StartsWith("[MainMenu]", TestHost.Run("click B_Pause\nwait 0.5\nclick B_MainMenu\nclick B_Validate\nwait 6\nscreen"));
		Assert.False(GameManager.Exists);
	}

	[Fact]
	public void TutorialOpensOnTheFirstLaunchOnly()
	{
		StartToMainMenu();
		string tutorial = TestHost.Run(LOAD_FIRST_MAP + "\nclick B_Continue\nwait 1\nscreen");
		Assert.Contains("[PauseMenu]\n  L_Tutorial: TUTORIAL_TEXT", tutorial);
		Assert.True(GameManager.Instance.InTutorial);

		Assert.Contains("L_Tour: 1", TestHost.Run("click B_QuitTutorial\nwait 0.5\nscreen"));
		string again = TestHost.Run("click B_Pause\nwait 0.5\nclick B_MainMenu\nclick B_Validate\nwait 5\n" + LOAD_FIRST_MAP + "\nclick B_Continue\nwait 1\nscreen");
		Assert.DoesNotContain("[PauseMenu]", again);
		Assert.Contains("L_Tour: 1", again);
	}

	[Fact]
	public void SandglassEndsTheTurnOfEachSide()
	{
		PlayFirstMap();
		string german = TestHost.Run("click S_Sandglass\nscreen");
		Assert.Contains("[NextTurn]\n  L_PlayerName: PLAYERNAME_DE\n  L_TurnTitle: MENU_TURN\n  L_TurnNb: 1", german);
		// 1 % of the base score of 6 x 6 x 10 is taken from the side that ends its turn; income is paid at the start
		Assert.Contains("L_Nom: PLAYERNAME_FR\n  L_Resources: 150\n  L_Score: 357\n  L_Nom: PLAYERNAME_DE\n  L_Resources: 150\n", german);

		Assert.True(HostGame.WaitFor(() => GameManager.Instance.CurrentTurn == 2, 60.0f));
		string french = TestHost.Run("screen");
		Assert.Contains("L_Tour: 2\n  L_Nom: PLAYERNAME_FR\n  L_Resources: 300\n", french);
		Assert.Contains("L_PlayerName: PLAYERNAME_FR\n  L_TurnTitle: MENU_TURN\n  L_TurnNb: 2", french);
		// The German units moved in their turn and got their points back when it ended
		foreach (Squadron unit in SquadronsManager.Instance.GetSquadronsFromCountry(Squadron.eCountry.DE).Where(s => s.IsAlive))
			Assert.Equal(unit.TotalActionPoints, unit.CurrentActionPoints);
	}
}
