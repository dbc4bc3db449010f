// The start program's `screen` command: what a player would see, as text.
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public static class HostScreen
{
	public static string Print()
	{
		StringBuilder text = new StringBuilder();
		foreach (UIRoot root in UIRoot.list)
		{
			foreach (Transform menu in root.transform)
			{
				// The UI camera under each root is not a menu.
				if (menu.gameObject.activeInHierarchy && menu.GetComponent<Camera>() == null)
					PrintMenu(text, menu);
			}
		}

		if (GameManager.Exists && Map.Exists)
		{
			foreach (Squadron squadron in Object.FindObjectsOfType<Squadron>())
				PrintSquadron(text, squadron, "unit");
			foreach (Building building in Object.FindObjectsOfType<Building>())
			{
				text.AppendFormat(CultureInfo.InvariantCulture, "building {0} {1} {2} strength {3}/{4}{5}\n", building.name,
					building.InstInformations.IsOwned ? building.InstInformations.Owner.ToString() : "none",
					building.Informations.Type, building.CurrentStrength, building.Informations.Strength,
					building.NumGarrisonedUnits() > 0 ? " garrison " + building.NumGarrisonedUnits() : string.Empty);
				// Garrisoned squadrons print even while inactive; only top-level units skip
				// inactive ones.
				foreach (Squadron squadron in building)
					PrintSquadron(text, squadron, "  garrisoned");
			}
			PrintCases(text);
			foreach (Case trench in Map.Instance.GetComponentsInChildren<Case>().Where(c => c.Type == Case.eType.Trench))
				text.Append("trench ").Append(trench.name).Append("\n");
		}

		Camera camera = Camera.main;
		if (camera != null)
		{
			Vector3 position = camera.transform.position;
			text.AppendFormat(CultureInfo.InvariantCulture, "camera {0:0.00} {1:0.00} {2:0.00}", position.x, position.y, position.z);
			// The lights beside it and its image effects, as the options switch them
			foreach (Light light in camera.transform.parent != null ? camera.transform.parent.GetComponentsInChildren<Light>(true) : new Light[0])
				text.Append(" ").Append(light.name).Append(light.gameObject.activeSelf ? " on" : " off");
			foreach (Behaviour effect in new Behaviour[] { camera.GetComponent<SSAOEffect>(), camera.GetComponent<AntialiasingAsPostEffect>() })
			{
				if (effect != null)
					text.Append(" ").Append(effect.GetType().Name).Append(effect.enabled ? " on" : " off");
			}
			text.Append("\n");
		}
		return text.ToString();
	}

	private static void PrintSquadron(StringBuilder _Text, Squadron _Squadron, string _Kind)
	{
		// Only top-level units skip inactive objects; garrisoned and carried ones are printed even
		// when hidden.
		if (!_Squadron.gameObject.activeInHierarchy && _Kind == "unit")
			return;
		_Text.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} {3} case {4} strength {5}/{6} level {7} ap {8}/{9}\n", _Kind,
			_Squadron.Informations.Country, _Squadron.Informations.Type, _Squadron.name,
			_Squadron.LinkedCase != null ? _Squadron.LinkedCase.name : "-",
			_Squadron.CurrentStrength, _Squadron.Skills.Strength, _Squadron.Level,
			_Squadron.CurrentActionPoints, _Squadron.TotalActionPoints);
		if (_Kind == "unit")
			_Text.AppendFormat(CultureInfo.InvariantCulture, "  facing {0:0}\n", _Squadron.transform.localEulerAngles.y);
		// Carried units of carried units print with the same indent.
		foreach (Squadron carried in _Squadron)
			PrintSquadron(_Text, carried, "  carried");
	}

	/// <summary>
	/// The highlighted cases by highlight (side colours, move, attack), then the selected ones
	/// </summary>
	private static void PrintCases(StringBuilder _Text)
	{
		// Sorting by the case name keeps the printout in a fixed order. Ordinal order puts "10.0"
		// before "2.0".
		var shown = Map.Instance.GetComponentsInChildren<CaseSelection>(false).OrderBy(s => s.transform.parent.name, System.StringComparer.Ordinal)
			.GroupBy(s => s.name.StartsWith("Selection") ? "selected" : s.GetComponent<Renderer>().material.name);
		foreach (var group in shown.OrderBy(g => g.Key, System.StringComparer.Ordinal))
			_Text.Append("cases ").Append(group.Key).Append(":").Append(string.Concat(group.Select(s => " " + s.transform.parent.name.Split('_')[0]))).Append("\n");
	}

	private static bool InButton(Transform _Item, Transform _Menu)
	{
		// The walk stops at the menu, so a button above the menu does not hide the menu's own
		// labels.
		for (Transform t = _Item; t != null && t != _Menu; t = t.parent)
		{
			if (t.GetComponent<UIButton>() != null)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Whether the UI object lies on the screen: tweens move hidden panels and widgets out of it
	/// </summary>
	public static bool OnScreen(Transform _Item)
	{
		Vector3 position = _Item.position;
		// Measured from the screen centre: on a 1920 by 1080 screen an object is on screen while
		// |x| is at most 960 and |y| at most 540.
		return Mathf.Abs(position.x) <= Screen.width / 2 && Mathf.Abs(position.y) <= Screen.height / 2;
	}

	/// <summary>
	/// A menu with the text of its active labels and its active buttons
	/// </summary>
	private static void PrintMenu(StringBuilder _Text, Transform _Menu)
	{
		_Text.Append("[").Append(_Menu.name).Append("]\n");
		foreach (UILabel label in _Menu.GetComponentsInChildren<UILabel>(false))
		{
			// Labels inside buttons are printed on their button's line instead. Line breaks become
			// " / " so each label stays on one line.
			if (!string.IsNullOrEmpty(label.text) && !InButton(label.transform, _Menu) && OnScreen(label.transform))
				_Text.Append("  ").Append(label.name).Append(": ").Append(label.text.Replace("\n", " / ")).Append("\n");
		}
		foreach (UIButton button in _Menu.GetComponentsInChildren<UIButton>(false))
		{
			if (!OnScreen(button.transform))
				continue;
			UILabel label = button.GetComponentInChildren<UILabel>();
			_Text.Append("  button ").Append(button.name);
			if (label != null && !string.IsNullOrEmpty(label.text))
				_Text.Append(" \"").Append(label.text).Append("\"");
			if (!button.isEnabled)
				_Text.Append(" (disabled)");
			_Text.Append("\n");
			// A button's info block (a save slot's map, date, turn and players; a map's number) and its stars
			Transform infos = button.transform.Find("C_Infos") ?? button.transform.Find("C_Content");
			foreach (UILabel info in infos != null ? infos.GetComponentsInChildren<UILabel>(false) : new UILabel[0])
			{
				// The caption is already on the button's line.
				if (info != label)
					_Text.Append("    ").Append(info.name).Append(": ").Append(info.text).Append("\n");
			}
			foreach (UICounterSprite counter in button.GetComponentsInChildren<UICounterSprite>(false))
				_Text.Append("    ").Append(counter.name).Append(": ").Append(counter.GetComponentsInChildren<UIToggleSprite>().Count(s => s.CurrentState)).Append(" on\n");
		}
		foreach (UISlider slider in _Menu.GetComponentsInChildren<UISlider>(false).Where(s => OnScreen(s.transform)))
			_Text.AppendFormat(CultureInfo.InvariantCulture, "  slider {0}: {1:0.00}\n", slider.name, slider.value);
		// The score screens' result and stars are sprites
		if (_Menu.GetComponent<UICampaignScore>() != null || _Menu.GetComponent<UIMultiplayerScore>() != null)
		{
			foreach (UISprite sprite in _Menu.GetComponentsInChildren<UISprite>(false).Where(s => OnScreen(s.transform)))
				_Text.Append("  sprite ").Append(sprite.name).Append(": ").Append(sprite.spriteName).Append("\n");
		}
	}
}
