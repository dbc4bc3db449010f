using UnityEngine;

/// <summary>
/// Attaching this script to a camera lets you make it use a rectangle between these 2 objects
/// to set up its viewport rectangle, and it will automatically update its own rect as the
/// two objects are moved around.
/// </summary>

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Screen y grows upward, so the bottom-right marker gives the rect's y and height is
			// tl.y - br.y. On an 800x600 screen with tl at (200,450) and br at (600,150), the rect
			// is (0.25, 0.25, 0.5, 0.5).
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);
			// The orthographic size scales with the viewport height, so a half-height viewport
			// gets half of fullSize.
			float size = fullSize * rect.height;

			// Camera values are written only when they differ from the current ones.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
