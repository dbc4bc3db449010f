/*
 * Holds one map tile: its terrain type, movement and combat modifiers, the squadron standing on it
 * and two overlays created on demand, a hexagon marker and a selection marker. Awake reads the
 * tile coordinates from the object name. Start caches the six neighbours and, for custom pieces,
 * finds the footprint by raycasting. LinkSquadron and UnlinkSquadron keep the occupant, the fading
 * of child objects and the hexagon marker in step. IsReachable builds on IsWalkable to decide
 * whether a squadron may enter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Case : MonoBehaviour
{
    // Types

    public enum eType
    {
        Bridge = 0,
        Forest,
        Mountain,
        Plain,
        River,
        Road,
        Rock,
        Water,
        DirtRoad,
        Rail,
        RailAndRoad,
        Mud,
        ShellHole,
        Trench,
        Custom,
        Hill,
        Deepwater,
        Tree,
        MapBorder,
        BridgeWater,
        RailBridge,
    }

    public enum eVerticalSide
    {
        eBottom = 0,
        eCenter,
        eTop,
    }

    public enum eHorizontalSide
    {
        eRight = 0,
        eLeft,
    }


    // Members

    float ALPHA_DEST;

    public eType Type;
    public bool  HasAlphaObjects;
    public int   MoveModifier = 0;
    public float YModifier = 0;
    public int GroundAttackModifier;
    public int GroundDefenseModifier;
    /// <summary>
    /// Either overlay stays null until a Select overload creates it.
    /// </summary>
    private CaseSelection m_LinkedGUIHexagon		= null;
    private CaseSelection m_LinkedGUISelection		= null;
    private Case[]		  m_SurroundingCases		= new Case[6];

    // Properties

    public Squadron LinkedSquadron { get; private set; }
    /// <summary>
    /// Parsed from the object name. Map.SetupMappedCases trusts the footprint only when
    /// CustomCasesPosition holds this many positions.
    /// </summary>
    public int CustomNumCases { get; private set; }
    public List<Vector3> CustomCasesPosition { get; private set; }
    public Case[] SurroundingCases { get { return m_SurroundingCases; } }

    // Public Methods

    public void Select()
    {
        if (m_LinkedGUISelection == null)
        {
            m_LinkedGUISelection = CaseSelection.CreateSelectionCase(this);
        }
        m_LinkedGUISelection.Select();
    }

    public void Select(CaseSelection.eHexagonType _eType)
    {
        if (m_LinkedGUIHexagon == null)
        {
            m_LinkedGUIHexagon = CaseSelection.CreateHexagonCase(this);
        }
        m_LinkedGUIHexagon.Select(_eType);
    }

    public void Select(Squadron.eCountry _eCountry, bool _SquadronSelected)
    {
        if (m_LinkedGUIHexagon == null)
        {
            m_LinkedGUIHexagon = CaseSelection.CreateHexagonCase(this);
        }
        m_LinkedGUIHexagon.Select(_eCountry, _SquadronSelected);
    }

    public void Unselect(bool _Force)
    {
        UnselectHexagon(_Force);
        UnselectSelection(_Force);
    }

    public void UnselectHexagon(bool _Force)
    {
        if (m_LinkedGUIHexagon == null)
        {
            return;
        }
        // If the marker was cleared while a squadron stands here, the hexagon goes back to that
        // squadron's country marker.
        if (m_LinkedGUIHexagon.Unselect(_Force) == true)
        {
            if (LinkedSquadron != null)
            {
                m_LinkedGUIHexagon.Select(LinkedSquadron.Informations.Country, false);
            }
        }
    }

    public void UnselectSelection(bool _Force)
    {
        if (m_LinkedGUISelection == null)
        {
            return;
        }
        m_LinkedGUISelection.Unselect(_Force);
    }

    // Private Methods

    void ChangeAlphaObjects(float _NewAlpha)
    {
        if (HasAlphaObjects == true)
        {
            for (int objId = 0; objId < transform.childCount; ++objId)
            {
                // Only children that Awake gave a FadeInOutObject respond.
                FadeInOutObject alphaComponent = transform.GetChild(objId).gameObject.GetComponent<FadeInOutObject>();
                if (alphaComponent != null)
                {
                    alphaComponent.StartFade(_NewAlpha);
                }
            }
        }
    }

    void Awake()
    {
        m_LinkedGUIHexagon = null;
        m_LinkedGUISelection = null;
        LinkedSquadron = null;

        // Borders
        int ColumnX, RowZ;
        // Tiles outside the map bounds lose all their child objects. Reading Map.Instance may
        // first find or create the Map.
        GetTiledPositionFromName(out ColumnX, out RowZ);
        if (ColumnX < 0 || ColumnX >= Map.Instance.SizeX || RowZ < 0 || RowZ >= Map.Instance.SizeZ)
        {
            for (int objId = 0; objId < transform.childCount; ++objId)
            {
                GameObject.Destroy(transform.GetChild(objId).gameObject);
            }
        }

        // Alpha
        else if (HasAlphaObjects == true)
        {
            for (int objId = 0 ; objId < transform.childCount ; ++objId)
            {
                Transform child = transform.GetChild(objId);
                FadeInOutObject fadeInObjectScript = child.gameObject.AddComponent<FadeInOutObject>();
				fadeInObjectScript.enabled = false;
            }
        }
    }

    void Start()
    {
        if (Type == eType.Custom)
        {
            CheckCustomCasesPosition();
        }

        HexagonHelper.FindSurroundingCases(this.transform.position, ref m_SurroundingCases);
    }

    void RaycastCustomPosition(int _PosX, int _PosZ)
    {
        Vector3 HexaPos = new Vector3();
        HexagonHelper.ComputePositionFromTiled(_PosX, _PosZ, out HexaPos);

        RaycastHit hit;
        // Casts down from 5 units above the tile centre against the Map and MapEditor layers. The
        // tile joins the footprint only if the hit collider belongs to this object.
        if (Physics.Raycast(new Vector3(HexaPos.x, HexaPos.y + 5, HexaPos.z), Vector3.down, out hit, Camera.main.farClipPlane, Map.s_MapLayerMask | Map.s_MapEditorLayerMask))
        {
            if (hit.collider.gameObject == this.gameObject)
            {
                CustomCasesPosition.Add(HexaPos);
            }
        }
    }

    public void CheckCustomCasesPosition()
    {
        // Force layer
        int SavedLayer = this.gameObject.layer;
        // Forced onto the Map layer so the raycasts can hit this object; the saved layer is
        // restored at the end.
        this.gameObject.layer = LayerMask.NameToLayer("Map");

        if (CustomCasesPosition == null)
        {
            CustomCasesPosition = new List<Vector3>();
        }

        int PosX, PosZ;
        GetTiledPositionFromName(out PosX, out PosZ);

        // For "3.4_Depot_2-Winter-0" the sub-name is "Depot_2-Winter-0", and the text between its
        // last '_' and first '-' is "2", so CustomNumCases becomes 2. int.Parse throws if that
        // text is not a number.
        int offsetBegin			= this.name.IndexOf("_") + 1;
        string SubObjectName	= this.name.Substring(offsetBegin);
        offsetBegin				= SubObjectName.LastIndexOf("_") + 1;
        int offsetEnd			= SubObjectName.IndexOf("-");
        CustomNumCases			= int.Parse(SubObjectName.Substring(offsetBegin, offsetEnd - offsetBegin));

        // Cleared so repeated calls don't duplicate positions. The centre tile is tested before
        // the positions the helper visits.
        CustomCasesPosition.Clear();
        RaycastCustomPosition(PosX, PosZ);
        HexagonHelper.HexagonLoopAroundPositionInsideOutside(PosX, PosZ, CustomNumCases, RaycastCustomPosition);

        this.gameObject.layer = SavedLayer;
    }

    // Interface

    public void LinkSquadron(Squadron _ToLink)
    {
        LinkedSquadron = _ToLink;
        // Stored first so Select colours the hexagon with this squadron's country.
        ChangeAlphaObjects(ALPHA_DEST);
        Select(LinkedSquadron.Informations.Country, false);
    }

    public void UnlinkSquadron()
    {
        // Cleared before Unselect so UnselectHexagon does not restore the country marker.
        LinkedSquadron = null;
        ChangeAlphaObjects(1.0f);
        Unselect(true);
    }

    public bool IsReachable(Squadron _ToWalk)
    {
        Building LinkedBuilding = GetComponent<Building>();
        if (LinkedBuilding == null)
        {
            // A living transport stands here, so terrain is not checked. Only the transport itself
            // or a unit it can garrison may enter.
            if (LinkedSquadron != null && LinkedSquadron.IsAlive && LinkedSquadron.Skills.TransportSquad)
            {
                return IsWalkable(_ToWalk, false) && (LinkedSquadron == _ToWalk || LinkedSquadron.CanGarrisonUnit(_ToWalk));
            }
            else
            {
                return IsWalkable(_ToWalk, true) && (LinkedSquadron == null || LinkedSquadron == _ToWalk || !LinkedSquadron.IsAlive);
            }
        }
        else
        {
            // && binds tighter than ||, so this branch covers an unowned building, or a destroyed
            // one owned by another country. Only ground units may enter it.
            if (LinkedBuilding.InstInformations.IsOwned == false
            ||  LinkedBuilding.InstInformations.Owner != _ToWalk.Informations.Country && LinkedBuilding.IsAlive == false)
            {
                return IsWalkable(_ToWalk, true) && _ToWalk.Informations.MovementType == Squadron.eMovementType.Ground;
            }
            else if (LinkedBuilding.InstInformations.Owner == _ToWalk.Informations.Country)
            {
                // Own building: a transport needs room for all its garrisoned units, and other
                // units need the building not to be full. A living enemy building falls through to
                // false.
                if (_ToWalk.Skills.TransportSquad == true)
                {
                    return IsWalkable(_ToWalk, true) && _ToWalk.NumGarrisonedUnits() < LinkedBuilding.RemainingGarrisonSlots;
                }
                else
                {
                    return IsWalkable(_ToWalk, true) && LinkedBuilding.IsFull == false;
                }
            }
            return false;
        }
    }

    public bool IsWalkable(Squadron _ToWalk, bool _CheckNotAccessible)
    {
        Building LinkedBuilding = GetComponent<Building>();
        // Never the squadron's own tile. Custom tiles count only when they carry a Building, and
        // an occupant from another country blocks. With _CheckNotAccessible, Type must not be
        // listed in NotAccessible.
        return  _ToWalk.LinkedCase != this
                && (Type != eType.Custom || LinkedBuilding != null)
                &&  (LinkedSquadron == null || LinkedSquadron.Informations.Country == _ToWalk.Informations.Country)
                && (_CheckNotAccessible == false || Array.Exists(_ToWalk.Skills.NotAccessible, (AreaType) => { return AreaType.Equals(Type); }) == false);
    }

    public void GetTiledPositionFromName(out int _PosX, out int _PosZ)
    {
        // Names follow "X.Z_rest", e.g. "12.7_Plain-Summer-0" gives X 12 and Z 7. Without both '.'
        // and '_', the world position is converted instead.
        int indexCharX = name.IndexOf(".");
        int indexCharZ = name.IndexOf("_");
        if (indexCharX != -1 && indexCharZ != -1)
        {
            _PosX = int.Parse(name.Substring(0, indexCharX));
            _PosZ = int.Parse(name.Substring(indexCharX + 1, indexCharZ - indexCharX - 1));
        }
        else
        {
            HexagonHelper.ComputePositionFromGlobal(this.transform.position, out _PosX, out _PosZ);
        }
    }
}
