using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Country = Squadron.eCountry;

// Jobs 17 and 18: the end of a game and of the campaign, the win rules and the stars. On the small German maps,
// Riga has no German unit (lost at once); on Michael and Marne the German infantry takes the weak French headquarters.
public class EndGameTests
{
	const string DE_LIST = "click B_Campaign\nwait 0.5\nclick B_Campaign_DE\nwait 0.5\n";
	const string PLAY = "click B_Validate\nwait 8\nclick B_Continue\nwait 4\n";
	const string TAKE_HQ = "tap 0 2\nwait 1\nclick B_Attack\nwait 1\ntap 0 3\ntap 0 3\nwait 6\ntap 0 2\nwait 1\nclick B_Move\nwait 1\ntap 0 3\ntap 0 3\nwait 4\nscreen";

	/// <summary>
	/// A player who has seen the tutorial, at the main menu
	/// </summary>
	static void StartToMainMenu()
	{
		TestHost.Start();
		PlayerPrefs.SetInt("TutorialDone", 1);
		TestHost.Run("wait 7");
	}

	[Fact]
	public void LostMapThenWonMapUnlocksTheNext()
	{
		StartToMainMenu();
		string lost = TestHost.Run(DE_LIST + "click C_Map_Button 3\n" + PLAY + "screen");
		Assert.Contains("[EndCampaign]\n  L_ScoreNb: 80\n  button B_Menu \"MENU_MENU\"\n  button B_Replay \"MENU_REPLAY\"\n"
			+ "  button B_Next \"MENU_NEXT\" (disabled)\n  sprite S_Result: Defeat\nunit", lost);
		Assert.Contains("[LoadingScreen]\n  L_Desc: DESCMAP_DE_Riga", TestHost.Run("click B_Replay\nwait 12\nscreen"));
		Assert.Contains("sprite S_Result: Defeat", TestHost.Run("click B_Continue\nwait 4\nscreen"));
		Assert.Contains("button C_Map_Button \"MAPNAME_DE_Marne\" (disabled)", TestHost.Run("click B_Menu\nwait 5\nscreen"));

		// 130 reaches the thresholds 100 and 130 of 100, 130, 150
		string won = TestHost.Run("click C_Map_Button 4\n" + PLAY + TAKE_HQ);
		Assert.Contains("[EndCampaign]\n  L_ScoreNb: 130\n  button B_Menu \"MENU_MENU\"\n  button B_Replay \"MENU_REPLAY\"\n  button B_Next \"MENU_NEXT\"\n"
			+ "  sprite S_Result: Victory\n  sprite S_Star_0: Star\n  sprite S_Star_1: Star\nunit", won);
		Assert.Contains(FMOD_StudioSystem.instance.Playing, e => e.Path == "event:/MUSIC/Victory");
		Assert.Equal(130, SaveManager.CurrentPlayerSave.GetCampaignStatus("DE_Michael"));
		string menu = TestHost.Run("click B_Menu\nwait 5\nscreen");
		Assert.Contains("button C_Map_Button \"MAPNAME_DE_Michael\"\n    L_Num: 4\n    C_Stars: 2 on\n  button C_Map_Button \"MAPNAME_DE_Marne\"\n", menu);
		Assert.DoesNotContain("[EndCampaign]", menu);
	}

	[Fact]
	public void EndOnTheLastMapShowsTheFinalTextThenTheCredits()
	{
		StartToMainMenu();
		TestHost.Run(DE_LIST + "click C_Map_Button 4\n" + PLAY + TAKE_HQ);
		string last = TestHost.Run("click B_Next\nwait 12\nclick B_Continue\nwait 4\n" + TAKE_HQ);
		Assert.Contains("[EndCampaign]\n  L_ScoreNb: 130\n  button B_Replay \"MENU_REPLAY\"\n  button B_End \"MENU_END\"\n  sprite S_Result: Victory", last);

		Assert.Contains("[LoadingScreen]\n  L_Desc: DESCMAP_FINAL\n  button B_Continue \"MENU_END\"\n", TestHost.Run("click B_End\nwait 5\nscreen"));
		Assert.False(GameManager.Exists);
		string credits = TestHost.Run("click B_Continue\nwait 1\nscreen");
		Assert.Contains("[MainMenu]\n  L_Title: Credits\n", credits);
		Assert.DoesNotContain("[LoadingScreen]", credits);
	}

	/// <summary>
	/// Starts a game of Alice (French) and Bob (German) from the multiplayer panel, then makes the change
	/// </summary>
	static string EndMulti(Action _Change)
	{
		StartToMainMenu();
		TestHost.Run("click B_Multiplayer\nwait 0.5\ntype Input_P1 Alice\ntype Input_P2 Bob\nclick C_Map_Button 1\nclick B_Play\nwait 8\nclick B_Continue\nwait 1");
		_Change();
		return TestHost.Run("wait 3\nscreen");
	}

	static void Capture(Country _Side, Country _By)
	{
		BuildingsManager.Instance.GetHeadquarters(_Side).Capture(SquadronsManager.Instance.GetSquadronsFromCountry(_By)[0]);
	}

	static void RemoveUnits(Country _Side)
	{
		SquadronsManager.Instance.GetSquadronsFromCountry(_Side).ForEach(SquadronsManager.Instance.RemoveSquadron);
	}

	[Fact]
	public void LosingTheHeadquartersEndsAMultiplayerGameWithBothScores()
	{
		// In Bob's turn: his score gets the headquarters' points, Alice's lost 1 % when she ended hers
		string screen = EndMulti(() => { TestHost.Run("click S_Sandglass\nwait 3"); Capture(Country.FR, Country.DE); });
		Assert.Contains("[EndMulti]\n  L_PlayerWinner: Bob\n  L_PlayerName_0: Alice\n  L_PlayerScoreNb_0: 357\n"
			+ "  L_PlayerName_1: Bob\n  L_PlayerScoreNb_1: 410\n  button B_Menu \"MENU_MENU\"\n  button B_Replay \"MENU_REPLAY\"\n"
			+ "  sprite S_Result: Victory\n  sprite S_ResultRibbon: Ribbon\n", screen);
		Assert.Same(GameManager.Instance.Player2, GameManager.Instance.WinnerPlayer);
		Assert.Contains("[LoadingScreen]\n  L_Desc: DESCMAP_MULTI_Argonne", TestHost.Run("click B_Replay\nwait 8\nscreen"));
	}

	[Fact]
	public void WinRules()
	{
		// No unit left
		Assert.Contains("L_PlayerWinner: Alice\n", EndMulti(() => RemoveUnits(Country.DE)));
		// No unit counts before the headquarters: the side that still has units wins
		Assert.Contains("L_PlayerWinner: Bob\n", EndMulti(() => { Capture(Country.DE, Country.FR); RemoveUnits(Country.FR); }));
		// No unit on either side: a draw, no winner
		string draw = EndMulti(() => { RemoveUnits(Country.FR); RemoveUnits(Country.DE); });
		Assert.Contains("L_PlayerWinner: Draw\n", draw);
		Assert.DoesNotContain("S_Result: Victory", draw);
		Assert.Null(GameManager.Instance.WinnerPlayer);
		// Both headquarters lost: one end, one score screen
		string both = EndMulti(() => { Capture(Country.FR, Country.DE); Capture(Country.DE, Country.FR); });
		Assert.Single(UnityEngine.Object.FindObjectsOfType<UIMultiplayerScore>());
		Assert.Contains("L_PlayerWinner: Alice\n", both);
	}

	[Fact]
	public void AStarShowsForEachThresholdTheScoreReaches()
	{
		StartToMainMenu();
		TestHost.Run(DE_LIST + "click C_Map_Button 3\n" + PLAY);
		UICampaignScore score = UnityEngine.Object.FindObjectOfType<UICampaignScore>();
		foreach (int[] expected in new[] { new[] { 99, 0 }, new[] { 100, 1 }, new[] { 149, 2 }, new[] { 150, 3 }, new[] { 500, 3 } })
		{
			for (int i = 0; i < 3; ++i)
				score.transform.Find("S_Star_" + i).gameObject.SetActive(false);
			score.Setup(true, expected[0], 0.5f);
			score.StartCount();
			TestHost.Run("wait 1");
			Assert.Equal(expected[1], score.GetComponentsInChildren<UISprite>().Count(s => s.name.StartsWith("S_Star")));
		}
	}
}
