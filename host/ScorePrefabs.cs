// The start program's end-of-game pieces: the campaign and multiplayer score screens of the hud
// manager, and small maps that end in turn 1.
using UnityEngine;
using Country = Squadron.eCountry;

public static partial class Prefabs
{
	static void RegisterEndGame()
	{
		// German campaign after the Somme: Riga lost at once (no German unit); Michael and the last map are won by
		// the German infantry, which knocks the weak French headquarters down and takes it in turn 1 (in a column of
		// four rows, whose upper rows the camera of so small a map shows)
		string[] lost = { "H.ih", "...." }, won = { "Ht", "..", "I.", "h." };
		foreach (GameManager map in new[] { MapPrefab("DE_Riga", GameManager.eCaseSeason.Fall, 9, 1917, Country.DE, Country.FR, true, lost),
			MapPrefab("DE_Michael", GameManager.eCaseSeason.Spring, 3, 1918, Country.DE, Country.FR, true, won),
			MapPrefab("DE_Marne", GameManager.eCaseSeason.Summer, 7, 1918, Country.DE, Country.FR, true, won) })
		{
			map.CampaignScore = new[] { 100, 130, 150 };
			foreach (Building headquarters in map.GetComponentsInChildren<Building>(true))
				headquarters.Informations.Strength = 4;
		}

		HudManager hud = Make.Prefabs["Prefabs/Manager/HudManager"].GetComponent<HudManager>();
		hud.EndCampaignPrefab = CampaignScore();
		hud.EndMultiPrefab = MultiplayerScore();
	}

	/// <summary>
	/// A score screen sliding in, its count starting when it is in place
	/// </summary>
	static GameObject ScoreScreen(string _Name)
	{
		GameObject screen = new GameObject(_Name);
		TweenPosition tween = screen.AddComponent<TweenPosition>();
		tween.from = new Vector3(0.0f, 2000.0f, 0.0f);
		tween.duration = 0.25f;
		Make.Child<UISprite>(screen, "S_Result").spriteName = "Victory";
		return screen;
	}

	/// <summary>
	/// Victory or defeat, the score counting up and a star per threshold reached; then the buttons
	/// Menu, Replay and Next slide in, or Replay and End on the campaign's last map
	/// </summary>
	static GameObject CampaignScore()
	{
		GameObject screen = ScoreScreen("EndCampaign");
		screen.transform.Find("S_Result").gameObject.AddComponent<UIToggleSprite>().DeactivatedSpriteName = "Defeat";
		Make.Label(screen, "L_ScoreNb");
		for (int i = 0; i < 3; ++i)
			Make.Child<UISprite>(screen, "S_Star_" + i, false).spriteName = "Star";
		UICampaignScore score = screen.AddComponent<UICampaignScore>();
		score.StarSound = new FMODAsset { path = "event:/UI/Star" };
		score.ClassicMenu = ButtonsSlidingIn(screen, "C_Classic", "Menu", "Replay", "Next");
		score.EndMenu = ButtonsSlidingIn(screen, "C_End", "Replay", "End");
		return screen;
	}

	/// <summary>
	/// The winner, both players' names and scores counting up, then the buttons Menu and Replay slide in
	/// </summary>
	static GameObject MultiplayerScore()
	{
		GameObject screen = ScoreScreen("EndMulti");
		Make.Child<UISprite>(screen, "S_ResultRibbon").spriteName = "Ribbon";
		screen.transform.Find("S_ResultRibbon").gameObject.AddComponent<UIToggleSprite>().DeactivatedSpriteName = "NoRibbon";
		Make.Label(screen, "L_PlayerWinner");
		for (int i = 0; i < 2; ++i)
		{
			Make.Label(screen, "L_PlayerName_" + i);
			Make.Label(screen, "L_PlayerScoreNb_" + i);
		}
		EventDelegate.Add(screen.AddComponent<UIMultiplayerScore>().onCountEnd, ButtonsSlidingIn(screen, "C_Buttons", "Menu", "Replay").PlayForward);
		return screen;
	}

	static UITweener ButtonsSlidingIn(GameObject _Screen, string _Name, params string[] _Buttons)
	{
		GameObject menu = Make.Child(_Screen, _Name);
		foreach (string button in _Buttons)
		{
			UIButton made = Make.Button(menu, "B_" + button, "MENU_" + button.ToUpper());
			if (button == "End")
				made.GetComponentInChildren<UILabel>().gameObject.AddComponent<UILocalize>();
		}
		return SlideIn(menu, new Vector3(0.0f, -2000.0f, 0.0f), new Vector3(0.0f, -300.0f, 0.0f));
	}
}
