/*
 * Extends the unit info panel with a description, faction icon, attack cost, action points and
 * production cost. Start finds these among child components by name fragments, and SetSquadron
 * fills them after the base panel is filled. CloseMenu runs the onCloseCall listeners before
 * hiding the info menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIExtendedUnitInfos : UIUnitInfos {
	
	private bool			m_ExtInitialized;
	
	// Others components of the menu
	protected UILocalize m_Description;
	protected UIToggleSprite	m_Faction;
	protected UICounterSprite		m_AttackCost;
	protected UICounterSprite 	m_ActionPoints;
	protected UILabel		m_ProductionCost;
	
	// EventDelegate callbacks
	public List<EventDelegate>	onCloseCall = new List<EventDelegate>();
	
	protected override void Start ()
	{
		base.Start();
		
		// Retrieving Counters
		UICounterSprite[] counters = transform.GetComponentsInChildren<UICounterSprite>(true);
		foreach(UICounterSprite it in counters)
		{
			// The two checks are independent, so a name containing both fragments sets both
			// fields, and later matches overwrite earlier ones.
			if(it.name.Contains("Attack")) m_AttackCost = it;
			if(it.name.Contains("PA")) m_ActionPoints = it;
		}
		
		// Retrieving Unit cost text
		UILabel[] labels = transform.GetComponentsInChildren<UILabel>(true);
		foreach(UILabel it in labels)
		{
			if(it.name.Contains("CostNb")) m_ProductionCost = it;
		}
		
		// Retrieve Sprites
		UIToggleSprite[] sprites = transform.GetComponentsInChildren<UIToggleSprite>(true);
		foreach(UIToggleSprite it in sprites)
		{
			if(it.name.Contains("UnitIcon"))
				m_Faction = it;
		}
		
		UILocalize[] locals = transform.GetComponentsInChildren<UILocalize>(true);
		foreach(UILocalize it in locals)
		{
			if(it.name.Contains("UnitDesc"))
				m_Description = it;
		}		
		
		// This is set before the closing base.Start() call, so any SetSquadron reached from there
		// through the override gets past this class's guard.
		m_ExtInitialized = true;
		enabled = false;
		
		// Now base part
		base.Start();
	}
	
	public override void SetSquadron( Squadron _Unit )
	{
		base.SetSquadron(_Unit);
		
		if( !m_ExtInitialized || _Unit == null )
			return;
		
		if(m_Description)
		{
			m_Description.key = _Unit.Informations.Description;
			m_Description.value = Localization.Get(_Unit.Informations.Description);
		}
		

        m_Faction.SetState ( _Unit.Informations.Country == Squadron.eCountry.FR );

        // Default mode shows the skill values as full counters; otherwise attack cost and current
        // action points are shown against the unit's total action points.
        if(DisplayDefaultValues)
        {
            m_AttackCost.SetMaximum(_Unit.Skills.AttackCost);
            m_AttackCost.SetValue(_Unit.Skills.AttackCost);
            m_ActionPoints.SetMaximum(_Unit.Skills.Actions);
            m_ActionPoints.SetValue(_Unit.Skills.Actions);
        }
        else
        {
            m_AttackCost.SetMaximum(_Unit.TotalActionPoints);
            m_AttackCost.SetValue(_Unit.Skills.AttackCost);
            m_ActionPoints.SetMaximum(_Unit.TotalActionPoints);
            m_ActionPoints.SetValue(_Unit.CurrentActionPoints);
        }

		// Update the production cost
		if(_Unit.Skills.Cost == 0)
			m_ProductionCost.text = "-";
		else 
			m_ProductionCost.text = _Unit.Skills.Cost.ToString();
	}
	
	// Hide on close
	public void CloseMenu()
	{
		EventDelegate.Execute(onCloseCall);
        MenuManager.HideInfoMenu (false);
    }
}
