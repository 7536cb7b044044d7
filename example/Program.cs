using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The example host: plays the engine's part for the game's scripts. It starts at LodingScene and reads commands
/// from standard input, one a line (see README.md).
/// </summary>
static class Program
{
	static int Main(string[] args)
	{
		string data = "save", server = null;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--data") data = args[i + 1];
			else if (args[i] == "--server") server = args[i + 1];
		}
		Start(data, server);

		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			if (line == "quit") break;
			try
			{
				Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("? " + line + " (" + e.Message + ")");
			}
		}
		EngineHost.Shutdown();
		Console.WriteLine("quit");
		return 0;
	}

	/// <summary>Builds the first scene; --server points NetManager's addresses at HOST once its Awake has filled them.</summary>
	public static void Start(string data, string server)
	{
		Directory.CreateDirectory(data);
		Application.persistentDataPath = Path.GetFullPath(data);
		Scenes.Register();
		EngineHost.LoadFirstScene("LodingScene");
		if (server != null)
		{
			for (int i = 0; i < NetManager.m_szIPAddress.Length; ++i) NetManager.m_szIPAddress[i] = server;
		}
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static void Command(string[] w)
	{
		switch (w[0])
		{
			case "frames": EngineHost.RunFrames(int.Parse(w[1])); break;
			case "wait": EngineHost.RunSeconds(F(w[1])); break;
			case "key": EngineHost.SetKey(Key(w[1]), w[2] == "down"); break;
			case "press":
				EngineHost.SetKey(Key(w[1]), true);
				EngineHost.RunFrame();
				EngineHost.SetKey(Key(w[1]), false);
				EngineHost.RunFrames(2);
				break;
			case "click": Click(w[1]); break;
			case "drag":
				Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4])), w.Length > 5 ? int.Parse(w[5]) : 10);
				break;
			case "type": EngineHost.Type(string.Join(" ", w, 1, w.Length - 1).Replace("\\b", "\b")); break;
			case "screen": Console.Write(Screen()); break;
			case "where":
				for (int i = 1; i < w.Length; ++i)
				{
					GameObject go = GameObject.Find(w[i]);
					Console.WriteLine(w[i] + " " + (go != null ? go.transform.position.ToString() : "not found"));
				}
				break;
			default: Console.WriteLine("? " + string.Join(" ", w)); break;
		}
	}

	static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name); }

	/// <summary>Presses the pointer on the centre of the active object, then releases it on the next frame (and lets one more frame run, as after every input command).</summary>
	public static bool Click(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
		{
			Console.WriteLine("? no active object " + name);
			return false;
		}
		Vector3 p = go.transform.position;
		Vector2 centre = new Vector2(p.x * UnityEngine.Screen.width, p.y * UnityEngine.Screen.height);
		EngineHost.SetPointer(centre, true);
		EngineHost.RunFrame();
		EngineHost.SetPointer(centre, false);
		EngineHost.RunFrames(2);
		return true;
	}

	public static void Drag(Vector2 from, Vector2 to, int frames)
	{
		EngineHost.SetPointer(from, true);
		EngineHost.RunFrame();
		for (int i = 1; i <= frames; ++i)
		{
			EngineHost.SetPointer(from + (to - from) * ((float)i / frames), true);
			EngineHost.RunFrame();
		}
		EngineHost.SetPointer(to, false);
		EngineHost.RunFrames(2);
	}

	/// <summary>The scene's name, every active GUIText and GUITexture not faded out (alpha 0), and the sounds playing.</summary>
	public static string Screen()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.AppendLine("scene " + EngineHost.SceneName);
		foreach (GameObject go in EngineHost.Objects)
		{
			if (!go.active) continue;
			GUIText text = go.guiText;
			if (text != null && text.enabled) sb.AppendLine("  text " + go.name + ": " + text.text);
			GUITexture tex = go.guiTexture;
			if (tex != null && tex.enabled && tex.color.a > 0f) sb.AppendLine("  texture " + go.name + ": " + (tex.texture != null ? tex.texture.name : "-"));
			AudioSource source = go.GetComponent<AudioSource>();
			if (source != null && source.isPlaying) sb.AppendLine("  sound " + source.clip.name + (source.volume > 0f ? "" : " (muted)"));
		}
		return sb.ToString();
	}
}
