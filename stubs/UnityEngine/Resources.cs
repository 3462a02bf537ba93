// Stand-in for UnityEngine.Resources, TextAsset, AssetBundle and AssetBundleCreateRequest (Unity engine), written for this project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }

		public string text { get { return Decode(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }

		// UTF-8, without a byte order mark.
		internal static string Decode(byte[] b)
		{
			if (b == null) return "";
			int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(b, skip, b.Length - skip);
		}

		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly string[] s_TextExtensions = { ".xml", ".txt", ".json" };
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		// A TextAsset from <ResourcesRoot>/<path>.xml|.txt|.json, else the prefab named by the path's last part, else null.
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path)) return null;
			Type want = systemTypeInstance ?? typeof(Object);
			string key = path.Replace('\\', '/').ToLowerInvariant();
			if (s_Loaded.TryGetValue(key, out Object cached) && cached != null && want.IsInstanceOfType(cached)) return cached;
			Object result = null;
			if (want.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindTextFile(path);
				if (file != null)
				{
					result = new TextAsset(File.ReadAllBytes(file));
					result.name = Path.GetFileNameWithoutExtension(file);
				}
			}
			if (result == null && want.IsAssignableFrom(typeof(GameObject)))
			{
				string name = path.Replace('\\', '/');
				name = name.Substring(name.LastIndexOf('/') + 1);
				result = EngineHost.BuildPrefab(name, true);
			}
			if (result != null) s_Loaded[key] = result;
			return result;
		}

		static string FindTextFile(string path)
		{
			string root = EngineHost.ResourcesRoot ?? (EngineHost.ResourcesRoot = EngineHost.FindResourcesRoot());
			if (root == null || !Directory.Exists(root)) return null;
			string[] parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
			string dir = root;
			for (int i = 0; i < parts.Length - 1 && dir != null; i++) dir = FindEntry(Directory.GetDirectories(dir), parts[i]);
			if (dir == null) return null;
			foreach (string ext in s_TextExtensions)
			{
				string f = FindEntry(Directory.GetFiles(dir), parts[parts.Length - 1] + ext);
				if (f != null) return f;
			}
			return null;
		}

		// An entry by exact name, else by name ignoring case (Unity's paths ignore case).
		static string FindEntry(string[] entries, string name)
		{
			string loose = null;
			foreach (string e in entries)
			{
				string n = Path.GetFileName(e);
				if (n == name) return e;
				if (loose == null && string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) loose = e;
			}
			return loose;
		}

		// Every object of the type, assets and inactive ones included.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (List<GameObject> objects in new[] { EngineHost.s_Objects, EngineHost.s_Assets })
			{
				foreach (GameObject go in objects)
				{
					if (go.m_Destroyed) continue;
					if (type.IsInstanceOfType(go)) list.Add(go);
					foreach (Component c in go.m_Components)
						if (type.IsInstanceOfType(c)) list.Add(c);
				}
			}
			foreach (Object o in s_Loaded.Values)
				if (o != null && !(o is GameObject) && type.IsInstanceOfType(o)) list.Add(o);
			return list.ToArray();
		}

		/// <summary>
		/// Nothing is unloaded here, while Unity frees assets that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		internal static void ClearCache() { s_Loaded.Clear(); }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_Bundle;
		public AssetBundle assetBundle { get { return m_Bundle; } }
	}

	// A bundle is a zip: a TextAsset per .xml/.txt entry, a prefab per .prefab entry (its name is the prefab's name).
	public class AssetBundle : Object
	{
		readonly List<Object> m_Objects = new List<Object>();

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			// The bundle is read before this returns, so assetBundle is already set (null if the
			// data could not be read), while Unity loads it asynchronously over later frames.
			AssetBundleCreateRequest request = new AssetBundleCreateRequest();
			try
			{
				request.m_Bundle = Read(binary);
			}
			catch (Exception e) when (e is InvalidDataException || e is ArgumentException || e is IOException)
			{
				Debug.LogError("AssetBundle.CreateFromMemory: the data is not a bundle (" + e.Message + ")");
			}
			return request;
		}

		static AssetBundle Read(byte[] binary)
		{
			AssetBundle bundle = new AssetBundle();
			using (ZipArchive zip = new ZipArchive(new MemoryStream(binary ?? new byte[0]), ZipArchiveMode.Read))
			{
				foreach (ZipArchiveEntry entry in zip.Entries)
				{
					if (entry.Name.Length == 0) continue;
					string ext = Path.GetExtension(entry.Name).ToLowerInvariant();
					string name = Path.GetFileNameWithoutExtension(entry.Name);
					if (ext == ".xml" || ext == ".txt")
					{
						using (Stream s = entry.Open())
						using (MemoryStream m = new MemoryStream())
						{
							s.CopyTo(m);
							TextAsset text = new TextAsset(m.ToArray());
							text.name = name;
							bundle.m_Objects.Add(text);
						}
					}
					else if (ext == ".prefab")
					{
						GameObject prefab = EngineHost.BuildPrefab(name, true) ?? EngineHost.Build(name, null, true, true);
						bundle.m_Objects.Add(prefab);
					}
				}
			}
			return bundle;
		}

		public Object[] LoadAll() { return m_Objects.ToArray(); }

		/// <summary>
		/// Empty here: the bundle keeps its objects and none are destroyed, while Unity releases
		/// the bundle and, when the argument is true, destroys the objects loaded from it.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
