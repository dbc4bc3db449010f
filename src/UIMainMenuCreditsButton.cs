/*
 * Restarts the first UITimedSlider under the credits menu each time that menu opens.
 */
using UnityEngine;

public class UIMainMenuCreditsButton : UIMenuButtonCustomChange
{
    public override void ChangeMenu(Transform _LinkedMenu)
    {
        UITimedSlider[] lSliders = _LinkedMenu.gameObject.GetComponentsInChildren<UITimedSlider>(true);
        if (lSliders != null
        && lSliders.Length > 0)
        {
            lSliders[0].Restart();
        }
    }
}
