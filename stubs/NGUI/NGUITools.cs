// Stand-in for NGUI's NGUITools, Localization and BetterList: UI creation, child instantiation, depth order, texts.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	public static Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }

	/// <summary>Makes "UI Root" (UIRoot + UIPanel) with a child "Camera" (Camera + UICamera), all on the UI layer.</summary>
	public static UIPanel CreateUI(bool advanced3D)
	{
		int layer = LayerMask.NameToLayer("UI");
		GameObject root = new GameObject("UI Root");
		root.layer = layer;
		root.AddComponent<UIRoot>();
		UIPanel panel = root.AddComponent<UIPanel>();

		GameObject camGo = AddChild(root);
		camGo.name = "Camera";
		Camera cam = camGo.AddComponent<Camera>();
		cam.orthographic = !advanced3D;
		cam.orthographicSize = 1f;
		camGo.AddComponent<UICamera>();
		return panel;
	}

	/// <summary>A new empty object under the parent, on its layer.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject("GameObject");
		Attach(parent, go);
		return go;
	}

	/// <summary>A copy of the prefab under the parent, on its layer, named as the prefab.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		if (prefab == null)
		{
			return AddChild(parent);
		}
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		go.name = prefab.name;
		Attach(parent, go);
		return go;
	}

	private static void Attach(GameObject _Parent, GameObject _Go)
	{
		if (_Parent == null)
		{
			return;
		}
		Transform t = _Go.transform;
		t.parent = _Parent.transform;
		t.localPosition = Vector3.zero;
		t.localEulerAngles = Vector3.zero;
		t.localScale = Vector3.one;
		_Go.layer = _Parent.layer;
	}

	/// <summary>Leaves the hierarchy at once, then is destroyed as usual.</summary>
	public static void Destroy(UnityEngine.Object obj)
	{
		if (obj == null)
		{
			return;
		}
		GameObject go = obj as GameObject;
		if (go != null)
		{
			go.transform.parent = null;
		}
		UnityEngine.Object.Destroy(obj);
	}

	#region depths
	/// <summary>Puts the object's panels (or, without panels, its widgets) above all others of its root.</summary>
	public static void BringForward(GameObject go)
	{
		ShiftDepths(go, true);
	}

	/// <summary>Puts the object's panels (or, without panels, its widgets) below all others of its root.</summary>
	public static void PushBack(GameObject go)
	{
		ShiftDepths(go, false);
	}

	/// <summary>Renumbers panel and widget depths 0, 1, 2... under every root, keeping their order.</summary>
	public static void NormalizeDepths()
	{
		foreach (UIRoot root in UIRoot.list)
		{
			Normalize(root.GetComponentsInChildren<UIPanel>(true));
			Normalize(root.GetComponentsInChildren<UIWidget>(true));
		}
	}

	private static void Normalize<T>(T[] _Rects) where T : UIRect
	{
		List<T> sorted = new List<T>(_Rects);
		// Stable: equal depths keep their hierarchy order.
		sorted.Sort((a, b) => a.depth != b.depth ? a.depth.CompareTo(b.depth) : Array.IndexOf(_Rects, a).CompareTo(Array.IndexOf(_Rects, b)));
		for (int i = 0; i < sorted.Count; ++i)
		{
			sorted[i].depth = i;
		}
	}

	private static void ShiftDepths(GameObject _Go, bool _Forward)
	{
		if (_Go == null)
		{
			return;
		}
		Transform top = _Go.transform;
		while (top.parent != null)
		{
			top = top.parent;
		}
		if (_Go.GetComponentsInChildren<UIPanel>(true).Length > 0)
		{
			Shift(_Go.GetComponentsInChildren<UIPanel>(true), top.GetComponentsInChildren<UIPanel>(true), _Forward);
		}
		else
		{
			Shift(_Go.GetComponentsInChildren<UIWidget>(true), top.GetComponentsInChildren<UIWidget>(true), _Forward);
		}
	}

	private static void Shift<T>(T[] _Mine, T[] _All, bool _Forward) where T : UIRect
	{
		int mineMin = int.MaxValue, mineMax = int.MinValue, otherMin = int.MaxValue, otherMax = int.MinValue;
		foreach (T r in _Mine)
		{
			mineMin = Math.Min(mineMin, r.depth);
			mineMax = Math.Max(mineMax, r.depth);
		}
		foreach (T r in _All)
		{
			if (Array.IndexOf(_Mine, r) < 0)
			{
				otherMin = Math.Min(otherMin, r.depth);
				otherMax = Math.Max(otherMax, r.depth);
			}
		}
		if (_Mine.Length == 0 || otherMin == int.MaxValue)
		{
			return;
		}
		int delta = _Forward ? Math.Max(0, otherMax + 1 - mineMin) : Math.Min(0, otherMin - 1 - mineMax);
		foreach (T r in _Mine)
		{
			r.depth += delta;
		}
	}
	#endregion
}

public static class Localization
{
	/// <summary>The localized text of a key; no texts are loaded here, so the key itself, as NGUI answers for an unknown key.</summary>
	public static string Get(string key)
	{
		return key;
	}
}

/// <summary>A growable array whose buffer may be longer than size.</summary>
public class BetterList<T>
{
	public delegate int CompareFunc(T left, T right);

	public T[] buffer = new T[0];
	public int size;

	public void Add(T item)
	{
		if (size == buffer.Length)
		{
			Array.Resize(ref buffer, Math.Max(8, size * 2));
		}
		buffer[size++] = item;
	}

	public void Sort(CompareFunc comparer)
	{
		Array.Sort(buffer, 0, size, Comparer<T>.Create((a, b) => comparer(a, b)));
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; ++i)
		{
			yield return buffer[i];
		}
	}
}
