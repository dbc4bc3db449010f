/*
 * Copies a GamePlayer's name, side, score and resources into private fields through Save, exposes
 * them only through read-only properties, and formats them as one text line through Display.
 */
using UnityEngine;

// This class is responible about saving some info
// about a gameplayer.
[System.Serializable]
public class GamePlayerSave {

	string 				m_Name;
	Squadron.eCountry 	m_Country;
	int					m_Score;
	int					m_Resources;


	#region Accessors

	public string Name {
		get { return m_Name; }
	}

	public Squadron.eCountry Country {
		get { return m_Country; }
	}

	public int Score {
		get { return m_Score; }
	}

	public int Resources {
		get { return m_Resources; }
	}

	#endregion


	public void 	Save(GamePlayer _From)
	{
		m_Name 		= _From.Name;
		// The player's Side is kept as its country.
		m_Country 	= _From.Side;
		m_Score 	= _From.Score;
		m_Resources = _From.Resources;
	}

	public string 	Display()
	{
		// Country is left out of this line.
		return "*** Player "+m_Name+", score : "+m_Score+", resources "+m_Resources;
	}
}
