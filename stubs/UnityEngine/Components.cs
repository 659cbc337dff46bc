// Stand-in for the Unity engine: camera, sound, looks and meshes. Art and sounds are blank
// placeholders; nothing is drawn or heard. Not the real engine.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Component
    {
        public static Camera main => Engine.scene.FirstOrDefault(g => g.Live && g.tag == "MainCamera")?.GetComponent<Camera>();

        // A perspective camera on an 800 x 600 screen with a 60 degree vertical view.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float half = (float)Math.Tan(Math.PI / 6);
            var direction = new Vector3((pos.x / 400 - 1) * half * 4 / 3, (pos.y / 300 - 1) * half, 1);
            return new Ray { origin = transform.position, direction = (transform.rotation * direction).normalized };
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class AudioReverbZone : Component { }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
        public bool enabled = true;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;

        public Bounds bounds => new Bounds
        {
            extents = new Vector3(vertices.Max(v => v.x) - vertices.Min(v => v.x), vertices.Max(v => v.y) - vertices.Min(v => v.y), vertices.Max(v => v.z) - vertices.Min(v => v.z)) * 0.5f
        };
    }

    public struct Bounds
    {
        public Vector3 extents;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Component
    {
        public Color color;
    }
}
