// Stand-in for the Unity engine: textures, sprites and their renderers, masks, sound, particle
// systems, materials, meshes and curves. Nothing is drawn, heard or simulated: the stand-in keeps
// the state and writes a line for what a player would notice (a sound, music, particles).
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>A blank placeholder of the given size.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        Vector2 pivotPixels;

        /// <summary>pivot is normalised, (0.5, 0.5) being the centre.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite
        {
            texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit,
            pivotPixels = new Vector2(pivot.x * rect.width, pivot.y * rect.height)
        };

        float MinX => -pivotPixels.x / pixelsPerUnit;
        float MinY => -pivotPixels.y / pixelsPerUnit;
        float MaxX => MinX + rect.width / pixelsPerUnit;
        float MaxY => MinY + rect.height / pixelsPerUnit;

        public Bounds bounds => new Bounds(new Vector3((MinX + MaxX) / 2, (MinY + MaxY) / 2, 0), new Vector3(MaxX - MinX, MaxY - MinY, 0.2f));
        public Vector2[] vertices => new[] { new Vector2(MinX, MaxY), new Vector2(MaxX, MaxY), new Vector2(MinX, MinY), new Vector2(MaxX, MinY) };
        public Vector2[] uv => new[] { new Vector2(0, 1), new Vector2(1, 1), new Vector2(0, 0), new Vector2(1, 0) };
        public ushort[] triangles => new ushort[] { 0, 1, 2, 2, 1, 3 };
    }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteMaskInteraction maskInteraction { get; set; }

        /// <summary>The sprite's box in world space.</summary>
        public Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                var points = sprite.vertices.Select(v => transform.TransformPoint(v)).ToArray();
                float minX = points.Min(p => p.x), maxX = points.Max(p => p.x), minY = points.Min(p => p.y), maxY = points.Max(p => p.y);
                return new Bounds(new Vector3((minX + maxX) / 2, (minY + maxY) / 2, transform.position.z), new Vector3(maxX - minX, maxY - minY, 0));
            }
        }
    }

    public class SpriteMask : Behaviour
    {
        public Sprite sprite { get; set; }
        public float alphaCutoff { get; set; } = 0.2f;
    }

    /// <summary>A named placeholder.</summary>
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays false after Play on a clip that does not loop, while Unity reports
            // true for as long as any clip is playing.
            isPlaying = loop;
            Engine.Event((loop ? "music started: " : "sound: ") + clip?.name);
        }

        public void Stop()
        {
            if (isPlaying) Engine.Event("music stopped: " + clip?.name);
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip) => Engine.Event("sound: " + clip?.name);
    }

    public class Material : Object { }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        readonly Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        /// <summary>Straight lines between the keys, flat past the ends.</summary>
        public float Evaluate(float time)
        {
            // Unity follows each key's tangents, and Keyframe(time, value) gives flat ones, so
            // only curves built by Linear come out as in Unity; an empty curve throws here, where
            // Unity returns 0.
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
            return keys[keys.Length - 1].value;
        }
    }

    public enum ParticleSystemShapeType { Sphere, Hemisphere, Cone, Box, Mesh, Circle }

    public class ParticleSystemRenderer : Behaviour
    {
        public Material material { get; set; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Always 0, and GetParticles, SetParticles and Clear below do nothing, since no particles
        /// exist here; Unity counts, copies, writes and removes live particles.
        /// </summary>
        public int particleCount => 0;
        ParticleSystem.MinMaxGradient startColor = new MinMaxGradient(Color.white);
        int maxParticles = 1000;
        bool shapeEnabled = true;
        ParticleSystemShapeType shapeType;
        Vector3 shapeScale = Vector3.one;
        Mesh shapeMesh;

        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public void Play()
        {
            isPlaying = true;
            Engine.Event("particles: " + name);
        }

        public void Stop() => isPlaying = false;
        public void Clear() { }
        public int GetParticles(Particle[] particles) => 0;
        public void SetParticles(Particle[] particles, int size) { }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public float remainingLifetime { get; set; }
        }

        /// <summary>Like Unity's modules, a copy still speaks for its particle system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
            public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.shapeEnabled; set => ps.shapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => ps.shapeType; set => ps.shapeType = value; }
            public Vector3 scale { get => ps.shapeScale; set => ps.shapeScale = value; }
            public Mesh mesh { get => ps.shapeMesh; set => ps.shapeMesh = value; }
        }
    }
}
