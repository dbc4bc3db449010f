// The start program's prefab assets, registered under the Resources paths that the scripts load.
public static partial class Prefabs
{
	public static void RegisterAll()
	{
		Make.Prefabs.Clear();
		RegisterMaps();
		RegisterHud();
		RegisterEndGame();
		RegisterCursor();
		RegisterMenus();
	}
}
