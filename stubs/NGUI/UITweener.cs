// Stand-in for NGUI's UITweener, TweenPosition, TweenRotation and TweenTransform: linear tweens driven by game time.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// While enabled, moves tweenFactor towards 1 (forward) or 0 (reverse) by deltaTime / duration and applies
/// it; at the end it disables itself, then runs onFinished.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private float m_Factor;
	private float m_Direction = 1f;

	public float tweenFactor
	{
		get { return m_Factor; }
		set { m_Factor = Mathf.Clamp01(value); }
	}

	protected void Update()
	{
		float next = duration > 0f ? m_Factor + m_Direction * Time.deltaTime / duration : (m_Direction > 0f ? 1f : 0f);
		bool finished = m_Direction > 0f ? next >= 1f : next <= 0f;
		m_Factor = Mathf.Clamp01(next);
		Sample(m_Factor, finished);
		if (finished)
		{
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	/// <summary>Applies the tween's value at this factor, without playing.</summary>
	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void Play(bool forward)
	{
		m_Direction = forward ? 1f : -1f;
		enabled = true;
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	/// <summary>Plays on in the other direction.</summary>
	public void Toggle()
	{
		Play(m_Direction < 0f);
	}

	public void AddOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Add(onFinished, del);
	}

	public void RemoveOnFinished(EventDelegate del)
	{
		onFinished.Remove(del);
	}
}

/// <summary>Tweens localPosition from "from" to "to".</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}

/// <summary>Tweens localEulerAngles from "from" to "to".</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localEulerAngles = from * (1f - factor) + to * factor;
	}
}

/// <summary>Tweens position, rotation and scale from one transform to another; a missing end uses the values captured by SetStart/SetEndToCurrentValue.</summary>
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	private Vector3 m_StartPos, m_EndPos, m_StartScale = Vector3.one, m_EndScale = Vector3.one;
	private Quaternion m_StartRot, m_EndRot;
	private bool m_HasStart, m_HasEnd;

	public void SetStartToCurrentValue()
	{
		from = null;
		Capture(out m_StartPos, out m_StartRot, out m_StartScale);
		m_HasStart = true;
	}

	public void SetEndToCurrentValue()
	{
		to = null;
		Capture(out m_EndPos, out m_EndRot, out m_EndScale);
		m_HasEnd = true;
	}

	private void Capture(out Vector3 _Pos, out Quaternion _Rot, out Vector3 _Scale)
	{
		_Pos = transform.position;
		_Rot = transform.rotation;
		_Scale = transform.localScale;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (from == null && !m_HasStart)
		{
			SetStartToCurrentValue();
		}
		if (to == null && !m_HasEnd)
		{
			return;
		}
		Vector3 p0 = from != null ? from.position : m_StartPos;
		Vector3 p1 = to != null ? to.position : m_EndPos;
		Vector3 s0 = from != null ? from.localScale : m_StartScale;
		Vector3 s1 = to != null ? to.localScale : m_EndScale;
		transform.position = p0 * (1f - factor) + p1 * factor;
		transform.localScale = s0 * (1f - factor) + s1 * factor;
		transform.rotation = Lerp(from != null ? from.rotation : m_StartRot, to != null ? to.rotation : m_EndRot, factor);
	}

	/// <summary>Normalized component lerp along the shorter arc.</summary>
	private static Quaternion Lerp(Quaternion a, Quaternion b, float t)
	{
		float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
		float x = a.x * (1f - t) + sign * b.x * t, y = a.y * (1f - t) + sign * b.y * t;
		float z = a.z * (1f - t) + sign * b.z * t, w = a.w * (1f - t) + sign * b.w * t;
		float len = (float)System.Math.Sqrt(x * x + y * y + z * z + w * w);
		return len > 0f ? new Quaternion(x / len, y / len, z / len, w / len) : b;
	}
}
