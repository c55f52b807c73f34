// Stands in for the Unity engine's Resources, ScriptableObject and Texture2D.
using System;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class ScriptableObject : Object { }

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		byte[] png;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		internal Texture2D(byte[] png)
		{
			this.png = png;
			if (png.Length >= 24) // IHDR: big-endian width and height at bytes 16 and 20
			{
				width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
				height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
			}
		}
		/// <summary>
		/// Gives a copy of the loaded file's bytes, or null for a texture built from a size; Unity
		/// encodes the texture's current pixels.
		/// </summary>
		public byte[] EncodeToPNG() => png == null ? null : (byte[])png.Clone();
	}

	public static class Resources
	{
		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			if (Host.resources.TryGetValue(path, out Object found) && type.IsInstanceOfType(found)) return found;
			string file = Path.Combine(Host.ResourcesDir, path);
			Object asset = null;
			if (type.IsAssignableFrom(typeof(Texture2D)) && File.Exists(file + ".png"))
				asset = new Texture2D(File.ReadAllBytes(file + ".png"));
			else if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject) && File.Exists(file + ".json"))
				asset = (Object)JsonSerializer.Deserialize(File.ReadAllText(file + ".json"), type, new JsonSerializerOptions { IncludeFields = true });
			if (asset == null) return null;
			asset.name = Path.GetFileName(path);
			Host.resources[path] = asset;
			return asset;
		}
		/// <summary>
		/// Done at once here; Unity's unload runs asynchronously.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { progress = 1, isDone = true };
	}
}
