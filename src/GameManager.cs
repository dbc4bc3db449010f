/*
 * Runs a match between two GamePlayers created in Awake with a base score from the map size, named
 * and placed from Setup or a save. A StartManager callback wires the HUD in SetupHud and starts
 * the first turn. NextTurn alternates the players, counts a turn each time player 1 starts, pays
 * income, hands the turn to the HUD and starts AI thinking. After the HUD's start event, Update
 * starts the next turn for a finished AI, and each frame it ends the game when a side lacks
 * squadrons or headquarters, possibly saving campaign progress.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public enum eCaseSeason {Spring, Summer, Fall, Winter};
    public const int BASE_MAP_SCORE = 10;
    public const int TURN_PERCENT_LOST = 1;

    public const string PATH_TO_PARTICLES_PREFABS = "Prefabs/Particles/Common";

    public const int NUM_PLAYERS = 2;

    //Campaign purpose
    public int CampaignMonth = 1;
    public int CampaignYear = 1914;
    public int[] CampaignScore = new int[3];

    public eCaseSeason MapSeason = eCaseSeason.Spring;

    public string NextTurnButtonName = "S_Sandglass";
    public string SaveButtonName = "L_Save";

    public string UIPlayer1Name = "C_Info_J1";
    private string m_Player1Name = "GamePlayer 1";

    public Squadron.eCountry P1Country;

    public bool IsP1AI = false;
    public bool IsP2AI = false;

    public string UIPlayer2Name = "C_Info_J2";
    private string m_Player2Name = "GamePlayer 2";

    public Squadron.eCountry P2Country = Squadron.eCountry.DE;

    public string UILabelTurnName = "L_Tour";

    public FMODAsset BaseMusic;
    public FMODAsset AmbientMusic;
    public FMODAsset FightMusic;

    private static GameManager s_Instance = null;
    public static GameManager Instance
    {
        get
        {
            if (!Exists)
            {
                // A new manager's Awake runs inside AddComponent and needs Map.Instance for the
                // base score, so the map must be reachable first.
                GameObject gameMgr = new GameObject("_GameManager");
                s_Instance = gameMgr.AddComponent<GameManager>();
            }
            return s_Instance;
        }
    }

    public static bool Exists
    {
        get
        {
            if (s_Instance)
                return true;
            else
            {
                s_Instance = FindObjectOfType(typeof(GameManager)) as GameManager;
                return s_Instance;
            }
        }
    }

    public static int ComputeBaseScore()
    {
        // E.g. a 20 by 15 map gives 20 * 15 * 10 = 3000, the value passed to both GamePlayer
        // constructors.
        return Map.Instance.SizeX * Map.Instance.SizeZ * BASE_MAP_SCORE;
    }

	public GamePlayer CurrentPlayer { get; private set; } //Turn of this player
	public GamePlayer OpponentPlayer { get; private set; }//Next player
	
	public int BaseScore { get; private set; }
	
	public bool InTutorial { get; private set; }

	public bool IsGameEnded { get; private set; }
	
	public GamePlayer Player1 { get; private set; }
	public GamePlayer Player2 { get; private set; }

    public int CurrentTurn { get; private set; }

    public FMODAsset NextTurnSound;

    private GamePlayer m_NextPlayer; //Next player in
    private UIButton m_NextTurnButton; //Next turn button reference
    private TweenRotation m_NextTurnRotation;
    /// <summary>
    /// Set when the HUD signals that the current turn has started and cleared at the start of
    /// NextTurn, so Update starts an AI's next turn only once per turn.
    /// </summary>
    public bool m_NextTurnStarted = false;

    private UIButton m_SaveButton;

    private UILabel m_UILabelTurn; //Turn count reference

    public GamePlayer WinnerPlayer //Winner
    {
        get 
        {
            // Before the game ends this is always null; after, it stays null when both sides lost
            // their last squadron in the same check.
            if (!IsGameEnded)
                return null;
            return m_WinnerPlayer;
        }
    }
    
    private GamePlayer m_WinnerPlayer = null;

    public CameraController CameraCtrl { get; private set; }

    private bool m_IsPaused;

    private bool m_IsInitialized = false;

    // A loaded game starts again in its saved turn, whose income was paid before the save
    private bool m_IsResumingSavedTurn = false;

    void Awake()
    {
        CurrentTurn = 0;

        BaseScore = ComputeBaseScore();
        Player1 = new GamePlayer(BaseScore);
        Player2 = new GamePlayer(BaseScore);

        // A new game starts with player 1, and NextTurn then raises CurrentTurn from 0 to 1.
        m_NextPlayer = Player1;       

        HudManager.Instance.enabled = true;

        // SetupHud is queued on StartManager instead of called here; it ends in NextTurn, which
        // needs CameraCtrl, set only in Start.
        StartManager.Instance.AddManagerToWait(this);
        StartManager.Instance.AddCallbackWhenStarted(SetupHud);
    }
    void Start()
    {
        CameraCtrl = CameraController.Current;
        if (!CameraCtrl.enabled)
        {
            CameraCtrl.enabled = true;
        }

        IsGameEnded = false;

        //Tell the StartManager that the manager has completed its initialization.
        StartManager.Instance.ManagerStarted(this);       
    }

    void OnDestroy()
    {
        if (HudManager.Exists)
            HudManager.Instance.enabled = false;

        // The subscriptions made in SetupHud are removed only when its button was found.
        if(m_NextTurnButton != null)
        {
            EventDelegate.Remove(m_NextTurnButton.onClick, NextTurn);
            EventDelegate.Remove(m_NextTurnRotation.onFinished, OnNextTurnRotationEnd);
        }
    }

    /// <summary>
    /// Setup players' names and country
    /// </summary>
    /// <param name="_Player1Name"></param>
    /// <param name="_Player1Country"></param>
    /// <param name="_Player2Name"></param>
    /// <param name="_Player2Country"></param>
    public void Setup(string _Player1Name, Squadron.eCountry _Player1Country, string _Player2Name, Squadron.eCountry _Player2Country)
    {
        m_Player1Name = _Player1Name;
        P1Country = _Player1Country;
        m_Player2Name = _Player2Name;
        P2Country = _Player2Country;
    }

    /// <summary>
    /// Setup with data from a GameSave (related to loaded game preferences)
    /// </summary>
    /// <param name="_GameSaved"></param>
    public void Setup(GameSave _GameSaved)
    {
        m_Player1Name = _GameSaved.P1Name;
        P1Country	  = _GameSaved.P1Country;
        m_Player2Name = _GameSaved.P2Name;
        P2Country	  = _GameSaved.P2Country;
        Player1.Load(_GameSaved.Player1);
        Player2.Load(_GameSaved.Player2);
        CurrentTurn   = _GameSaved.CurrentTurn;
        m_IsResumingSavedTurn = true;

        // Names are compared, so if both players share one the save resumes with player 1. Player
        // 1's turn makes NextTurn raise CurrentTurn, so it is lowered here first: a save in turn 5
        // comes back as turn 5; in player 2's turn no raise happens.
        if (_GameSaved.CurrentPlayerName == _GameSaved.P1Name)
        {
            m_NextPlayer = Player1;
            CurrentTurn--;
        }
        else
        {
            m_NextPlayer = Player2;
        }        
    }

    /// <summary>
    /// Setup some values in the HUd
    /// </summary>
    public void SetupHud()
    {
        SoundManager.Instance.StartMusic(BaseMusic, AmbientMusic, FightMusic, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        UILabel[] labels = MenuManager.GameHud.GetComponentsInChildren<UILabel>(true);
        foreach (UILabel label in labels)
        {
            // Labels and buttons are matched by a substring of their name, inactive children
            // included; when several match, the last one found is kept.
            if (label.name.Contains(UILabelTurnName))
            {
                m_UILabelTurn = label;
            }
        }

        SetupPlayers();

        UIButton[] buttons = MenuManager.GameHud.GetComponentsInChildren<UIButton>(true);
        foreach (UIButton button in buttons)
        {
            if (button.name.Contains(NextTurnButtonName))
            {
                m_NextTurnButton = button;
                m_NextTurnRotation = button.GetComponent<TweenRotation>();
                // These subscriptions are removed in OnDestroy.
                EventDelegate.Add(m_NextTurnButton.onClick, NextTurn);
                EventDelegate.Add(m_NextTurnRotation.onFinished, OnNextTurnRotationEnd);
            }
        }

        UIButton[] PauseButtons = MenuManager.PauseMenu.GetComponentsInChildren<UIButton>(true);
        foreach(UIButton button in PauseButtons)
        {
            if(button.name.Contains(SaveButtonName))
            {
                m_SaveButton = button;
            }
        }

        if (IsP1AI)
        {
            Player1.ComputerBrain.FirstSetup(Player1);
        }
        if (IsP2AI)
        {
            Player2.ComputerBrain.FirstSetup(Player2);
        }

        // On the very first run the key is missing: it is written, the tutorial menu opens and no
        // turn starts here, so InTutorial stays true until NextTurn is called.
        if (PlayerPrefs.HasKey("TutorialDone"))
        {
            MenuManager.ShowGameHud(false, false);
            NextTurn();
        }
        else
        {
            PlayerPrefs.SetInt("TutorialDone", 1);

            InTutorial = true;
            MenuManager.ShowTutorialMenu(true, true);
        }   
        
        m_IsInitialized = true;
    }

    public void SetupPlayers()
    {
        if (IsP1AI || IsP2AI)
        {
            // Against an AI both names are replaced by PLAYERNAME_ followed by the country's enum
            // name, e.g. PLAYERNAME_DE for DE.
            m_Player1Name = "PLAYERNAME_" + P1Country;
            m_Player2Name = "PLAYERNAME_" + P2Country;
        }

        // Each player gets its own country first and the opponent's second.
        Player1.Setup(m_Player1Name, P1Country, P2Country, IsP1AI);
        Player2.Setup(m_Player2Name, P2Country, P1Country, IsP2AI);

        UIPlayerInfo[] playersInfos = MenuManager.GameHud.GetComponentsInChildren<UIPlayerInfo>(true);
        foreach (UIPlayerInfo playerInfo in playersInfos)
        {
            if (playerInfo.name.Contains(UIPlayer1Name))
            {
                playerInfo.Setup(Player1);
            }
            else if (playerInfo.name.Contains(UIPlayer2Name))
            {
                playerInfo.Setup(Player2);
            }
        }
    }

    void StartNextTurn()
    {
        m_NextTurnStarted = true;

        //When to AI, we blocked input
        if (CurrentPlayer.ComputerBrain == null && !m_IsPaused)
        {
            // The wait state set by NextTurn is left here only for a human player who is not
            // paused; UnpauseGame restores it otherwise.
            CursorSelection.Instance.ChangeState<CursorStateBasic>();
        }
    }

    /// <summary>
    /// Launch a new game or go to the next turn
    /// </summary>
    public void NextTurn()
    {
        InTutorial = false;
        // CurrentPlayer is null only before the first turn, which then skips the action point
        // reset and score loss and snaps the camera instead of moving it smoothly.
        bool isFirstTurn = CurrentPlayer == null;

        // Input stays blocked from here until the HUD calls StartNextTurn.
        CursorSelection.Instance.ChangeState<DefaultStateWait<CursorSelection>>();
        CameraCtrl.FreezeCamera(false);

        m_NextTurnStarted = false;

        // The player whose turn ends loses TURN_PERCENT_LOST percent of the base score, truncated:
        // a base of 3000 costs 30 points, a base of 250 costs 2.
        if (CurrentPlayer != null)
        {
            //Reset action points
            SquadronsManager.Instance.ResetActionPoints(CurrentPlayer.Side);

            //Changing score
            CurrentPlayer.ChangeScore(-(int)(BaseScore * TURN_PERCENT_LOST * 0.01f));
        }

        //Change current player - Or starting a new game having CurrentPlayer == null
        //Next turn for player 1 ? Yes : LaunchNextTurnForPlayer2
        if (m_NextPlayer == Player1)
        {
            // CurrentTurn counts rounds, so it rises only when player 1 starts.
            CurrentPlayer = Player1;
            OpponentPlayer = Player2;

            //Changing new turn
            CurrentTurn++;

        }
        else //Player 2
        {
            CurrentPlayer = Player2;
            OpponentPlayer = Player1;
        }
        // Written on each turn, so a game loaded in player 2's turn shows it too
        m_UILabelTurn.text = "" + CurrentTurn;

        // Alternation works by storing the new opponent as the next player.
        m_NextPlayer = OpponentPlayer;

        //First all the cases
        Map.Instance.UnselectAll();

        if (!m_IsResumingSavedTurn)
            BuildingsManager.Instance.IncomePayment(CurrentPlayer);
        m_IsResumingSavedTurn = false;

        //Then launch new turn for each user, Running the HUD
        HudManager.Instance.LaunchNextTurn(CurrentPlayer.Side);

        // Removed first, so a turn started again before the HUD event keeps one subscription.
        HudManager.Instance.OnStartNextTurnEvent -= StartNextTurn;
        HudManager.Instance.OnStartNextTurnEvent += StartNextTurn;

        //Lock HUD when AI
        if (CurrentPlayer.ComputerBrain == null)
        {
            // A human gets the next turn and save buttons; for an AI both stay disabled and its
            // brain starts thinking, and Update ends that turn later.
            m_NextTurnButton.isEnabled = true;
            m_SaveButton.isEnabled = true;
        }
        else
        {
            m_NextTurnButton.isEnabled = false;
            m_SaveButton.isEnabled = false;
            CurrentPlayer.ComputerBrain.StartThinking();
        }

        Squadron lookableSquadron = SquadronsManager.Instance.GetLookableSquadronFromCountry(CurrentPlayer.Side);
        // The camera goes to one of the side's squadrons only on a human turn; otherwise, or
        // without such a squadron, it centres, instantly on the first turn and smoothly after.
        if (lookableSquadron != null && CurrentPlayer.ComputerBrain == null)
        {
            if (isFirstTurn)
                CameraCtrl.SnapTo(lookableSquadron.LinkedCase.transform.position);
            else
                CameraCtrl.SmoothSnapTo(lookableSquadron.LinkedCase.transform.position);
        }
        else if (isFirstTurn)
        {
            CameraCtrl.SnapToCenter();
        }
        else
        {
            CameraCtrl.SmoothCenter();
        }

        SoundManager.Instance.PlayOneShotInterface(NextTurnSound, this.transform.position);
    }

    /// <summary>
    /// When the icon next turn finish to tween
    /// </summary>
    public void OnNextTurnRotationEnd()
    {
        if (CurrentPlayer.ComputerBrain != null && !IsGameEnded)
        {
            // While an AI plays, the next turn icon's tween is replayed each time it finishes, so
            // it keeps turning until a human turn or the game's end.
            m_NextTurnRotation.PlayForward();
        }
    }

    public void PauseGame()
    {
        m_IsPaused = true;
        // Input stays blocked and the camera frozen until UnpauseGame; a HUD turn start during the
        // pause leaves the cursor waiting.
        CursorSelection.Instance.ChangeState<DefaultStateWait<CursorSelection>>();
        CameraCtrl.FreezeCamera(true);
    }

    public void UnpauseGame()
    {
        //If CurrentPlayer exists and he's a human (AI's one will launch from NextTurn when HUD has finished)
        if(CurrentPlayer != null && CurrentPlayer.ComputerBrain == null)
            CursorSelection.Instance.ChangeState<CursorStateBasic>();
        CameraCtrl.FreezeCamera(false);

        m_IsPaused = false;
    }

    public void LoadFromOptions()
    {
        #region Lighting
        if (PlayerPrefs.HasKey("Lighting"))
        {
            // Each option is an int in PlayerPrefs where 1 means on and any other value off; a
            // missing key leaves the current setting as it is.
            bool isActive = PlayerPrefs.GetInt("Lighting") == 1 ? true : false;

            // The lights searched are those under the main camera's parent, inactive ones
            // included.
            Light[] lights = Camera.main.transform.parent.gameObject.GetComponentsInChildren<Light>(true);

			if(lights != null)
			{
	            foreach (Light light in lights)
	            {
					Debug.LogWarning ("Light " + light + " active ? " + isActive);
	                light.gameObject.SetActive(isActive);
	            }
			}
        }
        #endregion

        #region SSAO
        if (PlayerPrefs.HasKey("SSAO"))
        {
            bool isActive = PlayerPrefs.GetInt("SSAO") == 1 ? true : false;

            SSAOEffect SSAO = Camera.main.GetComponent<SSAOEffect>();
            if (SSAO != null)
            {
				Debug.LogWarning ("SSAO " + SSAO + " active ? " + isActive);
                SSAO.enabled = isActive;
            }
        }
        #endregion

        #region AntiAliasing / FXAA
        if (PlayerPrefs.HasKey("AntiAliasing"))
        {
            bool isActive = PlayerPrefs.GetInt("AntiAliasing") == 1 ? true : false;

            AntialiasingAsPostEffect FXAA = Camera.main.GetComponent<AntialiasingAsPostEffect>();
            if (FXAA != null)
            {
				Debug.LogWarning ("AA " + FXAA + " active ? " + isActive);
                FXAA.enabled = isActive;
            }
        }
        #endregion
    }

    /// <summary>
    /// During an AI turn both buttons stay disabled whatever is asked.
    /// </summary>
    public void EnablePlayerButtons(bool _Enable)
    {
        //If the _Enable is false, it is not necessary to evaluate the ComputerBrain value
        m_NextTurnButton.isEnabled = _Enable && (CurrentPlayer.ComputerBrain == null);
        m_SaveButton.isEnabled = _Enable && (CurrentPlayer.ComputerBrain == null);
    }

    void Update()
    {
        // Nothing is checked before SetupHud finishes or after the game ends.
        if(IsGameEnded || !m_IsInitialized)
            return;

        //When an AI has ended its things, launch next turn
        if (m_NextTurnStarted && CurrentPlayer.ComputerBrain != null && !CurrentPlayer.ComputerBrain.IsThinking)
        {
            // An AI's turn ends only after the HUD has started it and the brain stops thinking;
            // NextTurn clears m_NextTurnStarted, so this fires once per turn.
            NextTurn();
        }

        //Update surviving players via squadrons
        Player1.HasRemainingSquadron = SquadronsManager.Instance.HaveAliveSquadronFromCountry(Player1.Side);
        Player2.HasRemainingSquadron = SquadronsManager.Instance.HaveAliveSquadronFromCountry(Player2.Side);

        //If some player does not have any survivor unit : OR the War !
        if (!Player1.HasRemainingSquadron || !Player2.HasRemainingSquadron)
        {
            // When both sides lost their last squadron in the same check, neither branch sets a
            // winner and the game ends with none.
            if (Player1.HasRemainingSquadron)
                m_WinnerPlayer = Player1;
            else if (Player2.HasRemainingSquadron)
                m_WinnerPlayer = Player2;

            EndGame();
        }
        else
        {
            //Have already survivors : Check too headquarters - Only if the game continues !

            Player1.HasHeadquarters = BuildingsManager.Instance.HasHeadquarters(Player1.Side);
            Player2.HasHeadquarters = BuildingsManager.Instance.HasHeadquarters(Player2.Side);

            // One check ends the game: if both headquarters are gone, the second makes player 1 the winner.
            if (!Player1.HasHeadquarters && Player2.HasHeadquarters)
            {
                m_WinnerPlayer = Player2;
                EndGame();
            }

            if (!Player2.HasHeadquarters)
            {
                m_WinnerPlayer = Player1;
                EndGame();
            }
        }
    }

    private void EndGame()
    {
        CameraCtrl.FreezeCamera(true);
        // Disabling the component stops Update, so the end checks do not run again.
        this.enabled = false;
        IsGameEnded = true;

        m_NextTurnButton.isEnabled = false;

        //Single (P1 || P2) is AI
        if (IsP1AI || IsP2AI)
        {
            XMLMapInfos nextMap = MapLoader.Instance.NextMap;

            // Progress is saved only in a game against an AI, when a human won and a next map
            // exists: this GameObject's name with the winner's score, then the next map's ID with
            // 0.
            if (nextMap != null && m_WinnerPlayer != null && m_WinnerPlayer.ComputerBrain == null)
            {
                SaveManager.SaveCampaign(this.name, m_WinnerPlayer.Score);
                SaveManager.SaveCampaign(nextMap.ID, 0);
            }

            HudManager.Instance.EndCampaign(m_WinnerPlayer, Player1, Player2);
        }
        else //Multi
        {
            HudManager.Instance.EndMulti(m_WinnerPlayer, Player1, Player2);
        }
    }
}
