/*
 * Serializable snapshot of one squadron: identity, position, rotation, strength, experience,
 * level, action state and, recursively, saves of the units it holds. Load applies the data through
 * the squadron's own Load and marks itself Loaded. It then restores each held unit by name among
 * all squadrons and garrisons it, creating a new squadron for any held save left unmatched.
 * GameSave uses the Loaded flag to find saves that still need a squadron created, and EndLoad
 * clears it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SquadronSave
{
	private string m_Name;
	private Squadron.eType m_Type;
	private Squadron.eCountry m_Country;
	
	/// <summary>
	/// Stored as plain floats rather than Vector3 or Quaternion, because SaveHelper's binder
	/// accepts only core library and game types and these Unity types are neither.
	/// </summary>
	private float m_PositionX = 0.0f;
	private float m_PositionY = 0.0f;
	private float m_PositionZ = 0.0f;
	
	private float m_RotationX = 0.0f;
	private float m_RotationY = 0.0f;
	private float m_RotationZ = 0.0f;
	private float m_RotationW = 0.0f;
	
	private int m_Strength;
	private int m_XP = 0;
    private int m_Level;

	private int m_CurrentActionPoints = 0;
	private Squadron.eActionDone m_LastActionDone;
	private int m_NumAttacksDone = 0;

	/// <summary>
	/// Null until Save runs; Load and Display iterate it, so both need a saved or deserialized
	/// instance.
	/// </summary>
	[SerializeField]
	private List<SquadronSave> m_InsideSquadrons = null;
	
	public SquadronSave ()
	{
	}

	public string Name { get{return m_Name;} }
	public Squadron.eType Type {get{return m_Type;} }
	public Squadron.eCountry Country {get{return m_Country;} }
	public Vector3 Position { get{return new Vector3(m_PositionX, m_PositionY, m_PositionZ);} }
	public Quaternion Rotation { get{return new Quaternion(m_RotationX, m_RotationY, m_RotationZ, m_RotationW);} }
	public int Strength { get{return m_Strength;} }
	public int XP { get{return m_XP;} }
    public int Level { get{return m_Level;} }

	
	public int CurrentActionPoints { get{return m_CurrentActionPoints;} }
	public Squadron.eActionDone LastActionDone { get{return m_LastActionDone;} }
	public int NumAttacksDone { get{return m_NumAttacksDone;} }

	public bool Loaded { get; private set; }

		// Behaviour
	public void Save(Squadron _From)
	{
		m_Name = _From.name;
		m_Type = _From.Informations.Type;
		m_Country = _From.Informations.Country;

		// A squadron with no LinkedCase keeps the zero position and the all-zero rotation; a placed one
		// keeps its case's position and its own facing.
		if (_From.LinkedCase != null)
		{
			m_PositionX = _From.LinkedCase.transform.position.x;
			m_PositionY = _From.LinkedCase.transform.position.y;
			m_PositionZ = _From.LinkedCase.transform.position.z;
			
			m_RotationX = _From.transform.rotation.x;
			m_RotationY = _From.transform.rotation.y;
			m_RotationZ = _From.transform.rotation.z;
			m_RotationW = _From.transform.rotation.w;
		}

		m_Strength = _From.CurrentStrength;
		m_XP = _From.XP;
        m_Level = _From.Level;

		m_CurrentActionPoints = _From.CurrentActionPoints;
		m_LastActionDone = _From.LastActionDone;
		m_NumAttacksDone = _From.NumAttacksDone;

			// Garrisonned Squadrons
			m_InsideSquadrons = new List<SquadronSave>();
		// Enumerating the squadron yields its held units, and each gets its own nested save, so
		// nesting is saved to any depth.
		foreach (Squadron tUnit in _From)
		{
			SquadronSave tSave = new SquadronSave(); 
			
			tSave.Save(tUnit);
			m_InsideSquadrons.Add(tSave);
		}
	}

	public void Load(Squadron _AssociatedSquadron, Squadron[] _AllSquadron)
	{
		Debug.Log("Loading " + Name);

		// The squadron's own data is applied first; held units are restored and garrisoned
		// afterwards.
		_AssociatedSquadron.Load(this);
		Loaded = true;

		if (m_InsideSquadrons.Count > 0)
			Debug.Log("Loading Inside Squadrons");

		foreach (SquadronSave tSave in m_InsideSquadrons)
		{
			// Every squadron whose name matches is loaded from this save and garrisoned. A failed
			// garrison only logs a warning, and the unit stays loaded.
			foreach(Squadron tSquad in _AllSquadron)
			{
				if (tSave.Name == tSquad.name)
				{
					tSave.Load(tSquad, _AllSquadron);
						// add them
					if (!_AssociatedSquadron.GarrisonUnit(tSquad))
					{
						Debug.LogWarning("Couldn't add " + tSquad + " to " + _AssociatedSquadron + "!!!");
					}
				}
			}
		}

		// Second pass: nested saves that no name matched get a newly created squadron of the saved
		// type and country, which is loaded and garrisoned the same way.
		foreach (SquadronSave tSave in m_InsideSquadrons)
		{
			if (!tSave.Loaded)
			{
				Debug.Log("Custom creation for " + tSave.Name + " needed.");
				GameObject tGo = SquadronsManager.Instance.CreateSquadron(tSave.Type, tSave.Country);
				
				if (tGo != null)
				{
					Squadron tSquad = tGo.GetComponent<Squadron>();
					tSave.Load(tSquad, _AllSquadron);
					
						// add them
					if (!_AssociatedSquadron.GarrisonUnit(tSquad))
					{
						Debug.LogWarning("Couldn't add " + tSquad + " to " + _AssociatedSquadron + "!!!");
					}
				}
				else
				{
					Debug.LogWarning("Loading of squadron " + tSave.Name + " failed!");
				}
			}
		}
	}

	public void EndLoad()
	{
		// Resets only this save's flag; nested saves keep Loaded set.
		Loaded = false;
	}

	public string Display()
	{
		// Level and CurrentActionPoints are not included in this text.
		string tOutput = "Squadron " + m_Name + " " + m_Type + " of " + m_Country;
		tOutput += "\nPosition (" + m_PositionX + ", " + m_PositionY + ", " + m_PositionZ + ")";
		tOutput += "\nRotation (" + m_RotationX + ", " + m_RotationY + ", " + m_RotationZ + ", " + m_RotationW + ")";
		tOutput += "\nStrength " + m_Strength + ", XP " + m_XP + "";
		tOutput += "\nLastActionDone " + m_LastActionDone + ", NumAttacksDone " + m_NumAttacksDone;
		
		if (m_InsideSquadrons.Count > 0)
		{
			tOutput += "\n\n*** Transported Squadrons Infos";
			
			foreach (SquadronSave tSave in m_InsideSquadrons)
			{
				tOutput += "\n*********\n";
				tOutput += tSave.Display();
			}
		}

		return (tOutput);
	}
}
