// Stand-in for Unity's built-in components and physics: Transform, Camera, colliders, renderers, Light, Animator, ParticleSystem, Physics, LayerMask.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		[NonSerialized] internal Transform m_Parent;
		[NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();

		#region Hierarchy
		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }

		// A direct child's name, or a path of names separated by '/'.
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				current = current.m_Children.Find(c => c.name == part);
				if (current == null)
					return null;
			}
			return current;
		}

		// Moves this transform to the end of its parent's children (for the NGUI stand-in's sorting).
		public void SetAsLastSibling()
		{
			if (!ReferenceEquals(m_Parent, null) && m_Parent.m_Children.Remove(this))
				m_Parent.m_Children.Add(this);
		}

		// By index, as Unity does: children removed during the loop shift the rest.
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < m_Children.Count; i++)
				yield return m_Children[i];
		}

		internal void SetParent(Transform newParent, bool keepWorld)
		{
			if (ReferenceEquals(newParent, m_Parent) || ReferenceEquals(newParent, this))
				return;
			GameObject go = gameObject;
			Vector3 worldPosition = position, scale = lossyScale;
			Quaternion worldRotation = rotation;
			bool wasLive = go.IsLive;
			if (!ReferenceEquals(m_Parent, null))
				m_Parent.m_Children.Remove(this);
			else
				EngineHost.s_Roots.Remove(go);
			m_Parent = newParent;
			if (!ReferenceEquals(newParent, null))
			{
				newParent.m_Children.Add(this);
				// Under a prefab asset an object is an asset too, under a scene object it is in the scene.
				if (go.m_IsAsset != newParent.gameObject.m_IsAsset)
					go.SetAsset(newParent.gameObject.m_IsAsset);
			}
			else if (!go.m_IsAsset)
				EngineHost.s_Roots.Add(go);
			if (keepWorld)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 p = ReferenceEquals(newParent, null) ? Vector3.one : newParent.lossyScale;
				m_LocalScale = new Vector3(Divide(scale.x, p.x), Divide(scale.y, p.y), Divide(scale.z, p.z));
			}
			bool nowLive = go.IsLive;
			if (nowLive && !wasLive)
				EngineHost.Activate(go);
			else if (wasLive && !nowLive)
				EngineHost.Deactivate(go);
		}
		#endregion

		#region Position, rotation, scale
		static float Divide(float a, float b) { return Math.Abs(b) < 1e-9f ? a : a / b; }

		internal Vector3 TransformPoint(Vector3 local)
		{
			Vector3 p = m_LocalPosition + Quaternion.Rotate(m_LocalRotation, Vector3.Scale(m_LocalScale, local));
			return ReferenceEquals(m_Parent, null) ? p : m_Parent.TransformPoint(p);
		}

		internal Vector3 InverseTransformPoint(Vector3 world)
		{
			Vector3 p = ReferenceEquals(m_Parent, null) ? world : m_Parent.InverseTransformPoint(world);
			p = Quaternion.Rotate(Quaternion.Inverse(m_LocalRotation), p - m_LocalPosition);
			return new Vector3(Divide(p.x, m_LocalScale.x), Divide(p.y, m_LocalScale.y), Divide(p.z, m_LocalScale.z));
		}

		// The product of the scales up the hierarchy (rotations ignored).
		internal Vector3 lossyScale
		{
			get { return ReferenceEquals(m_Parent, null) ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 position
		{
			get { return ReferenceEquals(m_Parent, null) ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = ReferenceEquals(m_Parent, null) ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion rotation
		{
			get { return ReferenceEquals(m_Parent, null) ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = ReferenceEquals(m_Parent, null) ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 forward { get { return Quaternion.Rotate(rotation, Vector3.forward); } }
		public Vector3 right { get { return Quaternion.Rotate(rotation, Vector3.right); } }
		public Vector3 up { get { return Quaternion.Rotate(rotation, Vector3.up); } }
		#endregion
	}

	[Flags]
	public enum DepthTextureMode { None = 0, Depth = 1 }

	public class Camera : Behaviour
	{
		float m_FieldOfView = 60f;
		float m_OrthographicSize = 5f;
		float m_Aspect = -1f;
		float m_NearClipPlane = 0.3f;
		float m_FarClipPlane = 1000f;
		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

		public bool orthographic { get; set; }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
		public DepthTextureMode depthTextureMode { get; set; }
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
		/// <summary>
		/// A float from the rect's fraction of the screen, whereas Unity's pixelWidth and
		/// pixelHeight are whole pixels as int.
		/// </summary>
		public float pixelWidth { get { return Screen.width * m_Rect.width; } }
		public float pixelHeight { get { return Screen.height * m_Rect.height; } }
		// Follows the pixel rectangle unless set.
		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : (pixelHeight > 0f ? pixelWidth / pixelHeight : 1f); }
			set { m_Aspect = value; }
		}

		// The first enabled camera on an active scene object that is not on the UI layer.
		public static Camera main
		{
			// Unity returns the first enabled camera tagged MainCamera, but no tags are read here,
			// so any enabled camera off the UI layer qualifies, found in scene-root order.
			get
			{
				foreach (GameObject root in EngineHost.SceneRoots)
				{
					List<Component> found = new List<Component>();
					root.Collect(typeof(Camera), false, found);
					foreach (Camera c in found)
						if (c.enabled && c.gameObject.layer != LayerMask.UILayer)
							return c;
				}
				return null;
			}
		}

		// Half extents of the view at distance 1 (perspective) or of the orthographic box.
		Vector2 HalfExtents
		{
			get
			{
				float h = orthographic ? m_OrthographicSize : (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
				return new Vector2(h * aspect, h);
			}
		}

		// Screen origin at the bottom left, z is the distance along the camera's forward axis.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Rotate(Quaternion.Inverse(transform.rotation), position - transform.position);
			Vector2 half = HalfExtents;
			float depth = orthographic ? 1f : local.z;
			float nx = local.x / (half.x * depth), ny = local.y / (half.y * depth);
			return new Vector3(m_Rect.x * Screen.width + (nx + 1f) * 0.5f * pixelWidth,
				m_Rect.y * Screen.height + (ny + 1f) * 0.5f * pixelHeight, local.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float nx = (position.x - m_Rect.x * Screen.width) / pixelWidth * 2f - 1f;
			float ny = (position.y - m_Rect.y * Screen.height) / pixelHeight * 2f - 1f;
			Vector2 half = HalfExtents;
			Quaternion r = transform.rotation;
			if (orthographic)
			{
				Vector3 origin = transform.position + Quaternion.Rotate(r, new Vector3(nx * half.x, ny * half.y, m_NearClipPlane));
				return new Ray(origin, Quaternion.Rotate(r, Vector3.forward));
			}
			Vector3 direction = Quaternion.Rotate(r, new Vector3(nx * half.x, ny * half.y, 1f));
			return new Ray(transform.position + direction * m_NearClipPlane, direction);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			return ScreenPointToRay(new Vector3(m_Rect.x * Screen.width + position.x * pixelWidth,
				m_Rect.y * Screen.height + position.y * pixelHeight, position.z));
		}
	}

	public class Collider : Component
	{
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}

	public class Collider2D : Behaviour { }

	public class Material : Object
	{
		internal Material() { }

		public Color color { get; set; } = Color.white;
	}

	public class Renderer : Component
	{
		Material m_Material;

		// A renderer always has a material, as in Unity.
		public Material material
		{
			get { return m_Material ?? (m_Material = new Material { name = gameObject.name }); }
			set { m_Material = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Light : Behaviour { }

	public class TextAsset : Object
	{
		internal TextAsset() { }

		public string text { get; internal set; }
	}

	public class Animator : Behaviour
	{
		[NonSerialized] readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

		/// <summary>
		/// The values are only stored and nothing reads them, whereas Unity passes them to the
		/// controller's state machine and warns when the controller has no parameter of that name.
		/// </summary>
		public void SetFloat(string name, float value) { m_Parameters[name] = value; }
		public void SetInteger(string name, int value) { m_Parameters[name] = value; }
	}

	public class ParticleSystem : Component
	{
		[NonSerialized] bool m_IsPlaying;

		public bool isPlaying { get { return m_IsPlaying; } }
		/// <summary>
		/// isPlaying stays true from here on, whereas in Unity it turns false again once the system
		/// is stopped or a non-looping system has finished.
		/// </summary>
		public void Play() { m_IsPlaying = true; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		// Each active collider is an axis-aligned box around its object; a ray starting inside a box does not hit it.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			float best = distance;
			List<Component> colliders = new List<Component>();
			foreach (GameObject root in EngineHost.SceneRoots)
				root.Collect(typeof(Collider), false, colliders);
			foreach (Collider c in colliders)
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				Vector3 center = c.transform.TransformPoint(c.LocalCenter);
				// Only the transform's scale shapes the box, whereas Unity's BoxCollider turns
				// with its transform's rotation, so a rotated object is hit differently here.
				Vector3 half = Vector3.Scale(c.transform.lossyScale, c.LocalSize) * 0.5f;
				if (HitBox(origin - center, d, half, out float enter) && enter <= best)
				{
					best = enter;
					hitInfo = new RaycastHit { collider = c, point = origin + d * enter, distance = enter };
				}
			}
			return hitInfo.collider != null;
		}

		static bool HitBox(Vector3 o, Vector3 d, Vector3 half, out float enter)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z) };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-9f)
				{
					if (Math.Abs(os[i]) > hs[i])
					{
						enter = 0f;
						return false;
					}
					continue;
				}
				float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			enter = near;
			return near <= far && near >= 0f;
		}
	}

	public static class LayerMask
	{
		internal const int UILayer = 5;

		/// <summary>
		/// The names are fixed here, whereas Unity reads user layers such as 8 and 9 from the
		/// project's layer settings; Default as 0 and UI as 5 match Unity's built-in layers.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			switch (layerName)
			{
				case "Default": return 0;
				case "UI": return UILayer;
				case "Map": return 8;
				case "MapEditor": return 9;
				default: return -1;
			}
		}
	}
}
