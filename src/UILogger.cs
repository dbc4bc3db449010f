/*
 * On-screen log for debug builds, kept as a static instance. Awake registers it, and Start finds
 * the child UILabel, destroys the object outside debug builds and applies DefaultActivate. New
 * text is prepended, so the newest line is on top.
 */
using UnityEngine;

public class UILogger : MonoBehaviour {
	
	UILabel m_LogLabel = null;
	
	private static UILogger m_Instance = null;
	
	public bool DefaultActivate = true;
		
	void Awake()
	{
		m_Instance = this;
	}
	
	// Use this for initialization
	void Start () {
		m_LogLabel = GetComponentInChildren<UILabel>();

		if (!Debug.isDebugBuild)
		{
			Destroy(gameObject);
			m_Instance = null;
		}

		if (DefaultActivate)
			Show();
		else
			Hide();
	}

	void LogText (string _ToLog)
	{
		if (m_LogLabel != null)
		{
			m_LogLabel.text = _ToLog + "\n" + m_LogLabel.text;
		}
	}

	public static void Log(string _ToLog)
	{
		// Before Awake, or after a non-debug Start clears the instance, this call does nothing.
		if (Debug.isDebugBuild && m_Instance != null)
			m_Instance.LogText(_ToLog);
	}

	public static void Show()
	{
		if (Debug.isDebugBuild && m_Instance != null)
			m_Instance.gameObject.SetActive(true);
	}

	public static void Hide()
	{
		if (Debug.isDebugBuild && m_Instance != null)
			m_Instance.gameObject.SetActive(false);
	}
}
