/*
 * Plays two-player games from the multiplayer panel through the host's scripts. OPEN reaches the
 * panel, PLAY starts the chosen map and closes the loading screen and tutorial, and NEXT ends a
 * turn with the sandglass. Names reduces a GamePlayer to its name, its side and whether it has no
 * computer brain, so True marks a human. The tests check the panel labels and hud after launch,
 * the turn order, a win by capture, and that an extra name field without a player number changes
 * nothing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Job 23: a two-player game from the multiplayer panel
public class MultiplayerTests
{
	const string OPEN = "wait 7\nclick B_Multiplayer\nwait 0.5\n";
	const string PLAY = "click C_Map_Button 1\nclick B_Play\nwait 8\nclick B_Continue\nwait 1\nclick B_QuitTutorial\nwait 3\n";
	const string NEXT = "click S_Sandglass\nwait 3\n";

	static string Names(GamePlayer _Player)
	{
		return _Player.Name + " " + _Player.Side + " " + (_Player.ComputerBrain == null);
	}

	[Fact]
	public void NamesSidesAndMapStartATwoPlayerGame()
	{
		TestHost.Start();
		// Switching sides gives player 1 DE, and the game shows that this side moves first with
		// 150 resources.
		string panel = TestHost.Run(OPEN + "type Input_P1 Alice\ntype Input_P2 Bob\nclick B_SwitchSides\nclick C_Map_Button 1\nscreen");
		Assert.Contains("L_Side: DE\n  L_Name_P1: Alice\n  L_Side: FR\n  L_Name_P2: Bob\n  button C_Map_Button \"MAPNAME_MULTI_Argonne\"\n    L_Num: 1\n  button B_Play \"MENU_PLAY\"\n", panel);

		string game = TestHost.Run(PLAY + "screen");
		Assert.Contains("L_Tour: 1\n  L_Nom: Alice\n  L_Resources: 150\n  L_Score: 360\n  L_Nom: Bob\n  L_Resources: 0\n", game);
		Assert.Equal("Alice DE True", Names(GameManager.Instance.CurrentPlayer));
		Assert.Contains("[NextTurn]\n  L_PlayerName: Bob\n  L_TurnTitle: MENU_TURN\n  L_TurnNb: 1", TestHost.Run("click S_Sandglass\nscreen"));
		Assert.Equal("Bob FR True", Names(GameManager.Instance.CurrentPlayer));
		// Waits out the turn banner, then ends player 2's turn, so turn 2 opens with player 1.
		TestHost.Run("wait 3\n" + NEXT);
		Assert.Equal(("Alice", 2), (GameManager.Instance.CurrentPlayer.Name, GameManager.Instance.CurrentTurn));
	}

	/// <summary>
	/// Bob's infantry walks next to the German headquarters, knocks it down turn after turn, then takes it
	/// </summary>
	[Fact]
	public void TakingTheLastHeadquartersEndsTheGame()
	{
		TestHost.Start();
		// One attack round: two turn ends bring the FR player back, then its infantry on 4.2
		// attacks the headquarters on 5.2. Five rounds run before the unit moves onto 5.2.
		string attack = NEXT + NEXT + "tap 4 2\nwait 1\nclick B_Attack\nwait 1\ntap 5 2\ntap 5 2\nwait 6\n";
		TestHost.Run(OPEN + "click B_SwitchSides\n" + PLAY + NEXT + "tap 1 1\nclick B_Move\ntap 3 2\ntap 3 2\nwait 3\n" + NEXT + NEXT
			+ "tap 3 2\nwait 1\nclick B_Move\nwait 1\ntap 4 2\ntap 4 2\nwait 3\n" + string.Concat(Enumerable.Repeat(attack, 5))
			+ NEXT + NEXT + "tap 4 2\nwait 1\nclick B_Move\nwait 1\ntap 5 2\ntap 5 2\nwait 5");
		Assert.True(GameManager.Instance.IsGameEnded);
		// No names were typed, so the winner keeps the default name, with FR after the switch.
		Assert.Equal("GamePlayer2 FR True", Names(GameManager.Instance.WinnerPlayer));
	}

	[Fact]
	public void SwitchingTwiceRestoresTheSidesAndANameFieldWithoutNumberIsIgnored()
	{
		TestHost.Start();
		Assert.Contains("L_Side: DE\n  L_Side: FR\n", TestHost.Run(OPEN + "click B_SwitchSides\nscreen"));
		Assert.Contains("L_Side: FR\n  L_Side: DE\n", TestHost.Run("click B_SwitchSides\nscreen"));

		UIMultiplayerOptions options = MenuManager.MainMenu.GetComponentInChildren<UIMultiplayerOptions>();
		UIInput nick = new GameObject("Input_Nick").AddComponent<UIInput>();
		nick.transform.parent = options.transform.parent;
		nick.label = new GameObject("L_Nick").AddComponent<UILabel>();
		nick.label.transform.parent = nick.transform;
		// A UIInput wired by hand to PlayerNameEntered, whose name carries no player number.
		nick.onSubmit.Add(new EventDelegate(options, "PlayerNameEntered", nick.label));
		TestHost.Run("type Input_Nick Carol");
		// The second switch restored FR for player 1, and neither default name was replaced.
		Assert.Equal(("GamePlayer1", Squadron.eCountry.FR, "GamePlayer2", Squadron.eCountry.DE),
			(options.Player1Name, options.Player1Country, options.Player2Name, options.Player2Country));
	}
}
