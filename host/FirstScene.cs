// The start program's first scene: the objects that no script creates on demand.
using UnityEngine;

public static class FirstScene
{
	public static void Build()
	{
		SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
		sound.MainMenuMusic = new FMODAsset { path = "event:/MUSIC/MainMenu" };
		sound.VictoryMusic = new FMODAsset { path = "event:/MUSIC/Victory" };
		sound.DefeatMusic = new FMODAsset { path = "event:/MUSIC/Defeat" };

		new GameObject("StartAppManager").AddComponent<StartAppManager>();
		new GameObject("MapLoader").AddComponent<MapLoader>();
		new GameObject("SaveManager").AddComponent<SaveManager>();
	}
}
