// Stand-in for NGUI's UIRect, UIPanel, UIWidget, UILabel, UISprite, UIAtlas and UILocalize: anchors, depths, texts and sprite names, no drawing.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of panels and widgets: four anchors and a drawing depth. Anchors are kept, not laid out.</summary>
public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }

		public AnchorPoint(float _Relative)
		{
			relative = _Relative;
		}

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			this.relative = relative;
			this.absolute = (int)Math.Floor(absolute + 0.5f);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	/// <summary>Drawing order among panels (UIPanel) or among widgets (UIWidget); higher is in front.</summary>
	public int depth;

	public Transform cachedTransform { get { return transform; } }

	/// <summary>Anchors all four sides to the target (null: not anchored), keeping their values.</summary>
	public void SetAnchor(Transform t)
	{
		leftAnchor.target = t;
		rightAnchor.target = t;
		bottomAnchor.target = t;
		topAnchor.target = t;
	}

	/// <summary>Would re-apply the anchors to the layout; the stand-in has no layout to update.</summary>
	public void ResetAndUpdateAnchors()
	{
	}
}

public class UIPanel : UIRect
{
}

public class UIWidget : UIRect
{
	/// <summary>Would size the widget to its content's pixels; nothing is drawn here.</summary>
	public virtual void MakePixelPerfect()
	{
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}

[Serializable]
public class UISpriteData
{
	public string name;
}

/// <summary>A set of named sprites.</summary>
public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		return spriteList.Find(s => s.name == name);
	}

	/// <summary>The names of the sprites whose name contains match.</summary>
	public BetterList<string> GetListOfSprites(string match)
	{
		BetterList<string> names = new BetterList<string>();
		foreach (UISpriteData s in spriteList)
		{
			if (string.IsNullOrEmpty(match) || s.name.Contains(match))
			{
				names.Add(s.name);
			}
		}
		return names;
	}
}

/// <summary>Shows the text of key in the label of the same object.</summary>
public class UILocalize : MonoBehaviour
{
	public string key;

	public string value
	{
		set
		{
			UILabel label = GetComponent<UILabel>();
			if (label != null)
			{
				label.text = value;
			}
		}
	}

	protected void Start()
	{
		// An empty label gets its key's text; a text set by code before is kept.
		UILabel label = GetComponent<UILabel>();
		if (!string.IsNullOrEmpty(key) && label != null && string.IsNullOrEmpty(label.text))
		{
			label.text = Localization.Get(key);
		}
	}
}
