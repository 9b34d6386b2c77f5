/*
 * Drives the player character, found through the object tagged "Player", as it runs along a circle
 * around the CameraTarget object and throws balls or a laser with a sling. Touch input comes in
 * through TouchBegin, TouchPending, Hold, TouchEnded and Throw, and each is filtered by the
 * current State; Update then advances PREPARE, ENDPREPARE, HOLD, THROW and REVERT over time and
 * smooths the facing rotation. While running, the position is moved along the circle, snapped back
 * to its radius and lifted to a height interpolated from objects tagged "Path". Init must run
 * before movement or state calls, because it builds the bone references, the path table and the
 * orbit radius they rely on.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuzzManager : MonoBehaviour {
	
	/// <summary>
	/// Tracks the touch gesture. TOUCH_PENDING alone stops the running speed from decaying in
	/// UpdatePosition, and TOUCH_ENDED mutes footsteps.
	/// </summary>
	public enum TouchState {
		TOUCH_BEGIN = 0,
		TOUCH_PENDING,
		TOUCH_ENDED,
	}
	
	/// <summary>
	/// Chooses which child model SwitchBuzz shows: the in-game model, the reward model, or neither.
	/// </summary>
	public enum BuzzType {
		BT_Ingame = 0,
		BT_Reward,
		BT_None,
	};

    private TouchState m_TouchState;
	
	// the singleton object creation
	private static BuzzManager m_Singleton;

	/// <summary>
	/// The object that carries the singleton component. DropInstance destroys this whole object,
	/// not just the component.
	/// </summary>
	private static GameObject m_GameObject;
	
	/// <summary>
	/// Both weapon fields start as TYPE_Normal. Until Prepare or SwitchWeapon changes them,
	/// GetHandPos uses the hand and Idle plays the "boring" animation.
	/// </summary>
	private BuzzManager() : base() {
        m_UsedWeapon = InfoManager.BallType.TYPE_Normal;
        m_Weapon = InfoManager.BallType.TYPE_Normal;
	}

	public GameObject m_WorldCenter { get; private set; }
	public Transform m_Spine1 { get; private set; }
	
	public void Stop() {
		m_RunningSpeed = 0.0f;
	}
	
	public static bool HasInstance() {
		return m_Singleton != null;	
	}

	/// <summary>
	/// Created lazily on first use by renaming the object tagged "Player" and attaching the
	/// component to it. Returns null and caches nothing when no such object exists, so callers must
	/// check the result before the player is loaded.
	/// </summary>
	public static BuzzManager GetInstance() {
		if(m_Singleton == null) {
			m_GameObject =  GameObject.FindGameObjectWithTag("Player");
			if(m_GameObject == null) {
				return null;
			}
			m_GameObject.name = "#BuzzManager";
			m_Singleton = m_GameObject.AddComponent<BuzzManager>();
		}
		
		return m_Singleton;
	}
	
	/// <summary>
	/// Clears the static reference after destroying, so the next GetInstance looks for a tagged
	/// "Player" object again.
	/// </summary>
	public void DropInstance() {
		Debug.Log("Dropping instance");
		Destroy(m_GameObject);
		m_Singleton = null;
	}
	
	/// <summary>
	/// Turns off the three shadow children. Find returns null when one is missing, so each child
	/// must exist or this throws.
	/// </summary>
	public void Freeze() {
		transform.Find("left_shadow").gameObject.active = false;
		transform.Find("right_shadow").gameObject.active = false;
		transform.Find("pelvis_shadow").gameObject.active = false;
		
	}
	
	
	
	public void HideRewardScreenBuzz() {
		if(transform.Find("Buzznew")) {
			transform.Find("Buzznew").gameObject.active = false;
		}
	}
	
	
	
	
	public Vector3 m_ActualPosition { get; private set; }
	private Quaternion m_TargetRotation;
	private Quaternion m_ActualTargetRotation;
	
	/// <summary>
	/// m_Weapon is set by SwitchWeapon (and so by Throw), while m_UsedWeapon is read from the ball
	/// counter in Prepare. Animation and hand position choices read m_UsedWeapon, except in Idle,
	/// which reads m_Weapon.
	/// </summary>
	public InfoManager.BallType m_Weapon { get; private set;}
    public InfoManager.BallType m_UsedWeapon { get; private set; }

	
	/// <summary>
	/// Choosing the laser cancels any throw in progress and enables the collider. Other weapons
	/// leave the collider as it is.
	/// </summary>
	public void SwitchWeapon(InfoManager.BallType which) {
		m_Weapon = which;
		
		if(m_Weapon == InfoManager.BallType.TYPE_Laser) {
			Cancel(true);
			collider.enabled = true;
		}
	}
	
	public State m_State;

	/// <summary>
	/// Time.time when the current state was entered. Update compares against it to leave PREPARE
	/// after one frame and THROW after 0.15 seconds.
	/// </summary>
	private float m_EnterStateTime;
	
	
	private Quaternion m_PelvisRotation;
	
	private Transform m_Spine;
	private Transform m_Pelvis;
	private Transform m_Neck;
	private Transform m_RClavicle;
	private Transform m_RUpperArm;
	private Transform m_RForearm;
	private Transform m_RHand;
	private Transform m_LHand;
	private Transform m_RThigh;
	private Transform m_LThigh;
	private Transform m_RFoot;
	private Transform m_LFoot;
	
	/// <summary>
	/// Non-null only after Strike. While it is set, Update skips every state transition except
	/// REVERT's landing check. Both Cancel paths clear it.
	/// </summary>
	private Vector3[] m_StrikePath;
	
	

	private AnimationEvent m_LeftFootEvent;
	private AnimationEvent m_RightFootEvent;

	/// <summary>
	/// Unsigned running speed, from 0 to 4. TouchPending raises it and UpdatePosition decays it,
	/// and GetRunningSpeed adds the sign from the direction.
	/// </summary>
	private float m_RunningSpeed;
    
	public float m_Altitutde;
	/// <summary>
	/// Horizontal direction perpendicular to the initial line from the character to the center.
	/// GetPositionDot measures the position around the circle against it.
	/// </summary>
	private Vector3 m_ZeroDotDirection;
	/// <summary>
	/// Offset from the center to the character. Only its length is used, as the orbit radius that
	/// SetPosition keeps.
	/// </summary>
	private Vector3 m_BuzzRotationHandle;
	
	private bool m_RightHandDirection;
	private float m_BuzzRotationLastSetAngle;
	/// <summary>
	/// Scales most animation speeds set in this class, for example "running" plays at 1.5 * 1.2 =
	/// 1.8.
	/// </summary>
	public float SPEED_MULTIPLIER = 1.2f;
	
	/// <summary>
	/// Reached by name from the animation events added in Init on the "running" clip. left is 1 for
	/// the event at 0.4 and 0 for the one at 0.1. It only plays while a touch is active and both
	/// GUI arrows are shown, and it picks one of two step sounds per foot at random.
	/// </summary>
	private void FootStep(int left) {
		if(m_TouchState == TouchState.TOUCH_ENDED) {
			return;	
		}
        if(!(ActionGUIManager.GetInstance().m_DisplayRightArrow && ActionGUIManager.GetInstance().m_DisplayLeftArrow)) {
            return;
        }
		if(left == 1) {
			if(Random.value > 0.5f)
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_BuzzRunL1_1a, 1f, 0.8f);
			else
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_BuzzRunL2_1a, 1f, 0.8f);
		} else {
			if(Random.value > 0.5f)
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_BuzzRunR1_1a, 1f, 0.8f);
			else
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_BuzzRunR2_1a, 1f, 0.8f);
		}
	}
	
	public Vector3 GetPosition() {
		return m_ActualPosition;
	}


    /// <summary>
    /// Prepare-sound bookkeeping. Update raises m_PrepareSoundVolume by 0.05 per frame toward the
    /// target, so a fade from 0 to 0.8 takes 16 frames.
    /// </summary>
    bool m_SayPreciseVoice = false;
    bool m_PrepareSoundIsPlayed = false;
    float m_PrepareSoundVolume = 0.8f;
    float m_PrepareSoundVolumeTarget = 0.8f; 
	/// <summary>
	/// Only IDLE, RUNNING, REVERT, HOLD and IDLE_BACK accept running. REVERT cancels the throw
	/// instead of starting to run. Entering RUNNING from the others discards unshot balls, flushes
	/// the sling ball, hides the compass and resets the sling offsets. While already RUNNING, only
	/// the direction changes.
	/// </summary>
	public void Running(bool right) {
		
		m_RightHandDirection = right;
		m_BuzzRotationLastSetAngle += ((right ? -1 : 1) * Time.deltaTime);
	
		if(m_State != State.IDLE && m_State != State.RUNNING && m_State != State.REVERT && m_State != State.HOLD && m_State != State.IDLE_BACK) {
			Debug.Log("state is " + m_State + "at" + Time.time);
			return;
		}
		
		if(m_State == State.REVERT) {
			Cancel(true);
			return;
		}
		
		if(m_State != State.RUNNING) {
			animation["running"].speed = 1.5f*SPEED_MULTIPLIER;
			if(m_UsedWeapon == InfoManager.BallType.TYPE_Laser) {
				m_RForearm.Find("FX_BuzzLaserGlow").particleEmitter.emit = false;
			}
			animation.CrossFade("running", 0.3f);
			BallManager.GetInstance().DeleteUnShotBalls(false);
			SlingManager.GetInstance().FlushBall();
			LocalSetState(State.RUNNING );
			SlingManager.GetInstance().SetCompassVisibility(false);
			SlingManager.GetInstance().ResetActualRotationOffset();
			SlingManager.GetInstance().ResetSlingOffsetForCamera();
			m_EnterStateTime = Time.time;
		}
	}
	
	public Vector2 m_TouchPosition { get; private set; }
	
	/// <summary>
	/// Returns false, with nothing changed, during THROW. It also returns false when the counter
	/// has no ball to remove. The ball is taken before Prepare runs, so Prepare's own state check
	/// can still refuse after the ball is gone.
	/// </summary>
	public bool TouchBegin(Vector2 position) {
		ActionGUIManager.GetInstance().HideAimingTutorial();
		
		if(m_State == State.THROW) {
			return false;
		}
		
		if(!GUI_BallCounter.GetInstance().RemoveBall()) {
			return false;	
		}
		
		m_TouchState = TouchState.TOUCH_BEGIN;
		Prepare(position);
		m_TouchPosition = position;
		return true;
	}
	
	/// <summary>
	/// Running is disabled in two named levels. Elsewhere the speed grows by 7.5 per second and is
	/// capped at 4, so it reaches the cap after about 0.53 seconds of holding.
	/// </summary>
	public void TouchPending(bool direction) {
		if(Application.loadedLevelName == "level_connectedbuildings" || Application.loadedLevelName == "level_dominonorun"){
			return;	
		}
		m_TouchState = TouchState.TOUCH_PENDING;
		m_RunningSpeed += 7.5f*Time.deltaTime;

		if(m_RunningSpeed > 4) {
			m_RunningSpeed = 4;
		}
		
		Running(direction);
	}
	
	/// <summary>
	/// Stopping a run restores the compass and returns to IDLE before Idle resets the animation and
	/// rotation.
	/// </summary>
	public void TouchEnded() {
		m_TouchState = TouchState.TOUCH_ENDED;
		
		if(m_State == State.RUNNING) {
			SlingManager.GetInstance().SetCompassVisibility(true);
			LocalSetState(State.IDLE);
		}
		
		Idle();
	}

	/// <summary>
	/// Cosine between m_ZeroDotDirection and the direction to the center, in -1..1. It is 0 at the
	/// Init position when that offset is horizontal, and its sign tells which side of the start the
	/// character has moved to.
	/// </summary>
	public float GetPositionDot() {
		return Vector3.Dot(m_ZeroDotDirection, (m_WorldCenter.transform.position - m_ActualPosition).normalized);
	}

	/// <summary>
	/// Moves the CameraTarget object, which is also m_WorldCenter after Init, so the orbit and the
	/// altitude lookup follow it.
	/// </summary>
	public void SetWorldCenter(Transform trans) {
		GameObject.FindGameObjectWithTag("CameraTarget").transform.position = trans.position;
	}

	/// <summary>
	/// Recomputes the orbit radius from the new position, so the next SetPosition keeps the
	/// character at this distance from the center.
	/// </summary>
	public void SetBuzzPos(Transform trans) {
		transform.position = trans.position;
		m_BuzzRotationHandle = transform.position - GameObject.FindGameObjectWithTag("CameraTarget").transform.position;
	}
	
	public Transform GetLHand() {
		return m_LHand;
	}
	
	/// <summary>
	/// Sets the facing to the camera's rotation turned 180 degrees, so the character faces the
	/// camera. It then resolves bones by their exact hierarchy names, so any renamed bone makes
	/// Find return null and later calls throw.
	/// </summary>
	public void Init() {
		transform.rotation = m_TargetRotation = m_ActualTargetRotation = Camera.main.transform.rotation * Quaternion.AngleAxis(180.0f, Vector3.up);
		m_ActualPosition = transform.position;
		
		LocalSetState(State.IDLE);
		
		m_EnterStateTime = Time.time;

		m_Pelvis = transform.Find("buzzbip").Find("buzzbip Pelvis");
		m_Spine = m_Pelvis.Find("buzzbip Spine");
		m_Spine1 = m_Spine.Find("buzzbip Spine1");
		m_Neck = m_Spine1.Find("buzzbip Neck");
		
		m_RClavicle = m_Neck.Find("buzzbip R Clavicle");
		m_RUpperArm = m_RClavicle.Find("buzzbip R UpperArm");
		m_RForearm = m_RUpperArm.Find("buzzbip R Forearm");
		m_RHand = m_RForearm.Find("buzzbip R Hand");

		m_RThigh = m_Spine.Find("buzzbip R Thigh");
		m_LThigh = m_Spine.Find("buzzbip L Thigh");
		
		m_RFoot = m_RThigh.Find("buzzbip R Calf").Find("buzzbip R Foot");
		m_LFoot = m_LThigh.Find("buzzbip L Calf").Find("buzzbip L Foot");

		m_LHand = m_Neck.Find("buzzbip L Clavicle").Find("buzzbip L UpperArm").Find("buzzbip L Forearm").Find("buzzbip L Hand");
		m_BuzzRotationLastSetAngle = 0;
		
		m_WorldCenter = GameObject.FindGameObjectWithTag("CameraTarget");
		// Rotating the start-to-center direction by 90 degrees about up gives the axis against
		// which positions are later measured.
		m_ZeroDotDirection = Quaternion.AngleAxis(90.0f, Vector3.up)*(m_WorldCenter.transform.position - m_ActualPosition).normalized;
		m_BuzzRotationHandle = transform.position - m_WorldCenter.transform.position;
		
		m_RunningSpeed = 0.0f;

        m_TouchState = TouchState.TOUCH_ENDED;

		// Starts with every tagged particle emitter off. The laser glow and throws turn them on
		// later.
		GameObject[] parts = GameObject.FindGameObjectsWithTag("Particle");
		foreach(var part in parts) {
			part.particleEmitter.emit = false;
		}

	    GameObject.FindGameObjectWithTag("GroundParticle").particleEmitter.emit = false;


        // The two events fire at 0.1 and 0.4 seconds into each "running" cycle. Missing receivers
        // are ignored.
        m_RightFootEvent = new AnimationEvent();
		m_RightFootEvent.time = 0.1f;
		m_RightFootEvent.functionName = "FootStep";
		m_RightFootEvent.intParameter = 0;
		m_RightFootEvent.messageOptions = SendMessageOptions.DontRequireReceiver;
		
		animation["running"].clip.AddEvent(m_RightFootEvent);
		
		m_LeftFootEvent = new AnimationEvent();
		m_LeftFootEvent.time = 0.4f;
		m_LeftFootEvent.functionName = "FootStep";
		m_LeftFootEvent.intParameter = 1;
		m_LeftFootEvent.messageOptions = SendMessageOptions.DontRequireReceiver;
		
		animation["running"].clip.AddEvent(m_LeftFootEvent);

        // InitPath must come first, because SetPosition reads m_Paths through GetAltitude. The
        // speed is set to 1 for one call only because SetPosition returns early at 0; this snaps
        // the start point onto the circle and the path height.
        InitPath();
        m_RunningSpeed = 1;
		SetPosition();
        m_RunningSpeed = 0;
        SetPosition(m_ActualPosition);

		SwitchBuzz(BuzzType.BT_Ingame);
        // SetState(IDLE_BACK) acts only when coming from HOLD, so HOLD is forced first to run its
        // idle-loop animation and sling setup.
        LocalSetState(State.HOLD);
        SetState(State.IDLE_BACK);
	}

	/// <summary>
	/// Auto balls and the laser are launched from the forearm, and everything else from the hand.
	/// </summary>
	public Vector3 GetHandPos() {
		if(m_UsedWeapon == InfoManager.BallType.TYPE_AutoBall || m_UsedWeapon == InfoManager.BallType.TYPE_Laser) {
			return m_RForearm.transform.position;
		}
		return m_RHand.transform.position;
	}
	
	public Transform GetHandParent() {
		return m_RHand;
	}

	/// <summary>
	/// Positive when running right, negative when running left, and 0 when stopped.
	/// </summary>
	public float GetRunningSpeed() {
		return (m_RightHandDirection ? 1 : -1)*m_RunningSpeed;
	}
	
	public void SwitchBuzz(BuzzType type) {
		// Shows at most one of the in-game and reward models. The Jessie model is always hidden.
		InfoManager.GetInstance().SetVisibility(transform.Find("Buzznew"), type == BuzzType.BT_Ingame);
		InfoManager.GetInstance().SetVisibility(transform.Find("BuzzReward"), type == BuzzType.BT_Reward);
		InfoManager.GetInstance().SetVisibility(transform.Find("JessieReward"), false);
	}
	
	public void RotatePelvis(Vector3 direction) {
	}
	
	float m_DistanceCounter = 0;

    /// <summary>
    /// Moves along the camera's heading turned 90 degrees right or left, then projects back onto
    /// the circle of fixed radius around the center, then replaces the height with the path-table
    /// altitude. Only in RUNNING does the target rotation follow the heading, so the character
    /// turns to face where it moves.
    /// </summary>
    private void SetPosition()
    {
        if (m_RunningSpeed <= 0)
        {
            return;
        }
		Quaternion rot = CameraManager.GetInstance().GetRealRotation()*Quaternion.AngleAxis((m_RightHandDirection ? -90 : 90)*1.0f, Vector3.up);
        if (m_State == State.RUNNING)
        {
            m_TargetRotation = rot;
        }
        m_ActualPosition += rot * Vector3.forward * Time.deltaTime * m_RunningSpeed;
        m_ActualPosition = m_WorldCenter.transform.position + (m_ActualPosition - m_WorldCenter.transform.position).normalized * m_BuzzRotationHandle.magnitude;
        m_Altitutde = GetAltitude(GetPositionDot());
        Vector3 temp = m_ActualPosition;
        temp.y = m_Altitutde;
        m_ActualPosition = temp;
    }

	/// <summary>
	/// Without an active touch the speed falls by 15 per second, twice as fast as it rises, and is
	/// clamped at 0.
	/// </summary>
	void UpdatePosition() {
        if (m_TouchState != TouchState.TOUCH_PENDING && m_RunningSpeed > 0)
        {
			m_RunningSpeed -= 15.0f*Time.deltaTime;

            if (m_RunningSpeed < 0) {
                m_RunningSpeed = 0;
            }
        }

		if(m_RunningSpeed != 0) {
			// Running stops at the edges of the arc: past a dot of 0.7 moving right or below -0.7
			// moving left. The arrow for that direction is updated and the character goes idle.
			if((GetPositionDot() > 0.7f && m_RightHandDirection) || (GetPositionDot() < -0.7f && !m_RightHandDirection)) {
				ActionGUIManager.GetInstance().SetArrowVisibility(m_RightHandDirection, false, true);
				LocalSetState(State.IDLE);
				
				Idle();
				return;
			}
		}

		if(m_RunningSpeed != 0) {
			ActionGUIManager.GetInstance().SetArrowVisibility(!m_RightHandDirection, true, true);
			SetPosition();
			// Adds the raw speed each frame, not scaled by time. At speed 4 the counter reads 4, 8
			// and then 12, so the third frame awards 0.1 toward the runner achievement and resets
			// it to 0.
			m_DistanceCounter += Mathf.Abs(m_RunningSpeed);
			if(m_DistanceCounter >= 10) {
				//achievement running hard
				InfoManager.GetInstance().AddAchievementValue(Achievments.bigEvent.RUNNER, 0.1f);
				m_DistanceCounter = 0;
			}
		} else if(m_State == State.IDLE) {
			// When standing in IDLE, the character keeps turning to face the camera as the camera
			// moves.
			m_TargetRotation = CameraManager.GetInstance().GetRealRotation()*Quaternion.AngleAxis(180.0f, Vector3.up);
		}
	}
	
	void SetPosition(Vector3 pos) {
		transform.position = pos;
	}
	
	/// <summary>
	/// Acts only in REVERT, RUNNING, PREPARE or IDLE, and other states return unchanged. It picks
	/// the idle animation from m_Weapon, stops running, discards unshot balls and returns the
	/// counter's ball to the pool.
	/// </summary>
	public void Idle() {
	
        if ((m_State == State.REVERT || m_State == State.RUNNING || m_State == State.PREPARE || m_State == State.IDLE)) {
			
           
            if (m_State == State.RUNNING)
            {
				LocalSetState(State.IDLE);
			}
			m_EnterStateTime = Time.time;
			switch(m_Weapon) {

			case InfoManager.BallType.TYPE_Laser:
				m_RForearm.Find("FX_BuzzLaserGlow").particleEmitter.emit = true;
				animation.CrossFade("buzz_laserboring_laseron", 0.2f);
				
				break;
			default:
				animation["boring"].speed = 1.0f*SPEED_MULTIPLIER;
				animation.CrossFade("boring", 0.2f);
				break;
			}

			Quaternion rotation = CameraManager.GetInstance().GetRealRotation()*Quaternion.AngleAxis(180.0f, Vector3.up);
			float angle;
			Vector3 axis;
			
			// Only the vertical part of the rotation axis is kept, so the idle facing turns about
			// up and does not tilt with a pitched camera.
			rotation.ToAngleAxis(out angle, out axis);
			axis.z = 0;
			axis.x = 0;

            rotation = Quaternion.AngleAxis(angle, axis);
			
			m_RunningSpeed = 0.0f;
			
			m_TargetRotation = rotation;
			
			BallManager.GetInstance().DeleteUnShotBalls(false);
			
			GUI_BallCounter.GetInstance().BackToPool();

			SlingManager.GetInstance().SetCompassVisibility(true);
		}
	}

	/// <summary>
	/// The weapon is read from the counter before the state check, so a refused call still changes
	/// m_UsedWeapon. From IDLE_BACK it goes straight through ENDPREPARE into EndPrepare; otherwise
	/// it enters PREPARE and Update finishes the sequence.
	/// </summary>
	public void Prepare(Vector2 beginPosition) {

        m_TouchPosition = beginPosition;
		m_UsedWeapon = GUI_BallCounter.GetInstance().GetNextBallType();
		if(m_State != State.IDLE && m_State != State.HOLD && m_State != State.IDLE_BACK) {
				return;
		}
	
		SlingManager.GetInstance().AddSlingShot(beginPosition);

			switch(m_UsedWeapon) {
			case InfoManager.BallType.TYPE_Laser:
				animation.CrossFade("buzz_laserprepare_laseron", 0.1f);
				break;
			default:
				// The prepare animation plays only from IDLE. From HOLD or IDLE_BACK the pose is
				// already up.
				if(m_State == State.IDLE) {
					animation["throwprepare"].speed = 1.3f*SPEED_MULTIPLIER;
					animation.CrossFade("throwprepare", 0.1f);
				}

				if(m_State == State.IDLE || m_State == State.IDLE_BACK) {
                    // The first prepare sound starts silent with a target of 0.8, so Update fades
                    // it in. If it is already playing, the volume is set straight to 0.8.
                    if (!m_PrepareSoundIsPlayed)
                    {
                        m_PrepareSoundVolume = 0.0f;
                        m_PrepareSoundVolumeTarget = 0.8f;
                        SfxManager.GetInstance().Play(SfxManager.Sounds.TS_BuzzPrepare_1a, 1f, m_PrepareSoundVolume);
                        m_PrepareSoundIsPlayed = true;
                    }
                    else
                    {
                        m_PrepareSoundVolume = 0.8f;
                        m_PrepareSoundVolumeTarget = 0.8f;
                        SfxManager.GetInstance().SetVolume(SfxManager.Sounds.TS_BuzzPrepare_1a, m_PrepareSoundVolume);
                    }
				}
				// The precise-timing voice plays once, the first time a non-normal ball is
				// prepared. Nothing shown here resets the flag.
				if(m_SayPreciseVoice == false && m_UsedWeapon != InfoManager.BallType.TYPE_Normal) {
					SfxManager.GetInstance().Play(SfxManager.GetInstance().GetLocalizedBuzzVoice(SfxManager.Sounds.TS_Buzz_PreciseTiming_1a_en), 1.0f, 0.8f);
					m_SayPreciseVoice = true;
				}
				break;
			}
			
			if(m_State == State.IDLE_BACK) {
				LocalSetState(State.ENDPREPARE);
				EndPrepare();
			} else {
				LocalSetState(State.PREPARE);
			}
			m_EnterStateTime = Time.time;
	}
	
	/// <summary>
	/// Plays the loop for the used weapon on the root and spine only, non-recursive, and on the
	/// thighs and neck with their children. This leaves the arms free for the windup pose. The
	/// windup clip is then crossfaded with speed 0, so its frame is driven by
	/// SetShootingTargetRotation rather than by time.
	/// </summary>
	private void EndPrepare() {
		
		switch(m_UsedWeapon) {
		
		case InfoManager.BallType.TYPE_Laser:
			animation["buzz_laserloop"].speed = 0.41f*SPEED_MULTIPLIER;
			animation.Play("buzz_laserloop");
			animation["buzz_laserloop"].AddMixingTransform(transform.Find("buzzbip"), false);
			animation["buzz_laserloop"].AddMixingTransform(m_Spine, false);
			animation["buzz_laserloop"].AddMixingTransform(m_LThigh, true);
			animation["buzz_laserloop"].AddMixingTransform(m_RThigh, true);
			animation["buzz_laserloop"].AddMixingTransform(m_Neck, true);
			break;
		default:

			
			animation["throwloop"].speed = 0.1f;
			animation["throwloop"].AddMixingTransform(transform.Find("buzzbip"), false);
			animation["throwloop"].AddMixingTransform(m_Spine, false);
			animation["throwloop"].AddMixingTransform(m_LThigh, true);
			animation["throwloop"].AddMixingTransform(m_RThigh, true);
			animation["throwloop"].AddMixingTransform(m_Neck, true);
			
			break;
		
		}
		
		m_PelvisRotation = m_Spine.transform.rotation;
		RotatePelvis(Camera.main.transform.forward);
		
		LocalSetState(State.HOLD);
		
		animation["buzz_throwwindup"].speed = 0.0f;
		animation.CrossFade("buzz_throwwindup", 0.2f);
		
		
		m_EnterStateTime = Time.time;
	}
	
	/// <summary>
	/// Once in THROW, only REVERT can replace it, so every other transition requested during a
	/// throw is silently dropped.
	/// </summary>
	private void LocalSetState(State state) {
		if(m_State == State.THROW && state != State.REVERT) {
			return;	
		}
		
		m_State = state;
	}
    /// <summary>
    /// Requested transitions with side effects. HOLD is honoured only from IDLE_BACK, IDLE_BACK
    /// only from HOLD, and any other value does nothing.
    /// </summary>
    public void SetState(State state)
    {
        switch (state)
        {
            case State.HOLD:
                if (m_State == State.IDLE_BACK)
                {
                    SlingManager.GetInstance().SetSlingShotVisibility(true, false);
                    if (!m_PrepareSoundIsPlayed)
                    {
                        m_PrepareSoundVolume = 0.8f;
                        m_PrepareSoundVolumeTarget = 0.8f;
                        SfxManager.GetInstance().Play(SfxManager.Sounds.TS_BuzzPrepare_1a, 1f, m_PrepareSoundVolume);
                        m_PrepareSoundIsPlayed = true;
                    }
                    else
                    {
                        m_PrepareSoundVolume = 0.8f;
                        m_PrepareSoundVolumeTarget = 0.8f;
                        SfxManager.GetInstance().SetVolume(SfxManager.Sounds.TS_BuzzPrepare_1a, m_PrepareSoundVolume);
                    }
                    SlingManager.GetInstance().NegativeSling(false);
                    EndPrepare();
                }
                break;
            case State.IDLE_BACK:
                if (m_State == State.HOLD)
                {
                    animation["throwidleloop"].speed = 0.7f*SPEED_MULTIPLIER;
                    animation.CrossFade("throwidleloop", 0.3f);
                    SlingManager.GetInstance().NegativeSling(true);
                    if (m_PrepareSoundIsPlayed)
                    {
                        // Dropping back to IDLE_BACK lowers the prepare sound to the low level
                        // instead of stopping it, so returning to HOLD reuses the playing sound.
                        m_PrepareSoundVolume = SfxManager.VOLUME_INGAMESFX_PREPARE_LOW;
                        m_PrepareSoundVolumeTarget = SfxManager.VOLUME_INGAMESFX_PREPARE_LOW;
                        SfxManager.GetInstance().SetVolume(SfxManager.Sounds.TS_BuzzPrepare_1a, m_PrepareSoundVolume);
                    }
                    LocalSetState(State.IDLE_BACK);
                    Idle();
                }
                break;
            case State.GAME_END_IDLE:
                // IDLE is set only so that Idle accepts the call. Then GAME_END_IDLE is stored,
                // which the state checks in Running, Prepare and Idle reject.
                SlingManager.GetInstance().Freeze();
                LocalSetState(State.IDLE);
                Idle();
                LocalSetState(State.GAME_END_IDLE);
                break;
        }
    }

	/// <summary>
	/// Only while aiming. The windup frame is set by power: time = length * power / 200, so a power
	/// of 100 shows the clip halfway through.
	/// </summary>
	public void SetShootingTargetRotation(Quaternion rotation) {
		if(m_State == State.HOLD || m_State == State.IDLE_BACK) {
			animation["buzz_throwwindup"].time = animation["buzz_throwwindup"].length*(SlingManager.GetInstance().GetPower(-1)/200.0f);
			transform.rotation = m_TargetRotation = rotation;
		}
	}

	/// <summary>
	/// A touch during REVERT cancels the throw and starts a new one at this position. The look
	/// offset is updated with the previous touch position before the new one is stored.
	/// </summary>
	public void Hold(Vector2 position) {
		if(m_State == State.REVERT) {
			Cancel(false);
			TouchBegin(position);
		}
		CameraManager.GetInstance().UpdateTargettingLookOffset(m_TouchPosition);
		m_TouchPosition = position;
		SlingManager.GetInstance().UpdateSlingShot(m_TouchPosition);
	}
	
	/// <summary>
	/// The weapon is switched to the counter's next ball before the state check, and any prepare
	/// sound is stopped either way. Outside HOLD or ENDPREPARE the throw becomes a natural cancel.
	/// Otherwise THROW is entered, and Update releases the sling 0.15 seconds later.
	/// </summary>
	public void Throw() {
		CameraManager.GetInstance().SetTargetttingLookOffset(Vector3.up*1.0f);
		SwitchWeapon(GUI_BallCounter.GetInstance().GetNextBallType());
        
        if (m_PrepareSoundIsPlayed)
        {
            SfxManager.GetInstance().Stop(SfxManager.Sounds.TS_BuzzPrepare_1a);
            m_PrepareSoundIsPlayed = false;
        }

		if(m_State != State.HOLD && m_State != State.ENDPREPARE) {
			Cancel(true);
		} else {
			SfxManager.GetInstance().Play(SfxManager.Sounds.TS_BuzzShoot_1a, 1f, 0.8f);
			animation["throwing"].speed = 0.75f*SPEED_MULTIPLIER;
			animation.CrossFade("throwing", 0.3f);
            if (m_UsedWeapon == InfoManager.BallType.TYPE_ImpactBall || m_UsedWeapon == InfoManager.BallType.TYPE_PufferBall || m_UsedWeapon == InfoManager.BallType.TYPE_BombBall) {
                ActionGUIManager.GetInstance().IncreaseActionButtonVisibility(false);
            }
			SlingManager.GetInstance().m_Target.active = false;
			LocalSetState(State.THROW);
			m_EnterStateTime = Time.time;
		}
	}
	
	/// <summary>
	/// natural == false comes from Hold and returns the ball to the sling only if the throw had
	/// reached REVERT. The natural path also stops all particles and shows the weapons. It picks
	/// the idle loop when the sling obtains a ball, and the "boring" animation otherwise.
	/// </summary>
	public void Cancel(bool natural = true) {
        if (m_PrepareSoundIsPlayed)
        {
            m_PrepareSoundIsPlayed = false;
            SfxManager.GetInstance().Stop(SfxManager.Sounds.TS_BuzzPrepare_1a);
        }
		if(!natural) {
            m_StrikePath = null;
			SlingManager.GetInstance().CancelSling(natural);
            CameraManager.GetInstance().ResetTargetttingLookOffset();
            animation["throwidleloop"].speed = 0.7f*SPEED_MULTIPLIER;
            animation.CrossFade("throwidleloop", 0.3f);

            if (m_State == State.REVERT)
            {
                SlingManager.GetInstance().ObtainBall();
            }
            LocalSetState(State.IDLE_BACK);
            Idle();
		} else {
            ActionGUIManager.GetInstance().ShowAllWeapons();
            GameObject.FindGameObjectWithTag("GroundParticle").particleEmitter.emit = false;
			GameObject[] objs = GameObject.FindGameObjectsWithTag("Particle");
			foreach(var obj in objs) {
				obj.particleEmitter.emit = false;
			}
			m_StrikePath = null;
			SlingManager.GetInstance().CancelSling(natural);
			
			if(SlingManager.GetInstance().ObtainBall()) {
				animation["throwidleloop"].speed = 0.7f*SPEED_MULTIPLIER;
				animation.CrossFade("throwidleloop", 0.3f);
			} else {
				animation.CrossFade("boring", 0.3f);
			}
			
			LocalSetState(State.IDLE_BACK);
			Idle();

		}
	}
	
	private Vector3 GetPointOnCurve(float offset) {
		int index = (int)offset;
		offset -= index;
		return m_StrikePath[index] + (m_StrikePath[index + 1] - m_StrikePath[index]) * offset;
	}
	
	/// <summary>
	/// Order matters: movement is applied first, then the sound fade, then state transitions. While
	/// a strike path exists, the state transitions and the rotation smoothing are skipped entirely.
	/// </summary>
	public void Update() {
		UpdatePosition();
		
		if(m_PrepareSoundIsPlayed && m_PrepareSoundVolume < m_PrepareSoundVolumeTarget) {
			m_PrepareSoundVolume += 0.05f;
			SfxManager.GetInstance().SetVolume(SfxManager.Sounds.TS_BuzzPrepare_1a, m_PrepareSoundVolume);
			if(m_PrepareSoundVolume >= m_PrepareSoundVolumeTarget) {
				m_PrepareSoundVolume = m_PrepareSoundVolumeTarget;
			}
		}
		
		if(m_StrikePath != null) {
			if(m_State == State.REVERT) {
				if(!animation.IsPlaying("landing")) {
					Cancel(true);
				}
				SetPosition(m_ActualPosition);
			}
			return;
		}
		
		transform.position = m_ActualPosition;
		
		// PREPARE lasts until the next frame with a later Time.time. ENDPREPARE waits until the
		// prepare clip is past half its length, or for the laser, until its prepare clip has
		// stopped.
		if(m_State == State.PREPARE && Time.time - m_EnterStateTime > 0) {
			LocalSetState(State.ENDPREPARE);
		} else if(m_State == State.ENDPREPARE &&
			((animation.IsPlaying("throwprepare") && animation["throwprepare"].time > animation["throwprepare"].length*0.5f && m_UsedWeapon != InfoManager.BallType.TYPE_Laser) ||
			(!animation.IsPlaying("buzz_laserprepare_laseron") && m_UsedWeapon == InfoManager.BallType.TYPE_Laser))) {
			EndPrepare();
		} else if(m_State == State.HOLD) {
			SlingManager.GetInstance().UpdateSlingShot(m_TouchPosition);
		} else if(m_State == State.THROW && Time.time - m_EnterStateTime > 0.15f) {
			LocalSetState(State.REVERT);
			animation.Stop("buzz_throwwindup");
			m_EnterStateTime = Time.time;
			SlingManager.GetInstance().ReleaseSlingShot(false);
		}
		
		// A throw ends by itself once the throwing clip is within 0.3 seconds of its end.
		if(m_State == State.REVERT && animation["throwing"].time > animation["throwing"].length - 0.3f) {
			Cancel(true);
		}
		
		// Moves 20% of the remaining way each frame and snaps once the rotations nearly match. The
		// absolute dot is used because q and -q describe the same rotation.
		if(m_TargetRotation != m_ActualTargetRotation) {
			m_ActualTargetRotation = Quaternion.Slerp(m_ActualTargetRotation, m_TargetRotation, 0.2f);
			if(Mathf.Abs(Quaternion.Dot(m_ActualTargetRotation, m_TargetRotation)) > 0.999f) {
				m_ActualTargetRotation = m_TargetRotation;
			}
			transform.rotation = m_ActualTargetRotation;
		}
	}
	
	/// <summary>
	/// The character's state. LocalSetState stores it, and THROW can only be left for REVERT.
	/// </summary>
	public enum State {
		INVALID = 0,
		IDLE,
		IDLE_BACK,
		RUNNING,
		PREPARE,
		ENDPREPARE,
		HOLD,
		THROW,
		WINGHAMMER,
		WINGPENDING,
		WINGPENETRATOR,
		WINGDONE,
		REVERT,
		GAME_END_IDLE,
	};
	
	public enum Weapon {
		ALRIZO_BALL = 0,
		LASER,
		BUZZ,
		Count,
	}
	
	public float GetDistance(Vector3 pos) {
		return (transform.position - pos).magnitude;
	}

	/// <summary>
	/// Highest y among the Path objects. It starts at 0, so it is never below 0.
	/// </summary>
	public float m_HighestPathPoint { get; private set; }
	/// <summary>
	/// Builds a height table keyed by each Path object's position dot, sorted ascending. Very large
	/// negative and positive sentinel keys with height 0 are placed at each end, so GetAltitude's
	/// search always stops inside the list.
	/// </summary>
	void InitPath() {
		m_Paths = new List<Vector2>();
        m_Paths.Add(new Vector2(-1.1342745e+38f, 0));
		m_HighestPathPoint = 0;
		foreach(GameObject path in GameObject.FindGameObjectsWithTag("Path")) {
			float dot = Vector3.Dot(m_ZeroDotDirection, (m_WorldCenter.transform.position - path.transform.position).normalized);
			m_Paths.Add(new Vector2(dot, path.transform.position.y));
			if(path.transform.position.y > m_HighestPathPoint) {
				m_HighestPathPoint = path.transform.position.y;
			}
		}
		m_Paths.Sort(SortingByX);
        m_Paths.Add(new Vector2(1.1342745e+38f, 0));
	}
	
	/// <summary>
	/// Orders path entries by ascending x, which is the position dot.
	/// </summary>
	int SortingByX(Vector2 left, Vector2 right) {
		if(left.x == right.x) {
			return 0;
		}
		if(left.x > right.x) {
            return 1;
        }
        return -1;
	}
	
	List<Vector2> m_Paths;
	
	/// <summary>
	/// Finds the first entry whose dot is not below myDot and interpolates linearly from the
	/// previous entry. Example: entries (-0.5, 2) and (0.5, 4) with myDot 0 give a factor of 0.5
	/// and a height of 3. Beyond the outermost path, the huge sentinel spans keep the result close
	/// to that path's height.
	/// </summary>
	float GetAltitude(float myDot) {
		int match = 1;
		while(myDot > m_Paths[match].x) {
			match++;
		}
		float factor = (myDot - m_Paths[match-1].x)/(m_Paths[match].x - m_Paths[match-1].x);
		return ((m_Paths[match].y - m_Paths[match - 1].y) * factor) + m_Paths[match - 1].y;
	}
	
	/// <summary>
	/// Creates a named trigger sphere of radius 1 at the given x and z, with its height fixed at
	/// -0.5.
	/// </summary>
	public void CreateBomb(Vector3 position) {
		GameObject go = new GameObject();
		go.name = "#BombTrigger";
		
		
		
		SphereCollider sc = go.AddComponent<SphereCollider>();
		sc.isTrigger = true;
		sc.radius = 1;
		
		position.y = -0.5f;
		
		go.transform.position = position;
	}
	
	/// <summary>
	/// Only stores the path. While it is set, Update suspends normal state handling until a Cancel
	/// clears it.
	/// </summary>
	public void Strike(Vector3[] path, Vector3 targetpos) {
		m_StrikePath = path;
	}
	
	void OnCollisionEnter(Collision info) {
    }
}
