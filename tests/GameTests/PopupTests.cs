/*
 * Drives the menu's popups through taps and the back key after booting the menu from a written
 * save. It checks PopupManager's current window, the sounds, the save file, the opened links and
 * quit requests. Menu writes the save before Play.Menu loads the scene, so Play.Reset has to come
 * first to give it a fresh file. Choices made in the options popup reach the save only at confirm.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The menu's popups (options, credits and privacy, achievements, back key). A popup opened while no popup is
// up skips the end of the next touch (PopupManager.SetTouchEnviromentToPopup), so its first button is tapped twice.
public class PopupTests
{
	// A save (level 1 won with 3 stars and 12000 points, music and sound on, English) and more; the menu past its intro.
	static void Menu(params string[] more)
	{
		// opts=3 keeps music and sound on, and the test's extra lines, such as achievement
		// progress, follow the base entries.
		File.WriteAllLines(Host.PrefsPath, new[] { "rms_version=" + InfoManager.RMS_VERSION, "episode=1", "exp=4", "opts=3", "level_connectedbuildings=" + (1 | 3 << 1 | 12000 << 4) }.Concat(more));
		Play.Menu();
	}

	/// <summary>
	/// Reread on every use, so it shows the window after the latest tap or frames.
	/// </summary>
	static PopupManager.PopupWindow Window { get { return PopupManager.GetInstance().m_CurrentWindow; } }

	// The text of a word of TextManager: the last character of each glyph's name.
	static string Text(Transform word) { return string.Concat(word.Cast<Transform>().Select(g => g.name[g.name.Length - 1])); }

	[Fact]
	public void OptionsToggleMusicAndSoundCycleTheLanguagesConfirmSavesAndResetAsksThenWipesTheProgress()
	{
		Play.Reset();
		Menu();
		Assert.True(Host.Tap("menuOptions"));
		Assert.Equal(PopupManager.PopupWindow.MENU_OPTIONS, Window);
		// The fresh popup swallows the first tap and the second turns music off. The next toggle
		// needs no repeat, since the popup is already up.
		Host.Tap("musicOnOff");
		Assert.True(Host.Tap("musicOnOff"));
		Assert.False(SfxManager.GetInstance().IsPlaying(SfxManager.Sounds.TS_Menu_YouGotAFriend_1a));
		Assert.True(GameObject.Find("musicOnOff").transform.Find("gui_button_unchecked").gameObject.active);
		Host.Tap("musicOnOff");
		Assert.True(SfxManager.GetInstance().IsPlaying(SfxManager.Sounds.TS_Menu_YouGotAFriend_1a));
		Host.Tap("sfxOnOff");
		Assert.False(SfxManager.GetInstance().Play(SfxManager.Sounds.TS_Button1_1a));
		// Tapping language COUNT times steps through i % COUNT and ends back at index 0, whose
		// title reads OPTIONS again.
		for (int i = 1; i <= (int)TextsFile.lang.COUNT; i++)
		{
			Host.Tap("language");
			Assert.Equal((TextsFile.lang)(i % (int)TextsFile.lang.COUNT), TextsFile.GetCurrentLang());
			if (i == 1) Assert.Equal("OPTIONEN", GameObject.Find("gui_popup_options").transform.Find("gui_bar_episodename").GetChild(0).name);	// German
		}
		Assert.Equal("OPTIONS", GameObject.Find("gui_popup_options").transform.Find("gui_bar_episodename").GetChild(0).name);
		// The toggles and languages are not saved yet. Confirm writes opts=1, with music back on
		// and sound off, so bit 1 is the sound bit.
		Assert.Contains("opts=3", File.ReadAllLines(Host.PrefsPath));
		Host.Tap("confirm");
		Assert.Equal(PopupManager.PopupWindow.NO_WINDOW, Window);
		Assert.Contains("opts=1", File.ReadAllLines(Host.PrefsPath));

		Host.Tap("menuOptions");
		Host.Tap("resetProfile");
		Assert.True(Host.Tap("resetProfile"));
		Assert.Equal(PopupManager.PopupWindow.RESET_PROFILE_CONFIRM, Window);
		Assert.Equal(3, InfoManager.GetInstance().GetTopStarScore(0));
		// Confirming the reset clears the level-1 stars and high score that the save had.
		Assert.True(Host.Tap("confirm"));
		Assert.Equal(0, InfoManager.GetInstance().GetTopStarScore(0));
		Assert.Equal(0, InfoManager.GetInstance().GetHighScore("level_connectedbuildings"));
		Assert.Equal(PopupManager.PopupWindow.NO_WINDOW, Window);
		Play.NoExceptions();
	}

	// A popup asked for with a delay, as the popup manager is first made, shows when its delay is over.
	[Fact]
	public void ADelayedPopupShowsWhenItsDelayIsOver()
	{
		Play.Reset();
		Menu();
		// A 1 s delay: 30 frames fall short of it and 70 reach it.
		PopupManager.GetInstance().CreateOkPopup(StringConst.STR_KEY.UNDER_CONSTRUCTION, string.Empty, 1f);
		Host.Frames(30);
		Assert.Equal(PopupManager.PopupWindow.NO_WINDOW, Window);
		Host.Frames(40);
		Assert.Equal(PopupManager.PopupWindow.OK_POPUP, Window);
		Play.NoExceptions();
	}

	[Fact]
	public void CreditsShowTheDeviceVersionAndTheirLinksOpenTheAddressesShown()
	{
		Play.Reset();
		Host.SetDevice("com.cytera.buzz", "2.7.1", 27);
		Menu();
		Host.Tap("menuOptions");
		Host.Tap("unlockAll");
		Assert.True(Host.Tap("unlockAll"));
		Assert.Equal(PopupManager.PopupWindow.CREDITS_AND_PRIVACY, Window);
		// The version passed to SetDevice opens one of the credits lines.
		Assert.Contains(GameObject.Find("CreditsAndPrivacy(Clone)").transform.Cast<Transform>(), t => t.name.StartsWith("VERSION 2.7.1||"));

		foreach (string link in new[] { "term", "privacy", "CustomerSupport", "CyteraVisitUs" })
		{
			Assert.True(Host.Tap(link));
			Transform shown = GameObject.Find(link).transform;
			// Each opened address ends with the link's shown text in capitals. For names under 8
			// characters that text is the first child's name; for longer names it is the
			// TextManager word.
			Assert.EndsWith(Host.OpenedUrls.Last().ToUpper(), link.Length < 8 ? shown.GetChild(0).name : Text(shown));
		}
		Assert.Equal(new[] { "http://usage-terms.example/English", "https://policies.example/English", "HTTPS://CUSTOMER-SUPPORT.EXAMPLE/", "HTTPS://VISIT-US.EXAMPLE" }, Host.OpenedUrls);
		Assert.True(Host.Tap("confirm"));
		// Credits were opened from the options popup, so confirm returns there.
		Assert.Equal(PopupManager.PopupWindow.MENU_OPTIONS, Window);
		Play.NoExceptions();
	}

	[Fact]
	public void ComingSoonConfirmOpensTheVisitUsPage()
	{
		Play.Reset();
		Menu();
		for (int i = 0; i < 4; i++) { Host.Drag(new Vector2(800f, 320f), new Vector2(200f, 320f)); Host.Frames(30); }
		Assert.True(Host.Tap("#Lock"));
		Assert.Equal(PopupManager.PopupWindow.UNLOCK_EP_COMING_SOON, Window);
		Host.Tap("confirm");
		// This confirm opens the same address as the credits' last link.
		Assert.True(Host.Tap("confirm"));
		Assert.Equal(new[] { "HTTPS://VISIT-US.EXAMPLE" }, Host.OpenedUrls);
		Play.NoExceptions();
	}

	[Fact]
	public void AchievementsShowEveryOneWithItsProgressScrollByADragAndClose()
	{
		Play.Reset();
		Menu("ach2=2000", "ach18=100");	// glass breaker 20 of 50, balloon time done
		Assert.True(Host.Tap("achievemts"));
		Transform rows = GameObject.Find("AchMenu").transform.Find("_DimmScreen");
		Achievments ach = InfoManager.GetInstance().GetAchievmentsManager();
		// A row exists for exactly the events whose target is above 0.
		for (Achievments.bigEvent e = Achievments.bigEvent.FIRST_EVENT; e < Achievments.bigEvent.LAST_EVENT; e++)
			Assert.Equal(ach.GetTarget(e) > 0, rows.Find("AchOneRow_" + (int)e) != null);
		Assert.Contains(rows.Find("AchOneRow_2").Cast<Transform>(), t => t.name == "20/50");
		Assert.True(rows.Find("AchOneRow_18").Find("gui_checked").gameObject.active);
		Assert.DoesNotContain(rows.Find("AchOneRow_18").Cast<Transform>(), t => t.name == "1/1");

		float top = rows.position.y;
		// Dragging up the screen from y 150 to 450 moves the rows up by more than 3 units.
		Host.Drag(new Vector2(480f, 150f), new Vector2(480f, 450f));
		Host.Frames(30);
		Assert.True(rows.position.y > top + 3f);

		Assert.True(Host.Tap("close_ach"));
		Assert.Null(GameObject.Find("AchMenu"));
		// Closing hands touches back to level selection and keeps the achievements button.
		Assert.Equal(TouchManager.Environment.LEVEL_SELECTION, TouchManager.GetInstance().m_Environment);
		Assert.NotNull(GameObject.Find("achievemts"));
		Play.NoExceptions();
	}

	[Fact]
	public void BackKeyInTheMenuAsksToLeaveTheGameAndYesQuitsAfterSaving()
	{
		Play.Reset();
		Menu();
		Host.Frames(10);
		Host.KeyDown(KeyCode.Escape);
		Host.Frame();
		Assert.Equal(PopupManager.PopupWindow.ANDROID_BACKBUTTON_EXITAPP, Window);
		Assert.False(Host.QuitRequested);
		Host.Tap("confirm");
		Assert.True(Host.Tap("confirm"));
		Assert.True(Host.QuitRequested);

		// The save is deleted first, so finding the level entry afterwards proves that Quit wrote
		// it again.
		File.Delete(Host.PrefsPath);
		Host.Quit();
		Assert.Contains("level_connectedbuildings=" + (1 | 3 << 1 | 12000 << 4), File.ReadAllLines(Host.PrefsPath));
		Play.NoExceptions();
	}

	[Fact]
	public void BackKeyInALevelAsksToGoBackToTheMenuAndYesGoesThere()
	{
		Play.Reset();
		Play.StartLevel(1);
		Host.KeyDown(KeyCode.Escape);
		Host.Frame();
		Assert.Equal(PopupManager.PopupWindow.ANDROID_BACKBUTTON_BACKTOMENU, Window);
		// The popup pauses the level with timeScale 0 until confirm.
		Assert.Equal(0f, Time.timeScale);
		Host.Tap("confirm");
		Assert.True(Host.Tap("confirm"));
		Assert.NotEqual(0f, Time.timeScale);
		Host.Frames(120);
		Assert.Equal("LevelSelection", Application.loadedLevelName);
		Assert.Equal(TouchManager.Environment.LEVEL_SELECTION, TouchManager.GetInstance().m_Environment);
		Play.NoExceptions();
	}
}
