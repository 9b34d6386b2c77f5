// Test helper: the host's part for the game's tests (a fresh world, the example's scenes, touches by name).
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	public static readonly string Root = FindRoot();

	static string FindRoot()
	{
		string dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "examples"))) dir = Path.GetDirectoryName(dir);
		return dir;
	}

	// A fresh world, as a new run of the player: screen, scene folder, an empty save, the device.
	public static void Reset()
	{
		Host.Reset();
		Host.SetScreen(960, 640);
		Host.SceneFolder = Path.Combine(Root, "examples", "Play", "Scenes");
		Host.PrefsPath = Path.GetTempFileName();
		Host.SetDevice("com.cytera.buzz", InfoManager.APP_VERSION, 1);
	}

	public static void NoExceptions()
	{
		Assert.True(Host.Exceptions.Count == 0, string.Join("\n", Host.Exceptions));
	}
}
