using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Sounds and achievements through level 1 (examples/Play/Scenes/level_connectedbuildings.scene) as the game
// plays it. The clips are blank: a sound that played has its AudioSource (SfxManager makes one the first time a sound
// plays) with a clip of the sound's name; a looping one is still playing.
public class SoundTests
{
	static bool Loaded(string clip) { return Object.FindObjectsOfType<AudioSource>().Any(a => a.clip != null && a.clip.name == clip); }
	static bool Playing(string clip) { return Object.FindObjectsOfType<AudioSource>().Any(a => a.clip != null && a.clip.name == clip && a.isPlaying); }
	/// <summary>
	/// A voice is any clip whose name contains "Comment" or starts with "TS_Buzz_"; the language
	/// suffix is checked on these only.
	/// </summary>
	static string[] Voices() { return Object.FindObjectsOfType<AudioSource>().Select(a => a.clip.name).Where(n => n.Contains("Comment") || n.StartsWith("TS_Buzz_")).ToArray(); }
	// A save (music and sounds on, English) and more; level 1 started from the menu.
	static void StartLevel1(params string[] more)
	{
		Play.Reset();
		// Extra lines go after the defaults, so a test's own "opts=" line follows "opts=3".
		File.WriteAllLines(Host.PrefsPath, new[] { "rms_version=" + InfoManager.RMS_VERSION, "episode=1", "opts=3" }.Concat(more));
		Play.StartLevel(1);
	}

	// A throw that breaks the glass; the ball on the ground, the alien on the ground (the host's contacts).
	static void BreakTheTowerAndKillTheAlien()
	{
		Vector2 from = Host.ScreenPointOf(GameObject.FindGameObjectWithTag("Player")).Value;
		Host.Drag(from, new Vector2(from.x, 60f));
		// Waits until the glass is gone, for at most 120 frames, so a throw that misses ends the
		// wait instead of hanging the test.
		for (int i = 0; i < 120 && Play.Shown("glass"); i++) Host.Frame();
		// The ball in STATE_SHOT is the one just thrown; First throws if the drag fired none.
		Host.Collide(Object.FindObjectsOfType<Ball>().First(b => b.m_BallState == Ball.BallState.STATE_SHOT).gameObject, GameObject.Find("Ground"));
		Host.Collide(GameObject.Find("alien"), GameObject.Find("Ground"));
		Host.Frame();
	}

	/// <summary>
	/// At most 900 frames, then the asserts that follow report the failure.
	/// </summary>
	static void WaitForTheRewardScreen() { for (int i = 0; i < 900 && !Play.Shown("buttonNext_envelope"); i++) Host.Frame(); }

	[Fact]
	public void TheLevelPlaysItsEpisodeThemeTitleAndEffectsThenTheEndMusicByStarsAndCrickets()
	{
		StartLevel1();
		Assert.True(Playing("TS_SpaceTheme_1a"));
		Assert.True(Loaded("TS_Episode1_1a"));
		BreakTheTowerAndKillTheAlien();
		Assert.True(Loaded("TS_BuzzShoot_1a") && Loaded("TS_BallFly_1a") && Loaded("TS_GlassFall_1a"));
		Assert.True(Loaded("TS_BallBounce_1a") && Loaded("TS_AlienSqueak_1a"));
		// the voice said, in English
		Assert.NotEmpty(Voices());
		Assert.All(Voices(), v => Assert.EndsWith("_en", v));

		WaitForTheRewardScreen();
		// This run earns two stars, so only the two-star stinger may have played.
		Assert.Equal(2, ScoreManager.GetInstance().m_EarnedRewardStars);
		Assert.True(Loaded("TS_WinningStinger_2Stars_1a"));
		Assert.False(Playing("TS_SpaceTheme_1a"));
		Assert.False(Loaded("TS_WinningStinger_3Stars_1a") || Loaded("TS_WinningStinger_1Stars_1a"));
		// Crickets start only after a further 600 frames on the reward screen.
		Host.Frames(600);
		Assert.True(Playing("TS_Crickets_1a"));
		Play.NoExceptions();
	}

	[Theory]
	[InlineData(TextsFile.lang.FR, "_fr")]	// French has its own voices
	[InlineData(TextsFile.lang.IT, "_en")]	// Italian has none: English
	public void VoicesAreInTheChosenLanguageOrInEnglishWhereItHasNone(TextsFile.lang language, string suffix)
	{
		// Shift binds tighter than |, so this is 3 | (language << LANGUAGE): sound and music bits
		// kept, language in its own field.
		StartLevel1("opts=" + (3 | (int)language << (int)InfoManager.OptionsMenu.LANGUAGE));
		BreakTheTowerAndKillTheAlien();
		Assert.NotEmpty(Voices());
		Assert.All(Voices(), v => Assert.EndsWith(suffix, v));
		Play.NoExceptions();
	}

	[Fact]
	public void BreakingTheFiftiethGlassCompletesGlassBreakerSavesItAndShowsItsCardOnTheRewardScreen()
	{
		// Progress is saved times 100: 4900 is 49 glasses, and one broken glass makes 5000, which
		// is 50.
		StartLevel1("ach2=4900");	// glass breaker: 49 of 50
		BreakTheTowerAndKillTheAlien();
		Achievments ach = InfoManager.GetInstance().GetAchievmentsManager();
		Assert.Equal(50f, ach.GetProgres(Achievments.bigEvent.GLASS_BREAK));
		Assert.Equal(1f, ach.GetProgres(Achievments.bigEvent.UNLOCKER));

		WaitForTheRewardScreen();
		Host.Frames(120);
		string[] saved = File.ReadAllLines(Host.PrefsPath);
		Assert.Contains("ach2=5000", saved);
		// Completing glass breaker also completes the unlocker, saved as 100 (progress 1).
		Assert.Contains("ach22=100", saved);
		GameObject card = GameObject.Find("gui_achievementresult(Clone)");
		Assert.Contains(card.transform.GetChild(1).Cast<Transform>(), t => t.name == "GLASS BREAKER");
		// One card only, even though two achievements completed in this level.
		Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "gui_achievementresult(Clone)");
		Assert.True(Loaded("TS_Achievement_1a"));
		Play.NoExceptions();
	}
}
