// Engine stand-in: Application, Time, Screen, Input, SystemInfo, Debug, GUI and the Android activity reached through AndroidJNI.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public enum RuntimePlatform { LinuxPlayer = 13, Android = 11 }

	public enum KeyCode { None = 0, D = 100, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Escape = 27 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Application
	{
		/// <summary>
		/// A fixed current-folder path in this stub; Unity gives a read-only, platform-specific
		/// data folder.
		/// </summary>
		public static string persistentDataPath = ".";
		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;

		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		/// <summary>The load happens at the end of the frame; progress is 0 until then and exactly 1 after.</summary>
		public static AsyncOperation LoadLevelAsync(string levelName) { return Runtime.RequestLoad(levelName); }

		/// <summary>
		/// Only sets a flag here, where Unity closes the player.
		/// </summary>
		public static void Quit() { Runtime.s_QuitRequested = true; }
	}

	public static class Time
	{
		/// <summary>
		/// Always the fixed 0.02 s frame step here, unlike Unity, where deltaTime is the measured
		/// time of the last frame.
		/// </summary>
		public static float deltaTime { get { return Runtime.FrameTime; } }
		public static float fixedDeltaTime { get { return Runtime.FrameTime; } }
		public static float time { get { return (float)Runtime.s_Time; } }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 800 by 480 size in this stub; Unity reports the actual screen or window size.
		/// </summary>
		public static int width { get { return 800; } }
		public static int height { get { return 480; } }
		public static float sleepTimeout;
	}

	public static class SystemInfo
	{
		static string s_Id;

		/// <summary>Stable for the machine: a hash of its name.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_Id == null)
				{
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
					s_Id = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return s_Id;
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		/// <summary>
		/// Besides printing, this counts the error in the runtime, which Unity's Debug.LogError
		/// does not do.
		/// </summary>
		public static void LogError(object message) { Runtime.s_ErrorCount++; Console.WriteLine("Error: " + message); }
	}

	/// <summary>Keys, one pointer (mouse button 0 and one touch) as the host set them, with edges between frames.</summary>
	public static class Input
	{
		internal static readonly HashSet<KeyCode> s_HostKeys = new HashSet<KeyCode>();
		internal static Vector2 s_HostPointer;
		internal static bool s_HostPressed;

		static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_PrevKeys = new HashSet<KeyCode>();
		static bool s_Pressed, s_PrevPressed;
		static Vector2 s_Pointer, s_PrevPointer;

		internal static void BeginFrame()
		{
			s_PrevKeys = s_Keys;
			s_Keys = new HashSet<KeyCode>(s_HostKeys);
			s_PrevPressed = s_Pressed;
			s_Pressed = s_HostPressed;
			s_PrevPointer = s_Pointer;
			s_Pointer = s_HostPointer;
		}

		internal static void Reset()
		{
			s_HostKeys.Clear();
			s_HostPressed = false;
			s_Keys = new HashSet<KeyCode>();
			s_PrevKeys = new HashSet<KeyCode>();
			s_Pressed = s_PrevPressed = false;
		}

		public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key) && !s_PrevKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !s_Keys.Contains(key) && s_PrevKeys.Contains(key); }

		/// <summary>
		/// Only button 0 exists in this stub; Unity also reports the right and middle buttons (1
		/// and 2).
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && s_Pressed; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Pressed && !s_PrevPressed; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !s_Pressed && s_PrevPressed; }

		public static Vector3 mousePosition { get { return new Vector3(s_Pointer.x, s_Pointer.y, 0f); } }

		/// <summary>
		/// The pointer doubles as a touch here, so a mouse press gives one touch, still counted on
		/// the frame after release with phase Ended; Unity reports no touches from a mouse on
		/// desktop.
		/// </summary>
		public static int touchCount { get { return s_Pressed || s_PrevPressed ? 1 : 0; } }

		public static Touch GetTouch(int index)
		{
			if (index != 0 || touchCount == 0) throw new ArgumentException("Index out of bounds.");
			Touch t = new Touch();
			t.position = s_Pointer;
			if (!s_PrevPressed) t.phase = TouchPhase.Began;
			else if (!s_Pressed) t.phase = TouchPhase.Ended;
			else t.phase = s_Pointer == s_PrevPointer ? TouchPhase.Stationary : TouchPhase.Moved;
			return t;
		}
	}

	public sealed class GUIStyle
	{
		public string name;

		public static implicit operator GUIStyle(string name)
		{
			GUIStyle style = new GUIStyle();
			style.name = name;
			return style;
		}
	}

	public static class GUI
	{
		internal static string s_Typed = string.Empty;
		static bool s_TypedUsed;

		public static GUISkin skin;
		public static Matrix4x4 matrix;
		public static int depth;

		/// <summary>Applies what was typed this frame in order ('\b' removes the last character), cut to the maximum length.</summary>
		public static string TextArea(Rect position, string text, int maxLength, GUIStyle style)
		{
			// Position and style are ignored and nothing is drawn; Unity draws the area and edits
			// it only while it has keyboard focus.
			s_TypedUsed = true;
			System.Text.StringBuilder result = new System.Text.StringBuilder(text);
			foreach (char c in s_Typed)
			{
				if (c != '\b') result.Append(c);
				else if (result.Length > 0) result.Length -= 1;
			}
			return result.Length > maxLength ? result.ToString(0, maxLength) : result.ToString();
		}

		internal static void EndFrame()
		{
			if (s_TypedUsed) s_Typed = string.Empty;
			s_TypedUsed = false;
		}
	}

	public struct jvalue
	{
		public IntPtr l;
	}

	/// <summary>
	/// A plain stand-in activity: class lookups give handles, the current activity is an instance of every class but
	/// com/unity3d/player/UnityPlayer, void calls print the method's name, GetCountry answers the country setting.
	/// </summary>
	public static class AndroidJNI
	{
		/// <summary>The country the stand-in activity reports.</summary>
		public static string country = "KR";

		const string UnityPlayer = "com/unity3d/player/UnityPlayer";
		static readonly List<string> s_Names = new List<string> { string.Empty };

		static IntPtr Handle(string name)
		{
			lock (s_Names)
			{
				int i = s_Names.IndexOf(name);
				if (i < 0) { s_Names.Add(name); i = s_Names.Count - 1; }
				return new IntPtr(i);
			}
		}

		static string NameOf(IntPtr handle)
		{
			lock (s_Names) { return s_Names[(int)handle]; }
		}

		public static int AttachCurrentThread() { return 0; }
		public static IntPtr FindClass(string name) { return Handle("class:" + name); }
		public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { return Handle("field:" + name); }
		public static IntPtr GetStaticObjectField(IntPtr clazz, IntPtr fieldID) { return Handle("object:activity"); }
		public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) { return Handle("method:" + name); }
		public static bool IsInstanceOf(IntPtr obj, IntPtr clazz) { return NameOf(obj) == "object:activity" && NameOf(clazz) != "class:" + UnityPlayer; }

		public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
		{
			Console.WriteLine("activity: " + NameOf(methodID).Substring("method:".Length));
		}

		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
		{
			return NameOf(methodID) == "method:GetCountry" ? Handle("string:" + country) : IntPtr.Zero;
		}

		public static string GetStringUTFChars(IntPtr str)
		{
			string name = NameOf(str);
			return name.StartsWith("string:") ? name.Substring("string:".Length) : null;
		}
	}
}
