using System.Linq;
using UnityEngine;
using Xunit;

// The level pieces and the special balls, each in a level of the level table, started from the menu.
public class PiecesTests
{
	// A throw to the side by x (200: to the left, the level's pieces), then frames until the ball leaves its
	// path on what it hit (it is then dynamic); the flying ball.
	static Ball ThrowAt(float x)
	{
		// 15 frames so the ball is in flight when FlyingBall looks for it.
		Play.Throw(x, 60f, 15);
		Ball ball = Play.FlyingBall();
		// Stops at the first frame the ball is no longer kinematic, or after 90 frames.
		for (int i = 0; i < 90 && ball.rigidbody.isKinematic; i++) Host.Frame();
		return ball;
	}

	// Level 12 (level_12bombintroduction): the bomb is held still while the blocks drop in, then armed; the ball's
	// hit lights it, half a second later it explodes, pushing the block its blast reaches, and is gone.
	[Fact]
	public void ABombArmsWhenTheOpeningEndsIsLitByAHitAndExplodesPushingBlocks()
	{
		Play.Reset();
		Play.StartLevel(12, 0);
		// Started with zero frames, so this waits for the blocks' drop-in to begin and checks the
		// bomb while it runs.
		for (int i = 0; i < 60 && BlockManager.GetInstance().GetState() != BlockManager.BlockManagerStates.STATE_BEGIN_ANIMATION; i++) Host.Frame();
		GameObject bomb = GameObject.Find("bomb"), wood = GameObject.Find("wood");
		Assert.True(bomb.rigidbody.isKinematic);
		Host.Frames(120);
		// After the opening the bomb is armed: no longer kinematic.
		Assert.True(Play.Shown("bomb") && !bomb.rigidbody.isKinematic);

		Ball ball = ThrowAt(200f);
		Host.Collide(ball.gameObject, bomb);
		Host.Frames(20);
		// Still there 20 frames after the hit; it explodes within the next 13.
		Assert.True(Play.Shown("bomb"));
		Host.Frames(13);
		// The blast's reach on the wood is given as a host contact.
		Host.Collide(bomb, wood);
		Host.Frames(10);
		Assert.False(Play.Shown("bomb"));
		// Pushed toward -x, away from the bomb.
		Assert.True(wood.rigidbody.velocity.x < -5f);
		Play.NoExceptions();
	}

	// Level 12: a biscuit block breaks at the ball's third hit, a wooden one shortly after it lands on the ground
	// (and not by the ball), a metal one never.
	[Fact]
	public void BlocksTakeTheBallsHitsByTheirMaterial()
	{
		Play.Reset();
		Play.StartLevel(12);
		Ball ball = ThrowAt(200f);
		GameObject biscuit = GameObject.Find("biscuit"), wood = GameObject.Find("wood"), metal = GameObject.Find("metal");
		// Each pass hits all three blocks once; the biscuit must still be up before each hit, so
		// it breaks only at the third.
		for (int hit = 1; hit <= 3; hit++)
		{
			Assert.True(Play.Shown("biscuit"));
			Host.Collide(ball.gameObject, biscuit);
			Host.Collide(ball.gameObject, metal);
			Host.Collide(ball.gameObject, wood);
			Host.Frame();
		}
		Host.Frames(20);
		Assert.False(Play.Shown("biscuit"));
		Assert.True(Play.Shown("metal") && Play.Shown("wood"));
		wood.rigidbody.velocity = Vector3.down * 5f;	// the host's physics: the block falls on the ground
		Host.Collide(wood, GameObject.Find("Ground"));
		Host.Frames(20);
		// Gone after landing, though three ball hits left it standing.
		Assert.False(Play.Shown("wood"));
		Assert.True(Play.Shown("metal"));
		Play.NoExceptions();
	}

	// Level 54 (level_nb_27_starpipe): the ball thrown into the pipe's front comes out at its back, at the star.
	[Fact]
	public void APipeSwallowsTheBallCarriesItAndEjectsItAtTheStarThatCountsOnce()
	{
		Play.Reset();
		Play.StartLevel(54);
		Ball ball = ThrowAt(200f);
		GameObject trigger = GameObject.Find("pipeTrigger"), exit = GameObject.Find("pipeTriggerOut");
		// Entering the pipe's trigger takes the ball out of flight at once.
		Host.Collide(ball.gameObject, trigger);
		Host.Frame();
		Assert.Null(Play.FlyingBall());
		Host.Frames(30);
		Ball ejected = Play.FlyingBall();
		Assert.NotNull(ejected);
		// Ejected at the out trigger's position.
		Assert.True(Vector3.Distance(exit.transform.position, ejected.transform.position) < 0.01f);
		// Moving toward +z, out of the pipe's back.
		Assert.True(ejected.rigidbody.velocity.z > 1f);

		Host.Collide(ejected.gameObject, GameObject.Find("star"));
		// A second contact with the same star adds nothing: one star is counted.
		Host.Collide(ejected.gameObject, GameObject.Find("star"));
		Host.Frame();
		Assert.False(Play.Shown("star"));
		Assert.Equal(1, ScoreManager.GetInstance().m_ShootedStars);
		Assert.Equal(1f, InfoManager.GetInstance().GetAchievmentsManager().GetProgres(Achievments.bigEvent.COLLECTOR));
		Assert.Equal(1f, InfoManager.GetInstance().GetAchievmentsManager().GetProgres(Achievments.bigEvent.STAR_COMMAND));
		Play.NoExceptions();
	}

	static HingeJoint Joint(string name) { return GameObject.Find(name).GetComponent<HingeJoint>(); }

	// Level 43 (level_buttonintro): the motor of the mill, hinged to the world, waits for the opening's end; a hit
	// button turns on its machine's motor; a contact with a gear reverses both gears, once in 2 s; a wheel in the
	// train's zone reverses the train's wheels.
	[Fact]
	public void ButtonsAndTriggersSwitchMotors()
	{
		Play.Reset();
		Play.StartLevel(43, 0);
		for (int i = 0; i < 60 && BlockManager.GetInstance().GetState() != BlockManager.BlockManagerStates.STATE_BEGIN_ANIMATION; i++) Host.Frame();
		// Two frames into the drop-in the mill's motor is still off.
		Host.Frames(2);
		Assert.False(Joint("mill").useMotor);
		Host.Frames(150);
		Assert.True(Joint("mill").useMotor);
		// Once it runs, no FixMotor is left on the mill.
		Assert.Null(GameObject.Find("mill").GetComponent<FixMotor>());

		Ball ball = ThrowAt(200f);
		Host.Collide(ball.gameObject, GameObject.Find("ButtonOnOff"));
		// Checked with no frame between: the switch happens on the contact itself.
		Assert.True(Joint("wheel").useMotor);
		Assert.True(Play.Shown("ButtonOn") && !Play.Shown("Button_Off"));

		Host.Collide(ball.gameObject, GameObject.Find("gear1"));
		// The second contact falls within the 2 s, so the axes flip once, not back.
		Host.Collide(ball.gameObject, GameObject.Find("gear1"));
		Assert.Equal(new Vector3(0f, 0f, -1f), Joint("gear1").axis);
		Assert.Equal(new Vector3(0f, 0f, -1f), Joint("gear2").axis);

		// A wheel entering the train's zone reverses both wheels.
		Host.Collide(GameObject.Find("wheel1"), GameObject.Find("turn"));
		Assert.Equal(Vector3.left, Joint("wheel1").axis);
		Assert.Equal(Vector3.left, Joint("wheel2").axis);
		Play.NoExceptions();
	}

	// Level 43: the ball stops the train's engine (its wheels' motors), which starts again after 1.5 s.
	[Fact]
	public void ATrainStopsWhenHitAndStartsAgain()
	{
		Play.Reset();
		Play.StartLevel(43);
		Ball ball = ThrowAt(200f);
		Host.Collide(ball.gameObject, GameObject.Find("Steam_machine"));
		Host.Frame();
		// Stopped by the next frame; 100 frames later both motors run again.
		Assert.False(Joint("wheel1").useMotor || Joint("wheel2").useMotor);
		Host.Frames(100);
		Assert.True(Joint("wheel1").useMotor && Joint("wheel2").useMotor);
		Play.NoExceptions();
	}

	// Level 49 (level_j_3): the cage (a block named cage holding jessie and other parts) gets one JessieCage, and
	// Jessie plays her hit when the ball hits the cage.
	[Fact]
	public void TheCageHoldsJessieWhoIsHitWithIt()
	{
		Play.Reset();
		Play.StartLevel(49);
		GameObject cage = GameObject.Find("cage");
		// One JessieCage, though the cage holds several parts.
		Assert.Single(cage.GetComponents<JessieCage>());
		Ball ball = ThrowAt(200f);
		Host.Collide(ball.gameObject, cage);
		Assert.True(GameObject.Find("jessie").animation.IsPlaying("jessie_cagehit"));
		Play.NoExceptions();
	}

	// A tap anywhere while the ball flies (the ball's action).
	static void TapInFlight()
	{
		Host.Touch(new Vector2(480f, 480f), TouchPhase.Began); Host.Frame();
		Host.Touch(new Vector2(480f, 480f), TouchPhase.Ended); Host.Frame();
	}

	// Level 49's second ball, an impact ball: a tap in flight speeds it along its path.
	[Fact]
	public void ATapInFlightSpeedsTheImpactBall()
	{
		Play.Reset();
		Play.StartLevel(49);
		// This throw, 300 pixels to the side, spends level 49's first ball, so the next one is the
		// impact ball.
		Play.Throw(300f, 60f, 90);
		Play.Throw(200f, 60f, 20);
		Ball ball = Play.FlyingBall();
		Assert.Equal(InfoManager.BallType.TYPE_ImpactBall, ball.m_BallType);
		Vector3 p0 = ball.transform.position;
		Host.Frames(4);
		float before = Vector3.Distance(p0, ball.transform.position);
		TapInFlight();
		Vector3 p1 = ball.transform.position;
		Host.Frames(4);
		Assert.Equal(2, ball.m_ActionPhase);
		// More than twice the distance of the 4 frames before the tap.
		Assert.True(Vector3.Distance(p1, ball.transform.position) > 2f * before);
		Play.NoExceptions();
	}

	// Level 48 (level_j_2): its first ball, a bomb ball, explodes at a tap in flight, pushing the block it reaches,
	// and is gone; the second, a puffer ball, inflates at a tap and floats up until it pops.
	[Fact]
	public void ATapInFlightExplodesTheBombBallAndInflatesThePuffer()
	{
		Play.Reset();
		Play.StartLevel(48);
		Play.Throw(200f, 60f, 20);
		Ball bomb = Play.FlyingBall();
		Assert.Equal(InfoManager.BallType.TYPE_BombBall, bomb.m_BallType);
		TapInFlight();
		Assert.Equal("BombTag", bomb.tag);
		GameObject wood = GameObject.Find("wood");
		Host.Collide(bomb.gameObject, wood);
		Assert.True(wood.rigidbody.velocity.magnitude > 5f);
		Host.Frames(15);
		// Unity's == reports a destroyed object as null.
		Assert.True(bomb == null);

		Host.Frames(60);
		Play.Throw(200f, 60f, 20);
		Ball puffer = Play.FlyingBall();
		Assert.Equal(InfoManager.BallType.TYPE_PufferBall, puffer.m_BallType);
		float size = puffer.transform.GetChild(0).localScale.x;
		TapInFlight();
		Host.Frames(20);
		// Over five times its size.
		Assert.True(puffer.transform.GetChild(0).localScale.x > 5f * size);
		Assert.True(puffer.constantForce.force.y > 0f);
		Host.Frames(130);
		// Gone once it pops.
		Assert.True(puffer == null);
		Play.NoExceptions();
	}

	// Level 49: the ball breaks the laser gift box, whose bonus icon flies to Buzz and gives an auto ball.
	[Fact]
	public void ABonusBlockGivesItsBonusBall()
	{
		Play.Reset();
		Play.StartLevel(49);
		Ball ball = ThrowAt(200f);
		// 3 balls left after this throw.
		Assert.Equal(3, GUI_BallCounter.GetInstance().GetActiveBallCount());
		Host.Collide(ball.gameObject, GameObject.Find("gift"));
		Host.Frame();
		Assert.False(Play.Shown("gift"));
		Assert.True(Play.Shown("#Bonus_Jet"));
		Host.Frames(40);
		Assert.False(Play.Shown("#Bonus_Jet"));
		// The bonus adds one: 4.
		Assert.Equal(4, GUI_BallCounter.GetInstance().GetActiveBallCount());
		Assert.Equal(InfoManager.BallType.TYPE_AutoBall, GUI_BallCounter.GetInstance().GetNextBallType());
		Assert.Equal(InfoManager.BallType.TYPE_AutoBall, BuzzManager.GetInstance().m_Weapon);

		// a short run puts the ball in hand back; the auto ball, held aimed to the other side, fires along this aim
		Vector2 arrow = Host.ScreenPointOf(GameObject.Find("gui_arrow_left")).Value;
		Host.Touch(arrow, TouchPhase.Began); Host.Frame();
		for (int i = 0; i < 5; i++) { Host.Touch(arrow + Vector2.up * i, TouchPhase.Moved); Host.Frame(); }
		Host.Touch(arrow, TouchPhase.Ended); Host.Frames(10);
		Vector2 from = Play.BuzzOnScreen();
		Host.Touch(from, TouchPhase.Began); Host.Frame();
		// 70 frames held aimed 200 pixels left of Buzz at y 60; the auto ball fires while the
		// touch is down.
		for (int i = 0; i < 70; i++) { Host.Touch(new Vector2(from.x - 200f, 60f), TouchPhase.Moved); Host.Frame(); }
		Ball[] shots = Object.FindObjectsOfType<Ball>().Where(b => b.m_BallType == InfoManager.BallType.TYPE_AutoBall && b.m_BallState == Ball.BallState.STATE_SHOT).ToArray();
		Assert.NotEmpty(shots);
		Assert.All(shots, b => Assert.True(b.transform.position.x > 0.3f));
		Play.NoExceptions();
	}

	// Level 12: the crate's ObjectSfx loops its sound from when the ball hits it (in place of the ball's own).
	[Fact]
	public void AnObjectSoundsOnItsEvent()
	{
		Play.Reset();
		Play.StartLevel(12);
		Ball ball = ThrowAt(200f);
		Host.Frames(5);
		// Not playing before the crate is hit, with the ball already in flight.
		Assert.False(SfxManager.GetInstance().IsPlaying(SfxManager.Sounds.TS_WoodImpact_1a));
		Host.Collide(ball.gameObject, GameObject.Find("crate"));
		Host.Frame();
		Assert.True(SfxManager.GetInstance().IsPlaying(SfxManager.Sounds.TS_WoodImpact_1a));
		Play.NoExceptions();
	}
}
