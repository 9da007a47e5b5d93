// Stand-in for Unity's rendering objects (Material, Shader, Renderer, Mesh, Light, RenderSettings, DynamicGI): plain objects that hold their values; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    [Flags] public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, AnyEmissive = 3, EmissiveIsBlack = 4 }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        // Every shader name is found: the shader just carries its name.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public MaterialGlobalIlluminationFlags globalIlluminationFlags = MaterialGlobalIlluminationFlags.EmissiveIsBlack;
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        HashSet<string> m_Keywords = new HashSet<string>();

        internal Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; globalIlluminationFlags = source.globalIlluminationFlags;
            m_Colors = new Dictionary<string, Color>(source.m_Colors); m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Floats = new Dictionary<string, float>(source.m_Floats); m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
            m_Keywords = new HashSet<string>(source.m_Keywords);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public void SetColor(string name, Color value) => m_Colors[name] = value;
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color c) ? c : (name == "_Color" ? Color.white : default);
        public void SetTexture(string name, Texture value) => m_Textures[name] = value;
        public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out Texture t) ? t : null;
        public void SetTextureScale(string name, Vector2 value) => m_Scales[name] = value;
        public Vector2 GetTextureScale(string name) => m_Scales.TryGetValue(name, out Vector2 v) ? v : Vector2.one;
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float f) ? f : 0;
        public void SetInt(string name, int value) => m_Floats[name] = value;
        public int GetInt(string name) => (int)GetFloat(name);
        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
    }

    public class Mesh : Object
    {
        /// <summary>
        /// A new mesh here starts with unit-cube bounds centred on the origin, unlike Unity, where
        /// a new empty mesh has zero-size bounds.
        /// </summary>
        public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Reading mesh returns the same object as sharedMesh in this stub, unlike Unity, which
        /// makes a per-filter copy of the shared mesh the first time mesh is read.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_RendererEnabled = true;
        [SerializeField] Material m_SharedMaterial;
        [NonSerialized] bool m_OwnsMaterial;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;

        public bool enabled { get { return m_RendererEnabled; } set { m_RendererEnabled = value; } }
        public Material sharedMaterial { get { return m_SharedMaterial; } set { m_SharedMaterial = value; m_OwnsMaterial = false; } }
        // As in Unity, the first read makes this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!m_OwnsMaterial)
                {
                    m_SharedMaterial = m_SharedMaterial != null ? new Material(m_SharedMaterial) { name = m_SharedMaterial.name + " (Instance)" } : new Material(Shader.Find("Standard"));
                    m_OwnsMaterial = true;
                }
                return m_SharedMaterial;
            }
            set { m_SharedMaterial = value; m_OwnsMaterial = true; }
        }
        // World bounds of the mesh (MeshFilter) or of a unit cube, through the transform.
        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                Bounds local = f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                Vector3 mn = local.min, mx = local.max;
                Bounds w = new Bounds(transform.TransformPoint(mn), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    w.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
                return w;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1;
    }

    public static class DynamicGI
    {
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which recomputes the environment lighting from
        /// the current skybox.
        /// </summary>
        public static void UpdateEnvironment() { }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
    }
}
