/*
 * Drives a loading screen that shows a map's description and its squadrons while a map loads.
 * BaseSetup or Setup fills the panel, clears the old unit entries, shows the waiting placeholder
 * and hides the play button. EndLoading later swaps these back and queues a callback. Pressing the
 * play button calls Close, which runs the queued callbacks once and then empties the list. Setup
 * re-enables the component so that the next Update lays out the unit table after the new children
 * exist.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILoadingScreen : MonoBehaviour
{
    public GameObject DescContainer;
    public GameObject UnitsContainer;
    public GameObject UnitsPrefab;
    public GameObject WaitingPlaceholder;
    public UIButton PlayButton;
    public string SquadronLocalisationPrefix = "NAMESQUADRON_";
    /// <summary>
    /// Callbacks queued by EndLoading. Close runs them and then clears the list, so each one fires
    /// for a single press.
    /// </summary>
    public List<EventDelegate> onLoadingFinished = new List<EventDelegate>();

    private UILocalize m_DescriptionLoc;
    private UIScrollView m_UnitsScrollview;
    private UITable m_UnitsTable;

    // Use this for initialization
    void Start()
    {
        // Wiring the play button to Close here means the queued callbacks run when the player
        // presses it.
        EventDelegate.Add(PlayButton.onClick, Close);
    }

    public void BaseSetup(string _Key = "")
    {
        // Child components are looked up on first use, so BaseSetup does not depend on Start
        // having run.
        if (m_DescriptionLoc == null)
        {
            m_DescriptionLoc = DescContainer.GetComponentInChildren<UILocalize>();
        }
        m_DescriptionLoc.key = _Key;
        m_DescriptionLoc.value = Localization.Get(_Key);

        if (m_UnitsScrollview == null || m_UnitsTable == null)
        {
            m_UnitsScrollview = UnitsContainer.GetComponentInChildren<UIScrollView>();
            m_UnitsTable = m_UnitsScrollview.GetComponentInChildren<UITable>();
        }

        // Removes index 0 until no children remain. This relies on NGUITools.Destroy detaching the
        // child at once; a deferred destroy alone would leave childCount unchanged.
        while (m_UnitsTable.transform.childCount > 0)
        {
            NGUITools.Destroy(m_UnitsTable.transform.GetChild(0).gameObject);
        }

        if (WaitingPlaceholder)
        {
            WaitingPlaceholder.SetActive(true);
        }

        if (PlayButton)
        {
            PlayButton.gameObject.SetActive(false);
        }
    }

    public void Setup(XMLMapInfos _Map)
    {
        BaseSetup(_Map.Description);

        foreach (string lSquadID in _Map.CreatedSquadron)
        {
            GameObject lNewUnitItem = NGUITools.AddChild(m_UnitsTable.gameObject, UnitsPrefab);

            UISprite[] lSpriteList = lNewUnitItem.GetComponentsInChildren<UISprite>(true);
            foreach (UISprite lSpr in lSpriteList)
            {
                // If the atlas has a sprite named exactly after the squadron ID, that sprite is
                // used. Otherwise the name is the ID, an underscore and the campaign country, e.g.
                // ID "X" with country "Y" gives "X_Y".
                if (lSpr.name.Contains("UnitIcon"))
                {
                    if (lSpr.atlas.GetSprite(lSquadID) == null)
                    {
                        lSpr.spriteName = lSquadID + "_" + _Map.CampaignCountry;
                    }
                    else
                    {
                        lSpr.spriteName = lSquadID;
                    }
                }
            }

            UILocalize[] lLocalizeList = lNewUnitItem.GetComponentsInChildren<UILocalize>(true);
            foreach (UILocalize lLoc in lLocalizeList)
            {
                // Only the part of the ID before the first underscore goes into the key, e.g.
                // "A_B" with the default prefix gives "NAMESQUADRON_A". An ID without an
                // underscore is used whole.
                int lIndexOfUnderscore = lSquadID.IndexOf("_");
                string lUnitName = lSquadID;
                if (lIndexOfUnderscore != -1)
                {
                    lUnitName = lSquadID.Substring(0, lIndexOfUnderscore);
                }

                lLoc.key = SquadronLocalisationPrefix + lUnitName;
                lLoc.value = Localization.Get(SquadronLocalisationPrefix + lUnitName);
            }

            NGUITools.BringForward(lNewUnitItem);
        }

        m_UnitsScrollview.ResetPosition();
        // Re-enabling the component lets Update run once to lay out the new entries.
        enabled = true;
    }

    void Update()
    {
        // Runs on the frame after Setup, then disables itself so the reposition does not repeat
        // every frame.
        m_UnitsTable.Reposition();
        m_UnitsTable.enabled = true;
        enabled = false;
    }

    public void EndLoading(EventDelegate.Callback _onClick, string _BtnKey = "MENU_CONTINUE")
    {
        if (WaitingPlaceholder)
        {
            WaitingPlaceholder.SetActive(false);
        }

        if (PlayButton)
        {
            PlayButton.gameObject.SetActive(true);
            UILocalize lLoc = PlayButton.GetComponentInChildren<UILocalize>();
            lLoc.key = _BtnKey;
            lLoc.value = Localization.Get(_BtnKey);
        }

        // A null callback adds nothing to the list.
        if (_onClick != null)
        {
            EventDelegate.Add(onLoadingFinished, _onClick);
        }
    }

    public void Close()
    {
        EventDelegate.Execute(onLoadingFinished);
        onLoadingFinished.Clear();
    }
}
