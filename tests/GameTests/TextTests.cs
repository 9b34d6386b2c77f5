/*
 * Tests text layout and placement. A word built from a text key gets one glyph child per
 * character, and wrapping it into half its width adds rows and narrows it. Queued subtitles are
 * emptied by skips. The level HUD's score labels and the credits texts are then measured in screen
 * pixels, which must lie on the screen and, for the HUD, not overlap.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TextTests
{
	[Fact]
	public void WordFromTextKeyWrapsIntoWidthAndSubtitlesEmptyAfterSkips()
	{
		Play.Reset();
		Host.LoadScene("LevelSelection");
		Host.Frame();
		string text = TextsFile.GetText(StringConst.STR_KEY.HINT_RANDOM_1);
		Assert.Contains(" ", text);

		GameObject word = TextManager.GetInstance().GetWord(text, TextManager.TextSkin.F_Normal, TextManager.Align.ALeft);
		Assert.Equal(text.Length, word.transform.childCount);
		for (int i = 0; i < text.Length; i++) Assert.EndsWith(text[i].ToString(), word.transform.GetChild(i).name);
		Boundary boundary = word.GetComponent<Boundary>();
		Assert.Equal(1, boundary.GetTextData().m_Rows);
		// The one-row width is kept so that half of it forces at least one break.
		float oneRow = boundary.extents.x;

		TextManager.GetInstance().Wrapper(word, oneRow / 2f, TextManager.Align.ALeft, 1f);
		Assert.True(boundary.GetTextData().m_Rows >= 2);
		Assert.True(boundary.extents.x < oneRow);
		foreach (Transform glyph in word.transform) if (!glyph.name.EndsWith(" ")) Assert.InRange(glyph.localPosition.x, 0f, boundary.extents.x);

		TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogWoodySpaceCalling, StringConst.STR_KEY.EP1_DIALOG1_W_STAR_COMMAND);
		TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogHamSpace, StringConst.STR_KEY.EP1_DIALOG3_H_IM_SENDING);
		Host.Frame();
		// Two subtitles are queued, so the first skip leaves the second one showing and the second
		// skip empties them.
		TextManager.GetInstance().ReadyForSkip();
		Host.Frame();
		Assert.True(TextManager.GetInstance().IsThereSubtitle());
		TextManager.GetInstance().ReadyForSkip();
		Host.Frame();
		Assert.False(TextManager.GetInstance().IsThereSubtitle());
		Play.NoExceptions();
	}

	// A word's box on the screen (x0, x1, y0, y1): each shown glyph's place through the camera that shows its layer,
	// plus and minus half the glyph's size.
	static float[] Box(GameObject word)
	{
		// Starts inverted so the first shown glyph sets all four edges; with no shown glyph the
		// box stays inverted.
		float[] box = { float.MaxValue, float.MinValue, float.MaxValue, float.MinValue };
		foreach (Transform glyph in word.transform)
		{
			if (!glyph.gameObject.active || !glyph.renderer.enabled) continue;
			// Uses the deepest enabled camera whose culling mask holds the glyph's layer; First
			// throws if there is none.
			Camera cam = Object.FindObjectsOfType<Camera>().Where(c => c.enabled && (c.cullingMask & (1 << glyph.gameObject.layer)) != 0).OrderByDescending(c => c.depth).First();
			Vector3 p = cam.WorldToScreenPoint(glyph.position);
			// Half the glyph's height in pixels: an orthographic camera spans 2 × orthographicSize
			// world units over Screen.height, so scale 1, size 5 and height 640 give 1 × 640 / 20
			// = 32.
			float h = glyph.lossyScale.y * Screen.height / (4f * cam.orthographicSize);
			box = new[] { Mathf.Min(box[0], p.x - h), Mathf.Max(box[1], p.x + h), Mathf.Min(box[2], p.y - h), Mathf.Max(box[3], p.y + h) };
		}
		return box;
	}

	static void OnTheScreen(float[] box)
	{
		// Allows one pixel past each edge, and also checks that each low edge is at most its high
		// edge.
		Assert.InRange(box[0], -1f, box[1]);
		Assert.InRange(box[1], box[0], Screen.width + 1f);
		Assert.InRange(box[2], -1f, box[3]);
		Assert.InRange(box[3], box[2], Screen.height + 1f);
	}

	[Fact]
	public void TheLevelsScoresAndTheCreditsWithTheirLinksLieWithinTheScreenApart()
	{
		Play.Reset();
		// The level's entry packs 1, 3 shifted by one bit and 12000 shifted by four into one
		// number; 12000 is the label the HI-SCORE box is then looked up by.
		File.WriteAllLines(Host.PrefsPath, new[] { "rms_version=" + InfoManager.RMS_VERSION, "episode=1", "exp=4", "opts=3", "level_connectedbuildings=" + (1 | 3 << 1 | 12000 << 4) });
		Play.StartLevel(1);
		float[][] hud = new[] { "SCORE", "00000", "HI-SCORE", "12000" }.Select(name => Box(GameObject.Find(name))).ToArray();
		foreach (float[] box in hud) OnTheScreen(box);
		// Two boxes overlap only when their ranges cross on both axes, so boxes that merely touch
		// pass.
		for (int i = 0; i < hud.Length; i++)
			for (int j = i + 1; j < hud.Length; j++)
				Assert.False(hud[i][0] < hud[j][1] && hud[j][0] < hud[i][1] && hud[i][2] < hud[j][3] && hud[j][2] < hud[i][3], i + " covers " + j);

		Play.Menu();
		Host.Tap("menuOptions");
		Host.Tap("unlockAll");
		Assert.True(Host.Tap("unlockAll"));
		OnTheScreen(Box(GameObject.Find("CreditsAndPrivacy(Clone)").transform.Cast<Transform>().First(t => t.name.StartsWith("VERSION")).gameObject));
		OnTheScreen(Box(GameObject.Find("CyteraVisitUs")));
		OnTheScreen(Box(GameObject.Find("CustomerSupport")));
		Play.NoExceptions();
	}
}
