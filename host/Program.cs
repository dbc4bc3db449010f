// The start program: builds the first scene, then runs the commands read from standard input.
using System;

public static class Program
{
	public static int Main(string[] _Args)
	{
		string dataFolder = null;
		for (int i = 0; i + 1 < _Args.Length; ++i)
		{
			if (_Args[i] == "--data")
				dataFolder = _Args[i + 1];
		}

		HostGame.Start(dataFolder);
		bool hadInput = false;
		string line;
		while (!HostGame.Quit && (line = Console.In.ReadLine()) != null)
		{
			hadInput = true;
			Console.Write(HostGame.Execute(line));
		}

		// Without input: start the app, show the main menu once it is there, and end
		if (!hadInput && !HostGame.Quit)
		{
			HostGame.WaitFor(() => MenuManager.HasMainMenu && MenuManager.MainMenu.activeInHierarchy && !(MenuManager.HasStartApp && MenuManager.StartApp.activeInHierarchy), 60.0f);
			Console.Write(HostGame.Execute("screen"));
		}
		// The player writes the preferences to disk when the app ends, as Unity does
		UnityEngine.PlayerPrefs.Save();
		return 0;
	}
}
