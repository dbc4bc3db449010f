using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// The save file's safety rules that saving and loading a game rest on
public class SaveTests
{
	static string NewDataFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "hexwargame-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		EngineHost.PersistentDataPath = folder;
		EngineHost.Reset();
		return folder;
	}

	[Fact]
	public void BinderLoadsOnlyGameAndCoreValueTypes()
	{
		NewDataFolder();
		Assert.True(SaveHelper.Save(new Dictionary<string, int> { { "FR_1", 3 } }, "ok.sow", true));
		Assert.Equal(3, SaveHelper.Load<Dictionary<string, int>>("ok.sow", true)["FR_1"]);

		// A type from outside the game and the core library
		Assert.True(SaveHelper.Save(new Dictionary<string, Uri> { { "a", new Uri("http://localhost/") } }, "uri.sow", true));
		Assert.Null(SaveHelper.Load<Dictionary<string, Uri>>("uri.sow", true));

		// A core-library type that is neither a value type nor a generic collection
		Assert.True(SaveHelper.Save(new Dictionary<string, StringBuilder> { { "a", new StringBuilder("x") } }, "sb.sow", true));
		Assert.Null(SaveHelper.Load<Dictionary<string, StringBuilder>>("sb.sow", true));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void MissingOrBrokenFileGivesAnEmptySave(bool _Broken)
	{
		string folder = NewDataFolder();
		if (_Broken)
			File.WriteAllText(Path.Combine(folder, SaveManager.SAVE_FILE), "not a save");

		Assert.NotNull(SaveManager.CurrentPlayerSave);
		Assert.Null(SaveManager.GetSavedGame(0));
		Assert.Null(SaveManager.GetSavedGame(SaveManager.MAX_MAP_SAVE));
	}
}
