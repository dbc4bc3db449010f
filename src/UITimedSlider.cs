/*
 * A slider that fills itself from 0 to 1 over m_SlideTime seconds and runs onEnd when full.
 * Enabling it or calling Restart starts the Slide coroutine from zero. Pressing the background,
 * thumb or drag scroll view sets the elapsed time to full, which ends the Slide loop; on release
 * Recover waits m_RecoveryTime, then Slide resumes from the time matching the current value.
 * Coroutines are started and stopped by name so Restart and OnDisable can halt them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Deal with a timed slider
/// </summary>
[AddComponentMenu("NGUI/Interaction/NGUI Timed Slider")]
[ExecuteInEditMode]
public class UITimedSlider : UISlider
{
	/// <summary>
	/// Optional drag scroll view whose presses also pause the automatic slide.
	/// </summary>
	[HideInInspector]
	[SerializeField]
    protected UIDragScrollView m_ScrollView;

	/// <summary>
	/// Seconds to go from 0 to 1.
	/// </summary>
	[SerializeField]
	[HideInInspector]
    protected float m_SlideTime = 1.0f;

	/// <summary>
	/// Seconds after a release before sliding resumes.
	/// </summary>
	[SerializeField]
	[HideInInspector]
    protected float m_RecoveryTime = 5.0f;
	
	public List<EventDelegate> onEnd = new List<EventDelegate>();
	
	private float m_CurrentTime;
	private float m_CurrentRecoveryTime;
	
	protected override void OnStart()
	{
		base.OnStart();
		
		// Listens on the background when it has a 3D or 2D collider, otherwise on the slider's own
		// object.
		GameObject bg = (mBG != null && (mBG.collider != null || mBG.GetComponent<Collider2D>() != null)) ? mBG.gameObject : gameObject;
		
		UIEventListener bgListener = UIEventListener.Get(bg);
        bgListener.onPress += OnPressSlider;

		if (thumb != null)
		{
			if (thumb.collider != null || thumb.GetComponent<Collider2D>() != null)
			{
				if (mFG == null || thumb != mFG.cachedTransform)
				{
					UIEventListener thumbListener = UIEventListener.Get(thumb.gameObject);
					thumbListener.onPress += OnPressSlider;
				}
			}
        }

		if (m_ScrollView != null && (m_ScrollView.collider != null || m_ScrollView.GetComponent<Collider2D>() != null))
        {
			UIEventListener scrollListener = UIEventListener.Get(m_ScrollView.gameObject);
			scrollListener.onPress += OnPressSlider;
		}
	}
	
	public void Restart()
	{
		m_CurrentTime = 0.0f;
		m_CurrentRecoveryTime = 0.0f;
		
		// In edit mode only the timers reset; no coroutine is started.
		if (Application.isPlaying == false)
		{
			return;
		}
		
		StopCoroutine("Slide");
		StopCoroutine("Recover");
		StartCoroutine("Slide");		
	}
	
	void OnEnable()
	{
		Restart();
	}
	
	void OnDisable()
	{
		StopCoroutine("Slide");
		StopCoroutine("Recover");
	}
	
	protected void OnPressSlider(GameObject go, bool isPressed)
	{
		// Makes Slide's loop end on its next check so the drag is not overwritten; onEnd still
		// runs if the value is 1 by then.
		m_CurrentTime = m_SlideTime;
		m_CurrentRecoveryTime = 0.0f;
		StopCoroutine("Recover");
		if (isPressed == false)
		{
			// Each release starts the one Recover, earlier ones being stopped above.
			StartCoroutine("Recover");
		}
	}
	
	IEnumerator Slide()
	{
		while ( m_CurrentTime < m_SlideTime )
		{
			m_CurrentTime += Time.deltaTime;
			// Example: with m_SlideTime 2 and 0.5 s elapsed the value is 0.25.
			value = Mathf.Clamp01(m_CurrentTime / m_SlideTime);
			
			yield return new WaitForSeconds(Time.deltaTime);
		}
		
		// Skipped when a press cut the slide short below 1.
		if (value >= 1.0f)
		{
			EventDelegate.Execute(onEnd);
		}
	}
	
	IEnumerator Recover()
	{
		while (m_CurrentRecoveryTime < m_RecoveryTime)
		{
			m_CurrentRecoveryTime += Time.deltaTime;
			
			yield return new WaitForSeconds(Time.deltaTime);
		}
		
		// Converts the value back to elapsed time: value 0.4 with m_SlideTime 2 resumes at 0.8 s.
		m_CurrentTime = value * m_SlideTime;
		StartCoroutine("Slide");
	}
}
