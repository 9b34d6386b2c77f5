using System.Linq;
using UnityEngine;
using Xunit;

// L3's level pieces and L4's special balls, each in a level of the level table, started from the menu.
public class PiecesTests
{
	static Vector2 BuzzOnScreen() { return Host.ScreenPointOf(GameObject.FindGameObjectWithTag("Player")).Value; }

	// A drag from Buzz pulled down to y (x to the side), released; then the given frames.
	static void Throw(float x, float y, int frames)
	{
		Vector2 from = BuzzOnScreen();
		Host.Drag(from, new Vector2(from.x + x, y));
		Host.Frames(frames);
	}

	static Ball FlyingBall() { return Object.FindObjectsOfType<Ball>().FirstOrDefault(b => b.m_BallState == Ball.BallState.STATE_SHOT); }

	static bool Shown(string name) { return GameObject.Find(name) != null; }

	// A throw to the side by x (200: to the left, the level's pieces), then frames until the ball leaves its
	// path on what it hit (it is then dynamic); the flying ball.
	static Ball ThrowAt(float x)
	{
		Throw(x, 60f, 15);
		Ball ball = FlyingBall();
		for (int i = 0; i < 90 && ball.rigidbody.isKinematic; i++) Host.Frame();
		return ball;
	}

	[Fact]
	public void ABombArmsWhenTheOpeningEndsIsLitByAHitAndExplodesPushingBlocks()
	{
		Play.Reset();
		Play.StartLevel(12, 0);
		for (int i = 0; i < 60 && BlockManager.GetInstance().GetState() != BlockManager.BlockManagerStates.STATE_BEGIN_ANIMATION; i++) Host.Frame();
		GameObject bomb = GameObject.Find("bomb"), wood = GameObject.Find("wood");
		Assert.True(bomb.rigidbody.isKinematic);
		Host.Collide(wood, bomb);
		Host.Frames(120);
		Assert.True(Shown("bomb") && !bomb.rigidbody.isKinematic);

		Ball ball = ThrowAt(200f);
		Host.Collide(ball.gameObject, bomb);
		Host.Frames(20);
		Assert.True(Shown("bomb"));
		Host.Frames(13);
		Host.Collide(bomb, wood);
		Host.Frames(10);
		Assert.False(Shown("bomb"));
		Assert.True(wood.rigidbody.velocity.x < -5f);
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
		Host.Collide(ball.gameObject, trigger);
		Host.Frame();
		Assert.Null(FlyingBall());
		Host.Frames(30);
		Ball ejected = FlyingBall();
		Assert.NotNull(ejected);
		Assert.True(Vector3.Distance(exit.transform.position, ejected.transform.position) < 0.01f);
		Assert.True(ejected.rigidbody.velocity.z > 1f);

		Host.Collide(ejected.gameObject, GameObject.Find("star"));
		Host.Collide(ejected.gameObject, GameObject.Find("star"));
		Host.Frame();
		Assert.False(Shown("star"));
		Assert.Equal(1, ScoreManager.GetInstance().m_ShootedStars);
		Assert.Equal(1f, InfoManager.GetInstance().GetAchievmentsManager().GetProgres(Achievments.bigEvent.COLLECTOR));
		Assert.Equal(1f, InfoManager.GetInstance().GetAchievmentsManager().GetProgres(Achievments.bigEvent.STAR_COMMAND));
		Play.NoExceptions();
	}

	static HingeJoint Joint(string name) { return GameObject.Find(name).GetComponent<HingeJoint>(); }

	// Level 43 (level_buttonintro): the mill's motor waits for the opening's end; a hit button turns on its
	// machine's motor; a contact with a gear reverses both gears, once in 2 s; a wheel in the train's zone reverses
	// the train's wheels.
	[Fact]
	public void ButtonsAndTriggersSwitchMotors()
	{
		Play.Reset();
		Play.StartLevel(43, 0);
		for (int i = 0; i < 60 && BlockManager.GetInstance().GetState() != BlockManager.BlockManagerStates.STATE_BEGIN_ANIMATION; i++) Host.Frame();
		Host.Frames(2);
		Assert.False(Joint("mill").useMotor);
		Host.Frames(150);
		Assert.True(Joint("mill").useMotor);
		Assert.Null(GameObject.Find("mill").GetComponent<FixMotor>());

		Ball ball = ThrowAt(200f);
		Host.Collide(ball.gameObject, GameObject.Find("ButtonOnOff"));
		Assert.True(Joint("wheel").useMotor);
		Assert.True(Shown("ButtonOn") && !Shown("Button_Off"));

		Host.Collide(ball.gameObject, GameObject.Find("gear1"));
		Host.Collide(ball.gameObject, GameObject.Find("gear1"));
		Assert.Equal(new Vector3(0f, 0f, -1f), Joint("gear1").axis);
		Assert.Equal(new Vector3(0f, 0f, -1f), Joint("gear2").axis);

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
		Assert.False(Joint("wheel1").useMotor || Joint("wheel2").useMotor);
		Host.Frames(100);
		Assert.True(Joint("wheel1").useMotor && Joint("wheel2").useMotor);
		Play.NoExceptions();
	}
}
