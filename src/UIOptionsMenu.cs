using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Attach this component to one of your menu objects to transform it into an options menu.
/// This component must have an UIDeselectableMenu set. This is necessary for the SaveOptions.
/// </summary>

[AddComponentMenu("Wargame/Menu/Options Menu")]
public class UIOptionsMenu : UIMenuSelectionCheckBeforeChange
{
	/// <summary>
	/// Resource path passed to XMLHelper for the option definitions.
	/// </summary>
	const string OPTIONS_PATH = "OptionsInfos";
	
	#region class members

	/// <summary>
	/// If options changed without being saved or cancelled, we block the menu navigation while displaying a popup
	/// following user answer will resume action.
	/// </summary>
	bool m_InChangedOptionsMenu = false;
	/// <summary>
	/// The navigation target remembered while the save/discard popup is open, then replayed by
	/// DoChangeMenu.
	/// </summary>
	UIMenuNavigation.MenuInfo m_NewMenu;
	UIMenuNavigation m_ParentNav;
	
	//Need a deselectable comp -> when you save options, you get out of the options menu
	UIDeselectableMenu m_DeselectableComp;
	
	//Holder for all sliders and toggles present on this options menu
	Dictionary<string, UISlider> m_Sliders = new Dictionary<string, UISlider>();
	/// <summary>
	/// Keyed by option name, which is also the PlayerPrefs key.
	/// </summary>
	Dictionary<string, UIToggle> m_Toggles = new Dictionary<string, UIToggle>();

	#endregion

	#region static methods

	/// <summary>
	/// At some points, we might want to update all options menu in the game
	/// Needed for slaves that need an update when loading local settings
	/// </summary>
	public static void UpdateAllOptions()
	{
		if(MenuManager.Root != null)
		{
			// The true argument includes inactive menus, so hidden options menus also reload their
			// values.
			UIOptionsMenu[] optionsMenus = MenuManager.Root.GetComponentsInChildren<UIOptionsMenu>(true);
			foreach (UIOptionsMenu curOptionsMenu in optionsMenus)
			{
				// RevertOptions also reloads sound settings and calls DoChangeMenu, which with no
				// pending navigation just deselects.
				curOptionsMenu.RevertOptions();
			}
		}
	}

	#endregion
	void Start()
	{
		m_DeselectableComp = this.GetComponent<UIDeselectableMenu>();
		Debug.Log("Retrieving Options");
		//Get PlayerPrefs options
		OptionsParser optionsContainer = XMLHelper.Deserialize<OptionsParser>(OPTIONS_PATH);
		Dictionary<string,XMLOptionsInfos> globalOptionsDico = new Dictionary<string,XMLOptionsInfos>();
		
		foreach(XMLOptionsInfos curOptions in optionsContainer.OptionsInfos)
		{
			// Mobile-only options get no entry, so their controls below are hidden.
			if(curOptions.MobileOnly)
			{
				//Mobile only, don't store
				continue;
			}
			
			Debug.Log("*** Adding Options " + curOptions.Name);
			// Dictionary.Add throws if two definitions share a Name.
			globalOptionsDico.Add(curOptions.Name, curOptions);
		}
		
		//Store all UIslider or UIToggle options. Trigger a change event on these options
		List<GameObject> optionsHolders = new List<GameObject>();
		UISlider[] sliders = GetComponentsInChildren<UISlider>();
		Debug.Log("Retrieving sliders");
		foreach (UISlider cursor in sliders)
		{
			// The option key is the text after the last underscore, for example "Slider_Music"
			// gives "Music". A name without an underscore is used whole.
			string cursorName = cursor.name.Substring(cursor.name.LastIndexOf("_") + 1);
			if(globalOptionsDico.ContainsKey(cursorName))
			{
				m_Sliders.Add(cursorName, cursor);
				//Have a current option in the slider, if it doesn't have any try to store the current slider value as a player pref option
				if(PlayerPrefs.HasKey(cursorName))
				{
					m_Sliders[cursorName].value = PlayerPrefs.GetFloat(cursorName);
					Debug.Log("*** Option from prefs " + cursorName + " : " + m_Sliders[cursorName].value);
				}
				else
				{
					// Writing the default into prefs means RevertOptions later always finds a key
					// for this option.
					PlayerPrefs.SetFloat(cursorName, globalOptionsDico[cursorName].BaseFloat);
					m_Sliders[cursorName].value = globalOptionsDico[cursorName].BaseFloat;
					Debug.Log("*** Option from base " + cursorName + " : " + m_Sliders[cursorName].value);
				}
				//Listen to the options change event to change the message the player gets when leaving this menu
				EventDelegate.Add(cursor.onChange, OptionsChanged);
			}
			else
			{
				cursor.gameObject.SetActive(false);
			}
			
			// Every control's parent is collected, including hidden ones, so empty holders can be
			// hidden below.
			GameObject cursorHolder = cursor.transform.parent.gameObject;
			if(optionsHolders.Contains(cursorHolder) == false)
			{
				optionsHolders.Add(cursorHolder);
			}
		}

		// Uses the same naming and prefs rules as the sliders. Toggles are stored as an int, where
		// 1 means on.
		UIToggle[] toggles = GetComponentsInChildren<UIToggle>();
		Debug.Log("Retrieving toggles");
		foreach (UIToggle cursor in toggles)
		{
			string cursorName = cursor.name.Substring(cursor.name.LastIndexOf("_") + 1);
			if(globalOptionsDico.ContainsKey(cursorName))
			{
				m_Toggles.Add(cursorName, cursor);
				if(PlayerPrefs.HasKey(cursorName))
				{
					m_Toggles[cursorName].value = PlayerPrefs.GetInt(cursorName) == 1 ? true : false;
					Debug.Log("*** Option from prefs " + cursorName + " : " + m_Toggles[cursorName].value);
				}
				else
				{
					PlayerPrefs.SetInt(cursorName, globalOptionsDico[cursorName].BaseBool ? 1 : 0);
					m_Toggles[cursorName].value = globalOptionsDico[cursorName].BaseBool;
					Debug.Log("*** Option from base " + cursorName + " : " + m_Toggles[cursorName].value);
				}
				EventDelegate.Add(cursor.onChange, OptionsChanged);
			}
			else
			{
				cursor.gameObject.SetActive(false);
			}
			
			GameObject cursorHolder = cursor.transform.parent.gameObject;
			if(optionsHolders.Contains(cursorHolder) == false)
			{
				optionsHolders.Add(cursorHolder);
			}
		}
		
		//hide holders if no options has been found there (some local pc options that might be used in a release build)
		foreach (GameObject curOptionHolder in optionsHolders)
		{
			// Without the includeInactive flag, controls hidden above are not counted. A holder
			// whose controls were all hidden has no children found and is therefore disabled.
			UISlider[] childSliders = curOptionHolder.GetComponentsInChildren<UISlider>();
			UIToggle[] childToggles = curOptionHolder.GetComponentsInChildren<UIToggle>();
			if(childSliders == null || childSliders.Length == 0)
			{
				if(childToggles == null || childToggles.Length == 0)
				{
					curOptionHolder.SetActive(false);
				}
			}
		}
	}

	#region 	UIMenuSelectionCheckBeforeChange implementation

	/// <summary>
	/// UIMenuSelectionCheckBeforeChange specific methods. Checks global options change state.
	/// </summary>
	/// <param name="_MenuNav"></param>
	/// <param name="_NewMenu"></param>
	/// <returns></returns>
	public override bool CanChangeMenu(UIMenuNavigation _MenuNav, UIMenuNavigation.MenuInfo _NewMenu)
	{
		// Navigating to this same menu is refused.
		if(_NewMenu != null && _NewMenu.MenuTransform == this.transform)
		{
			return false;
		}
		if(m_InChangedOptionsMenu)
		{
			// Pending navigation is stored so it can be replayed after the popup. Yes applies, No
			// reverts, and both end in DoChangeMenu.
			m_ParentNav = _MenuNav;
			m_NewMenu = _NewMenu;
			MenuManager.ShowPopup(UIPopup.eType.YesNo, "POPUP_OPTIONS_CHANGED", ApplyOptions, RevertOptions);
			return false;
		}
		return true;
	}
	#endregion
	
	#region application saving coroutine
	/// <summary>
	/// Save options. It launches a coroutine that will take care of showing whats needed.
	/// </summary>
	public void ApplyOptions()
	{
		// The loading popup is shown first, and the save runs in a coroutine.
		MenuManager.ShowPopup(UIPopup.eType.Load, "POPUP_SAVING", null, null, false);
		StartCoroutine(DoApplyOptions());
	}

	/// <summary>
	/// User hasn't cancelled "leave menu", so we effectively leave it
	/// </summary>
	private void DoChangeMenu()
	{
		if(m_ParentNav == null)
		{
			//this happends when this menu is activated by the in-game menu, so as to not enter slave mode. In that case
			//the menu should use a switch command, such as sounds, which allow to enter half-slave mode.
			//When doing this, this is supposed to be at the root of a menu, and when leaving it, goes back to the main menu
			if(m_DeselectableComp != null) m_DeselectableComp.Deselect();
		}
		else
		{//this form supposes this menu is called from another UI within a slave mode
			m_ParentNav.ChangeMenu(m_NewMenu);
		}
		m_ParentNav = null;
		m_NewMenu = null;
	}
	private IEnumerator DoApplyOptions()
	{
		//Insure window is hidden
		yield return new WaitForSeconds(0.1f);
		string SaveResult = "POPUP_SAVING_FAIL";
		//Stores sliders
		foreach (var CurOptSlider in m_Sliders)
		{
			PlayerPrefs.SetFloat(CurOptSlider.Key, CurOptSlider.Value.value);
		}
		//Stores toggles
		foreach (var CurOptToggle in m_Toggles)
		{
			PlayerPrefs.SetInt(CurOptToggle.Key, CurOptToggle.Value.value ? 1 : 0);
		}
		//Save !
		PlayerPrefs.Save();
		SaveResult = "POPUP_SAVING_SUCCESS";
		yield return new WaitForSeconds(1f);
		//Tell SoundManager and GameManager to update options.
		SoundManager.Instance.LoadFromOptions();
		if(GameManager.Exists)
		{
			// GameManager reads the new values from PlayerPrefs, so they must be saved first.
			GameManager.Instance.LoadFromOptions();
		}

		// The changed flag is cleared before leaving, so CanChangeMenu lets the replayed
		// navigation through.
		m_InChangedOptionsMenu = false;
		MenuManager.ShowPopup(UIPopup.eType.Ok, SaveResult, null,null, true, false);

		DoChangeMenu();
	}
	#endregion
	
	#region revert options
	/// <summary>
	/// Called when a change in options has been made, but when pressing "cancel" on the popup promt.
	/// </summary>
	public void RevertOptions()
	{
		//get sliders values from playerPrefs
		foreach (var CurOptSlider in m_Sliders)
		{
			// Prefs are the last saved state. Keys are always written in Start, so every control
			// is restored.
			if(PlayerPrefs.HasKey(CurOptSlider.Key))
			{
				CurOptSlider.Value.value = PlayerPrefs.GetFloat(CurOptSlider.Key);
			}
		}
		foreach (var CurOptToggle in m_Toggles)
		{
			if(PlayerPrefs.HasKey(CurOptToggle.Key))
			{
				CurOptToggle.Value.value = PlayerPrefs.GetInt(CurOptToggle.Key) == 1 ? true : false;
			}
		}
		
		//Make sound update
		SoundManager.Instance.LoadFromOptions();
		m_InChangedOptionsMenu = false;
		DoChangeMenu();
	}
	#endregion
	
	/// <summary>
	/// Enables changes tracking for this menu
	/// </summary>
	public void OptionsChanged()
	{
		m_InChangedOptionsMenu = true;
	}
}
