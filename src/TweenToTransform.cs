using UnityEngine;

/// <summary>
/// This script tweens a transform (well, more than one, but well...) to a transform place
/// </summary>
public class TweenToTransform : MonoBehaviour 
{
	// PRIVATE mVariables
	TweenTransform 		m_TransformTween;
	Transform			m_TransformTo;
	
	// UNITY METHODS
	void Start()
	{
		m_TransformTween = GetComponent<TweenTransform>();
	}
	
	public void TweenTo(Transform _there)
	{
		if(m_TransformTo != _there)
		{
			// Both ends are taken from the current transform, so a retarget starts from where the
			// object is now.
			m_TransformTween.SetEndToCurrentValue();
			m_TransformTween.SetStartToCurrentValue();
			m_TransformTween.to = _there;
			// For the same target, progress is kept and the tween simply resumes forward.
			m_TransformTween.tweenFactor = 0.0f;
			m_TransformTo = _there;
		}
		m_TransformTween.PlayForward();
	}
}
