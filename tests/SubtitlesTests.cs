/*
 * Checks the title splash subtitles as timed by the host's waits, and how UISubtitles parses them.
 * Times read the same whatever the thread culture, an options line in braces sets the label, a
 * malformed block is skipped, and a block with a broken separator is not read. The malformed-file
 * test points the resources folder at the temp path only while loading its file, then restores it
 * before the component activates.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// Job 25: the title splash's subtitles, and how UISubtitles reads its file
public class SubtitlesTests
{
	[Fact]
	public void EachSubtitleShowsFromItsStartToItsEnd()
	{
		TestHost.Start();
		Assert.True(HostGame.WaitFor(() => HostGame.FindActive("Subtitles") != null, 10));
		Assert.DoesNotContain("SUB_", TestHost.Run("wait 0.2\nscreen"));
		// At 0.5 s in all, the first subtitle is on the default label; by 1.0 s it has ended, and
		// the second shows at 1.4 s on the bottom label.
		Assert.Contains("  L_Default: SUB_TITLE_WELCOME\n", TestHost.Run("wait 0.3\nscreen"));
		Assert.DoesNotContain("SUB_", TestHost.Run("wait 0.5\nscreen"));
		Assert.Contains("  L_Bottom: SUB_TITLE_PRESS\n", TestHost.Run("wait 0.4\nscreen"));
		Assert.DoesNotContain("SUB_", TestHost.Run("wait 0.6\nscreen"));
	}

	[Fact]
	public void TimesAreReadWhereTheDecimalSeparatorIsAComma()
	{
		CultureInfo culture = Thread.CurrentThread.CurrentCulture;
		// fr-FR uses a comma as its decimal separator; finally restores the culture for the other
		// tests.
		Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
		try
		{
			TestHost.Start();
			Assert.True(HostGame.WaitFor(() => HostGame.FindActive("Subtitles") != null, 10));
			Assert.Contains("  L_Default: SUB_TITLE_WELCOME\n", TestHost.Run("wait 0.5\nscreen"));
		}
		finally
		{
			Thread.CurrentThread.CurrentCulture = culture;
		}
	}

	[Fact]
	public void TimesAndOptionsLinesAreRead()
	{
		UISubtitles.SubtitleInfo info = new UISubtitles.SubtitleInfo("00:01:02,5", "1:00:00", "KEY", "{FADE,LABEL: L_Top}");
		// 00:01:02,5 gives 62.5 seconds with the comma as the decimal point, and 1:00:00 gives
		// 3600; the space after LABEL: is trimmed.
		Assert.Equal((62.5f, 3600f, "L_Top"), (info.StartTime, info.EndTime, info.Options.Label));
		// Without braces the line is not taken as options.
		Assert.False(new UISubtitles.SubtitleInfo("0", "1", "KEY", "LABEL:L_Top").HasOptions);
	}

	[Fact]
	public void MalformedBlocksAreSkippedOrEndTheReading()
	{
		TestHost.Start();
		string folder = EngineHost.ResourcesFolder;
		EngineHost.ResourcesFolder = Path.GetTempPath();
		// Block 1 is valid, x has no number and is skipped, block 3's options line lacks its
		// closing brace so it gets no options, and block 4 uses "to" instead of "-->", so D is not
		// read.
		File.WriteAllText(Path.Combine(Path.GetTempPath(), "BadSubtitles.srt"),
			"1\n0:1 --> 0:2\nA\n\nx\n0:3 --> 0:4\nB\n\n3\n0:5 --> 0:6\nC\n{LABEL:L_Top\n4\n0:7 to 0:8\nD\n");
		GameObject go = new GameObject("Subtitles");
		// Kept inactive until the file and label are set, so the component reads them when it
		// activates.
		go.SetActive(false);
		UISubtitles subtitles = go.AddComponent<UISubtitles>();
		subtitles.SubtitleFile = Resources.Load<TextAsset>("BadSubtitles");
		EngineHost.ResourcesFolder = folder;
		Make.Label(go, "L_Default").gameObject.AddComponent<UILocalize>();
		go.SetActive(true);

		Assert.Equal(new[] { "A", "C" }, subtitles.m_Subtitles.ConvertAll(s => s.LocText));
		Assert.False(subtitles.m_Subtitles[1].HasOptions);
	}
}
