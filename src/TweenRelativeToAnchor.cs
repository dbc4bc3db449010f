using UnityEngine;

/// <summary> 
/// This :
/// _____________________
///|   Parent			 |
///|                     |
///|                     |  This :
///|   ------------       |  _____________________
///|   |Control |        | |Grand-Parent		  |
///|   ------------       | |                     |
///|                     | |                     |
///|_____________________| |   Parent            |
///						  |                     |
///						  |                     |
///						  |   ------------      |
///						  |   |Control |      |
///						  |   ------------      |
///						  |_____________________|
/// 
/// This script displaces all the anchors relative to their parent by the tweener's distance.
/// Use before a tweenposition or tweenscale on an UI element.
/// Offers more flexibility while using dynamic position tweens (if the parent moves in a common scenario).
/// 
/// </summary>


[AddComponentMenu("NGUI/Tween/Add-ons/Tween Relative To Anchors")]

public class TweenRelativeToAnchor : MonoBehaviour 
{
	TweenPosition						m_tweener;
	Vector3 							m_Start;
	
	Vector3 							m_deltaPosition;
	/// <summary>
	/// Absolute offsets of the anchors at Start: left in xMin, top in yMin, right in xMax, bottom
	/// in yMax.
	/// </summary>
	IntRect								m_StartAnchor = new IntRect();
	Transform[]							m_anchoredTo;
	UIRect								m_ToAnchor;
	
	void Start()
	{
		//Check for TweenPosition
		m_tweener = gameObject.GetComponent<TweenPosition>();
		if(!m_tweener)
		{
			Debug.LogError("TweenRelativetoAnchor script linked to an object without a TweenPosition component. Shutting down.");
			base.enabled = false;
			return;
		}
		
		// The travel vector is kept so from and to can be shifted while keeping the same distance.
		m_deltaPosition = m_tweener.to - m_tweener.from;
		//Register to event
		EventDelegate.Add(m_tweener.onFinished, ResetAnchors);
		//Store anchoring parent.
		m_anchoredTo = new Transform[4];
		//Check for anchored widget
		m_ToAnchor = gameObject.GetComponent<UIRect>();
		
		// Original anchor targets, restored after each tween because anchors are cleared while
		// moving.
		m_anchoredTo[0] = m_ToAnchor.leftAnchor.target;
		m_anchoredTo[1] = m_ToAnchor.topAnchor.target;
		m_anchoredTo[2] = m_ToAnchor.rightAnchor.target;
		m_anchoredTo[3] = m_ToAnchor.bottomAnchor.target;
		
		m_StartAnchor.xMin = m_ToAnchor.leftAnchor.absolute;
		m_StartAnchor.yMin = m_ToAnchor.topAnchor.absolute;
		m_StartAnchor.xMax = m_ToAnchor.rightAnchor.absolute;		
		m_StartAnchor.yMax = m_ToAnchor.bottomAnchor.absolute;
		
		// Start also rebases the tween around the current position.
		ResetTweenPositions();
	}
	
	/// <summary>
	/// Called by event delegate
	/// </summary>
	public void Toggle()
	{
		// Anchors are cleared so they do not override the tween's position while it moves.
		m_ToAnchor.SetAnchor(null);
		ResetTweenPositions();
		m_tweener.Toggle();
	}
	
	public void PlayForward()
	{
		m_ToAnchor.SetAnchor(null);
		ResetTweenPositions();
		m_tweener.PlayForward();
	}
	
	public void PlayReverse()
	{
		m_ToAnchor.SetAnchor(null);
		ResetTweenPositions();
		m_tweener.PlayReverse();
	}

	/// <summary>
	/// Ensures the tween position is coherent at the start of the script
	/// </summary>
	private void ResetTweenPositions()
	{
		// Derives the start from the current progress. For example, a position of (50,0,0), factor
		// 0.5 and delta (100,0,0) give from (0,0,0) and to (100,0,0).
		m_Start = transform.localPosition - m_tweener.tweenFactor * m_deltaPosition;
		if(m_tweener.from != m_Start)
		{
			m_tweener.from = m_Start;
			m_tweener.to = m_Start + m_deltaPosition;
		}
	}

	/// <summary>
	/// Callback on tween finished.
	/// </summary>
	public void ResetAnchors()
	{
		// onFinished can fire while the tween is still enabled. In that case anchors are restored
		// only once it stops.
		if(m_tweener.enabled)
		{
			return;
		}
		// Anchors are shifted by the distance covered. For example, factor 1 and delta.x 37.6 give
		// 37, because the value is floored.
		int deltaX = (int)Mathf.Floor(m_tweener.tweenFactor * m_deltaPosition.x);
		int deltaY = (int)Mathf.Floor(m_tweener.tweenFactor * m_deltaPosition.y);
		m_ToAnchor.leftAnchor.target = m_anchoredTo[0];
		m_ToAnchor.leftAnchor.absolute = m_StartAnchor.xMin + deltaX;
		m_ToAnchor.topAnchor.target = m_anchoredTo[1];
		m_ToAnchor.topAnchor.absolute = m_StartAnchor.yMin + deltaY;
		m_ToAnchor.rightAnchor.target = m_anchoredTo[2];
		m_ToAnchor.rightAnchor.absolute = m_StartAnchor.xMax + deltaX;
		m_ToAnchor.bottomAnchor.target = m_anchoredTo[3];
		m_ToAnchor.bottomAnchor.absolute = m_StartAnchor.yMax + deltaY;
		
		// Anchors are re-applied so the widget stays at its new place when the parent moves.
		m_ToAnchor.ResetAndUpdateAnchors();
	}
}
