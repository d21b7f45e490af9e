// Stand-in for Unity's assets and Resources: TextAsset files are read from Resources/<path>.<any extension> beside the
// assembly; art (Sprite, Texture2D, Material, AudioClip, Font, ...) is a blank placeholder named after its path, and a
// prefab is a placeholder GameObject whose instances grow the children and components the code asks for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> Loaded = new Dictionary<(string, Type), Object>();

        /// <summary>The folder the data files are read from.</summary>
        public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (Loaded.TryGetValue((path, systemTypeInstance), out Object cached) && cached)
            {
                return cached;
            }
            Object asset = Create(path, systemTypeInstance);
            if (asset != null)
            {
                Loaded[(path, systemTypeInstance)] = asset;
            }
            return asset;
        }

        private static Object Create(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(TextAsset))
            {
                string file = FindFile(path);
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            // A GameObject or plain Object request never fails here: any path gives a placeholder
            // prefab, where Unity's Resources.Load returns null for a path with no asset.
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                return GameObject.Prefab(name);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return GameObject.Prefab(name).GetComponent(type);
            }
            // Any other type is created blank and named after the path, so a missing sprite,
            // texture, font or clip is never null in this stub, unlike Unity.
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        private static string FindFile(string path)
        {
            string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string name = Path.GetFileName(path);
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f).FirstOrDefault();
        }

        /// <summary>
        /// Unloads nothing in this stub; Unity's UnloadUnusedAssets frees the assets no longer
        /// referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            _bytes = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(_bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public byte[] bytes => _bytes;
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }

        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D() : this(2, 2)
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Reads the size of a PNG image; the pixels are not kept.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is accepted here, with the size read from its header; Unity's
            // LoadImage also takes JPG data and decodes the pixels.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
            {
                return false;
            }
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name };
        }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Always zero in this stub; Unity gives the clip's duration in seconds.
        /// </summary>
        public float length => 0f;
    }

    public class Font : Object
    {
    }

    public class Shader : Object
    {
        public bool isSupported => true;

        /// <summary>
        /// Gives a shader for any name here; Unity's Shader.Find returns null when no shader has
        /// that name.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    /// <summary>A material keeps the values the code sets on it.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
        private readonly HashSet<string> _keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
            foreach (KeyValuePair<string, object> p in source._properties)
            {
                _properties[p.Key] = p.Value;
            }
            _keywords.UnionWith(source._keywords);
        }

        internal Material() : this((Shader)null)
        {
        }

        public Shader shader { get; set; }

        public Color color { get; set; } = Color.white;

        public void SetFloat(string propertyName, float value) => _properties[propertyName] = value;

        public float GetFloat(string propertyName) => _properties.TryGetValue(propertyName, out object v) ? (float)v : 0f;

        public void SetVector(string propertyName, Vector4 value) => _properties[propertyName] = value;

        public void SetMatrix(string propertyName, Matrix4x4 value) => _properties[propertyName] = value;

        public void EnableKeyword(string keyword) => _keywords.Add(keyword);

        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);

        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);
    }

    /// <summary>A mesh keeps the vertices, UVs and triangles the code sets.</summary>
    public sealed class Mesh : Object
    {
        private readonly List<Vector3> _vertices = new List<Vector3>();
        private readonly Dictionary<int, List<Vector2>> _uvs = new Dictionary<int, List<Vector2>>();
        private readonly Dictionary<int, List<int>> _triangles = new Dictionary<int, List<int>>();

        public int subMeshCount { get; set; } = 1;

        public Vector3[] vertices => _vertices.ToArray();

        public void Clear()
        {
            _vertices.Clear();
            _uvs.Clear();
            _triangles.Clear();
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            _vertices.Clear();
            _vertices.AddRange(inVertices);
        }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            _uvs[channel] = new List<Vector2>(uvs);
        }

        public void SetTriangles(List<int> triangles, int submesh)
        {
            _triangles[submesh] = new List<int>(triangles);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return Activator.CreateInstance<T>();
        }
    }
}
