using System;
using System.IO;
using System.Text;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the start program does, each test in a fresh data folder
public static class TestHost
{
	public static string Start(string _DataFolder = null)
	{
		_DataFolder = _DataFolder ?? Path.Combine(Path.GetTempPath(), "hexwargame-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_DataFolder);
		HostGame.Start(_DataFolder);
		return _DataFolder;
	}

	/// <summary>
	/// Runs the commands, one a line, and returns what they print
	/// </summary>
	public static string Run(string _Script)
	{
		StringBuilder output = new StringBuilder();
		foreach (string line in _Script.Split('\n'))
			output.Append(HostGame.Execute(line));
		return output.ToString();
	}
}
