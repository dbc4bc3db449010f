/*
 * Counts end-of-match scores up on a result screen. Awake registers with StartManager and sizes
 * the per-player arrays. Start finds child widgets by name, reports itself started, and starts
 * counting either at once or after this object's UITweener finishes. Setup waits until Start has
 * run, then fills the winner line and each player's target score. StartCount enables Update, which
 * raises each counter every frame until all reach their targets, then disables itself and runs
 * onCountEnd.
 */
using UnityEngine;

public class UIMultiplayerScore : MonoBehaviour
{
    /// <summary>
    /// Indexed by player: start value, target, per-frame increment and next value to show.
    /// SetupCounters fills the first three.
    /// </summary>
    private int[] m_From;
    private int[] m_To;
    private int[] m_Step;
    private int[] m_CurrentCounts;
    private UITweener m_StartCountTweener;

    private UILabel m_WinnerName;
    public System.Collections.Generic.List<EventDelegate> onCountEnd = new System.Collections.Generic.List<EventDelegate>();

    private GamePlayer[] m_Players;

    private UILabel[] m_PlayerNameLabels;
    private UILabel[] m_PlayerScoreLabels;

    private UISprite m_VictorySprite;
    private UIToggleSprite m_Ribbon;

    private bool m_IsInitialised = false;
    private int m_NumFinished = 0;

    private void Awake()
    {
        StartManager.Instance.AddManagerToWait(this);
        m_Players = new GamePlayer[GameManager.NUM_PLAYERS];
        m_PlayerNameLabels = new UILabel[GameManager.NUM_PLAYERS];
        m_PlayerScoreLabels = new UILabel[GameManager.NUM_PLAYERS];

        m_From = new int[GameManager.NUM_PLAYERS];
        m_To = new int[GameManager.NUM_PLAYERS];
        m_Step = new int[GameManager.NUM_PLAYERS];
        m_CurrentCounts = new int[GameManager.NUM_PLAYERS];

        for (int i = 0; i < GameManager.NUM_PLAYERS; ++i)
            m_CurrentCounts[i] = 0;

        m_NumFinished = 0;
    }

    // Orders:
    // The winner is shown
    // The scores are then displayed starting at 0 and counting up
    // When the scores reach their maximum, the Victory and Banner (if any) are displayed
    // The closing button is then enabled. The player can close the result screen by clicking that button
    private void Start()
    {
        // Labels are matched by name. The PlayerWinner label is checked first because it also
        // contains Player. Other Player labels end in _N, so PlayerScoreNb_1 becomes player 1's
        // score label.
        UILabel[] labels = transform.GetComponentsInChildren<UILabel>(true);
        foreach (UILabel label in labels)
        {
            if (label.name.Contains("PlayerWinner"))
                m_WinnerName = label;
            else if (label.name.Contains("Player"))
            {
                int i = -1;
                // The text after the last underscore must parse to an in-range index, otherwise
                // the label is ignored.
                if (int.TryParse(label.name.Substring(label.name.LastIndexOf("_") + 1), out i))
                {
                    if (i >= 0 && i < GameManager.NUM_PLAYERS)
                    {
                        if (label.name.Contains("PlayerName"))
                            m_PlayerNameLabels[i] = label;
                        else if (label.name.Contains("PlayerScoreNb"))
                            m_PlayerScoreLabels[i] = label;
                    }
                }
            }
        }

        UISprite[] sprites = transform.GetComponentsInChildren<UISprite>(true);
        foreach (UISprite sprite in sprites)
        {
            if (sprite.name.Contains("Result"))
            {
                // Among Result sprites, the Ribbon one supplies the toggle. Any other becomes the
                // victory sprite, and the last one found wins.
                if (sprite.name.Contains("Ribbon"))
                    m_Ribbon = sprite.gameObject.GetComponent<UIToggleSprite>();
                else
                    m_VictorySprite = sprite;
            }
        }
        UIButton[] buttons = transform.GetComponentsInChildren<UIButton>(true);
        foreach (UIButton button in buttons)
        {
            if (button.name.Contains("Facebook"))
                button.transform.parent.gameObject.SetActive(false);
            else if (button.name.Contains("Twitter"))
                button.transform.parent.gameObject.SetActive(false);
        }
        StartManager.Instance.ManagerStarted(this);
        // Update stays off until StartCount enables it.
        enabled = false;

        m_IsInitialised = true;

        m_StartCountTweener = GetComponent<UITweener>();

        // Without a tweener, counting starts at once with whatever From and To values
        // SetupCounters has stored so far.
        if (m_StartCountTweener == null)
            StartCount();
        else
            m_StartCountTweener.AddOnFinished(StartCount);
    }

    /// <summary>
    /// Returns true once the counter has reached its target. The label shows the value before the
    /// step is added, and the last value is clamped: with To 10 and step 4, the calls show 0, 4, 8,
    /// then 10 and return true.
    /// </summary>
    private bool UpdatePlayer(int _NumPlayer)
    {
        if (m_CurrentCounts[_NumPlayer] >= m_To[_NumPlayer])
        {
            m_CurrentCounts[_NumPlayer] = m_To[_NumPlayer];
            m_PlayerScoreLabels[_NumPlayer].text = m_To[_NumPlayer].ToString();
            return true;
        }
        m_PlayerScoreLabels[_NumPlayer].text = m_CurrentCounts[_NumPlayer].ToString();
        m_CurrentCounts[_NumPlayer] += m_Step[_NumPlayer];

        return false;
    }

    // Updates the counters
    private void Update()
    {
        m_NumFinished = 0;
        for (int i = 0; i < GameManager.NUM_PLAYERS; ++i)
        {
            if (UpdatePlayer(i))
                ++m_NumFinished;
        }

        // When every counter is done, Update stops and onCountEnd runs once.
        if (m_NumFinished >= GameManager.NUM_PLAYERS)
        {
            enabled = false;
            EventDelegate.Execute(onCountEnd);
        }
    }

    private void SetupCounters(int _NumPlayer, int _To, float _Time, int _From = 0)
    {
        if (_NumPlayer < 0 || _NumPlayer >= GameManager.NUM_PLAYERS)
        {
            Debug.LogError("Multiplayer Score SetupCounters called with improper num player " + _NumPlayer + "!!!");
            return;
        }

        // The step spreads the target over the frames in _Time at the current frame rate. To 300,
        // _Time 2 and deltaTime 0.02 give 100 frames and a step of 3. A _Time shorter than one
        // frame makes the step the whole target.
        if (_Time < Time.deltaTime)
            m_Step[_NumPlayer] = _To;
        else
            m_Step[_NumPlayer] = (int)(_To / (_Time / Time.deltaTime));

        // Integer division can give 0, for example To 50 over 100 frames, so the step is kept at 1
        // or more.
        if (m_Step[_NumPlayer] <= 0)
            m_Step[_NumPlayer] = 1;
        m_From[_NumPlayer] = _From;
        m_To[_NumPlayer] = _To;
    }

    // It's called by the Battle Manager to setup scrcounters
    public void Setup(GamePlayer _Winner, GamePlayer _Player1, GamePlayer _Player2, float _Time)
    {
        // If Start has not run yet, the call is re-queued with the same arguments to run when
        // StartManager reports started.
        if (!m_IsInitialised)
        {
            StartManager.Instance.AddCallbackWhenStarted(() =>
            {
                Setup(_Winner, _Player1, _Player2, _Time);
            });

            return;
        }
        // A null winner with equal scores is a draw, which hides the victory sprite and the
        // ribbon. A null winner with unequal scores shows the higher scorer's name.
        if (_Winner == null && _Player1.Score == _Player2.Score)
        {
            m_VictorySprite.gameObject.SetActive(false);
            m_Ribbon.SetState(false);
            m_WinnerName.text = "Draw";
        }
        else if (_Winner == null)
            m_WinnerName.text = _Player1.Score > _Player2.Score ? _Player1.Name : _Player2.Name;
        else
            m_WinnerName.text = _Winner.Name;

        m_Players[0] = _Player1;
        m_Players[1] = _Player2;

        for (int i = 0; i < GameManager.NUM_PLAYERS; ++i)
        {
            m_PlayerNameLabels[i].text = m_Players[i].Name;
            SetupCounters(i, m_Players[i].Score, _Time, 0);
        }
    }

    // Starts the code that updates the counters
    public void StartCount()
    {
        if (m_Players == null || m_Players.Length != GameManager.NUM_PLAYERS)
        {
            Debug.LogError("Multiplayer Score wasn't properly setup before StartCount!!!");
            return;
        }

        for (int i = 0; i < GameManager.NUM_PLAYERS; ++i)
            m_CurrentCounts[i] = m_From[i];
        m_NumFinished = 0;

        enabled = true;

        if (m_StartCountTweener != null)
            m_StartCountTweener.RemoveOnFinished(new EventDelegate(StartCount));
    }

    /// <summary>
    /// Forces every counter to its target, so the next enabled Update shows the final scores and
    /// runs onCountEnd.
    /// </summary>
    public void EndCount()
    {
        for (int i = 0; i < GameManager.NUM_PLAYERS; ++i)
            m_CurrentCounts[i] = m_To[i];
    }
}
