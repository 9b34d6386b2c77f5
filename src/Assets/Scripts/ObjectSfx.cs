/*
 * Plays one sound effect for an object, with m_SoundEvent choosing the trigger: scene start, game
 * title, collisions, motion, a swinging box, or animation calls. Apart from AnimationSound,
 * triggers do not play directly. PlayDeafultSound only sets m_IsEnabled and m_StartTime, and
 * Update calls Play once that time has passed, which also records m_SoundBeginTime. Update watches
 * rigidbody speed for the motion-based events, while OnCollisionEnter handles the collision-based
 * ones and refreshes the swing box timer. StopDeafultSound and Dissolve stop the sound and reset
 * the started state.
 */
using UnityEngine;

public class ObjectSfx : MonoBehaviour {

	public SfxManager.Sounds m_SoundEffect;
	public bool m_Loop; // if true the sound loops
	public float m_BeginDelaySec;

	public enum soundEvent
	{
		BALL_COLLISION,
		WHEN_SCENE_BEGIN,
		FIRST_COLLISION,
		ALL_COLLISIONS,
		IN_ANIMATION,
		WHILE_MOVE,
		EPISODE_TITLE,
		WHEN_MOVE_BEGIN,
		SWING_BOX,
		GAME_TITLE,
		NONE
	}
	public soundEvent m_SoundEvent;
	
	public float m_ObjectsSensitivity; // visible as the higher number the later is started sound
	private float m_StartTime = 0f;
	private float m_SoundBeginTime = 0f;
	private bool m_IsEnabled = false;
	private bool m_IsFirstCollision = false;
	private float m_ColisionSoundLastTime = 0f;
	private bool m_IsStarted = false;
	private float m_FadeOutVolume = 0f;
	private bool m_IsMovingEnded = true;
	public float m_Volume0100	= 80.0f;

	// Use this for initialization
	void Start () {

		// NONE returns before SfxManager and volume setup.
		if (m_SoundEvent == soundEvent.NONE) return;

		SfxManager.GetInstance().Init();
		VolumeControl ();

		if (m_SoundEvent == soundEvent.IN_ANIMATION) return; // will play from animation

		// The title sound is armed only while m_SplashScreenHasCome is still false.
		if (m_SoundEvent == soundEvent.GAME_TITLE) {
			if(!InfoManager.GetInstance().m_SplashScreenHasCome)
			{
				InfoManager.GetInstance().Init();
				m_IsEnabled = true;
				m_StartTime = Time.time + m_BeginDelaySec;
			}
		}
		else if (m_SoundEvent == soundEvent.WHEN_SCENE_BEGIN) {
			m_IsEnabled = true;
			m_StartTime = Time.time + 0.5f + m_BeginDelaySec;
		}
		else
		{
			// Other events start disarmed, and the start time becomes a grace period (1.5 s plus
			// the delay) during which OnCollisionEnter ignores hits.
			m_IsEnabled = false;
			m_StartTime = Time.time + 1.5f + m_BeginDelaySec;
		}
	
		m_IsFirstCollision = true;
		m_IsStarted = false;
	}
	
	// Update is called once per frame
	void Update () {

		VolumeControl ();

		if (m_SoundEvent == soundEvent.IN_ANIMATION || m_SoundEvent == soundEvent.NONE) return; // will play from animation

		if(m_IsEnabled)
		{
			if( m_StartTime <= Time.time)
			{
				Play();
				m_IsEnabled = false;
				m_IsStarted = true;
			}
		}

		// The swing box loop starts above speed 1.35 plus sensitivity once the previous swing has
		// ended. A fade begins 2.1 s after the sound last began or a collision refreshed it, and
		// the volume drops by 0.02 per frame from 0.8, which takes 40 frames to reach silence.
		if (m_SoundEvent == soundEvent.SWING_BOX)
		{
			if (!m_IsStarted && m_IsMovingEnded &&
			    gameObject.rigidbody.velocity.magnitude > 1.35f + m_ObjectsSensitivity)
			{
					m_Loop = true;
					SfxManager.GetInstance().SetVolume(m_SoundEffect, 0.8f);
					PlayDeafultSound();
					m_IsStarted = true;
					m_IsMovingEnded = false;
			}
			else if (m_FadeOutVolume > 0)
			{
					m_FadeOutVolume -= 0.02f;
					if (m_FadeOutVolume <= 0)
					{
						StopDeafultSound();
						m_FadeOutVolume = 0f;
					}
					else
					{
						SfxManager.GetInstance().SetVolume(m_SoundEffect, m_FadeOutVolume);
					}
			}
			else if (m_IsStarted && m_SoundBeginTime > 0 && m_SoundBeginTime + 2.1f < Time.time)
			{
				m_FadeOutVolume = 0.8f;
			}

			// A speed under 0.1 marks the swing as ended, which allows the next start.
			if (m_IsStarted && !m_IsMovingEnded)
			{		
				Vector3 vel = gameObject.rigidbody.velocity;
				if (vel.magnitude < 0.1f)
				{
					m_IsMovingEnded = true;
				}
			}
		}
		else if (m_SoundEvent == soundEvent.WHILE_MOVE) {
			// Starts above 0.15 plus sensitivity and stops below 0.05, so a speed between the two
			// neither starts nor stops the loop.
			if (!m_IsStarted)
			{
				Vector3 vel = gameObject.rigidbody.velocity;
				if (vel.magnitude > 0.15f + m_ObjectsSensitivity)
				{
					m_Loop = true;
					PlayDeafultSound();
					m_IsStarted = true;

					if(m_SoundEffect == SfxManager.Sounds.TS_HugeBallRoll_2a)
					{
						SfxManager.GetInstance().Play(SfxManager.Sounds.TS_BallStart_1a, 1.0f, 0.8f);
					}
				}
			}
			
			if (m_IsStarted)
			{
				Vector3 vel = gameObject.rigidbody.velocity;
				if (vel.magnitude < 0.05f)
				{
					StopDeafultSound();

					if(m_SoundEffect == SfxManager.Sounds.TS_HugeBallRoll_2a)
					{
						SfxManager.GetInstance().Play(SfxManager.Sounds.TS_BallEnd_1a, 1.0f, 0.8f);
					}
				}
			}
		}
		else if (m_SoundEvent == soundEvent.WHEN_MOVE_BEGIN) {
			if (!m_IsStarted && gameObject.rigidbody.velocity.magnitude > 0.15f + m_ObjectsSensitivity)
			{
					PlayDeafultSound();
					m_IsStarted = true;
			}
			else if (m_IsStarted && m_SoundBeginTime + 1f < Time.time)
			{
				// Allows another trigger one second after the sound began.
				m_IsStarted = false;
			}
		}
		
	}
	
	void Play()
	{
		// Only GAME_TITLE, NONE and IN_ANIMATION ignore ScoreManager's in-game sound switch.
		if(m_SoundEvent != soundEvent.GAME_TITLE &&
		   m_SoundEvent != soundEvent.NONE &&
		   m_SoundEvent != soundEvent.IN_ANIMATION &&
		   ScoreManager.GetInstance().m_DoIngameSfx == false)
		{
			return;
		}
		if (m_Loop == true){
			SfxManager.GetInstance().Loop(m_SoundEffect, true);
			SfxManager.GetInstance().AddSfxToHandlingList(m_SoundEffect);
		}

		// Maps m_Volume0100 from 0 to 100 onto 0 to 1, so 80 gives 0.8.
		SfxManager.GetInstance().Play(m_SoundEffect, 1.0f, m_Volume0100*0.01f);

		m_SoundBeginTime = Time.time;
	}

	// this is here, because the value should be changed, during the game
	private void VolumeControl()
	{
		m_Volume0100 = (m_Volume0100 < 0) ?  0 : ((m_Volume0100 > 100) ? 100 : m_Volume0100);
	}
	private void OnCollisionEnter(Collision col)
	{
		// Collisions are ignored during the start grace period and within 0.25 s of the last
		// collision sound.
		if (!m_IsEnabled && m_StartTime > Time.time)
			return;
		if (m_ColisionSoundLastTime + 0.25f > Time.time)
			return;

		bool play = false;
		switch (m_SoundEvent)
		{
			case soundEvent.BALL_COLLISION :
				if (col.collider.tag == "BallTag" && !SfxManager.GetInstance().IsPlaying(m_SoundEffect)){
					play = true;
				}

				break;
			case soundEvent.FIRST_COLLISION :
				if (m_IsFirstCollision)
				{	Vector3 vel = rigidbody.velocity;
					if (vel.magnitude > 1.1f + m_ObjectsSensitivity)
					{
						play = true;
					}
				}
				break;
			case soundEvent.ALL_COLLISIONS :
				{	Vector3 vel = rigidbody.velocity;
					if (vel.magnitude > 0.9f + m_ObjectsSensitivity)
					{
						play = true;
					}
				}
				break;
			// Swing box collisions start the loop at a lower speed, 0.4 plus sensitivity. While
			// the loop plays, each such hit pushes back the fade by resetting m_SoundBeginTime,
			// and the cooldown stays unchanged.
			case soundEvent.SWING_BOX :
				if (!m_IsStarted && gameObject.rigidbody.velocity.magnitude > 0.4f + m_ObjectsSensitivity)
				{
						m_Loop = true;
						SfxManager.GetInstance().SetVolume(m_SoundEffect, 0.8f);
						PlayDeafultSound();
						m_IsStarted = true;
						m_IsMovingEnded = false;
						m_FadeOutVolume = 0f;
				}
				else if (m_IsStarted)
				{
					if (gameObject.rigidbody.velocity.magnitude > 0.4f + m_ObjectsSensitivity)
					{
						m_SoundBeginTime = Time.time;
					}
				}
				break;

		}
		if(play)
		{
			PlayDeafultSound();
			// Clearing this makes FIRST_COLLISION play at most once until Start runs again.
			m_IsFirstCollision = false;
			m_ColisionSoundLastTime = Time.time;
		}

	}
	
	public void PlayDeafultSound()
	{
		m_StartTime = Time.time + m_BeginDelaySec;
		m_IsEnabled = true;
	}
	public void StopDeafultSound()
	{
		SfxManager.GetInstance().Stop(m_SoundEffect);
		m_IsStarted = false;
		m_SoundBeginTime = 0f;
	}
	
	
	// USED BY ANIMATIONS
	public void AnimationSound(SfxManager.Sounds _sound){
		// Plays at once, bypassing the arming delay and the in-game switch, and clears m_Loop.
		m_Loop = false;
		m_SoundEffect = _sound;
		SfxManager.GetInstance().Play (m_SoundEffect, 1.0f, m_Volume0100 * 0.01f);
	}
	
	// USED BY TUTORIAL
	public bool IsBallImpactSfx()
	{
		return m_SoundEvent == soundEvent.BALL_COLLISION;
	}
	
	
	public void Dissolve()
	{
		// stop sounds - called when scene do change
		if (m_SoundEvent == soundEvent.WHILE_MOVE || m_Loop == true)
		{
			StopDeafultSound();
		}
		
	}
}
