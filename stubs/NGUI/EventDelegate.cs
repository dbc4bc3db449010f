// Stand-in for NGUI's EventDelegate: a serializable callback (component + method name, or a raw delegate) and list helpers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// A named method of a MonoBehaviour is kept as target + methodName, which Instantiate copies and remaps
/// to the clone; anything else (lambdas, static or non-component methods) is kept as a raw delegate,
/// which is not copied. Optional parameters (objects) are passed to a method taking that many arguments.
/// </summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	public UnityEngine.Object[] parameters;

	[NonSerialized]
	private Callback m_Callback;

	public EventDelegate() { }

	public EventDelegate(Callback call)
	{
		if (call == null)
		{
			return;
		}
		MonoBehaviour mb = call.Target as MonoBehaviour;
		if (!ReferenceEquals(mb, null) && !call.Method.Name.Contains("<"))
		{
			target = mb;
			methodName = call.Method.Name;
		}
		else
		{
			m_Callback = call;
		}
	}

	public EventDelegate(MonoBehaviour _Target, string _MethodName, params UnityEngine.Object[] _Parameters)
	{
		target = _Target;
		methodName = _MethodName;
		parameters = _Parameters;
	}

	/// <summary>Runs the callback; false when there is nothing (left) to call.</summary>
	public bool Execute()
	{
		if (m_Callback != null)
		{
			m_Callback();
			return true;
		}
		if (target == null || string.IsNullOrEmpty(methodName))
		{
			return false;
		}
		object[] args = parameters ?? new object[0];
		MethodInfo method = FindMethod(target.GetType(), methodName, args.Length);
		if (method == null)
		{
			Debug.LogError("EventDelegate: no method " + methodName + " with " + args.Length + " argument(s) on " + target.GetType().Name);
			return false;
		}
		try
		{
			method.Invoke(target, args);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		return true;
	}

	private static MethodInfo FindMethod(Type _Type, string _Name, int _ArgCount)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = _Type; t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(flags))
			{
				if (m.Name == _Name && m.GetParameters().Length == _ArgCount)
				{
					return m;
				}
			}
		}
		return null;
	}

	public override bool Equals(object obj)
	{
		if (obj is Callback)
		{
			return Equals(new EventDelegate((Callback)obj));
		}
		EventDelegate other = obj as EventDelegate;
		if (other == null)
		{
			return false;
		}
		if (m_Callback != null || other.m_Callback != null)
		{
			return m_Callback != null && m_Callback.Equals(other.m_Callback);
		}
		return ReferenceEquals(target, other.target) && methodName == other.methodName;
	}

	public override int GetHashCode()
	{
		return m_Callback != null ? m_Callback.GetHashCode() : (methodName ?? "").GetHashCode();
	}

	public override string ToString()
	{
		return m_Callback != null ? m_Callback.Method.Name : (target != null ? target.GetType().Name : "null") + "." + methodName;
	}

	#region list helpers
	/// <summary>Runs every delegate in order; the list may change while it runs.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		foreach (EventDelegate del in list.ToArray())
		{
			if (del != null)
			{
				del.Execute();
			}
		}
	}

	/// <summary>Adds the callback unless the list already holds it.</summary>
	public static void Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null || callback == null)
		{
			return;
		}
		EventDelegate del = new EventDelegate(callback);
		if (!list.Contains(del))
		{
			list.Add(del);
		}
	}

	/// <summary>Replaces the list's content by this one callback.</summary>
	public static void Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
		{
			return;
		}
		list.Clear();
		if (callback != null)
		{
			list.Add(new EventDelegate(callback));
		}
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		return list != null && callback != null && list.Remove(new EventDelegate(callback));
	}
	#endregion
}
