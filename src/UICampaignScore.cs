/*
 * Animates the end-of-campaign score as a counter that climbs frame by frame toward the final
 * score, showing a star and playing a sound each time a threshold from
 * GameManager.Instance.CampaignScore is passed. Awake registers with StartManager, and Start
 * reports back only after collecting its labels, stars and result toggles; Setup calls made before
 * that are deferred until then. Counting begins when the component's own tweener finishes, or at
 * once if it has none. When the count ends, onCountEnd plays the end menu if there is no next map,
 * otherwise the classic menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICampaignScore : MonoBehaviour {
	
	// parameters
	public UITweener ClassicMenu;
	public UITweener EndMenu;
	public FMODAsset StarSound;
	
	// privates
	private int m_From;
	private int m_To;
	private int m_Step;
	private int m_Index;
	
	private UITweener m_StartCountTweener;
	private int m_CurrentCount;
	private UILabel m_PlayerScoreLabel;
	private UISprite[] m_StarSprites;
	private bool m_IsInitialised = false;
	private bool m_IsRunning = false;

	private List<UIToggleSprite> m_tSprites = new List<UIToggleSprite>();
	
	// EventDelegate callbacks
	public List<EventDelegate>	onCountEnd = new List<EventDelegate>();
	
	// Use this for initialization
	void Awake () 
	{
		StartManager.Instance.AddManagerToWait(this);
	}
	
	void Start () 
	{
		if(!GameManager.Exists)
		{
			Debug.LogError("Campaign score launch without GameManager!!!");
			return;
		}
		
		if(GameManager.Instance.CampaignScore.Length == 0)
		{
			Debug.LogError("GameManager score isn't set properly!!!");
			return;
		}
		
		UILabel[] tLabels = transform.GetComponentsInChildren<UILabel>(true);
		foreach(UILabel it in tLabels)
		{
			if(it.name.Contains("ScoreNb"))
				m_PlayerScoreLabel = it;
		}
		
		UIButton[] tButtons = transform.GetComponentsInChildren<UIButton>(true);
		foreach(UIButton it in tButtons)
		{
			if(it.name.Contains("Facebook"))
				it.transform.parent.gameObject.SetActive(false);
			else if(it.name.Contains("Twitter"))
				it.transform.parent.gameObject.SetActive(false);
		}
			
		m_StarSprites = new UISprite[GameManager.Instance.CampaignScore.Length];
		
		UISprite[] tSprites = transform.GetComponentsInChildren<UISprite>(true);
		foreach(UISprite it in tSprites)
		{
			if(it.name.Contains("Star"))
			{
				// Star sprites are named ending in _N, where N indexes the threshold array;
				// in-range names containing BG are left alone, while any star whose index is
				// outside the thresholds is hidden.
				int index = 0;
				if(int.TryParse(it.name.Substring(it.name.LastIndexOf("_") + 1), out index)) 
                {
                    if(index >= 0 && index < m_StarSprites.Length)
                    {
                        if(!it.name.Contains("BG"))
                        {
                            m_StarSprites[index] = it;
                        }
                    }
                    else
                    {
                        it.gameObject.SetActive(false);
                    }
				}
				else{
					Debug.LogError("Campaign score : Error parsing star " + it + "!!!");
				}
			}
		}
		
		// Without the includeInactive flag, only result toggles that are active at this point are
		// collected.
		UIToggleSprite[] tToggles = transform.GetComponentsInChildren<UIToggleSprite>();
		foreach(UIToggleSprite it in tToggles)
		{
			if(it.name.Contains("Result"))
			{
				m_tSprites.Add(it);
			}
		}
		
		if(MapLoader.Instance.NextMap == null)
		{
			ClassicMenu.gameObject.SetActive(false);
			
			EventDelegate.Add(onCountEnd, delegate() {
				EndMenu.PlayForward();
			});
		}
		else
		{
			EndMenu.gameObject.SetActive(false);
			
			EventDelegate.Add(onCountEnd, delegate() {
				ClassicMenu.PlayForward();
			});
		}
		
		StartManager.Instance.ManagerStarted(this);
		
		enabled = false;
		
		m_IsInitialised = true;
		
		m_StartCountTweener = GetComponent<UITweener>();
		if(m_StartCountTweener == null)
		{
			StartCount();
		}
		else
		{
			m_StartCountTweener.AddOnFinished(new EventDelegate.Callback(StartCount));
		}
	}
	
	public void Setup ( bool _Victory, int _To, float _Time, int _From = 0 )
	{
		if(!m_IsInitialised)
		{
			StartManager.Instance.AddCallbackWhenStarted(delegate(){
				Setup(_Victory, _To, _Time, _From);
			});
			return;
		}
		
		// The step is the per-frame increment that reaches _To in about _Time seconds: _To 1000
		// over 2 s at 0.02 s per frame gives 100 frames and a step of 10; a time shorter than one
		// frame jumps straight to _To.
		if(_Time < Time.deltaTime) 
			m_Step = _To;
		else
			m_Step = (int)(_To / (_Time / Time.deltaTime));
		
		// Integer division can give 0, for example _To 50 over 100 frames, and the count would
		// then never advance.
		if(m_Step <= 0) 
			m_Step = 1;
		
		m_tSprites.ForEach(ts => ts.SetState(_Victory));

		m_From = _From;
		m_To = _To;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!m_IsRunning)
		{
			enabled = false;
			return;
		}
		
		if(m_CurrentCount >= m_To)
		{
			m_CurrentCount = m_To;
			
			m_PlayerScoreLabel.text = m_To.ToString();
			
			// The final score itself is never counted below, so the stars it reaches show now
			for(; m_Index < m_StarSprites.Length && m_To >= GameManager.Instance.CampaignScore[m_Index]; m_Index++)
			{
				m_StarSprites[m_Index].gameObject.SetActive(true);
				SoundManager.Instance.PlayOneShotInterface(StarSound, transform.position);
			}
			
			m_IsRunning = false;
			
			enabled = false;
			
			EventDelegate.Execute(onCountEnd);
		}
		else
		{	
			m_PlayerScoreLabel.text = m_CurrentCount.ToString();
			
			// At most one star is shown per frame, in threshold order.
			if(m_Index < m_StarSprites.Length
				&& m_CurrentCount >= GameManager.Instance.CampaignScore[m_Index])
			{
				if(!m_StarSprites[m_Index].gameObject.activeSelf)
				{
					m_StarSprites[m_Index].gameObject.SetActive(true);
					
					SoundManager.Instance.PlayOneShotInterface(StarSound, transform.position);
					
					m_Index++;
				}
			}
			
			m_CurrentCount += m_Step;
		}
	}
	
	public void StartCount()
	{
		m_CurrentCount = m_From;
		m_Index = 0;
		m_IsRunning = true;
		
		enabled = true;
		
		if(m_StartCountTweener != null)
		{
			// StartCount is unregistered so that replaying the tweener does not restart the count.
			m_StartCountTweener.RemoveOnFinished(new EventDelegate(new EventDelegate.Callback(StartCount)));
		}
	}
	
	public void EndCount()
	{
		// The next Update then takes the finishing branch, which shows every remaining earned star
		// at once and fires onCountEnd.
		m_CurrentCount = m_To;
	}
}
