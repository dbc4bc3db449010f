// The start program's multiplayer panel (main menu's C_Multiplayer): the two players' names and sides,
// the side switch, the multiplayer map list and the play button.
using UnityEngine;

public static partial class Prefabs
{
	/// <summary>
	/// C_Maps holds the options and the map list that picks their map (UIMapScrollView with IsMulti
	/// finds the options on its object), shown when the panel's button opens it; a row per player
	/// shows its side and its name field
	/// </summary>
	static void FillMultiplayerPanel(GameObject _Panel)
	{
		GameObject maps = Make.Child(_Panel, "C_Maps");
		maps.AddComponent<UIScrollView>();
		UIMultiplayerOptions options = maps.AddComponent<UIMultiplayerOptions>();
		options.BaseP1Country = Squadron.eCountry.FR;
		options.BaseP2Country = Squadron.eCountry.DE;
		options.PlayButton = Make.Button(_Panel, "B_Play", "MENU_PLAY");
		maps.AddComponent<UIMapScrollView>().IsMulti = true;
		Make.Child<UITable>(maps, "Table");
		// Added last: the options wake (play disabled) before the list hides itself until opened
		PlayTweenOnEnable list = maps.AddComponent<PlayTweenOnEnable>();
		EventDelegate.Add(_Panel.transform.parent.parent.Find("Navigation/B_Multiplayer").GetComponent<UIButton>().onClick, list.Enable);

		MultiplayerSides sides = _Panel.AddComponent<MultiplayerSides>();
		sides.Options = options;
		sides.Sides = new UILabel[2];
		for (int i = 0; i < 2; ++i)
		{
			GameObject row = Make.Child(_Panel, "C_P" + (i + 1));
			sides.Sides[i] = Make.Label(row, "L_Side");
			UIInput input = Make.Child<UIInput>(row, "Input_P" + (i + 1));
			input.label = Make.Label(input.gameObject, "L_Name_P" + (i + 1));
			input.onSubmit.Add(new EventDelegate(options, "PlayerNameEntered", input.label));
		}
		UIButton switchSides = Make.Button(_Panel, "B_SwitchSides", "MENU_SWITCH");
		EventDelegate.Add(switchSides.onClick, options.PlayerSideSwitched);
		EventDelegate.Add(switchSides.onClick, sides.Show);
	}
}

/// <summary>
/// Inspector wiring of the multiplayer panel: Show writes each player's side in its row
/// </summary>
public class MultiplayerSides : MonoBehaviour
{
	public UIMultiplayerOptions Options;
	public UILabel[] Sides;

	void Start()
	{
		Show();
	}

	public void Show()
	{
		Sides[0].text = Options.Player1Country.ToString();
		Sides[1].text = Options.Player2Country.ToString();
	}
}
