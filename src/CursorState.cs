/*
 * Cursor states for a turn-based hex map, each a State<CursorSelection> that the shared machine
 * m_FSM switches between with ChangeState or SelectCase. A press and release over the same raycast
 * case counts as a click. In CursorStateBasic, a click on the current player's idle squadron opens
 * CursorStateMenuSquadron, and a click on an owned building opens CursorStateMenuBuilding. The
 * squadron menu's buttons lead to the move, rotate, info, attack (also used for repair) and
 * transport states, and the shown states end by returning to CursorStateBasic. The states share
 * m_FSM.CurrentSquadron, CurrentCase, the menu buttons and RotateHexagon, and the menu states
 * freeze the camera in Start and unfreeze it in End.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Highlights every case the current squadron can attack and, on a first click, marks a target. A
/// second click on that same target launches the attack; other clicks retarget or leave the state.
/// </summary>
public class CursorStateAttack : State<CursorSelection>
{
	/// <summary>
	/// Tile coordinates of the squadron's primary case, read from the case name in Start; ranges
	/// are measured from here.
	/// </summary>
	private int m_CurrentCaseX = -1; 
	private int m_CurrentCaseZ = -1;
	
	/// <summary>
	/// Tile coordinates of the squadron's second case, used only when SecondaryLinkedCase is set.
	/// </summary>
	private int m_SecondaryCaseX = -1; 
	private int m_SecondaryCaseZ = -1;

	/// <summary>
	/// Three range bands, filled in Start by sorting the ground, air and sea max ranges from lowest
	/// to highest. Each band has an exclusive lower bound, an inclusive upper bound and the
	/// highlight type for its cases.
	/// </summary>
	private int m_MinMinRange = -1; private int m_MinRange = -1; private CaseSelection.eHexagonType m_MinMove;
	private int m_MedMinRange = -1; private int m_MedRange = -1; private CaseSelection.eHexagonType m_MedMove;
	private int m_MaxMinRange = -1; private int m_MaxRange = -1; private CaseSelection.eHexagonType m_MaxMove;

	/// <summary>
	/// Case under the cursor when the button went down; a release counts only if it lands on this
	/// same case.
	/// </summary>
	private Case m_RayCase; 
	private Case m_HitCase;
	private Squadron m_HitSquadron;
	private Building m_HitBuilding;

	/// <summary>
	/// Targets from SquadronsManager: squadrons, or objects matched through their Case component.
	/// </summary>
	private List<GameObject> m_OpponentsReachable = new List<GameObject>();

	/// <summary>
	/// Set once Attack has been called, so later releases can't pick or launch another target.
	/// </summary>
	private bool m_IsAttacking;

	#region Main Functions

	/// <summary>
	/// Highlights one tile as the range loops visit it. Tiles with a reachable opponent get
	/// AttackValid; otherwise the first band containing the distance wins.
	/// </summary>
	private void SelectAttackRange(int _PosX, int _PosZ)
	{
		if (_PosX >= 0 && _PosX < Map.Instance.SizeX &&
		    _PosZ >= 0 && _PosZ < Map.Instance.SizeZ)
		{
			Case currentCase = Map.Instance.MappedCases[_PosX, _PosZ];
			
			// Compute distance to center and to potential secondary center.
			int currentDistance = HexagonHelper.GetDistance(m_CurrentCaseX, m_CurrentCaseZ, _PosX, _PosZ);
			
			// Two-case squadrons measure from whichever of their cases is nearer.
			if(m_FSM.CurrentSquadron.SecondaryLinkedCase != null)
			{
				int secondaryDistance = HexagonHelper.GetDistance(m_SecondaryCaseX, m_SecondaryCaseZ, _PosX, _PosZ);
				
				if(secondaryDistance < currentDistance)
				{
					currentDistance = secondaryDistance;
				}
			}
			
			int caseX = -1, caseZ = -1;
			
			if(currentCase != null)
				currentCase.GetTiledPositionFromName(out caseX, out caseZ);

			// Only a case whose name encodes the same tile position is highlighted.
			if(currentCase != null && _PosX == caseX && _PosZ == caseZ)
			{
				if(HaveOpponentReachable(currentCase))
				{
					currentCase.Select(CaseSelection.eHexagonType.AttackValid);
				}
				else if(currentDistance <= m_MinRange && currentDistance > m_MinMinRange)
				{
					currentCase.Select(m_MinMove);
				}
				else if(currentDistance <= m_MedRange && currentDistance > m_MedMinRange)
				{
					currentCase.Select(m_MedMove);
				}
				else if(currentDistance > m_MaxMinRange)
				{
					currentCase.Select(m_MaxMove);
				}
			}
		}
	}

	/// <summary>
	/// Clears one tile's highlight but leaves the cases of the targeted squadron marked.
	/// </summary>
	private void UnselectAttackRange(int _PosX, int _PosZ)
	{
		if (_PosX >= 0 && _PosX < Map.Instance.SizeX &&
			_PosZ >= 0 && _PosZ < Map.Instance.SizeZ)
		{
			Case currentCase = Map.Instance.MappedCases[_PosX, _PosZ];

			if(currentCase != null)
			{
				if(m_HitSquadron == null || !m_HitSquadron.IsLinkedToCase(currentCase))
				{
					currentCase.Unselect(true);
				}
			}
		}
	}

	#endregion

	#region State Callbacks

	/// <summary>
	/// Leaves at once for CursorStateBasic if there is no squadron or it can't attack. Otherwise it
	/// sorts the ranges into bands and paints them around each of the squadron's cases.
	/// </summary>
	public override void Start ()
	{
		base.Start ();

		if(m_FSM.CurrentSquadron == null || !m_FSM.CurrentSquadron.CanAttack())
		{
			m_FSM.ChangeState<CursorStateBasic>();
			return;
		}

		// The null argument's meaning is defined by GetOpponentsReachable.
		m_OpponentsReachable = SquadronsManager.Instance.GetOpponentsReachable(m_FSM.CurrentSquadron, null);

		// Compute groud range.
		if(m_FSM.CurrentSquadron.Skills.GroundMaxRange <= m_FSM.CurrentSquadron.Skills.AirMaxRange)
		{
			// The ground range goes to the min band when it is the lowest max range.
			if(m_FSM.CurrentSquadron.Skills.GroundMaxRange <= m_FSM.CurrentSquadron.Skills.SeaMaxRange) // Ground < Sea < Air
			{
				m_MinMinRange = m_FSM.CurrentSquadron.Skills.GroundMinRange;
				m_MinRange = m_FSM.CurrentSquadron.Skills.GroundMaxRange;
				m_MinMove = CaseSelection.eHexagonType.AttackAll;
			}
			else // Ground < Air < Sea
			{
				m_MedMinRange = m_FSM.CurrentSquadron.Skills.GroundMinRange;
				m_MedRange = m_FSM.CurrentSquadron.Skills.GroundMaxRange;
				m_MedMove = CaseSelection.eHexagonType.AttackAll;
			}
		}
		else if(m_FSM.CurrentSquadron.Skills.GroundMaxRange <= m_FSM.CurrentSquadron.Skills.SeaMaxRange) // Air < Ground < Sea
		{
			// Reached only when ground exceeds air but not sea, so ground takes the middle band.
			m_MedMinRange = m_FSM.CurrentSquadron.Skills.GroundMinRange;
			m_MedRange = m_FSM.CurrentSquadron.Skills.GroundMaxRange;
			m_MedMove = CaseSelection.eHexagonType.Attack;
		}
		else // Air < Sea < Ground
		{
			// Ground exceeds both other ranges, so it takes the max band.
			m_MaxMinRange = m_FSM.CurrentSquadron.Skills.GroundMinRange;
			m_MaxRange = m_FSM.CurrentSquadron.Skills.GroundMaxRange;
			m_MaxMove = CaseSelection.eHexagonType.Attack;
		}

		// Compute air range.
		if(m_FSM.CurrentSquadron.Skills.AirMaxRange <= m_FSM.CurrentSquadron.Skills.SeaMaxRange)
		{
			// With the fields at their initial -1, a still-empty band is the lowest free slot.
			// Every ordering fills all three bands, so m_MaxRange is set before the loops.
			// Example: ground 3, air 2, sea 5 gives ground med, air min, sea max.
			if(m_MinRange == -1) // no more current, thus lowest
			{
				m_MinMinRange = m_FSM.CurrentSquadron.Skills.AirMinRange;
				m_MinRange = m_FSM.CurrentSquadron.Skills.AirMaxRange;
				m_MinMove = CaseSelection.eHexagonType.AttackAll;
			}
			else
			{
				m_MedMinRange = m_FSM.CurrentSquadron.Skills.AirMinRange;
				m_MedRange = m_FSM.CurrentSquadron.Skills.AirMaxRange;
				m_MedMove = CaseSelection.eHexagonType.AttackAll;
			}
			
			if(m_MedRange == -1) // no more current, thus lowest
			{
				m_MedMinRange = m_FSM.CurrentSquadron.Skills.SeaMinRange;
				m_MedRange = m_FSM.CurrentSquadron.Skills.SeaMaxRange;
				m_MedMove = CaseSelection.eHexagonType.Attack;
			}
			else
			{
				m_MaxMinRange = m_FSM.CurrentSquadron.Skills.SeaMinRange;
				m_MaxRange = m_FSM.CurrentSquadron.Skills.SeaMaxRange;
				m_MaxMove = CaseSelection.eHexagonType.Attack;
			}
		}
		else
		{
			if(m_MinRange == -1) // no more current, thus lowest
			{
				m_MinMinRange = m_FSM.CurrentSquadron.Skills.SeaMinRange;
				m_MinRange = m_FSM.CurrentSquadron.Skills.SeaMaxRange;
				m_MinMove = CaseSelection.eHexagonType.AttackAll;
			}
			else
			{
				m_MedMinRange = m_FSM.CurrentSquadron.Skills.SeaMinRange;
				m_MedRange = m_FSM.CurrentSquadron.Skills.SeaMaxRange;
				m_MedMove = CaseSelection.eHexagonType.AttackAll;
			}
			
			if(m_MedRange == -1) // no more current, thus lowest
			{
				m_MedMinRange = m_FSM.CurrentSquadron.Skills.AirMinRange;
				m_MedRange = m_FSM.CurrentSquadron.Skills.AirMaxRange;
				m_MedMove = CaseSelection.eHexagonType.AttackAll;
			}
			else
			{
				m_MaxMinRange = m_FSM.CurrentSquadron.Skills.AirMinRange;
				m_MaxRange = m_FSM.CurrentSquadron.Skills.AirMaxRange;
				m_MaxMove = CaseSelection.eHexagonType.AttackAir;
			}
		}

		// m_MaxRange is the loop radius, so the highest band bounds the painted area.
		m_FSM.CurrentCase.GetTiledPositionFromName(out m_CurrentCaseX, out m_CurrentCaseZ);
		HexagonHelper.HexagonLoopAroundPositionOutsideInside(m_CurrentCaseX, m_CurrentCaseZ, m_MaxRange, SelectAttackRange);

		if(m_FSM.CurrentSquadron.SecondaryLinkedCase != null)
		{
			m_FSM.CurrentSquadron.SecondaryLinkedCase.GetTiledPositionFromName(out m_SecondaryCaseX, out m_SecondaryCaseZ);
			HexagonHelper.HexagonLoopAroundPositionOutsideInside(m_SecondaryCaseX, m_SecondaryCaseZ, m_MaxRange, SelectAttackRange);
		}
	}

	public override void Update ()
	{
		base.Update ();

		// Dropping the pressed case while the camera pans keeps a drag from counting as a click.
		if(GameManager.Instance.CameraCtrl.IsMoving) // At each frame we must make sure it is still checked !
		{
			m_RayCase = null;
			return;
		}

		if(Input.GetMouseButtonDown(0))
		{
			m_RayCase = m_FSM.RaycastCase();
		}
		else if(Input.GetMouseButtonUp(0) && m_RayCase != null && !m_IsAttacking)
		{
			// m_RayCase is non-null here, so equality also means hitCase is non-null.
			Case hitCase = m_FSM.RaycastCase();

			if(m_RayCase == hitCase)
			{
				// A second click on the already chosen squadron or building confirms the attack.
				// The highlights are cleared first, and EndSquadronAttack runs when the attack
				// finishes.
				if(m_HitSquadron != null && m_HitSquadron == hitCase.LinkedSquadron ||
					m_HitBuilding != null && m_HitCase == hitCase)
				{
					m_IsAttacking = true;

					HexagonHelper.HexagonLoopAroundPositionOutsideInside(m_CurrentCaseX, m_CurrentCaseZ, m_MaxRange, UnselectAttackRange);

					if(m_FSM.CurrentSquadron.SecondaryLinkedCase != null)
					{
						HexagonHelper.HexagonLoopAroundPositionOutsideInside(m_SecondaryCaseX, m_SecondaryCaseZ, m_MaxRange, UnselectAttackRange);
					}

					if(m_HitSquadron != null)
					{
						m_FSM.CurrentSquadron.Attack(m_HitSquadron.gameObject, EndSquadronAttack);
					}
					else
					{
						m_FSM.CurrentSquadron.Attack(m_HitBuilding.gameObject, EndSquadronAttack);
					}
				}
				else if(m_HitCase == hitCase && m_HitSquadron == null && m_FSM.CurrentSquadron.CanAttack(m_HitCase))
				{
					// A chosen empty case can also be attacked if CanAttack allows it.
					m_IsAttacking = true;
					
					HexagonHelper.HexagonLoopAroundPositionOutsideInside(m_CurrentCaseX, m_CurrentCaseZ, m_MaxRange, UnselectAttackRange);
					
					if(m_FSM.CurrentSquadron.SecondaryLinkedCase != null)
					{
						HexagonHelper.HexagonLoopAroundPositionOutsideInside(m_SecondaryCaseX, m_SecondaryCaseZ, m_MaxRange, UnselectAttackRange);
					}
					
					m_FSM.CurrentSquadron.Attack(m_HitCase.gameObject, EndSquadronAttack);
				}
				else if(m_HitCase != null && m_HitCase != hitCase)
				{
					// Clicking elsewhere drops the earlier target and its highlight before a new
					// one is tried.
					m_HitCase.Unselect(true);
					m_HitCase = null;
					m_HitSquadron = null;
					m_HitBuilding = null;
				}

				// The clicked case is offered as a new target: its squadron, its building, or the
				// bare case when both are absent.
				Squadron hitSquadron = hitCase.LinkedSquadron;
				Building hitBuilding = hitCase.GetComponent<Building>();

				if(!m_IsAttacking)
				{
					if(hitCase && HaveOpponentReachable(hitCase) && (m_FSM.CurrentSquadron.CanAttack(hitSquadron) || m_FSM.CurrentSquadron.CanAttack(hitBuilding) || 
					   (m_FSM.CurrentSquadron.CanAttack(hitCase) && hitSquadron == null && hitBuilding == null)))
					{
						m_HitCase = hitCase;
						m_HitSquadron = hitSquadron;
						m_HitBuilding = hitBuilding;
						
						m_HitCase.Select();
					}
				}

				// A click that picked no attackable target clears the ranges and cancels back to
				// the basic cursor.
				if(!m_IsAttacking && m_HitSquadron == null && m_HitBuilding == null && !m_FSM.CurrentSquadron.CanAttack(m_HitCase))
				{
					HexagonHelper.HexagonLoopAroundPositionOutsideInside(m_CurrentCaseX, m_CurrentCaseZ, m_MaxRange, UnselectAttackRange);
					
					if(m_FSM.CurrentSquadron.SecondaryLinkedCase != null)
					{
						HexagonHelper.HexagonLoopAroundPositionOutsideInside(m_SecondaryCaseX, m_SecondaryCaseZ, m_MaxRange, UnselectAttackRange);
					}

					m_FSM.ChangeState<CursorStateBasic>();
				}
			}
		}
	}

	/// <summary>
	/// Removes the target's highlight. A squadron target may span two cases, so both of its linked
	/// cases are cleared.
	/// </summary>
	public override void End ()
	{
		base.End ();

		if(m_HitSquadron != null)
		{
			if(m_HitSquadron.LinkedCase)
			{
				m_HitSquadron.LinkedCase.Unselect(true);
			}

			if(m_HitSquadron.SecondaryLinkedCase)
			{
				m_HitSquadron.SecondaryLinkedCase.Unselect(true);
			}
			
			// Cleared so the lines below don't unselect a case already handled through the
			// squadron.
			m_HitCase = null;
		}

		if(m_HitCase != null)
		{
			m_HitCase.Unselect(true);
		}
	}

	#endregion

	#region Callback Functions

	/// <summary>
	/// Tells whether a case holds a reachable opponent; the search is linear over
	/// m_OpponentsReachable.
	/// </summary>
	private bool HaveOpponentReachable(Case _Case)
	{
		foreach(GameObject tmpGO in m_OpponentsReachable)
		{
			Squadron tmpSquadron = tmpGO.GetComponent<Squadron>();
			Case tmpCase = tmpGO.GetComponent<Case>();

			// Non-squadron entries match by their own Case component; squadrons match any case
			// they are linked to.
			if(tmpSquadron == null && tmpCase == _Case || tmpSquadron != null && tmpSquadron.IsLinkedToCase(_Case))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Called by Squadron.Attack when the attack finishes.
	/// </summary>
	private void EndSquadronAttack(Squadron _EndSquadronAttack)
	{
		m_FSM.ChangeState<CursorStateBasic>();
	}

	#endregion
}

/// <summary>
/// Idle cursor: a click on one of the player's squadrons or buildings opens that object's menu.
/// </summary>
public class CursorStateBasic : State<CursorSelection>
{
	private Case m_HitCase;
	private CameraController m_CameraCtrl;

	#region State Callbacks

	public override void Start ()
	{
		base.Start ();

		// Any previous case selection is cleared on entry.
		m_CameraCtrl = CameraController.Current;
		m_FSM.UnselectCase();
	}

	public override void Update ()
	{
		base.Update ();

		// Input is ignored while the camera moves or after the game ends, and a pending press is
		// discarded.
		if(m_CameraCtrl.IsMoving || GameManager.Instance.IsGameEnded) // At each frame we must make sure it is still checked !
		{
			m_HitCase = null;
			return;
		}
		
		if(Input.GetMouseButtonDown(0))
		{
			m_HitCase = m_FSM.RaycastCase();
		}
		else if(Input.GetMouseButtonUp(0) && m_HitCase != null)
		{
			Case hitCase = m_FSM.RaycastCase();

			if(m_HitCase == hitCase)
			{
				Building hitBuilding = m_HitCase.GetComponent<Building>();
				
				// The squadron must belong to the current player's side, be in its basic state and
				// be alive. The menu opens on its LinkedCase even if the click landed on another
				// of its cases.
				if(m_HitCase.LinkedSquadron && GameManager.Instance.CurrentPlayer.Side == m_HitCase.LinkedSquadron.Informations.Country && 
				   m_HitCase.LinkedSquadron.IsInState<SquadronStateBasic>() && m_HitCase.LinkedSquadron.IsAlive)
				{
					m_FSM.SelectCase<CursorStateMenuSquadron>(m_HitCase.LinkedSquadron.LinkedCase);
				}
				else if(hitBuilding != null && hitBuilding.InstInformations.IsOwned && GameManager.Instance.CurrentPlayer.Side == hitBuilding.InstInformations.Owner)
				{
					// Buildings need an owner equal to the current player's side.
					m_FSM.SelectCase<CursorStateMenuBuilding>(m_HitCase);
				}
			}
		}
	}

	#endregion
}

/// <summary>
/// Shows the info panel for the current squadron with the camera frozen, and returns to the
/// squadron menu when the panel closes.
/// </summary>
public class CursorStateInfo : State<CursorSelection>
{
	private UIExtendedUnitInfos m_UnitInfos;

	#region State Callbacks

	public override void Start ()
	{
		base.Start ();

		GameManager.Instance.CameraCtrl.FreezeCamera(true);

		// The panel is set up through StartManager's started callback rather than immediately.
		StartManager.Instance.AddCallbackWhenStarted(SetupUnitInfos);
	}

	public override void End ()
	{
		GameManager.Instance.CameraCtrl.FreezeCamera(false);

		base.End ();
	}

	#endregion

	#region Functions

	private void SetupUnitInfos()
	{
		// The panel component is looked up once and kept.
		if(!m_UnitInfos && MenuManager.HasInfoMenu)
		{
			m_UnitInfos = MenuManager.InfoMenu.GetComponent<UIExtendedUnitInfos>();
		}

		// Without a panel or a squadron, the state falls straight back to the squadron menu.
		if(!m_UnitInfos || m_FSM.CurrentSquadron == null)
		{
			BackToMenuSquadron();
			return;
		}

		m_UnitInfos.SetSquadron(m_FSM.CurrentSquadron);
		// The panel's close event brings the cursor back to the squadron menu.
		EventDelegate.Add (m_UnitInfos.onCloseCall, BackToMenuSquadron);

		MenuManager.ShowInfoMenu(false);
	}


	private void BackToMenuSquadron()
	{
		m_FSM.ChangeState<CursorStateMenuSquadron>();
	}

	#endregion
}

/// <summary>
/// Places and shows the building menu for the selected case; closing it returns to the basic
/// cursor.
/// </summary>
public class CursorStateMenuBuilding : State<CursorSelection>
{
	private UIBuildingMenu m_MenuInstance;

	#region States Callbacks
	
	public override void Start ()
	{
		base.Start ();

		SetupMenuPosition();

		// The menu is created now but filled later, through the started callback.
		MenuManager.CreateBuildingMenu(true);
		StartManager.Instance.AddCallbackWhenStarted(SetupAndSetBuilding);
		
		GameManager.Instance.CameraCtrl.FreezeCamera(true);
	}

	/// <summary>
	/// Shows the menu and binds it to the case's building, closing at once if the case has no
	/// Building.
	/// </summary>
	private void SetupAndSetBuilding()
	{
		MenuManager.ShowBuildingMenu(false);

		m_MenuInstance = MenuManager.BuildingMenu.GetComponent<UIBuildingMenu>();
		Building tmpBuilding = m_FSM.CurrentCase.GetComponent<Building>();

		Debug.Log("Building is " + (tmpBuilding ? tmpBuilding.name : "(null)") + "\n" +
		          "Menu Instance is " + (m_MenuInstance ? m_MenuInstance.name : "(null)"));

		if(tmpBuilding == null)
		{
			Close();
		}
		else
		{
			m_MenuInstance.Setup(tmpBuilding);
		}

		// End removes this same handler, so each Start adds it once.
		EventDelegate.Add(m_MenuInstance.onCloseCall, Close);
	}

	/// <summary>
	/// WorldToScreenPoint has its origin at the bottom-left corner; subtracting half the screen
	/// turns that into an offset from the centre. Example: 1920x1080, point (1200, 300) gives (240,
	/// -240).
	/// </summary>
	private void SetupMenuPosition()
	{
		// Set position based on selected case's position
		
		Vector3 screenLocation = Camera.main.WorldToScreenPoint(m_FSM.CurrentCase.transform.position);
		screenLocation.x -= Screen.width * 0.5f;
		screenLocation.y -= Screen.height * 0.5f;
		
		m_FSM.transform.localPosition = screenLocation;
	}

	private void Close()
	{
		m_FSM.ChangeState<CursorStateBasic>();
	}
	
	public override void End ()
	{
		base.End ();

		MenuManager.HideBuildingMenu(false);
		MenuManager.HideInfoMenu(false);

		EventDelegate.Remove(m_MenuInstance.onCloseCall, Close);

		GameManager.Instance.CameraCtrl.FreezeCamera(false);
	}
	
	#endregion
}

/// <summary>
/// Radial menu for the selected squadron. Enabled buttons get a handler that switches the cursor to
/// the matching action state.
/// </summary>
public class CursorStateMenuSquadron : State<CursorSelection>
{
	private bool m_HasClicked = false;

	#region States Callbacks

	public override void Start ()
	{
		base.Start ();

		// With no squadron there is nothing to act on, so it returns to the basic cursor.
		if(m_FSM.CurrentSquadron == null)
		{
			m_FSM.ChangeState<CursorStateBasic>();
			return;
		}

		GameManager.Instance.CameraCtrl.FreezeCamera(true);

		m_FSM.BaseSetup();

		// A handler is added only to enabled buttons; End removes all handlers.
		m_FSM.MoveButton.isEnabled = m_FSM.CurrentSquadron.CanMove();
		if(m_FSM.MoveButton.isEnabled)
		{
			EventDelegate.Add(m_FSM.MoveButton.onClick, OnMove);
		}

		m_FSM.RotateButton.isEnabled = m_FSM.CurrentSquadron.Skills.CanRotate;
		if(m_FSM.RotateButton.isEnabled)
		{
			EventDelegate.Add(m_FSM.RotateButton.onClick, OnRotate);
		}

		EventDelegate.Add(m_FSM.InfoButton.onClick, OnInfo);

		m_FSM.AttackButton.gameObject.SetActive(false);
		m_FSM.RepairButton.gameObject.SetActive(false);
		m_FSM.TransportButton.gameObject.SetActive(false);

		// Only one of attack, repair or transport is shown; a combat squad takes precedence.
		if(m_FSM.CurrentSquadron.Skills.CombatSquad)
		{
			m_FSM.AttackButton.gameObject.SetActive(true);
			m_FSM.AttackButton.isEnabled = m_FSM.CurrentSquadron.CanAttack();

			if(m_FSM.AttackButton.isEnabled)
			{
				EventDelegate.Add(m_FSM.AttackButton.onClick, OnAttack);
			}
		}
		else if(m_FSM.CurrentSquadron.Skills.RepairSquad)
		{
			m_FSM.RepairButton.gameObject.SetActive(true);
			// Repair uses CanAttack to decide whether it is available.
			m_FSM.RepairButton.isEnabled = m_FSM.CurrentSquadron.CanAttack();
			
			if(m_FSM.RepairButton.isEnabled)
			{
				EventDelegate.Add(m_FSM.RepairButton.onClick, OnRepair);
			}
		}
		else if(m_FSM.CurrentSquadron.Skills.TransportSquad)
		{
			m_FSM.TransportButton.gameObject.SetActive(true);
			// Transport is enabled only while the squadron carries garrisoned units.
			m_FSM.TransportButton.isEnabled = m_FSM.CurrentSquadron.NumGarrisonedUnits() > 0;
			
			if(m_FSM.TransportButton.isEnabled)
			{
				EventDelegate.Add(m_FSM.TransportButton.onClick, OnTransport);
			}
		}

		SetupMenuPosition();

		// The first child holds the visible menu; End hides it again.
		m_FSM.transform.GetChild(0).gameObject.SetActive(true);
	}

	private void SetupMenuPosition()
	{
		// Set position based on selected squadron's position

		Vector3 screenLocation = Camera.main.WorldToScreenPoint(m_FSM.CurrentCase.transform.position);
		screenLocation.x -= Screen.width * 0.5f;
		screenLocation.y -= Screen.height * 0.5f;

		m_FSM.transform.localPosition = screenLocation;
	}
	
	/// <summary>
	/// The menu is re-placed each frame so it follows the squadron on screen.
	/// </summary>
	public override void Update ()
	{
		base.Update ();

		SetupMenuPosition();

		// A release counts only after a press seen in this state, so the release from the click
		// that opened the menu doesn't close it.
		if(Input.GetMouseButtonDown(0))
		{
			m_HasClicked = true;
		}

		if(m_HasClicked && Input.GetMouseButtonUp(0))
		{
			m_FSM.ChangeState<CursorStateBasic>();
		}
	}

	public override void End ()
	{
		base.End ();

		m_FSM.transform.GetChild(0).gameObject.SetActive(false);

		GameManager.Instance.CameraCtrl.FreezeCamera(false);

		EventDelegate.Remove(m_FSM.MoveButton.onClick, OnMove);
		EventDelegate.Remove(m_FSM.RotateButton.onClick, OnRotate);
		EventDelegate.Remove(m_FSM.InfoButton.onClick, OnInfo);
		EventDelegate.Remove(m_FSM.AttackButton.onClick, OnAttack);
		EventDelegate.Remove(m_FSM.RepairButton.onClick, OnRepair);
		EventDelegate.Remove(m_FSM.TransportButton.onClick, OnTransport);
	}
	
	#endregion

	#region Callbacks Functions

	private void OnMove()
	{
		SelectMenu(CursorSelection.eTypeAction.Move);
	}

	private void OnRotate()
	{
		SelectMenu(CursorSelection.eTypeAction.Rotate);
	}

	private void OnInfo()
	{
		SelectMenu(CursorSelection.eTypeAction.Info);
	}
	
	private void OnAttack()
	{
		SelectMenu(CursorSelection.eTypeAction.Attack);
	}

	private void OnRepair()
	{
		SelectMenu(CursorSelection.eTypeAction.Repair);
	}

	private void OnTransport()
	{
		SelectMenu(CursorSelection.eTypeAction.Transport);
	}
	
	#endregion

	#region Main Functions

	/// <summary>
	/// Maps a button's action to the next cursor state; any other value returns to the basic
	/// cursor.
	/// </summary>
	private void SelectMenu(CursorSelection.eTypeAction _Action)
	{
		switch(_Action)
		{
		case CursorSelection.eTypeAction.Move:
			m_FSM.ChangeState<CursorStateMove>();
			break;
		case CursorSelection.eTypeAction.Rotate:
			m_FSM.ChangeState<CursorStateRotate>();
			break;
		case CursorSelection.eTypeAction.Info:
			m_FSM.ChangeState<CursorStateInfo>();
			break;
		// Repair shares the attack cursor state.
		case CursorSelection.eTypeAction.Attack:
		case CursorSelection.eTypeAction.Repair:
			m_FSM.ChangeState<CursorStateAttack>();
			break;
		case CursorSelection.eTypeAction.Transport:
			m_FSM.ChangeState<CursorStateTransport>();
			break;
		default:
			m_FSM.ChangeState<CursorStateBasic>();
			break;
		}
	}

	#endregion
}

/// <summary>
/// Two-step move: the first click picks a reachable destination. Pressing on it again shows the
/// rotate hexagon, dragging sets the facing, and releasing starts the move.
/// </summary>
public class CursorStateMove : State<CursorSelection>
{
	private Case m_HitCase;
	private Case m_StartCase;

	private Squadron m_MovingSquadron;

	/// <summary>
	/// Path node for the confirmed destination; non-null means the facing step is under way.
	/// </summary>
	private SquadronPathNode m_SelectedEndNode;
	private Case m_MoveCase;

	/// <summary>
	/// m_SelectedRotationY is the snapped facing in degrees (a multiple of 60), or -1 if none was
	/// chosen.
	/// </summary>
	private Vector3 m_SelectedRotation;
	private int m_SelectedRotationY = -1;

	#region State Callbacks

	/// <summary>
	/// Records the start case and squadron, then starts and shows pathfinding. It leaves at once if
	/// the squadron can't move.
	/// </summary>
	public override void Start ()
	{
		base.Start ();

		if(m_FSM.CurrentSquadron == null || !m_FSM.CurrentSquadron.CanMove())
		{
			m_FSM.ChangeState<CursorStateBasic>();
			return;
		}

		m_StartCase = m_FSM.CurrentCase;

		m_MovingSquadron = m_FSM.CurrentSquadron;

		m_MovingSquadron.StartPathfinding();
		m_MovingSquadron.DisplayPathfinding();
	}

	#endregion

	#region Main Functions

	/// <summary>
	/// Snaps a direction to one of six hex facings and turns the marker to match.
	/// </summary>
	private void ComputeRotateHexagon(Vector3 _Direction)
	{
		m_SelectedRotation = m_FSM.RotateHexagon.transform.localEulerAngles;
		
		m_SelectedRotationY = Mathf.RoundToInt(Quaternion.LookRotation(_Direction).eulerAngles.y - 30);
		// Rounds down to a multiple of 60. Example: yaw 100 gives 70, then 60, and the marker
		// shows 90. C#'s remainder keeps the sign, so yaw 10 gives -20, then 0.
		m_SelectedRotationY = m_SelectedRotationY - (m_SelectedRotationY % 60);
		
		m_SelectedRotation.y = 30 + m_SelectedRotationY;
		m_FSM.RotateHexagon.transform.localEulerAngles = m_SelectedRotation;
	}

	#endregion

	#region State Callbacks

	/// <summary>
	/// The camera check is skipped once an end node exists, since the camera is frozen then.
	/// </summary>
	public override void Update ()
	{
		base.Update ();

		if(GameManager.Instance.CameraCtrl.IsMoving && m_SelectedEndNode == null) // At each frame we must make sure it is still checked !
		{
			m_HitCase = null;
			return;
		}

		if(Input.GetMouseButtonDown(0))
		{
			m_HitCase = m_FSM.RaycastCase();

			// Pressing again on the chosen destination re-runs the pathfinding to confirm it.
			if(m_MoveCase == m_HitCase)
			{
				m_SelectedEndNode = m_MovingSquadron.FindPathToCase(m_MoveCase);

				if(m_SelectedEndNode != null)
				{
					GameManager.Instance.CameraCtrl.FreezeCamera(true);
					m_MovingSquadron.HidePathfinding();
					m_MovingSquadron.DisplayNodePath(m_SelectedEndNode, true);
						
					// The first facing follows the path's last step, from the parent node to the
					// destination.
					ComputeRotateHexagon(m_SelectedEndNode.NodeCase.transform.position - m_SelectedEndNode.ParentNode.NodeCase.transform.position);
						
					Vector3 snapPosition = m_MoveCase.transform.position;
						// The marker is lowered to a fixed height just above the tiles.
						snapPosition.y = 0.04f;
						m_FSM.RotateHexagon.transform.position = snapPosition;
						m_FSM.RotateHexagon.GetComponent<FadeInOutObject>().FadeIn();
				}
				else
				{
					m_MoveCase = null;
				}
			}
		}
		else if(m_SelectedEndNode != null && Input.GetMouseButton(0))
		{
			// While the button is held, pointing at another case re-aims the marker from the
			// destination.
			Case hitCase = m_FSM.RaycastCase();
		
			if(hitCase != null && hitCase != m_MoveCase)
			{
				ComputeRotateHexagon(hitCase.transform.position - m_MoveCase.transform.position);
			}
		}
		else if(Input.GetMouseButtonUp(0) && m_HitCase != null)
		{
			Case hitCase = m_FSM.RaycastCase();

			// Without a confirmed node, a release either picks a new destination or cancels.
			if(m_SelectedEndNode == null)
			{
				if(m_HitCase == hitCase)
				{
					// A case with no path clears the choice, and the state then falls back to the
					// basic cursor.
					if(m_MoveCase == null || m_MoveCase != hitCase)
					{
						SquadronPathNode squadronNode = m_MovingSquadron.FindPathToCase(hitCase);

						if(m_MoveCase != null)
						{
							m_MoveCase.UnselectSelection(true);
						}

						if(squadronNode != null)
						{
							m_MoveCase = hitCase;
							m_MoveCase.Select();

						}
						else
						{
							m_MoveCase = null;
						}
					}

					if(m_MoveCase == null)
					{
						m_FSM.ChangeState<CursorStateBasic>();
					}
				}
				else
				{
					m_FSM.ChangeState<CursorStateBasic>();
				}
			}
			else 
			{
				// The move is launched and the cursor returns to basic at once; EndSquadronMove
				// finishes up when the move completes.
				m_MoveCase.UnselectHexagon(false);

				// Move the squadron.
				m_MovingSquadron.Move(m_SelectedEndNode, EndSquadronMove);
				m_FSM.ChangeState<CursorStateBasic>();
			}
		}
	}

	public override void End ()
	{
		base.End ();

		// A null m_MoveCase means no move was chosen, so the pathfinding display is cleared. The
		// squadron is also put back into a garrison on its start case when ReenterGarrison returns
		// false.
		if(m_MoveCase == null)
		{
			m_MovingSquadron.HidePathfinding();
			m_MovingSquadron.ClearPathfinding();

			if(!m_MovingSquadron.ReenterGarrison() && m_StartCase.LinkedSquadron != null && 
			   m_StartCase.LinkedSquadron != m_MovingSquadron)
			{
				m_StartCase.LinkedSquadron.GarrisonUnit(m_MovingSquadron);
			}
		}

		m_FSM.RotateHexagon.GetComponent<FadeInOutObject>().FadeOut();
		GameManager.Instance.CameraCtrl.FreezeCamera(false);
	}
	
	#endregion

	#region Callbacks Functions
	
	/// <summary>
	/// Runs after the move finishes, once the state has changed, so it relies on the fields still
	/// held here.
	/// </summary>
	private void EndSquadronMove(Squadron _EndSquadronMove)
	{
		m_MoveCase.Unselect(true);
		m_MovingSquadron.DisplayNodePath(m_SelectedEndNode, false);

		// Dividing the snapped angle by 60 gives a facing index from 0 to 5.
		if(m_SelectedRotationY != -1)
		{
			m_MovingSquadron.TurnToward(m_SelectedRotationY/60);
		}
	}

	#endregion
}
