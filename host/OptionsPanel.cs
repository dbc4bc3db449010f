// The start program's options panel (main menu's C_Options) and the title splash's subtitles.
using UnityEngine;

public static partial class Prefabs
{
	/// <summary>
	/// Holders of sliders "Slider_" + key with -/+ buttons and of toggles "Toggle_" + key (UIToggleSprite
	/// showing their state), read by UIOptionsMenu; the mobile-only holder hides itself. Save applies.
	/// </summary>
	static void FillOptionsPanel(GameObject _Panel)
	{
		UIOptionsMenu options = _Panel.AddComponent<UIOptionsMenu>();
		GameObject sound = Make.Child(_Panel, "Sound");
		foreach (string key in new[] { SoundManager.MUSIC_VOLUME, SoundManager.SFX_VOLUME, SoundManager.INTERFACE_VOLUME })
		{
			UISlider slider = Make.Child<UISlider>(sound, "Slider_" + key);
			OptionValue shown = slider.gameObject.AddComponent<OptionValue>();
			shown.Label = Make.Label(slider.gameObject, "L_" + key);
			EventDelegate.Add(slider.onChange, shown.Show);
			StepButton(slider, "B_" + key + "Down", "-", -0.1f);
			StepButton(slider, "B_" + key + "Up", "+", 0.1f);
		}
		GameObject graphics = Make.Child(_Panel, "Graphics");
		foreach (string key in new[] { "Lighting", "SSAO", "AntiAliasing", "CenterOnSelection" })
			Toggle(graphics, key);
		Toggle(Make.Child(_Panel, "Mobile"), "Vibration");

		EventDelegate.Add(Make.Button(_Panel, "B_OptionsSave", "Save").onClick, options.ApplyOptions);
		EventDelegate.Add(Make.Button(_Panel, "B_OptionsRevert", "Revert").onClick, options.RevertOptions);
	}

	static void StepButton(UISlider _Slider, string _Name, string _Caption, float _Step)
	{
		OptionValue step = Make.Button(_Slider.gameObject, _Name, _Caption).gameObject.AddComponent<OptionValue>();
		step.Slider = _Slider;
		step.Step = _Step;
		EventDelegate.Add(step.GetComponent<UIButton>().onClick, step.Apply);
	}

	static void Toggle(GameObject _Holder, string _Key)
	{
		// Clicked as a button; its sprite swaps to "Check_Off" while off, its caption says on/off
		UIButton button = Make.Button(_Holder, "Toggle_" + _Key, "on");
		button.gameObject.AddComponent<UISprite>().spriteName = "Check";
		UIToggle toggle = button.gameObject.AddComponent<UIToggle>();
		toggle.value = true;
		OptionValue shown = button.gameObject.AddComponent<OptionValue>();
		shown.Label = button.GetComponentInChildren<UILabel>();
		EventDelegate.Add(toggle.onChange, button.gameObject.AddComponent<UIToggleSprite>().Toggle);
		EventDelegate.Add(toggle.onChange, shown.Show);
	}

	/// <summary>
	/// Subtitles over a splash: L_Default shows them unless their options line names L_Bottom,
	/// which slides in and out
	/// </summary>
	static void AddSubtitles(GameObject _Splash)
	{
		UISubtitles subtitles = Make.Child<UISubtitles>(_Splash, "Subtitles");
		subtitles.SubtitleFile = Resources.Load<TextAsset>("TitleSubtitles");
		Make.Label(subtitles.gameObject, "L_Default").gameObject.AddComponent<UILocalize>().gameObject.SetActive(false);
		GameObject bottom = Make.Label(subtitles.gameObject, "L_Bottom").gameObject;
		bottom.AddComponent<UILocalize>();
		SlideIn(bottom, new Vector3(0, -1000, 0), new Vector3(0, -250, 0));
	}
}

/// <summary>
/// Inspector wiring of the options panel: Show writes the slider's or toggle's value in Label;
/// Apply (on a -/+ button) steps Slider by Step
/// </summary>
public class OptionValue : MonoBehaviour
{
	public UILabel Label;
	public UISlider Slider;
	public float Step;

	void Start()
	{
		if (Label != null)
			Show();
	}

	public void Show()
	{
		UISlider slider = GetComponent<UISlider>();
		Label.text = slider != null ? slider.value.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) : GetComponent<UIToggle>().value ? "on" : "off";
	}

	public void Apply()
	{
		Slider.value += Step;
	}
}
