/*
 * Boots the menu scene from a save written to the host's prefs file, then drives it with taps and
 * drags and checks InfoManager, the menu state and scene objects. Each test opens with Play.Reset,
 * so the game's statics and the save file start fresh. The save has to be written before
 * LoadScene, since the first frames read it.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	// A save: level 1 won with 3 stars, options as given.
	static void Boot(int options)
	{
		// Shifts pack the level entry: 1 | 3 << 1 | 12000 << 4 = 1 + 6 + 192000 = 192007, which is
		// read back as 3 top stars and a 12000 high score.
		File.WriteAllLines(Host.PrefsPath, new[] { "rms_version=" + InfoManager.RMS_VERSION, "episode=1", "exp=4", "opts=" + options, "level_connectedbuildings=" + (1 | 3 << 1 | 12000 << 4) });
		Host.LoadScene("LevelSelection");
		Host.Frames(3);
	}

	/// <summary>
	/// Read anew on each use, so it reflects the latest tap or frames.
	/// </summary>
	static LevelSelectionManager.MenuState State { get { return LevelSelectionManager.GetInstance().GetMenuState(); } }

	// The text of a word of TextManager: the last character of each glyph's name.
	static string Text(Transform word) { return string.Concat(word.Cast<Transform>().Select(g => g.name[g.name.Length - 1])); }

	/// <summary>
	/// A drag at mid-height of the 960x640 screen. 800 to 200 moves to the next episode page and
	/// 200 to 800 moves back; the 30 frames let the slide end.
	/// </summary>
	static void Swipe(float fromX, float toX) { Host.Drag(new Vector2(fromX, 320f), new Vector2(toX, 320f)); Host.Frames(30); }

	/// <summary>
	/// The two cases differ only in bit 0 of opts: 3 plays the theme at boot, while 2 stays silent.
	/// </summary>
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
		// The GUI camera stays off until the logo tap removes the intro.
		Assert.False(GameObject.FindGameObjectWithTag("GUI_Camera").camera.enabled);

		Assert.True(Host.Tap("intro_logo_button"));
		Host.Frame();
		Assert.Equal(LevelSelectionManager.MenuState.MS_EPISODE_SELECT, State);
		Assert.Null(GameObject.Find("Intro"));
		Assert.True(GameObject.FindGameObjectWithTag("GUI_Camera").camera.enabled);
		Play.NoExceptions();
	}

	// A save of another version is deleted at boot: its progress doesn't come back with the next boot.
	[Fact]
	public void ASaveOfAnotherVersionIsDeletedAndItsProgressStaysGone()
	{
		Play.Reset();
		// Kept because Play.Reset below gives PrefsPath a new temp file; restoring it makes the
		// second boot read what the first one left.
		string save = Host.PrefsPath;
		File.WriteAllLines(save, new[] { "rms_version=" + (InfoManager.RMS_VERSION - 1), "episode=1", "exp=4", "opts=3", "level_connectedbuildings=" + (1 | 3 << 1 | 12000 << 4) });
		Host.LoadScene("LevelSelection");
		Host.Frames(3);
		Assert.Equal(0, InfoManager.GetInstance().GetTopStarScore(0));
		// Quit writes the save, so the second boot sees what the first one kept.
		Host.Quit();

		Play.Reset();
		Host.PrefsPath = save;
		Host.LoadScene("LevelSelection");
		Host.Frames(3);
		Assert.Equal(0, InfoManager.GetInstance().GetTopStarScore(0));
		Assert.Equal(0, InfoManager.GetInstance().GetHighScore("level_connectedbuildings"));
		Play.NoExceptions();
	}

	[Fact]
	public void SwipesMoveBetweenEpisodePagesAndTheComingSoonPageShowsItsPopup()
	{
		Play.Reset();
		Boot(3);
		Host.Tap("intro_logo_button");
		Transform title = GameObject.Find("gui_bar_episodename(Clone)").transform;
		Assert.Equal("SPACE RESCUE", title.GetChild(0).name);
		Assert.Equal("3/180", Text(GameObject.Find("gui_bar_stars").transform.Find("count")));
		Assert.Equal("3/45", Text(GameObject.Find("GUI_EpisodesSelect").transform.Find("gui_menucastle_1/StarBar/count")));

		Swipe(800f, 200f);
		// Episodes count from 0, and the selected navigator dot sits under slider child episode +
		// 1: child 2 here, and child 5 for episode 4.
		Assert.Equal(1, InfoManager.GetInstance().m_CurrentEpisode);
		Assert.Equal("WILD WEST", title.GetChild(0).name);
		Transform slider = GameObject.Find("gui_episodes_slider").transform;
		Assert.Equal(slider.GetChild(2), GameObject.Find("gui_navigatorpointselected(Clone)").transform.parent);

		Swipe(800f, 200f);
		Swipe(800f, 200f);
		Swipe(800f, 200f);
		Assert.Equal(4, InfoManager.GetInstance().m_CurrentEpisode);
		Assert.Equal(slider.GetChild(5), GameObject.Find("gui_navigatorpointselected(Clone)").transform.parent);
		// Episode 4 is the locked coming-soon page. Tapping its lock opens a popup but changes
		// neither the lock nor the menu state.
		Assert.True(Host.Tap("#Lock"));
		Assert.Equal(PopupManager.PopupWindow.UNLOCK_EP_COMING_SOON, PopupManager.GetInstance().m_CurrentWindow);
		Assert.False(InfoManager.GetInstance().IsEpisodeUnlocked(4));
		Assert.Equal(LevelSelectionManager.MenuState.MS_EPISODE_SELECT, State);

		Host.Tap("exit");	// the touch that ended on the coming-soon page is skipped by the popup
		Host.Tap("exit");
		Swipe(200f, 800f);
		Assert.Equal(3, InfoManager.GetInstance().m_CurrentEpisode);
		Assert.Equal("MAD LAB", title.GetChild(0).name);
		Play.NoExceptions();
	}

	[Fact]
	public void AnEpisodeOpensItsCastlesAnUnlockedOneLoadsItsLevelALockedOneOnlySounds()
	{
		Play.Reset();
		Boot(3);
		Host.Tap("intro_logo_button");
		Assert.True(Host.Tap("gui_episode_unlocked"));
		Host.Frames(30);
		Assert.Equal(LevelSelectionManager.MenuState.MS_LEVEL_SELECT, State);
		Transform castles = GameObject.Find("levels").transform;
		Assert.Equal(15, castles.childCount);
		// Only level 1 is in the save, so castle 1 shows its star and castle 2 shows its lock.
		Assert.False(castles.GetChild(0).Find("gui_stage_locked").gameObject.active);
		Assert.True(castles.GetChild(0).Find("gui_stagestarC").gameObject.active);
		Assert.Equal("1", Text(castles.GetChild(0).Find("no")));
		Assert.True(castles.GetChild(1).Find("gui_stage_locked").gameObject.active);

		Assert.True(Host.Tap("gui_stage_locked"));
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip.name == "TS_LevelUnlocked_1a");
		Assert.False(LoadingScreenManager.HasInstance());
		Assert.Equal(LevelSelectionManager.MenuState.MS_LEVEL_SELECT, State);

		Assert.True(Host.Tap("_gui_episodes_back"));
		Assert.Equal(LevelSelectionManager.MenuState.MS_EPISODE_SELECT, State);
		Host.Frames(30);
		Swipe(200f, 800f);
		// The logo tap unlocks every level; index 14 is the last castle of the first episode.
		Assert.True(Host.Tap("gui_menu_logo"));
		Assert.True(InfoManager.GetInstance().IsUnlocked(14));
		Swipe(800f, 200f);
		Host.Tap("gui_episode_unlocked");
		Host.Frames(30);
		Assert.False(castles.GetChild(14).Find("gui_stage_locked").gameObject.active);

		Assert.True(Host.Tap("gui_menucastle_1"));
		Assert.Equal(TouchManager.Environment.LOADING, TouchManager.GetInstance().m_Environment);
		Assert.True(LoadingScreenManager.HasInstance());
		// After the castle tap, touches go to the loading environment, and 34 frames later the
		// level named by the save key is loaded.
		Host.Frames(34);
		Assert.Equal("level_connectedbuildings", Application.loadedLevelName);
		Play.NoExceptions();
	}
}
