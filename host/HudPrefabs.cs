// The start program's game hud prefabs: the hud manager with its unit and building huds, the game
// hud, the pause, loading, building and info menus, and the score screens.
using UnityEngine;

public static partial class Prefabs
{
	static void RegisterHud()
	{
	}
}
