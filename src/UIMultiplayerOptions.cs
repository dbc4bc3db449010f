using UnityEngine;

/*
 * CLASS : UIMultiplayerOptions
 * DESC : Contient les paramètres de la partie multi-joueurs à créer
 *			 Est controlle par l'Objet "MultiplayerOptionsWindow" qui contient aussi les differentes zones interactives.
 */

public class UIMultiplayerOptions : MonoBehaviour {
	// =============== USER VARIABLES =============== //
	public UIButton				PlayButton;					// Reference to the object that validates the whole set and launches the game
	/// <summary>
	/// Player 1's side when PlayerSideSwitched has been called an even number of times, including
	/// zero.
	/// </summary>
	public Squadron.eCountry	BaseP1Country;				// Country of the Player 1 before any country is switched
	public Squadron.eCountry	BaseP2Country;				// Country of the Player 2 before any country is switched

	// =============== PRIVATE VARIABLES =============== //
	private bool				m_HasCountrySwitched;		// Have the Countries been switched in the UI
	/// <summary>
	/// Slot 0 holds player 1 and slot 1 holds player 2. Awake seeds both, so the name getters
	/// always have two entries.
	/// </summary>
	private System.Collections.Generic.List<string>	m_PlayerNames = new System.Collections.Generic.List<string>();	// Last names input for player[index] in the UI

	// =============== PROPERTIES =============== //
	public string MapID { get; private set; }	// ID of the map to be launched

	// =============== UNITY METHODS =============== //
	void Awake()
	{
		// Disable this component
		this.enabled = false;

		// Default names
		m_PlayerNames.Add("GamePlayer1");
		// Default names stay in use for any player whose name field is never submitted.
		m_PlayerNames.Add("GamePlayer2");

		// Button disabled until a map is set
		PlayButton.isEnabled = false;
		// Play stays disabled until SetMap is called, so LaunchMultiplayer never runs without a
		// MapID.
		EventDelegate.Add(PlayButton.onClick, LaunchMultiplayer);
	}

	// =============== METHODS =============== //
	// This method is called when the "Play" button receives onClick
	private void LaunchMultiplayer()
	{
		// Hands this whole component to the loader, which can then read the map, names and
		// countries through the getters.
		MapLoader.Instance.LoadMap(this);
	}

	// Set the current map id. Tells the PlayButton that the game can be launched if it's not
	public void SetMap(string _MapID)
	{
		MapID = _MapID;
		PlayButton.isEnabled = true;
	}

	// Stores a Player Name in memory
	public void PlayerNameEntered(UILabel _nameLabel)
	{
		int id;
		// The player number is the first '1' or '2' found in the label's object name. For example,
		// "Name_P2" gives 2; a name without either is ignored. Label names must not contain the other
		// digit earlier in the name.
		int index = _nameLabel.name.IndexOfAny(new char[]{'1', '2'});
		if(index < 0 || int.TryParse(_nameLabel.name.Substring(index, 1), out id) == false) return;

		Debug.LogWarning("Player name entered " + id + " => " + _nameLabel.text);
		// Player 1 or 2 maps to list slot 0 or 1.
		m_PlayerNames[id -1] = _nameLabel.text;
	}

	// Records a Player sidewitch
	public void PlayerSideSwitched()
	{
		// Only a parity flag is stored, so switching twice restores the base sides.
		m_HasCountrySwitched = !m_HasCountrySwitched;
	}

	// =============== ACCESSORS =============== //
	// Getters
	public string	Player1Name 	{ get { return m_PlayerNames[0]; } }
	/// <summary>
	/// The two country getters always return opposite base countries, so both players never share
	/// one.
	/// </summary>
	public Squadron.eCountry	Player1Country	{ get { return m_HasCountrySwitched ? BaseP2Country	: BaseP1Country; } }
	
	public string	Player2Name	{ get { return m_PlayerNames[1]; } }
	public Squadron.eCountry	Player2Country	{ get { return m_HasCountrySwitched ? BaseP1Country	: BaseP2Country; } }

}
