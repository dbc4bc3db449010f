/*
 * Checks that tiled, world and cube hex coordinates convert back and forth unchanged. It also pins
 * hex distances and the mapping between a direction index and its angle.
 */
using UnityEngine;
using Xunit;

// The hex conversions that moving and attacking rest on
public class HexagonHelperTests
{
	[Theory]
	[InlineData(0, 0)]
	[InlineData(3, 1)]
	[InlineData(5, 4)]
	public void TiledAndWorldPositionsRoundTrip(int _X, int _Z)
	{
		Vector3 position;
		HexagonHelper.ComputePositionFromTiled(_X, _Z, out position);
		int x, z;
		HexagonHelper.ComputePositionFromGlobal(position, out x, out z);
		Assert.Equal((_X, _Z), (x, z));

		int cubeX, cubeY, cubeZ;
		HexagonHelper.GetCubeCoordinates(_X, _Z, out cubeX, out cubeY, out cubeZ);
		// Cube coordinates sum to zero, so only x and z are passed back; y follows from them.
		Assert.Equal(0, cubeX + cubeY + cubeZ);
		HexagonHelper.GetOffsetCoordinates(cubeX, cubeZ, out x, out z);
		Assert.Equal((_X, _Z), (x, z));
	}

	[Fact]
	public void DistanceCountsStepsBetweenNeighbourRows()
	{
		// Even row 2: neighbours are (0,1) (1,2) (0,3) (-1,1) (-1,2) (-1,3)
		foreach (var (x, z) in new[] { (0, 1), (1, 2), (0, 3), (-1, 1), (-1, 2), (-1, 3) })
			Assert.Equal(1, HexagonHelper.GetDistance(0, 2, x, z));
		// (1,1) is two steps from (0,0), so a diagonal into the next row is not always a
		// neighbour.
		Assert.Equal(2, HexagonHelper.GetDistance(0, 0, 1, 1));
		Assert.Equal(4, HexagonHelper.GetDistance(0, 0, 4, 0));
		// Direction 1 gives 90 degrees, and 90 degrees gives back direction 1.
		Assert.Equal(60f + 30f, HexagonHelper.ComputeRotationFromTiled(1));
		Assert.Equal(1, HexagonHelper.ComputeRotationFromGlobal(90f));
	}
}
