/*
 * Opens the building menu in transport mode for the selected squadron, with the camera frozen
 * while it is shown. The menu is filled through a StartManager callback; if the menu is missing,
 * the squadron lacks the TransportSquad skill, or the menu closes, control returns to the squadron
 * menu state.
 */
using UnityEngine;

public class CursorStateTransport : State<CursorSelection>
{
    private UIBuildingMenu m_BuildingMenu;

    public override void Start()
    {
        base.Start();

        GameManager.Instance.CameraCtrl.FreezeCamera(true);

        MenuManager.CreateBuildingMenu(true);

        StartManager.Instance.AddCallbackWhenStarted(SetupTransportSquad);
    }

    public override void End()
    {
        GameManager.Instance.CameraCtrl.FreezeCamera(false);

        MenuManager.HideBuildingMenu(false);

        base.End();
    }

    void SetupTransportSquad()
    {
        // The menu component is looked up once and cached for later entries into this state.
        if (!m_BuildingMenu && MenuManager.HasBuildingMenu)
        {
            m_BuildingMenu = MenuManager.BuildingMenu.GetComponent<UIBuildingMenu>();
        }

        if (!m_BuildingMenu || m_FSM.CurrentSquadron == null || !m_FSM.CurrentSquadron.Skills.TransportSquad)
        {
            BackToMenuSquadron();
            return;
        }

        m_BuildingMenu.Setup(m_FSM.CurrentSquadron);
        EventDelegate.Add(m_BuildingMenu.onCloseCall, BackToMenuSquadron);

        MenuManager.ShowBuildingMenu(false);
    }

    void BackToMenuSquadron()
    {
        m_FSM.ChangeState<CursorStateMenuSquadron>();
    }
}
