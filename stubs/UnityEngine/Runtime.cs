// Stand-in for the game engine's runtime services (Time, Input, Debug, Application, Screen): not the engine,
// only the members the game, the example and the tests call. The host sets input, screen and platform.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeScale = 1f;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;

		public Touch(int fingerId, Vector2 position, TouchPhase phase)
		{
			this.fingerId = fingerId;
			this.position = position;
			this.phase = phase;
		}
	}

	public enum KeyCode { None, Escape, UpArrow, DownArrow, RightArrow, LeftArrow }

	public static class Input
	{
		public static int touchCount { get { return Engine.touches.Count; } }
		public static Touch GetTouch(int index) { return Engine.touches[index]; }
		/// <summary>True while the key is held, and on the frame it goes down.</summary>
		public static bool GetKey(KeyCode key) { return Engine.keysHeld.Contains(key) || Engine.keysDown.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Print(message == null ? "Null" : message.ToString()); }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.Android;

		/// <summary>Loads the level at the start of the next frame.</summary>
		public static void LoadLevel(int index) { Engine.RequestLoad(index); }

		/// <summary>Prints that the game quit; the host's run ends.</summary>
		public static void Quit()
		{
			Engine.Print("the game quit");
			Engine.quit = true;
		}
	}

	public static class Screen
	{
		public static int width = 960;
		public static int height = 640;
	}
}
