/*
 * Moves a squad along a path node by node and resolves what it finds at the end. SetupPath orders
 * the path, and LinkSetup claims the destination or locks the squad already on it. On arrival,
 * Update garrisons, captures or turns back through GoBack, which reverses the path and links
 * again. End applies the final facing, stops the move sound, reports the cost and merges into any
 * occupying squad.
 */
using UnityEngine;
using System.Collections.Generic;

public class SquadronStateMove : State<Squadron>
{
	Case m_TargetCase = null;
	int m_CurrentNode = 0;
	SquadronPathNode m_EndNode = null;
	List<SquadronPathNode> m_Path = new List<SquadronPathNode>();
	bool m_GoingBack = false;
	int m_MoveCost = 0;
	int m_EndRotationToward = -1;

	public override void Start()
	{
		base.Start();
		GameManager.Instance.CurrentPlayer.AddSquadronMoving();
		m_FSM.ChangeAnimationState( Squadron.eAnimationType.Move );
		if( m_FSM.Sounds.MoveEmitter != null )
		{
			m_FSM.Sounds.MoveEmitter.setVolume( SoundManager.Instance.SFXVolume );
			m_FSM.Sounds.MoveEmitter.start();
		}
	}

	void GoBack()
	{
		// Marks a return trip, so arrival keeps m_MoveCost instead of zeroing it.
		m_GoingBack = true;
		m_Path[m_Path.Count-1].Reverse();
		m_Path.Reverse();
		LinkSetup();
	}

	void LinkSetup()
	{
		m_EndNode = m_Path[m_Path.Count - 1];
		m_TargetCase = m_EndNode.NodeCase;

		m_CurrentNode = 0;
		// The case is claimed when it is free, already ours or linked to us. Otherwise the
		// occupant is locked and this squad releases its case.
		if( m_TargetCase.LinkedSquadron == null || m_TargetCase.LinkedSquadron == m_FSM || m_FSM.IsLinkedToCase( m_TargetCase ) )
		{
			if( m_FSM.Skills.IsTwoCasesLong == false || m_EndNode.IsParentReachable == true )
			{
				Vector3 VectorToNode = m_EndNode.NodeCase.transform.position - m_EndNode.ParentNode.NodeCase.transform.position;
				m_EndRotationToward = Mathf.RoundToInt( Quaternion.LookRotation( VectorToNode ).eulerAngles.y - 30.0f ); // minus 30 because North is at 30 not 0
				// Dividing by 60 turns the last step's heading into a hex side index. Heading 90
				// gives (90 - 30) / 60 = 1, and heading 0 gives -30, which integer division
				// truncates to 0.
				m_EndRotationToward = m_EndRotationToward / 60;
			}
			else if( m_EndNode.HasNeighbourReachable() != -1 )
			{
				m_EndRotationToward = HexagonHelper.GetRotationToSideOrReverse( m_EndNode.HasNeighbourReachable() );
			}
			m_FSM.LinkCase( m_TargetCase, false, true );
			m_FSM.LinkSecondaryCase( m_EndRotationToward );
		}
		else
		{
			m_TargetCase.LinkedSquadron.LockSquadron();
			m_FSM.UnlinkCase();
		}
	}

	public void SetupPath(SquadronPathNode _EndNode, int _MoveCost)
	{
		m_MoveCost = _MoveCost;
		// Collects the nodes from the end back through the parents, then reverses them, so index 0
		// is the start and the last entry is the destination.
		do
		{
			m_Path.Add(_EndNode);
			_EndNode = _EndNode.ParentNode;
		}
		while (_EndNode != null);
		m_Path.Reverse();
		LinkSetup();
	}

	public override void Update()
	{
		if( m_CurrentNode < m_Path.Count )
		{
			Vector3 Goal = m_Path[m_CurrentNode].NodeCase.transform.position;
			Goal.y += m_Path[m_CurrentNode].NodeCase.YModifier;
			Vector3 VectorToGoal = Goal - m_FSM.transform.position;
			// A node counts as reached within about 0.22 units, a squared distance of 0.05.
			bool IsMoving = ( VectorToGoal.sqrMagnitude > 0.05f );
			if ( IsMoving == false )
			{
				m_CurrentNode++;
				if( m_CurrentNode >= m_Path.Count  )
				{
					m_FSM.transform.position = Goal;

					Building TargetBuilding = m_TargetCase.GetComponent<Building>();
					if( TargetBuilding != null )
					{
						// Garrison or capture if there is nothing on it already
						if( TargetBuilding.InstInformations.IsOwned == true && TargetBuilding.InstInformations.Owner == m_FSM.Informations.Country  )
						{
							bool Success = TargetBuilding.GarrisonUnit( m_FSM );
							if( Success == true)
							{
								if( m_GoingBack == false )
								{
									// A completed forward move hands EndMove a cost of 0; a return
									// trip keeps the original cost.
									m_MoveCost = 0;
								}
								m_FSM.ChangeState<SquadronStateBasic>();
							}
							else
							{
								GoBack();
							}
						}
						else
						{
							// A building not owned by this country is captured first, then
							// garrisoned if not full; otherwise the squad walks back.
							TargetBuilding.Capture( m_FSM );
							if( m_GoingBack == false )
							{
								m_MoveCost = 0;
							}
							if( TargetBuilding.IsFull == false && TargetBuilding.GarrisonUnit( m_FSM ) == true )
							{
								m_FSM.ChangeState<SquadronStateBasic>();
							}
							else
							{
								GoBack();
							}
						}
					}
					else
					{
						if( m_TargetCase.LinkedSquadron != null && m_TargetCase.LinkedSquadron != m_FSM && m_TargetCase.LinkedSquadron.CanGarrisonUnit( m_FSM ) == false )
						{
							// The occupant locked in LinkSetup is left here, so it is unlocked now.
							m_TargetCase.LinkedSquadron.UnlockSquadron();
							GoBack();
						}
						else
						{
							if( m_GoingBack == false )
							{
								m_MoveCost = 0;
							}
							m_FSM.ChangeState<SquadronStateBasic>();
						}
					}
				}
			}

			if( m_CurrentNode < m_Path.Count )
			{
				if( IsMoving == true )
				{
					VectorToGoal.Normalize();
					m_FSM.transform.position += VectorToGoal * Time.deltaTime * m_FSM.Skills.MoveSpeed;
					// Flattening keeps the squad upright, so it turns only about the vertical
					// axis.
					VectorToGoal.y = 0.0f;
					m_FSM.transform.rotation = Quaternion.LookRotation( VectorToGoal ); 
				}
			}
		}

		base.Update();
	}

	public override void End()
	{
		// Still -1 when LinkSetup picked no end side.
		if( m_EndRotationToward != -1 )
		{
			m_FSM.TurnToward( m_EndRotationToward );
		}

		if( m_FSM.Sounds.MoveEmitter != null )
		{
			m_FSM.Sounds.MoveEmitter.stop( FMOD.Studio.STOP_MODE.ALLOWFADEOUT );
		}
		m_FSM.ClearPathfinding();
		m_FSM.EndMove( m_MoveCost );

		// Garrison or capture if there is nothing on it already
		if( m_TargetCase.LinkedSquadron != null && m_TargetCase.LinkedSquadron != m_FSM )
		{
			// If another squad still holds the destination, this squad leaves its case, joins that
			// squad's garrison and releases the lock set in LinkSetup.
			m_FSM.UnlinkCase();
			m_TargetCase.LinkedSquadron.GarrisonUnit( m_FSM );
			m_TargetCase.LinkedSquadron.UnlockSquadron();
		}

		GameManager.Instance.CurrentPlayer.EndSquadronMoving();
		base.End();
	}
}
