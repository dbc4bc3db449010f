// Stand-in for Unity's player loop and services (frames, script messages, coroutines, Resources, Input, Time, Screen, Application, PlayerPrefs, Debug, GUI), driven by EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	// The host's side of the engine: it plays the player's part (frames, input, screen, assets).
	public static class EngineHost
	{
		internal static readonly List<GameObject> s_Roots = new List<GameObject>();
		static readonly List<Object> s_PendingDestroy = new List<Object>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Material> s_Materials = new Dictionary<string, Material>();
		static readonly Dictionary<string, bool> s_Buttons = new Dictionary<string, bool>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		internal static int s_Frame;
		static double s_Time;
		static int s_RandomSeed;
		internal static int s_Width = 1280, s_Height = 720;
		internal static Vector3 s_MousePosition;
		internal static bool s_MouseHeld, s_MouseDown, s_MouseUp;
		static bool s_MouseHeldLastFrame;

		public static float FrameLength = 1f / 30f;
		public static string ResourcesFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
		public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "EngineStandIn", "PersistentData");
		// While true, new GameObjects (and their components) are prefab assets: not in the scene, never woken.
		public static bool AssetMode;
		public static bool QuitRequested;
		public static float GameTime { get { return (float)s_Time; } }

		// The scene's root objects in creation order.
		public static IEnumerable<GameObject> SceneRoots { get { return s_Roots.FindAll(g => !g.m_Destroyed); } }

		public static void RegisterPrefab(string path, GameObject prefab) { s_Prefabs[path] = prefab; }
		public static void SetScreenSize(int width, int height) { s_Width = width; s_Height = height; }
		public static void SetMousePosition(Vector3 position) { s_MousePosition = position; }
		public static void SetMouseButton(bool held) { s_MouseHeld = held; }
		public static void SetButton(string name, bool held) { s_Buttons[name] = held; }
		public static void SetAxis(string name, float value) { s_Axes[name] = value; }
		internal static bool GetButton(string name) { return s_Buttons.TryGetValue(name, out bool held) && held; }
		internal static float GetAxis(string name) { return s_Axes.TryGetValue(name, out float value) ? value : 0f; }

		public static void SetRandomSeed(int seed)
		{
			s_RandomSeed = seed;
			Random.s_Generator = new System.Random(seed);
		}

		// Drops every scene object at once (no script messages), the prefabs, coroutines, input and time;
		// reloads the PlayerPrefs from PersistentDataPath.
		public static void Reset()
		{
			foreach (GameObject root in s_Roots)
				MarkDestroyed(root);
			s_Roots.Clear();
			s_PendingDestroy.Clear();
			s_Coroutines.Clear();
			s_Prefabs.Clear();
			s_Materials.Clear();
			s_Buttons.Clear();
			s_Axes.Clear();
			s_MousePosition = Vector3.zero;
			s_MouseHeld = s_MouseDown = s_MouseUp = s_MouseHeldLastFrame = false;
			s_Frame = 0;
			s_Time = 0.0;
			QuitRequested = false;
			AssetMode = false;
			SetRandomSeed(s_RandomSeed);
			PlayerPrefs.Load();
		}

		#region Frame
		// One frame: Start of new scripts, Update, coroutines, LateUpdate, OnGUI, then the destructions asked for.
		public static void RunFrame()
		{
			s_Frame++;
			s_Time += FrameLength;
			s_MouseDown = s_MouseHeld && !s_MouseHeldLastFrame;
			s_MouseUp = !s_MouseHeld && s_MouseHeldLastFrame;
			s_MouseHeldLastFrame = s_MouseHeld;

			// Scripts started by another Start get theirs in the same frame.
			for (int pass = 0; pass < 10; pass++)
			{
				List<MonoBehaviour> toStart = LiveBehaviours().FindAll(b => !b.m_Started);
				if (toStart.Count == 0)
					break;
				foreach (MonoBehaviour b in toStart)
					if (!b.m_Started && b.enabled && b.gameObject.IsLive)
					{
						b.m_Started = true;
						// A Start declared as IEnumerator runs as a coroutine in Unity, but here
						// its returned enumerator is dropped, so no code of such a Start body ever
						// runs.
						Send(b, "Start");
					}
			}
			Broadcast("Update");
			RunCoroutines();
			Broadcast("LateUpdate");
			// OnGUI is sent once a frame here, while Unity calls it at least twice a frame, for
			// the Layout and Repaint events, and again for each input event.
			Broadcast("OnGUI");

			for (int pass = 0; pass < 10 && s_PendingDestroy.Count > 0; pass++)
			{
				Object[] pending = s_PendingDestroy.ToArray();
				s_PendingDestroy.Clear();
				foreach (Object o in pending)
					DestroyNow(o);
			}
		}

		// Enabled behaviours of active scene objects, in hierarchy order.
		static List<MonoBehaviour> LiveBehaviours()
		{
			List<Component> found = new List<Component>();
			foreach (GameObject root in SceneRoots)
				root.Collect(typeof(MonoBehaviour), false, found);
			return found.ConvertAll(c => (MonoBehaviour)c).FindAll(b => b.enabled);
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour b in LiveBehaviours())
				if (b.m_Started && b.enabled && !b.m_Destroyed && b.gameObject.IsLive)
					Send(b, message);
		}
		#endregion

		#region Script messages
		// The method of that name without parameters, of any access, declared by the type or a base type.
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (!s_Methods.TryGetValue(type, out Dictionary<string, MethodInfo> methods))
				s_Methods[type] = methods = new Dictionary<string, MethodInfo>();
			if (methods.TryGetValue(name, out MethodInfo found))
				return found;
			for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			methods[name] = found;
			return found;
		}

		// Calls the message if the script has it; an exception is logged, as Unity does, and the frame goes on.
		static object Send(MonoBehaviour b, string message)
		{
			MethodInfo method = FindMethod(b.GetType(), message);
			if (method == null)
				return null;
			try
			{
				return method.Invoke(b, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void Wake(MonoBehaviour b)
		{
			if (b == null || b.m_Awoken || !b.gameObject.IsLive)
				return;
			b.m_Awoken = true;
			Send(b, "Awake");
			if (b.enabled && !b.m_Destroyed && b.gameObject.IsLive)
				Enable(b);
		}

		internal static void Enable(MonoBehaviour b)
		{
			if (b.m_OnEnableCalled)
				return;
			b.m_OnEnableCalled = true;
			Send(b, "OnEnable");
		}

		internal static void Disable(MonoBehaviour b)
		{
			if (!b.m_OnEnableCalled)
				return;
			b.m_OnEnableCalled = false;
			Send(b, "OnDisable");
		}

		// The object has just become active in the hierarchy: Awake (first time) and OnEnable, down the hierarchy.
		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!go.IsLive)
					return;
				if (c is MonoBehaviour b && !b.m_Destroyed)
				{
					if (!b.m_Awoken)
						Wake(b);
					else if (b.enabled)
						Enable(b);
				}
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
				if (child.gameObject.m_ActiveSelf && go.IsLive)
					Activate(child.gameObject);
		}

		// The object has just become inactive in the hierarchy: OnDisable, and its coroutines stop.
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour b)
				{
					b.StopAllCoroutines();
					Disable(b);
				}
			foreach (Transform child in go.transform.m_Children.ToArray())
				if (child.gameObject.m_ActiveSelf)
					Deactivate(child.gameObject);
		}
		#endregion

		#region Destruction
		internal static void QueueDestroy(Object obj)
		{
			if (!ReferenceEquals(obj, null) && !obj.m_Destroyed && !s_PendingDestroy.Contains(obj))
				s_PendingDestroy.Add(obj);
		}

		static void DestroyNow(Object obj)
		{
			// Destroying a Transform is ignored without a message, whereas Unity reports an error
			// when asked to destroy one.
			if (obj.m_Destroyed || obj is Transform)
				return;
			if (obj is GameObject go)
			{
				if (go.IsLive)
					Deactivate(go);
				SendOnDestroy(go);
				Transform parent = go.transform.m_Parent;
				if (!ReferenceEquals(parent, null))
					parent.m_Children.Remove(go.transform);
				else
					s_Roots.Remove(go);
				MarkDestroyed(go);
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour b)
				{
					b.StopAllCoroutines();
					if (c.gameObject.IsLive)
						Disable(b);
					if (b.m_Awoken)
						Send(b, "OnDestroy");
				}
				c.gameObject.m_Components.Remove(c);
				c.m_Destroyed = true;
			}
			else
				obj.m_Destroyed = true;
		}

		static void SendOnDestroy(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour b && b.m_Awoken && !b.m_Destroyed)
					Send(b, "OnDestroy");
			foreach (Transform child in go.transform.m_Children.ToArray())
				SendOnDestroy(child.gameObject);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.m_Destroyed = true;
			foreach (Component c in go.m_Components)
			{
				c.m_Destroyed = true;
				(c as MonoBehaviour)?.StopAllCoroutines();
			}
			foreach (Transform child in go.transform.m_Children)
				MarkDestroyed(child.gameObject);
		}
		#endregion

		#region Coroutines
		// Runs the routine up to its first yield at once, as Unity does.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = owner, m_MethodName = methodName };
			c.m_Stack.Push(routine);
			owner.m_Coroutines.Add(c);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			while (!c.m_Finished)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
					c.m_Stack.Clear();
				}
				if (!more)
				{
					if (c.m_Stack.Count > 0)
						c.m_Stack.Pop();
					if (c.m_Stack.Count == 0)
					{
						c.m_Finished = true;
						c.m_Owner.m_Coroutines.Remove(c);
					}
					continue;
				}
				if (top.Current is IEnumerator nested)
				{
					c.m_Stack.Push(nested);
					continue;
				}
				c.m_Wait = top.Current;
				c.m_WaitFrame = s_Frame;
				if (c.m_Wait is WaitForSeconds w)
					c.m_WaitUntil = s_Time + w.m_Seconds;
				return;
			}
		}

		static bool IsReady(Coroutine c)
		{
			if (c.m_Wait is Coroutine other)
				return other.m_Finished;
			if (c.m_Wait is AsyncOperation op)
				return op.isDone;
			if (s_Frame <= c.m_WaitFrame)
				return false;
			return !(c.m_Wait is WaitForSeconds) || s_Time + 1e-6 >= c.m_WaitUntil;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Finished)
					continue;
				if (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.IsLive)
					c.m_Finished = true;
				else if (IsReady(c))
					Step(c);
			}
			s_Coroutines.RemoveAll(c => c.m_Finished);
		}
		#endregion

		#region Resources
		internal static Object Load(string path, Type type)
		{
			if (s_Prefabs.TryGetValue(path, out GameObject prefab))
				return !prefab.m_Destroyed && type.IsInstanceOfType(prefab) ? prefab : null;
			// Materials have no data: one per path.
			if (type == typeof(Material))
			{
				// Any path gives a Material, created on first request, so a missing material never
				// comes back as null, as it would from Unity's Resources.Load.
				if (!s_Materials.TryGetValue(path, out Material m))
					s_Materials[path] = m = new Material { name = Path.GetFileName(path) };
				return m;
			}
			if (!type.IsAssignableFrom(typeof(TextAsset)))
				return null;
			// A text asset is the file of that path with any extension.
			string full = Path.Combine(ResourcesFolder, path);
			string folder = Path.GetDirectoryName(full), file = Path.GetFileName(full);
			if (!Directory.Exists(folder))
				return null;
			List<string> matches = new List<string>(Directory.GetFiles(folder, file + ".*"));
			matches.RemoveAll(f => Path.GetFileNameWithoutExtension(f) != file || f.EndsWith(".meta"));
			if (File.Exists(full))
				matches.Insert(0, full);
			if (matches.Count == 0)
				return null;
			matches.Sort(StringComparer.Ordinal);
			return new TextAsset { name = file, text = File.ReadAllText(matches[0]) };
		}
		#endregion
	}

	public class AsyncOperation : YieldInstruction
	{
		internal int m_DoneFrame;

		public bool isDone { get { return EngineHost.s_Frame >= m_DoneFrame; } }
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;

		public Object asset { get { return m_Asset; } }
	}

	public static class Resources
	{
		public static Object Load(string path) { return EngineHost.Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)EngineHost.Load(path, typeof(T)); }

		// Done on the next frame.
		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return new ResourceRequest { m_Asset = Load<T>(path), m_DoneFrame = EngineHost.s_Frame + 1 };
		}

		/// <summary>
		/// Nothing is unloaded and the operation is done at once, whereas Unity frees assets no
		/// longer referenced and finishes over later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_DoneFrame = EngineHost.s_Frame }; }
	}

	public static class Time
	{
		/// <summary>
		/// A fixed step set by the host, whereas Unity's deltaTime is the measured length of the
		/// last frame, scaled by Time.timeScale.
		/// </summary>
		public static float deltaTime { get { return EngineHost.FrameLength; } }
	}

	public static class Screen
	{
		public static int width { get { return EngineHost.s_Width; } }
		public static int height { get { return EngineHost.s_Height; } }
	}

	// Button 0 only; Down and Up are true during the one frame where the held state changed.
	public static class Input
	{
		public static Vector3 mousePosition { get { return EngineHost.s_MousePosition; } }
		public static bool GetMouseButton(int button) { return button == 0 && EngineHost.s_MouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && EngineHost.s_MouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && EngineHost.s_MouseUp; }
		/// <summary>
		/// A name the host never set reads as false or 0 here, whereas Unity throws an
		/// ArgumentException for a button or axis not defined in its input settings.
		/// </summary>
		public static bool GetButton(string buttonName) { return EngineHost.GetButton(buttonName); }
		public static float GetAxis(string axisName) { return EngineHost.GetAxis(axisName); }
	}

	public static class Application
	{
		public static bool isPlaying { get { return true; } }

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(EngineHost.PersistentDataPath);
				return EngineHost.PersistentDataPath;
			}
		}

		/// <summary>
		/// Only raises a flag the host may check and the frame loop goes on, whereas Unity closes
		/// the player.
		/// </summary>
		public static void Quit() { EngineHost.QuitRequested = true; }
		/// <summary>
		/// Only logs the URL, whereas Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	// Kept for the run; Save() writes them to PlayerPrefs.txt in the persistent data folder, one "key<TAB>type<TAB>value" a line.
	public static class PlayerPrefs
	{
		const string FILE_NAME = "PlayerPrefs.txt";
		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
		static bool s_Loaded;

		static Dictionary<string, object> Values
		{
			get
			{
				if (!s_Loaded)
					Load();
				return s_Values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key) { return Values.TryGetValue(key, out object v) && v is int i ? i : 0; }
		public static float GetFloat(string key) { return Values.TryGetValue(key, out object v) && v is float f ? f : 0f; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }

		public static void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in Values)
				text.Append(Uri.EscapeDataString(pair.Key)).Append('\t').Append(pair.Value is int ? "i\t" + ((int)pair.Value).ToString(CultureInfo.InvariantCulture)
					: "f\t" + ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture)).Append('\n');
			Directory.CreateDirectory(EngineHost.PersistentDataPath);
			File.WriteAllText(Path.Combine(EngineHost.PersistentDataPath, FILE_NAME), text.ToString());
		}

		internal static void Load()
		{
			s_Loaded = true;
			// Values set but not saved are lost here on reload, as after EngineHost.Reset, whereas
			// Unity also writes them out on its own when the application quits.
			s_Values.Clear();
			string file = Path.Combine(EngineHost.PersistentDataPath, FILE_NAME);
			if (!File.Exists(file))
				return;
			foreach (string line in File.ReadAllLines(file))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				string key = Uri.UnescapeDataString(parts[0]);
				if (parts[1] == "i")
					s_Values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
				else
					s_Values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture);
			}
		}
	}

	// One line each on standard error.
	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogException(Exception exception) { Write("Exception", exception); }

		static void Write(string kind, object message)
		{
			Console.Error.WriteLine("[" + kind + "] " + (message ?? "Null").ToString().Replace("\r", "").Replace("\n", " | "));
		}
	}

	// Draws nothing; buttons are never pressed.
	public static class GUI
	{
		public static Color color { get; set; }
		public static bool Button(Rect position, string text) { return false; }
		public static void Label(Rect position, string text) { }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
