// Stand-in for Unity's rendering types: nothing is drawn, but renderers, materials, meshes with blend shapes,
// sprites, textures, lights and particle systems keep the values the scripts set and read; a camera is only there.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		internal Material() { }
		public void SetTextureOffset(string name, Vector2 offset) { }
	}

	public class Texture : Object
	{
		public int width = 64, height = 64;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		internal Texture2D() { }
	}

	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
			new Sprite { name = texture?.name ?? "" };
	}

	public class Mesh : Object
	{
		public int blendShapeCount;
	}

	public class Renderer : Component
	{
		bool enabledField = true;
		public bool enabled { get { return enabledField; } set { enabledField = value; } }
		public Material sharedMaterial;
		public Material material
		{
			// Gives back sharedMaterial itself whenever one is set, so a colour change made
			// through material reaches every renderer sharing it; Unity instead copies the shared
			// material on first access.
			get { return sharedMaterial ?? (sharedMaterial = new Material { name = name + " (Instance)" }); }
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		Dictionary<int, float> weights = new Dictionary<int, float>();
		public void SetBlendShapeWeight(int index, float value) => weights[index] = value;
		public float GetBlendShapeWeight(int index) => weights.TryGetValue(index, out var w) ? w : 0f;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public enum LightShadows { Hard }

	public class Light : Behaviour
	{
		public LightShadows shadows;
	}

	public class Camera : Behaviour
	{
	}

	public class ParticleSystem : Component
	{
		public int particleCount { get; private set; }
		public void Emit(int count) { particleCount += count; }
	}
}
