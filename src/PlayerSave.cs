/*
 * Per-player persistent record holding a best score per campaign map and a fixed number of game
 * save slots sized by SaveManager.MAX_MAP_SAVE. A slot's GameSave is created on its first save and
 * reused afterwards. Out-of-range slots are refused with false or null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class PlayerSave
{
	private Dictionary<string, int> m_CampaignStatus = new Dictionary<string, int>();
	private	GameSave[]	m_GameSaves = new GameSave[SaveManager.MAX_MAP_SAVE];
	
	public PlayerSave ()
	{
	}

	/* Game save */
	public bool SaveGame(int _Slot)
	{
		if ((_Slot < 0) || (_Slot >= m_GameSaves.Length))
			return (false);
		
		if (m_GameSaves[_Slot] == null)
			m_GameSaves[_Slot] = new GameSave();
		
		m_GameSaves[_Slot].Save();
		return (true);
	}
	
	public GameSave GetSavedGame(int _Slot)
	{
		if ((_Slot < 0) || (_Slot >= m_GameSaves.Length))
			return (null);
		
		return (m_GameSaves[_Slot]);
	}
	
	/* Campaign save */
	
	public GameSave FindLatestSavedMap(string _MapID)
	{
		// tDate starts at now, but the first matching save always replaces it because tLatest is
		// null. After that, only a strictly later date wins, so among saves with equal dates the
		// first one found is kept.
		DateTime tDate = DateTime.Now;
		GameSave tLatest = null;
		
		foreach(GameSave tSave in m_GameSaves)
		{
			if (tSave != null && tSave.MapID == _MapID)
			{
				DateTime tCurrentDate = Convert.ToDateTime(tSave.SaveDate);
				
				if (tLatest == null || (tDate.CompareTo(tCurrentDate) < 0))
				{
					tDate = tCurrentDate;
					tLatest = tSave;
				}
			}
		}
		
		return (tLatest);
	}
	
	/// <summary>
	/// Keeps only the best score per map. A new map is added; a higher score replaces the stored
	/// one; an equal or lower score returns false. For example, stored 50 and score 40 gives false,
	/// while score 60 stores 60.
	/// </summary>
	public bool SaveCampaignStatus(string _MapID, int _Score)
	{
		if (m_CampaignStatus.ContainsKey(_MapID))
		{
			if (_Score > m_CampaignStatus[_MapID])
			{
				m_CampaignStatus[_MapID] = _Score;
				return (true);
			}
		}
		else
		{
			m_CampaignStatus.Add(_MapID, _Score);
			return (true);
		}
		
		return (false);
	}
	
	public int GetCampaignStatus(string _MapID)
	{
		if (m_CampaignStatus.ContainsKey(_MapID))
			return (m_CampaignStatus[_MapID]);
		
		return (0);
	}
	
	/// <summary>
	/// A map counts as playable once any score, even zero, has been stored for it.
	/// </summary>
	public bool IsMapPlayable(string _MapID)
	{
		return m_CampaignStatus.ContainsKey(_MapID);
	}
	

	public string Display()
	{
		string tOut = "Campaign Status";
		
		foreach(KeyValuePair<string, int> tCampaign in m_CampaignStatus)
		{
			tOut += "\n*** " + tCampaign.Key + " : " + tCampaign.Value;
		}
		
		tOut += "\n\nGame Saves";
		foreach (GameSave tSave in m_GameSaves)
		{
			if (tSave != null)
			{
				tOut += "\n*********\n";
				tOut += tSave.Display();
			}
		}
		
		return tOut;
	}
}
