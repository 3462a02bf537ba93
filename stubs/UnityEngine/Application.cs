// Stand-in for UnityEngine's player services (Application, Time, Screen, Input, Debug, Physics, LayerMask, QualitySettings, Profiler, Caching, attributes and enums), written for this project's callers.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Menu = 319,
	}

	public static class Application
	{
		// The game runs its Android paths (back key, billing, Google sign-in), as on the phone it was made for.
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static string loadedLevelName { get { return EngineHost.s_LoadedLevel; } }

		// Takes effect at the start of the next frame.
		public static void LoadLevel(string name) { EngineHost.LoadLevel(name); }

		public static void Quit() { EngineHost.QuitRequested = true; }

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}
	}

	public static class Time
	{
		public static float time { get { return EngineHost.s_Time; } }
		public static float deltaTime { get { return EngineHost.s_DeltaTime; } }
		public static float timeScale { get { return EngineHost.s_TimeScale; } set { EngineHost.s_TimeScale = value < 0f ? 0f : value; } }
	}

	public static class Screen
	{
		public static int width { get { return 960; } }
		public static int height { get { return 540; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	// No touch arrives; the pointer is where the host's last tap landed (EngineHost.PointerPosition), keys come from EngineHost.PressKey.
	public static class Input
	{
		public static Vector3 mousePosition { get { return EngineHost.PointerPosition; } }
		public static int touchCount { get { return 0; } }
		public static float GetAxis(string axisName) { return 0f; }
		public static Touch GetTouch(int index) { return new Touch(); }
		public static bool GetKeyUp(KeyCode key) { return EngineHost.s_KeysUp.Contains(key); }
	}

	public static class Debug
	{
		static bool Enabled { get { return Environment.GetEnvironmentVariable("UNITY_LOG") == "1"; } }

		// Printed to standard output only when UNITY_LOG=1.
		public static void Log(object message) { if (Enabled) Console.WriteLine(message); }

		// Errors of the engine stand-in and game exceptions go to standard error.
		public static void LogError(object message) { Console.Error.WriteLine(message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
	}

	public struct LayerMask
	{
		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		static readonly string[] s_Layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Particle", "Space", "Unit", "Effect" };

		// A fixed layer table: Unity's built-in layers and the project's own (Particle = 8, ...); -1 for other names.
		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(s_Layers, layerName);
		}
	}

	public static class Physics
	{
		// Nothing has colliders to hit.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) { return new RaycastHit[0]; }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public static class Profiler
	{
		public static int GetRuntimeMemorySize(Object o) { return 0; }
	}

	public static class Caching
	{
		public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
		public static bool CleanCache() { return true; }
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	// Honoured by AddComponent: the required component is added first.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type m_Type;
		public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
	}
}
