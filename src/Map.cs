/*
 * Keeps a single Map that owns MappedCases, the tile grid indexed by tile X and Z, plus the Map
 * and MapEditor layer masks used for raycasts. Instance and Exists find the scene's Map or create
 * one, and build the grid when they first obtain it. SetupMappedCases fills the grid from the Case
 * objects found in the scene.
 */
using UnityEngine;

public class Map : MonoBehaviour
{
    public static int s_MapLayerMask;
	public static int s_MapEditorLayerMask;

    public int SizeX = 6;
    public int SizeZ = 6;
    public int BorderMinX = 6;
    public int BorderMaxX = 6;
    public int BorderMinZ = 6;
    public int BorderMaxZ = 6;

    static Map s_Instance = null;

    public Case[,] MappedCases { get; private set; }

    void Awake()
    {
        // Exists sets these masks as well, so they are valid even if it runs before this Awake.
        s_MapLayerMask = 1 << LayerMask.NameToLayer("Map");
		s_MapEditorLayerMask = 1 << LayerMask.NameToLayer("MapEditor");
    }

    public static Map Instance
    {
        get
        {
            // Create map.
            if (Exists == false)
            {
                // A created Map keeps the default 6 by 6 size. Its grid is built at once, and it
                // is parented under GameManager only if one exists.
                GameObject obj = new GameObject("_Map");
                s_Instance = obj.AddComponent<Map>();
                s_Instance.SetupMappedCases();

                if (GameManager.Exists == true)
                    s_Instance.transform.parent = GameManager.Instance.transform;
            }
            return s_Instance;
        }
    }

    public static bool Exists
    {
        get
        {
            // Give back instance.
            if (s_Instance)
            {
                return s_Instance;
            }

            // Search existing instances.
            s_MapLayerMask = 1 << LayerMask.NameToLayer("Map");
			s_MapEditorLayerMask = 1 << LayerMask.NameToLayer("MapEditor");

            s_Instance = FindObjectOfType(typeof(Map)) as Map;
            if (s_Instance)
            {
                // A found Map builds its grid here, once, when it is first obtained.
                s_Instance.SetupMappedCases();
            }
            return s_Instance;
        }
    }

    public void SetupMappedCases()
    {
        MappedCases = new Case[SizeX, SizeZ];
        Case[] MapCases = FindObjectsOfType(typeof(Case)) as Case[];
        
        foreach (Case OneCase in MapCases)
        {
            int PosX, PosZ;
            if (OneCase.Type == Case.eType.Custom)
            {
                // This can run before a custom tile's Start, so the footprint is computed here
                // when it is absent or its count does not match CustomNumCases.
                if (OneCase.CustomCasesPosition == null || OneCase.CustomNumCases == 0 || OneCase.CustomNumCases != OneCase.CustomCasesPosition.Count)
                {
                    OneCase.CheckCustomCasesPosition();
                }
                // With a complete footprint the case fills every cell it covers. Otherwise it
                // occupies only the cell given by its name.
                if (OneCase.CustomNumCases == OneCase.CustomCasesPosition.Count)
                {
                    foreach (Vector3 Pos in OneCase.CustomCasesPosition)
                    {
                        HexagonHelper.ComputePositionFromGlobal(Pos, out PosX, out PosZ);
                        if (PosX >= 0 && PosX < SizeX && PosZ >= 0 && PosZ < SizeZ)
                        {
                            MappedCases[PosX, PosZ] = OneCase;
                        }
                    }
                }
                else
                {
                    OneCase.GetTiledPositionFromName(out PosX, out PosZ);
                    if (PosX >= 0 && PosX < SizeX && PosZ >= 0 && PosZ < SizeZ)
                    {
                        MappedCases[PosX, PosZ] = OneCase;
                    }
                }
            }
            else
            {
                OneCase.GetTiledPositionFromName(out PosX, out PosZ);
                // Out-of-range positions are dropped, and a later case overwrites an earlier one
                // in the same cell.
                if (PosX >= 0 && PosX < SizeX && PosZ >= 0 && PosZ < SizeZ)
                {
                    MappedCases[PosX, PosZ] = OneCase;
                }
            }
        }
    }

	public void UnselectAll()
	{
		// Grid cells with no tile are null and are skipped.
		foreach (Case thisCase in MappedCases)
		{
			if (thisCase != null)
				thisCase.Unselect(true);
		}
	}
}
