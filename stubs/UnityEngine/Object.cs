// Stand-in for Unity's object model: Object (with Instantiate/Destroy/Find), GameObject, Component, Behaviour, MonoBehaviour and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type m_Type;
		public RequireComponent(Type t) { m_Type = t; }
	}

	public class Object
	{
		string m_Name = "";
		internal bool m_Destroyed;

		public string name
		{
			get { return this is Component c ? c.gameObject.m_Name : m_Name; }
			set { if (this is Component c) c.gameObject.m_Name = value; else m_Name = value; }
		}

		// A destroyed object compares equal to null and tests false.
		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_Destroyed); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		#region Destroy
		public static void Destroy(Object obj) { EngineHost.QueueDestroy(obj); }
		public static void DestroyObject(Object obj) { EngineHost.QueueDestroy(obj); }
		#endregion

		#region Find
		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindAll(type, true);
			return found.Length > 0 ? found[0] : null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		// The array has the asked element type, so "as Case[]" works on the result.
		public static Object[] FindObjectsOfType(Type type) { return FindAll(type, false); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindAll(typeof(T), false); }

		static Object[] FindAll(Type type, bool firstOnly)
		{
			List<Component> found = new List<Component>();
			foreach (GameObject root in EngineHost.SceneRoots)
			{
				root.Collect(type, false, found);
				if (firstOnly && found.Count > 0)
					break;
			}
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				result[i] = found[i];
			return result;
		}
		#endregion

		#region Instantiate
		public static Object Instantiate(Object original) { return Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// An object that is neither a GameObject nor a Component is copied with
				// MemberwiseClone, so its reference fields such as arrays and lists stay shared
				// with the original, unlike Unity, which copies the serialized data into the new
				// object.
				Object copy = (Object)original.MemberwiseClone();
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			// The clone is built dormant (as an asset), its fields copied, and only then woken.
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneHierarchy(source, null, map);
			clone.m_Name = source.m_Name + "(Clone)";
			clone.transform.position = position ?? source.transform.position;
			clone.transform.rotation = rotation ?? source.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component c && !(c is Transform))
					CopyFields(c.GetType(), c, pair.Value, map, 0);
			if (!EngineHost.AssetMode)
				clone.MoveToScene();
			return map[original];
		}

		static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(source.m_Name, true);
			map[source] = clone;
			clone.m_ActiveSelf = source.m_ActiveSelf;
			clone.layer = source.layer;
			Transform st = source.transform, ct = clone.transform;
			map[st] = ct;
			if (parent != null)
				ct.SetParent(parent, false);
			ct.m_LocalPosition = st.m_LocalPosition;
			ct.m_LocalRotation = st.m_LocalRotation;
			ct.m_LocalScale = st.m_LocalScale;
			foreach (Component c in source.m_Components)
				if (!(c is Transform))
					map[c] = clone.AddComponentInternal(c.GetType(), false);
			foreach (Transform child in st.m_Children)
				CloneHierarchy(child.gameObject, ct, map);
			return clone;
		}

		// Copies the fields that Unity serializes: all fields of the engine's own types (but [NonSerialized]),
		// public or [SerializeField] fields of script types; only values of serializable types.
		static void CopyFields(Type type, object source, object target, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || !IsSerializable(f.FieldType))
						continue;
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
						continue;
					f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
				}
			}
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || (t.Namespace ?? "").StartsWith("System"))
				return false;
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
				return true;
			return !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
				return null;
			if (value is Object o)
				return map.TryGetValue(o, out Object c) ? c : o;
			Type t = value.GetType();
			if (t.IsValueType || value is string)
				return value;
			if (depth > 10)
				return null;
			if (value is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (value is IList list)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list)
					copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			object instance = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
			CopyFields(t, value, instance, map, depth + 1);
			return instance;
		}
		#endregion
	}

	public sealed class GameObject : Object
	{
		// The owner given to components while they are constructed.
		internal static GameObject s_NewOwner;

		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;
		Transform m_Transform;

		public GameObject(string name) : this(name, EngineHost.AssetMode)
		{
			if (!m_IsAsset)
				EngineHost.s_Roots.Add(this);
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_IsAsset = asset;
			m_Transform = (Transform)AddComponentInternal(typeof(Transform), false);
		}

		public Transform transform { get { return m_Transform; } }
		/// <summary>
		/// Any int is accepted here, unlike Unity, which only accepts layers 0 to 31 and logs an
		/// error for others.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return m_ActiveSelf && (ReferenceEquals(m_Transform.m_Parent, null) || m_Transform.m_Parent.gameObject.activeInHierarchy); }
		}
		// Not a prefab asset, not destroyed, and active.
		internal bool IsLive { get { return !m_IsAsset && !m_Destroyed && activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
				return;
			bool was = IsLive;
			m_ActiveSelf = value;
			bool now = IsLive;
			if (now && !was)
				EngineHost.Activate(this);
			else if (was && !now)
				EngineHost.Deactivate(this);
		}

		#region Components
		public T AddComponent<T>() where T : Component
		{
			int first = m_Components.Count;
			T added = (T)AddComponentInternal(typeof(T), true);
			if (IsLive)
				for (int i = first; i < m_Components.Count; i++)
					EngineHost.Wake(m_Components[i] as MonoBehaviour);
			return added;
		}

		internal Component AddComponentInternal(Type type, bool required)
		{
			if (required)
				foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
					if (Find(r.m_Type) == null && !r.m_Type.IsAbstract)
						AddComponentInternal(r.m_Type, true);
			GameObject previous = s_NewOwner;
			s_NewOwner = this;
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			finally
			{
				s_NewOwner = previous;
			}
			m_Components.Add(c);
			return c;
		}

		internal Component Find(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)Find(typeof(T)); }
		// For the other stand-ins (e.g. to send clicks): the components of this object that are of the given type.
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(typeof(T), includeInactive, found);
			return found.ConvertAll(c => (T)(object)c).ToArray();
		}

		// Depth first, the object itself first; inactive objects are skipped unless asked for.
		internal void Collect(Type type, bool includeInactive, List<Component> found)
		{
			if (m_Destroyed || (!includeInactive && !activeInHierarchy))
				return;
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					found.Add(c);
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.gameObject.Collect(type, includeInactive, found);
		}
		#endregion

		// A dormant clone joins the scene, then wakes if active.
		internal void MoveToScene()
		{
			SetAsset(false);
			if (ReferenceEquals(m_Transform.m_Parent, null))
				EngineHost.s_Roots.Add(this);
			if (IsLive)
				EngineHost.Activate(this);
		}

		internal void SetAsset(bool asset)
		{
			m_IsAsset = asset;
			foreach (Transform child in m_Transform.m_Children)
				child.gameObject.SetAsset(asset);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject = GameObject.s_NewOwner;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (this is MonoBehaviour mb && mb.m_Awoken && m_GameObject.IsLive)
				{
					if (value)
						EngineHost.Enable(mb);
					else
						EngineHost.Disable(mb);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_Awoken;
		[NonSerialized] internal bool m_Started;
		[NonSerialized] internal bool m_OnEnableCalled;
		[NonSerialized] internal List<Coroutine> m_Coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo method = EngineHost.FindMethod(GetType(), methodName);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
				return null;
			}
			return EngineHost.StartCoroutine(this, (IEnumerator)method.Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in m_Coroutines)
				if (c.m_MethodName == methodName)
					c.m_Finished = true;
			m_Coroutines.RemoveAll(c => c.m_Finished);
		}

		internal void StopAllCoroutines()
		{
			foreach (Coroutine c in m_Coroutines)
				c.m_Finished = true;
			m_Coroutines.Clear();
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	// A running coroutine: a stack of enumerators (nested IEnumerators run inside) and what it waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_WaitFrame;
		internal double m_WaitUntil;
		internal bool m_Finished;
	}
}
