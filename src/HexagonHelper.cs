/*
 * Converts the hex map between tile coordinates, world positions, rotations and cube coordinates,
 * and finds tiles by raycasting onto the map layer. Rows alternate, with odd rows shifted half a
 * unit in x. Distances and ring walks use cube coordinates, whose three components sum to zero.
 * The ring loops pass each tile on the rings around a centre to a callback. FindSurroundingCases
 * raycasts the six neighbours of a world position.
 */
using UnityEngine;

public static class HexagonHelper
{
	/// <summary>
	/// The two factors are reciprocals (0.8660254 × 1.1547005 ≈ 1), so converting a row to z and
	/// back gives the same row.
	/// </summary>
	public const float Z_TILED_TO_GLOBAL = 0.8660254f;
	public const float Z_GLOBAL_TO_TILED = 1.1547005f;

	/// <summary>
	/// The six sides of a case, in the order FindSurroundingCases fills them
	/// </summary>
	public enum eMovements { BottomRight, Right, TopRight, BottomLeft, Left, TopLeft, Total }

	// X is 0 for even line, .5 for odd line
	// Z is 1 for each line
	public static void ComputePositionFromTiled( int _PosX, int _PosZ, out Vector3 _Position )
	{
		// Example: tile (2,3) is on an odd row, so it lands at x 2.5, z 3 × 0.8660254 ≈ 2.598.
		_Position = Vector3.zero;
		if ( _PosZ % 2 == 0 )
			_Position.x = _PosX;
		else
			_Position.x = _PosX + 0.5f;
		_Position.z = _PosZ * Z_TILED_TO_GLOBAL;
	}

	public static void ComputePositionFromGlobal( Vector3 _Position, out int _PosX, out int _PosZ )
	{
		// Reverses ComputePositionFromTiled: z 2.598 rounds to row 3, and because the row is odd,
		// x 2.5 - 0.5 gives column 2. A negative odd row has a remainder of -1 and also takes the
		// shifted branch.
		_PosZ = Mathf.RoundToInt( _Position.z * Z_GLOBAL_TO_TILED );
		if ( _PosZ % 2 == 0 )
			_PosX = Mathf.RoundToInt( _Position.x );
		else
			_PosX = Mathf.RoundToInt( _Position.x - 0.5f );
	}

	public static int ComputeRotationFromGlobal( float _Rotation )
	{
		// Tile rotation r maps to 30 + 60r degrees. So 150 degrees gives (150 - 30) / 60 = 2, and
		// rounding absorbs small angle errors.
		return Mathf.RoundToInt( ( _Rotation - 30f ) / 60f );
	}

	public static float ComputeRotationFromTiled( int _Rotation )
	{
		return 30f + ( _Rotation * 60f );
	}

	// cube is X Y Z
	// offset is X Z
	public static void GetOffsetCoordinates( int _CubePosX, int _CubePosZ, out int _PosX, out int _PosZ ) 
	{
		// Offset
		_PosZ = -_CubePosZ;
		// Reverses GetCubeCoordinates: cube (4,-1,-3) gives row 3 and column 4 - (3 + 1) / 2 = 2.
		_PosX = _CubePosX - (int)( ( _PosZ + ( _PosZ % 2 ) ) * 0.5f );
	}

	/// <summary>
	/// Example: (2,3) has a remainder of 1, so (3 + 1) × 0.5 = 2 and cube x is 4. Cube z is -3 and
	/// y is -1, which keeps x + y + z = 0.
	/// </summary>
	public static void GetCubeCoordinates( int _PosX, int _PosZ, out int _CubePosX, out int _CubePosY, out int _CubePosZ )
	{
		// Cube
		_CubePosX = _PosX + (int)( ( _PosZ + ( _PosZ % 2 ) ) * 0.5f );
		_CubePosZ = -_PosZ;
		_CubePosY = -_CubePosX - _CubePosZ;
	}

	public static int GetDistance( Case _Case1, Case _Case2 )
	{
		int posx1, posz1;
		_Case1.GetTiledPositionFromName( out posx1, out posz1 );
		int posx2, posz2;
		_Case2.GetTiledPositionFromName( out posx2, out posz2 );
		return GetDistance( posx1, posz1, posx2, posz2 );
	}

	public static int GetDistance( int _PosX1, int _PosZ1, int _PosX2, int _PosZ2 )
	{
		int CubePosX1, CubePosY1, CubePosZ1;
		GetCubeCoordinates( _PosX1, _PosZ1, out CubePosX1, out CubePosY1, out CubePosZ1 );
		int CubePosX2, CubePosY2, CubePosZ2;
		GetCubeCoordinates( _PosX2, _PosZ2, out CubePosX2, out CubePosY2, out CubePosZ2 );
	 	// Distance is half the sum of the absolute cube differences. (0,0) and (2,3) give (0,0,0)
	 	// and (4,-1,-3), so (4 + 1 + 3) / 2 = 4.
	 	return Mathf.RoundToInt( ( Mathf.Abs( CubePosX1 - CubePosX2 ) + Mathf.Abs( CubePosY1 - CubePosY2 ) + Mathf.Abs( CubePosZ1 - CubePosZ2 ) ) * 0.5f );
	}

	public static GameObject RaycastCase( Vector3 _Origin, Vector3 _Direction )
	{
		RaycastHit hit;
		if ( Physics.Raycast( _Origin, _Direction, out hit, float.PositiveInfinity, Map.s_MapLayerMask ) )
		{
			return hit.collider.gameObject;
		}
		return null;
	}

	public delegate void OnHexagonLoop( int _PosX, int _PosZ );

	/// <summary>
	/// Calls back once per tile on the rings from _DistMax down to 1. Ring n has 6n tiles, so
	/// _DistMax 2 gives 18 calls. The start tile is never reported, and a _DistMax of zero or less
	/// reports nothing.
	/// </summary>
	public static void HexagonLoopAroundPositionOutsideInside( int _StartX, int _StartZ, int _DistMax, OnHexagonLoop _Callback )
	{
		int posx, posy, posz;
		GetCubeCoordinates( _StartX, _StartZ, out posx, out posy, out posz );
		// Starts on the outer ring's corner, offset (-_DistMax, +_DistMax, 0) in cube terms. Each
		// step moves before calling back, so the corner is reported last in its ring.
		Vector3 pos = new Vector3( posx - _DistMax, posy + _DistMax, posz );

		Vector3 vecDir = new Vector3( 1, 0, -1 );
		// The 6n steps of a ring end back on its corner. Adding (+1,-1,0) then reaches the corner
		// of the next smaller ring.
		for ( int cpt = _DistMax; cpt > 0; cpt-- )
		{
			// 6 coin
			for ( int dir = 0; dir < 6; dir++ )
			{
				// de long en long
				for ( int longueur = 0; longueur < cpt; longueur++ )
				{
					// avance !
					pos += vecDir;
					int PosX, PosZ;
					GetOffsetCoordinates( (int)pos.x, (int)pos.z, out PosX, out PosZ );
					_Callback( PosX, PosZ );
				}

				// swap x y z (not mathf rotate ...
				float tempx = vecDir.x, tempy = vecDir.y;
				// Maps (x,y,z) to (-z,-x,-y): (1,0,-1) runs through (1,-1,0), (0,-1,1), (-1,0,1),
				// (-1,1,0) and (0,1,-1), then returns to the start for the next ring.
				vecDir.x = -vecDir.z;
				vecDir.y = -tempx;
				vecDir.z = -tempy;
			}

			// translate outside
			pos.x += 1;
			pos.y -= 1;
		}
	}

	public static void HexagonLoopAroundPositionInsideOutside( int _StartX, int _StartZ, int _DistMax, OnHexagonLoop _Callback )
	{
		int posx, posy, posz;
		GetCubeCoordinates( _StartX, _StartZ, out posx, out posy, out posz );
		Vector3 pos = new Vector3();

		Vector3 vecDir = new Vector3( 1, 0, -1 );

		for ( int cpt = 1; cpt <= _DistMax; cpt++ )
		{

			// Each corner is recomputed from the centre, so rings are reported from 1 up to
			// _DistMax.
			pos.x = posx - cpt;
			pos.y = posy + cpt;
			pos.z = posz;

			// 6 coin
			for ( int dir = 0; dir < 6; dir++ )
			{
				// de long en long
				for ( int longueur = 0; longueur < cpt; longueur++ )
				{
					// avance !
					pos += vecDir;
					int PosX, PosZ;
					GetOffsetCoordinates( (int)pos.x, (int)pos.z, out PosX, out PosZ );
					_Callback( PosX, PosZ );
				}

				// swap x y z (not mathf rotate ...
				float tempx = vecDir.x, tempy = vecDir.y;
				vecDir.x = -vecDir.z;
				vecDir.y = -tempx;
				vecDir.z = -tempy;
			}
		}
	}

	/// <summary>
	/// Swaps only 0 and 2 and returns other values unchanged, so applying it twice gives back the
	/// input.
	/// </summary>
	public static int GetRotationToSideOrReverse( int _NumRotationOrSide )
	{
		// swap 0 & 2
		if ( _NumRotationOrSide == 0 )
			_NumRotationOrSide = 2;
		else if ( _NumRotationOrSide == 2 )
			_NumRotationOrSide = 0;
		return _NumRotationOrSide;
	}

	// invert X
	public static int GetOppositeSide( int _NumSide )
	{
		// Sides 0-2 and 3-5 form two groups. The group flips and 0 and 2 swap within it, so
		// BottomRight 0 gives TopLeft 5, Right 1 gives Left 4, and TopRight 2 gives BottomLeft 3.
		int level = _NumSide / 3;
		int side = _NumSide % 3;
		level = ( level + 1 ) % 2;

		// swap 0 & 2
		if ( side == 0 )
			side = 2;
		else if ( side == 2 )
			side = 0;

		return level * 3 + side;
	}

	public static void FindSurroundingCases( Vector3 _Position, ref Case[] _SurroundingCases )
	{
		int x, z;
		ComputePositionFromGlobal( _Position, out x, out z );

		GameObject caze = null;
		int id = 0;
		Vector3 positionToTest = new Vector3();
		// Neighbour columns depend on row parity because odd rows are shifted: from even tile
		// (2,2), the first neighbour is (2,1) at x 2.5. Each probe starts at height 10 and casts
		// down, writing the Case or null into slots 0 to 5, so the array needs at least six
		// entries.
		if ( z % 2 == 0 ) // ligne paire
		{
			ComputePositionFromTiled( x, z - 1, out positionToTest );
			positionToTest.y = 10;
			caze = RaycastCase( positionToTest, Vector3.down );
			if ( caze != null ) 		_SurroundingCases[ id ] = caze.GetComponent<Case>();
			else					_SurroundingCases[ id ] = null;
			id++;

			ComputePositionFromTiled( x + 1, z, out positionToTest );
			positionToTest.y = 10;
			caze = RaycastCase( positionToTest, Vector3.down );
			if ( caze != null ) 		_SurroundingCases[ id ] = caze.GetComponent<Case>();
			else					_SurroundingCases[ id ] = null;
			id++;

			ComputePositionFromTiled( x, z + 1, out positionToTest );
			positionToTest.y = 10;
			caze = RaycastCase( positionToTest, Vector3.down );
			if ( caze != null ) 		_SurroundingCases[ id ] = caze.GetComponent<Case>();
			else					_SurroundingCases[ id ] = null;
			id++;

			ComputePositionFromTiled( x - 1, z - 1, out positionToTest );
			positionToTest.y = 10;
			caze = RaycastCase( positionToTest, Vector3.down );
			if ( caze != null ) 		_SurroundingCases[ id ] = caze.GetComponent<Case>();
			else					_SurroundingCases[ id ] = null;
			id++;

			ComputePositionFromTiled( x - 1, z, out positionToTest );
			positionToTest.y = 10;
			caze = RaycastCase( positionToTest, Vector3.down );
			if ( caze != null ) 		_SurroundingCases[ id ] = caze.GetComponent<Case>();
			else					_SurroundingCases[ id ] = null;
			id++;

			ComputePositionFromTiled( x - 1, z + 1, out positionToTest );
			positionToTest.y = 10;
			caze = RaycastCase( positionToTest, Vector3.down );
			if ( caze != null ) 		_SurroundingCases[ id ] = caze.GetComponent<Case>();
			else					_SurroundingCases[ id ] = null;

		}
		else // ligne impaire
		{
			ComputePositionFromTiled( x + 1, z - 1, out positionToTest );
			positionToTest.y = 10;
			caze = RaycastCase( positionToTest, Vector3.down );
			if ( caze != null ) 		_SurroundingCases[ id ] = caze.GetComponent<Case>();
			else					_SurroundingCases[ id ] = null;
			id++;

			ComputePositionFromTiled( x + 1, z, out positionToTest );
			positionToTest.y = 10;
			caze = RaycastCase( positionToTest, Vector3.down );
			if ( caze != null ) 		_SurroundingCases[ id ] = caze.GetComponent<Case>();
			else					_SurroundingCases[ id ] = null;
			id++;

			ComputePositionFromTiled( x + 1, z + 1, out positionToTest );
			positionToTest.y = 10;
			caze = RaycastCase( positionToTest, Vector3.down );
			if ( caze != null ) 		_SurroundingCases[ id ] = caze.GetComponent<Case>();
			else					_SurroundingCases[ id ] = null;
			id++;

			ComputePositionFromTiled( x, z - 1, out positionToTest );
			positionToTest.y = 10;
			caze = RaycastCase( positionToTest, Vector3.down );
			if ( caze != null ) 		_SurroundingCases[ id ] = caze.GetComponent<Case>();
			else					_SurroundingCases[ id ] = null;
			id++;

			ComputePositionFromTiled( x - 1, z, out positionToTest );
			positionToTest.y = 10;
			caze = RaycastCase( positionToTest, Vector3.down );
			if ( caze != null ) 		_SurroundingCases[ id ] = caze.GetComponent<Case>();
			else					_SurroundingCases[ id ] = null;
			id++;

			ComputePositionFromTiled( x, z + 1, out positionToTest );
			positionToTest.y = 10;
			caze = RaycastCase( positionToTest, Vector3.down );
			if ( caze != null ) 		_SurroundingCases[ id ] = caze.GetComponent<Case>();
			else					_SurroundingCases[ id ] = null;
		}

	}

}
