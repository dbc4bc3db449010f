// The start program's campaign panel of the main menu: a button per country and the map list.
using UnityEngine;

public static partial class Prefabs
{
	/// <summary>
	/// A button per country opens that country's map list (UIMapScrollView over a UITable) and closes the others
	/// </summary>
	public static void FillCampaignPanel(GameObject _Panel)
	{
		Squadron.eCountry[] countries = (Squadron.eCountry[])System.Enum.GetValues(typeof(Squadron.eCountry));
		UIButton[] buttons = System.Array.ConvertAll(countries, c => Make.Button(_Panel, "B_Campaign_" + c, "MENU_CAMPAIGN_" + c));
		PlayTweenOnEnable[] lists = System.Array.ConvertAll(countries, c =>
		{
			GameObject list = Make.Child(_Panel, "C_" + c);
			list.AddComponent<UIScrollView>();
			list.AddComponent<UIMapScrollView>().CampaignCountry = c;
			Make.Child<UITable>(list, "Table");
			return list.AddComponent<PlayTweenOnEnable>();
		});
		for (int i = 0; i < buttons.Length; ++i)
		{
			foreach (PlayTweenOnEnable list in lists)
				EventDelegate.Add(buttons[i].onClick, list == lists[i] ? (EventDelegate.Callback)list.Enable : list.Disable);
		}
	}
}
