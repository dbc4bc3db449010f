/*
 * Checks the options panel through the host's scripts. Changes stay pending until leaving the
 * panel asks whether to save them. Yes writes them to PlayerPrefs and applies the music volume to
 * the playing event, while No discards them. MusicVolume reads the main menu music's volume and
 * fails unless exactly one such instance plays. The first test restarts on the same data folder to
 * show that the saved values are read back.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Job 21: the main menu's options panel, saved in PlayerPrefs and applied
public class OptionsTests
{
	const string OPEN = "wait 7\nclick B_Options\nwait 0.5\n";

	static float MusicVolume()
	{
		return FMOD_StudioSystem.instance.Playing.Single(e => e.Path == "event:/MUSIC/MainMenu").Volume;
	}

	[Fact]
	public void ChangesAskOnLeavingThenYesSavesAppliesAndKeepsThemAfterARestart()
	{
		string data = TestHost.Start();
		string asked = TestHost.Run(OPEN + "click B_MusicDown\nclick Toggle_Lighting\nclick B_Credits\nwait 0.5\nscreen");
		Assert.EndsWith("[Popup]\n  L_Text: POPUP_OPTIONS_CHANGED\n  button B_Validate \"Yes\"\n  button B_Cancel \"No\"\n", asked);
		// Nothing applies before the answer: the music still plays at 1.0.
		Assert.Equal(1.0f, MusicVolume());

		// The first Validate answers the changes popup and the second closes the saving popup,
		// after which the Credits panel asked for earlier opens.
		string saved = TestHost.Run("click B_Validate\nwait 1.5\nscreen\nclick B_Validate\nwait 0.5\nscreen");
		Assert.Contains("L_Text: POPUP_SAVING_SUCCESS", saved);
		Assert.Contains("L_Title: Credits", saved);
		// One step down took the music from 1.0 to 0.9; the lighting toggle went from 1 to 0.
		Assert.Equal((0.9f, 0), (PlayerPrefs.GetFloat("Music"), PlayerPrefs.GetInt("Lighting")));
		Assert.Equal(0.9f, MusicVolume());

		TestHost.Start(data);
		string again = TestHost.Run(OPEN + "screen");
		Assert.Contains("L_Music: 0.9", again);
		Assert.Contains("button Toggle_Lighting \"off\"", again);
		Assert.Equal(0.9f, MusicVolume());
	}

	[Fact]
	public void MissingKeysGetTheirDefaultsAndMobileOnlyOptionsAreHidden()
	{
		TestHost.Start();
		string screen = TestHost.Run(OPEN + "screen");
		// Opening the panel stored the defaults for the missing keys: music 1.0, lighting on, SSAO
		// off.
		Assert.Equal((1.0f, 1, 0), (PlayerPrefs.GetFloat("Music"), PlayerPrefs.GetInt("Lighting"), PlayerPrefs.GetInt("SSAO")));
		Assert.Contains("button Toggle_SSAO \"off\"", screen);
		Assert.Equal("Check_Off", HostGame.FindActive("Toggle_SSAO").GetComponent<UISprite>().spriteName);
		Assert.False(PlayerPrefs.HasKey("Vibration"));
		Assert.Null(HostGame.FindActive("Mobile"));
	}

	[Fact]
	public void NoRevertsTheChangesAndLeaves()
	{
		TestHost.Start();
		string screen = TestHost.Run(OPEN + "click B_SFXDown\nclick Toggle_SSAO\nclick B_Load\nwait 0.5\nclick B_Cancel\nwait 0.5\nscreen\nclick B_Options\nwait 0.5\nscreen");
		Assert.Contains("L_Title: Load", screen);
		Assert.Contains("L_SFX: 1.0", screen);
		Assert.Contains("button Toggle_SSAO \"off\"", screen);
		Assert.Equal(1.0f, PlayerPrefs.GetFloat("SFX"));
		// With the changes discarded, leaving the panel again asks nothing.
		Assert.DoesNotContain("[Popup]", TestHost.Run("click B_Credits\nwait 0.5\nscreen"));
	}
}
