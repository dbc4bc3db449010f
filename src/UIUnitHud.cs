/*
 * Draws a floating HUD over one unit: health pips, action-point pips split into attack, move and
 * empty, a level badge, a transport gauge and a country background. Start finds the widgets by
 * name and calls SetUnit, which registers the HUD with HudManager and pushes every value. After
 * that, Update compares the unit with what is shown each frame and refreshes only what changed,
 * and OnGUI keeps the HUD above the unit. Action points show only while the unit's side is the
 * current player's.
 */
using UnityEngine;

public class UIUnitHud : MonoBehaviour
{
    public const float OFFSET_Y = 50f;

    /// <summary>
    /// The values serve as pip state indices in m_Actions.
    /// </summary>
    private enum eActionsType
    {
        Move,
        Attack,
        None
    };

    // The data to display
    private Squadron m_Unit;
    private UICounterSprite m_Health;
    private UIMultiStateCounterSprite m_Actions;
    private UISlider m_SquadTransport;
    private UIToggleSprite m_Background;
    private UIMultiStateSprite m_Levels;
    private UIRect m_BackgroundAnchor;

    // Data about the setup state
    private bool m_Initialized = false;
    /// <summary>
    /// False means ShowActionPoints is reapplied on the next Update; UpdateActionPoints clears it.
    /// </summary>
    private bool m_ActionPointsUpdated = false;

    // Data about the layout
    // Transform the unit UnitState into its background vertical anchors
    public float HiddenYSize = 0.53f;
    /// <summary>
    /// These are bottom-anchor relative values for the background: HiddenYSize when action points
    /// are hidden, MinYSize when shown with 6 or fewer, MaxYSize when shown with more than 6.
    /// </summary>
    public float MinYSize = 0.4f;
    public float MaxYSize = 0.22f;

    // Data about the Unit state
    private int m_NumTransportedDisplayed = -1;
    /// <summary>
    /// Starts at -1 so that the first SetLevel call applies even for level 0.
    /// </summary>
    private int m_DisplayLevel = -1;
    /// <summary>
    /// x holds the hidden anchor value, set from HiddenYSize in Start; y holds the shown value, set
    /// by SetMaxAp.
    /// </summary>
    private Vector2 m_AnchorValues = Vector2.zero;

    public Squadron.eCountry Country { get { if (m_Unit) return m_Unit.Informations.Country; else return Squadron.eCountry.FR; } }

    private void Start()
    {
        UICounterSprite[] counters = gameObject.GetComponentsInChildren<UICounterSprite>();
        foreach(UICounterSprite counter in counters)
        {
            if (counter.name.Contains("PV"))
                m_Health = counter;
        }
        UIMultiStateCounterSprite[] counterStates = gameObject.GetComponentsInChildren<UIMultiStateCounterSprite>();
        foreach (UIMultiStateCounterSprite counterState in counterStates)
        {
            if (counterState.name.Contains("PA"))
                m_Actions = counterState;
        }
        UIToggleSprite[] toggles = gameObject.GetComponentsInChildren<UIToggleSprite>();
        foreach (UIToggleSprite toggle in toggles)
        {
            if (toggle.name.Contains("BG"))
            {
                m_Background = toggle;
                m_BackgroundAnchor = toggle.gameObject.GetComponent<UIRect>();
            }
        }
        UISlider[] sliders = gameObject.GetComponentsInChildren<UISlider>(true);
        // Only the first slider found, including inactive ones, is used as the transport gauge,
        // and it may be absent.
        if (sliders.Length > 0)
            m_SquadTransport = sliders[0];
        UIMultiStateSprite[] multiStateSprites = gameObject.GetComponentsInChildren<UIMultiStateSprite>();
        foreach (UIMultiStateSprite multiStateSprite in multiStateSprites)
        {
            if (multiStateSprite.name.Contains("Lvl"))
                m_Levels = multiStateSprite;
        }
        m_AnchorValues.x = HiddenYSize;

        // The transport slider is optional. Without any other widget the HUD stays uninitialized,
        // and Update and SetUnit then do nothing beyond storing the unit.
        m_Initialized = m_Health && m_Actions && m_Background && m_BackgroundAnchor && m_Levels;
        // Applies a unit that was given to SetUnit before Start had found the widgets.
        SetUnit(m_Unit);
    }

    // Sets the object to display, make the visible elements change until dieing
    public void SetUnit(Squadron _ThisUnit)
    {
        m_Unit = _ThisUnit;
        if (!m_Initialized || !_ThisUnit)
            return;
        gameObject.name = _ThisUnit.name + "_Hud";
        gameObject.SetActive(_ThisUnit);
        HudManager.Instance.AddHud(this);

        SetMaxHp(_ThisUnit.Skills.Strength);
        SetCurrentHp(_ThisUnit.CurrentStrength);
        SetMaxAp(_ThisUnit.TotalActionPoints);
        ReloadUnitActions();
        SetLevel(_ThisUnit.Level);
        SetNumTransported(_ThisUnit.TransportedWeight());
        ShowActionPoints(GameManager.Instance.CurrentPlayer != null && Country == GameManager.Instance.CurrentPlayer.Side);
    }

    // Updates all changed information to display
    private void Update()
    {
        if (!m_Initialized)
            return;

        // Safe check
        if (!m_Unit)
        {
            this.enabled = false;
            return;
        }

        // When disabled, all widgets shouldn't be updated either
        if (m_Unit.gameObject.activeInHierarchy != m_Health.gameObject.activeInHierarchy)
        {
            // The health widget's active state stands in for all widgets. On a mismatch, every
            // child is set to match the unit's active state.
            foreach (Transform widget in transform)
            {
                widget.gameObject.SetActive(m_Unit.gameObject.activeInHierarchy);
            }
        }
        if (!m_Health.gameObject.activeInHierarchy)
            return;

        if (m_Unit.Skills.Strength != m_Health.Maximum)
            SetMaxHp(m_Unit.Skills.Strength);
        if (m_Unit.CurrentStrength != m_Health.Count)
            SetCurrentHp(m_Unit.CurrentStrength);

        if (m_Unit.TotalActionPoints != m_Actions.Maximum)
        {
            SetMaxAp(m_Unit.TotalActionPoints);
            ReloadUnitActions();
        }
        if (NeedReloadUnitActions())
            ReloadUnitActions();

        if (m_Unit.Level != m_DisplayLevel)
            SetLevel(m_Unit.Level);

        // This parses as (Country == FR) != CurrentState, so the background state is true for FR
        // units and false otherwise.
        if (Country == Squadron.eCountry.FR != m_Background.CurrentState)
            m_Background.SetState(Country == Squadron.eCountry.FR);

        if (m_SquadTransport && m_Unit.NumGarrisonedUnits() != m_NumTransportedDisplayed)
            SetNumTransported(m_Unit.NumGarrisonedUnits());

        if(!m_ActionPointsUpdated)
            ShowActionPoints(GameManager.Instance.CurrentPlayer != null && GameManager.Instance.CurrentPlayer.Side == Country);
    }

    private void OnGUI()
    {
        if (!m_Unit)
            return;
        // Sets the hud always above the object
        Vector3 screenPos = Camera.main.WorldToScreenPoint(m_Unit.transform.position);
        // WorldToScreenPoint gives pixels from the bottom-left corner, and subtracting half the
        // screen makes them relative to the center. A unit at (960, 540) on a 1920x1080 screen
        // ends at (0, 50) after the offset.
        screenPos.x -= Screen.width * 0.5f;
        screenPos.y -= Screen.height * 0.5f;
        transform.localPosition = screenPos + OFFSET_Y * Vector3.up;
    }

    // Sets the new max value for hp and recalculate coordinates
    protected void SetMaxHp(int _newMax)
    {
        m_Health.SetMaximum(_newMax);
    }

    protected void SetCurrentHp(int _newAmount)
    {
        m_Health.SetValue(_newAmount);
        // A count below 1 has HudManager destroy this HUD.
        if (_newAmount < 1)
            HudManager.Instance.DestroyHud(this);
    }

    // the same for the action points
    protected void SetMaxAp(int _newMax)
    {
        m_Actions.SetMaximum(_newMax);
        if (_newMax > 6)
            m_AnchorValues.y = MaxYSize;
        else
            m_AnchorValues.y = MinYSize;
    }

    protected bool NeedReloadUnitActions()
    {
        // A rebuild is needed when attack pips show though the unit cannot attack, when they
        // differ from CurrentAttackCost while it can, or when attack plus move pips differ from
        // CurrentActionPoints.
        int numAttackActions = m_Actions.Count((int)eActionsType.Attack);
        bool canAttack = m_Unit.CanAttack();
        if (numAttackActions > 0 && !canAttack || numAttackActions != m_Unit.CurrentAttackCost && canAttack)
            return true;
        int numPlayerActions = m_Actions.Count((int)eActionsType.Move) + numAttackActions;
        if (numPlayerActions != m_Unit.CurrentActionPoints)
            return true;
        return false;
    }

    protected void ReloadUnitActions()
    {
        // Pips are laid out in order: attack from index 0, move right after, empty from
        // CurrentActionPoints to the maximum. With maximum 6, 5 points and attack cost 2, that
        // gives 2 attack, 3 move and 1 empty; if the unit cannot attack, it gives 5 move and 1
        // empty.
        int numAttackActions = m_Unit.CanAttack() ? m_Unit.CurrentAttackCost : 0;
        int numPlayerActions = m_Unit.CurrentActionPoints - numAttackActions;
        int numMissingActions = m_Actions.Maximum - m_Unit.CurrentActionPoints;
        m_Actions.SetRange(numAttackActions, (int)eActionsType.Attack, 0);
        m_Actions.SetRange(numPlayerActions, (int)eActionsType.Move, numAttackActions);
        m_Actions.SetRange(numMissingActions, (int)eActionsType.None, m_Unit.CurrentActionPoints);
    }

    protected void SetLevel(int _newLevel)
    {
        if (_newLevel == m_DisplayLevel)
            return;
        m_DisplayLevel = _newLevel;
        // A level of 0 or below hides the badge without changing its state.
        m_Levels.gameObject.SetActive(_newLevel > 0);
        if (_newLevel < 1)
            return;

        m_Levels.SetState(_newLevel);
    }

    protected void SetNumTransported(int _NewNumTransported)
    {
        if (!m_SquadTransport || _NewNumTransported == m_NumTransportedDisplayed)
            return;
        m_NumTransportedDisplayed = _NewNumTransported;
        // The gauge shows the fraction of capacity used; 2 of 4 gives 0.5.
        m_SquadTransport.value = (float)(_NewNumTransported) / m_Unit.Skills.MaxUnitTransport;
    }

    // Updates the action point from the GameManager point of view
    public void UpdateActionPoints()
    {
        // Lets the next Update recompute whether the pips are visible for the current player.
        m_ActionPointsUpdated = false;
    }

    protected void ShowActionPoints(bool _shown)
    {
        if (!m_Initialized)
            return;
        m_ActionPointsUpdated = true;
        m_Actions.gameObject.SetActive(_shown);
        // Hiding the pips moves the background's bottom anchor to HiddenYSize; showing them uses
        // the value chosen by SetMaxAp.
        m_BackgroundAnchor.bottomAnchor.relative = _shown ? m_AnchorValues.y : m_AnchorValues.x;
    }
}
