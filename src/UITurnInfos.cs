/*
 * Fills the turn banner once at Start from GameManager: the current player's localized name, the
 * turn number and flag toggles set by whether that player's side is FR.
 */
using UnityEngine;

public class UITurnInfos : MonoBehaviour
{
    private void Start()
    {
        // Without the true argument, GetComponentsInChildren finds only active objects, so widgets
        // inactive at Start stay unfilled.
        UILocalize[] localizeElements = gameObject.GetComponentsInChildren<UILocalize>();
        // Specify the name of the current player
        foreach (UILocalize localizeElement in localizeElements)
        {
            if (localizeElement.name == "L_PlayerName")
            {
                localizeElement.key = GameManager.Instance.CurrentPlayer.Name;
                localizeElement.value = Localization.Get(GameManager.Instance.CurrentPlayer.Name);
            }
        }
        // Specify the number of the current turn
        UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            if (label.name == "L_TurnNb")
                label.text = string.Empty + GameManager.Instance.CurrentTurn;
        }
        // Display the right flag of the player
        bool isFrench = GameManager.Instance.CurrentPlayer.Side == Squadron.eCountry.FR;
        UIToggleSprite[] toggleElements = gameObject.GetComponentsInChildren<UIToggleSprite>();
        foreach (UIToggleSprite element in toggleElements)
        {
            // Every toggle gets the same state: true for FR, false for any other side.
            element.SetState(isFrench);
        }
    }
}
