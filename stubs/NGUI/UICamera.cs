// Stand-in for NGUI's UIRoot, UICamera and UIEventListener: the roots, the UI camera, screen resize and clicks.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	private static readonly List<UIRoot> s_List = new List<UIRoot>();

	/// <summary>The enabled roots of the scene.</summary>
	public static List<UIRoot> list
	{
		get
		{
			s_List.RemoveAll(r => r == null);
			return s_List;
		}
	}

	protected void OnEnable()
	{
		s_List.Add(this);
	}

	protected void OnDisable()
	{
		s_List.Remove(this);
	}
}

public class UICamera : MonoBehaviour
{
	public delegate void OnScreenResize();

	/// <summary>Raised when the screen size changes (checked each frame, or at once by RaiseScreenResize).</summary>
	public static OnScreenResize onScreenResize;

	private static readonly List<UICamera> s_List = new List<UICamera>();
	private static int s_LastWidth, s_LastHeight;

	/// <summary>The Camera of the first enabled UI camera.</summary>
	public static Camera mainCamera
	{
		get
		{
			s_List.RemoveAll(c => c == null);
			return s_List.Count > 0 ? s_List[0].GetComponent<Camera>() : null;
		}
	}

	protected void OnEnable()
	{
		s_List.Add(this);
		s_LastWidth = Screen.width;
		s_LastHeight = Screen.height;
	}

	protected void OnDisable()
	{
		s_List.Remove(this);
	}

	protected void Update()
	{
		if (Screen.width != s_LastWidth || Screen.height != s_LastHeight)
		{
			RaiseScreenResize();
		}
	}

	/// <summary>Host entry point: tells the listeners that the screen has its new size.</summary>
	public static void RaiseScreenResize()
	{
		s_LastWidth = Screen.width;
		s_LastHeight = Screen.height;
		if (onScreenResize == null)
		{
			return;
		}
		// Listeners whose object was destroyed (e.g. by a host reset) are dropped.
		foreach (OnScreenResize d in onScreenResize.GetInvocationList())
		{
			if (d.Target is UnityEngine.Object && (UnityEngine.Object)d.Target == null)
			{
				onScreenResize -= d;
			}
		}
		if (onScreenResize != null)
		{
			onScreenResize();
		}
	}

	/// <summary>
	/// Host entry point: what a mouse click on the object does once the raycast found it: press, release,
	/// then click, reaching UIEventListener, UIButton, UIToggle, then the object's other components with
	/// an OnPress(bool) / OnClick() method. A disabled button has no collider in NGUI, so it is not hit:
	/// returns false and nothing happens.
	/// </summary>
	public static bool Click(GameObject go)
	{
		if (go == null)
		{
			return false;
		}
		UIButton button = go.GetComponent<UIButton>();
		if (button != null && !button.isEnabled)
		{
			return false;
		}

		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener != null)
		{
			if (listener.onPress != null) listener.onPress(go, true);
			if (listener.onPress != null) listener.onPress(go, false);
			if (listener.onClick != null) listener.onClick(go);
		}
		if (button != null)
		{
			EventDelegate.Execute(button.onClick);
		}
		UIToggle toggle = go.GetComponent<UIToggle>();
		if (toggle != null && toggle.enabled)
		{
			toggle.value = !toggle.value;
		}

		List<MonoBehaviour> others = new List<MonoBehaviour>();
		foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
		{
			if (mb.gameObject == go && !(mb is UIEventListener) && !(mb is UIButton) && !(mb is UIToggle))
			{
				others.Add(mb);
			}
		}
		Send(others, "OnPress", true);
		Send(others, "OnPress", false);
		Send(others, "OnClick");
		return true;
	}

	private static void Send(List<MonoBehaviour> _Targets, string _Name, params object[] _Args)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		foreach (MonoBehaviour mb in _Targets)
		{
			for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(_Name, flags | BindingFlags.DeclaredOnly, null, Array.ConvertAll(_Args, a => a.GetType()), null);
				if (m != null)
				{
					try
					{
						m.Invoke(mb, _Args);
					}
					catch (TargetInvocationException e)
					{
						System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					}
					break;
				}
			}
		}
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public BoolDelegate onHover;

	/// <summary>The object's listener, added when it has none.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}
}
