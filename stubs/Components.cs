// Stand-in for the engine (UnityEngine): not the real engine; only what this game's code calls.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Mesh data kept as plain arrays; getters and setters copy, like the engine's.</summary>
    public sealed class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0], m_normals = new Vector3[0];
        int[] m_triangles = new int[0];
        Color32[] m_colors = new Color32[0];

        public Mesh() { }

        public Vector3[] vertices { get => (Vector3[])m_vertices.Clone(); set => m_vertices = Copy(value); }
        public Vector3[] normals { get => (Vector3[])m_normals.Clone(); set => m_normals = Copy(value); }
        public int[] triangles { get => (int[])m_triangles.Clone(); set => m_triangles = Copy(value); }
        public Color32[] colors32 { get => (Color32[])m_colors.Clone(); set => m_colors = Copy(value); }
        public Color[] colors
        {
            get { var c = new Color[m_colors.Length]; for (int i = 0; i < c.Length; i++) c[i] = m_colors[i]; return c; }
            set { var c = new Color32[value?.Length ?? 0]; for (int i = 0; i < c.Length; i++) c[i] = value[i]; m_colors = c; }
        }
        public int vertexCount => m_vertices.Length;

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public void SetVertices(List<Vector3> v) => m_vertices = v.ToArray();
        public void SetNormals(List<Vector3> n) => m_normals = n.ToArray();
        public void SetColors(List<Color32> c) => m_colors = c.ToArray();
        public void SetColors(List<Color> c) => colors = c.ToArray();
        /// <summary>
        /// The submesh argument is ignored and one triangle list is kept for the whole mesh, while
        /// Unity keeps a separate list per submesh.
        /// </summary>
        public void SetTriangles(List<int> t, int submesh) => m_triangles = t.ToArray();
        public void SetTriangles(int[] t, int submesh) => m_triangles = Copy(t);

        public void Clear()
        {
            m_vertices = new Vector3[0]; m_normals = new Vector3[0]; m_triangles = new int[0]; m_colors = new Color32[0];
        }

        /// <summary>Each vertex gets the normalised sum of the normals of the faces that use it.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[m_vertices.Length];
            for (int i = 0; i + 2 < m_triangles.Length; i += 3)
            {
                int a = m_triangles[i], b = m_triangles[i + 1], c = m_triangles[i + 2];
                if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                var face = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_normals = n;
        }
        public void MarkDynamic() { }
    }

    public sealed class Material : Object
    {
        readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        public Material() { }
        public Material(string name) { this.name = name; }
        public Material(Material source) { name = source.name; foreach (var kv in source.m_colors) m_colors[kv.Key] = kv.Value; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string property, Color value) => m_colors[property] = value;
        /// <summary>Unset colours read as (0, 0, 0, 0).</summary>
        public Color GetColor(string property) => m_colors.TryGetValue(property, out var c) ? c : Color.clear;
    }

    public sealed class Sprite : Object { public Sprite() { } }
    public sealed class AudioClip : Object { public AudioClip() { } }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Returns the shared mesh itself, while Unity's getter gives this filter its own copy of
        /// the shared mesh on first use.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        /// <summary>The shared material itself (the engine would make a per-renderer copy).</summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }
    public class TrailRenderer : Renderer
    {
        /// <summary>How many times Clear was called, for a reader.</summary>
        public int clearCount;
        /// <summary>
        /// Only counts the call, while Unity's Clear removes the points the trail has drawn.
        /// </summary>
        public void Clear() => clearCount++;
    }

    public class Collider : Component { public bool enabled = true; }

    public class AudioSource : Behaviour
    {
        AudioClip m_clip;
        public bool loop;
        public float volume = 1;
        public bool isPlaying;
        public AudioClip lastOneShot;
        public int oneShotCount;

        /// <summary>Changing the clip stops what was playing.</summary>
        public AudioClip clip { get => m_clip; set { if (!ReferenceEquals(value, m_clip)) isPlaying = false; m_clip = value; } }

        public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1);
        /// <summary>
        /// volumeScale is ignored here, though Unity scales the one-shot's volume by it.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            lastOneShot = c;
            oneShotCount++;
            Engine.Say("sound " + (c != null ? c.name : "(none)"));
        }
        public void Play()
        {
            isPlaying = m_clip != null;
            Engine.Say("sound loop " + (m_clip != null ? m_clip.name : "(none)"));
        }
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        /// <summary>Every trigger set, oldest first.</summary>
        public List<string> triggers = new List<string>();
        public void SetTrigger(string name)
        {
            triggers.Add(name);
            Engine.Say("trigger " + gameObject.name + "." + name);
        }
    }

    public class Animation : Behaviour
    {
        /// <summary>Length in seconds of the clip.</summary>
        public float length = 0.5f;
        public int playCount;
        float m_start;
        bool m_playing;
        public bool isPlaying => m_playing && Time.time - m_start < length;
        public bool Play()
        {
            m_playing = true;
            m_start = Time.time;
            playCount++;
            Engine.Say("animation " + gameObject.name);
            // Always returns true, while Unity returns false when there is no clip to play.
            return true;
        }
        public void Stop() => m_playing = false;
    }

    public class Camera : Behaviour
    {
        public bool allowHDR, allowMSAA = true, forceIntoRenderTexture;
        /// <summary>The first enabled camera active in the scene.</summary>
        public static Camera main
        {
            get
            {
                // Tags are ignored here, so any enabled camera can be main, while Unity returns
                // only one tagged MainCamera.
                foreach (var c in FindObjectsOfType<Camera>()) if (c.enabled) return c;
                return null;
            }
        }
    }
}
