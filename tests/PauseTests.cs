/*
 * Checks the pause menu on a loaded map with CameraTests' helpers. While paused, taps and camera
 * input do nothing, and Resume gives them back. Main Menu asks first: No keeps the pause menu,
 * while Yes unloads the map and game and returns to the main menu music. The second test saves
 * lighting, SSAO and anti-aliasing toggles in the main menu, loads a map to check the scene's
 * lights and effects, then changes them from the pause menu.
 */
using UnityEngine;
using Xunit;

// Job 22: the pause menu stops the game's input, resumes it or asks and goes back to the main menu; the options on a map
public class PauseTests
{
	[Fact]
	public void PauseStopsInputResumeGivesItBackMainMenuAsksThenUnloads()
	{
		CameraTests.PlayFirstMap();
		// An empty script gives the current camera position as the reference.
		Vector3 camera = CameraTests.CameraAfter("");
		// Tapping the unit on 1.1 while paused opens no actions, so B_Move stays absent.
		string paused = TestHost.Run("click B_Pause\nwait 0.5\ntap 1 1\nwait 0.5\nscreen");
		Assert.Contains("[PauseMenu]\n  button B_Resume", paused);
		Assert.DoesNotContain("B_Move", paused);
		Assert.Equal(camera, CameraTests.CameraAfter("wheel 1\ndrag 0 -100\nwait 1"));

		string resumed = TestHost.Run("click B_Resume\nwait 0.5\ntap 1 1\nwait 0.5\nscreen");
		Assert.DoesNotContain("[PauseMenu]", resumed);
		Assert.Contains("button B_Move", resumed);

		Assert.Contains("[Popup]\n  L_Text: POPUP_MAINMENU\n", TestHost.Run("click B_Pause\nwait 0.5\nclick B_MainMenu\nwait 0.5\nscreen"));
		string kept = TestHost.Run("click B_Cancel\nwait 0.5\nscreen");
		Assert.Contains("[PauseMenu]", kept);
		Assert.DoesNotContain("[Popup]", kept);

		string left = TestHost.Run("click B_MainMenu\nclick B_Validate\nwait 6\nscreen");
		Assert.StartsWith("[MainMenu]", left);
		// Only the main menu music is left once the map unloads.
		Assert.Equal("event:/MUSIC/MainMenu", Assert.Single(FMOD_StudioSystem.instance.Playing).Path);
		Assert.DoesNotContain("camera", left);
		Assert.False(Map.Exists || GameManager.Exists);
	}

	[Fact]
	public void LightsSSAOAndAntiAliasingFollowTheSavedOptionsOnAMap()
	{
		TestHost.Start();
		// Each click flips its default, so lighting and anti-aliasing go off and SSAO goes on; the
		// last Validate closes the saving popup.
		TestHost.Run("wait 7\nclick B_Options\nwait 0.5\nclick Toggle_Lighting\nclick Toggle_SSAO\nclick Toggle_AntiAliasing\nclick B_OptionsSave\nwait 1.5\nclick B_Validate");
		string loaded = TestHost.Run("click B_Campaign\nwait 0.5\nclick B_Campaign_FR\nwait 0.5\nclick C_Map_Button 1\nclick B_Validate\nwait 8\nclick B_Continue\nwait 1\nscreen");
		Assert.Contains(" Light_Sun off Light_Fill off SSAOEffect on AntialiasingAsPostEffect off\n", loaded);

		// The pause menu has its options too (the tutorial is open in it)
		string saved = TestHost.Run("click B_Options\nwait 0.5\nclick Toggle_Lighting\nclick Toggle_AntiAliasing\nclick B_OptionsSave\nwait 1.5\nclick B_Validate\nscreen");
		// A second toggle turns lighting and anti-aliasing back on, applied at once while the
		// pause menu stays open.
		Assert.Contains(" Light_Sun on Light_Fill on SSAOEffect on AntialiasingAsPostEffect on\n", saved);
		Assert.Contains("[PauseMenu]", saved);
	}
}
