using UnityEngine;

/// <summary>
/// Fades the renderer's material alpha toward a target, then disables itself.
/// </summary>
public class FadeInOutObject : MonoBehaviour {

	public float Duration = 2.0f;
	public float MinAlpha;
	float m_Inc;
	float m_CurrentAlpha;
	float m_DestAlpha = 0.0f;

	void Update()
	{
		// update alpha
		m_CurrentAlpha += m_Inc * Time.deltaTime;
		
		// Reading renderer.material creates a per-object material instance.
		Color tColor = renderer.material.color;
		tColor.a = m_CurrentAlpha;
		renderer.material.color = tColor;


		if (m_Inc>0.0f)
		{
			// Stops as soon as the target is reached or passed, so alpha can end slightly beyond
			// it.
			if (m_CurrentAlpha >=m_DestAlpha)
				enabled = false;
		}
		else if (m_Inc < 0.0f)
		{
			if (m_CurrentAlpha <= m_DestAlpha)
				enabled = false;
		}
		else
			enabled = false;
	}

	public void StartFade(float _DestAlpha)
	{
		m_DestAlpha = _DestAlpha;
		m_CurrentAlpha = renderer.material.color.a;

		// Rate per second is the distance divided by Duration. From 1 to 0 with Duration 2, the
		// rate is -0.5 and the fade takes 2 s.
		m_Inc = (m_DestAlpha-m_CurrentAlpha)/Duration;

		enabled = true;
	}

	public void FadeIn()
	{
		StartFade(1.0f);
	}

	public void FadeOut()
	{
		StartFade(MinAlpha);
	}
}
