using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Jobs 19 and 20: a game saved into a pause menu slot, then loaded or continued from the main menu in a second start on the same data folder
public class SaveLoadTests
{
	const string CAMPAIGN_MAP = "click B_Campaign\nwait 0.5\nclick B_Campaign_FR\nwait 0.5\nclick C_Map_Button 1\nclick B_Validate";
	const string SAVE_INTO_SLOT_1 = "click B_Pause\nwait 0.5\nclick L_Save\nwait 0.5\nclick B_Slot_1\nwait 2";

	/// <summary>
	/// Opens the first French map and plays turn 1 (the sappers into the headquarters, an infantry forward), lets the
	/// computer play, hurts the artillery in turn 2 and saves into slot 1; returns the data folder and the game as saved
	/// </summary>
	static string PlayAndSave(string _OpenMap, out string _Game)
	{
		string folder = TestHost.Start();
		TestHost.Run("wait 7\n" + _OpenMap + "\nwait 8\nclick B_Continue\nwait 1\nclick B_QuitTutorial\nwait 2"
			+ "\ntap 1 2\nclick B_Move\ntap 0 2\ntap 0 2\nwait 3\ntap 1 1\nclick B_Move\ntap 3 1\ntap 3 1\nwait 3\nclick S_Sandglass");
		Assert.True(HostGame.WaitFor(() => GameManager.Instance.CurrentTurn == 2, 60.0f));
		// Three fights lost through the game's own code (level 1, strength 2)
		Squadron artillery = SquadronsManager.Instance.GetComponentsInChildren<Squadron>().First(s => s.name == "ArtilleryLight_FR_0.5");
		for (int i = 0; i < 3; ++i)
			artillery.EndAttack(true, 2);
		_Game = Game(TestHost.Run("wait 12\nscreen"));
		Assert.Contains("unit FR ArtilleryLight case 0.5_Plain-Summer-0 strength 2/8 level 1 ap 2/2", _Game);
		Assert.Matches(@"building 0.2_Headquarters_1-Summer-0 FR Headquarters strength \d/8 garrison 1 /   garrisoned FR Sappers", _Game);
		Assert.Contains("L_Text: POPUP_SAVING_SUCCESS", TestHost.Run(SAVE_INTO_SLOT_1 + "\nscreen"));
		// The app ends, keeping its preferences
		PlayerPrefs.Save();
		return folder;
	}

	/// <summary>
	/// The hud's turn, players, resources and scores, then the units and buildings (with their garrisons) sorted,
	/// the names of units that the game created left out
	/// </summary>
	static string Game(string _Screen)
	{
		string hud = Regex.Match(_Screen, @"L_Tour(.|\n)*?L_Score.*\n(.*\n){3}").Value;
		var objects = Regex.Matches(_Screen, @"(unit|building) .*(\n  (garrisoned|facing) .*)*").Cast<Match>()
			.Select(m => Regex.Replace(m.Value.Replace("\n", " / "), @"(unit|garrisoned) (\w+) (\w+) \S+", "$1 $2 $3")).OrderBy(s => s);
		return hud + string.Join("\n", objects);
	}

	[Fact]
	public void SlotSavesTheGameAndTheMainMenuLoadsItBack()
	{
		string saved;
		string folder = PlayAndSave(CAMPAIGN_MAP, out saved);

		TestHost.Start(folder);
		string slots = TestHost.Run("wait 7\nclick B_Load\nwait 0.5\nscreen");
		Assert.Contains("button B_Slot_0 \"NONE\"\n    L_MapName: NONE\n    L_DateNum: -\n", slots);
		Assert.Matches("button B_Slot_1 \"MENU_CAMPAIGN_FR\"\n    L_MapName: MAPNAME_FR_Marne\n    L_DateNum: .+\n"
			+ "    L_TurnNum: 2\n    L_P1Name: PLAYERNAME_FR\n    L_P2Name: PLAYERNAME_DE\n", slots);
		// An empty slot loads nothing
		Assert.DoesNotContain("[LoadingScreen]", TestHost.Run("click B_Slot_0\nwait 2\nscreen"));

		string loaded = TestHost.Run("click B_Slot_1\nwait 8\nclick B_Continue\nwait 1\nscreen");
		Assert.Contains("L_Tour: 2\n", loaded);
		Assert.Equal(saved, Game(loaded));
		// The garrisoned sappers, saved with no case, leave the supply car its case 0.0
		Assert.Contains("button B_Transport", TestHost.Run("wait 1\ntap 0 0\nscreen"));
		// Each side is paid by the buildings it holds in the save (the city the computer took)
		GamePlayer german = GameManager.Instance.Player2;
		int resources = german.Resources;
		BuildingsManager.Instance.IncomePayment(german);
		Assert.Equal(resources + Object.FindObjectsOfType<Building>().Where(b => b.InstInformations.IsOwned && b.InstInformations.Owner == german.Side)
			.Sum(b => b.InstInformations.IncomePerTurn), german.Resources);
	}

	[Fact]
	public void ContinueOpensTheCampaignMapThenItsLatestSave()
	{
		string saved;
		string folder = PlayAndSave("click B_ContinueGame\nclick B_Validate", out saved);
		Assert.Equal("FR_Marne", MapLoader.Instance.CurrentMap.ID);

		TestHost.Start(folder);
		Assert.Contains("L_Text: POPUP_LOADSAVE", TestHost.Run("wait 7\nclick B_ContinueGame\nscreen"));
		Assert.Equal(saved, Game(TestHost.Run("click B_Validate\nwait 8\nclick B_Continue\nwait 1\nscreen")));
	}

	[Fact]
	public void GameSavedInPlayer2sTurnLoadsWithItsTurnShown()
	{
		string folder = TestHost.Start();
		TestHost.Run("wait 7\nclick B_Multiplayer\nwait 0.5\nclick C_Map_Button 1\nclick B_Play\nwait 8\nclick B_Continue\nwait 1"
			+ "\nclick B_QuitTutorial\nwait 2\nclick S_Sandglass\nwait 4\n" + SAVE_INTO_SLOT_1);
		PlayerPrefs.Save();

		TestHost.Start(folder);
		Assert.Contains("L_Tour: 1\n", TestHost.Run("wait 7\nclick B_Load\nwait 0.5\nclick B_Slot_1\nwait 8\nclick B_Continue\nwait 1\nscreen"));
		Assert.Equal("GamePlayer2", GameManager.Instance.CurrentPlayer.Name);
	}

	[Fact]
	public void FilledSlotAsksBeforeItIsSavedOver()
	{
		TestHost.Start();
		TestHost.Run("wait 7\n" + CAMPAIGN_MAP + "\nwait 8\nclick B_Continue\nwait 1\nclick B_QuitTutorial\nwait 2\n" + SAVE_INTO_SLOT_1
			+ "\nclick B_Validate\nclick B_Resume\nclick S_Sandglass");
		Assert.True(HostGame.WaitFor(() => GameManager.Instance.CurrentTurn == 2, 60.0f));

		Assert.Contains("L_Text: POPUP_SAVE_OVERRIDE", TestHost.Run("wait 3\nclick B_Pause\nwait 0.5\nclick L_Save\nwait 0.5\nclick B_Slot_1\nscreen"));
		TestHost.Run("click B_Cancel\nwait 2");
		Assert.Equal(1, SaveManager.GetSavedGame(1).CurrentTurn);
		TestHost.Run("click B_Slot_1\nclick B_Validate\nwait 2");
		Assert.Equal(2, SaveManager.GetSavedGame(1).CurrentTurn);
	}
}
