// The start program's map prefabs: maps with their cases, buildings and units, the unit, case and
// particle prefabs, and the map cameras.
using UnityEngine;

public static partial class Prefabs
{
	static void RegisterMaps()
	{
	}
}
