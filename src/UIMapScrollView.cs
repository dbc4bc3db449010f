/*
 * Builds the scrolling list of map buttons for one campaign country or for multiplayer. Start
 * creates a button per map and sets it up through UIMapInfos. It wires each click either to the
 * multiplayer options or to a load confirmation popup, and the table sorts the buttons by campaign
 * date. UpdateMapButtons enables each button from the map data and the player's save and refreshes
 * its stars. UpdateAllMapButtons does this for every list under the menu root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIMapScrollView : MonoBehaviour
{
    //Campaign maps :
    public Squadron.eCountry CampaignCountry;
    //Multiplayer maps:
    public bool IsMulti;

    private GameObject m_MapButtonPrefab;
    private UITable m_Table;
    private UIMultiplayerOptions m_MultiOptions;

    public static void UpdateAllMapButtons()
    {
        if (MenuManager.Root != null)
        {
            UIMapScrollView[] lAllScrollViews = MenuManager.Root.GetComponentsInChildren<UIMapScrollView>(true);
            foreach (UIMapScrollView lScrollView in lAllScrollViews)
            {
                lScrollView.UpdateMapButtons();
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        UIScrollView lScrollView = GetComponent<UIScrollView>();
        m_Table = GetComponentInChildren<UITable>();
        GameObject lTable = m_Table.gameObject;

        // Custom sorting makes the table order its children with SortMapByDate.
        m_Table.onCustomSort = SortMapByDate;
        m_Table.sorting = UITable.Sorting.Custom;

        m_MapButtonPrefab = Resources.Load("Prefabs/GUI/NGUI_Tools/C_Map_Button") as GameObject;

        List<XMLMapInfos> lMaps = null;
        if (IsMulti)
        {
            m_MultiOptions = GetComponent<UIMultiplayerOptions>();
            lMaps = MapLoader.Instance.MultiMaps;
        }
        else
        {
            lMaps = MapLoader.Instance.CampaignMaps[CampaignCountry];
        }

        if (lMaps != null)
        {
            for (int i = 0; i < lMaps.Count; ++i)
            {
                XMLMapInfos CurMap = lMaps[i];

                GameObject lNewMap = NGUITools.AddChild(lTable, m_MapButtonPrefab);
                // Passing i + 1 numbers the buttons from one in source-list order, even though the
                // table then reorders them by date.
                lNewMap.GetComponentInChildren<UIMapInfos>().Setup(CurMap, i + 1);
                lNewMap.GetComponentInChildren<UIDragScrollView>().scrollView = lScrollView;
                // Declared inside the loop, so each click closure captures its own map ID.
                string MapID = CurMap.ID;
                if (IsMulti)
                {
                    EventDelegate.Set(lNewMap.GetComponent<UIButton>().onClick, delegate()
                    {
                        m_MultiOptions.SetMap(MapID);
                    });
                }
                else
                {
                    EventDelegate.Set(lNewMap.GetComponent<UIButton>().onClick, delegate()
                    {
                        MenuManager.ShowPopupWithParams(UIPopup.eType.YesNo, "POPUP_LOADMAP", delegate()
                        {
                            MapLoader.Instance.LoadMap(MapID);
                        },
                        null, true, false, CurMap.CampaignCountry, Localization.Get(CurMap.Name));
                    });
                }
                NGUITools.BringForward(lNewMap);
            }
        }

        UpdateMapButtons();
        NGUITools.NormalizeDepths();
        lScrollView.ResetPosition();
    }

    /// <summary>
    /// Runs once after Start to lay out the new buttons, then disables itself.
    /// </summary>
    void Update()
    {
        m_Table.Reposition();
        m_Table.enabled = true;
        enabled = false;
    }

    public void UpdateMapButtons()
    {
        // Before Start there is no table, so a refresh via UpdateAllMapButtons does nothing.
        if (m_Table == null)
        {
            return;
        }

        UIButton[] lBtnList = m_Table.GetComponentsInChildren<UIButton>(true);
        foreach (UIButton lBtn in lBtnList)
        {
            UIMapInfos lMapInfos = lBtn.GetComponent<UIMapInfos>();
            // A button is enabled when its map is enabled, or when it is a campaign map that the
            // save marks playable. Multiplayer maps depend only on the enabled flag.
            lBtn.isEnabled = lMapInfos.XMLMap.enabled
                || (lMapInfos.XMLMap.IsMulti == false && SaveManager.CurrentPlayerSave.IsMapPlayable(lMapInfos.XMLMap.ID) == true);
            lMapInfos.SetupStars();
        }
    }

    public static int SortMapByDate(Transform a, Transform b)
    {
        UIMapInfos _aInfos = a.GetComponent<UIMapInfos>();
        UIMapInfos _bInfos = b.GetComponent<UIMapInfos>();
        if (a == null)
        {
            if (b == null)
            {
                return 0;
            }
            return -1;
        }
        else if (b == null)
        {
            return 1;
        }

        // Sorts by CampaignYear and then CampaignMonth, ascending. For example, year 1 month 5
        // comes before year 1 month 7, and both come before year 2 month 1.
        if (_aInfos.XMLMap.CampaignYear == _bInfos.XMLMap.CampaignYear)
        {
            return _aInfos.XMLMap.CampaignMonth.CompareTo(_bInfos.XMLMap.CampaignMonth);
        }
        return _aInfos.XMLMap.CampaignYear.CompareTo(_bInfos.XMLMap.CampaignYear);
    }
}
