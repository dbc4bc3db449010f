/*
 * Shows a squadron's name, level, attack and armor figures on a unit info panel. Start finds the
 * child widgets by name fragments, marks the panel as initialized and applies any squadron set
 * earlier. SetSquadron stores the unit and, once the panel is initialized, fills the widgets.
 * DisplayDefaultValues chooses between the raw skill values and the unit's computed base values.
 */
using UnityEngine;

public class UIUnitInfos : MonoBehaviour {

    /// <summary>
    /// Display Default Values instead of values fluctuating with skills/players
    /// </summary>
    public bool DisplayDefaultValues = false;

    protected Squadron m_LinkedSquadron;

    /// <summary>
    /// Detection of sub components;
    /// </summary>
    protected UIMultiStateSprite m_Levels = null;
    /// <summary>
    /// Each widget stays null if no matching child exists, and SetSquadron then skips it.
    /// </summary>
    protected UILocalize m_Name = null;
    protected UILabel m_GroundAttack = null;
    protected UILabel m_AirAttack = null;
    protected UILabel m_SeaAttack = null;
    protected UILabel m_Armor = null;

    /// <summary>
    /// Guards SetSquadron until Start has found the widgets. Earlier calls only store the unit.
    /// </summary>
    private bool m_Initialized = false;

    protected virtual void Start()
    {
        UIMultiStateSprite[] lStateSpriteList = transform.GetComponentsInChildren<UIMultiStateSprite>(true);
        foreach (UIMultiStateSprite lStateSprite in lStateSpriteList)
        {
            if (lStateSprite.name.Contains("Lvl"))
            {
                m_Levels = lStateSprite;
            }
        }

        UILabel[] lLabelList = transform.GetComponentsInChildren<UILabel>(true);
        foreach (UILabel lLabel in lLabelList)
        {
            // The checks are independent ifs, so a label whose name holds several fragments fills
            // several fields. When several labels match one fragment, the last one found wins.
            if (lLabel.name.Contains("Ground"))
            {
                m_GroundAttack = lLabel;
            }
            if (lLabel.name.Contains("Air"))
            {
                m_AirAttack = lLabel;
            }
            if (lLabel.name.Contains("Sea"))
            {
                m_SeaAttack = lLabel;
            }
            if (lLabel.name.Contains("Armor"))
            {
                m_Armor = lLabel;
            }
        }

        UILocalize[] lLocalizeList = transform.GetComponentsInChildren<UILocalize>(true);
        foreach (UILocalize lLocText in lLocalizeList)
        {
            if (lLocText.name.Contains("UnitName"))
            {
                m_Name = lLocText;
            }
        }

        m_Initialized = true;
        SetSquadron(m_LinkedSquadron);
    }

    public virtual void SetSquadron(Squadron _Unit)
    {
        m_LinkedSquadron = _Unit;

        // A null unit is still stored, but the widgets keep their previous values.
        if (!m_Initialized || _Unit == null)
        {
            return;
        }

        if (m_Name)
        {
            m_Name.key = _Unit.Informations.Name;
            m_Name.value = Localization.Get(_Unit.Informations.Name);
        }

        if (m_Levels)
        {
            // A level of 0 or below hides the level sprite; otherwise the level selects the
            // sprite's state.
            if (_Unit.Level > 0)
            {
                m_Levels.gameObject.SetActive(true);
                m_Levels.SetState(_Unit.Level);
            }
            else
            {
                m_Levels.gameObject.SetActive(false);
            }
        }

        if (DisplayDefaultValues)
        {
            // A domain whose max range is 0 or less is treated as having no attack and shows "-".
            FormatAttackLabel(m_GroundAttack, (_Unit.Skills.GroundMaxRange > 0) ? _Unit.Skills.GroundFirepower : 0, Squadron.RANDOM_BONUS);
            FormatAttackLabel(m_AirAttack, (_Unit.Skills.AirMaxRange > 0) ? _Unit.Skills.AirFirepower : 0, Squadron.RANDOM_BONUS);
            FormatAttackLabel(m_SeaAttack, (_Unit.Skills.SeaMaxRange > 0) ? _Unit.Skills.SeaFirepower : 0, Squadron.RANDOM_BONUS);

            if (m_Armor)
                m_Armor.text = _Unit.Skills.Armor.ToString();
        }
        else
        {
            FormatAttackLabel(m_GroundAttack, (_Unit.Skills.GroundMaxRange > 0) ? _Unit.GetBaseAttackValue(Squadron.eMovementType.Ground) : 0, Squadron.RANDOM_BONUS);
            FormatAttackLabel(m_AirAttack, (_Unit.Skills.AirMaxRange > 0) ? _Unit.GetBaseAttackValue(Squadron.eMovementType.Air) : 0, Squadron.RANDOM_BONUS);
            FormatAttackLabel(m_SeaAttack, (_Unit.Skills.SeaMaxRange > 0) ? _Unit.GetBaseAttackValue(Squadron.eMovementType.Sea) : 0, Squadron.RANDOM_BONUS);

            if (m_Armor)
                m_Armor.text = _Unit.GetBaseDefenseValue().ToString();
        }
    }

    protected void FormatAttackLabel(UILabel _lab, int _baseAttack, int _randomRange)
    {
        if (!_lab)
        {
            return;
        }

        if (_baseAttack == 0)
        {
            // Zero attack shows only "-": the char plus an empty string gives a one-character
            // string.
            _lab.text = '-' + "";
            return;
        }

        // Shows a range from the base value to the base plus the random bonus, e.g. base 4 with
        // bonus 2 gives "4-6".
        _lab.text = (_baseAttack).ToString() + '-' + (_baseAttack + _randomRange).ToString();
    }
}
