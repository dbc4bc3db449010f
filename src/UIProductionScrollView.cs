using System.Collections.Generic;
using UnityEngine;

// A new prefab for produced units must be specified if the unit structure is modified (might use an abstract class factory instead someday)
public class UIProductionScrollView : MonoBehaviour
{
    /// <summary>
    /// Resources path of the button prefab, so the prefab must stay under a Resources folder at
    /// this path.
    /// </summary>
    private const string m_ButtonPrefabPath = "Prefabs/GUI/NGUI_Tools/C_Unit_Production";
    public Squadron.eCountry Side;

    private bool m_Initialized = false;
    private Dictionary<Squadron.eType, GameObject> m_ProducibleUnits;

    // Attributes relatives to the object
    private bool m_ObjectExists;
    private IGarrison m_ActiveObject;
    private UITable m_Table;

    private void Start()
    {
        Initialize();
    }

    // Sets the table of contents for the production menu
    private void Initialize()
    {
        // Initializes only if the menu is not initialized and the managers are set
        if (m_Initialized || !BuildingsManager.Exists)
        {
            // When already initialised the component turns itself off; while the buildings manager
            // is missing it stays on so Update can retry.
            enabled = m_Initialized;
            return;
        }

        m_Table = gameObject.GetComponentInChildren<UITable>();
        UIScrollView scrollView = gameObject.GetComponentInChildren<UIScrollView>();
        GameObject unitButton = Resources.Load<GameObject>(m_ButtonPrefabPath);

        bool allSetup = m_Table && scrollView && unitButton;
        if (!allSetup)
            return;
        m_Initialized = true;
        GameObject table = m_Table.gameObject;
        // The table is manageable
        m_ProducibleUnits = BuildingsManager.Instance.GetProducibleUnits(Side);
        // Adds each unit type the player can build as a button
        // For each get all useful components:
        foreach(var unitPair in m_ProducibleUnits)
        {
            Squadron squadronTest = unitPair.Value.GetComponent<Squadron>();
            // If not worth displayed, no reason to add them
            if (!squadronTest || squadronTest.Skills.Cost == 0)
                continue;
            GameObject button = NGUITools.AddChild(table, unitButton);
            UIUnitButton unitInfos = button.GetComponent<UIUnitButton>();
            // Specifies views functions
            unitInfos.SetCostFunction((Squadron arg) => { return arg.Skills.Cost; });
            // Production buttons always show full health, matching the maximum of 6 set on the
            // counter.
            unitInfos.SetHealthFunction((Squadron arg) => { return 6; });
            // Set the new unit
            unitInfos.SetSquadron(squadronTest, true, false);
            // Add events
            EventDelegate.Add(unitInfos.onActionButtonClick, () => { Produce(squadronTest.Informations.Type); });
            UIDragScrollView[] dragScrollComponents = button.GetComponentsInChildren<UIDragScrollView>(true);
            foreach(UIDragScrollView dragScroll in dragScrollComponents)
            {
                dragScroll.scrollView = scrollView;
            }

            // The name starts with the cost and an underscore, which the custom sort below parses.
            button.name = squadronTest.Skills.Cost + "_" + squadronTest.Informations.Name;
            unitInfos.gameObject.SetActive(true);
        }

        // We want the buttons to be sorted by their price and then by their alphabetical name
        if(m_Table.sorting != UITable.Sorting.Custom)
        {
            // Comparison between two gameobjects, their name are formed with XXX_Squadron name which should be sufficient to differenciate them
            m_Table.onCustomSort = (Transform x, Transform y) =>
            {
                int xPrice = 0;
                int yPrice = 0;
                // IndexOf returns -1 for a name without an underscore, and Substring then throws,
                // so every table child must carry the "cost_name" form.
                bool xPriced = int.TryParse(x.name.Substring(0, x.name.IndexOf("_")), out xPrice);
                bool yPriced = int.TryParse(y.name.Substring(0, y.name.IndexOf("_")), out yPrice);
                // Children without a parsable price go after priced ones; among equal prices names
                // order alphabetically.
                if (!xPriced)
                {
                    if (!yPriced)
                        return 0;
                    else
                        return 1;
                }
                else if (!yPriced)
                    return -1;

                int comparison = xPrice.CompareTo(yPrice);
                if (comparison == 0)
                    return x.name.CompareTo(y.name);
                else
                    return comparison;
            };
            m_Table.sorting = UITable.Sorting.Custom;
        }

        scrollView.ResetPosition();
    }

    private void Update()
    {
        if (!m_Initialized && BuildingsManager.Exists)
        {
            Initialize();
            // Initialize may fail, but the block below still runs only if it succeeded.
            enabled = false;
        }
        if (m_Initialized)
        {
            // The repositionning is delayed to be sure all elements are already in position
            m_Table.Reposition();
            m_Table.enabled = true;
            enabled = false;
        }
    }

    public void Setup(IGarrison _SquadronContainer)
    {
        // The UnityEngine.Object bool conversion makes this false when the container's object has
        // been destroyed.
        m_ObjectExists = _SquadronContainer as MonoBehaviour;
        m_ActiveObject = _SquadronContainer;
        // The menu is shown only for a live container that can produce and belongs to this list's
        // side.
        gameObject.SetActive(m_ObjectExists && _SquadronContainer.CanProduce() && _SquadronContainer.GetCountry() == Side);
    }

    public void Produce(Squadron.eType _typeToProduce)
    {
        if (!m_ObjectExists || !m_Initialized)
            return;
        if (m_ActiveObject.ProduceUnit(_typeToProduce))
            MenuManager.BuildingMenu.GetComponent<UIBuildingMenu>().ActivateMenu(UIBuildingMenu.eMenuType.Manage);
    }

    public void ResetList()
    {
        // NGUITools.Destroy is used on each child, then Update rebuilds the list on a later frame.
        foreach(Transform child in m_Table.transform)
        {
            NGUITools.Destroy(child.gameObject);
        }
        m_Initialized = false;
        enabled = true;
    }
}
