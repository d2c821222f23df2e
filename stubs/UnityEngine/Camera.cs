// Stand-in for Unity 3's Camera: view settings and the projection from world to viewport and screen; nothing is rendered.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float depth;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public int cullingMask = -1;
		public RenderTexture targetTexture;

		public static Camera main
		{
			get { return Host.Live<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
		}

		public static Camera[] allCameras
		{
			get { return Host.Live<Camera>().Where(c => c.enabled).ToArray(); }
		}

		// A camera rendering into a texture covers that texture, otherwise the whole screen.
		public Rect pixelRect
		{
			get
			{
				if (targetTexture != null)
					return new Rect(0, 0, targetTexture.width, targetTexture.height);
				return new Rect(0, 0, Screen.width, Screen.height);
			}
		}

		public float aspect
		{
			get { Rect r = pixelRect; return r.width / r.height; }
		}

		// x, y from 0 to 1 starting bottom-left; z is the distance along the camera's forward.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = orthographic ? orthographicSize : p.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(0.5f + 0.5f * p.x / (halfHeight * aspect), 0.5f + 0.5f * p.y / halfHeight, p.z);
		}

		// In pixels, origin bottom-left.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}
	}
}
