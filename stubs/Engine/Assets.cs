// Stand-in of the Unity engine (not Unity): assets, Resources, PlayerPrefs and asset bundles.
// Resources are the files under `Resources/` next to the assemblies; PlayerPrefs is a JSON file in
// persistentDataPath; an asset bundle is a zip whose entries become assets, but for a scene entry
// "<scene>.unity" reading "Script.field = asset", built when that scene loads.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Reads the size of a PNG; false (and the size kept) when the bytes are no PNG.</summary>
        public bool LoadImage(byte[] data)
        {
            // This stub reads only the width and height from a PNG header, and JPG data returns
            // false and leaves the texture 0 by 0. Unity decodes both formats into pixels and
            // resizes the texture.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }

        /// <summary>A clip from a WAV file's header (length from its data size); other formats get length 0.</summary>
        internal static AudioClip FromBytes(string name, byte[] data)
        {
            var clip = new AudioClip { name = name };
            if (data.Length >= 44 && Encoding.ASCII.GetString(data, 0, 4) == "RIFF")
            {
                int bytesPerSecond = BitConverter.ToInt32(data, 28);
                int dataSize = BitConverter.ToInt32(data, 40);
                clip.length = bytesPerSecond > 0 ? (float)dataSize / bytesPerSecond : 0f;
            }
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        float startedAt;
        float offset;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>Playback position: advances with Time.time while playing; settable to seek.</summary>
        public float time
        {
            get { return isPlaying ? offset + Time.time - startedAt : offset; }
            set
            {
                offset = value;
                startedAt = Time.time;
            }
        }

        public void Play()
        {
            if (!isPlaying) startedAt = Time.time;
            isPlaying = true;
        }

        public void Pause()
        {
            offset = time;
            isPlaying = false;
        }

        public void Stop()
        {
            offset = 0f;
            isPlaying = false;
        }
    }

    public static class Resources
    {
        static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string wanted = Path.GetFileName(path);
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .Where(f => Path.GetFileNameWithoutExtension(f) == wanted)
                .Select(FromFile).OfType<T>().FirstOrDefault();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(FromFile).OfType<T>().ToArray();
        }

        public static void UnloadAsset(Object asset)
        {
            if (asset != null) asset.destroyed = true;
        }

        static Object FromFile(string file)
        {
            return FromBytes(Path.GetFileName(file), File.ReadAllBytes(file));
        }

        internal static Object FromBytes(string fileName, byte[] data)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".png":
                case ".jpg":
                    var texture = new Texture2D(0, 0) { name = name };
                    texture.LoadImage(data);
                    return texture;
                case ".wav":
                case ".ogg":
                case ".mp3":
                    return AudioClip.FromBytes(name, data);
                default:
                    return new TextAsset(data) { name = name };
            }
        }
    }

    public sealed class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly List<Object> assets;
        readonly Dictionary<string, string> scenes;

        AssetBundle(List<Object> assets, Dictionary<string, string> scenes)
        {
            this.assets = assets;
            this.scenes = scenes;
        }

        /// <summary>Null when the bytes are no zip.</summary>
        internal static AssetBundle FromZip(byte[] data)
        {
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                {
                    var assets = new List<Object>();
                    var scenes = new Dictionary<string, string>();
                    foreach (var entry in zip.Entries.Where(e => e.Length > 0 || !e.FullName.EndsWith("/")))
                    {
                        var buffer = new MemoryStream();
                        using (var s = entry.Open()) s.CopyTo(buffer);
                        if (Path.GetExtension(entry.Name) == ".unity") scenes[Path.GetFileNameWithoutExtension(entry.Name)] = Encoding.UTF8.GetString(buffer.ToArray());
                        else assets.Add(Resources.FromBytes(entry.Name, buffer.ToArray()));
                    }
                    var bundle = new AssetBundle(assets, scenes);
                    loaded.Add(bundle);
                    return bundle;
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        public Object[] LoadAll()
        {
            return assets.Where(a => !a.destroyed).ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (var a in assets) a.destroyed = true;
            }
            destroyed = true;
            loaded.Remove(this);
        }

        /// <summary>Builds the scene of that name that a loaded bundle holds: one object of that name with
        /// the script, its field set to the bundle's asset. Nothing when no loaded bundle holds it.</summary>
        internal static void BuildScene(string name)
        {
            var bundle = loaded.LastOrDefault(b => b.scenes.ContainsKey(name));
            if (bundle == null) return;
            string[] parts = bundle.scenes[name].Split('.', '=').Select(p => p.Trim()).ToArray();
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(parts[0])).First(t => t != null);
            var go = new GameObject(name);
            go.SetActive(false);
            type.GetField(parts[1]).SetValue(go.AddComponent(type), bundle.assets.First(a => a.name == parts[2]));
            go.SetActive(true);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                string file = FilePath;
                if (values == null || loadedFrom != file)
                {
                    loadedFrom = file;
                    values = File.Exists(file)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file))
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, (long)value);
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }

        /// <summary>
        /// Each Set and each DeleteKey writes the whole file at once in this stub, while Unity
        /// keeps changes in memory until Save or a normal quit.
        /// </summary>
        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }
    }
}
