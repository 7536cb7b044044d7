using System;
using System.IO;
using UnityEngine;
using Xunit;

// Engine state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example host does, in a fresh data folder, and drives it.</summary>
static class Play
{
	public static string Start(string data = null, string server = null, bool paced = false)
	{
		data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		EngineHost.Paced = paced;
		NetManager._ServerDisconnect();
		Program.Start(data, server);
		return data;
	}

	/// <summary>Starts the game and runs frames until the title has loaded and the loading screen is gone.</summary>
	public static string ToTitle(string data = null, string server = null, bool paced = false)
	{
		data = Start(data, server, paced);
		EngineHost.RunFrames(3);
		return data;
	}

	public static void Frames(int n) { EngineHost.RunFrames(n); }
	public static void Seconds(float s) { EngineHost.RunSeconds(s); }
	public static void Press(string key) { Program.Command(new[] { "press", key }); }
	public static void Click(string name) { Assert.True(Program.Click(name), "no active object " + name); }
	public static string Screen() { return Program.Screen(); }

	/// <summary>Runs frames until the scene is loaded and the loading screen has finished.</summary>
	public static void UntilLoaded(string scene)
	{
		for (int i = 0; i < 20 && (EngineHost.SceneName != scene || CLodingUIManager.m_LodingProcess != null); ++i) EngineHost.RunFrame();
		Assert.Equal(scene, EngineHost.SceneName);
	}

	/// <summary>What the stand-in activity and the game print while the action runs.</summary>
	public static string Output(Action action)
	{
		TextWriter old = Console.Out;
		StringWriter sw = new StringWriter();
		Console.SetOut(sw);
		try { action(); }
		finally { Console.SetOut(old); }
		return sw.ToString();
	}

	public static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
}
