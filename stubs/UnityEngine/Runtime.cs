// Stand-in for Unity's runtime services: time, screen, input from an input script, application paths and
// settings, PlayerPrefs in a file, logging, the activity indicator. Settings are environment variables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 0.3333333f;
		internal static double s_time;
	}

	public static class Screen
	{
		public static int width { get { return Setting.Int("SCREEN_WIDTH", 480); } }
		public static int height { get { return Setting.Int("SCREEN_HEIGHT", 854); } }
		public static bool fullScreen;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public enum KeyCode { Escape = 27 }

	// Reads the input script: one event a line, "<frame> <event> [args]", '#' starts a comment. It plays the
	// touch and key events (down x y, move x y, up, key <KeyCode>) and hands the others to the player.
	public static class Input
	{
		static Dictionary<int, List<string[]>> s_script;
		static readonly List<string[]> s_rest = new List<string[]>();
		static readonly List<KeyCode> s_keys = new List<KeyCode>();
		static Touch s_touch;
		static bool s_touching, s_releasing;

		public static int touchCount { get { return s_touching || s_releasing ? 1 : 0; } }
		public static Touch[] touches { get { return touchCount > 0 ? new Touch[] { s_touch } : new Touch[0]; } }
		public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key); }

		internal static List<string[]> BeginFrame(int frame)
		{
			if (s_script == null)
				s_script = Load(Setting.Get("INPUT_SCRIPT", null));
			s_keys.Clear();
			if (s_releasing) {
				s_releasing = false;
				s_touching = false;
			}
			s_touch.deltaPosition = Vector2.zero;
			s_touch.deltaTime = Time.deltaTime;
			if (s_touching)
				s_touch.phase = TouchPhase.Stationary;
			s_rest.Clear();
			List<string[]> events;
			if (!s_script.TryGetValue(frame, out events))
				return s_rest;
			foreach (string[] e in events) {
				switch (e[0]) {
				case "down":
					s_touching = true;
					s_touch.fingerId = 0;
					s_touch.tapCount = 1;
					s_touch.phase = TouchPhase.Began;
					s_touch.position = new Vector2(float.Parse(e[1], CultureInfo.InvariantCulture), float.Parse(e[2], CultureInfo.InvariantCulture));
					break;
				case "move":
					Vector2 p = new Vector2(float.Parse(e[1], CultureInfo.InvariantCulture), float.Parse(e[2], CultureInfo.InvariantCulture));
					s_touch.deltaPosition = p - s_touch.position;
					s_touch.position = p;
					s_touch.phase = TouchPhase.Moved;
					break;
				case "up":
					s_touch.phase = TouchPhase.Ended;
					s_releasing = true;
					break;
				case "key":
					s_keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), e[1]));
					break;
				default:
					s_rest.Add(e);
					break;
				}
			}
			return s_rest;
		}

		static Dictionary<int, List<string[]>> Load(string path)
		{
			Dictionary<int, List<string[]>> script = new Dictionary<int, List<string[]>>();
			if (string.IsNullOrEmpty(path))
				return script;
			foreach (string raw in File.ReadAllLines(path)) {
				int c = raw.IndexOf('#');
				string[] w = (c >= 0 ? raw.Substring(0, c) : raw).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length < 2)
					continue;
				int frame = int.Parse(w[0]);
				if (!script.ContainsKey(frame))
					script[frame] = new List<string[]>();
				script[frame].Add(w[1..]);
			}
			return script;
		}
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string dataPath { get { return Setting.Get("DATA_PATH", string.Empty); } }
		public static string persistentDataPath { get { return Setting.Get("PERSISTENT_DATA_PATH", string.Empty); } }
		// Android's form; the game cuts the apk path out of it.
		public static string streamingAssetsPath { get { return "jar:file://" + Setting.Get("APK_PATH", string.Empty) + "!/assets"; } }
		public static NetworkReachability internetReachability {
			get { return (NetworkReachability)Enum.Parse(typeof(NetworkReachability), Setting.Get("INTERNET_REACHABILITY", "ReachableViaLocalAreaNetwork")); }
		}
		public static void LoadLevel(string name) { Player.s_levelToLoad = name; }
		public static void Quit() { Debug.Log("Application.Quit"); Player.quit = true; }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_prefs;

		static string FilePath { get { return Setting.Get("PLAYER_PREFS", Path.Combine(Application.persistentDataPath, "playerprefs.txt")); } }
		static Dictionary<string, string> Prefs {
			get {
				if (s_prefs == null) {
					s_prefs = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath)) {
							int tab = line.IndexOf('\t');
							if (tab > 0)
								s_prefs[line.Substring(0, tab)] = line.Substring(tab + 1);
						}
				}
				return s_prefs;
			}
		}
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); }
		public static void SetInt(string key, int value) { Prefs[key] = value.ToString(); }
		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in Prefs)
				lines.Add(kv.Key + "\t" + kv.Value);
			File.WriteAllLines(FilePath, lines);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine("log: " + message); }
		public static void LogError(object message) { Console.WriteLine("error: " + message); }
		public static void Break() { }
	}

	public enum AndroidActivityIndicatorStyle { Large = 0 }

	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}

	static class Setting
	{
		internal static string Get(string name, string fallback)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? fallback : v;
		}
		internal static int Int(string name, int fallback) { return int.Parse(Get(name, fallback.ToString())); }
	}
}
