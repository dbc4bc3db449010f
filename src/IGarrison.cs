/*
 * Contract for a place that can hold, release and produce Squadron units and report its owning
 * country.
 */
using UnityEngine;

public interface IGarrison
{
	bool CanHeal();
	
	bool CanProduce();
	
	int NumGarrisonedUnits();
	
	bool CanGarrisonUnit( Squadron _Unit );
	
	bool GarrisonUnit( Squadron _Unit );
	
	bool ExitUnit( Squadron _Unit, bool _isAI = false );

	bool ProduceUnit(Squadron.eType _type);
	
	Squadron.eCountry GetCountry();
}
