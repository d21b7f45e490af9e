// Stand-in for Unity's rendering, audio, animation and particle components: they keep the state the code sets and
// draw, play and simulate nothing. The Camera maps between screen and world as an orthographic camera does.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material _material;

        public bool enabled { get; set; } = true;

        /// <summary>
        /// Reading material does not put the copy into sharedMaterial, and setting sharedMaterial
        /// leaves a copy already made in place; Unity does both.
        /// </summary>
        public Material sharedMaterial { get; set; }

        /// <summary>This renderer's own copy of its material, made on first use as Unity does.</summary>
        public Material material
        {
            get
            {
                if (_material == null)
                {
                    _material = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                }
                return _material;
            }
            set => _material = value;
        }

        public Material[] materials
        {
            // This always holds a single material, however many a Unity renderer has. Setting it
            // keeps only the first element, or null for an empty array.
            get => new[] { material };
            set => material = value.FirstOrDefault();
        }

        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        public bool flipX { get; set; }

        public bool flipY { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        private Mesh _mesh;

        /// <summary>The filter's mesh, made on first use as Unity does.</summary>
        public Mesh mesh
        {
            get => _mesh ?? (_mesh = new Mesh());
            set => _mesh = value;
        }
    }

    public class LineRenderer : Renderer
    {
        // a new LineRenderer has Unity's two default points
        private Vector3[] _positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public int positionCount
        {
            get => _positions.Length;
            set => System.Array.Resize(ref _positions, value);
        }

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < _positions.Length; i++)
            {
                _positions[i] = positions[i];
            }
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;

        public Vector3 GetPosition(int index) => _positions[index];
    }

    public class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        public float orthographicSize { get; set; } = 5f;

        /// <summary>
        /// A new Unity camera is perspective, but here it starts orthographic. The screen mapping
        /// below is orthographic whatever this is set to, and it ignores the camera's rotation.
        /// </summary>
        public bool orthographic { get; set; } = true;

        private float UnitsPerPixel => orthographicSize * 2f / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
                p.y + (position.y - Screen.height / 2f) * UnitsPerPixel, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3((position.x - p.x) / UnitsPerPixel + Screen.width / 2f,
                (position.y - p.y) / UnitsPerPixel + Screen.height / 2f, position.z - p.z);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        /// <summary>
        /// Nothing is laid out here, so this does nothing.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) => _parameters[name] = value;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float time { get; set; }

        /// <summary>
        /// isPlaying stays true until Stop, and time never advances. Unity clears isPlaying when a
        /// non-looping clip ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            time = 0f;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class ParticleSystem : Component
    {
        private int _maxParticles = 1000;
        private float _radius = 1f;
        private float _forceX;
        private Burst[] _bursts = new Burst[0];

        public bool isPlaying { get; private set; } = true;

        public uint randomSeed { get; set; }

        public MainModule main => new MainModule(this);

        public ShapeModule shape => new ShapeModule(this);

        public EmissionModule emission => new EmissionModule(this);

        public ForceOverLifetimeModule forceOverLifetime => new ForceOverLifetimeModule(this);

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;

        public struct Burst
        {
            public float time;
            public float count;

            public Burst(float time, float count)
            {
                this.time = time;
                this.count = count;
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) => _system = system;

            public int maxParticles
            {
                get => _system._maxParticles;
                set => _system._maxParticles = value;
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _system;

            internal ShapeModule(ParticleSystem system) => _system = system;

            public float radius
            {
                get => _system._radius;
                set => _system._radius = value;
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system) => _system = system;

            public void SetBursts(Burst[] bursts) => _system._bursts = bursts;
        }

        public struct ForceOverLifetimeModule
        {
            private readonly ParticleSystem _system;

            internal ForceOverLifetimeModule(ParticleSystem system) => _system = system;

            public float x
            {
                get => _system._forceX;
                set => _system._forceX = value;
            }
        }
    }

    /// <summary>Scene-view drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
