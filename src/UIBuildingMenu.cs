using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Building menu with a Manage tab and a Produce tab, bound to one garrison container.
/// </summary>
public class UIBuildingMenu : MonoBehaviour 
{
    // Enums
    public enum eMenuType { Manage, Produce,}
	
	// Privates
	private IGarrison				m_SquadronContainer;
	private UIGarrisonHud			m_GarrisonTracker;
	private	UIToggle[]				m_ProductionToggle;
	private GameObject				m_ProductionLabel;
	private List<UIProductionScrollView>	m_PsvPerCountry = new List<UIProductionScrollView>();
	
	private bool					m_Initialized = false;
	
	// EventDelegate callbacks
	public List<EventDelegate>		onCloseCall = new List<EventDelegate>();
   
	// Initialisation (no default)
	void Start () 
	{
		// Retrieving our garrison tracker
		UIGarrisonHud[] garrisonTrackers = transform.GetComponentsInChildren<UIGarrisonHud>(true);
		if(garrisonTrackers.Length > 0)
			m_GarrisonTracker = garrisonTrackers[0];
		
		UIProductionScrollView[] psvl = transform.GetComponentsInChildren<UIProductionScrollView>(true);
		m_PsvPerCountry.AddRange(psvl);
		
		// Retrieving our scroll views and toggles
		UIToggle[] _ptgl = transform.GetComponentsInChildren<UIToggle>(true);
		// Toggles are indexed by eMenuType value, so the enum order must match the two slots.
		m_ProductionToggle = new UIToggle[2];
		foreach(UIToggle it in _ptgl)
		{
			if(it.name.Contains(eMenuType.Manage.ToString()))
				m_ProductionToggle[(int)eMenuType.Manage] = it;
			
			else if(it.name.Contains(eMenuType.Produce.ToString()))
				m_ProductionToggle[(int)eMenuType.Produce] = it;
		}
		
		// Retrieving our production label (hidden if production isn't possible)
		UILabel[] _lbl = m_ProductionToggle[(int)eMenuType.Produce].transform.GetComponentsInChildren<UILabel>(true);
		foreach(UILabel it in _lbl)
		{
			if(it.name.Contains("Label"))
				m_ProductionLabel = it.gameObject;
		}
		
		// Disabled since the menu needs no per-frame update.
		enabled = false;
		
		m_Initialized = true;
		// Replays a Setup call that happened before Start, when the children were not yet found.
		Setup(m_SquadronContainer);
	}
	
	// Link our menu with a given squadron owner
	public void Setup(IGarrison _SquadronContainer)
	{
		m_SquadronContainer = _SquadronContainer;
		
		// Helps unit testing the script
		if( !m_Initialized || _SquadronContainer == null )
			return;
		
		m_GarrisonTracker.Setup(_SquadronContainer);
		// The Produce tab label and toggle are disabled when the container cannot produce.
		m_ProductionLabel.SetActive(_SquadronContainer.CanProduce());
		m_PsvPerCountry.ForEach(psw => psw.Setup(_SquadronContainer));
		m_ProductionToggle[(int)eMenuType.Produce].enabled = _SquadronContainer.CanProduce();
	}
	
	// Called when a menu toggle changes
	public void OnToggleMenu(UIToggle _ChangedMenu, bool _Value)
	{
		MenuManager.HideInfoMenu(false);
	}
	
	// Menu activation
	public void ActivateMenu(eMenuType _ToActivate)
	{
		// Causes event OnToggleMenu
		for(int i=0; i<m_ProductionToggle.Length; i++)
		{
			if(i == (int)_ToActivate)
				m_ProductionToggle[i].value = true;
			else
				m_ProductionToggle[i].value = false;
		}
	}
	
	// Closing the menu
	public void CloseMenu()
	{
        // If the production tab is shown, switch back to the manage tab (the menu will always be closed on it)
        if(m_ProductionToggle.Length == 2 && m_ProductionToggle[(int)eMenuType.Produce].value)
			m_ProductionToggle[(int)eMenuType.Manage].value = true;
		
		EventDelegate.Execute(onCloseCall);
		MenuManager.HideBuildingMenu(false);
    }
}
