// Stand-in for Unity's assets and simple components: Resources, ScriptableObject, TextAsset, Texture2D, Sprite, Camera, Canvas, CanvasGroup, Animator.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            if (Engine.Prefabs.TryGetValue(path, out var prefab))
                return type.IsInstanceOfType(prefab) ? prefab : prefab.GetComponent(type);
            var key = type.FullName + ":" + path;
            if (Engine.Loaded.TryGetValue(key, out var cached) && cached) return cached;
            var file = Path.Combine(Engine.ResourcesFolder, path);
            var found = FindFile(file, type);
            if (found == null) return null;
            Object result;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                result = ScriptableObject.FromJson(type, File.ReadAllText(found));
            else if (found.EndsWith(".json") || found.EndsWith(".txt"))
                result = new TextAsset(File.ReadAllText(found));
            else
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(File.ReadAllBytes(found));
                result = type == typeof(Sprite) ? Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) : texture;
            }
            result.name = Path.GetFileName(path);
            return Engine.Loaded[key] = result;
        }

        private static string FindFile(string file, Type type)
        {
            var images = new[] { ".png", ".jpg", ".jpeg" };
            var texts = new[] { ".json", ".txt" };
            var kinds = typeof(ScriptableObject).IsAssignableFrom(type) ? new[] { ".json" }
                : typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite) ? images
                : type == typeof(TextAsset) ? texts : images.Concat(texts).ToArray();
            return kinds.Select(k => file + k).FirstOrDefault(File.Exists);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);

        internal static ScriptableObject FromJson(Type type, string json)
        {
            var asset = CreateInstance(type);
            foreach (var (name, token) in JObject.Parse(json))
            {
                var field = Cloner.SerializedFields(type).FirstOrDefault(f => f.Name == name);
                field?.SetValue(asset, token.ToObject(field.FieldType));
            }
            return asset;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private byte[] _data;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        /// <summary>
        /// This stub only reads the PNG or JPEG dimensions from the header and keeps the bytes,
        /// where Unity decodes the pixels.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            var size = ImageSize(data);
            if (size == null) return false;
            (width, height) = size.Value;
            _data = data;
            return true;
        }

        /// <summary>
        /// Returns the bytes passed to LoadImage unchanged, or an empty array, where Unity encodes
        /// the texture's pixels as JPEG.
        /// </summary>
        public byte[] EncodeToJPG() => _data ?? Array.Empty<byte>();

        private static (int, int)? ImageSize(byte[] d)
        {
            if (d == null || d.Length < 24) return null;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
                return ((d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19], (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23]);
            if (d[0] != 0xFF || d[1] != 0xD8) return null;
            for (var i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) return null;
                var marker = d[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    return ((d[i + 7] << 8) | d[i + 8], (d[i + 5] << 8) | d[i + 6]);
                i += 2 + ((d[i + 2] << 8) | d[i + 3]);
            }
            return null;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// This stub drops the pivot, which Unity keeps on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Takes whatever Camera FindObjectOfType gives, with no check for Unity's enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => _parameters[name] = value;
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Ignores the point and camera and only tests that the object is active, where Unity
        /// checks whether the point lies inside the rectangle.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera camera) =>
            rect.gameObject.activeInHierarchy;
    }
}
