/*
 * Shows one player's name, resources and score in a panel and keeps the two numbers current. Setup
 * finds fixed child paths under S_Infos and sets the side toggles; Update rewrites both labels
 * each frame once Setup has run.
 */
using UnityEngine;

public class UIPlayerInfo : MonoBehaviour
{
    private GamePlayer m_PlayerInfo;

    private UILabel m_ResourceLabel;
    private UILabel m_ScoreLabel;

    public void Setup(GamePlayer _Player)
    {
        m_PlayerInfo = _Player;

        UILocalize playerName = transform.Find("S_Infos/L_Nom").gameObject.GetComponent<UILocalize>();
        playerName.key = _Player.Name;
        playerName.value = Localization.Get(_Player.Name);

        m_ResourceLabel = transform.Find("S_Infos/L_Resources").gameObject.GetComponent<UILabel>();
        m_ResourceLabel.text = _Player.Resources.ToString();

        m_ScoreLabel = transform.Find("S_Infos/L_Score").gameObject.GetComponent<UILabel>();
        m_ScoreLabel.text = _Player.Score.ToString();

        UIToggleSprite[] toggles = gameObject.GetComponentsInChildren<UIToggleSprite>(true);
        foreach (UIToggleSprite toggle in toggles)
        {
            // A toggle gets state false exactly when its DeactivatedSpriteName ends with the
            // player's side name, and true otherwise.
            toggle.SetState(!toggle.DeactivatedSpriteName.EndsWith(m_PlayerInfo.Side.ToString()));
        }
    }

    private void Update()
    {
        if (m_PlayerInfo == null || m_ResourceLabel == null || m_ScoreLabel == null)
            return;

        m_ResourceLabel.text = m_PlayerInfo.Resources.ToString();
        m_ScoreLabel.text = m_PlayerInfo.Score.ToString();
    }
}
