// Stand-in for the Unity engine's renderers, camera, physics bodies and joints, network view and layers: plain values.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] internal Material m_Material;
		[SerializeField] internal bool m_Enabled = true;
		[SerializeField] internal string m_SortingLayerName = "Default";
		bool m_instanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }

		// Like Unity, the first access makes the renderer's own copy of the shared material.
		public Material material
		{
			get
			{
				if (!m_instanced)
				{
					m_Material = m_Material != null ? new Material(m_Material) : new Material((Shader)null);
					m_instanced = true;
				}
				return m_Material;
			}
			set { m_Material = value; m_instanced = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		[SerializeField] internal Color m_Color = Color.white;
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public class ParticleSystemRenderer : Renderer { }

	public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

	public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2 }

	public class Camera : Behaviour
	{
		[SerializeField] internal float m_OrthographicSize = 1f;
		[SerializeField] internal float m_FieldOfView = 60f;
		[SerializeField] internal DepthTextureMode m_DepthTextureMode;
		[SerializeField] internal TransparencySortMode m_TransparencySortMode;

		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public DepthTextureMode depthTextureMode { get { return m_DepthTextureMode; } set { m_DepthTextureMode = value; } }
		public TransparencySortMode transparencySortMode { get { return m_TransparencySortMode; } set { m_TransparencySortMode = value; } }
		public float pixelWidth { get { return Screen.width; } }
		public float pixelHeight { get { return Screen.height; } }

		// The first enabled camera tagged MainCamera, else the first enabled camera of the scene.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Object o in EngineCore.SceneObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (!c.enabled) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				// With no enabled camera tagged MainCamera this stub returns the first enabled
				// camera; Unity returns null.
				return first;
			}
		}

		// An orthographic view: half the screen height spans orthographicSize world units.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			// Every camera is treated as orthographic and fieldOfView is ignored; Unity projects
			// perspective cameras, using z as the distance from the camera.
			float unit = m_OrthographicSize / (pixelHeight * 0.5f);
			Vector3 local = new Vector3((p.x - pixelWidth * 0.5f) * unit, (p.y - pixelHeight * 0.5f) * unit, p.z);
			return transform.TransformPoint(new Vector3(local.x / transform.lossyScale.x, local.y / transform.lossyScale.y, local.z / transform.lossyScale.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Vector3.Scale(transform.InverseTransformPoint(p), transform.lossyScale);
			float unit = m_OrthographicSize / (pixelHeight * 0.5f);
			return new Vector3(local.x / unit + pixelWidth * 0.5f, local.y / unit + pixelHeight * 0.5f, local.z);
		}
	}

	public class Collider : Component
	{
		[SerializeField] internal bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	public class BoxCollider : Collider { }

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		[SerializeField] internal bool m_IsKinematic;
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			// Mode and mass are ignored and velocity changes at once, unlike Unity, which scales
			// by mode, mass and step during physics.
			velocity += force;
		}

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			angularVelocity += torque;
		}
	}

	public class Joint : Component
	{
		[SerializeField] internal Vector3 m_Anchor;
		[SerializeField] internal bool m_AutoConfigureConnectedAnchor = true;
		public Vector3 anchor { get { return m_Anchor; } set { m_Anchor = value; } }
		public bool autoConfigureConnectedAnchor { get { return m_AutoConfigureConnectedAnchor; } set { m_AutoConfigureConnectedAnchor = value; } }
	}

	public class HingeJoint : Joint { }

	public class NetworkView : Behaviour
	{
		[SerializeField] internal Component m_Observed;
		public Component observed { get { return m_Observed; } set { m_Observed = value; } }
	}

	public struct LayerMask
	{
		static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};

		public static int NameToLayer(string layerName)
		{
			int layer;
			// Only built-in layers are known; a project's own layer gives -1 here, not its index
			// as in Unity.
			return layerName != null && s_layers.TryGetValue(layerName, out layer) ? layer : -1;
		}
	}
}
