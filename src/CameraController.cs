/*
 * Drives a perspective camera over the hex map: dragging with the Select button pans, and the
 * scroll wheel zooms between a lower and upper height. Update turns input into a pending move
 * (direction plus remaining distance) and a pending zoom; LateUpdate spends a share of each every
 * frame, so motion eases out. SetPosition clamps every position to limits that ComputeLimits
 * derives from the map bounds, the camera height and the aspect ratio, recomputing them whenever
 * height or aspect changes. OnEnable must run with a Map present, or the component disables
 * itself.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

	[System.Serializable]
	public class PerspectiveInformations
	{
		public float FieldOfView = 55.0f;	

		public float Pitch = 60.0f;

		public float StartingY = 13.0f;
		public float LowerY = 5.0f;
		public float UpperY = 10.0f;

	}
	public PerspectiveInformations FieldOfViewSettings;

	public float	MoveSensitivity = 3.0f;
	public float	MaxMoveSpeed = 30.0f;
	public float	MoveSpeed = 5.0f;

	public float	ZoomSensitivity = 30.0f;
	public float	ZoomSpeed = 10.0f;

	/// <summary>
	/// Looks the component up on the main camera at each access and warns when it is absent.
	/// </summary>
	public static CameraController Current
	{
		get
		{
			CameraController ctrl = Camera.main.GetComponent<CameraController>();
			
			if( ctrl == null )			
				Debug.LogWarning( "CameraController not attached to Main Camera!" );
							
			return ctrl;
		}
	}

	public bool IsMoving
	{
		get
		{ 
			// Counts as moving only while more than 0.5 units of pending pan remain.
			return m_fCurrentMove > 0.5f;
		}
	}

	Camera	m_CameraComponent;
	Vector3 m_Direction = Vector3.zero;
	float	m_fCurrentMove = 0.0f;

	float	m_fCurrentZoom = 0.0f;

	bool	m_bIsZooming = false;

	float	m_fCurrentCameraRatio = 0.0f;

	Rect	m_MapBounds;
	Vector3	m_MapCenter;

	float	m_InvCosAngle;
	Rect	m_CameraLimits;
	float	m_ForwardDistanceToMap;
	bool	m_RepositionY;

	bool	m_FreezeCamera;

	void Awake()
	{
		m_CameraComponent = GetComponent< Camera >();

		FieldOfViewSettings.Pitch = Mathf.Clamp( FieldOfViewSettings.Pitch, 0.0f, 90.0f );
		// Equals 1 / sin(pitch) and turns a height change into a distance along the view
		// direction; pitch 60 gives about 1.155.
		m_InvCosAngle = 1.0f / Mathf.Cos( ( 90.0f - FieldOfViewSettings.Pitch ) * Mathf.Deg2Rad );
	}

	void OnEnable()
	{
		// Without a Camera or a Map there are no bounds to compute, so the controller turns itself
		// off.
		if( m_CameraComponent == null || !Map.Exists )
		{
			enabled = false;
			return;
		}

		m_CameraComponent.orthographic = false;

		transform.localEulerAngles = new Vector3( FieldOfViewSettings.Pitch, 0.0f, 0.0f );

		m_CameraComponent.fieldOfView = Mathf.Clamp( FieldOfViewSettings.FieldOfView, 0.0f, 90.0f );

		Vector3 position = transform.position;
		position.y = FieldOfViewSettings.StartingY;
		transform.position = position;

		Vector3 startTile = Vector3.zero;
		Vector3 endTile = Vector3.zero;

		// Bounds run from tile (-2, -2) to (SizeX + 1, SizeZ + 3), past the map's tile range on
		// every side.
		HexagonHelper.ComputePositionFromTiled( -2, -2, out startTile );
		HexagonHelper.ComputePositionFromTiled( Map.Instance.SizeX + 1, Map.Instance.SizeZ + 3, out endTile );

		m_MapBounds.xMin = startTile.x;
		m_MapBounds.xMax = endTile.x;

		m_MapBounds.yMin = startTile.z;
		m_MapBounds.yMax = endTile.z;

		HexagonHelper.ComputePositionFromTiled( Map.Instance.SizeX / 2, Map.Instance.SizeZ / 2, out m_MapCenter );

		ComputeLimits( );
		// Clamped once the limits of this height are known.
		SetPosition( position );
	}

	void Update()
	{
		// A window resize changes the visible ground area, so limits are rebuilt and the current
		// position re-clamped.
		if( m_CameraComponent.aspect != m_fCurrentCameraRatio )
		{
			ComputeLimits( );
			SetPosition( transform.position );
		}

		// Freezing stops only new input; pending moves and zooms still finish in LateUpdate.
		if( !m_FreezeCamera )
		{
			MoveController( );
			ZoomController( );
		}
	}

	void LateUpdate()
	{
		Vector3 frameMove = Vector3.zero;

		if( m_fCurrentMove > Time.deltaTime )
		{
			// Each frame moves deltaTime * MoveSpeed of what remains: at MoveSpeed 5 and 0.02 s
			// that is 10% per frame; if that share exceeds the remainder, the rest is spent at
			// once.
			float distanceToMove = Time.deltaTime * MoveSpeed * m_fCurrentMove;
			
			if( distanceToMove > m_fCurrentMove )
			{
				distanceToMove = m_fCurrentMove;
				m_fCurrentMove = 0.0f;
			}
			else
				m_fCurrentMove -= distanceToMove;
			
			frameMove = m_Direction * distanceToMove;
		}

		if( m_bIsZooming )
		{
			float distanceToZoom = Time.deltaTime * ZoomSpeed * m_fCurrentZoom;
			
			if( Mathf.Abs( distanceToZoom ) > Mathf.Abs( m_fCurrentZoom ) )
			{
				distanceToZoom = m_fCurrentZoom;
				m_fCurrentZoom = 0.0f;
			}
			else
				m_fCurrentZoom -= distanceToZoom;
			
			frameMove += transform.forward * distanceToZoom;

			// Zooming stops once the remaining zoom is no more than one frame's deltaTime.
			m_bIsZooming = Mathf.Abs( m_fCurrentZoom ) > Time.deltaTime;
		}

		if( frameMove.sqrMagnitude > 0.0f )
		{
			SetPosition( transform.position + frameMove );
		}
	}

	void MoveController()
	{
		Vector3 move = Input.GetButton( "Select" ) 
			? ( Input.GetAxis( "Mouse X" ) * transform.right )
				- ( Input.GetAxis( "Mouse Y" ) * Vector3.Cross( Vector3.up, transform.right ) )
			: Vector3.zero;

		if( move.sqrMagnitude > Time.deltaTime )
		{
			// The drag is negated so the map follows the cursor; movement below deltaTime squared
			// in length is ignored as jitter.
			m_Direction = move * -MoveSensitivity;

			m_fCurrentMove = Mathf.Clamp( m_Direction.magnitude, 0.0f, MaxMoveSpeed );
			m_Direction.Normalize();
		}
	}

	void ZoomController()
	{
		float mouseWheel = Input.GetAxis( "Mouse ScrollWheel" );

		Vector3 proposedPosition = transform.position + ( mouseWheel * ZoomSensitivity * transform.forward );

		float newHeight = proposedPosition.y;
		newHeight = Mathf.Clamp( newHeight, FieldOfViewSettings.LowerY, FieldOfViewSettings.UpperY );
		
		// The difference is positive when the clamped target is lower: from height 10 to 8 it is
		// 2, giving a zoom of about 2.31 along forward at pitch 60, which drops the camera by 2.
		newHeight = transform.position.y - newHeight;

		if( Mathf.Abs( newHeight ) > Time.deltaTime )
		{
			m_fCurrentZoom = newHeight * m_InvCosAngle;
			
			m_bIsZooming = Mathf.Abs( m_fCurrentZoom ) > Time.deltaTime;
		}
	}

	void ComputeLimits( )
	{
		m_fCurrentCameraRatio = m_CameraComponent.aspect;

		Vector3 currentPosition = transform.position;
		Plane planeToViewUp = new Plane( Vector3.up, Vector3.zero );

		// The ray through the viewport's lower-left corner hits the ground plane; the x distance
		// from the camera to that point is half the visible width, and the x limits are the map
		// bounds shrunk by it.
		Ray RayToIntersect = m_CameraComponent.ViewportPointToRay( Vector3.zero );

		float rayDistance;
		Vector3 lowerLeft = Vector3.zero;
		planeToViewUp.Raycast( RayToIntersect, out rayDistance );
		if( rayDistance != 0.0f )
		{
			lowerLeft = RayToIntersect.GetPoint( rayDistance );
		}

		Vector3 distanceDiff = currentPosition - lowerLeft;
		float distanceDiffX = Mathf.Abs( distanceDiff.x );

		m_CameraLimits.xMin = m_MapBounds.xMin + distanceDiffX;
		m_CameraLimits.xMax = m_MapBounds.xMax - distanceDiffX;

		// If the view is wider than the map, x is pinned to the map center, UpperY is lowered to
		// the current height and a zoom toward the ground is forced; m_RepositionY makes the next
		// fitting pass fix UpperY there and stop zooming.
		if( m_CameraLimits.xMax < m_CameraLimits.xMin )
		{
			m_CameraLimits.xMin = m_MapBounds.xMin + m_MapBounds.width * 0.5f;
			m_CameraLimits.xMax = m_CameraLimits.xMin;

			FieldOfViewSettings.UpperY = currentPosition.y;

			m_RepositionY = true;
			m_fCurrentZoom = 1.0f;
			m_bIsZooming = true;
		}
		else
		if( m_RepositionY )
		{
			FieldOfViewSettings.UpperY = currentPosition.y;

			m_RepositionY = false;
			m_fCurrentZoom = 0.0f;
			m_bIsZooming = false;
		}

		{
			float maxDistanceAngleOfView = 0.5f * FieldOfViewSettings.FieldOfView;
			// A ray at angle a below horizontal meets the ground h / tan(a) ahead, so the near and
			// far view edges use pitch plus and minus half the field of view.
			m_CameraLimits.yMin = m_MapBounds.yMin - currentPosition.y / Mathf.Tan( Mathf.Deg2Rad * ( FieldOfViewSettings.Pitch + maxDistanceAngleOfView ) );
			m_CameraLimits.yMax = m_MapBounds.yMax - currentPosition.y / Mathf.Tan( Mathf.Deg2Rad * ( FieldOfViewSettings.Pitch - maxDistanceAngleOfView ) );
		}

		if( m_CameraLimits.yMax < m_CameraLimits.yMin )
		{
			m_CameraLimits.yMin = m_MapBounds.yMin + m_MapBounds.height * 0.5f;
			m_CameraLimits.yMax = m_CameraLimits.yMin;
			
			FieldOfViewSettings.UpperY = currentPosition.y;

			m_RepositionY = true;
			m_fCurrentZoom = 1.0f;
			m_bIsZooming = true;
		}
		else
		if( m_RepositionY )
		{
			FieldOfViewSettings.UpperY = currentPosition.y;
			
			m_RepositionY = false;
			m_fCurrentZoom = 0.0f;
			m_bIsZooming = false;
		}

		// Distance along forward from the camera to the ground at screen center; at height 13 and
		// pitch 60 it is about 15.0.
		m_ForwardDistanceToMap = currentPosition.y * m_InvCosAngle;

	}

	void SetPosition( Vector3 _Position )
	{
		Vector3 finalPosition = _Position;

		// Height is clamped and applied first because the x and z limits depend on it.
		if( m_bIsZooming )
		{
			finalPosition.y = Mathf.Clamp( _Position.y, FieldOfViewSettings.LowerY, FieldOfViewSettings.UpperY );
			transform.position = finalPosition;

			ComputeLimits( );
		}

		finalPosition.x = Mathf.Clamp( _Position.x, m_CameraLimits.xMin, m_CameraLimits.xMax );
		finalPosition.z = Mathf.Clamp( _Position.z, m_CameraLimits.yMin, m_CameraLimits.yMax );

		transform.position = finalPosition;
	}

	public void SnapTo( Vector3 _MapPosition )
	{
		// Backs off along forward by the ground distance so the given map point lands at screen
		// center.
		SetPosition( _MapPosition - m_ForwardDistanceToMap * m_CameraComponent.transform.forward );
	}

	public void SmoothSnapTo( Vector3 _MapPosition )
	{
		Vector3 target = _MapPosition - m_ForwardDistanceToMap * m_CameraComponent.transform.forward;
		target.x = Mathf.Clamp( target.x, m_CameraLimits.xMin, m_CameraLimits.xMax );
		target.z = Mathf.Clamp( target.z, m_CameraLimits.yMin, m_CameraLimits.yMax );

		m_Direction = target - transform.position;
		m_Direction.y = 0.0f;

		// Pending distance is capped at MaxMoveSpeed, so a target 50 units away is approached by
		// at most 30.
		m_fCurrentMove = Mathf.Clamp( m_Direction.magnitude, 0.0f, MaxMoveSpeed );
		m_Direction.Normalize();
	}

	public void SnapToCenter()
	{
		SnapTo( m_MapCenter );
	}

	public void SmoothCenter()
	{
		SmoothSnapTo( m_MapCenter );
	}

	public void FreezeCamera( bool _Freeze )
	{
		m_FreezeCamera = _Freeze;
	}
}
