/*
 * Keeps one PlayerSave in memory, loaded from SAVE_FILE when the component wakes, and writes it
 * back whole after each successful change. The static wrappers check Exists first, so they return
 * false or null when no SaveManager is in the scene instead of creating one. Each write first
 * changes the in-memory PlayerSave, then calls SaveState to persist it.
 */
using System.Xml.Serialization;
using UnityEngine;

public class SaveManager : MonoBehaviour
{
    public const int MAX_MAP_SAVE = 5;
    public const string SAVE_FILE = "playerSave.sow";

    private PlayerSave m_CurrentPlayerSave;

    #region Get Set
    private static SaveManager s_Instance = null;
    public static SaveManager Instance
    {
        get
        {
            if (!Exists)
            {
                // Adding the component runs its Awake, which loads the save file before Instance
                // returns.
                GameObject tGameObject = new GameObject("_SaveManager");
                s_Instance = tGameObject.AddComponent<SaveManager>();
            }
            return s_Instance;
        }
    }

    public static bool Exists
    {
        get
        {
            if (s_Instance)
                return s_Instance;
            // Searches the scene only when the cached reference is empty or destroyed; a found
            // instance is cached for later calls.
            s_Instance = FindObjectOfType<SaveManager>();

            return s_Instance;
        }
    }

    /// <summary>
    /// Goes through Instance, so reading it creates a manager if none exists, unlike the static
    /// wrappers below.
    /// </summary>
    public static PlayerSave CurrentPlayerSave { get { return Instance.m_CurrentPlayerSave; } }
    #endregion

    public static bool SaveGame(int _Slot)
    {
        return Exists && Instance.SaveCurrentGame(_Slot);
    }

    public static GameSave GetSavedGame(int _Slot)
    {
        return Exists ? Instance.GetSavedGameSlot(_Slot) : null;
    }

    public static bool SaveCampaign(string _MapID, int _Score)
    {
        return Exists && Instance.SaveCampaignStatus(_MapID, _Score);
    }

    #region Instance
    void Awake()
    {
        Debug.Log("Deserialization of Current Player " + Application.persistentDataPath + "/" + SAVE_FILE);
        m_CurrentPlayerSave = SaveHelper.Load<PlayerSave>(SAVE_FILE, true);
        // A null load result is replaced by an empty PlayerSave, so later calls never see a null
        // save.
        if (m_CurrentPlayerSave == null)
            m_CurrentPlayerSave = new PlayerSave();
        else
        {
            Debug.Log("SUCCESS!");
            Debug.Log(m_CurrentPlayerSave.Display());
        }
    }

    bool SaveState()
    {
        Debug.Log("Serialization of Current Player");
        Debug.Log(m_CurrentPlayerSave.Display());
        if (SaveHelper.Save(m_CurrentPlayerSave, SAVE_FILE, true))
        {
            Debug.Log("SUCCESS!");
            return true;
        }
        Debug.Log("FAIL!");
        return false;
    }

    public bool SaveCurrentGame(int _Slot)
    {
        // The && short-circuits, so the file is written only when the slot update succeeded.
        return m_CurrentPlayerSave.SaveGame(_Slot) && SaveState();
    }

    public GameSave GetSavedGameSlot(int _Slot)
    {
        return m_CurrentPlayerSave.GetSavedGame(_Slot);
    }

    public bool SaveCampaignStatus(string _MapID, int _Score)
    {
        return m_CurrentPlayerSave.SaveCampaignStatus(_MapID, _Score) && SaveState();
    }
    #endregion
}
