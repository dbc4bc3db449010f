// The start program's campaign panel of the main menu: a button per country and the map list.
using UnityEngine;

public static partial class Prefabs
{
	static void FillCampaignPanel(GameObject _Panel)
	{
	}
}
