// Stand-in for Unity's Camera: perspective and orthographic projection from its Transform (looks along +Z, screen origin bottom-left).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		Depth = 3
	}

	public enum TransparencySortMode
	{
		Default = 0,
		Perspective = 1,
		Orthographic = 2
	}

	public class Camera : Behaviour
	{
		private static readonly List<Camera> s_Cameras = new List<Camera>();

		[SerializeField]
		private bool m_Orthographic;
		[SerializeField]
		private float m_OrthographicSize = 5f;
		[SerializeField]
		private float m_FieldOfView = 60f;
		[SerializeField]
		private float m_NearClipPlane = 0.3f;
		[SerializeField]
		private float m_FarClipPlane = 1000f;
		[SerializeField]
		private float m_Depth;
		[SerializeField]
		private int m_CullingMask = -1;
		[SerializeField]
		private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		[SerializeField]
		private Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		[SerializeField]
		private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		[SerializeField]
		private RenderTexture m_TargetTexture;
		[SerializeField]
		private TransparencySortMode m_TransparencySortMode;
		private float m_Aspect = -1f;

		public static Camera main
		{
			get
			{
				// When no live camera has the MainCamera tag, this stub falls back to the camera
				// with the lowest depth, unlike Unity, which returns null in that case.
				Camera first = null;
				foreach (Camera camera in allCameras)
				{
					if (camera.CompareTag("MainCamera"))
					{
						return camera;
					}
					if (first == null)
					{
						first = camera;
					}
				}
				return first;
			}
		}

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> live = new List<Camera>();
				s_Cameras.RemoveAll(c => c == null);
				foreach (Camera camera in s_Cameras)
				{
					if (camera.enabled && camera.gameObject.activeInHierarchy && !camera.gameObject.IsAsset)
					{
						live.Add(camera);
					}
				}
				live.Sort((a, b) => a.m_Depth.CompareTo(b.m_Depth));
				return live.ToArray();
			}
		}

		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
		public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
		public TransparencySortMode transparencySortMode { get { return m_TransparencySortMode; } set { m_TransparencySortMode = value; } }

		public Rect pixelRect
		{
			get
			{
				float width = TargetWidth;
				float height = TargetHeight;
				return new Rect(m_Rect.x * width, m_Rect.y * height, m_Rect.width * width, m_Rect.height * height);
			}
			set
			{
				m_Rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight);
			}
		}

		public float aspect
		{
			get
			{
				if (m_Aspect > 0f)
				{
					return m_Aspect;
				}
				Rect pixels = pixelRect;
				return pixels.height > 0f ? pixels.width / pixels.height : 1f;
			}
			set { m_Aspect = value; }
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfExtentsAt(local.z);
			float x = half.x != 0f ? local.x / half.x : 0f;
			float y = half.y != 0f ? local.y / half.y : 0f;
			return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfExtentsAt(position.z);
			Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect pixels = pixelRect;
			return new Vector3((position.x - pixels.x) / pixels.width, (position.y - pixels.y) / pixels.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect pixels = pixelRect;
			return new Vector3(pixels.x + position.x * pixels.width, pixels.y + position.y * pixels.height, position.z);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
			if (m_Orthographic)
			{
				return new Ray(near, transform.rotation * Vector3.forward);
			}
			return new Ray(near, (near - transform.position).normalized);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		internal static void ResetStatics()
		{
			s_Cameras.Clear();
		}

		private void OnEnable()
		{
			if (!s_Cameras.Contains(this))
			{
				s_Cameras.Add(this);
			}
		}

		private void OnDisable()
		{
			s_Cameras.Remove(this);
		}

		private float TargetWidth
		{
			get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; }
		}

		private float TargetHeight
		{
			get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; }
		}

		private Vector2 HalfExtentsAt(float i_Depth)
		{
			float halfHeight = m_Orthographic ? m_OrthographicSize : i_Depth * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(halfHeight * aspect, halfHeight);
		}
	}
}
