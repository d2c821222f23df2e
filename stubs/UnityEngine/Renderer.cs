// Stand-in for Unity 3's Renderer, MeshRenderer, ParticleRenderer, MeshFilter and Mesh: the materials and meshes they hold; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] mats = new Material[0];

		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set
			{
				if (mats.Length == 0)
					mats = new Material[1];
				mats[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])mats.Clone(); }
			set { mats = (Material[])value.Clone(); }
		}

		public Material material
		{
			get { return mats.Length > 0 ? Own(0) : null; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < mats.Length; i++)
					Own(i);
				return (Material[])mats.Clone();
			}
			set { sharedMaterials = value; }
		}

		// As Unity: the first read through material(s) swaps in this renderer's own copy.
		Material Own(int i)
		{
			if (mats[i] != null && mats[i].owner != this)
			{
				Material copy = new Material(mats[i]);
				copy.name = mats[i].name + " (Instance)";
				copy.owner = this;
				mats[i] = copy;
			}
			return mats[i];
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class ParticleRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		// As Unity: the first read of mesh swaps in this filter's own copy of the shared mesh.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh != null && sharedMesh.owner != this)
				{
					Mesh copy = new Mesh();
					copy.name = sharedMesh.name + " Instance";
					copy.bounds = sharedMesh.bounds;
					copy.owner = this;
					sharedMesh = copy;
				}
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public class Mesh : Object
	{
		public Bounds bounds;
		internal MeshFilter owner; // the filter that made this copy
	}
}
