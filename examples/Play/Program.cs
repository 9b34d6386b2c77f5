// The host's part (what Unity's player does around the scripts): sets up the engine stand-in, loads the first
// scene and runs the commands read from standard input, one a line:
//   frames N | tap NAME | drag X1 Y1 X2 Y2 | key escape | collide A B (ball: the ball in flight) | load NAME | show | quit
using System;
using System.Globalization;
using System.IO;
using System.Linq;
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
					GameObject a = Find(w[1]), b = Find(w[2]);
					if (a == null || b == null) Console.WriteLine("collide: no active " + (a == null ? w[1] : w[2]));
					else { Host.Collide(a, b); Host.Frame(); }
					break;
				case "load": Host.LoadScene(w[1]); break;
				case "show": Show(); break;
				case "quit": Host.Quit(); return 0;
				default: Console.WriteLine("unknown command: " + w[0]); break;
			}
		}
		Host.Quit();
		return 0;
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// An active object by name; "ball" is the ball in flight (the last one thrown while it flies).
	static GameObject Find(string name)
	{
		if (name != "ball") return GameObject.Find(name);
		Ball ball = UnityEngine.Object.FindObjectsOfType<Ball>().LastOrDefault(b => b.m_BallState == Ball.BallState.STATE_SHOT);
		return ball == null ? null : ball.gameObject;
	}

	// The texts on the screen now, top to bottom: TextManager's active words whose place, through the camera that
	// shows their layer, is within the screen; a word's text from its active glyphs ("<index>_<character>"), a row
	// break as a space.
	static void Show()
	{
		var shown = UnityEngine.Object.FindObjectsOfType<Boundary>()
			.Select(word => new { word, p = Host.ScreenPointOf(word.gameObject) })
			.Where(s => s.p != null && s.p.Value.x >= 0f && s.p.Value.x <= Screen.width && s.p.Value.y >= 0f && s.p.Value.y <= Screen.height)
			.OrderByDescending(s => Math.Round(s.p.Value.y)).ThenBy(s => s.p.Value.x);
		foreach (var s in shown)
		{
			string text = "";
			int last = -1;
			foreach (Transform glyph in s.word.transform)
			{
				if (!glyph.gameObject.active) continue;
				string n = glyph.name;
				int i = int.Parse(n.Substring(0, n.Length - 2));
				text += (last >= 0 && i > last + 1 ? " " : "") + n[n.Length - 1];
				last = i;
			}
			Console.WriteLine("  " + text);
		}
	}
}
