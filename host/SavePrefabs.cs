// The start program's save slots: the pause menu's save panel, the main menu's load slots and its continue button.
using UnityEngine;

public static partial class Prefabs
{
	/// <summary>
	/// The pause menu's panel C_Save, opened by its L_Save button: a slot saves the game into it
	/// </summary>
	static void AddSavePanel(GameObject _Panels)
	{
		GameObject panel = Make.Child(_Panels, "C_Save");
		SlideIn(panel, new Vector3(2000.0f, 0.0f, 0.0f), Vector3.zero);
		panel.AddComponent<UIDeselectableMenu>();
		FillSaveSlots(panel, false);
	}

	/// <summary>
	/// The main menu's load slots in C_Load, and its continue button over the other buttons
	/// </summary>
	static void AddLoadSlots(GameObject _LoadPanel, UIMenuNavigation _Navigation)
	{
		FillSaveSlots(_LoadPanel, true);
		UIButton resume = Make.Button(_Navigation.gameObject, "B_ContinueGame", "MENU_CONTINUE");
		resume.transform.localPosition = new Vector3(-500.0f, 280.0f, 0.0f);
		resume.gameObject.AddComponent<UIMainMenuContinueButton>();
	}

	/// <summary>
	/// Buttons B_Slot_0 to B_Slot_4 (the slot number after the last underscore), each with the infos it fills
	/// </summary>
	static void FillSaveSlots(GameObject _Panel, bool _Load)
	{
		for (int i = 0; i < SaveManager.MAX_MAP_SAVE; ++i)
		{
			UIButton button = Make.Button(_Panel, "B_Slot_" + i);
			button.transform.localPosition = new Vector3(0.0f, 150.0f - 60.0f * i, 0.0f);
			UIMapInfosSave slot = button.gameObject.AddComponent<UIMapInfosSave>();
			slot.LoadGame = _Load;
			slot.DeselectableMenuContainer = _Panel.GetComponent<UIDeselectableMenu>();
			GameObject infos = Make.Child(button.gameObject, "C_Infos");
			foreach (string name in new[] { "L_GameMode", "L_MapName", "L_DateNum", "L_TurnNum", "L_P1Name", "L_P2Name" })
			{
				UILabel label = Make.Label(infos, name);
				if (name == "L_GameMode" || name == "L_MapName")
					label.gameObject.AddComponent<UILocalize>();
			}
			Make.Child<UISprite>(infos, "S_P1Country");
			Make.Child<UISprite>(infos, "S_P2Country");
			Make.Child<UISprite>(button.gameObject, "S_SlotIcone");
		}
	}
}
