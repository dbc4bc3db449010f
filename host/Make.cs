// The start program's prefab building helpers: objects, names and components as an inspector
// would set them, with blank art.
using System.Collections.Generic;
using UnityEngine;

public static class Make
{
	/// <summary>
	/// The prefab assets by their Resources path
	/// </summary>
	public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

	/// <summary>
	/// A prefab asset that the scripts load from Resources under that path
	/// </summary>
	public static GameObject Prefab(string _Path)
	{
		GameObject prefab = new GameObject(_Path.Substring(_Path.LastIndexOf('/') + 1));
		EngineHost.RegisterPrefab(_Path, prefab);
		Prefabs[_Path] = prefab;
		return prefab;
	}

	public static GameObject Child(GameObject _Parent, string _Name, bool _Active = true)
	{
		GameObject child = new GameObject(_Name);
		child.transform.parent = _Parent.transform;
		// At the parent's place, as a child added in the editor
		child.transform.localPosition = Vector3.zero;
		child.transform.localEulerAngles = Vector3.zero;
		child.transform.localScale = Vector3.one;
		child.layer = _Parent.layer;
		if (!_Active)
			child.SetActive(false);
		return child;
	}

	public static T Child<T>(GameObject _Parent, string _Name, bool _Active = true) where T : Component
	{
		return Child(_Parent, _Name, _Active).AddComponent<T>();
	}

	public static UILabel Label(GameObject _Parent, string _Name, string _Text = "")
	{
		UILabel label = Child<UILabel>(_Parent, _Name);
		label.text = _Text;
		return label;
	}

	/// <summary>
	/// A button with its caption label
	/// </summary>
	public static UIButton Button(GameObject _Parent, string _Name, string _Caption = null)
	{
		UIButton button = Child<UIButton>(_Parent, _Name);
		if (_Caption != null)
			Label(button.gameObject, "Label", _Caption);
		return button;
	}

	/// <summary>
	/// A menu that MenuManager shows and hides through its PlayTweenOnEnable and fade tween
	/// </summary>
	public static GameObject Menu(GameObject _Parent, string _Name)
	{
		GameObject menu = _Parent == null ? new GameObject(_Name) : Child(_Parent, _Name);
		menu.AddComponent<TweenPosition>().duration = 0.25f;
		menu.AddComponent<PlayTweenOnEnable>();
		return menu;
	}
}
