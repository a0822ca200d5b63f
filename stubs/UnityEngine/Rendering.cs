// Stands in for the Unity engine: the renderer and audio are data holders and no-ops here; Play prints the sound.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Shader
    {
        private static readonly List<string> names = new List<string>();

        public static int PropertyToID(string name)
        {
            int id = names.IndexOf(name);
            if (id >= 0) return id;
            names.Add(name);
            return names.Count - 1;
        }
    }

    public class Texture
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>The stand-in keeps no pixels; any non-empty data is taken as an image.</summary>
        public bool LoadImage(byte[] data) => data != null && data.Length > 0;
    }

    public class Sprite
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// Rect and pivot are ignored; only the texture is kept.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class Material
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public Material() { }

        public Material(Material source) { values = new Dictionary<int, object>(source.values); }

        public Color color { get => GetColor(Shader.PropertyToID("_Color")); set => SetColor(Shader.PropertyToID("_Color"), value); }

        public Color GetColor(int id) => values.TryGetValue(id, out var v) ? (Color)v : Color.white;
        public void SetColor(int id, Color value) => values[id] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetFloat(int id, float value) => values[id] = value;
        public Texture GetTexture(int id) => values.TryGetValue(id, out var v) ? (Texture)v : null;
        public void SetTexture(int id, Texture value) => values[id] = value;
        /// <summary>
        /// Always reports success without drawing anything.
        /// </summary>
        public bool SetPass(int pass) => true;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = { new Material() };
        [NonSerialized]
        private bool instanced;

        /// <summary>The renderer's own copies of its materials, made on first use, as in Unity.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    sharedMaterials = sharedMaterials.Select(m => new Material(m)).ToArray();
                    instanced = true;
                }
                return sharedMaterials.ToArray();
            }
            set
            {
                sharedMaterials = value.ToArray();
                instanced = true;
            }
        }

        public Material material => materials[0];
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Mesh
    {
        private Vector3[] points = new Vector3[0];

        /// <summary>A copy each time it is read.</summary>
        public Vector3[] vertices { get => points.ToArray(); set => points = value.ToArray(); }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public static class GL
    {
        public const int LINES = 1;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadProjectionMatrix(Matrix4x4 matrix) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color color) { }
        public static void Vertex3(float x, float y, float z) { }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Does nothing; Unity merges the children's meshes for static batching.
        /// </summary>
        public static void Combine(GameObject root) { }
    }

    public class AudioSource : Behaviour
    {
        public void Play() => Console.WriteLine("Sound: " + name);
    }
}
