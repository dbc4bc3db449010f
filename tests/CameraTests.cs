using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Job 24: the map camera pans on a drag, zooms on the wheel, snaps and centres, never showing past the map's padded bounds
public class CameraTests
{
	public static void PlayFirstMap()
	{
		TestHost.Start();
		TestHost.Run("wait 7\nclick B_Campaign\nwait 0.5\nclick B_Campaign_FR\nwait 0.5\nclick C_Map_Button 1\nclick B_Validate\nwait 8\nclick B_Continue\nwait 1\nclick B_QuitTutorial\nwait 2");
	}

	/// <summary>
	/// The camera's place that `screen` prints after the commands
	/// </summary>
	public static Vector3 CameraAfter(string _Script)
	{
		string[] words = Regex.Match(TestHost.Run(_Script + "\nscreen"), "camera (\\S+) (\\S+) (\\S+)").Groups[0].Value.Split(' ');
		return new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Where the view at that viewport point meets the ground
	/// </summary>
	static Vector3 Ground(float _X, float _Y)
	{
		Ray ray = Camera.main.ViewportPointToRay(new Vector3(_X, _Y, 0.0f));
		float distance;
		new Plane(Vector3.up, Vector3.zero).Raycast(ray, out distance);
		return ray.GetPoint(distance);
	}

	/// <summary>
	/// The view's left or right, near or far edge lies on the map's bounds, two cases before the first and past the last
	/// </summary>
	static void AssertOnBounds(bool _Low)
	{
		Vector3 bound;
		HexagonHelper.ComputePositionFromTiled(_Low ? -2 : Map.Instance.SizeX + 1, _Low ? -2 : Map.Instance.SizeZ + 3, out bound);
		Assert.Equal(bound.x, Ground(_Low ? 0.0f : 1.0f, 0.0f).x, 1);
		Assert.Equal(bound.z, Ground(0.5f, _Low ? 0.0f : 1.0f).z, 1);
	}

	[Fact]
	public void DragAndWheelMoveTheCameraWithinTheMapBounds()
	{
		PlayFirstMap();
		// From its starting height the view is wider than the map: it comes down over the map's middle
		Vector3 start = CameraAfter("");
		Assert.True(start.y < 13.0f);
		Assert.Equal(2.75f, start.x, 2);

		Vector3 zoomed = CameraAfter("wheel 1\nwait 2");
		Assert.InRange(zoomed.y, 5.0f, start.y - 0.5f);
		Vector3 low = CameraAfter("drag 100 100\nwait 2");
		Assert.True(low.x < zoomed.x && low.z < zoomed.z && low.y == zoomed.y, low.ToString());
		AssertOnBounds(true);
		Assert.Equal(low, CameraAfter("drag 100 100\nwait 2"));
		Vector3 high = CameraAfter("drag -100 -100\nwait 2");
		Assert.True(high.x > zoomed.x && high.z > zoomed.z, high.ToString());
		AssertOnBounds(false);
		Assert.InRange(CameraAfter("wheel -1\nwait 2").y, zoomed.y + 0.5f, start.y);
	}

	[Fact]
	public void SnapsAreClampedSmoothMovesEaseThereAndAFrozenCameraStays()
	{
		PlayFirstMap();
		TestHost.Run("wheel 1\nwait 2");
		CameraController camera = GameManager.Instance.CameraCtrl;
		camera.SnapTo(new Vector3(-50.0f, 0.0f, -50.0f));
		AssertOnBounds(true);

		float height = camera.transform.position.y;
		camera.SmoothSnapTo(new Vector3(50.0f, 0.0f, 50.0f));
		Assert.True(camera.IsMoving);
		TestHost.Run("wait 3");
		Assert.False(camera.IsMoving);
		AssertOnBounds(false);
		Assert.Equal(height, camera.transform.position.y);

		// The centre of the map, case 3.3, comes under the middle of the view as far as the limits let it
		camera.SnapToCenter();
		Assert.Equal(3.0f * HexagonHelper.Z_TILED_TO_GLOBAL, Ground(0.5f, 0.5f).z, 2);
		camera.SnapTo(new Vector3(-50.0f, 0.0f, -50.0f));
		camera.SmoothCenter();
		TestHost.Run("wait 3");
		Assert.Equal(3.0f * HexagonHelper.Z_TILED_TO_GLOBAL, Ground(0.5f, 0.5f).z, 1);

		camera.FreezeCamera(true);
		Vector3 frozen = CameraAfter("drag 100 100\nwheel -1\nwait 2");
		Assert.Equal(frozen, CameraAfter("drag -100 -100\nwheel 1\nwait 2"));
	}

	[Fact]
	public void SelectingAUnitCentresOnItWhenTheOptionIsOn()
	{
		PlayFirstMap();
		Vector3 unit = HostGame.FindCase("1.3").transform.position;
		PlayerPrefs.SetInt("CenterOnSelection", 0);
		Vector3 before = CameraAfter("wheel 1\nwait 2");
		string selected = TestHost.Run("tap 1 3\nwait 2\nscreen");
		Assert.Contains("button B_Move", selected);
		Assert.Contains(string.Format(CultureInfo.InvariantCulture, "camera {0:0.00} {1:0.00} {2:0.00}", before.x, before.y, before.z), selected);

		PlayerPrefs.SetInt("CenterOnSelection", 1);
		float far = Vector3.Distance(Ground(0.5f, 0.5f), unit);
		Assert.NotEqual(before, CameraAfter("tap 1 3\ntap 1 3\nwait 2"));
		Assert.True(Vector3.Distance(Ground(0.5f, 0.5f), unit) < far / 2.0f);
	}
}
