/*
 * Lets the player turn the selected squadron by dragging: while the left button is held, the
 * direction to the case under the cursor is snapped to one of six headings and shown on a hexagon
 * marker. Releasing after a hit returns to the basic state, and End fades the marker and unfreezes
 * the camera.
 */
using UnityEngine;

public class CursorStateRotate : State<CursorSelection>
{
    private Case m_CurrentHitCase = null;
    
    public override void Start()
    {
        base.Start();

        // Without a selected squadron there is nothing to rotate, so the state falls straight back
        // to the basic one.
        if (m_FSM.CurrentSquadron == null)
        {
            m_FSM.ChangeState<CursorStateBasic>();
            return;
        }

        GameManager.Instance.CameraCtrl.FreezeCamera(true);

        Vector3 HexagonPos = m_FSM.CurrentSquadron.transform.position;
        HexagonPos.y = 0.04f;
        m_FSM.RotateHexagon.transform.position = HexagonPos;
        m_FSM.RotateHexagon.transform.rotation = m_FSM.CurrentSquadron.transform.rotation;

        m_FSM.RotateHexagon.GetComponent<FadeInOutObject>().FadeIn();
    }

    public override void Update()
    {
        base.Update();

        if (Input.GetMouseButton(0))
        {
            Case Hit = m_FSM.RaycastCase();
            if (Hit != null && Hit != m_CurrentHitCase)
            {
                m_CurrentHitCase = Hit;
                Vector3 LookVector = m_CurrentHitCase.transform.position - m_FSM.CurrentCase.transform.position;

                Vector3 CurrentEuler = m_FSM.CurrentSquadron.transform.localEulerAngles;

                // Headings are offset by 30 degrees and cut down to a multiple of 60, giving a
                // step from 0 to 5; e.g. a yaw of 100 gives 70, then 60, so the marker sits at 90
                // and TurnToward(1). C#'s remainder keeps the sign, so yaws below 30 give step 0.
                int val = Mathf.RoundToInt(Quaternion.LookRotation(LookVector).eulerAngles.y - 30f);
                val -= (val % 60);
                CurrentEuler.y = 30f + val;

                m_FSM.CurrentSquadron.TurnToward(val / 60);
                
                m_FSM.RotateHexagon.transform.localEulerAngles = CurrentEuler;
            }
        }
        else if (Input.GetMouseButtonUp(0) && m_CurrentHitCase != null)
        {
            m_FSM.ChangeState<CursorStateBasic>();
        }
    }


    public override void End()
    {
        base.End();

        m_FSM.RotateHexagon.GetComponent<FadeInOutObject>().FadeOut();

        GameManager.Instance.CameraCtrl.FreezeCamera(false); 
    }
}
