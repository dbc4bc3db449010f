using System;
using System.Collections.Generic;
using UnityEngine;

// Since this object can be used in different places, its function can be set by anyone using it
// A general parent class is the root for the others
public class UIUnitButton : MonoBehaviour
{
    // When we ask for an element of the button, we create a new control so if the info changes we'll ba able to apply it to all controls of this unit
    public Squadron LinkedUnit { get; private set; }

    public string UnitName { get { return Localization.Get(m_NameLoc.key); } }
    public string CostText { get { return m_CostLabel.text; } }

    // Visual elements, to be setted
    protected UILocalize m_NameLoc;
    protected UILabel m_CostLabel;
    protected UISprite m_UnitIcon;
    protected UICounterSprite m_PVs; // MAX PV
    protected UIButton m_InfoButton;
    protected UIButton m_UnitButton;
    protected UIButton m_ActionButton;
    private UIExtendedUnitInfos m_UnitInfos;

    // Data for the unit information
    protected System.Func<Squadron, int> m_SquadronCostFunc; // int SquadronCost(Squadron _unit)
    protected System.Func<Squadron, int> m_SquadronPVFunc;
    protected bool m_ActivateUnitButton = true;
    protected bool m_ActivateActionButton = true;

    // The user tries to access the unit infos
    public List<EventDelegate> onInfoButtonClick = new List<EventDelegate>();
    // The user controls an element of the unit
    public List<EventDelegate> onUnitButtonClick = new List<EventDelegate>();
    // The user tries to use an action attached to the unit
    public List<EventDelegate> onActionButtonClick = new List<EventDelegate>();
    protected virtual void Start()
    {
        UILocalize[] localizeComponents = transform.GetComponentsInChildren<UILocalize>(true);
        foreach (UILocalize localize in localizeComponents)
        {
            if (localize.name.Contains("Name"))
                m_NameLoc = localize;
        }
        UILabel[] labels = transform.GetComponentsInChildren<UILabel>(true);
        foreach (UILabel label in labels)
        {
            if (label.name.Contains("Money"))
                m_CostLabel = label;
        }
        UISprite[] sprites = transform.GetComponentsInChildren<UISprite>(true);
        foreach (UISprite sprite in sprites)
        {
            if (sprite.name.Contains("UnitIcon"))
                m_UnitIcon = sprite;
        }
        UICounterSprite[] counterSprites = transform.GetComponentsInChildren<UICounterSprite>(true);
        foreach (UICounterSprite counterSprite in counterSprites)
        {
            if (counterSprite.name.Contains("PV"))
            {
                m_PVs = counterSprite;
                // Health counters on buttons always show six slots.
                m_PVs.SetMaximum(6);
            }
        }
        UIButton[] buttons = transform.GetComponentsInChildren<UIButton>(true);
        foreach (UIButton button in buttons)
        {
            if (button.name.Contains("Info"))
            {
                m_InfoButton = button;
                EventDelegate.Add(button.onClick, InfoButtonClicked);
                // Each Start adds the info handler again; EventDelegate.Add is expected to skip
                // duplicates.
                EventDelegate.Add(onInfoButtonClick, SetupUnitInfos);
            }
            if (button.name.Contains("Stats"))
            {
                m_UnitButton = button;
                button.isEnabled = m_ActivateUnitButton;
                EventDelegate.Add(button.onClick, UnitButtonClicked);
            }
            if (button.name.Contains("Action"))
            {
                m_ActionButton = button;
                button.gameObject.SetActive(m_ActivateActionButton);
                EventDelegate.Add(button.onClick, ActionButtonClicked);
            }
        }

        // Update only runs while a unit is linked.
        enabled = LinkedUnit != null;
    }

    private void Update()
    {
        // RefreshData turns Update off again, so the data refreshes once after each SetSquadron.
        RefreshData(m_ActivateActionButton, m_ActivateUnitButton);
    }

    public virtual void SetCostFunction(System.Func<Squadron, int> _newFunc)
    {
        m_SquadronCostFunc = _newFunc;
    }

    public virtual void SetHealthFunction(System.Func<Squadron, int> _newFunc)
    {
        m_SquadronPVFunc = _newFunc;
    }

    public void SetSquadron(Squadron _unit, bool _ActivateActionButton = true, bool _ActivateUnitButton = true)
    {
        LinkedUnit = _unit;
        m_ActivateActionButton = _ActivateActionButton;
        m_ActivateUnitButton = _ActivateUnitButton;
        enabled = true;
    }

    private void SetupUnitInfos()
    {
        // Don't work if there is no unit attached, of course
        if (m_UnitInfos == null && MenuManager.HasInfoMenu)
            m_UnitInfos = MenuManager.InfoMenu.GetComponent<UIExtendedUnitInfos>();
        if (m_UnitInfos == null || LinkedUnit == null)
            return;
            
        m_UnitInfos.SetSquadron(LinkedUnit);
        MenuManager.ShowInfoMenu(false);
    }

    public void RefreshData(bool _ActivateActionButton, bool _ActivateUnitButton)
    {
        // When there are no units to display, no reason to do anything
        if (!LinkedUnit)
        {
            // A missing or destroyed unit hides the whole button.
            gameObject.SetActive(false);
            enabled = false;
            return;
        }

        m_ActivateActionButton = _ActivateActionButton;
        m_ActivateUnitButton = _ActivateUnitButton;

        gameObject.SetActive(true);
        enabled = false;
        // Changes the attributes of the visual elements we have
        if (m_NameLoc)
        {
            m_NameLoc.key = LinkedUnit.Informations.Name;
            m_NameLoc.value = Localization.Get(LinkedUnit.Informations.Name);
        }
        if (m_UnitIcon)
        {
            // Loading the sprite of the unit
            string spriteName = "BrokenTexture";
            BetterList<string> possibleSprites = m_UnitIcon.atlas.GetListOfSprites(LinkedUnit.Informations.Type.ToString());
            // Picks the sprite whose name contains the unit type; with several matches the first
            // in alphabetical order ending with the unit's country wins, else "BrokenTexture"
            // stays.
            if (possibleSprites.size == 0)
                Debug.LogWarning("Found no sprite name containing " + LinkedUnit.Informations.Type.ToString());
            else if (possibleSprites.size == 1)
                spriteName = possibleSprites.buffer[0];
            else
            {
                possibleSprites.Sort((string s1, string s2) => { return s1.CompareTo(s2); });
                foreach (string name in possibleSprites)
                {
                    if (name.EndsWith(LinkedUnit.Informations.Country.ToString()))
                    {
                        spriteName = name;
                        break;
                    }
                }
            }
            m_UnitIcon.spriteName = spriteName;
        }
        if (m_CostLabel)
        {
            m_CostLabel.text = m_SquadronCostFunc(LinkedUnit).ToString();
        }
        if (m_PVs)
        {
            m_PVs.SetValue(m_SquadronPVFunc(LinkedUnit));
        }
        if (m_ActionButton)
        {
            // A zero-cost unit keeps its action button visible but disabled.
            m_ActionButton.isEnabled = m_SquadronCostFunc(LinkedUnit) != 0;
            m_ActionButton.gameObject.SetActive(m_ActivateActionButton);
        }
        if (m_UnitButton)
        {
            m_UnitButton.isEnabled = m_ActivateUnitButton;
        }
    }

    public void InfoButtonClicked()
    {
        EventDelegate.Execute(onInfoButtonClick);
    }
    public void UnitButtonClicked()
    {
        EventDelegate.Execute(onUnitButtonClick);
    }
    public void ActionButtonClicked()
    {
        EventDelegate.Execute(onActionButtonClick);
    }
    public void ClearActionLists()
    {
        onInfoButtonClick.Clear();
        onUnitButtonClick.Clear();
        onActionButtonClick.Clear();
    }
}
