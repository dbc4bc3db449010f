/*
 * Represents one save slot in the load or save menus. The slot number comes from the object's
 * name. UpdateMapInfosSave reads that slot's save and fills the labels, emblems and icon, showing
 * placeholders when the slot is empty. Depending on LoadGame, a click either loads the save or
 * writes the current game into the slot, asking first before overwriting. After a save,
 * UpdateAllMapInfosSave refreshes every slot under the menu root, so the load and save lists stay
 * in step.
 */
using UnityEngine;
using System.Collections;

public class UIMapInfosSave : MonoBehaviour
{
    /// <summary>
    /// Read once in Start: true wires clicks to LoadMap, false wires them to CheckSaveMap.
    /// </summary>
    public bool LoadGame = true;
    public UIDeselectableMenu DeselectableMenuContainer;

    public XMLMapInfos XMLMap
    {
        get;
        private set;
    }

    public GameSave MapSave
    {
        get;
        private set;
    }

    /// <summary>
    /// Slot number passed to SaveManager for both reading and writing.
    /// </summary>
    private int m_NumSave;

    public static void UpdateAllMapInfosSave()
    {
        if (MenuManager.Root != null)
        {
            UIMapInfosSave[] lAllSaves = MenuManager.Root.GetComponentsInChildren<UIMapInfosSave>(true);
            foreach (UIMapInfosSave lSave in lAllSaves)
            {
                lSave.UpdateMapInfosSave();
            }
        }
    }

    public bool IsValidSave
    {
        get
        {
            // Both parts must be present, so a save whose map lookup yields null counts as an
            // empty slot.
            return XMLMap != null
            && MapSave != null;
        }
    }

    void Awake()
    {
        XMLMap = null;
        MapSave = null;
        // The slot number is the text after the last underscore of the object name, e.g. "Slot_3"
        // gives 3. If the name has no underscore, the whole name is parsed. Non-numeric text makes
        // Int32.Parse throw.
        m_NumSave = System.Int32.Parse(name.Substring(name.LastIndexOf('_') + 1));
    }

    // Use this for initialization
    void Start()
    {
        UpdateMapInfosSave();
        UIButton lBtn = gameObject.GetComponent<UIButton>();
        if (LoadGame)
        {
            EventDelegate.Add(lBtn.onClick, new EventDelegate.Callback(LoadMap));
        }
        else
        {
            EventDelegate.Add(lBtn.onClick, new EventDelegate.Callback(CheckSaveMap));
        }
    }

    public void LoadMap()
    {
        if (IsValidSave)
        {
            if (DeselectableMenuContainer != null)
            {
                DeselectableMenuContainer.Deselect();
            }
            MapLoader.Instance.LoadMap(MapSave);
        }
    }

    public void CheckSaveMap()
    {
        if (IsValidSave)
        {
            // An occupied slot goes through a Yes/No popup before StartSaveMap. An empty slot is
            // saved straight away.
            MenuManager.ShowPopup(UIPopup.eType.YesNo, "POPUP_SAVE_OVERRIDE",
            StartSaveMap, null, false, false);
        }
        else
        {
            StartSaveMap();
        }
    }

    private void StartSaveMap()
    {
        // Shows the saving popup before the coroutine starts, so it is up while the save runs.
        MenuManager.ShowPopup(UIPopup.eType.Load, "POPUP_SAVING", null, null, false, false);
        if (DeselectableMenuContainer != null)
        {
            DeselectableMenuContainer.Deselect();
        }
        StartCoroutine(SaveMap());
    }

    private IEnumerator SaveMap()
    {
        // Yields first so the popup can be drawn before SaveGame is called.
        yield return new WaitForSeconds(0.1f);

        string SaveResult = "POPUP_SAVING_FAIL";
        if (SaveManager.SaveGame(m_NumSave))
        {
            SaveResult = "POPUP_SAVING_SUCCESS";
        }

        // Keeps the result pending for another second, whatever the outcome.
        yield return new WaitForSeconds(1.0f);

        // Refreshes every slot, not only this one, so all save lists show the new save.
        UpdateAllMapInfosSave();
        MenuManager.ShowPopup(UIPopup.eType.Ok, SaveResult, null, null, true, false);
    }

    public void UpdateMapInfosSave()
    {
        // MapSave is reassigned on each refresh. When the slot is empty, XMLMap keeps its previous
        // value, but IsValidSave still reports false because MapSave is null.
        MapSave = SaveManager.GetSavedGame(m_NumSave);
        if (MapSave != null)
        {
            XMLMap = MapLoader.Instance.FindMapFromID(MapSave.MapID);
        }

        // Labels are matched by a substring of their names under C_Infos. An invalid slot shows
        // "NONE" for localized fields and "-" for plain ones.
        GameObject lInfos = transform.Find("C_Infos").gameObject;
        UILabel[] lLabelList = lInfos.GetComponentsInChildren<UILabel>(true);
        foreach (UILabel lLabel in lLabelList)
        {
            if (lLabel.name.Contains("GameMode"))
            {
                UILocalize lLoc = lLabel.GetComponent<UILocalize>();
                if (!IsValidSave)
                {
                    lLoc.key = "NONE";
                    lLoc.value = Localization.Get("NONE");
                }
                else if (XMLMap.IsMulti)
                {
                    lLoc.key = "MENU_MULTIPLAYER";
                    lLoc.value = Localization.Get("MENU_MULTIPLAYER");
                }
                else
                {
                    lLoc.key = "MENU_CAMPAIGN_" + XMLMap.CampaignCountry;
                    lLoc.value = Localization.Get("MENU_CAMPAIGN_" + XMLMap.CampaignCountry);
                }
            }
            else if (lLabel.name.Contains("MapName"))
            {
                UILocalize lLoc = lLabel.GetComponent<UILocalize>();
                if (!IsValidSave)
                {
                    lLoc.key = "NONE";
                    lLoc.value = Localization.Get("NONE");
                }
                else
                {
                    lLoc.key = XMLMap.Name;
                    lLoc.value = Localization.Get(XMLMap.Name);
                }
            }
            else if (lLabel.name.Contains("DateNum"))
            {
                if (!IsValidSave)
                {
                    lLabel.text = "-";
                }
                else
                {
                    lLabel.text = MapSave.SaveDate;
                }
            }
            else if (lLabel.name.Contains("TurnNum"))
            {
                if (!IsValidSave)
                {
                    lLabel.text = "-";
                }
                else
                {
                    lLabel.text = MapSave.CurrentTurn.ToString();
                }
            }
            else if (lLabel.name.Contains("P1Name"))
            {
                if (!IsValidSave)
                {
                    lLabel.text = "-";
                }
                else
                {
                    lLabel.text = MapSave.P1Name;
                }
            }
            else if (lLabel.name.Contains("P2Name"))
            {
                if (!IsValidSave)
                {
                    lLabel.text = "-";
                }
                else
                {
                    lLabel.text = MapSave.P2Name;
                }
            }
        }

        UISprite[] lSpriteList = lInfos.GetComponentsInChildren<UISprite>(true);
        foreach (UISprite lSpr in lSpriteList)
        {
            // An empty slot leaves the emblem sprites unchanged.
            if (lSpr.name.Contains("P1Country"))
            {
                if (IsValidSave)
                {
                    lSpr.spriteName = "Embleme_" + MapSave.P1Country;
                }
            }
            else if (lSpr.name.Contains("P2Country"))
            {
                if (IsValidSave)
                {
                    lSpr.spriteName = "Embleme_" + MapSave.P2Country;
                }
            }
        }

        //Slot icon
        GameObject lSlotIconObj = transform.Find("S_SlotIcone").gameObject;
        UISprite lSlotIcon = lSlotIconObj.GetComponent<UISprite>();
        // The icon also keeps its old sprite when no map is known.
        if (lSlotIcon != null
        && XMLMap != null)
        {
            lSlotIcon.spriteName = XMLMap.ID;
        }
    }
}
