using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the callbacks that wait for the managers to be started: a manager registers in its Awake
/// and tells when it is ready, and the callbacks run once no registered manager is still starting
/// </summary>
public class StartManager : MonoBehaviour
{
	#region Private Fields
	private List<MonoBehaviour> m_ManagersToWait = new List<MonoBehaviour>();
	private List<EventDelegate.Callback> m_Callbacks = new List<EventDelegate.Callback>();
	#endregion

	#region Get Set
	private static StartManager s_Instance = null;
	public static StartManager Instance
	{
		get
		{
			if (!Exists)
			{
				GameObject tGameObject = new GameObject("_StartManager");
				s_Instance = tGameObject.AddComponent<StartManager>();
			}
			return s_Instance;
		}
	}

	public static bool Exists
	{
		get
		{
			if (s_Instance)
				return s_Instance;
			s_Instance = FindObjectOfType<StartManager>();
			return s_Instance;
		}
	}

	private bool IsStarting { get { return m_ManagersToWait.Count > 0; } }
	#endregion

	#region Public Methods
	public void AddManagerToWait(MonoBehaviour _Manager)
	{
		if (!m_ManagersToWait.Contains(_Manager))
			m_ManagersToWait.Add(_Manager);
	}

	public void ManagerStarted(MonoBehaviour _Manager)
	{
		m_ManagersToWait.Remove(_Manager);
	}

	/// <summary>
	/// The callback runs once, at the next frame where no manager is starting (not at once when the last
	/// manager tells it started: what that manager does next, e.g. MapLoader showing the game hud, comes
	/// before the callbacks, which may show the tutorial over it)
	/// </summary>
	public void AddCallbackWhenStarted(EventDelegate.Callback _Callback)
	{
		m_Callbacks.Add(_Callback);
	}
	#endregion

	#region Private Methods
	void Update()
	{
		RunCallbacks();
	}

	private void RunCallbacks()
	{
		// Destroyed managers never tell they started
		m_ManagersToWait.RemoveAll(tManager => !tManager);

		if (IsStarting || m_Callbacks.Count == 0)
			return;

		// Callbacks added while these run wait for the next frame
		List<EventDelegate.Callback> tCallbacks = m_Callbacks;
		m_Callbacks = new List<EventDelegate.Callback>();
		for (int i = 0; i < tCallbacks.Count; ++i)
		{
			if (IsStarting)
			{
				// A callback started a manager: the others wait for it
				m_Callbacks.InsertRange(0, tCallbacks.GetRange(i, tCallbacks.Count - i));
				return;
			}
			tCallbacks[i]();
		}
	}
	#endregion
}
