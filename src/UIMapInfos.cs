/*
 * Fills one map button with its map's name, list number, icon and earned stars. Setup stores the
 * map and its index and then fills the widgets. Start finds the star counter and fills them again;
 * before Start, m_Stars is null and SetupInfos returns early. SetupStars can be called later on
 * its own to refresh the stars after the save changes.
 */
using UnityEngine;

public class UIMapInfos : MonoBehaviour
{

    public XMLMapInfos XMLMap
    {
        get;
        private set;
    }

    private UICounterSprite m_Stars;
    public int MaxStars = 3;

    /// <summary>
    /// One-based position of the map in its list, as shown on the button; Setup sets it.
    /// </summary>
    private int m_MapIndex = 1;

    void Awake()
    {
        XMLMap = null;
    }

    // Use this for initialization
    void Start()
    {
        UICounterSprite[] lComponentList = gameObject.GetComponentsInChildren<UICounterSprite>(true);
        m_Stars = lComponentList[0];

        SetupInfos();
    }

    public void SetupStars()
    {
        if (XMLMap == null
        || m_Stars == null)
        {
            return;
        }

        if (XMLMap.IsMulti)
        {
            m_Stars.gameObject.SetActive(false);
        }
        else
        {
            m_Stars.gameObject.SetActive(true);

            int lCampaignStatus = SaveManager.CurrentPlayerSave.GetCampaignStatus(XMLMap.ID);
            int lNbStars = 0;
            if (XMLMap.CampaignScore != null
            && XMLMap.enabled == true)
            {
                // Stars count the CampaignScore thresholds that the saved status reaches, stopping
                // at the first one it does not reach. For example, thresholds 10, 20, 30 with
                // status 25 give 2 stars.
                for (int i = 0; i < XMLMap.CampaignScore.Length; ++i)
                {
                    if (lCampaignStatus < XMLMap.CampaignScore[i])
                    {
                        break;
                    }
                    ++lNbStars;
                }
            }

            m_Stars.SetMaximum(MaxStars);
            m_Stars.SetValue(lNbStars);
        }
    }

    private void SetupInfos()
    {
        if (XMLMap == null
        || m_Stars == null)
        {
            return;
        }

        //Localisation
        UILocalize[] lLocalizeList = gameObject.GetComponentsInChildren<UILocalize>(true);
        foreach (UILocalize lLocalize in lLocalizeList)
        {
            if (lLocalize.name == "L_Name")
            {
                lLocalize.key = XMLMap.Name;
                lLocalize.value = Localization.Get(XMLMap.Name);
            }
        }

        UILabel[] lLabelList = gameObject.GetComponentsInChildren<UILabel>(true);
        foreach (UILabel lLabel in lLabelList)
        {
            if (lLabel.name == "L_Num")
            {
                lLabel.text = "" + m_MapIndex;
            }
        }

        //Map icon
        GameObject lSlotIconObj = transform.GetChild(0).Find("S_IconMap").gameObject;
        UISprite lSlotIcon = lSlotIconObj.GetComponent<UISprite>();
        if (lSlotIcon != null)
        {
            lSlotIcon.spriteName = XMLMap.ID;
        }

        SetupStars();
    }

    public void Setup(XMLMapInfos _XMLData, int _MapIdx)
    {
        XMLMap = _XMLData;
        m_MapIndex = _MapIdx;
        SetupInfos();
    }

}
