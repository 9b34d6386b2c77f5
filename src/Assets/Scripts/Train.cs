/*
 * Splits a train into a root Train and helper Trains on its collider-bearing children, so that a
 * ball hitting any part reaches the root. The root then stops the object named "Steam_machine". An
 * in-line train stops by switching off its child hinge motors and making its rigidbodies
 * kinematic. A circle train stops by zeroing the motor of a sibling "Cube" hinge. Once the stop
 * time ends, Update restarts the motion. A sound state machine runs start, loop, whistle and end
 * clips until the reward screen latches everything silent.
 */
using UnityEngine;

public class Train : MonoBehaviour 
{
	public static float STOP_TIME = 1.5f;
	/// <summary>
	/// Base gap between whistles in seconds; the real gap is this plus up to this again.
	/// </summary>
	private float m_WhistleRandom = 4.5f;

	public bool m_IsOnBigCircle = false;
	public bool m_IsVagon = false;
	bool m_IsChild = false;
	Train m_Parent;
	/// <summary>
	/// Time when a pending restart fires; 0 means no stop is pending.
	/// </summary>
	float m_StopTimeEnd = 0;
	float m_TrainCircleSpeed = 0;
	bool m_GameEnd = false;

	// Sound ---
	enum sfx
	{
		NO,
		BEGIN,
		MAIN,
		END,
		STOP,
		STOPALL
	}
	sfx m_Sfx = sfx.NO;
	float m_SfxTime = 0;
	float m_SfxWhistleRandomTime = 0;
	// End Sound ---

	// Use this for initialization
	void Start () 
	{
		Transform trains = gameObject.transform;
		// Each added child Train runs its own Start, so collider children further down forward
		// hits up one level at a time.
		for (int i =0; i < trains.childCount; i++)
		{
			if ( trains.GetChild(i).gameObject.GetComponent<BoxCollider>() || trains.GetChild(i).gameObject.GetComponent<CapsuleCollider>())
			{
				trains.GetChild(i).gameObject.AddComponent<Train>();
				trains.GetChild(i).gameObject.GetComponent<Train>().SetAsChild(this);
			}
		}
		m_Sfx = sfx.NO;
	}



	public void SetAsChild(Train parent)
	{
		m_Parent = parent;
		m_IsChild = true;
	}

	// Update is called once per frame
	void	Update () 
	{
		if ( m_GameEnd) return;

		// The restart check runs before the reward-screen check, so a stop that has ended still
		// restarts on the frame the game ends.
		if ( m_StopTimeEnd > 0 && m_StopTimeEnd < Time.time)
		{
			m_StopTimeEnd = 0;
			PlayMySound( sfx.BEGIN);
			if ( m_IsOnBigCircle)
				RestartCircle();
			else
				RestartInlineTrain();
		}
		if ( TouchManager.GetInstance().m_Environment == TouchManager.Environment.REWARD_SCREEN)
		{
			m_GameEnd = true;
			PlayMySound( sfx.STOPALL);
			return;
		}
		UpdateSfx();

		// SetKinematic(true) schedules this release 0.2 s ahead, so physics comes back long before
		// the stop time ends.
		if (m_KinematicReleaseTime > 0 && m_KinematicReleaseTime < Time.time)
		{
			SetKinematic(gameObject.transform, false);
			m_KinematicReleaseTime = 0;
		}
	}

	void	OnCollisionEnter ( Collision col)
	{
		if ( col.collider.tag != "BallTag") return;
		ShootedBallNotify();
	}

	public void	ShootedBallNotify ()
	{
		// Child Trains hold no state of their own and only forward to the Train that created them.
		if ( m_IsChild)
		{
			m_Parent.ShootedBallNotify();
			return;
		}
		ApplyCollisionToMachine();
		// The machine is always stopped, and only a wagon off the big circle also freezes its own
		// body.
		if ( m_IsVagon && !m_IsOnBigCircle)
		{
			Freez(true);
		}
	}

	float m_KinematicReleaseTime = 0;
	public void Freez(bool stop)
	{
		// Ends 0.1 s before Stop's own end time; for example a stop at t=10 restarts this wagon at
		// 11.4 and the machine at 11.5.
		m_StopTimeEnd = Time.time + STOP_TIME-0.1f;
		SetKinematic( gameObject.transform, true);
	}

	void SetKinematic ( Transform trans, bool isIt)
	{
		for (int i = 0; i < trans.childCount; i++)
		{
			SetKinematic(trans.GetChild(i), isIt);
		}
		// The recursion is depth-first, so every descendant rigidbody is switched, not just the
		// direct children.
		if ( trans.rigidbody)
			trans.rigidbody.isKinematic = isIt;
		if ( isIt)
			m_KinematicReleaseTime = Time.time + 0.2f;

	}
	void	ApplyCollisionToMachine ()
	{
		// Looks among siblings first and falls back to a scene-wide name search when the train has
		// no parent.
		if (transform.parent != null)
			transform.parent.FindChild("Steam_machine").GetComponent<Train>().Stop();
		else
			GameObject.Find("Steam_machine").GetComponent<Train>().Stop();
	}
	public void		Stop ()
	{
		m_StopTimeEnd = Time.time + STOP_TIME;
		PlayMySound(sfx.END);
		if (m_IsOnBigCircle)
			StopCircle();
		else
			StopInLineTrain();
	}

	void	StopInLineTrain ()
	{
		{
			HingeJoint hj;
			GameObject go = gameObject;
			for (int i =0; i < go.transform.childCount; i++)
			{
				hj = go.transform.GetChild(i).GetComponent<HingeJoint>();
				if (hj && hj.useMotor)
				{
					hj.useMotor = false;
				}
			}
		}

		SetKinematic(gameObject.transform, true);
	}
	void	RestartInlineTrain ()
	{
		SetKinematic(gameObject.transform, false);

		if ( m_IsVagon) return;

		{
			HingeJoint hj;
			GameObject go = gameObject;
			for (int i =0; i < go.transform.childCount; i++)
			{
				hj = go.transform.GetChild(i).GetComponent<HingeJoint>();
				if (hj)
				{
					hj.useMotor = true;
				}
			}
		}
	}

	// big circle train
	void	StopCircle ()
	{
		Transform rotaterTranform = gameObject.transform.parent.FindChild("Cube");
		if (rotaterTranform)
		{
			HingeJoint hj = rotaterTranform.gameObject.GetComponent<HingeJoint>();
			if (hj)
			{
				JointMotor jm = hj.motor;
				// A speed is saved only when it is non-zero, so a second Stop while stopped keeps
				// the saved speed; for example 90 is saved and zeroed, and a repeat sees 0 and
				// leaves 90.
				if (jm.targetVelocity != 0)
				{
					m_TrainCircleSpeed = jm.targetVelocity;
					jm.targetVelocity = 0;
					hj.motor = jm;
				}
			}
		}
	}
	void	RestartCircle ()
	{
		Transform rotaterTranform = gameObject.transform.parent.FindChild("Cube");
		if (rotaterTranform)
		{
			HingeJoint hj = rotaterTranform.gameObject.GetComponent<HingeJoint>();
			if (hj)
			{
				JointMotor jm = hj.motor;
				jm.targetVelocity = m_TrainCircleSpeed;
				hj.motor = jm;
			}
		}
	}


	void PlayMySound( sfx _sfx)
	{
		// STOPALL latches, and once it is set no other sound can replace it.
		if ( m_IsVagon || m_IsChild || m_Sfx == sfx.STOPALL || !ScoreManager.GetInstance().m_DoIngameSfx) return;
		m_Sfx = _sfx;
		m_SfxTime =  Time.time;

		switch (m_Sfx)
		{
			case sfx.BEGIN:
			{
				SfxManager.GetInstance().Play(SfxManager.Sounds.TS_TrainStart_1a, 1, 0.8f);
				break;
			}
			case sfx.MAIN:
			{
				SfxManager.GetInstance().Loop( SfxManager.Sounds.TS_TrainLoop_1a, true);
				SfxManager.GetInstance().Play(SfxManager.Sounds.TS_TrainLoop_1a, 1, 0.8f);
				SfxManager.GetInstance().AddSfxToHandlingList(SfxManager.Sounds.TS_TrainLoop_1a);
				// Schedules the first whistle 4.5 to 9 s ahead; for example Random.value 0.5 gives
				// 6.75 s.
				m_SfxWhistleRandomTime = Time.time + m_WhistleRandom + Random.value*m_WhistleRandom;
				break;
			}
			case sfx.END:
			{
				SfxManager.GetInstance().RemoveFromHandlingList(SfxManager.Sounds.TS_TrainLoop_1a, true);
				SfxManager.GetInstance().Play( SfxManager.Sounds.TS_TrainEnd_1a, 1, 0.8f);
				break;
			}
			case sfx.STOP:
			{
				SfxManager.GetInstance().RemoveFromHandlingList(SfxManager.Sounds.TS_TrainLoop_1a, true);
				break;
			}
			case sfx.STOPALL:
			{
				SfxManager.GetInstance().Stop( SfxManager.Sounds.TS_TrainStart_1a);
				SfxManager.GetInstance().Stop( SfxManager.Sounds.TS_TrainLoop_1a);
				SfxManager.GetInstance().Stop( SfxManager.Sounds.TS_TrainEnd_1a);
				break;
			}
			case sfx.NO:
			{
				break;
			}
		}


	}
	void UpdateSfx()
	{
		if ( m_IsVagon || m_IsChild)
		{
			if (m_Sfx != sfx.NO)
				Debug.Log(" Train component play sound < "+m_Sfx+" > at: "+Time.time);
			return;
		}

		// END and STOP have no case here, so the state holds until a restart plays BEGIN.
		switch( m_Sfx)
		{
			case sfx.NO:
			{
				PlayMySound( sfx.BEGIN);
				break;
			}
			case sfx.BEGIN:
			{
				// Moves on to the loop after 2.7 s, or sooner if the start clip has already
				// stopped.
				if ( m_SfxTime+2.7f < Time.time || !SfxManager.GetInstance().IsPlaying( SfxManager.Sounds.TS_TrainStart_1a))
				{
					PlayMySound(sfx.MAIN);
				}
				break;
			}
			case sfx.MAIN:
			{
				if ( m_SfxWhistleRandomTime < Time.time)
				{
					if ( Random.value < 0.5f)
						SfxManager.GetInstance().Play( SfxManager.Sounds.TS_TrainWhistle_1a, 1, 0.8f);
					else
						SfxManager.GetInstance().Play( SfxManager.Sounds.TS_TrainWhistle_2a, 1, 0.8f);
					m_SfxWhistleRandomTime = Time.time + m_WhistleRandom + Random.value* m_WhistleRandom;
				}
				break;
			}
		}
	}
	public void TriggerRewerseMe()
	{
	}
}
