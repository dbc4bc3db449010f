using UnityEngine;

public class ShowFreemiumPopup : MonoBehaviour 
{
	/// <summary>
	/// Enables the menu and displays it up front the app. There should be no way to escape this form.
	/// </summary>
	public void Show()
	{

	}
	
	/// <summary>
	/// Opens the web page of SOW
	/// </summary>
	private void OpenSOWWebsite()
	{
		// Opens the page in the system browser.
		Application.OpenURL("http://www.game-site.example");
	}
}
