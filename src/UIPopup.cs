using UnityEngine;

[AddComponentMenu("NGUI/Menu/Popup")]
public class UIPopup : MonoBehaviour
{
	/// <summary>
	/// Each value's name must match the suffix of a "C_" child under L_Text, since BaseSetup picks
	/// the button container by eType.ToString().
	/// </summary>
	public enum eType
	{
		None,
		Load,
		YesNo,
		Ok,
		PopupList,
	}

	// References
	private UILocalize m_TextLoc;
	private GameObject m_ButtonsContainer;
	private bool m_HideOnValidate = true;

	// Callbacks
	public delegate void OnClosePopup();
	private OnClosePopup m_OnValidateCallback;
	private OnClosePopup m_OnCancelCallback;

	/// <summary>
	/// Shared method to avoid code redundancy
	/// </summary>
	private void BaseSetup(eType _Type, OnClosePopup _ValidateCallback, OnClosePopup _CancelCallback, bool _HideOnValidate)
	{
		m_HideOnValidate = _HideOnValidate;
		
		m_OnValidateCallback = _ValidateCallback;
		m_OnCancelCallback = _CancelCallback;
		
		// Find button containers
		m_ButtonsContainer = null;
		// Only children whose names start with "C_" are touched. The one whose name ends with the
		// type name is shown and the rest are hidden. If none matches, no buttons get wired.
		for (int i = 0; i < m_TextLoc.transform.childCount; ++i)
		{
			Transform child = m_TextLoc.transform.GetChild(i);
			// Because EndsWith is used, a container name that ends with another type's name would
			// also match, and the last match wins.
			if (child.name.StartsWith("C_"))
			{
				if (child.name.EndsWith(_Type.ToString()))
				{
					m_ButtonsContainer = child.gameObject;
					m_ButtonsContainer.SetActive(true);
				}
				else
				{
					child.gameObject.SetActive(false);
				}
			}
		}
		
		if (m_ButtonsContainer != null)
		{
			// Passing true includes inactive buttons, so buttons under a container that was hidden
			// a moment ago still get their handlers.
			UIButton[] buttons = m_ButtonsContainer.GetComponentsInChildren<UIButton>(true);
			foreach (UIButton button in buttons)
			{
				if (button.name.Contains("Validate"))
				{
					// Set replaces rather than adds, so calling Setup again on a reused popup
					// never stacks handlers.
					EventDelegate.Set(button.onClick, Validate);
				}
				else if (button.name.Contains("Cancel"))
				{
					EventDelegate.Set(button.onClick, Cancel);
				}
			}
		}
	}

	/// <summary>
	/// Setup the popup.
	/// </summary>
    public void Setup(eType _Type, string _Key, OnClosePopup _ValidateCallback, OnClosePopup _CancelCallback, bool _HideOnValidate)
	{
		if (m_TextLoc == null)
		{
			// This is resolved lazily on first Setup, because BaseSetup needs m_TextLoc and the
			// popup may be configured before any other init.
			m_TextLoc = transform.Find("L_Text").gameObject.GetComponent<UILocalize>();
		}
		
		m_TextLoc.key = _Key;
		m_TextLoc.value = Localization.Get(_Key);
		
		BaseSetup(_Type, _ValidateCallback, _CancelCallback, _HideOnValidate);
	}

	/// <summary>
	/// Setup the popup with parameters inside the text (without work on the keys), so it is not localized!
	/// </summary>
	public void SetupWithParams(eType _Type, string _Key, OnClosePopup _ValidateCallback, OnClosePopup _CancelCallback, bool _HideOnValidate, params object[] _Args)
	{
		if (m_TextLoc == null)
		{
			m_TextLoc = transform.Find("L_Text").gameObject.GetComponent<UILocalize>();
		}
		
		// Disable localizator!
		m_TextLoc.key = string.Empty;
		m_TextLoc.value = string.Format(Localization.Get(_Key), _Args);
		
		BaseSetup(_Type, _ValidateCallback, _CancelCallback, _HideOnValidate);
	}
	
	/// <summary>
	/// Fills the popup popupList 
	/// </summary>
	public void SetPopupListValues(string[] _Values, string _Default)
	{
		UIPopupList[] popupLists = gameObject.GetComponentsInChildren<UIPopupList>(true);
		
		// Only the first popup list found is filled. A null _Values array leaves the list as it
		// was.
		if (popupLists != null && popupLists.Length > 0 && _Values != null)
		{
			popupLists[0].items.Clear();
			for (int i = 0; i < _Values.Length; ++i)
			{
				popupLists[0].items.Add(_Values[i]);
			}
			
			popupLists[0].value = _Default;
		}
	}
	
	/// <summary>
	/// Called to retrieve popup poplist selection value
	/// </summary>
	public string GetPopupListValue()
	{
		UIPopupList[] popupLists = gameObject.GetComponentsInChildren<UIPopupList>(true);
		
		return popupLists != null && popupLists.Length > 0 ? popupLists[0].value : string.Empty;
	}
	
	/// <summary>
	/// Called when the player validate
	/// </summary>
	private void Validate()
	{
		if (m_OnValidateCallback != null)
		{
			m_OnValidateCallback.Invoke();
		}
		
		// Cancel always hides, but Validate can keep the popup open, for example so the callback
		// can replace its contents.
		if (m_HideOnValidate)
		{
			Hide();
		}
	}

	/// <summary>
	/// Called when the player cancel
	/// </summary>
	private void Cancel()
	{
		if (m_OnCancelCallback != null)
		{
			m_OnCancelCallback.Invoke();
		}
		
		Hide();
	}

	/// <summary>
	/// Called when the player closes the popup
	/// </summary>
	private void Hide()
	{
		MenuManager.HidePopup(false);
	}
}
