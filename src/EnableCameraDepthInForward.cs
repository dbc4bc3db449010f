/*
 * At start, turns on the camera's depth texture only when no depth texture mode is already set.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
	private void Start()
	{
		Set();
	}
	
	private void Set()
	{
		if (camera.depthTextureMode == DepthTextureMode.None)
		{
			camera.depthTextureMode |= DepthTextureMode.Depth;
		}
	}
}
