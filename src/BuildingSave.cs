using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class is used to persnt some info saved about a building.
/// </summary>
[System.Serializable]
public class BuildingSave {

	string 			m_Name;
	bool			m_IsOwned;
	Squadron.eCountry	m_Owner;
	int				m_Strength;

	// Are there some squadron inside the building?
	[SerializeField]
	List<SquadronSave>	m_Garrisons;


	#region accessors

	public string Name {
		get { return m_Name; }
	}

	public bool IsOwned {
		get { return m_IsOwned; }
	}

	public Squadron.eCountry Owner {
		get { return m_Owner; }
	}

	public int Strength {
		get { return m_Strength; }
	}

	#endregion	

	/// <summary>
	/// The garrison list is rebuilt on each save, so saving twice never appends duplicates; a
	/// building with no squadrons stores an empty list.
	/// </summary>
	public void 	Save(Building _From)
	{
		m_Name 		= _From.name;
		m_IsOwned = _From.InstInformations.IsOwned;
		m_Owner 	= _From.InstInformations.Owner;
		m_Strength = _From.CurrentStrength;

		// Saving garrisonned units (if any)
		m_Garrisons = new List<SquadronSave>();

		foreach (Squadron squad in _From)
		{
			SquadronSave save = new SquadronSave();
			save.Save(squad);
			m_Garrisons.Add(save);
		}
	}

	public void 	Load(Building _AssociatedBuilding , Squadron[] _AllSquadron)
	{
		Debug.Log("Loading "+Name);
		// Loading building state.
		_AssociatedBuilding.Load(this);

		if (m_Garrisons.Count > 0)
			Debug.Log("Loading Garrison");

		// First load existing squadron.
		foreach(SquadronSave squad in m_Garrisons)
		{
			foreach (Squadron inst in _AllSquadron)
			{
				// Matched by name, as instances may differ from one run to another.
				if (squad.Name == inst.name)
				{
					squad.Load(inst, _AllSquadron);
					_AssociatedBuilding.GarrisonUnit(inst);
				}
			}
		}


		// Create squadron that has not been loaded.
		foreach(SquadronSave squad in m_Garrisons)
		{
			if (squad.Loaded == false)
			{
				Debug.Log("Custom creation for "+squad.Name+ " needed.");

				GameObject go = SquadronsManager.Instance.CreateSquadron(squad.Type,squad.Country);
				if (go != null)
				{
					Squadron inst = go.GetComponent<Squadron>();
					squad.Load(inst,_AllSquadron);
					_AssociatedBuilding.GarrisonUnit(inst);
				}else
				{
					// The squadron is skipped, so the building ends up with fewer garrisoned units
					// than were saved.
					Debug.LogWarning("Loading of squadron "+squad.Name+" failed!");
				}
			}
		}
	}
		

	public string	Display()
	{
		string result = "Building "+m_Name+" Owned ? "+m_IsOwned+" of "+m_Owner;
		result += "\nStrength "+m_Strength;

		if (m_Garrisons.Count > 0)
		{
			result += "\n\n*** Garrisonned Squadrons Infos";
			foreach(SquadronSave save in m_Garrisons)
			{
				result += "\n*********\n";
				result += save.Display();
			}
		}

		return result;
	}
}
