// Stand-in for Unity's Resources, ScriptableObject and TextAsset. Data comes from the Resources
// folder beside the program (src/Resources, copied to the output): a ScriptableObject asset is
// JSON of its serialized fields, a TextAsset is a text file. A component type is a prefab made
// from an asset; art (sprites, textures, materials, meshes, sounds, models) is a blank
// placeholder named after its path (a model: a GameObject with a MeshFilter and a MeshRenderer).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			return so;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; }
	}

	public static class Resources
	{
		private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static string Root { get { return Path.Combine(System.AppContext.BaseDirectory, "Resources"); } }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			Object found;
			if (cache.TryGetValue(key, out found) && !found.destroyed) return found;
			found = LoadUncached(path, type);
			if (found != null) cache[key] = found;
			return found;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new T[0];
			return Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => Path.GetRelativePath(Root, f).Replace('\\', '/'))
				.Select(rel => Load<T>(rel.Substring(0, rel.Length - ".json".Length)))
				.Where(a => a != null).ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

		public static void UnloadAsset(Object assetToUnload) { }

		private static Object LoadUncached(string path, Type type)
		{
			string name = path.TrimEnd('/').Split('/').Last();
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				string file = Path.Combine(Root, path + ".json");
				if (!File.Exists(file)) return null;
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
				SerializedFields.FillData(so);
				so.name = name;
				return so;
			}
			if (type == typeof(TextAsset))
			{
				string file = new[] { ".json", ".txt", ".bytes" }.Select(ext => Path.Combine(Root, path + ext)).FirstOrDefault(File.Exists);
				return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = name };
			}
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
			{
				GameObject prefab = null;
				Engine.Build(() =>
				{
					prefab = new GameObject(name);
					// A GameObject or a renderer loaded from Resources is a model: its mesh and renderer.
					if (type == typeof(GameObject) || typeof(Renderer).IsAssignableFrom(type))
					{
						prefab.AddComponent<MeshFilter>();
						prefab.AddComponent<MeshRenderer>();
					}
					if (type != typeof(GameObject) && prefab.GetComponent(type) == null) prefab.AddComponent(type);
				}, true);
				return type == typeof(GameObject) ? (Object)prefab : prefab.GetComponent(type);
			}
			return Placeholder(type, name);
		}

		/// <summary>A blank stand-in for art that the project does not hold.</summary>
		internal static Object Placeholder(Type type, string name)
		{
			var art = (Object)Activator.CreateInstance(type, true);
			art.name = name;
			return art;
		}

		internal static void Reset() { cache.Clear(); }
	}
}
