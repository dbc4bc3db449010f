/*
 * Shows a yes/no popup keyed POPUP_QUIT, passing DoQuit, which quits the application, as its
 * callback.
 */
using UnityEngine;

public class UIQuitButton : MonoBehaviour {
    private void DoQuit()
    {
        Application.Quit();
    }

    public void QuitApplication()
    {
        MenuManager.ShowPopup(UIPopup.eType.YesNo, "POPUP_QUIT", () => DoQuit());
    }
}
