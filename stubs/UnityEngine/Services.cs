// Stand-in for the Unity engine: player prefs, resources, scenes, sound state, input, settings and the log.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in this process's memory, unlike Unity, which keeps PlayerPrefs between
		/// runs.
		/// </summary>
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// Stand-in only: the host registers the scene content (prefabs) that the game loads; a registered game
		// object leaves the scene and becomes an asset.
		public static void Register(string path, Object asset)
		{
			if (asset is GameObject go) go.Unregister();
			assets[path] = asset;
		}

		// Registered assets first, then the blank art shipped in the game's Resources folder.
		public static Object Load(string path)
		{
			if (assets.TryGetValue(path, out Object found)) return found;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string name = Path.GetFileName(path);
			// The file's contents are never read for a material or shader, so a material comes
			// with no shader and default colour, whereas Unity loads the real asset.
			if (File.Exists(file + ".mat")) found = new Material((Shader)null) { name = name };
			else if (File.Exists(file + ".shader")) found = new Shader(name);
			else if (File.Exists(file + ".txt")) found = new TextAsset(File.ReadAllText(file + ".txt")) { name = name };
			if (found != null) assets[path] = found;
			return found;
		}
	}

	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0; } }

		/// <summary>
		/// The channels and stream arguments are ignored, whereas Unity's clip records its channel
		/// count.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		float playStart;
		public AudioClip clip;
		public float volume = 1, pitch = 1, spatialBlend = 1;
		public bool loop, playOnAwake = true;

		/// <summary>
		/// The timing ignores pitch, unlike Unity, where pitch changes how long a clip plays.
		/// </summary>
		public bool isPlaying { get { return playing && clip != null && (loop || Time.time - playStart < clip.length); } }
		public void Play() { playing = true; playStart = Time.time; }
		public void Stop() { playing = false; }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public static class Input
	{
		// Set by the host for the device's accelerometer.
		public static Vector3 acceleration;
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		// Build index of the loaded level; the host sets it, as there are no scene files.
		public static int loadedLevel;
	}

	public static class QualitySettings
	{
		static int level;
		public static void SetQualityLevel(int index) { level = index; }
		public static int GetQualityLevel() { return level; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static Scene active;

		public static Scene GetActiveScene() { return active; }

		// There are no scene files: loading makes the named scene the active one.
		public static void LoadScene(string sceneName) { active.name = sceneName; }

		// Done on the next frame.
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation { onDone = () => LoadScene(sceneName) };
			EngineLoop.loading.Add(op);
			return op;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEvent<T0>
	{
		event UnityAction<T0> listeners;
		public void AddListener(UnityAction<T0> call) { listeners += call; }
		public void Invoke(T0 arg0) { listeners?.Invoke(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType { PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5 }

	public class PointerEventData { }

	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
	// The scripts import this namespace; none of its widgets are used.
	internal static class Namespace { }
}
