using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	// A save: level 1 won with 3 stars, options as given.
	static void Boot(int options)
	{
		File.WriteAllLines(Host.PrefsPath, new[] { "rms_version=650", "episode=1", "exp=4", "opts=" + options, "level_connectedbuildings=" + (1 | 3 << 1 | 12000 << 4) });
		Host.LoadScene("LevelSelection");
		Host.Frames(3);
	}

	static LevelSelectionManager.MenuState State { get { return LevelSelectionManager.GetInstance().GetMenuState(); } }

	// The text of a word of TextManager: the last character of each glyph's name.
	static string Text(Transform word) { return string.Concat(word.Cast<Transform>().Select(g => g.name[g.name.Length - 1])); }

	static void Swipe(float fromX, float toX) { Host.Drag(new Vector2(fromX, 320f), new Vector2(toX, 320f)); Host.Frames(30); }

	[Theory]
	[InlineData(3, true)]
	[InlineData(2, false)]
	public void BootLoadsTheSaveShowsTheIntroUntilTappedAndPlaysTheThemeUnlessMusicIsOff(int options, bool music)
	{
		Play.Reset();
		Boot(options);
		Assert.Equal(3, InfoManager.GetInstance().GetTopStarScore(0));
		Assert.Equal(12000, InfoManager.GetInstance().GetHighScore("level_connectedbuildings"));
		Assert.Equal("SPACE RESCUE", TextsFile.GetText(StringConst.STR_KEY.EPISODE_NAME_1));
		Assert.Equal(music, SfxManager.GetInstance().IsPlaying(SfxManager.Sounds.TS_Menu_YouGotAFriend_1a));
		Assert.Equal(LevelSelectionManager.MenuState.MS_Intro, State);
		Assert.False(GameObject.FindGameObjectWithTag("GUI_Camera").camera.enabled);

		Assert.True(Host.Tap("intro_logo_button"));
		Host.Frame();
		Assert.Equal(LevelSelectionManager.MenuState.MS_EPISODE_SELECT, State);
		Assert.Null(GameObject.Find("Intro"));
		Assert.True(GameObject.FindGameObjectWithTag("GUI_Camera").camera.enabled);
		Play.NoExceptions();
	}
}
