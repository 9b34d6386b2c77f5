using System.Linq;
using UnityEngine;
using Xunit;

// The story around the levels: episode titles and dialogue subtitles, tutorials and the intro cut-scene, Andy's room.
public class StoryTests
{
	static bool Shown(string name) { return GameObject.Find(name) != null; }

	static void TapAt(Vector2 at) { Host.Touch(at, TouchPhase.Began); Host.Frame(); Host.Touch(at, TouchPhase.Ended); Host.Frame(); }

	static string Speaker()
	{
		GameObject subtitle = GameObject.Find("#Subtitle");
		return subtitle == null ? null : string.Concat(subtitle.transform.Find("speaker").Cast<Transform>().Select(t => t.name[t.name.Length - 1]));
	}

	static bool Sounded(SfxManager.Sounds sound) { return Object.FindObjectsOfType<AudioSource>().Any(a => a.clip.name == sound.ToString()); }

	// Level 16 opens episode 2: its title plays with the episode's jingle unless a tap skips it; then Jessie, Woody,
	// Ham and Buzz speak their subtitles, each until a tap, and the level is played.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AnEpisodesFirstLevelPlaysItsTitleThenSubtitlesThatTapsSkip(bool tapTitle)
	{
		Play.Reset();
		Play.StartLevel(16, 0);
		while (TouchManager.GetInstance().m_Environment != TouchManager.Environment.CUTSCENE) Host.Frame();
		Assert.True(Shown("EpisodeTitle"));
		if (tapTitle) TapAt(new Vector2(480f, 320f));
		else Host.Frames(80);
		Assert.False(Shown("EpisodeTitle"));
		Assert.Equal(!tapTitle, Sounded(SfxManager.Sounds.TS_Episode2_1a));

		Host.Frames(60);
		Assert.Equal("JESSIE", Speaker());
		Host.Frames(600);
		Assert.Equal("JESSIE", Speaker());
		foreach (string next in new[] { "WOODY", "HAM", "BUZZ", null })
		{
			TapAt(new Vector2(480f, 600f));
			Assert.Equal(next, Speaker());
		}
		Assert.Equal(TouchManager.Environment.INGAME, TouchManager.GetInstance().m_Environment);
		Assert.Equal(4, GUI_BallCounter.GetInstance().GetActiveBallCount());
		Play.NoExceptions();
	}

	// Level 5 teaches metal blocks: time slows, its texts and then its continue button show; a tap on the button
	// dismisses the board and time runs again.
	[Fact]
	public void ATutorialLevelShowsItsTextsAndContinueButtonInSlowTimeUntilDismissed()
	{
		Play.Reset();
		Play.StartLevel(5, 0);
		while (TouchManager.GetInstance().m_Environment != TouchManager.Environment.CUTSCENE) Host.Frame();
		Assert.Equal(0.05f, Time.timeScale);
		Assert.False(Shown("exit"));
		Host.Frames(150);
		Assert.True(Shown("METAL BLOCKS ARE TOUGH.") && Shown("HIT THEM HARD TO KNOCK THEM OVER!") && Shown("CONTINUE"));
		Assert.Equal(0.05f, Time.timeScale);

		Assert.True(Host.Tap("exit"));
		Host.Frames(60);
		Assert.False(Shown("METAL BLOCKS ARE TOUGH.") || Shown("CONTINUE"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(TouchManager.Environment.INGAME, TouchManager.GetInstance().m_Environment);
		Play.NoExceptions();
	}
}
