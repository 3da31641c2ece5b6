// Stand-in for the Unity engine: Resources, TextAsset, ScriptableObject, Texture(2D) and AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();
		// The file each look-up found, so a repeated Load does not list the folder again.
		static readonly Dictionary<(string, string, Type), string> sFound = new Dictionary<(string, string, Type), string>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			var key = (Player.ResourcesPath, path, type);
			if (sFound.TryGetValue(key, out string file)) return Read(file, type);
			string dir = Path.Combine(Player.ResourcesPath, Path.GetDirectoryName(path) ?? ""), name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			string[] files = Directory.GetFiles(dir);
			// A prefab comes first, as untyped loads are mostly "as GameObject".
			Array.Sort(files, (a, b) => a.EndsWith(".prefab") != b.EndsWith(".prefab") ? (a.EndsWith(".prefab") ? -1 : 1) : string.CompareOrdinal(a, b));
			foreach (StringComparison cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
				foreach (string f in files)
					if (string.Equals(Path.GetFileNameWithoutExtension(f), name, cmp) && AssetReader.Fits(f, type))
						return Read(sFound[key] = f, type);
			return null;
		}
		static Object Read(string file, Type type) { return AssetReader.Get(sCache, file, () => File.ReadAllBytes(file), type, null); }
		/// <summary>
		/// An empty body: nothing is unloaded and nothing is returned, where Unity frees the assets
		/// nothing references and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
		internal static void ResetState() { sCache.Clear(); sFound.Clear(); }
	}

	public class TextAsset : Object
	{
		internal byte[] mBytes = new byte[0];
		public byte[] bytes { get { return mBytes; } }
		public string text { get { return Decode(mBytes); } }
		internal static string Decode(byte[] data) { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); }
		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Call(so, "Awake");
			Call(so, "OnEnable");
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		internal static void Call(object o, string method)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
				if (t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) is MethodInfo m)
				{ m.Invoke(o, null); return; }
		}
	}

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		// Reads the size from a PNG header; the pixels themselves are not kept.
		public bool LoadImage(byte[] data)
		{
			// Only PNG data is accepted, since the first two bytes must match the PNG signature;
			// Unity's LoadImage also decodes JPG data.
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P') return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	public class AssetBundle : Object
	{
		static readonly List<AssetBundle> sLoaded = new List<AssetBundle>();
		readonly Dictionary<string, byte[]> mFiles = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Object> mCache = new Dictionary<string, Object>();

		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
			AssetBundle b = LoadFromMemory(File.ReadAllBytes(path));
			if (b != null) b.name = Path.GetFileName(path);
			return b;
		}

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			var b = new AssetBundle();
			try
			{
				// The bundle bytes are read as a zip archive of asset files, while Unity's
				// LoadFromMemory expects data in its own AssetBundle format.
				using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
					foreach (ZipArchiveEntry e in zip.Entries)
						if (e.Length > 0 || !e.FullName.EndsWith("/"))
						{
							var ms = new MemoryStream();
							using (Stream s = e.Open()) s.CopyTo(ms);
							b.mFiles[e.FullName.Replace('\\', '/')] = ms.ToArray();
						}
			}
			catch (InvalidDataException) { Debug.LogError("Failed to decompress data for the AssetBundle"); return null; }
			sLoaded.Add(b);
			return b;
		}

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
		// By full path inside the zip ("Prefabs/X.prefab"), without the extension, or by file name alone.
		public Object LoadAsset(string name, Type type)
		{
			if (mDestroyed || string.IsNullOrEmpty(name)) return null;
			string file = null;
			foreach (string f in mFiles.Keys)
				if (AssetReader.Fits(f, type) && (Same(f, name) || Same(Path.ChangeExtension(f, null), name) || Same(Path.GetFileName(f), name)
					|| Same(Path.GetFileNameWithoutExtension(f), name)) && (file == null || Same(f, name))) file = f;
			return file == null ? null : AssetReader.Get(mCache, file, () => mFiles[file], type, this);
		}
		static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object o in mCache.Values) if (o != null) o.mDestroyed = true;
			mCache.Clear();
			mFiles.Clear();
			mDestroyed = true;
			sLoaded.Remove(this);
		}

		internal static void ResetState()
		{
			foreach (AssetBundle b in sLoaded.ToArray()) b.Unload(false);
		}
	}
}
