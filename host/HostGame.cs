// The start program's player loop: registers the prefab assets, builds the first scene, runs the
// frames and turns each input command into what a player would do, as the Unity player would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public static class HostGame
{
	public static bool Quit { get { return EngineHost.QuitRequested; } }

	/// <summary>
	/// Starts the app as Unity loads the first scene; the data folder holds the saves and options
	/// </summary>
	public static void Start(string _DataFolder = null)
	{
		if (_DataFolder != null)
			EngineHost.PersistentDataPath = _DataFolder;
		EngineHost.Reset();
		FMOD_StudioSystem.instance.Playing.Clear();
		EngineHost.FrameLength = 1.0f / 30.0f;

		EngineHost.AssetMode = true;
		try
		{
			Prefabs.RegisterAll();
		}
		finally
		{
			EngineHost.AssetMode = false;
		}

		FirstScene.Build();
		EngineHost.RunFrame();
	}

	public static void Frames(int _Count)
	{
		for (int i = 0; i < _Count && !Quit; ++i)
			EngineHost.RunFrame();
	}

	public static void Wait(float _Seconds)
	{
		Frames(Math.Max(1, (int)Math.Ceiling(_Seconds / EngineHost.FrameLength - 0.001f)));
	}

	/// <summary>
	/// Runs frames until the condition holds, for at most the given game time
	/// </summary>
	public static bool WaitFor(Func<bool> _Condition, float _MaxSeconds)
	{
		float end = EngineHost.GameTime + _MaxSeconds;
		while (!_Condition())
		{
			if (Quit || EngineHost.GameTime >= end)
				return false;
			EngineHost.RunFrame();
		}
		return true;
	}

	/// <summary>
	/// Runs one command line and returns what it prints
	/// </summary>
	public static string Execute(string _Line)
	{
		int comment = _Line.IndexOf('#');
		if (comment >= 0)
			_Line = _Line.Substring(0, comment);
		string[] words = _Line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || Quit)
			return string.Empty;

		switch (words[0])
		{
			case "wait":
				Wait(ParseFloat(words[1]));
				return string.Empty;
			case "click":
				return Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 0);
			case "tap":
				Press(words[1], words[2]);
				Release(words[1], words[2]);
				return string.Empty;
			case "press":
				Press(words[1], words[2]);
				return string.Empty;
			case "release":
				Release(words[1], words[2]);
				return string.Empty;
			case "drag":
				EngineHost.SetButton("Select", true);
				EngineHost.SetAxis("Mouse X", ParseFloat(words[1]));
				EngineHost.SetAxis("Mouse Y", ParseFloat(words[2]));
				EngineHost.RunFrame();
				EngineHost.SetButton("Select", false);
				EngineHost.SetAxis("Mouse X", 0.0f);
				EngineHost.SetAxis("Mouse Y", 0.0f);
				return string.Empty;
			case "wheel":
				EngineHost.SetAxis("Mouse ScrollWheel", ParseFloat(words[1]));
				EngineHost.RunFrame();
				EngineHost.SetAxis("Mouse ScrollWheel", 0.0f);
				return string.Empty;
			case "type":
				return Type(words[1], string.Join(" ", words.Skip(2)));
			case "screen":
				EngineHost.RunFrame();
				return HostScreen.Print();
			default:
				EngineHost.RunFrame();
				return "unknown command: " + words[0] + "\n";
		}
	}

	#region Commands
	private static float ParseFloat(string _Text)
	{
		return float.Parse(_Text, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The active UI object of that name on screen, the last one created first (a popup over its menu), or
	/// the _Index-th (from 1) of that name in hierarchy order (the buttons of a list)
	/// </summary>
	public static GameObject FindActive(string _Name, int _Index = 0)
	{
		List<GameObject> found = new List<GameObject>();
		foreach (GameObject root in EngineHost.SceneRoots)
		{
			foreach (Transform t in root.GetComponentsInChildren<Transform>(false))
			{
				if (t.name == _Name && t.gameObject.activeInHierarchy && HostScreen.OnScreen(t))
					found.Add(t.gameObject);
			}
		}
		int index = _Index > 0 ? _Index - 1 : found.Count - 1;
		return index >= 0 && index < found.Count ? found[index] : null;
	}

	private static string Click(string _Name, int _Index = 0)
	{
		GameObject target = FindActive(_Name, _Index);
		if (target == null)
		{
			EngineHost.RunFrame();
			return "no object on screen " + _Name + "\n";
		}
		UICamera.Click(target);
		EngineHost.RunFrame();
		return string.Empty;
	}

	private static string Type(string _Name, string _Text)
	{
		GameObject target = FindActive(_Name);
		UIInput input = target != null ? target.GetComponentInChildren<UIInput>() : null;
		if (input == null)
		{
			EngineHost.RunFrame();
			return "no input field " + _Name + "\n";
		}
		input.Submit(_Text);
		EngineHost.RunFrame();
		return string.Empty;
	}

	/// <summary>
	/// Places the pointer where the main camera shows the case X.Z
	/// </summary>
	private static void PointAt(string _X, string _Z)
	{
		Vector3 position;
		HexagonHelper.ComputePositionFromTiled(int.Parse(_X), int.Parse(_Z), out position);
		GameObject caze = FindCase(_X + "." + _Z);
		if (caze != null)
			position = caze.transform.position;
		if (Camera.main != null)
			EngineHost.SetMousePosition(Camera.main.WorldToScreenPoint(position));
	}

	public static GameObject FindCase(string _Id)
	{
		if (!Map.Exists)
			return null;
		foreach (Case caze in Map.Instance.GetComponentsInChildren<Case>(true))
		{
			if (caze.name == _Id || caze.name.StartsWith(_Id + "_"))
				return caze.gameObject;
		}
		return null;
	}

	private static void Press(string _X, string _Z)
	{
		PointAt(_X, _Z);
		EngineHost.SetMouseButton(true);
		EngineHost.RunFrame();
	}

	private static void Release(string _X, string _Z)
	{
		PointAt(_X, _Z);
		EngineHost.SetMouseButton(false);
		EngineHost.RunFrame();
	}
	#endregion
}
