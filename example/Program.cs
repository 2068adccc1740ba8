// The start: plays the host's part. It builds the objects of the two engine scenes (the boot camera with
// Boot, then the scene Boot loads: the camera with MainLoop and the TouchPad camera), runs the player loop
// frame by frame until MAX_FRAMES or the game quits, then prints a dump of the live objects.
// Usage: example <settings file>; the file holds NAME=VALUE lines that become environment settings.
using System;
using System.Globalization;
using System.IO;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

static class Program
{
	[DllImport("libc")]
	static extern int setenv(string name, string value, int overwrite);

	static int Main(string[] args)
	{
		if (args.Length > 0)
			LoadSettings(args[0]);
		Player.SceneLoader = name => { if (name == "boot") BootScene(); else MainScene(); };
		Player.OnScriptEvent = e => {
			if (e[0] == "dump")
				Dump();
			else if (e[0] == "collision")
				DebugDispColl.DispOnOff();
		};

		int frames = int.Parse(Environment.GetEnvironmentVariable("MAX_FRAMES") ?? "600");
		Player.LoadLevel("boot");
		while (Player.frameCount < frames && !Player.quit) {
			// The core keeps pointers to the buffers the game hands it, so the collector must not move
			// them. The game's own collection (Cleaner) hands them over again before the core reads them.
			if (GCSettings.LatencyMode != GCLatencyMode.NoGCRegion)
				GC.TryStartNoGCRegion(240L << 20);
			Player.Frame();
		}
		Dump();
		return 0;
	}

	// Relative paths in the settings are taken from the settings file's folder.
	static void LoadSettings(string file)
	{
		string dir = Path.GetDirectoryName(Path.GetFullPath(file));
		foreach (string raw in File.ReadAllLines(file)) {
			string line = raw.Trim();
			int eq = line.IndexOf('=');
			if (line.StartsWith("#") || eq <= 0)
				continue;
			string name = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
			if (value.StartsWith("./") || value.StartsWith("../"))
				value = Path.GetFullPath(Path.Combine(dir, value));
			Environment.SetEnvironmentVariable(name, value);
			setenv(name, value, 1);
		}
	}

	static T Load<T>(string path) where T : Object
	{
		T asset = Resources.Load(path, typeof(T)) as T;
		if (asset == null)
			throw new FileNotFoundException("Resources/" + path);
		return asset;
	}

	// Inspector fields are set before the object wakes, as the engine does when it loads a scene.
	static T Inactive<T>(string name, out GameObject obj) where T : Component
	{
		obj = new GameObject(name);
		obj.SetActive(false);
		return obj.AddComponent<T>();
	}

	static void BootScene()
	{
		GameObject cam;
		Boot boot = Inactive<Boot>("Boot Camera", out cam);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>().orthographic = true;
		boot.m_logoTexture = new Texture[] { Load<Texture>("boot/logo0"), Load<Texture>("boot/logo1") };
		boot.m_logoShader = Shader.Find("Unlit/Transparent");
		boot.m_obbMenuParts = Load<TextAsset>("boot/obbMenuParts");
		// One font for each language (GetLangages.Lang order); the blank placeholder serves all five.
		Font obbFont = Load<Font>("boot/obbFont");
		boot.m_obbFont = new Font[] { obbFont, obbFont, obbFont, obbFont, obbFont };
		boot.m_obbMat = new Material[] { new Material(Shader.Find("Custom/ObbFont")), new Material(Shader.Find("Custom/ObbParts")) };
		boot.m_obbmsg = Load<TextAsset>("boot/obbmsg");
		boot.m_quitmsg = Load<TextAsset>("boot/quitmsg");
		cam.SetActive(true);
	}

	static void MainScene()
	{
		GameObject main = new GameObject("Main Camera");
		main.tag = "MainCamera";
		main.AddComponent<Camera>();
		main.AddComponent<MainLoop>();

		GameObject pad;
		TouchPad touchPad = Inactive<TouchPad>("TouchPad Camera", out pad);
		Camera padCamera = pad.AddComponent<Camera>();
		padCamera.orthographic = true;
		padCamera.depth = 1;
		padCamera.clearFlags = CameraClearFlags.Depth;
		pad.transform.position = new Vector3(0, 200, 0);
		pad.transform.rotation = Quaternion.Euler(90, 0, 0);
		touchPad.m_siColDebug = Part("ColDebug", pad.transform).AddComponent<BoxCollider>();
		touchPad.m_siColMove = Part("ColMove", pad.transform).AddComponent<SphereCollider>();
		touchPad.m_siMovePad = Part("MovePad", touchPad.m_siColMove.transform).transform;
		touchPad.m_siMoveCurNormal = Part("MoveCurNormal", touchPad.m_siMovePad).renderer;
		touchPad.m_siMoveCurBS = Part("MoveCurBS", touchPad.m_siMovePad).transform;
		touchPad.m_siMoveCurLight = Part("MoveCurLight", touchPad.m_siMovePad).renderer;
		touchPad.m_siMoveDirs = Part("MoveDirs", touchPad.m_siColMove.transform).transform;
		touchPad.m_siMoveDirLight = Part("MoveDirLight", touchPad.m_siMoveDirs).renderer;
		touchPad.m_siMoveDirNormal = Part("MoveDirNormal", touchPad.m_siMoveDirs).renderer;
		pad.SetActive(true);
	}

	// A flat picture of the touch pad's art, lying in the pad camera's view.
	static GameObject Part(string name, Transform parent)
	{
		GameObject o = GameObject.CreatePrimitive(PrimitiveType.Quad);
		Object.DestroyImmediate(o.GetComponent<MeshCollider>());
		o.name = name;
		o.transform.parent = parent;
		o.transform.localPosition = Vector3.zero;
		o.transform.localRotation = Quaternion.identity;
		o.renderer.sharedMaterial = new Material(Shader.Find("Custom/TouchPad"));
		return o;
	}

	static void Dump()
	{
		Console.WriteLine("dump: frame " + Player.frameCount);
		foreach (GameObject o in Player.Objects)
			if ((object)o.transform.parent == null)
				Dump(o.transform, string.Empty);
	}

	static void Dump(Transform t, string path)
	{
		GameObject o = t.gameObject;
		path += "/" + o.name;
		StringBuilder sb = new StringBuilder("obj " + path);
		sb.Append(o.activeInHierarchy ? " on" : " off");
		Vector3 p = t.position;
		sb.AppendFormat(CultureInfo.InvariantCulture, " pos=({0:0.##},{1:0.##},{2:0.##})", p.x, p.y, p.z);
		Renderer r = o.renderer;
		if (r != null) {
			sb.Append(r.enabled ? " drawn" : " hidden");
			Material m = r.sharedMaterial;
			if (m != null) {
				Color c = m.color;
				sb.AppendFormat(CultureInfo.InvariantCulture, " color=({0:0.##},{1:0.##},{2:0.##},{3:0.##})", c.r, c.g, c.b, c.a);
				if (m.mainTexture != null)
					sb.AppendFormat(" tex={0}[{1}x{2}]", m.mainTexture.name, m.mainTexture.width, m.mainTexture.height);
			}
		}
		TextMesh text = o.GetComponent<TextMesh>();
		if (text != null)
			sb.Append(" text=\"" + text.text.Replace("\n", "\\n") + "\"");
		Console.WriteLine(sb);
		foreach (Transform c in t)
			Dump(c, path);
	}
}
