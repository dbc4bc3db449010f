/*
 * Runs the brain's attack phase. Setup receives the squadrons chosen to attack and looks up the
 * opponent's headquarters, and Update then walks that list one squadron at a time. Each selectable
 * squadron picks a reachable target through AttackSquadron, and if an attack starts the walk
 * pauses until the OnEndAttack callback clears the flag. When no attack is running and the list is
 * exhausted, the brain switches to BrainStateBuilding_v2.
 */
using UnityEngine;
using System.Collections.Generic;

public class BrainStateAttack_v2 : State<Brain>
{
	#region Class Management

	public BrainStateAttack_v2() { }

	#endregion

	#region State Management

	public override void Start()
	{
		// Always call super.Start() first to create the animator component
		base.Start();

        Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " Start Attacking");
	}

	public override void End()
	{
		base.End();

        Debug.Log("***** Brain " + m_FSM.LinkedPlayer.Name + " End Attacking");
	}

	#endregion

    #region Attack Management

    /// <summary>
    /// Index of the next squadron to try. It only moves past squadrons that were given an attack
    /// attempt.
    /// </summary>
    private int m_CurrentSquadron;
    /// <summary>
    /// This is the list object the caller passed to Setup, so removals made in Update are visible
    /// to the caller.
    /// </summary>
    private List<Squadron> m_AttackingSquadrons;
    private Building m_EnemyHQ;
    /// <summary>
    /// True from a successful Attack call until OnEndAttack runs. While it is true, Update starts
    /// no other attack.
    /// </summary>
    private bool m_IsCurrentSquadronAttacking;

    public void Setup(List<Squadron> _AttackingSquadrons)
    {
        m_AttackingSquadrons = _AttackingSquadrons;
        m_EnemyHQ = BuildingsManager.Instance.GetHeadquarters(m_FSM.LinkedPlayer.OpponentSide);
    }

    private void OnEndAttack(Squadron _EndAttackSquadron)
    {
        m_IsCurrentSquadronAttacking = false;
    }

    private bool AttackSquadron(Squadron _CurrentSquadron)
    {
        List<GameObject> Opponents = SquadronsManager.Instance.GetOpponentsReachable(_CurrentSquadron);
        GameObject Target = null;

        if (Opponents.Count > 0)
        {
            // A reachable enemy headquarters is chosen ahead of every other target.
            if (Opponents.Contains(m_EnemyHQ.gameObject))
            {
                Target = m_EnemyHQ.gameObject;
            }
            else if (Opponents.Count > 0)
            {
                // -1 means no candidate has been seen yet; otherwise it holds the lowest strength
                // so far. Example: reachable strengths 5, 3, 3 pick the first 3, because a tie
                // does not replace the target. Objects with neither a Squadron nor a Building
                // component are skipped.
                int Health = -1;

                foreach (GameObject Opponent in Opponents)
                {
                    Squadron Divise = Opponent.GetComponent<Squadron>();
                    Building Construction = Opponent.GetComponent<Building>();

                    if (Divise != null)
                    {
                        if (Health == -1 || Divise.CurrentStrength < Health)
                        {
                            Target = Opponent;
                            Health = Divise.CurrentStrength;
                        }
                    }
                    else if (Construction != null)
                    {
                        if (Health == -1 || Construction.CurrentStrength < Health)
                        {
                            Target = Opponent;
                            Health = Construction.CurrentStrength;
                        }
                    }
                }
            }
        }

        if (Target != null)
        {
            // The result of Attack becomes the attacking flag, so a refused attack lets Update go
            // straight on to the next squadron.
            return _CurrentSquadron.Attack(Target, OnEndAttack);
        }
        else
        {
            return false;
        }
    }

    #endregion

    public override void Update()
	{
		// Always call super.Update() first to let the animator component do its thing
		base.Update();

        while (m_CurrentSquadron < m_AttackingSquadrons.Count && !m_IsCurrentSquadronAttacking)
        {
            Squadron CurrentSquadron = m_AttackingSquadrons[m_CurrentSquadron];

            if (CurrentSquadron.IsSelectable)
            {
                m_IsCurrentSquadronAttacking = AttackSquadron(CurrentSquadron);
                m_CurrentSquadron++;
            }
            else
            {
                // RemoveAt shifts the next squadron into the current index, so the index is not
                // advanced here.
                m_AttackingSquadrons.RemoveAt(m_CurrentSquadron);
            }
        }

        // This is reached with the flag clear only once the whole list has been walked.
        if (!m_IsCurrentSquadronAttacking)
        {
            m_FSM.ChangeState<BrainStateBuilding_v2>();
        }
	}
}
