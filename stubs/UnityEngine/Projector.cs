// Stand-in for Unity 3's Projector: its projection settings and material; nothing is drawn.
namespace UnityEngine
{
	public class Projector : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthoGraphicSize = 10f;
		public Material material;
		public float nearClipPlane = 0.1f;
		public float farClipPlane = 100f;
		public float aspectRatio = 1f;
	}
}
