using UnityEngine;

/// <summary>
/// This class replaces the default OnEnable and OnDisable calls to
/// gameObject.SetActive(). While as in the original it is true that
/// the object stops being displayed, it is important to note that queries
/// directly on the SetActive() returned values will not be accurate.
/// It simplifies transition management for tweens without repeated calls.
/// </summary>
public class PlayTweenOnEnable : MonoBehaviour {
	/// <summary>
	/// Optional. Without a tween, Enable and Disable switch the object immediately.
	/// </summary>
	UITweener m_TweenToPlay;
	private bool m_IsActive;

	void Awake()
	{
		m_TweenToPlay = GetComponent<UITweener>();
		if(m_TweenToPlay != null)
		{
			// The object is deactivated only when the tween finishes, so the fade-out stays
			// visible.
			EventDelegate.Add(m_TweenToPlay.onFinished, SetGameObjectState);
		}
		// Every instance starts hidden, whatever its scene state.
		SetStateInstantly(false);
	}

	/// <summary>
	/// Plays the tween to its "off" state. Relevant callbacks are called at the end of the tween.
	/// </summary>
	public void Disable () 
	{
		//Check for active state
		if(!m_IsActive)
		{
			// Already off, so the object is snapped to the off pose with no tween.
			SetStateInstantly(false);
			return;
		}

		m_IsActive = false;
		//No tween to play
		if(m_TweenToPlay == null)
		{
			// With no tween, the object is deactivated immediately.
			SetGameObjectState();
		}
		//Reverse tween
		else
		{
			// The reverse tween starts from fully on, even if a forward tween was interrupted.
			m_TweenToPlay.tweenFactor = 1.0f;
			m_TweenToPlay.PlayReverse();
		}
	}

	/// <summary>
	/// Plays the tween to its "on" state. Calls relevant callbacks.
	/// </summary>
	public void Enable () 
	{
		//Check for inactive state
		if(m_IsActive)
		{
			SetStateInstantly(true);
			return;
		}

		m_IsActive = true;
		// The object is activated before the tween plays, since an inactive object cannot run it.
		SetGameObjectState();
		
		if(m_TweenToPlay != null)
		{
			// The forward tween always restarts from fully off.
			m_TweenToPlay.tweenFactor = 0;
			m_TweenToPlay.PlayForward();
		}
	}

	/// <summary>
	/// Used to toggle the state of this enabler and potentially its tween.
	/// _Instant should only be used when not in game to insure it has been set before calling
	/// any methods on it (such as using GetComponentInChildren).
	/// </summary>
	/// <param name="_NewState">true -> enable; false -> disable;</param>
	/// <param name="_Instant">true -> change state instantly; false -> enable or disable as if we were in the first case.</param>
	public void SetState(bool _NewState, bool _Instant = false)
	{
		if(_Instant)
		{
			SetStateInstantly(_NewState);
			return;
		}
		if(_NewState) Enable();
		else Disable();
	}

	/// <summary>
	/// Used instead of enabling or disabling gameObject off. This will set the state of the gameobject
	/// and its potential tween right away without changing the tween
	/// </summary>
	/// <param name="_NewState">New state of the object.</param>
	public void SetStateInstantly(bool _NewState)
	{
		m_IsActive = _NewState;
		SetGameObjectState();
		
		if(m_TweenToPlay != null)
		{
			// Samples the end pose (1 for on, 0 for off) and stops the tween so it does not keep
			// animating.
			m_TweenToPlay.Sample((_NewState ? 1f : 0f), true);
			m_TweenToPlay.enabled = false;
		}
	}

	/// <summary>
	/// Called by the tween script when tween is finished. Changes SetActive state based
	/// on the state of the gameObject at the end of the tween.
	/// </summary>
	public void SetGameObjectState()
	{
		// Reads m_IsActive at finish time, so whichever call ran last decides.
		gameObject.SetActive(m_IsActive);
	}
}
