using UnityEngine;

/// <summary>
/// This class encapsulates a main menu button present in the pause menu.
/// </summary>

public class UIPauseMainMenuButton : UIMenuButtonCustomChange {

	/// <summary>
	/// Callback. User hasn't cancelled "leave menu", we can switch scene as it was what he meant to do.
	/// </summary>
	private void DoChangeMenu()
	{
		// Leaves the scene entirely rather than changing menus.
		MapLoader.Instance.GoToMainMenu();
	}

	public override void ChangeMenu(Transform _LinkedMenu)
	{
		// Navigation waits for confirmation. Declining leaves the pause menu as it is.
		MenuManager.ShowPopup(UIPopup.eType.YesNo, "POPUP_MAINMENU", DoChangeMenu);
	}
}
