// Stand-in for Unity's Resources, TextAsset, AsyncOperation and ResourceRequest: assets read from the project's Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation = true;
        public float progress { get; protected set; }
        public bool isDone { get; protected set; }
        internal Action onDone;
        int frames;

        internal AsyncOperation(Action onDone) { this.onDone = onDone; }
        internal AsyncOperation() { }

        internal virtual void Tick()
        {
            frames++;
            progress = Mathf.Min(0.9f, frames * 0.3f);
            if (progress >= 0.9f && allowSceneActivation)
            {
                onDone?.Invoke();
                progress = 1f;
                isDone = true;
                Engine.operations.Remove(this);
            }
        }

        internal AsyncOperation Begin()
        {
            Engine.operations.Add(this);
            return this;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal string path;
        internal Type type;
        public Object asset { get; private set; }

        internal override void Tick()
        {
            asset = Resources.Load(path, type);
            progress = 1f;
            isDone = true;
            Engine.operations.Remove(this);
        }
    }

    public static class Resources
    {
        public static string root = FindRoot();
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        static string FindRoot()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "Game.csproj"))) return Path.Combine(d.FullName, "Resources");
            return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        }

        static readonly string[] textExtensions = { ".json", ".txt", ".bytes", ".mid", ".midi", ".xml", ".csv" };
        static readonly string[] audioExtensions = { ".wav" };
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };

        static string[] ExtensionsFor(Type type)
        {
            if (type == typeof(TextAsset)) return textExtensions;
            if (type == typeof(AudioClip)) return audioExtensions;
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture)) return imageExtensions;
            return textExtensions.Concat(audioExtensions).Concat(imageExtensions).ToArray();
        }

        static Object FromFile(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            string ext = Path.GetExtension(file).ToLowerInvariant();
            byte[] bytes = File.ReadAllBytes(file);
            if (audioExtensions.Contains(ext)) return AudioClip.FromWav(name, bytes);
            if (imageExtensions.Contains(ext))
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                tex.name = name;
                if (type == typeof(Texture2D) || type == typeof(Texture)) return tex;
                // Every image becomes a sprite covering the whole texture with a centred pivot,
                // whereas Unity takes the sprite's rect and pivot from the asset's import
                // settings.
                Sprite s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                s.name = name;
                return s;
            }
            return new TextAsset(bytes) { name = name };
        }

        public static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out Object cached) && cached) return cached;
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            string file = ExtensionsFor(type).Select(e => Path.Combine(dir, Path.GetFileName(path) + e)).FirstOrDefault(File.Exists);
            if (file == null) return null;
            return cache[(path, type)] = FromFile(file, type);
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(root, path);
            if (!Directory.Exists(dir)) return new T[0];
            string[] exts = ExtensionsFor(typeof(T));
            return Directory.GetFiles(dir).Where(f => exts.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f)
                .Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(a => a != null).ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest { path = path, type = type };
            request.Begin();
            return request;
        }

        /// <summary>
        /// Only game objects held by Engine and their components are searched, so loaded assets
        /// such as textures, sprites or text assets are never returned here, unlike Unity, which
        /// returns every loaded object including assets.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in Engine.objects.ToList())
            {
                if (go is T g) list.Add(g);
                foreach (Component c in go.components) if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        public static void UnloadAsset(Object asset)
        {
            foreach (var key in cache.Where(p => ReferenceEquals(p.Value, asset)).Select(p => p.Key).ToList()) cache.Remove(key);
        }

        /// <summary>
        /// The whole cache is cleared whether or not anything still uses the assets, while Unity
        /// frees only assets with no remaining references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            cache.Clear();
            return new AsyncOperation(null).Begin();
        }
    }
}
