/*
 * Tracks the tile and squadron picked with the mouse and drives the cursor's state machine. Awake
 * creates the info UI, binds the action buttons and the rotate hexagon, then enters the wait
 * state. SelectCase clears the previous pick, highlights the new tile and squadron, fills the info
 * bar and switches to the requested state. The singleton accessor falls back to a search under the
 * UIRoot.
 */
using UnityEngine;

public class CursorSelection : FSM<CursorSelection>
{
	public const float SELECTION_Y = 0.4f;

	private static CursorSelection s_Instance = null;
	public static CursorSelection Instance
	{
		get
		{
			if ( Exists == false )
			{
				// This search includes inactive children, so an inactive cursor is still found
				// after the FindObjectOfType search in Exists returns nothing.
				CursorSelection[] list = FindObjectOfType<UIRoot>().GetComponentsInChildren<CursorSelection>( true );
				if ( list.Length > 0 )
					s_Instance = list[ 0 ];
			}
			return s_Instance;
		}
	}
	
	public static bool Exists
	{
		get 
		{
			if ( s_Instance )
				return ( s_Instance != null );
			s_Instance = GameObject.FindObjectOfType<CursorSelection>();
			return ( s_Instance != null );
		}
	}

	public Case CurrentCase { get; private set; }
	public Squadron CurrentSquadron { get; private set; }

	public UIButton MoveButton { get; private set; }
	public UIButton RotateButton { get; private set; }
	public UIButton InfoButton { get; private set; }
	public UIButton AttackButton { get; private set; }
	public UIButton RepairButton { get; private set; }
	public UIButton TransportButton { get; private set; }

	public GameObject RotateHexagon { get; private set; }
	public GameObject RotateHexagonPrefab;
	private UIUnitInfos m_Infos;

	public enum eTypeAction
	{
		Move = 0,
		Rotate,
		Info,
		Attack,
		Repair,
		Transport,
	}

	public void BaseSetup()
	{
		// creat info Objects
		MenuManager.CreateInfoBar( true );
		MenuManager.CreateInfoMenu( true );
		// Each button is tested against the action names in enum order and fills only the first
		// slot whose name it contains.
		if ( MoveButton == null || RotateButton == null || InfoButton == null || AttackButton == null || RepairButton == null || TransportButton == null )
		{
			UIButton[] buttons = gameObject.GetComponentsInChildren<UIButton>( true );
			foreach ( UIButton button in buttons )
			{
				if ( button.name.Contains( eTypeAction.Move.ToString() ) )
				{
					MoveButton = button;
				}
				else if ( button.name.Contains( eTypeAction.Rotate.ToString() ) )
				{
					RotateButton = button;
				}
				else if ( button.name.Contains( eTypeAction.Info.ToString() ) )
				{
					InfoButton = button;
				}
				else if ( button.name.Contains( eTypeAction.Attack.ToString() ) )
				{
					AttackButton = button;
				}
				else if ( button.name.Contains( eTypeAction.Repair.ToString() ) )
				{
					RepairButton = button;
				}
				else if ( button.name.Contains( eTypeAction.Transport.ToString() ) )
				{
					TransportButton = button;
				}
			}
		}

		// Created once, with no parent.
		if ( RotateHexagonPrefab != null && RotateHexagon == null )
		{
			RotateHexagon = Instantiate( RotateHexagonPrefab ) as GameObject;
		}
	}

	void Awake()
	{
		BaseSetup();

		ChangeState<DefaultStateWait<CursorSelection>>();
	}

	void OnEnable()
	{
		// The component is cached on the first enable where the info bar exists and is not looked
		// up again.
		if ( m_Infos == false && MenuManager.HasInfoBar == true )
			m_Infos = MenuManager.InfoBar.GetComponent<UIUnitInfos>();
	}

	public void SelectCase<CursorState>( Case _Case ) where CursorState : State<CursorSelection>, new()
	{
		SelectCase<CursorState>( _Case, _Case.LinkedSquadron );
	}

	public void SelectCase<CursorState>( Case _Case, Squadron _Squadron  ) where CursorState : State<CursorSelection>, new()
	{
		// Clearing first turns the previous tile's highlight off and hides the info UI before the
		// new pick is shown.
		UnselectCase();
		if ( _Case )
		{
			// center camera on selection
			if ( PlayerPrefs.HasKey( "CenterOnSelection" ) == true && PlayerPrefs.GetInt( "CenterOnSelection" ) == 1 )
				GameManager.Instance.CameraCtrl.SmoothSnapTo( _Case.transform.position );

			CurrentCase = _Case;
			CurrentSquadron = _Squadron;
			CurrentCase.Select();
			if ( CurrentSquadron != null )
			{
				if ( m_Infos )
				{
					m_Infos.SetSquadron( CurrentSquadron );
					MenuManager.ShowInfoBar( false ); 
				}
				CurrentSquadron.Select();
			}
		}
		// The state changes even for a null _Case, so passing null clears the selection and still
		// moves the cursor to CursorState.
		ChangeState<CursorState>();
	}

	public void UnselectCase()
	{
		if ( CurrentSquadron != null ) 
		{
			MenuManager.HideInfoBar( false );
			MenuManager.HideInfoMenu( false );
		}
		if ( CurrentCase != null )
		{
			CurrentCase.Unselect( true );
		}
		CurrentCase = null;
		CurrentSquadron = null;
	}

	public Case RaycastCase()
	{
		// Raycast
		RaycastHit hit;

		// The ray stops at the camera's far clip plane and hits only the map layer. Null comes
		// back when the hit object has no Case.
		if ( Physics.Raycast( Camera.main.ScreenPointToRay( Input.mousePosition ), out hit, Camera.main.farClipPlane, Map.s_MapLayerMask ) )
		{
			// if it de case
			Case hitCase = hit.transform.gameObject.GetComponent<Case>();
			if ( hitCase )
			{
				return hitCase;
			}
		}
		return null;
	}
}
