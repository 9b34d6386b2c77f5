// The host's part (what Unity's player does around the scripts): sets up the engine stand-in, loads the first
// scene and runs the commands read from standard input, one a line:
//   frames N | tap NAME | drag X1 Y1 X2 Y2 | key escape | collide A B | quit
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program
{
	static int Main()
	{
		Host.SetScreen(960, 640);
		Host.SceneFolder = Path.Combine(AppContext.BaseDirectory, "Scenes");
		Host.PrefsPath = Path.Combine(Directory.GetCurrentDirectory(), "player.prefs");
		Host.SetDevice("com.cytera.buzz", InfoManager.APP_VERSION, 1);
		Host.LoadScene("LevelSelection");

		string line;
		while ((line = Console.ReadLine()) != null && !Host.QuitRequested)
		{
			string[] w = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			switch (w[0])
			{
				case "frames": Host.Frames(int.Parse(w[1])); break;
				case "tap": Host.Tap(w[1]); break;
				case "drag": Host.Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4]))); break;
				case "key": if (w[1] == "escape") { Host.KeyDown(KeyCode.Escape); Host.Frame(); } break;
				case "collide":
					GameObject a = GameObject.Find(w[1]), b = GameObject.Find(w[2]);
					if (a == null || b == null) Console.WriteLine("collide: no active " + (a == null ? w[1] : w[2]));
					else { Host.Collide(a, b); Host.Frame(); }
					break;
				case "quit": Host.Quit(); return 0;
				default: Console.WriteLine("unknown command: " + w[0]); break;
			}
		}
		Host.Quit();
		return 0;
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
