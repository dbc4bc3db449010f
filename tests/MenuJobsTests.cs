/*
 * Drives the app through the test host's command scripts and checks three things: the screen dump,
 * the FMOD events playing, and what FMOD writes to the error stream. Each test starts the host
 * afresh, and a wait of about seven seconds brings it past the splashes to the main menu. Logged
 * swaps Console.Error for a buffer around a callback so that click sounds can be counted. Playing
 * lists the event paths live at that moment. The volume test starts twice on one data folder so
 * that saved PlayerPrefs are read at launch.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Jobs 1 (start the app), 2 (main menu navigation), 3 (quit), 26 (popups) and the sounds of issue 5
public class MenuJobsTests
{
	/// <summary>
	/// Paths of the event instances FMOD is playing now, compared as exact arrays, so any extra
	/// sound fails the test.
	/// </summary>
	static string[] Playing()
	{
		return FMOD_StudioSystem.instance.Playing.Select(e => e.Path).ToArray();
	}

	/// <summary>
	/// What FMOD's stand-in logged while the commands ran
	/// </summary>
	static string Logged(Action _Run)
	{
		// The previous writer is put back in finally, so an assertion thrown inside _Run does not
		// leave later output going into this buffer.
		TextWriter error = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try
		{
			_Run();
		}
		finally
		{
			Console.SetError(error);
		}
		// Read after the writer is restored, so it holds only what was written while _Run ran.
		return log.ToString();
	}

	[Fact]
	public void StartAppPlaysEachSplashThenTheMainMenuWithItsMusic()
	{
		TestHost.Start();
		string logo = TestHost.Run("wait 1\nscreen");
		Assert.Contains("L_Title: STUDIO_LOGO", logo);
		Assert.DoesNotContain("B_Skip", logo);
		Assert.Equal(new[] { "event:/VIDEOS/intro" }, Playing());

		Assert.Contains("button B_Skip", TestHost.Run("click Splash_Logo\nwait 0.3\nscreen"));
		Assert.Contains("L_Title: GAME_TITLE", TestHost.Run("click B_Skip\nwait 1\nscreen"));
		string menu = TestHost.Run("wait 3\nscreen");
		Assert.StartsWith("[MainMenu]\n  button B_Campaign", menu);
		Assert.Equal(new[] { "event:/MUSIC/MainMenu" }, Playing());
	}

	[Fact]
	public void MainMenuButtonsOpenTheirPanelCloseTheLastAndClick()
	{
		TestHost.Start();
		TestHost.Run("wait 7");
		// Each name is both the button suffix and the title its panel shows; the regex then
		// requires a single L_Title on screen, so the previous panel must have closed.
		string[] panels = { "Campaign", "Multiplayer", "Load", "Options", "Credits" };
		string log = Logged(() =>
		{
			foreach (string panel in panels)
			{
				string screen = TestHost.Run("click B_" + panel + "\nwait 0.5\nscreen");
				Assert.Equal(new[] { "L_Title: " + panel }, Regex.Matches(screen, "L_Title: \\w+").Cast<Match>().Select(m => m.Value));
			}
		});
		// One click sound per panel button, at full volume.
		Assert.Equal(panels.Length, Regex.Matches(log, "start event:/UI/ButtonClick volume 1.00").Count);
		// After the last panel opened, the active Selection object stands where the active
		// SelectPos object is.
		Assert.Equal(HostGame.FindActive("SelectPos").transform.position, HostGame.FindActive("Selection").transform.position);

		// The credits scroller restarts when its panel opens again
		Assert.Contains("slider Slider_Credits: 1.00\n", TestHost.Run("wait 1\nscreen"));
		Assert.Matches("slider Slider_Credits: 0\\.[01]", TestHost.Run("click B_Load\nclick B_Credits\nscreen"));
		// A click holds it for the recovery time after the last click, then it slides on
		Assert.Matches("slider Slider_Credits: 0\\.[2-6]", TestHost.Run("wait 0.3\nclick Slider_Credits\nwait 3\nclick Slider_Credits\nwait 3\nscreen"));
		Assert.Contains("slider Slider_Credits: 1.00\n", TestHost.Run("wait 3\nscreen"));

		// A map button clicks too; in the multiplayer panel, after the German list was opened, it is the multiplayer map's
		log = Logged(() => Assert.DoesNotContain("[Popup]", TestHost.Run("click B_Campaign\nwait 0.5\nclick B_Campaign_DE\nwait 0.5"
			+ "\nclick B_Multiplayer\nwait 0.5\nclick C_Map_Button 1\nwait 0.5\nscreen")));
		// Four clicks: B_Campaign, B_Campaign_DE, B_Multiplayer and the map button, so the map
		// button in the multiplayer panel sounds even though the German list was the last one
		// opened.
		Assert.Equal(4, Regex.Matches(log, "start event:/UI/ButtonClick").Count);
	}

	[Fact]
	public void QuitAsksThenNoStaysAndYesQuits()
	{
		TestHost.Start();
		Assert.Contains("[Popup]\n  L_Text: POPUP_QUIT\n  button B_Validate \"Yes\"\n  button B_Cancel \"No\"\n",
			TestHost.Run("wait 7\nclick B_Quit\nwait 0.5\nscreen"));
		Assert.DoesNotContain("[Popup]", TestHost.Run("click B_Cancel\nwait 0.5\nscreen"));
		// No leaves the quit request unset; Yes sets it.
		Assert.False(HostGame.Quit);

		TestHost.Run("click B_Quit\nwait 0.5\nclick B_Validate");
		Assert.True(HostGame.Quit);
	}

	[Fact]
	public void ButtonsMainMenuAndSavedOptionsReachFmodAtTheirVolumes()
	{
		// Start returns the data folder; starting again on it reloads the preferences saved here.
		string data = TestHost.Start();
		PlayerPrefs.SetFloat(SoundManager.MUSIC_VOLUME, 0.5f);
		PlayerPrefs.SetFloat(SoundManager.INTERFACE_VOLUME, 0.25f);
		PlayerPrefs.Save();
		TestHost.Start(data);

		string log = Logged(() => TestHost.Run("wait 7\nclick B_Credits"));
		Assert.Contains("[FMOD] start event:/MUSIC/MainMenu volume 0.50", log);
		Assert.Contains("[FMOD] start event:/UI/ButtonClick volume 0.25", log);

		PlayerPrefs.SetFloat(SoundManager.MUSIC_VOLUME, 0.8f);
		// Re-reading the options changes the volume of the music already playing, and
		// Assert.Single checks that no second instance started.
		SoundManager.Instance.LoadFromOptions();
		FMOD.Studio.EventInstance music = Assert.Single(FMOD_StudioSystem.instance.Playing);
		Assert.Equal(("event:/MUSIC/MainMenu", 0.8f), (music.Path, music.Volume));
	}

	[Fact]
	public void PopupsCallBackTheAnswer()
	{
		TestHost.Start();
		string answer = null;
		// The first callback answers yes and the second no; B_Cancel calls the second.
		MenuManager.ShowPopup(UIPopup.eType.YesNo, "ASK", () => answer = "yes", () => answer = "no");
		TestHost.Run("click B_Cancel\nwait 0.5");
		Assert.Equal("no", answer);
		Assert.DoesNotContain("[Popup]", TestHost.Run("screen"));

		MenuManager.ShowPopup(UIPopup.eType.Ok, "DONE", () => answer = "ok");
		Assert.EndsWith("[Popup]\n  L_Text: DONE\n  button B_Validate \"OK\"\n", TestHost.Run("screen"));
		TestHost.Run("click B_Validate");
		Assert.Equal("ok", answer);

		// The list is filled after ShowPopup and before B_Validate, so the callback reads the
		// selected value, Hard.
		UIPopup popup = MenuManager.Popup.GetComponent<UIPopup>();
		MenuManager.ShowPopup(UIPopup.eType.PopupList, "PICK", () => answer = popup.GetPopupListValue());
		popup.SetPopupListValues(new[] { "Easy", "Hard" }, "Hard");
		TestHost.Run("click B_Validate");
		Assert.Equal("Hard", answer);
	}
}
