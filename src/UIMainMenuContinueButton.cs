/*
 * Resumes the player's latest campaign progress when the Continue entry is chosen. It reads the
 * map data and picks the furthest reachable campaign map. It then offers either to resume that
 * map's latest save or to start the map fresh. If no map is found, an error popup appears instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMainMenuContinueButton : UIMenuButtonCustomChange
{
    public override void ChangeMenu(Transform _LinkedMenu)
    {
        //load derniere mission
        MapParser lMaps = XMLHelper.Deserialize<MapParser>("MapInfos");
        XMLMapInfos LatestMap = null;
        if (lMaps != null)
        {
            int LatestMapIdx = -1;
            //FindLatestMap from all campaign
            foreach (Squadron.eCountry lCountry in System.Enum.GetValues(typeof(Squadron.eCountry)))
            {
                // Within each country, maps are walked in order, and the walk stops at the first
                // map that is neither enabled nor playable. The furthest index wins across
                // countries, e.g. country A reaches index 2 and country B reaches index 4, so B's
                // map is chosen. On a tie, the earlier country keeps the map because the test is
                // strictly greater.
                int lCurrentMapIdx = 0;
                List<XMLMapInfos> lCurrentMaps = lMaps.GetMapsInfos(lCountry);
                foreach (XMLMapInfos lMap in lCurrentMaps)
                {
                    if (lMap.enabled == true || SaveManager.CurrentPlayerSave.IsMapPlayable(lMap.ID) == true)
                    {
                        if (LatestMapIdx == -1 || lCurrentMapIdx > LatestMapIdx)
                        {
                            LatestMapIdx = lCurrentMapIdx;
                            LatestMap = lMap;
                        }
                    }
                    else
                    {
                        break;
                    }
                    ++lCurrentMapIdx;
                }
            }

            if (LatestMap != null)
            {
                GameSave LatestSave = SaveManager.CurrentPlayerSave.FindLatestSavedMap(LatestMap.ID);
                if (LatestSave == null)
                {
                    MenuManager.ShowPopupWithParams(UIPopup.eType.YesNo, "POPUP_LOADMAP", delegate()
                    {
                        MapLoader.Instance.LoadMap(LatestMap.ID);
                    },
                    null, true, false, LatestMap.CampaignCountry, Localization.Get(LatestMap.Name));
                }
                else
                {
                    MenuManager.ShowPopupWithParams(UIPopup.eType.YesNo, "POPUP_LOADSAVE", delegate()
                    {
                        MapLoader.Instance.LoadMap(LatestSave);
                    },
                    null, true, false, LatestMap.CampaignCountry, Localization.Get(LatestMap.Name), LatestSave.SaveDate);
                }
                // Returning here skips the failure popup below.
                return;
            }
        }

        //failed
        MenuManager.ShowPopup(UIPopup.eType.Ok, "POPUP_CONTINUE_FAILED", null, null, true, false);
    }
}
