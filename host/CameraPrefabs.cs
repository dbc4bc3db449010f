// The start program's map cameras with the lights and effects that the options switch and the
// minimap, the pause menu's options panel, and the game hud's debug log.
using UnityEngine;

public static partial class Prefabs
{
	/// <summary>
	/// The camera root: the main camera (controller, depth for SSAO, SSAO, anti-aliasing) and beside
	/// it the lights, which GameManager.LoadFromOptions finds under the camera's parent
	/// </summary>
	static void MapCamera(GameObject _Root)
	{
		GameObject camera = Make.Child(_Root, "Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraController>().FieldOfViewSettings = new CameraController.PerspectiveInformations();
		camera.AddComponent<EnableCameraDepthInForward>();
		camera.AddComponent<SSAOEffect>();
		camera.AddComponent<AntialiasingAsPostEffect>();
		Make.Child<Light>(_Root, "Light_Sun");
		Make.Child<Light>(_Root, "Light_Fill");

		// The minimap: a camera over the map drawn in the screen's corner between two points held
		// before the main camera
		GameObject minimap = Make.Child(_Root, "MinimapCamera");
		minimap.transform.localPosition = new Vector3(3.0f, 20.0f, 3.0f);
		minimap.transform.localEulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
		minimap.AddComponent<Camera>().orthographic = true;
		UIViewport viewport = minimap.AddComponent<UIViewport>();
		viewport.sourceCamera = camera.GetComponent<Camera>();
		(viewport.topLeft = Make.Child(camera, "MinimapTopLeft").transform).localPosition = new Vector3(0.5f, 0.45f, 1.0f);
		(viewport.bottomRight = Make.Child(camera, "MinimapBottomRight").transform).localPosition = new Vector3(0.9f, 0.15f, 1.0f);
		viewport.fullSize = 6.0f;
	}

	/// <summary>
	/// The pause menu's button and panel C_Options, as the main menu's
	/// </summary>
	static void PauseOptions(UIMenuNavigation _Navigation)
	{
		Make.Button(_Navigation.gameObject, "B_Options", "MENU_OPTIONS");
		GameObject panel = Make.Child(_Navigation.MenuContainer, "C_Options");
		SlideIn(panel, new Vector3(2000.0f, 0.0f, 0.0f), Vector3.zero);
		panel.AddComponent<UIDeselectableMenu>();
		FillOptionsPanel(panel);
	}

	/// <summary>
	/// The debug log, hidden until shown
	/// </summary>
	static void HudWidgets(GameObject _GameHud)
	{
		UILogger logger = Make.Child<UILogger>(_GameHud, "Logger");
		logger.DefaultActivate = false;
		Make.Label(logger.gameObject, "L_Log");
	}
}
