// Stand-in for Unity's rendering, audio and animation components (Unity is not served by any
// registry). Nothing is drawn or played: each keeps the values the scripts give it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { color = source.color; name = source.name; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        bool _instanced;

        /// <summary>The first read gives the renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!_instanced && sharedMaterial != null) sharedMaterial = new Material(sharedMaterial);
                _instanced = true;
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                _instanced = true;
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Color startColor, endColor;
        [SerializeField] Vector3[] _positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Camera : Behaviour
    {
        public float aspect = 16f / 9;
        public Matrix4x4 projectionMatrix;
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }

    /// <summary>Keeps the triggers set on it; GetBool reads them, as Unity's does.</summary>
    public class Animator : Behaviour
    {
        readonly HashSet<string> _triggers = new HashSet<string>();
        public void SetTrigger(string name) => _triggers.Add(name);
        public void ResetTrigger(string name) => _triggers.Remove(name);
        public bool GetBool(string name) => _triggers.Contains(name);
    }
}
