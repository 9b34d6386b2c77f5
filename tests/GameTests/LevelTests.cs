/*
 * Drives level play through a frame-stepped host and checks the outcome on the game's singletons,
 * the objects shown and the saved prefs. Each test first calls Play.Reset, because managers, score
 * and prefs are shared across tests. It then starts a level, feeds touches, taps and collisions
 * through Host, and advances frames. Its asserts read manager state, Play.Shown and
 * Application.loadedLevelName, and it ends with Play.NoExceptions.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Level 1 (examples/Play/Scenes/level_connectedbuildings.scene): Buzz at (0,0,-6) facing a glass block that holds
// one alien at the world centre.
public class LevelTests
{
	[Fact]
	public void LevelStartsItsManagersInOrderAndBecomesPlayable()
	{
		Play.Reset();
		Play.StartLevel(1, 0);
		// These hold the highest y each object reaches over the 150 frames. The asserts below need
		// both a peak well above the final resting height, so both objects must be seen dropping
		// into place and not merely placed there.
		float glassTop = 0f, alienTop = 0f;
		bool titleSkipped = false;
		for (int i = 0; i < 150; i++)
		{
			Host.Frame();
			GameObject glass = GameObject.Find("glass"), alien = GameObject.Find("alien");
			if (glass != null) glassTop = Mathf.Max(glassTop, glass.transform.position.y);
			if (alien != null) alienTop = Mathf.Max(alienTop, alien.transform.position.y);
			// Frames are skipped until the cutscene environment shows the episode title. After the
			// tap hides the title this test no longer passes, so the skip runs only once.
			if (TouchManager.GetInstance().m_Environment != TouchManager.Environment.CUTSCENE || !Play.Shown("EpisodeTitle")) continue;
			// the episode title plays (world dimmed, time slowed); a tap skips it
			Assert.True(Time.timeScale < 0.1f);
			// A Began then an Ended at the same point makes a tap; the two extra frames let the
			// title react before the check.
			Host.Touch(new Vector2(480f, 320f), TouchPhase.Began); Host.Frame();
			Host.Touch(new Vector2(480f, 320f), TouchPhase.Ended); Host.Frames(2);
			Assert.False(Play.Shown("EpisodeTitle"));
			titleSkipped = true;
		}

		Play.NoExceptions();
		Assert.Equal(new Vector3(0f, 0f, -6f), BuzzManager.GetInstance().transform.position);
		Assert.True(titleSkipped);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(glassTop > 1.5f);
		Assert.Equal(0.5f, GameObject.Find("glass").transform.position.y, 3);
		Assert.Equal(Block.BlockState.STATE_PLAY, GameObject.Find("glass").GetComponent<Block>().State);
		Assert.True(alienTop > 4f);
		Assert.Equal(1.2f, GameObject.Find("alien").transform.position.y, 3);
		Assert.NotEqual(Alien.LifeState.STATE_SCENE_BEGIN_ANIM, GameObject.Find("alien").GetComponent<Alien>().GetState());
		Assert.Equal(BlockManager.BlockManagerStates.STATE_PLAY, BlockManager.GetInstance().GetState());
		Assert.Equal(TouchManager.Environment.INGAME, TouchManager.GetInstance().m_Environment);
		// A fresh level 1 starts with five balls and a zero score ("00000"); later tests count
		// down from these.
		Assert.Equal(5, GUI_BallCounter.GetInstance().GetActiveBallCount());
		Assert.True(Play.Shown("bg0") && Play.Shown("bg4"));
		Assert.True(Play.Shown("GUI_Alien_Container_0") && !Play.Shown("GUI_Alien_Container_1"));
		Assert.True(Play.Shown("SCORE") && Play.Shown("00000"));
	}

	[Fact]
	public void DragFromBuzzAimsAndReleaseThrowsTheBallAlongItsPathDraggingBackCancels()
	{
		Play.Reset();
		Play.StartLevel(1);
		Vector2 from = Play.BuzzOnScreen();
		Host.Touch(from, TouchPhase.Began); Host.Frame();
		// Each step moves 32 px further down, so after ten frames the finger is 320 px below Buzz.
		// The release below uses that same point.
		for (int i = 1; i <= 10; i++) { Host.Touch(new Vector2(from.x, from.y - 32f * i), TouchPhase.Moved); Host.Frame(); }
		Assert.True(SlingManager.GetInstance().HasSlingShot());
		Assert.Equal(BuzzManager.State.HOLD, BuzzManager.GetInstance().m_State);
		Assert.True(Play.Shown("gui_aiming_radar(Clone)") && Play.Shown("#Slingshot_Target"));

		Host.Touch(new Vector2(from.x, from.y - 320f), TouchPhase.Ended);
		Host.Frames(20);
		Ball ball = Play.FlyingBall();
		Assert.NotNull(ball);
		// One ball has left the counter, five down to four.
		Assert.Equal(4, GUI_BallCounter.GetInstance().GetActiveBallCount());
		float z = ball.transform.position.z;
		Host.Frames(10);
		// The ball must travel more than 0.5 in z over ten frames, going from Buzz at z = -6
		// toward the block at the centre, while staying above the ground.
		Assert.True(ball.transform.position.z > z + 0.5f);
		Assert.True(ball.transform.position.y > 0.1f);

		// The first throw is given time to finish before a second aim starts.
		Host.Frames(120);
		Host.Touch(from, TouchPhase.Began); Host.Frame();
		for (int i = 1; i <= 10; i++) { Host.Touch(new Vector2(from.x, from.y - 32f * i), TouchPhase.Moved); Host.Frame(); }
		// The drag now climbs 40 px per step, from 320 px below Buzz to 80 px above him (-320 + 10
		// * 40). That pulls back past the start and leaves Buzz in IDLE_BACK.
		for (int i = 1; i <= 10; i++) { Host.Touch(new Vector2(from.x, from.y - 320f + 40f * i), TouchPhase.Moved); Host.Frame(); }
		Assert.Equal(BuzzManager.State.IDLE_BACK, BuzzManager.GetInstance().m_State);
		Host.Touch(new Vector2(from.x, from.y + 80f), TouchPhase.Ended);
		Host.Frames(30);
		// The count is still four, so releasing from IDLE_BACK threw nothing.
		Assert.Equal(4, GUI_BallCounter.GetInstance().GetActiveBallCount());
		Play.NoExceptions();
	}

	// The thrown ball breaks the glass block in its way; the alien it held falls to the ground (the host's contact).
	static void BreakTheTower()
	{
		Play.Throw(0f, 60f, 0);
		// Frames run until the glass disappears, capped at 120 so a miss cannot hang the test.
		for (int i = 0; i < 120 && Play.Shown("glass"); i++) Host.Frame();
		Host.Collide(GameObject.Find("alien"), GameObject.Find("Ground"));
		Host.Frame();
	}

	[Fact]
	public void TheBallBreaksGlassInItsPathAndAnAlienOnTheGroundIsCounted()
	{
		Play.Reset();
		Play.StartLevel(1);
		Play.Throw(0f, 60f, 15);
		Ball ball = Play.FlyingBall();
		for (int i = 0; i < 120 && Play.Shown("glass"); i++) Host.Frame();
		Assert.False(Play.Shown("glass"));
		// The glass rests at y = 0.5 at the world centre, so the ball is within 1.5 of that point
		// when the glass goes.
		Assert.True(Vector3.Distance(ball.transform.position, new Vector3(0f, 0.5f, 0f)) < 1.5f);
		Host.Frames(10);
		// The broken glass scores 25.
		Assert.True(Play.Shown("00025"));

		Host.Collide(GameObject.Find("alien"), GameObject.Find("Ground"));
		Host.Frames(10);
		Assert.Equal(0, AlienManager.GetInstance().GetLeftLive());
		// The grounded alien adds 500, so 25 + 500 shows as "00525".
		Assert.True(Play.Shown("500") && Play.Shown("00525"));
		Play.NoExceptions();
	}

	[Fact]
	public void KillingTheLastAlienWinsShowsTheRewardAndSavesHiscoreStarsAndUnlocksLevel2()
	{
		Play.Reset();
		Play.StartLevel(1);
		BreakTheTower();
		// The reward tally takes many frames; 900 is the cap on waiting for its Next button.
		for (int i = 0; i < 900 && !Play.Shown("buttonNext_envelope"); i++) Host.Frame();

		Assert.Equal(TouchManager.Environment.REWARD_SCREEN, TouchManager.GetInstance().m_Environment);
		Assert.True(Play.Shown("buttonMenu_envelope") && Play.Shown("buttonPrev_envelope"));
		Assert.True(Play.Shown("Star_A") && Play.Shown("Star_B") && !Play.Shown("Star_C"));
		Assert.True(Play.Shown("LabelNewHiScore"));
		Assert.Equal(2, ScoreManager.GetInstance().m_EarnedRewardStars);
		// level 1: unlocked, 2 stars, hi-score 500 (alien) + 25 (glass) + 4 * 2500 (balls left); level 2 unlocked
		string[] saved = File.ReadAllLines(Host.PrefsPath);
		// The value is packed as bit 0 unlocked, stars from bit 1 and hi-score from bit 4. With 2
		// stars and 10525: 1 | 4 | 168400 = 168405.
		Assert.Contains("level_connectedbuildings=" + (1 | 2 << 1 | 10525 << 4), saved);
		// Level 2 stores only the unlocked bit: no stars, no score.
		Assert.Contains("level_dominonorun=1", saved);

		Assert.True(Host.Tap("buttonMenu_envelope"));
		Assert.Equal(TouchManager.Environment.LOADING, TouchManager.GetInstance().m_Environment);
		// Leaving by the Menu button still reports a move on to the next screen, and the level is
		// loading.
		Assert.True(ScoreManager.GetInstance().IsRewardGoToNextScreen());
		Play.NoExceptions();
	}

	// The reward's tally chains effects on its icons (GUI_Effects): one queued after the last has ended runs once, in
	// its turn.
	[Fact]
	public void AnEffectQueuedAfterTheLastHasEndedRunsInItsTurn()
	{
		Play.Reset();
		Transform icon = new GameObject("icon").transform;
		GUI_Effects.AddDelay(icon, 0.1f);
		// Ten frames let the first delay end, so the next two effects are queued after the chain
		// has finished.
		Host.Frames(10);
		GUI_Effects.AddDelay(icon, 0.1f);
		GUI_Effects.AddFlyHideEfect(icon);
		Host.Frames(3);
		// Three frames in, the queued delay is still holding back the hide.
		Assert.True(icon.gameObject.active);
		Host.Frames(10);
		Assert.False(icon.gameObject.active);
		Play.NoExceptions();
	}

	[Fact]
	public void NextOnTheRewardScreenLoadsTheNextLevel()
	{
		Play.Reset();
		Play.StartLevel(1);
		BreakTheTower();
		for (int i = 0; i < 900 && !Play.Shown("buttonNext_envelope"); i++) Host.Frame();
		Assert.True(Host.Tap("buttonNext_envelope"));
		Host.Frames(150);
		Assert.Equal("level_dominonorun", Application.loadedLevelName);
		// Three balls are level 2's count, which differs from level 1's five, so this shows the
		// new level really loaded.
		Assert.Equal(3, GUI_BallCounter.GetInstance().GetActiveBallCount());	// level 2's balls
		Play.NoExceptions();
	}

	// Mid-level, the GUI camera's retry button restarts the level with all its balls (Foul Ball and Never Give Up count
	// it) and its menu button goes back to the menu.
	[Fact]
	public void TheLevelsRetryButtonRestartsItAndItsMenuButtonGoesToTheMenu()
	{
		Play.Reset();
		Play.StartLevel(1);
		Play.Throw(0f, 60f, 100);
		// The throw uses one ball before retry.
		Assert.Equal(4, GUI_BallCounter.GetInstance().GetActiveBallCount());
		Assert.True(Host.Tap("gui_retry"));
		Host.Frames(200);
		Assert.Equal("level_connectedbuildings", Application.loadedLevelName);
		// Retry restores the full five balls and counts once toward both achievements.
		Assert.Equal(5, GUI_BallCounter.GetInstance().GetActiveBallCount());
		Achievments ach = InfoManager.GetInstance().GetAchievmentsManager();
		Assert.Equal(1f, ach.GetProgres(Achievments.bigEvent.FOUL_BALL));
		Assert.Equal(1f, ach.GetProgres(Achievments.bigEvent.TRIER));

		Assert.True(Host.Tap("gui_menu"));
		Host.Frames(200);
		Assert.Equal("LevelSelection", Application.loadedLevelName);
		Assert.Equal(TouchManager.Environment.LEVEL_SELECTION, TouchManager.GetInstance().m_Environment);
		Play.NoExceptions();
	}

	// Level 12 (level_12bombintroduction; levels 1 and 2 don't let Buzz run): a touch held on a run arrow runs Buzz around
	// the world centre, lifting it stops him, and the Runner achievement counts the run.
	[Fact]
	public void ATouchHeldOnARunArrowRunsBuzzAroundTheTowersLiftingItStopsHim()
	{
		Play.Reset();
		Play.StartLevel(12, 300);
		BuzzManager buzz = BuzzManager.GetInstance();
		// ScreenPointOf gives a nullable point; .Value throws if the arrow has no screen position.
		Vector2 arrow = Host.ScreenPointOf(GameObject.Find("gui_arrow_left")).Value;
		Host.Touch(arrow, TouchPhase.Began); Host.Frame();
		// Each move shifts the finger up by at most 29 px so the touch stays held near the arrow
		// across 30 frames.
		for (int i = 0; i < 30; i++) { Host.Touch(arrow + Vector2.up * i, TouchPhase.Moved); Host.Frame(); }
		Assert.Equal(BuzzManager.State.RUNNING, buzz.m_State);
		Vector3 ran = buzz.transform.position;
		Assert.True(ran.x < -0.5f);
		// Buzz stays at horizontal distance 6 from the centre, so running follows a circle rather
		// than a straight line.
		Assert.Equal(6f, new Vector3(ran.x, 0f, ran.z).magnitude, 2);

		Host.Touch(arrow, TouchPhase.Ended); Host.Frames(10);
		Assert.Equal(BuzzManager.State.IDLE, buzz.m_State);
		// After release Buzz is idle and has not moved since the touch ended.
		Assert.Equal(ran, buzz.transform.position);
		Assert.True(InfoManager.GetInstance().GetAchievmentsManager().GetProgres(Achievments.bigEvent.RUNNER) > 0f);
		Play.NoExceptions();
	}

	[Fact]
	public void NoBallsLeftWithTheAlienAliveFailsAndRetryLoadsTheLevelAgain()
	{
		Play.Reset();
		Play.StartLevel(1);
		// Throws at 300 miss the block and use all five balls.
		for (int i = 0; i < 5; i++) Play.Throw(300f, 60f, 40);
		Assert.Equal(0, GUI_BallCounter.GetInstance().GetActiveBallCount());
		for (int i = 0; i < 900 && !Play.Shown("buttonPrev_envelope"); i++) Host.Frame();

		Assert.True(Play.Shown("_FailScreen(Clone)"));
		// The alien survives, so the level ends on the fail screen and not the reward.
		Assert.Equal(1, AlienManager.GetInstance().GetLeftLive());
		Assert.True(Host.Tap("buttonPrev_envelope"));
		Host.Frames(150);

		Assert.Equal("level_connectedbuildings", Application.loadedLevelName);
		// The reload is marked as a restart; the level is back at its start with five balls and
		// input in game.
		Assert.True(InfoManager.GetInstance().m_IsThisLevelRestarted);
		Assert.False(Play.Shown("_FailScreen(Clone)"));
		Assert.True(Play.Shown("glass") && Play.Shown("alien"));
		Assert.Equal(5, GUI_BallCounter.GetInstance().GetActiveBallCount());
		Assert.Equal(TouchManager.Environment.INGAME, TouchManager.GetInstance().m_Environment);
		Play.Throw(0f, 60f, 20);
		// A throw after the restart still gives a flying ball.
		Assert.NotNull(Play.FlyingBall());
		Play.NoExceptions();
	}
}
