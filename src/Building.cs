/*
 * Models a map building that holds a garrison of squadrons, takes damage and repairs, changes
 * owner, and produces units. Awake registers the building with BuildingsManager and fills the
 * garrison from BaseGarrison through SquadronsManager. The private m_Garrisons list is shared by
 * every garrison method, by enumeration and by Capture. Capture takes the building out of
 * BuildingsManager, awards score, switches owner, rebuilds each garrisoned squadron for the new
 * country, then registers the building again. Load restores owner and strength from a save and
 * re-files the building only if its owner changed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Building : MonoBehaviour, ISaveInfo< BuildingSave >, IGarrison, IEnumerable<Squadron >
{
	public enum eType
	{
		Undefined,
		Headquarters,
		Factory,
		Arsenal,
		City,
	}
	
	[System.Serializable]
	public class BuildingInformations
	{
		public eType Type;
		public bool CanProduceUnits;
		/// <summary>
		/// Designer-set values shared by every building of a kind; instance values such as owner
		/// and income live in BuildingInstanceInformations.
		/// </summary>
		public string Name = "Unnamed building";
		public string Description = "<no given description>";
		public int Strength = 6;
		public int Armor = 5;
		public int MaxGarrison = 6;

		public int PointsWhenTaken = 50;
	}

	[System.Serializable]
	public class BuildingInstanceInformations
	{
		[System.Serializable]
		public class BuildingGarrison
		{
			public Squadron.eType SquadronType;
			public int NumSquadrons;
		}
		
		public int IncomePerTurn;

		public bool IsOwned;
		public Squadron.eCountry Owner;
		public BuildingGarrison[] BaseGarrison;
	}

	[System.Serializable]
	public class Sound
	{
		public FMODAsset Selection;
		public FMODAsset Capture;
	}

	/// <summary>
	/// Not read by any method here; Repair takes its amount from the caller.
	/// </summary>
	public const int REPAIR_VALUE = 1;

	public BuildingInformations	Informations;
	public BuildingInstanceInformations InstInformations;

	public Sound	Sounds;

	List<Squadron> m_Garrisons = new List<Squadron>();

	public int		CurrentStrength { get; private set; }

	public bool		IsAlive { get { return CurrentStrength > 0; } }
	/// <summary>
	/// True whenever strength is below the designed maximum, for example 4 of 6.
	/// </summary>
	public bool		IsHurt { get { return CurrentStrength != Informations.Strength; } }
	
	/// <summary>
	/// For example, MaxGarrison 6 with 4 squadrons gives 2 slots.
	/// </summary>
	public int		RemainingGarrisonSlots{ get { return Informations.MaxGarrison - m_Garrisons.Count; } }
	public bool		IsFull { get { return m_Garrisons.Count >= Informations.MaxGarrison; } }

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
	public IEnumerator< Squadron > GetEnumerator() { return m_Garrisons.GetEnumerator(); }

	void Awake()
	{
		// Strength must be set before any damage or repair, since both work from CurrentStrength.
		CurrentStrength = Informations.Strength;

		BuildingsManager.Instance.AddBuilding( this );

		foreach( var garrison in InstInformations.BaseGarrison )
		{
			for( int k = 0; k < garrison.NumSquadrons; k++ )
			{
				// Squadrons beyond MaxGarrison are skipped rather than created, so a BaseGarrison
				// asking for 8 in a 6-slot building yields 6.
				if( IsFull )
					continue;
				
				GameObject squadron = SquadronsManager.Instance.CreateSquadron( garrison.SquadronType, InstInformations.Owner );
				
				if( squadron != null )
				{
					Squadron sqdr = squadron.GetComponent<Squadron>( );
					sqdr.Informations.Country = InstInformations.Owner;

					// The suffix is the count before the add, so the third squadron becomes
					// Type_Country_2.
					squadron.name = sqdr.Informations.Type + "_" + sqdr.Informations.Country + "_" + m_Garrisons.Count;

					m_Garrisons.Add( sqdr );
				}
				else
				{
					Debug.LogWarning( "Can't create base squadron " + garrison.SquadronType + "!!!" );
				}
			}
		}
	}

	public void CopyFrom( Building _Other )
	{
		InstInformations.IncomePerTurn = _Other.InstInformations.IncomePerTurn;

		InstInformations.IsOwned = _Other.InstInformations.IsOwned;
		InstInformations.Owner = _Other.InstInformations.Owner;

		// An empty source leaves this building's own BaseGarrison untouched; otherwise each entry
		// is copied into a new object so the two buildings share no entries.
		if( _Other.InstInformations.BaseGarrison.Length > 0 )
		{
			InstInformations.BaseGarrison = new BuildingInstanceInformations.BuildingGarrison[ _Other.InstInformations.BaseGarrison.Length ];
			
			for( int k = 0; k < InstInformations.BaseGarrison.Length; k++ )
			{
				InstInformations.BaseGarrison[k] = new BuildingInstanceInformations.BuildingGarrison( );
				InstInformations.BaseGarrison[k].SquadronType = _Other.InstInformations.BaseGarrison[k].SquadronType;
				InstInformations.BaseGarrison[k].NumSquadrons = _Other.InstInformations.BaseGarrison[k].NumSquadrons;
			}
		}
	}

	public void Load( BuildingSave _BuildingSave )
	{
		// A building taken since the map began is filed again under its saved owner, with its income, as Capture does
		bool tTaken = InstInformations.IsOwned != _BuildingSave.IsOwned || InstInformations.Owner != _BuildingSave.Owner;
		if( tTaken )
			BuildingsManager.Instance.RemoveBuilding( this );
		InstInformations.IsOwned = _BuildingSave.IsOwned;
		InstInformations.Owner = _BuildingSave.Owner;
		CurrentStrength = _BuildingSave.Strength;
		if( tTaken )
			BuildingsManager.Instance.AddBuilding( this );

		m_Garrisons.Clear( );
	}

	public void SetupDefense( int _FinalOpponentAttack, int _FinalThisDefense )
	{
		// Example: attack 12, defense 4, Armor 5 gives totalHit 8 and a loss of 1 + 8 / 5 = 2, so
		// strength 6 drops to 4; any positive hit costs at least 1.
		int totalHit = _FinalOpponentAttack - _FinalThisDefense;
		if( totalHit > 0 )
		{
			CurrentStrength -= 1 + totalHit / Informations.Armor;
		}

		// Strength is floored at 0 and the building's income is dropped through BuildingsManager
		// once it falls.
		if( CurrentStrength <= 0 )
		{
			CurrentStrength = 0;
			
			BuildingsManager.Instance.RemoveIncome( this );

			Debug.Log( name + " just died!!!" );
		}
	}

	public void Repair( int _ToRepair )
	{
		CurrentStrength += _ToRepair;

		// Example: strength 4 repaired by 5 caps at the designed 6.
		if( CurrentStrength > Informations.Strength )
			CurrentStrength = Informations.Strength;
	}

	public void Select( )
	{
		SoundManager.Instance.PlayOneShotSFX( Sounds.Selection, transform.position );
	}

	public void Capture( Squadron _NewOwner )
	{
		// Capturing a building one's own country already owns does nothing, so no score is awarded
		// twice.
		if( InstInformations.IsOwned && InstInformations.Owner == _NewOwner.Informations.Country )
			return;
		
		// The building is taken out of BuildingsManager before its owner changes and added back at
		// the end, so the manager files it under the new owner.
		BuildingsManager.Instance.RemoveBuilding( this );

		if( Informations.Type == Building.eType.Headquarters )
		{
			GameManager.Instance.CurrentPlayer.ChangeScore( Informations.PointsWhenTaken );
		}
		else
		{
			// Example: PointsWhenTaken 50 with garrisoned squadrons costing 10 and 15 gives 75 to
			// the current player and -75 to the opponent; a Headquarters only adds its base points
			// to the current player.
			int score = Informations.PointsWhenTaken;

			foreach( var squadron in m_Garrisons )
			{
				score += squadron.Skills.Cost;
			}

			GameManager.Instance.CurrentPlayer.ChangeScore( score );
			GameManager.Instance.OpponentPlayer.ChangeScore( -score );
		}

		InstInformations.IsOwned = true;
		InstInformations.Owner = _NewOwner.Informations.Country;
		CurrentStrength = Informations.Strength;

		BuildingsManager.Instance.AddIncome( this );

		// The old list is swapped out first so the loop can walk it while the new list fills; each
		// old squadron is unregistered and destroyed even if its replacement could not be made.
		List< Squadron > oldGarrison = m_Garrisons;
		m_Garrisons = new List<Squadron>( ); 
		foreach( Squadron old in oldGarrison )
		{
			GameObject squadron = SquadronsManager.Instance.CreateSquadron( old.Informations.Type, InstInformations.Owner );
			
			if( squadron != null )
			{
				Squadron newSqd = squadron.GetComponent<Squadron>( );
				newSqd.CopyFrom( old );

				squadron.name = newSqd.Informations.Type + "_" + newSqd.Informations.Country + "_" + m_Garrisons.Count;

				m_Garrisons.Add( newSqd );
			}
			else
			{
				Debug.LogWarning( "Can't change ownership for squadron " + old + "!!!" );
			}

			SquadronsManager.Instance.RemoveSquadron( old );

			GameObject.Destroy( old.gameObject );
		}
		oldGarrison.Clear( );

		SoundManager.Instance.PlayOneShotSFX( Sounds.Capture, transform.position );

		BuildingsManager.Instance.AddBuilding( this );
	}

	public bool CanGarrisonUnit( Squadron _Unit )
	{
		return !m_Garrisons.Contains( _Unit ) && !IsFull;
	}

	public bool GarrisonUnit( Squadron _Unit )
	{
		// CanGarrisonUnit is checked first so the squadron is never asked to garrison into a
		// building that would refuse it; the list changes only if both agree.
		if( CanGarrisonUnit( _Unit ) && _Unit.Garrison( this ) )
		{
			m_Garrisons.Add( _Unit );

			Debug.Log( "Garrison unit " + _Unit + " contains " + m_Garrisons.Contains( _Unit ) );
			
			return true;
		}

		return false;
	}

	public bool ExitUnit( Squadron _Unit, bool _IsAI )
	{
		// A squadron with no action points left cannot leave, so one produced this turn with its
		// points cleared stays inside.
		if( m_Garrisons.Contains( _Unit ) && _Unit.CurrentActionPoints > 0 )
		{
			Case ourBuilding = GetComponent<Case>( );

			m_Garrisons.Remove( _Unit );
			_Unit.LeaveGarrison( this );
			// The squadron is placed on the Case component of this same GameObject; only a human
			// player's exit moves the cursor into move mode on that case.
			_Unit.LinkCase( ourBuilding, true, false );

			Debug.Log( "Exit unit " + _Unit + " contains " + m_Garrisons.Contains( _Unit ) );
			
			if( !_IsAI )
				CursorSelection.Instance.SelectCase< CursorStateMove >( ourBuilding, _Unit );

			return true;
		}

		return false;
	}

	public bool ProduceUnit( Squadron.eType _UnitType )
	{
		// Production also requires that the player whose turn it is owns this building.
		if( !CanProduce( ) || GameManager.Instance.CurrentPlayer.Side != InstInformations.Owner )
			return false;

		GameObject unitPrefab = BuildingsManager.Instance.GetUnitTypePrefab( _UnitType, InstInformations.Owner );
		if( unitPrefab == null )
			return false;

		Squadron SquadronComponent = unitPrefab.GetComponent<Squadron>();
		if( SquadronComponent == null )
		{
			Debug.LogError( "Squadron prefab loaded without a Squadron Component?!\nType requested: " + _UnitType + "\nCountry: " + InstInformations.Owner );
			return false;
		}

		// Cost is read from the prefab before anything is created, and resources are charged only
		// after the squadron exists.
		if( SquadronComponent.Skills.Cost > GameManager.Instance.CurrentPlayer.Resources )
			return false;

		GameObject unit = SquadronsManager.Instance.CreateSquadron( unitPrefab, InstInformations.Owner );
		SquadronComponent = unit.GetComponent< Squadron >( );
		SquadronComponent.ClearActionPoints();
		unit.name = SquadronComponent.Informations.Type + "_" + SquadronComponent.Informations.Country + "_" + m_Garrisons.Count;

		GameManager.Instance.CurrentPlayer.ChangeResources( -SquadronComponent.Skills.Cost );
		m_Garrisons.Add( SquadronComponent );
		Debug.Log( "Unit " + SquadronComponent + " was produced!" );
		return true;
	}

	public bool CanHeal( )
	{
		return true;
	}

	public bool CanProduce( )
	{
		// Producing requires a live, owned building of a producing type with a free garrison slot.
		return IsAlive && InstInformations.IsOwned && Informations.CanProduceUnits && !IsFull;
	}
	
	public int NumGarrisonedUnits( )
	{
		return m_Garrisons.Count;
	}

	public Squadron.eCountry GetCountry( )
	{
		return InstInformations.Owner;
	}
}
