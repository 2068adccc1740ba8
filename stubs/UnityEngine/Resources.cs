// Stand-in for Unity's Resources: assets are files under the folder the RESOURCES_PATH setting names.
// A .png gives a Texture2D sized from its header, .bytes/.txt a TextAsset, .ttf/.otf/.fontsettings a Font,
// .fbx/.prefab a model: a blank object, given by its placeholder file's lines "child <name>" (a child with a
// quad mesh and a Diffuse material with a blank texture) and "clip <name> <seconds> [loop]" (an animation
// clip; the name may hold spaces). A missing file gives null, as in Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			Object asset;
			if (!s_cache.TryGetValue(path, out asset)) {
				asset = Read(path);
				if (asset == null)
					return null;
				s_cache[path] = asset;
			}
			if (type == typeof(Transform) && asset is GameObject)
				return ((GameObject)asset).transform;
			return type.IsInstanceOfType(asset) ? asset : null;
		}
		public static void UnloadAsset(Object asset)
		{
			foreach (KeyValuePair<string, Object> kv in s_cache)
				if (ReferenceEquals(kv.Value, asset)) {
					s_cache.Remove(kv.Key);
					break;
				}
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		static Object Read(string path)
		{
			string dir = Path.Combine(Setting.Get("RESOURCES_PATH", "Resources"), Path.GetDirectoryName(path));
			if (!Directory.Exists(dir))
				return null;
			foreach (string file in Directory.GetFiles(dir)) {
				if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(path))
					continue;
				Object asset = FromFile(file);
				if (asset != null) {
					asset.name = Path.GetFileName(path);
					return asset;
				}
			}
			return null;
		}

		static Object FromFile(string file)
		{
			switch (Path.GetExtension(file).ToLowerInvariant()) {
			case ".png":
				byte[] h = File.ReadAllBytes(file);
				return new Texture2D(BigEndian(h, 16), BigEndian(h, 20));
			case ".bytes":
			case ".txt":
				return new TextAsset { m_bytes = File.ReadAllBytes(file) };
			case ".ttf":
			case ".otf":
			case ".fontsettings":
				return new Font();
			case ".fbx":
			case ".prefab":
				return Model(File.ReadAllLines(file));
			}
			return null;
		}
		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

		static GameObject Model(string[] lines)
		{
			GameObject root = new GameObject(string.Empty, true);
			foreach (string line in lines) {
				string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length > 1 && w[0] == "child") {
					GameObject child = new GameObject(w[1], true);
					child.transform.Attach(root.transform);
					child.AddComponent<MeshFilter>().sharedMesh = Mesh.Quad();
					child.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { mainTexture = new Texture2D(1, 1) };
				}
				else if (w.Length > 2 && w[0] == "clip") {
					Animation anim = root.GetComponent<Animation>() ?? root.AddComponent<Animation>();
					// The name may hold spaces ("Take 001"): it runs up to the seconds.
					bool loop = w[w.Length - 1] == "loop";
					int sec = w.Length - (loop ? 2 : 1);
					anim.m_clips.Add(new AnimationClip { name = string.Join(" ", w, 1, sec - 1), length = float.Parse(w[sec], CultureInfo.InvariantCulture), wrapMode = loop ? WrapMode.Loop : WrapMode.Once });
				}
			}
			return root;
		}
	}
}
