using System.Linq;
using UnityEngine;
using Xunit;

// The story around the levels: episode titles and dialogue subtitles, tutorials and the intro cut-scene, Andy's room.
public class StoryTests
{
	/// <summary>
	/// A tap is a Began frame followed by an Ended frame; touches are handled per frame.
	/// </summary>
	static void TapAt(Vector2 at) { Host.Touch(at, TouchPhase.Began); Host.Frame(); Host.Touch(at, TouchPhase.Ended); Host.Frame(); }

	static string Speaker()
	{
		GameObject subtitle = GameObject.Find("#Subtitle");
		// The speaker is spelled by the last character of each child's name; with no subtitle
		// shown, null.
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
		Assert.True(Play.Shown("EpisodeTitle"));
		if (tapTitle) TapAt(new Vector2(480f, 320f));
		else Host.Frames(80);
		Assert.False(Play.Shown("EpisodeTitle"));
		// The episode jingle is heard only when the title is allowed to run out.
		Assert.Equal(!tapTitle, Sounded(SfxManager.Sounds.TS_Episode2_1a));

		Host.Frames(60);
		Assert.Equal("JESSIE", Speaker());
		// Six hundred more frames without a tap still show Jessie: a subtitle waits for a tap.
		Host.Frames(600);
		Assert.Equal("JESSIE", Speaker());
		// After Buzz's subtitle, a tap leaves no subtitle at all, so null is expected last.
		foreach (string next in new[] { "WOODY", "HAM", "BUZZ", null })
		{
			TapAt(new Vector2(480f, 600f));
			Assert.Equal(next, Speaker());
		}
		Assert.Equal(TouchManager.Environment.INGAME, TouchManager.GetInstance().m_Environment);
		// No ball may be spent by the taps that skipped the dialogue.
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
		// The tutorial slows time to 0.05 and keeps it there until the board is dismissed.
		Assert.Equal(0.05f, Time.timeScale);
		Assert.False(Play.Shown("exit"));
		Host.Frames(150);
		Assert.True(Play.Shown("METAL BLOCKS ARE TOUGH.") && Play.Shown("HIT THEM HARD TO KNOCK THEM OVER!") && Play.Shown("CONTINUE"));
		Assert.Equal(0.05f, Time.timeScale);

		// The CONTINUE button is the object named "exit".
		Assert.True(Host.Tap("exit"));
		Host.Frames(60);
		Assert.False(Play.Shown("METAL BLOCKS ARE TOUGH.") || Play.Shown("CONTINUE"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(TouchManager.Environment.INGAME, TouchManager.GetInstance().m_Environment);
		Vector2 buzz = Host.ScreenPointOf(GameObject.FindGameObjectWithTag("Player")).Value;
		Host.Drag(buzz, new Vector2(buzz.x, 60f));
		Host.Frames(20);
		// One throw leaves three balls; the tap that dismissed the board spent none.
		Assert.Equal(3, GUI_BallCounter.GetInstance().GetActiveBallCount());
		Play.NoExceptions();
	}

	static int Fireworks() { return Object.FindObjectsOfType<GameObject>().Count(g => g.name.StartsWith("FX_Fireworks")); }

	// Level 15 ends episode 1 in Andy's room (rainy); the reward screen shrinks the room and tints its floor blue; Next
	// opens the episode-end popup, which sets off fireworks; its confirm goes to the menu, which hides the room, kept for
	// the next levels with episode 2's sunset. (The popup skips the end of the next touch: confirm is tapped twice.)
	[Fact]
	public void AndysRoomIsKeptAcrossLevelsTintedPerEpisodeAndShrunkOnTheRewardTheEpisodeEndSetsOffFireworks()
	{
		Play.Reset();
		Play.StartLevel(15);
		GameObject room = GameObject.Find("#AndysRoom");
		Renderer cylinder = room.transform.Find("AR_CylinderNew").renderer, floor = room.transform.Find("AR_FloorNew").renderer;
		// In a level the room is at scale 1.5; the reward screen shrinks it.
		Assert.Equal(Vector3.one * 1.5f, room.transform.localScale);
		Assert.Equal("andysroomcylinder_rainy", cylinder.material.mainTexture.name);
		Assert.Equal(Color.white, floor.material.color);

		Vector2 buzz = Host.ScreenPointOf(GameObject.FindGameObjectWithTag("Player")).Value;
		Host.Drag(buzz, new Vector2(buzz.x, 60f));
		for (int i = 0; i < 120 && Play.Shown("glass"); i++) Host.Frame();
		Host.Collide(GameObject.Find("alien"), GameObject.Find("Ground"));
		for (int i = 0; i < 900 && !Play.Shown("buttonNext_envelope"); i++) Host.Frame();
		Assert.Equal(new Vector3(0.3f, 0.25f, 0.3f), room.transform.localScale);
		// Colour components are the game's values divided by 256, not 255.
		Assert.Equal(new Color(95f / 256f, 121f / 256f, 1f, 188f / 256f), floor.material.color);

		Assert.Equal(0, Fireworks());
		Assert.True(Host.Tap("buttonNext_envelope"));
		Host.Frames(120);
		Assert.True(Play.Shown("confirm"));
		Assert.True(Fireworks() > 3);
		// This first tap is swallowed by the popup, so its result is not checked.
		Host.Tap("confirm");
		Assert.True(Host.Tap("confirm"));
		Host.Frames(150);
		Assert.Equal("LevelSelection", Application.loadedLevelName);
		Assert.Equal(0, Fireworks());
		// The room survives the scene change as an inactive object, not destroyed.
		Assert.True(room != null && !room.active);
		// The sunset texture is already set while the room is hidden in the menu.
		Assert.Equal("andysroomcylinder_sunset", cylinder.material.mainTexture.name);
		Play.NoExceptions();
	}

	// The intro cut-scene (nothing in the game opens it: the host does, after the menu has started the game) plays its
	// four scenes, then the letter; a tap on it loads level 1.
	[Fact]
	public void TheIntroCutscenePlaysItsScenesShowsTheLetterAndATapMovesOnToLevel1()
	{
		Play.Reset();
		Play.Menu();
		// The menu must start the game first; the intro is then loaded directly.
		Host.LoadScene("level_intro");
		Host.Frame();
		Assert.Equal(TouchManager.Environment.CUTSCENE, TouchManager.GetInstance().m_Environment);
		// The cut-scene opens on the Woody flower scene, not the book.
		Assert.True(Play.Shown("cutsceneA02_woodyflower") && !Play.Shown("cutsceneA01_bookopen") && !Play.Shown("cutsceneA04_jessiekidnapped"));
		Host.Frames(30);
		Assert.False(Play.Shown("_TutorialLetter"));
		Host.Frames(60);
		Assert.True(Play.Shown("cutsceneA04_jessiekidnapped") && !Play.Shown("cutsceneA02_woodyflower"));
		Assert.True(Play.Shown("_TutorialLetter"));

		Assert.True(Host.Tap("dismiss"));
		Host.Frames(150);
		Assert.Equal("level_connectedbuildings", Application.loadedLevelName);
		Assert.Equal(TouchManager.Environment.INGAME, TouchManager.GetInstance().m_Environment);
		Play.NoExceptions();
	}
}
