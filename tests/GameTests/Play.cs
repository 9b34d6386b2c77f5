// Test helper: the host's part for the game's tests (a fresh world, the example's scenes, touches by name).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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

	// The game's static fields as a new run of the player has them (read before any test ran the game).
	static readonly Dictionary<FieldInfo, object> s_Statics = typeof(InfoManager).Assembly.GetTypes()
		.Where(t => !t.IsGenericTypeDefinition)
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		.Where(f => !f.IsLiteral && !f.IsInitOnly)
		.ToDictionary(f => f, f => f.GetValue(null));

	// A fresh world, as a new run of the player: the game's statics, screen, scene folder, an empty save, the device.
	public static void Reset()
	{
		// Constants and readonly fields aren't in the table, nor are generic type definitions,
		// whose static fields can't be read or set.
		foreach (var s in s_Statics) s.Key.SetValue(null, s.Value);
		Host.Reset();
		// At 960 by 640, (480, 320) is the screen centre the tests tap.
		Host.SetScreen(960, 640);
		Host.SceneFolder = Path.Combine(Root, "examples", "Play", "Scenes");
		// A new empty file each time; tests that need a save write it before booting.
		Host.PrefsPath = Path.GetTempFileName();
		Host.SetDevice("com.cytera.buzz", InfoManager.APP_VERSION, 1);
	}

	// The menu scene booted and its intro dismissed by a tap.
	public static void Menu()
	{
		Host.LoadScene("LevelSelection");
		Host.Frames(3);
		Host.Tap("intro_logo_button");
		Host.Frames(2);
	}

	// A level started from the menu as a player does: the intro dismissed, all unlocked by the menu logo's cheat
	// (past level 1), a swipe to its episode's page, a tap on the page (the screen's centre), a tap on its castle.
	public static void StartLevel(int level, int frames = 150)
	{
		Menu();
		if (level > 1) Host.Tap("gui_menu_logo");
		// One swipe per 15 levels. Level 43: (43 - 1) / 15 = 2 swipes, then castle 42 % 15 + 1 =
		// 13. Level 54: 3 swipes, castle 9.
		for (int e = 0; e < (level - 1) / 15; e++) { Host.Drag(new Vector2(800f, 320f), new Vector2(200f, 320f)); Host.Frames(30); }
		// The centre tap opens the page's episode.
		Host.Touch(new Vector2(480f, 320f), TouchPhase.Began); Host.Frame();
		Host.Touch(new Vector2(480f, 320f), TouchPhase.Ended); Host.Frames(30);
		// The test fails here if the castle isn't there to tap.
		Assert.True(Host.Tap("gui_menucastle_" + ((level - 1) % 15 + 1)));
		Host.Frames(frames);
	}

	public static bool Shown(string name) { return GameObject.Find(name) != null; }

	public static Vector2 BuzzOnScreen() { return Host.ScreenPointOf(GameObject.FindGameObjectWithTag("Player")).Value; }

	// A drag from Buzz pulled down to y (x to the side), released; then the given frames.
	public static void Throw(float x, float y, int frames)
	{
		Vector2 from = BuzzOnScreen();
		Host.Drag(from, new Vector2(from.x + x, y));
		Host.Frames(frames);
	}

	// The ball last thrown, while it flies.
	public static Ball FlyingBall() { return UnityEngine.Object.FindObjectsOfType<Ball>().LastOrDefault(b => b.m_BallState == Ball.BallState.STATE_SHOT); }

	public static void NoExceptions()
	{
		// Every exception the host caught becomes the failure message.
		Assert.True(Host.Exceptions.Count == 0, string.Join("\n", Host.Exceptions));
	}
}
