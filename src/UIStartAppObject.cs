/*
 * Runs one startup step: either a timed screen whose tweener fades in, or a mobile movie texture
 * shown on a plane scaled to the screen. Play starts it; Update either counts Duration or waits
 * for the movie to start playing, then shows the plane, starts matching music and disables itself.
 * A release on the object shows the skip widget, whose button calls Stop. Stop reverses the
 * tweener or ends at once, and OnEndTweener hides the object, unhooks resize and music, and asks
 * StartAppManager for the next step.
 */
using UnityEngine;
using System.Collections;

public class UIStartAppObject : MonoBehaviour
{
	public string AudioPath = "VIDEOS/";

	// End visual effect
	public UITweener SkipWidget;
	
	/// <summary>
	/// Seconds the skip widget stays shown after a release before OnEndSkip tweens it back out.
	/// </summary>
	public float EndSkipSeconds = 3.0f;
	
	public bool MovieHasAudio = true;
	
	/// <summary>
	/// Seconds a screen without a movie stays up before Update calls Stop.
	/// </summary>
	public float Duration = 2.0f;
	/// <summary>
	/// Seconds to wait after the movie finishes before stopping; zero or less stops at once.
	/// </summary>
	public float EndDelay;
	
	/// <summary>
	/// Width over height of the movie, compared with the screen ratio in OnResize to letterbox or
	/// pillarbox it.
	/// </summary>
	[SerializeField]
	private float m_VideoSizeRatio = 16.0f / 9.0f;

	// Private movie
    private Transform m_MoviePlane;
	private MMT.MobileMovieTexture m_MMT;
	/// <summary>
	/// Countdown of EndDelay after the movie ends; Update only counts it while it is above zero.
	/// </summary>
	private float m_CurrentEnd;
    private float m_CurrentTime;
	private const string BASE_AUDIO_PATH = "event:/";

	// End widget
	private UITweener m_StartAppTweener;
	/// <summary>
	/// Set by Stop so the timed path calls Stop once, even though Update keeps running afterwards.
	/// </summary>
	private bool m_IsStopping;

    void Awake()
    {
		m_MMT = GetComponent<MMT.MobileMovieTexture>();

		m_StartAppTweener = GetComponent<UITweener>();

		UIEventListener.Get(gameObject).onPress += OnSkip;

		if (m_MMT != null)
		{
			// The movie plane stays hidden until Update sees the movie playing.
			m_MoviePlane = GetComponentInChildren<MeshRenderer>().transform;
			m_MoviePlane.gameObject.SetActive(false);

			m_MMT.onFinished += OnFinishedMovie;
		}

		if (SkipWidget != null)
		{
			SkipWidget.gameObject.SetActive(false);
			// Sampling at factor zero puts the skip widget in its start state, so PlayForward in
			// OnSkip runs from the beginning.
			SkipWidget.Sample(0.0f, true);
		}
    }

    void Update()
    {
		if (m_MMT == null)
		{
			m_CurrentTime += Time.deltaTime;
			if (	!m_IsStopping
				&&	m_CurrentTime >= Duration)
			{
				Stop();
			}
		}
		else
		{
			if (m_CurrentEnd > 0.0f)
			{
				m_CurrentEnd -= Time.deltaTime;
				if (m_CurrentEnd <= 0.0f)
				{
					Stop();
					// Disabled so Update does nothing more after the delayed stop.
					enabled = false;
				}
			}
			else if (m_MMT.isPlaying == true)
			{
				m_MoviePlane.gameObject.SetActive(true);
				
				if (MovieHasAudio == true)
				{
					// The event path is built from the movie file name. With AudioPath "VIDEOS/"
					// and a movie "intro.ogv" it gives "event:/VIDEOS/intro".
					SoundManager.Instance.StartMusic(BASE_AUDIO_PATH + AudioPath + System.IO.Path.GetFileNameWithoutExtension(m_MMT.Path));
				}
				
				// Disabling Update here makes the plane and music start once; OnFinishedMovie
				// turns it back on for the end delay.
				enabled = false;
			}
		}
    }
	
	public void Play()
	{
		gameObject.SetActive(true);
		m_CurrentTime = 0.0f;
		m_IsStopping = false;
		if (m_MMT == null)
		{
			if (m_StartAppTweener != null)
			{
				// Resetting the factor makes the fade-in run from zero even when Play is called
				// again.
				m_StartAppTweener.tweenFactor = 0.0f;
				m_StartAppTweener.PlayForward();
			}
		}
		else
		{
			OnResize();
			// Kept subscribed until OnEndTweener, so the plane follows later screen size changes.
			UICamera.onScreenResize += OnResize;
		}

		if (SkipWidget != null)
		{
			SkipWidget.gameObject.SetActive(true);
			
			UIButton b = SkipWidget.GetComponentInChildren<UIButton>();
			// Paired with the removal in Stop, so the button does not collect handlers across
			// repeated plays.
			EventDelegate.Add(b.onClick, Stop);
		}
	}

	public void Stop()
	{
		m_IsStopping = true;
		
		if (SkipWidget != null)
		{
			UIButton b = SkipWidget.GetComponentInChildren<UIButton>();
			EventDelegate.Remove(b.onClick, Stop);
			
			SkipWidget.gameObject.SetActive(false);
		}

		if (m_StartAppTweener == null)
		{
			OnEndTweener();
		}
		else
		{
			m_StartAppTweener.PlayReverse();
			// OnEndTweener runs when the reverse fade ends and then removes itself from
			// onFinished.
			EventDelegate.Add(m_StartAppTweener.onFinished, OnEndTweener);
		}
	}

	private void OnSkip(GameObject go, bool isPressed)
	{
		// Acts on release only, not on the press.
		if (isPressed == false)
		{
			if (SkipWidget == null)
			{
				Stop();
			}
			else
			{
				// The skip widget is shown here and hidden again by OnEndSkip; only its button
				// calls Stop.
				SkipWidget.PlayForward();
				StartCoroutine(OnEndSkip());
			}
		}
	}
	
	private IEnumerator OnEndSkip()
	{
		yield return new WaitForSeconds(EndSkipSeconds);
		if (SkipWidget != null)
		{
			SkipWidget.PlayReverse();
		}
	}

	private void OnResize()
	{
		if (MenuManager.Root != null)
		{
			float currentRatio = NGUITools.screenSize.x / NGUITools.screenSize.y;

			// orthographicSize is half the view height, so doubling it gives the full height, then
			// scaled by 0.1.
			float h = UICamera.mainCamera.orthographicSize * 2.0f * 0.1f;
			float w = h * currentRatio;
			
			float s = 0.0f;
			float a = 0.0f;

			UIRect rect = gameObject.GetComponent<UIRect>();
			if ( m_MMT != null )
			{
				// Example: a 4:3 screen (1.333) with a 16:9 movie (1.778) gives s 0.75, so the
				// height shrinks to 75% and the anchors run from 0.125 to 0.875 of the parent.
				if ( m_VideoSizeRatio > currentRatio )
				{
					s = currentRatio / m_VideoSizeRatio;
					h *= s;

					if ( rect != null )
					{
						a = (1.0f - s) / 2.0f;
						
						rect.bottomAnchor.Set( transform.parent, a, 0.0f );
						rect.topAnchor.Set( transform.parent, s + a, 0.0f );
					}
				}
				else if ( m_VideoSizeRatio < currentRatio )
				{
					// Example: a 21:9 screen (2.333) with a 16:9 movie gives s about 0.762,
					// narrowing the width and centring it horizontally.
					s = m_VideoSizeRatio / currentRatio;
					w *= s;

					if ( rect != null )
					{
						a = (1.0f - s) / 2.0f;
						
						rect.leftAnchor.Set( transform.parent, a, 0.0f );
						rect.rightAnchor.Set( transform.parent, s + a, 0.0f );
					}
				}
			}
			
			h /= MenuManager.Root.transform.localScale.y;
			w /= MenuManager.Root.transform.localScale.x;
			
			m_MoviePlane.position = UICamera.mainCamera.transform.position;
			m_MoviePlane.rotation = Quaternion.LookRotation(UICamera.mainCamera.transform.up) * Quaternion.LookRotation(-UICamera.mainCamera.transform.forward);
			// Width goes on x and height on z with y left at 1, so the mesh is treated as lying in
			// its local x-z plane.
			m_MoviePlane.localScale = new Vector3(w, 1.0f, h);
		}
	}
	
	private void OnFinishedMovie(MMT.MobileMovieTexture sender)
	{
		// With EndDelay set, Update is re-enabled and counts m_CurrentEnd down before stopping.
		if (EndDelay > 0.0f)
		{
			m_CurrentEnd = EndDelay;
			enabled = true;
		}
		else
		{
			Stop();
		}
	}
	
    private void OnEndTweener()
    {
		// Runs either straight from Stop or when the reverse fade finishes.
		gameObject.SetActive(false);

		if (m_MMT != null)
		{
			// Undoes the resize subscription made in Play and stops the movie music at once.
			UICamera.onScreenResize -= OnResize;
			SoundManager.Instance.StopMusic(FMOD.Studio.STOP_MODE.IMMEDIATE);
		}
		
		if (m_StartAppTweener != null)
		{
			EventDelegate.Remove(m_StartAppTweener.onFinished, OnEndTweener);
		}

		// Hands control to the start-app manager for the following step.
		StartAppManager.Instance.Next();
    }
}
