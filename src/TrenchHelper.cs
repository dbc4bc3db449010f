/*
 * Digs trenches into plain tiles and fills them back in by replacing tile GameObjects with freshly
 * instantiated prefabs. Orientation converts between a Y rotation and one of six hex facings;
 * these facings give both a trench's connections and the neighbouring tile in that direction.
 * DigOrFillOnCase reads the season from the tile name into the static Season, which the make and
 * fill methods and ChangeCase rely on. It then either cuts a hole in a plain or fills a trench,
 * reshaping each connected neighbour into an end piece or a hole. ChangeCase swaps the tile and
 * carries over any squadron standing on it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class TrenchHelper {

    public class Orientation
    {
        public Orientation(Case.eHorizontalSide first, Case.eVerticalSide second)
        {
            HFacing = first;
            VFacing = second;
        }
        /// <summary>
        /// Rounds an arbitrary Y angle to the facing of the 60-degree sector it falls in.
        /// </summary>
        public Orientation(float yAngle = 0.0f)
        {
            Case.eHorizontalSide first;
            Case.eVerticalSide second;
            YRotationToFacing(yAngle, out first, out second);
            HFacing = first;
            VFacing = second;
        }
        public Case.eHorizontalSide HFacing { get; set; }
        public Case.eVerticalSide VFacing { get; set; }
        /// <summary>
        /// Returns the sector centre: left bottom, centre and top give 30, 90 and 150; right top,
        /// centre and bottom give 210, 270 and 330.
        /// </summary>
        public float ToAngle()
        {
            float angle;
            FacingToYRotation(HFacing, VFacing, out angle);
            return angle;
        }

        private void YRotationToFacing(float _yAngle, out Case.eHorizontalSide _hFacing, out Case.eVerticalSide _vFacing)
        {
            // Adding 360 before the modulo maps angles from -360 upward into [0, 360). For
            // example, -30 becomes 330, which falls in the right, bottom sector.
            float calcYAngle = (_yAngle + 360.0f) % 360;
            if (calcYAngle < 180.0f)
            {
                _hFacing = Case.eHorizontalSide.eLeft;
                if (calcYAngle < 60)
                {
                    _vFacing = Case.eVerticalSide.eBottom;
                }
                else if (calcYAngle < 120)
                {
                    _vFacing = Case.eVerticalSide.eCenter;
                }
                else
                {
                    _vFacing = Case.eVerticalSide.eTop;
                }
            }
            else
            {
                _hFacing = Case.eHorizontalSide.eRight;
                if (calcYAngle < 240)
                {
                    _vFacing = Case.eVerticalSide.eTop;
                }
                else if (calcYAngle < 300)
                {
                    _vFacing = Case.eVerticalSide.eCenter;
                }
                else
                {
                    _vFacing = Case.eVerticalSide.eBottom;
                }
            }
        }
        private void FacingToYRotation(Case.eHorizontalSide _hFacing, Case.eVerticalSide _vFacing, out float _yAngle)
        {
            switch (_hFacing)
            {
                case Case.eHorizontalSide.eRight:
                    switch (_vFacing)
                    {
                        case Case.eVerticalSide.eBottom:
                            _yAngle = 330;
                            break;
                        case Case.eVerticalSide.eCenter:
                            _yAngle = 270;
                            break;
                        case Case.eVerticalSide.eTop:
                            _yAngle = 210;
                            break;
                        default:
                            _yAngle = 0;
                            break;
                    }
                    break;
                case Case.eHorizontalSide.eLeft:
                    switch (_vFacing)
                    {
                        case Case.eVerticalSide.eBottom:
                            _yAngle = 30;
                            break;
                        case Case.eVerticalSide.eCenter:
                            _yAngle = 90;
                            break;
                        case Case.eVerticalSide.eTop:
                            _yAngle = 150;
                            break;
                        default:
                            _yAngle = 0;
                            break;
                    }
                    break;
                default:
                    _yAngle = 0;
                    break;
            }
        }
    }

    /// <summary>
    /// Holds the last season read from a tile name by DigOrFillOnCase. The make and fill methods
    /// refuse to run while it is null or empty.
    /// </summary>
    public static string Season = null;
    public static System.Random RandomSeed = new System.Random();

    public static bool CanDigOrFill(Case _thisCase)
    {
        return _thisCase.Type == Case.eType.Trench || _thisCase.Type == Case.eType.Plain;
    }

    public static void DigOrFillOnCase(Case _thisCase)
    {
        if (_thisCase == null)
        {
            Debug.LogError("Asked to act on case (null)");
            return;
        }
        int PosX, PosZ;
        // The tile is located from its world position, not from its name.
        HexagonHelper.ComputePositionFromGlobal(_thisCase.transform.position, out PosX, out PosZ);
        DigOrFillOnCase(PosX, PosZ);
    }

    public static void DigOrFillOnCase(int _X, int _Z)
    {

        if (_X < 0 || _Z < 0 || _X >= Map.Instance.SizeX || _Z >= Map.Instance.SizeZ)
        {
            Debug.LogError("Asked to act on case " + _X + ", " + _Z);
            return;
        }
        Case thisCase = Map.Instance.MappedCases[_X, _Z];
        if (thisCase == null)
        {
            Debug.LogWarning("Case at " + _X + ", " + _Z + " not found.");
            return;
        }
        // The season sits between the first and last '-', e.g. "3.4_Plain-Winter-2" gives
        // "Winter". An empty result keeps the previously stored Season.
        string Season = thisCase.name.Substring(thisCase.name.IndexOf("-") + 1, thisCase.name.LastIndexOf("-") - thisCase.name.IndexOf("-") - 1);
        if (string.IsNullOrEmpty(Season) == true)
        {
            Debug.LogWarning("No season found.");
        }
        else
        {
            TrenchHelper.Season = Season;
        }

        if (thisCase.Type == Case.eType.Plain)
        {
            TrenchHelper.Orientation thisCaseYRotation;
            if (thisCase.LinkedSquadron != null)
            {
                // A hole dug in an occupied plain takes the squadron's facing rather than the
                // tile's.
                thisCaseYRotation = new Orientation(thisCase.LinkedSquadron.transform.localEulerAngles.y);
            }
            else
            {
                thisCaseYRotation = new Orientation(thisCase.transform.localEulerAngles.y);
            }
            MakeTrenchHole(_X, _Z, thisCaseYRotation);
        }
        else if (thisCase.Type == Case.eType.Trench)
        {
            FillUpTrench(_X, _Z);
        }
        else
        {
            Debug.LogWarning("Case at " + _X + ", " + _Z + " is not a trench, nor a plain!");
        }

    }

    public static void GetTrenchConnectionsOrientations(Case _trench, out List<Orientation> _orientations)
    {
        _orientations = new List<Orientation>();
        // Non-trench tiles and holes report no connections.
        if (_trench.Type != Case.eType.Trench || _trench.name.Contains("Hole"))
        {
            return;
        }
        // The first connection is always the tile's own facing.
        _orientations.Add(new Orientation(_trench.transform.localEulerAngles.y));
        int angle;
        // The two digits after "Trench" give the angle to the second connection in tens of
        // degrees. For example, "Trench12" with y = 90 adds 90 + 360 - 120 = 330, which is right,
        // bottom. "TrenchEnd" reads "En", which doesn't parse, so end pieces keep a single
        // connection.
        bool convertedInt = Int32.TryParse(_trench.name.Substring(_trench.name.IndexOf("Trench") + 6, 2), out angle);
        if (convertedInt == false)
        {
            return;
        }
        // Values above 36 give a second connection 60 degrees back, at y + 300.
        if (angle > 36)
        {
            _orientations.Add(new Orientation(_trench.transform.localEulerAngles.y + 300));
        }
        else
        {
            float realAngle = angle * 10;
            _orientations.Add(new Orientation(_trench.transform.localEulerAngles.y + 360 - realAngle));
        }
    }

    public static void GetAdjacentTileOnOrientation(int _X, int _Z, Orientation _dir, out int _nextX, out int _nextZ)
    {
        // Moving up or down, the left neighbour is X - 1 + Z % 2 and the right is X + Z % 2. From
        // (4, 3), top-right gives (5, 4); from (4, 2) it gives (4, 3).
        switch (_dir.VFacing)
        {
            case Case.eVerticalSide.eTop:
                _nextZ = _Z + 1;
                if (_dir.HFacing == Case.eHorizontalSide.eLeft)
                {
                    _nextX = _X - 1 + _Z % 2;
                }
                else
                {
                    _nextX = _X + _Z % 2;
                }
                break;
            case Case.eVerticalSide.eCenter:
                _nextZ = _Z;
                if (_dir.HFacing == Case.eHorizontalSide.eLeft)
                {
                    _nextX = _X - 1;
                }
                else
                {
                    _nextX = _X + 1;
                }
                break;
            case Case.eVerticalSide.eBottom:
                _nextZ = _Z - 1;
                if (_dir.HFacing == Case.eHorizontalSide.eLeft)
                {
                    _nextX = _X - 1 + _Z % 2;
                }
                else
                {
                    _nextX = _X + _Z % 2;
                }
                break;
            default:
                // An unknown facing yields (SizeX, SizeZ), which the callers' bounds checks
                // reject.
                _nextX = Map.Instance.SizeX;
                _nextZ = Map.Instance.SizeZ;
                break;
        }
    }

    static void MakeTrenchHole(int _X, int _Z, Orientation _Facing)
    {
        if (string.IsNullOrEmpty(Season) == true)
        {
            Debug.LogError("Can't create trench hole: No Season!");
            return;
        }
        ChangeCase(_X, _Z, _Facing, Case.eType.Trench, 0, "TrenchHole");
    }

    static void MakeTrenchEnd(int _X, int _Z, Orientation _Facing)
    {
        if (string.IsNullOrEmpty(Season) == true)
        {
            Debug.LogError("Can't create trench end: No Season!");
            return;
        }
        ChangeCase(_X, _Z, _Facing, Case.eType.Trench, 0, "TrenchEnd");
    }

    static void FillUpHole(int _X, int _Z)
    {
        if (string.IsNullOrEmpty(Season) == true)
        {
            Debug.LogError("Can't create plains tile: No Season!");
            return;
        }
        // Next's upper bound is exclusive, so this picks one of the six facings, and the line
        // below picks one of skins 0 to 3.
        Orientation randomOrientation = new Orientation((Case.eHorizontalSide)(RandomSeed.Next(0, 2)), (Case.eVerticalSide)(RandomSeed.Next(0, 3)));
        // Just pick one plains skin randomly.
        int randomSkin = RandomSeed.Next(0, 4);
        ChangeCase(_X, _Z, randomOrientation, Case.eType.Plain, randomSkin);
    }
    static void FillUpTrench(int _X, int _Z)
    {
        if (string.IsNullOrEmpty(Season) == true)
        {
            Debug.LogError("Can't fill in trench: No Season!");
            return;
        }
        List<Orientation> StartDirs;
        Case filledCase = Map.Instance.MappedCases[_X, _Z];
        GetTrenchConnectionsOrientations(filledCase, out StartDirs);
        foreach (Orientation StartDir in StartDirs)
        {
            // The facing a neighbour needs in order to point back here. For example, 30 - 180 =
            // -150, which normalises to 210, right top.
            Orientation opposedDir = new Orientation(StartDir.ToAngle() - 180.0f);
            int CheckX, CheckZ;
            GetAdjacentTileOnOrientation(_X, _Z, StartDir, out CheckX, out CheckZ);
            if (CheckX < 0 || CheckZ < 0 || CheckX >= Map.Instance.SizeX || CheckZ >= Map.Instance.SizeZ)
            {
                continue;
            }
            Case checkedCase = Map.Instance.MappedCases[CheckX, CheckZ];

            List<Orientation> connectedDirs;
            GetTrenchConnectionsOrientations(checkedCase, out connectedDirs);
            // Is it actually even connected to the old trench?
            if (connectedDirs.TrueForAll(o => Mathf.Abs(o.ToAngle() - opposedDir.ToAngle()) > Time.deltaTime))
            {
                Debug.LogError("Trench on " + CheckX + ", " + CheckZ + " did not connect with trench on " + _X + ", " + _Z);
                continue;
            }
            // Drops the neighbour's connection back to the filled tile and keeps its others.
            connectedDirs = connectedDirs.FindAll(o => Mathf.Abs(o.ToAngle() - opposedDir.ToAngle()) > (Time.deltaTime));
            // If that was the last connection this trench had, replace it with a hole
            if (connectedDirs.Count == 0)
            {
                MakeTrenchHole(CheckX, CheckZ, opposedDir);
            }
            else
            {
                // Else replace it with an end piece, using the orientation of the remaining trench conn.
                MakeTrenchEnd(CheckX, CheckZ, connectedDirs[0]);
            }
        }
        // The filled tile itself becomes a randomly oriented plain, last.
        FillUpHole(_X, _Z);
    }

    static void ChangeCase(int _X, int _Z, Orientation _Facing, Case.eType _type, int _skin = 0, string _SpecialType = null)
    {
        Case ToChange = Map.Instance.MappedCases[_X, _Z];
        Squadron LinkedSquadron = null;
        // The squadron is unlinked before the old tile is destroyed, and relinked to the new Case
        // below.
        if (ToChange.LinkedSquadron != null)
        {
            LinkedSquadron = ToChange.LinkedSquadron;
            LinkedSquadron.UnlinkCase();
        }
        Vector3 NewPosition = ToChange.transform.position;
        
        // Destroy takes effect at the end of the frame; the new tile reuses the saved position.
        GameObject.Destroy(ToChange.gameObject);
        GameObject obj;
        if (string.IsNullOrEmpty(_SpecialType) == true)
        {
            obj = UnityEngine.Object.Instantiate(PrefabsCreation.LoadCasePrefab(_type, Season, _skin)) as GameObject;
            // The name follows the "X.Z_type-Season-skin" pattern, e.g. "3.4_Plain-Winter-2",
            // which GetTiledPositionFromName and the season parsing read back.
            obj.name = _X + "." + _Z + "_" + _type.ToString() + "-" + Season + "-" + _skin;
        }
        else
        {
            obj = UnityEngine.Object.Instantiate(PrefabsCreation.LoadCasePrefab(_type, _SpecialType, Season, _skin)) as GameObject;
            obj.name = _X + "." + _Z + "_" + _SpecialType + "-" + Season + "-" + _skin;
        }
        Case connectedCase;
        // The first Case found in the prefab, inactive children included, is the one the squadron
        // is linked to.
        Case[] CasesOfChilds = obj.GetComponentsInChildren<Case>(true);
        if (CasesOfChilds.Length > 0)
        {
            connectedCase = CasesOfChilds[0];
        }
        else
        {
            Debug.LogError("Prefab loaded for " + _type.ToString() + ", " + (string.IsNullOrEmpty(_SpecialType) ? string.Empty : _SpecialType + ", ") + Season + ", " + _skin + " without a Case component.");
            return;
        }
        obj.transform.position = NewPosition;
        obj.transform.localEulerAngles = new Vector3(0, _Facing.ToAngle(),0);
        if (LinkedSquadron != null)
        {
            LinkedSquadron.LinkCase(connectedCase, false, true);
        }
        obj.transform.parent = Map.Instance.transform;
        obj.SetActive(true);
    }
}
