using UnityEngine;

/// <summary>
/// Runs the start of the app: the start-app menu plays its objects one after the other, then the
/// main menu shows
/// </summary>
public class StartAppManager : MonoBehaviour
{
	#region Private Fields
	private UIStartAppObject[] m_StartAppObjects = new UIStartAppObject[0];
	private int m_Current = -1;
	#endregion

	#region Get Set
	private static StartAppManager s_Instance = null;
	public static StartAppManager Instance
	{
		get
		{
			if (!Exists)
			{
				GameObject tGameObject = new GameObject("_StartAppManager");
				s_Instance = tGameObject.AddComponent<StartAppManager>();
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
			s_Instance = FindObjectOfType<StartAppManager>();
			return s_Instance;
		}
	}
	#endregion

	void Start()
	{
		MenuManager.ShowStartApp(true);
		StartManager.Instance.AddCallbackWhenStarted(PlayStartApp);
	}

	#region Public Methods
	/// <summary>
	/// Called by a start-app object when it has finished: plays the next one, or shows the main menu
	/// </summary>
	public void Next()
	{
		++m_Current;
		if (m_Current < m_StartAppObjects.Length)
			m_StartAppObjects[m_Current].Play();
		else
			MenuManager.ShowMainMenu();
	}
	#endregion

	#region Private Methods
	private void PlayStartApp()
	{
		if (MenuManager.HasStartApp)
			m_StartAppObjects = MenuManager.StartApp.GetComponentsInChildren<UIStartAppObject>(true);

		m_Current = -1;
		Next();
	}
	#endregion
}
