/*
 * Builds Resources paths from enum names and strings to load squadron and map-case prefabs. The
 * basic squadron loader may replace the requested country with the first country that has a
 * prefab. The date-aware loader then keeps that prefab only if it has already appeared, and walks
 * its chain of later skins. The case loaders only build a path and return whatever Resources.Load
 * yields, including null.
 */
using UnityEngine;

public static class PrefabsCreation
{
	// Squadron prefab loading method
	public static GameObject LoadSquadronPrefab(Squadron.eType _Type, ref Squadron.eCountry _Country)
	{
		
		GameObject squadronPrefab = null;
		int c = 0;
		// Movement types are tried in enum order, and for each one every country is tried,
		// starting from the requested one and wrapping modulo the country count; with 3 countries
		// and _Country 1 the order is 1, 2, 0, then 1 again before the next movement type.
		Squadron.eMovementType[] m = ((Squadron.eMovementType[])System.Enum.GetValues(typeof(Squadron.eMovementType)));
		int i = (int)_Country;
		int s = System.Enum.GetNames(typeof(Squadron.eCountry)).Length;
		do
		{
			i = (int)_Country;
			squadronPrefab =  Resources.Load<GameObject>("Prefabs/Squadrons/" + m[c] + "/" + _Type + "_" + _Country);
			if(squadronPrefab == null)
			{
				do
				{
					i = (i + 1) % s;
					squadronPrefab = Resources.Load<GameObject>("Prefabs/Squadrons/" + m[c] + "/" + _Type + "_" + (Squadron.eCountry)i);
				} while(i != (int)_Country && squadronPrefab == null);
			}
			c++;
		} while(c < m.Length && squadronPrefab == null);
		
		// The country is written back through ref so callers learn which one matched; when nothing
		// loads, i has wrapped back to the requested country, which is left unchanged.
		_Country = (Squadron.eCountry)i;
		return squadronPrefab;
	}
	
	public static GameObject LoadSquadronPrefab(Squadron.eType _Type, ref Squadron.eCountry _Country, int _CampaignMonth, int _CampaignYear)
	{
		System.DateTime campaignDate = new System.DateTime(_CampaignYear, _CampaignMonth, 2); // Prevent timezones reset dates
		GameObject squadronPrefab =  PrefabsCreation.LoadSquadronPrefab(_Type, ref _Country);
		if (squadronPrefab != null)
		{
			
			Squadron defaultSquad = squadronPrefab.GetComponent<Squadron>();
			
			if(defaultSquad == null)
			{
				Debug.LogError("Squadron prefab loaded for squadron type " + _Type + " from country " + _Country + " without a Squadron component.");
				return null;
			}
			
			System.DateTime appearingDate = new System.DateTime(defaultSquad.Informations.AppearingYear, defaultSquad.Informations.AppearingMonth, 1);
			// Appearance dates use day 1 and the campaign date uses day 2, so a unit appearing in
			// the campaign month passes, since May 1 is earlier than May 2. A unit not yet
			// available yields null.
			if(appearingDate.CompareTo(campaignDate) < 0)
			{
				Squadron.Skin thatSkin = defaultSquad.NextSkin;
				
				// Each skin that is already available replaces the prefab, and the next link is
				// read from that skin's own Squadron; the first skin not yet available ends the
				// walk.
				while( thatSkin != null && thatSkin.SkinPrefab != null )
				{
					System.DateTime skinDate = new System.DateTime(thatSkin.AppearingYear, thatSkin.AppearingMonth, 1);
					if(skinDate.CompareTo(campaignDate) < 0)
					{
						squadronPrefab = thatSkin.SkinPrefab;
						Debug.Log ("Squadron prefab loaded for squadron type " + _Type + " from country " + _Country + " will used next skin " + squadronPrefab.name + " from " + skinDate);
						defaultSquad = squadronPrefab.GetComponent<Squadron>();
						
						if(defaultSquad == null)
						{
							Debug.LogError("Squadron prefab loaded for squadron type " + _Type + " from country " + _Country + " without a Squadron component.");
							return null;
						}
						thatSkin = defaultSquad.NextSkin;
					}
					else thatSkin = null;
				}
			}
			else
			{
				squadronPrefab = null;
			}
			return squadronPrefab;
			
		}
		else
		{
			Debug.LogWarning("Squadron " + _Type + "_" + _Country + " couldn't be created!!!");
			return null;
		}
		
	}
	
	public static GameObject LoadCasePrefab(Case.eType _BaseType, string _Season, int _Skin)
	{
		return Resources.Load<GameObject>("Prefabs/Cases/" + _BaseType + "/" + _BaseType + "-" + _Season + "-" + _Skin);
	}
	
	public static GameObject LoadCasePrefab(Case.eType _BaseType, string _SpecialType, string _Season, int _Skin)
	{
		return Resources.Load<GameObject>("Prefabs/Cases/" + _BaseType + "/" + _SpecialType + "/" + _SpecialType + "-" + _Season + "-" + _Skin);
	}
}
