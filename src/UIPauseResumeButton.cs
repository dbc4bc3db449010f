using UnityEngine;

/// <summary>
/// This class encapsulates a resume button present in the pause menu.
/// </summary>

public class UIPauseResumeButton : UIMenuButtonCustomChange {
		
	public override void ChangeMenu(Transform _LinkedMenu)
	{
		// Closes the pause overlay instead of opening a linked menu.
		MenuManager.HidePauseMenu(false);
	}
}
