/*
 * Shows one button per unit garrisoned in an IGarrison, so the player can eject a unit or heal it.
 * Start sorts and hides the buttons, then replays any container passed to Setup earlier. Setup
 * stores the container and hides the buttons so that Update rebuilds them. Update rebinds the
 * buttons unless the visible ones already match the garrison size.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGarrisonHud : MonoBehaviour
{
    private UIUnitButton[] m_GarrisonButtons;
    private IGarrison m_SquadronContainer;
    private IEnumerable<Squadron> m_GarrisonToTrack;

    private bool m_ObjectExists = false;
	private bool m_Initialised = false;
	
	void Start ()
	{
		m_GarrisonButtons = transform.GetComponentsInChildren<UIUnitButton>(true);
		
		// Ensuring UIButtons are sorted correctly from top to bottom
		System.Array.Sort(m_GarrisonButtons, delegate(UIUnitButton x, UIUnitButton y) 
		{
		    float posx = x.transform.localPosition.y;
		    float posy = y.transform.localPosition.y;
			// Sorting by descending local y puts the top button first: y values 100, 0 and -100
			// sort in that order.
			return posy.CompareTo(posx);
		} );
		
		for(int i=0; i<m_GarrisonButtons.Length; i++)
		{
			m_GarrisonButtons[i].SetCostFunction(s => s.CostToHeal());
			m_GarrisonButtons[i].SetHealthFunction(s => s.CurrentStrength);
			m_GarrisonButtons[i].gameObject.SetActive(false);
		}
		
		m_Initialised = true;
		
		Setup (m_SquadronContainer);
	}
	
	public void Setup(IGarrison _SquadronContainer)
	{
		m_SquadronContainer = _SquadronContainer;
		
		// Helps unit testing the script
		if( !m_Initialised || _SquadronContainer == null )
			return;
		
        // The container must be a MonoBehaviour or this cast throws; the existence check is made
        // once here, not every frame.
        m_ObjectExists = ( (MonoBehaviour) _SquadronContainer) != null;

        m_GarrisonToTrack = _SquadronContainer as IEnumerable<Squadron>;
		
		for(int i=0; i<m_GarrisonButtons.Length; i++)
		{
			m_GarrisonButtons[i].gameObject.SetActive(false);
		}
	}
	
	void Update () 
	{
		if (!m_ObjectExists) 
		{
			// Disable buttons
			foreach (UIUnitButton uuib in m_GarrisonButtons) 
			{
				uuib.gameObject.SetActive(false);
			}
			
			return;
		}		

		// Check we don't have to refresh the data (NB: Can happen with multiple buildings)
		if( m_SquadronContainer.NumGarrisonedUnits() > 0 
			&& m_SquadronContainer.NumGarrisonedUnits() <= m_GarrisonButtons.Length 
			&& m_GarrisonButtons[m_SquadronContainer.NumGarrisonedUnits() - 1] != null
			&& m_GarrisonButtons[m_SquadronContainer.NumGarrisonedUnits() - 1].gameObject.activeInHierarchy
			&& (m_SquadronContainer.NumGarrisonedUnits() == m_GarrisonButtons.Length || !m_GarrisonButtons[m_SquadronContainer.NumGarrisonedUnits()].gameObject.activeInHierarchy))
			return;
		
		// Setup data accordingly
		int c = 0;
		// This runs only when the active buttons do not match the unit count: 2 units with buttons
		// 0–1 active and button 2 inactive skip it, and any other state rebinds every button from
		// scratch.
		foreach (Squadron it in m_GarrisonToTrack)
		{
			// Each delegate captures this local, so each button's handlers act on its own unit.
			Squadron thatDereferencedUnit = it;
			
			m_GarrisonButtons[c].SetSquadron(it, m_SquadronContainer.CanHeal(), (it.CurrentActionPoints > 0));
			// event must be cleaned before binding new ones.
			m_GarrisonButtons[c].ClearActionLists();
			EventDelegate.Add(m_GarrisonButtons[c].onUnitButtonClick, delegate() { ExitUnit(thatDereferencedUnit); });
			EventDelegate.Add(m_GarrisonButtons[c].onActionButtonClick, delegate() { HealUnit(thatDereferencedUnit); });
			m_GarrisonButtons[c].gameObject.SetActive(true);
			c++;
		}
		
		// Disable the rest
		for (int i = c; i < m_GarrisonButtons.Length; i++) 
		{
			m_GarrisonButtons[i].gameObject.SetActive(false);
		}
	}
	
	void ExitUnit (Squadron _Unit)
	{
		if (!m_ObjectExists) 
		{
			return;
		}
        m_SquadronContainer.ExitUnit(_Unit, false);
	}	
	
	void HealUnit (Squadron _Unit)
	{
		if (!m_ObjectExists || !m_SquadronContainer.CanHeal()) {
			return;
		}
		
		// After healing, every visible button linked to this unit is refreshed with the new heal
		// permission and action-point state.
		_Unit.HealSquadron ();
		
		foreach (UIUnitButton it in m_GarrisonButtons) 
		{
			if(it.gameObject.activeInHierarchy && it.LinkedUnit == _Unit)
				it.RefreshData(m_SquadronContainer.CanHeal(), (_Unit.CurrentActionPoints > 0));
		}
	}
}
