// Stand-in for Unity's rendering types: nothing is drawn, but renderers, materials, meshes with blend shapes,
// sprites, textures, lights, cameras and particle systems keep the values the scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Shader shader;
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; shader = source.shader; }
		internal Material() { }
		public void SetTextureOffset(string name, Vector2 offset) { offsets[name] = offset; if (name == "_MainTex") mainTextureOffset = offset; }
		public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var o) ? o : Vector2.zero;
		public void SetColor(string name, Color c) { colors[name] = c; if (name == "_Color") color = c; }
		public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : color;
		public void SetFloat(string name, float value) { }
	}

	public class Texture : Object
	{
		public int width = 64, height = 64;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		internal Texture2D() { }
		public bool LoadImage(byte[] data) => data != null && data.Length > 0;
		public void Apply() { }
	}

	public enum SpriteMeshType { FullRect, Tight }

	public class Sprite : Object
	{
		public Texture2D texture { get; internal set; }
		public Rect rect { get; internal set; }
		public Vector2 pivot { get; internal set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
			new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "" };
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
	}

	public class Mesh : Object
	{
		public int blendShapeCount;
		public int vertexCount;
		public string GetBlendShapeName(int index) => "shape" + index;
	}

	public class Renderer : Component
	{
		bool enabledField = true;
		public bool enabled { get { return enabledField; } set { enabledField = value; } }
		public Material sharedMaterial;
		public Material[] sharedMaterials = new Material[0];
		public bool receiveShadows = true;
		public int sortingOrder;
		public Material material
		{
			get { return sharedMaterial ?? (sharedMaterial = new Material { name = name + " (Instance)" }); }
			set { sharedMaterial = value; }
		}
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
		public bool isVisible => enabledField && gameObject.activeInHierarchy;
		public Bounds bounds => new Bounds(transform.position, Vector3.one);
	}

	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component { public Mesh mesh, sharedMesh; }
	public class LineRenderer : Renderer { }
	public class TrailRenderer : Renderer { public float time = 5f; public void Clear() { } }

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
		public Color color = Color.white;
		public bool flipX, flipY;
	}

	public enum LightShadows { None, Hard, Soft }
	public enum LightType { Spot, Directional, Point, Area }

	public class Light : Behaviour
	{
		public LightShadows shadows;
		public float intensity = 1f;
		public float range = 10f;
		public Color color = Color.white;
		public LightType type = LightType.Directional;
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f, farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public Color backgroundColor = Color.black;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public float depth;
		public int cullingMask = -1;
		public static Camera main
		{
			get
			{
				foreach (var g in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					var c = g.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
		public Ray ScreenPointToRay(Vector3 p) => new Ray(transform.position, transform.forward);
		public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position;
	}

	public class ParticleSystem : Component
	{
		[NonSerialized] bool playing;
		public bool playOnAwake = true;
		public int particleCount { get; private set; }
		public bool isPlaying => playing;
		public bool isStopped => !playing;
		public bool isEmitting => playing;
		public void Play() { playing = true; }
		public void Play(bool withChildren) => Play();
		public void Stop() { playing = false; }
		public void Stop(bool withChildren) => Stop();
		public void Pause() { playing = false; }
		public void Clear() { particleCount = 0; }
		public void Emit(int count) { particleCount += count; }
		public void Simulate(float t) { }
	}

	public class GUIElement : Behaviour { }
	public class Flare : Object { }
}
