/*
 * Quitting deselects the menu; during a tutorial it also hides the pause menu and advances to the
 * next turn.
 */
using UnityEngine;

public class UITutorialMenu : MonoBehaviour
{
    public void OnQuitTutorial()
    {
        GetComponent<UIDeselectableMenu>().Deselect();
        if (GameManager.Instance.InTutorial)
        {
            MenuManager.HidePauseMenu(false);
            GameManager.Instance.NextTurn();
        }
    }
}
