// Unity engine stand-in (not Unity): rendering - Renderer, Material, Texture, lightmaps, render and quality settings,
// particles, Gizmos. Nothing is drawn: these only keep their values. The art is missing, so a renderer's bounds are
// a unit cube at its transform scaled by its scale, and its materials are blank.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		public Texture2D() { }
	}

	// Unset colours read white for the main colour ("_Color") and clear black for the others, as for a shader
	// without them.
	public class Material : Object
	{
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		internal Renderer m_Owner;	// the renderer whose own instance this is

		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture
		{
			get { Texture t; return m_Textures.TryGetValue("_MainTex", out t) ? t : null; }
			set { m_Textures["_MainTex"] = value; }
		}
		public Vector2 mainTextureOffset
		{
			get { Vector2 v; return m_Offsets.TryGetValue("_MainTex", out v) ? v : Vector2.zero; }
			set { m_Offsets["_MainTex"] = value; }
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			if (m_Colors.TryGetValue(propertyName, out c)) return c;
			return propertyName == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
		}
		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
	}

	public class Renderer : Component
	{
		// The scripts index up to materials[2] (Pipe.cs): the blank art has that many material slots.
		const int BlankMaterialSlots = 3;
		Material[] m_Materials;

		public Renderer() { enabled = true; }

		public bool enabled { get; set; }

		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])Slots().Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}
		// This renderer's own copy of its first material, made on first use, as Unity does.
		public Material material
		{
			get { Material[] slots = Slots(); return slots.Length == 0 ? null : Own(slots, 0); }
			set { SetFirst(value); }
		}
		public Material[] materials
		{
			get
			{
				Material[] slots = Slots();
				for (int i = 0; i < slots.Length; i++) Own(slots, i);
				return (Material[])slots.Clone();
			}
			set { sharedMaterials = value; }
		}

		Material[] Slots()
		{
			if (m_Materials == null)
			{
				m_Materials = new Material[BlankMaterialSlots];
				for (int i = 0; i < m_Materials.Length; i++) m_Materials[i] = new Material { name = "Blank" };
			}
			return m_Materials;
		}
		void SetFirst(Material m)
		{
			if (Slots().Length == 0) m_Materials = new Material[1];
			m_Materials[0] = m;
		}
		Material Own(Material[] slots, int i)
		{
			Material m = slots[i];
			if (m == null || m.m_Owner == this) return m;
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			copy.m_Owner = this;
			return slots[i] = copy;
		}
	}

	public class MeshRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }

	public class ParticleEmitter : Component
	{
		public ParticleEmitter() { emit = true; minSize = 0.1f; maxSize = 0.1f; }

		public bool emit { get; set; }
		public float minSize { get; set; }
		public float maxSize { get; set; }
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
		public Texture2D lightmapNear { get; set; }
	}

	// The scene's lightmaps: a copy of the array either way, as Unity's.
	public static class LightmapSettings
	{
		static LightmapData[] s_Lightmaps = new LightmapData[0];
		public static LightmapData[] lightmaps
		{
			get { return (LightmapData[])s_Lightmaps.Clone(); }
			set { s_Lightmaps = value == null ? new LightmapData[0] : (LightmapData[])value.Clone(); }
		}
		internal static void Reset() { s_Lightmaps = new LightmapData[0]; }
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color ambientLight { get; set; }
		internal static void Reset() { fog = false; ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f); }
		static RenderSettings() { Reset(); }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
		internal static void Reset() { vSyncCount = 1; }
		static QualitySettings() { Reset(); }
	}

	// Nothing is drawn.
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawRay(Ray r) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}
}
