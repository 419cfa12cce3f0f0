// Stand-in for the Unity engine: meshes, materials, lines, particles, audio and gizmos. There is no
// renderer and no sound device here: an AudioSource prints a line for each clip it plays instead.
using System;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
}

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] points = new Vector3[0];

        public Rendering.IndexFormat indexFormat { get; set; }

        /// <summary>As in Unity, 16-bit indices reach 65535 vertices at most: more are refused.</summary>
        public Vector3[] vertices
        {
            get => points;
            set
            {
                if (indexFormat == Rendering.IndexFormat.UInt16 && value.Length > 65535)
                    Debug.LogError("Mesh.vertices is too large for 16-bit indices.");
                else
                    points = value;
            }
        }

        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];

        /// <summary>Normals only serve lighting, and nothing renders here.</summary>
        public void RecalculateNormals() { }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public sealed class Material : Object { }

    public sealed class MeshRenderer : Component
    {
        public Material material { get; set; }
    }

    public sealed class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];

        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    /// <summary>A named clip with no samples; the stand-in lets the scene make one with new.</summary>
    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        float level = 1;

        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>Held in [0, 1], as in Unity.</summary>
        public float volume { get => level; set => level = Mathf.Clamp01(value); }

        public void Play()
        {
            isPlaying = clip;
            if (clip) Console.WriteLine($"{name} plays {clip.name}");
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip, float volumeScale) =>
            Console.WriteLine($"{name} plays {clip.name} once at volume {(volume * volumeScale).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)}");
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        /// <summary>Nothing to draw on here.</summary>
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
