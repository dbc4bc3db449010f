// The start program's campaign panel of the main menu: a button per country and the map list.
using UnityEngine;

public static partial class Prefabs
{
	/// <summary>
	/// A button per country opens that country's map list (UIMapScrollView over a UITable) and closes the others
	/// </summary>
	public static void FillCampaignPanel(GameObject _Panel)
	{
		System.Array countries = System.Enum.GetValues(typeof(Squadron.eCountry));
		PlayTweenOnEnable[] lists = new PlayTweenOnEnable[countries.Length];
		foreach (Squadron.eCountry country in countries)
		{
			GameObject list = Make.Child(_Panel, "C_" + country);
			list.AddComponent<UIScrollView>();
			list.AddComponent<UIMapScrollView>().CampaignCountry = country;
			Make.Child<UITable>(list, "Table");
			lists[(int)country] = list.AddComponent<PlayTweenOnEnable>();
		}
		foreach (Squadron.eCountry country in countries)
		{
			UIButton button = Make.Button(_Panel, "B_Campaign_" + country, "MENU_CAMPAIGN_" + country);
			foreach (PlayTweenOnEnable list in lists)
				EventDelegate.Add(button.onClick, list == lists[(int)country] ? (EventDelegate.Callback)list.Enable : list.Disable);
		}
	}
}
