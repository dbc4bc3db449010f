// Stand-in for NGUI's controls (UIButton, UIToggle, UIProgressBar, UISlider, UIPopupList, UITable, UIScrollView, UIDragScrollView, UIInput): values and callbacks, no drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

/// <summary>Runs onClick when clicked (UICamera.Click) while enabled.</summary>
public class UIButton : UIWidgetContainer
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField]
	private bool m_IsEnabled = true;

	public virtual bool isEnabled
	{
		get { return enabled && m_IsEnabled; }
		set { m_IsEnabled = value; }
	}
}

/// <summary>An on/off value; a change runs onChange, a click flips it.</summary>
public class UIToggle : UIWidgetContainer
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField]
	private bool m_Value;

	public bool value
	{
		get { return m_Value; }
		set
		{
			if (m_Value != value)
			{
				m_Value = value;
				EventDelegate.Execute(onChange);
			}
		}
	}
}

/// <summary>A value in 0..1; a change runs onChange.</summary>
public class UIProgressBar : UIWidgetContainer
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public Transform thumb;
	public UIWidget mBG;
	public UIWidget mFG;

	[SerializeField]
	private float m_Value = 1f;

	public float value
	{
		get { return m_Value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (m_Value != v)
			{
				m_Value = v;
				EventDelegate.Execute(onChange);
			}
		}
	}

	protected void Start()
	{
		OnStart();
	}

	protected virtual void OnStart()
	{
	}
}

public class UISlider : UIProgressBar
{
}

public class UIPopupList : UIWidgetContainer
{
	public List<string> items = new List<string>();
	public string value;
}

/// <summary>Keeps its children in order: by name, by onCustomSort when sorting is Custom, as they are when None.</summary>
public class UITable : UIWidgetContainer
{
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Sorting sorting = Sorting.None;
	public Comparison<Transform> onCustomSort;

	public virtual void Reposition()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			children.Add(transform.GetChild(i));
		}
		if (sorting == Sorting.None || (sorting == Sorting.Custom && onCustomSort == null))
		{
			return;
		}
		Comparison<Transform> compare = sorting == Sorting.Custom ? onCustomSort : (a, b) => string.CompareOrdinal(a.name, b.name);
		// OrderBy is stable: equal children keep their order.
		foreach (Transform child in children.OrderBy(c => c, Comparer<Transform>.Create(compare)).ToList())
		{
			child.SetAsLastSibling();
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	/// <summary>Would scroll back to the start; nothing is scrolled or clipped here.</summary>
	public void ResetPosition()
	{
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

/// <summary>A text field; the host types into it with Submit.</summary>
public class UIInput : MonoBehaviour
{
	public UILabel label;
	public string value = "";
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	/// <summary>Host entry point: the text typed then Enter: sets value and the label's text, then runs onSubmit.</summary>
	public void Submit(string text)
	{
		value = text;
		if (label != null)
		{
			label.text = text;
		}
		EventDelegate.Execute(onSubmit);
	}
}
