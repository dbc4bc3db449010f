using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Floating health, owner and garrison display positioned over one building on screen.
/// </summary>
public class UIBuildingHud : MonoBehaviour 
{
	// Constants
	public const float OFFSET_Y	= 80;
	public const float SCALE	= 1f;
	
	// Parameters
	private Building m_Building;
	private Vector3 m_OffsetToPosition;
	private bool	m_OffsetComputed = false;
	
	private UICounterSprite		m_Health;
	
	// Privates
	private bool				m_Initialized = false;
	private UIMultiStateSprite	m_Faction;
	private UIToggleSprite		m_Background;
	private Squadron.eCountry	m_Side;
	private UISlider			m_GarrisonTracker;
	private bool				m_Owned;
	private int					m_NbUnitDisplayed = -1;
	
	void Start () 
	{
		// Retrieve our components
		UICounterSprite[] csl = gameObject.GetComponentsInChildren<UICounterSprite>(true);
		foreach(UICounterSprite it in csl)
		{
			// Find the health counter (ArmorBar)
			if(it.name.Contains("PV")) m_Health = it;
		}
		
		// Retrieve our components
		UIToggleSprite[] tsl = gameObject.GetComponentsInChildren<UIToggleSprite>(true);
		foreach(UIToggleSprite it in tsl)
		{
			// Find the background
			if(it.name.Contains("BG")) m_Background = it;
		}
		

        m_Faction = gameObject.GetComponentInChildren<UIMultiStateSprite>();
		m_GarrisonTracker = gameObject.GetComponentInChildren<UISlider>();
		
		// Stays uninitialised, and Update does nothing, unless all four child components are found
		// by name or type.
		m_Initialized = m_Health && m_Faction && m_Background && m_GarrisonTracker;
		
		// We didn't get our building before being initialised
		// Being done again in case Case.Start is after this one
		SetBuilding(m_Building);		
	}
	
	void Update () 
	{
		// If we're not initialized yet, stop it!
		if(!m_Initialized) return;
		
		// If no tracked object, stop
		if(!m_Building)
		{
			return;
		}
		
		// If our offset hasn't been computed yet
		if(!m_OffsetComputed){
			// Retries the offset until SetBuilding has completed once after initialisation.
			SetBuilding(m_Building);
		}
		
		if(m_Building.Informations.Strength != m_Health.Maximum)
		{
			SetMaxHp(m_Building.Informations.Strength);
		}
		
		if(m_Building.CurrentStrength != m_Health.Count)
		{
			SetCurrentHp(m_Building.CurrentStrength);
		}
		
		if(m_Building.InstInformations.Owner != m_Side || m_Building.InstInformations.IsOwned != m_Owned)
		{
			SetFaction(m_Building.InstInformations.Owner, m_Building.InstInformations.IsOwned);
		}
		
		// Compares against the last displayed count; the -1 start forces the first refresh.
		if(m_NbUnitDisplayed != m_Building.NumGarrisonedUnits())
		{
			SetOccupation(m_Building.NumGarrisonedUnits());
		}
	}
	
	public void SetBuilding(Building _thisBuilding)
	{
		m_Building = _thisBuilding;
		// We didn't get our building before being initialised
		if(!m_Initialized || !_thisBuilding) return;
		
		name = _thisBuilding.name + "_Hud";
		
        // Check if we have to show ourselves or not
        gameObject.SetActive(_thisBuilding);
        
		// for easier computing offscreen
       	m_OffsetComputed = false;
			
		int posx,posy;
		HexagonHelper.ComputePositionFromGlobal(_thisBuilding.transform.position, out posx, out posy);
		List<Vector3> CustomCasesPosition = Map.Instance.MappedCases[posx, posy].CustomCasesPosition;
		
		// find average position
		Vector3 averagePos = Vector3.zero;
		foreach (Vector3 it in CustomCasesPosition)
			averagePos += it;
			
		// Divides by the case's custom position count; an empty list gives a NaN offset.
		averagePos /= CustomCasesPosition.Count;
		
		// Offset from the building pivot to the average of its custom positions, so the HUD
		// centres over the whole footprint.
		m_OffsetToPosition = averagePos - _thisBuilding.transform.position;
		
		m_OffsetComputed = true;
		
		// Set data necessary for setting attributes
		SetMaxHp(_thisBuilding.Informations.Strength);
		SetCurrentHp(_thisBuilding.CurrentStrength);
	}
	
	private void SetFaction(Squadron.eCountry _side, bool _isOwned)
	{
		// Only FR is treated as French; any other owned side displays as DE and is stored as DE.
		bool isTeamFrench = (_side == Squadron.eCountry.FR);
		m_Background.SetState(isTeamFrench);
		if(_isOwned)
		{
			m_Owned = true;
			if(isTeamFrench)
			{
				m_Faction.SetState(1);
				m_Side = Squadron.eCountry.FR;
			}
			else
			{
				m_Faction.SetState(2);
				m_Side = Squadron.eCountry.DE;
			}
		}
		else
		{	
			m_Owned = false;
			// m_Side is left unchanged when unowned; the m_Owned comparison still triggers
			// refreshes.
			m_Faction.SetState(0);
		}
	}
	
    void OnGUI()
	{
		if(!m_Building)
		{
			return;
		}
		
		Vector3 pos = Camera.main.WorldToScreenPoint(m_Building.transform.position+m_OffsetToPosition);
		// Shifts screen coordinates so the origin is the screen centre, the space the parent UI
		// uses.
		pos.x -= Screen.width * 0.5f;
		pos.y -= Screen.height * 0.5f;
		
        transform.localPosition = pos + OFFSET_Y * Vector3.up;

        transform.localScale 	= SCALE * Vector3.one;
    }
	
	protected void SetMaxHp (int _newMax) 
	{
		m_Health.SetMaximum (_newMax);
	}
	
	protected void SetCurrentHp (int _newAmount) 
	{
		m_Health.SetValue (_newAmount);
	}
	
	protected void SetOccupation(int _newAmount)
	{
		m_NbUnitDisplayed = _newAmount;
		// Fill ratio clamped to 0..1, e.g. 3 units in a garrison of 4 gives 0.75.
		m_GarrisonTracker.value = Mathf.Clamp01((float)_newAmount / Mathf.Max(1, m_Building.Informations.MaxGarrison));
	}
}
