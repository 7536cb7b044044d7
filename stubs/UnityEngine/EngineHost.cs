// Engine stand-in: the calls a host program makes in the engine's place (scenes, frames, input, templates, quit).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>When set, a frame lasts at least 0.02 s of wall time, as a game runs.</summary>
		public static bool Paced = true;

		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		static double s_NextFrame;

		public static void RegisterScene(string name, Action build) { Runtime.RegisterScene(name, build); }

		/// <summary>Clears every object and the engine's state, then builds the first scene and runs its Awakes.</summary>
		public static void LoadFirstScene(string name)
		{
			Runtime.Reset();
			Runtime.LoadScene(name, null);
		}

		public static string SceneName { get { return Runtime.s_SceneName; } }
		public static bool QuitRequested { get { return Runtime.s_QuitRequested; } }
		public static int ErrorCount { get { return Runtime.s_ErrorCount; } }

		/// <summary>Every live scene object in creation order.</summary>
		public static IEnumerable<GameObject> Objects { get { return Runtime.s_Objects.ToArray(); } }

		/// <summary>A template object outside the scene (as a prefab): it gets no Awake or Update until instantiated.</summary>
		public static GameObject CreateTemplate(string name)
		{
			Runtime.s_CreatingAsset = true;
			try { return new GameObject(name); }
			finally { Runtime.s_CreatingAsset = false; }
		}

		public static void RunFrame()
		{
			Runtime.RunFrame();
			if (Paced)
			{
				s_NextFrame = Math.Max(s_NextFrame + Runtime.FrameTime, s_Clock.Elapsed.TotalSeconds);
				double wait = s_NextFrame - s_Clock.Elapsed.TotalSeconds;
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
			}
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !QuitRequested; ++i) RunFrame();
		}

		public static void RunSeconds(float seconds) { RunFrames((int)Math.Round(seconds / Runtime.FrameTime)); }

		/// <summary>Ends the game: OnApplicationQuit on every behaviour.</summary>
		public static void Shutdown() { Runtime.Quit(); }

		public static void SetKey(KeyCode key, bool down)
		{
			if (down) Input.s_HostKeys.Add(key);
			else Input.s_HostKeys.Remove(key);
		}

		/// <summary>The pointer in screen pixels (y up) and whether it is pressed.</summary>
		public static void SetPointer(Vector2 position, bool pressed)
		{
			Input.s_HostPointer = position;
			Input.s_HostPressed = pressed;
		}

		/// <summary>Characters typed into the text field on the next frame.</summary>
		public static void Type(string text) { GUI.s_Typed += text; }
	}
}
