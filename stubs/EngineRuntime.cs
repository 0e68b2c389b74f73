// Stand-in for the Unity engine: runtime services set by the host (Time, Screen, Application, Input,
// TouchScreenKeyboard), PlayerPrefs kept in a JSON file under Application.persistentDataPath, Debug
// writing to stderr, and the few settings classes the scripts touch (QualitySettings, LayerMask, Gizmos).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale = 1f;
		public static int frameCount { get; internal set; }
		/// <summary>When above zero, every frame advances game time by exactly 1/captureFramerate.</summary>
		public static int captureFramerate;
		public static float fixedDeltaTime = 0.02f;
	}

	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
		public static float dpi { get; internal set; }
		public static bool fullScreen = true;
		static Screen() { width = 750; height = 1334; dpi = 326; }
		/// <summary>As on a device: the rendering resolution changes to the one asked.</summary>
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) {
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public static class Application
	{
		internal static string s_PersistentDataPath;
		public static bool isEditor { get; internal set; }
		public static bool isPlaying { get { return true; } }
		/// <summary>The device the game runs as: Android, or the Linux editor when the host sets isEditor.</summary>
		public static RuntimePlatform platform { get { return isEditor ? RuntimePlatform.LinuxEditor : RuntimePlatform.Android; } }
		public static int targetFrameRate = -1;
		public static bool runInBackground;
		public static string persistentDataPath { get { EnsureDataPath(); return s_PersistentDataPath; } }
		/// <summary>Until the host sets one, a fresh folder for this process under the temp folder.</summary>
		internal static void EnsureDataPath() {
			if (s_PersistentDataPath == null) EngineHost.persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-data-" + Environment.ProcessId);
		}
		/// <summary>The game's own data folder: "Assets" under persistentDataPath.</summary>
		public static string dataPath { get { return Path.Combine(persistentDataPath, "Assets"); } }
		public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); }
		/// <summary>The app ends once this frame is over: the host notes it (EngineHost.QuitRequested) and stops.</summary>
		public static void Quit() { EngineHost.QuitRequested = true; }
		/// <summary>Nothing is rendered, so the capture is a blank screen-sized PNG written to filename.</summary>
		public static void CaptureScreenshot(string filename, int superSize) {
			int s = Math.Max(1, superSize);
			var tex = new Texture2D(Screen.width * s, Screen.height * s, TextureFormat.RGB24, false);
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
			string dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllBytes(path, tex.EncodeToPNG());
		}
		public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13 }

	/// <summary>What the host set for this frame. Touch 0 also drives the mouse, as on a device.</summary>
	public static class Input
	{
		internal static Touch[] s_Touches = new Touch[0];
		internal static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		internal static bool s_MouseDown, s_MouseHeld, s_MouseUp;
		internal static Vector3 s_MousePosition;

		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
		public static int touchCount { get { return s_Touches.Length; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
		public static bool GetMouseButton(int button) { return button == 0 && s_MouseHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_MouseUp; }
		public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }
	}

	public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

	/// <summary>The on-screen keyboard: open until the host finishes it with EngineHost.FinishKeyboard.</summary>
	public class TouchScreenKeyboard
	{
		public enum Status { Visible = 0, Done = 1, Canceled = 2, LostFocus = 3 }

		public string text { get; set; }
		public Status status { get; internal set; }
		public bool done { get { return status != Status.Visible; } }
		TouchScreenKeyboard(string text) { this.text = text; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert) {
			return EngineHost.s_Keyboard = new TouchScreenKeyboard(text);
		}
	}

	/// <summary>
	/// Key/value prefs written through to persistentDataPath/PlayerPrefs.json on every change, so they
	/// survive a restart. Reading a key as another type gives the default, as in Unity.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values = new Dictionary<string, object>();
		// The prefs of persistentDataPath, loaded when the path is first set.
		static Dictionary<string, object> Values {
			get { Application.EnsureDataPath(); return s_Values; }
		}
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Load() {
			s_Values = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
			foreach (KeyValuePair<string, JToken> kv in JsonConvert.DeserializeObject<JObject>(File.ReadAllText(FilePath), settings)) {
				JToken v = kv.Value;
				if (v.Type == JTokenType.Integer) s_Values[kv.Key] = (int)v;
				else s_Values[kv.Key] = (string)v;
			}
		}
		static void Set(string key, object value) {
			object old;
			if (Values.TryGetValue(key, out old) && old.Equals(value)) return;
			Values[key] = value;
			Save();
		}
		public static void Save() {
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}

	public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }

	public static class QualitySettings
	{
		public static int antiAliasing;
		public static ShadowResolution shadowResolution = ShadowResolution.Medium;
	}

	/// <summary>Layer numbers: Unity's built-in layers, then the project's own from 8 on.</summary>
	public struct LayerMask
	{
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "MoneyShot", "TurnPoint", "FreezeFrame" };
		public static int NameToLayer(string layerName) { return Array.IndexOf(s_Names, layerName); }
	}

	/// <summary>Editor scene-view drawing: nothing is drawn.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}
}
