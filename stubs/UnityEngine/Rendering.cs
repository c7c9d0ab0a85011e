// Stand-in for the Unity engine: rendering is a device, so materials, meshes, renderers and cameras keep plain state.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		public Shader(string name) { this.name = name; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			color = source.color;
		}
	}

	public class MaterialPropertyBlock { }

	public class Texture : Object { }

	public class RenderTexture : Texture
	{
		/// <summary>
		/// Width, height and depth are dropped here, whereas Unity's RenderTexture keeps them as
		/// its size and depth buffer bits.
		/// </summary>
		public RenderTexture(int width, int height, int depth) { }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public class Renderer : Component
	{
		Material shared;
		bool instanced;
		public bool enabled = true;

		public Material sharedMaterial
		{
			get { return shared; }
			set { shared = value; instanced = false; }
		}

		// The first read makes this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!instanced && shared != null)
				{
					shared = new Material(shared) { name = shared.name + " (Instance)" };
					instanced = true;
				}
				return shared;
			}
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		int[] tris = new int[0];

		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }
		/// <summary>
		/// Channels other than 0 are ignored here, whereas Unity stores them as further UV sets.
		/// </summary>
		public void SetUVs(int channel, List<Vector2> values) { if (channel == 0) uvs = values.ToArray(); }

		internal Mesh Copy()
		{
			return new Mesh { name = name + " Instance", verts = verts, uvs = uvs, tris = tris };
		}
	}

	public class MeshFilter : Component
	{
		Mesh shared;
		bool instanced;

		public Mesh sharedMesh
		{
			get { return shared; }
			set { shared = value; instanced = false; }
		}

		// The first read makes this filter its own copy of the shared mesh.
		public Mesh mesh
		{
			get
			{
				if (!instanced && shared != null) { shared = shared.Copy(); instanced = true; }
				return shared;
			}
			set { sharedMesh = value; }
		}
	}

	public struct LOD
	{
		public float screenRelativeTransitionHeight;
		public float fadeTransitionWidth;
		/// <summary>
		/// The renderers argument is dropped, unlike Unity, whose LOD keeps it in its renderers
		/// field.
		/// </summary>
		public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
		{
			this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
			fadeTransitionWidth = 0;
		}
	}

	public class LODGroup : Component
	{
		LOD[] lods = new LOD[0];
		public LOD[] GetLODs() { return (LOD[])lods.Clone(); }
		public void SetLODs(LOD[] value) { lods = (LOD[])value.Clone(); }
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class Camera : Behaviour
	{
		public RenderTexture targetTexture;
		public int cullingMask = -1;
	}
}
