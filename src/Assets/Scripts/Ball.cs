/*
 * Drives one thrown ball through its lifecycle: Init parks it in the hand, and then Strike or
 * Shoot launches it. Strike makes it follow a 50-point path kinematically, with its progress along
 * the path set by elapsed time. Shoot launches it with a physics impulse instead. An external
 * caller runs UpdateBall each tick and must drop the ball when it returns false. While the ball is
 * on the path, four probe raycasts look for hits, and a hit or the path's end hands the ball over
 * to physics through SetDynamic. Action fires each type's one-shot ability, and m_ActionPhase
 * records its progress. DeleteAssets spawns a disappear effect and destroys the objects.
 */
using UnityEngine;
using System;

public class Ball : MonoBehaviour
{
	/// <summary>
	/// Init moves the state from UNINITALIZED to INITIALIZED, and CreateBall then moves it to
	/// PENDING. Shoot, Strike and Enable set SHOT, Disable sets DISABLED, DeleteAssets sets
	/// RELEASED, and IsStationary sets PENDING again.
	/// </summary>
	public enum BallState
	{
		STATE_UNINITALIZED,
		STATE_INITIALIZED,
		STATE_PENDING,
		STATE_SHOT,
		STATE_DISABLED,
		STATE_RELEASED,
		STATE_REPLAY
	}
	/// <summary>
	/// Applied to the shadow's size in Init and to the puffer's shadow in UpdateBall. It also
	/// multiplies the ball's own localScale on each call to Shoot or Strike.
	/// </summary>
	private const float BALL_SHADOW_SCALE_MULTY = 1.5f; //prefab size adjustment
	
	public InfoManager.BallType m_BallType
	{
		get;
		private set;
	}
	private Vector3 m_FireAngle;
	private float m_CurrentTime;
	public BallState m_BallState
	{
		get;
		private set;
	}
	/// <summary>
	/// Fixed time at which CreateBall ran. OnCollisionEnter uses it to ignore cluster impacts in
	/// the first 0.2 s, and GetAnimFrame uses it as the animation's start time.
	/// </summary>
	private float m_InitTime;
	/// <summary>
	/// Zero means the ball is moving. Otherwise it holds the fixed time at which the speed first
	/// dropped to 0.1 or less.
	/// </summary>
	private float m_StationaryTime;
	private float m_Velocity;
	public Vector3 m_LocalPos, m_DefaultLocalPos;
	/// <summary>
	/// Timestamp that throttles bounce sounds. A ground hit sets it 2.5 s into the future.
	/// </summary>
	private float m_LastFloorBounce=0;
	/// <summary>
	/// Non-null while UpdateBall moves the ball along the path. SetDynamic clears it when physics
	/// takes over.
	/// </summary>
	private Vector3[] m_StrikePath;
	private GameObject m_TargetObject;
	private float m_StrikeBeginTime;
	//Curvas adapt.
	private Vector3 m_LastActualPos;
	private Vector3 m_lastVelocity;
	/// <summary>
	/// Random value in [1.3, 3.3) set by Init. Only GetCurveOffset uses it, and only for cluster
	/// bombs.
	/// </summary>
	private float m_SpeedMultiplier = 1.0f;
	//Debug

	Ray[] m_DebugRay;

	/// <summary>
	/// Value 0 means no action yet, 1 means the action is animating, and 2 means it is active.
	/// Value 3 marks an Impact ball that hit something before its action was used.
	/// </summary>
	public int m_ActionPhase;
	private float m_ActionInitTimeStamp;
	GameObject m_Shadow;
	/// <summary>
	/// Exit point recorded by Shoot when there is no strike path. UpdateBall turns the collider
	/// back on once the ball is 0.12 away, and a zero vector means no exit is pending.
	/// </summary>
	Vector3 m_PipeOutPos = Vector3.zero;
	/// <summary>
	/// Set when a puffer is triggered within 0.7 of Buzz. UpdateBall fires the puff once the ball
	/// gets farther away.
	/// </summary>
	bool m_DelayedAction;
	
	public Ball()
	{
		m_BallState = BallState.STATE_UNINITALIZED;
	}
	
	/// <summary>
	/// Phase 1: Is called whenever player taps the ball counter.
	/// </summary>
	/// Returns if it was an actually valid action
	public bool Action()
	{
		// Only a ball in flight accepts an action. Any other state returns false before any GUI
		// call.
		if(m_BallState == BallState.STATE_SHOT)
		{
		}
		else
		{
			return false;
		}
		
		bool result = false;
		
		// Types without a case here, such as Normal and BombCluster, leave result false.
		switch(m_BallType)
		{
		case (InfoManager.BallType.TYPE_PufferBall):
			GUI_BallCounter.GetInstance().IngameActivity();
			result = Puff();
			if(result) SfxManager.GetInstance().Play(SfxManager.Sounds.TS_PufferFloat_1a);
			break;
		case (InfoManager.BallType.TYPE_ImpactBall):
			GUI_BallCounter.GetInstance().IngameActivity();
			result = Impact();
			if(result)
			{
				AlienManager.GetInstance().SetAliensVulneable();
				SfxManager.GetInstance().Play(SfxManager.Sounds.TS_ChopperAccel_1a);
			}
			break;
		case (InfoManager.BallType.TYPE_BombBall):
			GUI_BallCounter.GetInstance().IngameActivity();
			result = Dissolve();
			break;
		}
		
		if(result)
		{
			// The button fades only when the ability actually fired.
			ActionGUIManager.GetInstance().DecreaseActionButtonVisibility();
		}
		
		return result;
	}
	
	/// <summary>
	/// Called on each UpdateBall while the ball is shot, so the shadow follows it on the y = 0
	/// plane.
	/// </summary>
	private void SetShadowPosition()
	{
		Vector3 pos			= transform.position;
		if(!m_Shadow.renderer.enabled)
		{
			m_Shadow.renderer.enabled = true;
		}
		float shadowSize;
		// Before an action the alpha is fixed. After it, alpha grows with the visual child's scale
		// and as the ball drops. Example: scale magnitude 50 at y = 1 gives 50 × 1^0.7 × 0.01 =
		// 0.5.
		if(m_ActionPhase < 1)
		{
			shadowSize = (m_BallType == InfoManager.BallType.TYPE_PufferBall ? 1.00f : 0.8f);
		}

		else
		{
			shadowSize = (m_BallState == BallState.STATE_SHOT ? transform.GetChild(0).transform.localScale.magnitude * Mathf.Pow(2-transform.position.y,0.7f) *0.01f : 0.0f);
			shadowSize = Mathf.Clamp(shadowSize,0,1);
		}

		// The alpha channel carries shadowSize.
		m_Shadow.renderer.material.SetColor("_TintColor",new Vector4(0.5f,0.31640625f,0.03125f,shadowSize));
		
		pos.y = 0;
		m_Shadow.transform.rotation 	= Quaternion.AngleAxis(90, Vector3.left);
		
		//Anti shadow clipping.
		if(m_BallType == InfoManager.BallType.TYPE_PufferBall)
		{
			// Moves the puffer's shadow 0.1 horizontally toward the camera so the large body
			// doesn't hide it.
			Vector3 s = (Camera.main.transform.position - pos).normalized;
			s.y = 0;
			pos += s*0.1f;
		}

		m_Shadow.transform.position		= pos;
	}

	public void Init(InfoManager.BallType type)
	{
		// Guards against a second Init. The constructor leaves the state UNINITALIZED, so only the
		// first call proceeds.
		if(m_BallState != BallState.STATE_UNINITALIZED)
		{
			return;
		}

		m_DebugRay = new Ray[4];

		m_Shadow                       = (GameObject) Instantiate(Resources.Load("Prefabs/Game_Logic/Ball_shadow", typeof(GameObject)));
		m_Shadow.transform.parent		= transform;
		// Divides by the ball's scale magnitude so the shadow's world size doesn't follow the
		// ball. Example: a magnitude of 1 gives 1.2 × 1.5 = 1.8.
		m_Shadow.transform.localScale	= Vector3.one * (type == InfoManager.BallType.TYPE_PufferBall ? 1 : 1) 	/ transform.localScale.magnitude *1.2f * BALL_SHADOW_SCALE_MULTY;
		m_Shadow.renderer.material.color= new Vector4(1,1,1,0);
		// Stays hidden until the first SetShadowPosition turns it on.
		m_Shadow.renderer.enabled		= false;
		
		m_BallType = type;
		m_ActionPhase = 0;

		SetVisibility	(true);
		// Kinematic so the ball rides in the hand instead of falling.
		rigidbody.isKinematic	= true;
		m_BallState 	= BallState.STATE_INITIALIZED;
		
		m_SpeedMultiplier = UnityEngine.Random.value*2+1.3f;

		// CreateBall needs the INITIALIZED state set just above.
		CreateBall();
	}
	
	public void Shoot(Vector3 pos, Vector3 direction, float force = 1.0f)
	{
		m_BallState = BallState.STATE_SHOT;

		SfxManager.GetInstance().Play(SfxManager.Sounds.TS_BallFly_1a);

		// Detaches the ball's parent from the hand so the ball flies in world space.
		transform.parent.parent	= null;		//Mira, si perfecta
		
		transform.localPosition = Vector3.zero;
		transform.position		= pos;

		m_LastFloorBounce 	= Time.time;
		Debug.Log("Setting ball non kinematic at "+Time.time);
		rigidbody.isKinematic	= false;

		// The ball's own tag goes in. For a Normal ball tagged "GroundTag" this also switches to
		// the child collider.
		float dynamic_power = GetDynamicPower(tag);
		if(m_StrikePath != null)
		{
			// With a strike path, power comes from the spacing of path points 1 and 2 instead of
			// from the type.
			dynamic_power = (m_StrikePath[2]-m_StrikePath[1]).magnitude *0.01f;
		}
		else
		{
			m_PipeOutPos = transform.position;
		}

		// The impulse is the direction scaled by power times force, plus 5% of that upward.
		// Example: a Normal ball with force 1 gets direction × 10 + up × 0.5.
		Vector3 vector = direction.normalized * dynamic_power * force + Vector3.up*0.05f*dynamic_power*force;
		
		transform.localScale *= BALL_SHADOW_SCALE_MULTY;

		gameObject.transform.rigidbody.AddForce(vector, ForceMode.Impulse);
	}
	
	void Start() {
	}

	/// <summary>
	/// Runs only from INITIALIZED. It moves the state to PENDING, so it runs once.
	/// </summary>
	private void CreateBall()
	{
		if(m_BallState != BallState.STATE_INITIALIZED)
		{
			return;
		}
		
		m_InitTime	= Time.fixedTime;
		m_StationaryTime    = 0;
		m_BallState			= BallState.STATE_PENDING;

		// Zeros the transforms before re-parenting so the hand offset and rotations start from a
		// clean baseline.
		transform.parent.position = Vector3.zero;
		transform.parent.rotation = Quaternion.identity;
		transform.rotation        = Quaternion.identity;
		transform.position        = Vector3.zero;

		transform.parent.position = BuzzManager.GetInstance().GetHandPos();
		transform.parent.parent	= BuzzManager.GetInstance().GetHandParent();

		// Keeps the hand-relative position before the fixed offset below is added.
		m_DefaultLocalPos = m_LocalPos = transform.parent.localPosition;

		//Ball fix
		m_LocalPos += new Vector3(-0.01918f,0.04223f,0.00714f);
		transform.parent.localPosition = m_LocalPos;

		// Each type sits in the hand at its own rotation.
		switch(m_BallType)
		{
		case InfoManager.BallType.TYPE_ImpactBall:
			transform.parent.localRotation	= Quaternion.Euler(new Vector3(300, 0, 289));
			break;
		case InfoManager.BallType.TYPE_BombBall:
			transform.parent.localRotation	= Quaternion.AngleAxis(297, Vector3.up);
			break;
		default:
			transform.parent.localRotation	= Quaternion.AngleAxis(120, new Vector3(0.6f,0.6f,0));
			break;
		}
	}

	/// <summary>
	/// Rewrites the rest of the path from the current point toward a target pushed deeper along the
	/// camera's view. Heights are kept at 0.2 or above.
	/// </summary>
	private void ModifyCurveForImpact()
	{
		if(m_StrikePath == null)
		{
			return;
		}

		// Makes the ball heavy so the collisions it pushes through barely slow it.
		rigidbody.mass = 150;
		float offset = GetCurveOffset()+1;

		//Offset point on slingshot
		Vector3 ppos = m_StrikePath[(int)offset];
		Vector3 screenpos = Camera.main.WorldToScreenPoint(ppos);
		int strikepath_lastIndex = SlingManager.GetInstance().GetElementSize()-2;
		
		// Depth grows with the share of path remaining. Example: with last index 48 and offset 10,
		// it is 38/48 × path length, then × 0.3.
		float z_offset = (strikepath_lastIndex - offset)/ strikepath_lastIndex*(m_StrikePath[strikepath_lastIndex]-m_StrikePath[0]).magnitude *1.0f;

		z_offset *= 0.3f;

		screenpos.z += z_offset;
		
		Vector3 targetpos = Camera.main.ScreenToWorldPoint(screenpos);
		
		int amount = (int)(strikepath_lastIndex - offset );
		
		for(int i = 0; i < amount; i++)
		{
			float t = (float)i/amount*10;

			Vector3 newpos = t*(targetpos - ppos) + ppos;

			if(newpos.y < 0.2f)
			{
				newpos.y = 0.2f;
			}
			m_StrikePath[i+(int)offset] = newpos;
		}
	}

	private Vector3 GetPointOnCurve(float offset)
	{
		// The integer part picks the segment, and the fraction blends within it. Example: offset
		// 3.25 lands 25% of the way from point 3 to point 4.
		int index		= (int)offset;
		offset			-= index;

		// The clamp keeps index + 1 inside the slider's element range. The fraction is still
		// applied, so offsets past the end extrapolate along the last segment.
		if(index > SlingManager.GetInstance().GetElementSize() - 2)
		{
			index = SlingManager.GetInstance().GetElementSize() - 2;
		}

		return m_StrikePath[index] + (m_StrikePath[index+1] - m_StrikePath[index])*offset + Vector3.up*0.05f;
	}

	public float GetDynamicPower(string alttag)
	{
		// Impulse strength per type, 10 by default. An Impact ball drops to 7 unless its action is
		// active.
		float power = 10;
		switch(m_BallType)
		{
		case InfoManager.BallType.TYPE_Normal:
			// Side effect: a grounded Normal ball, and any puffer, switch from the main collider
			// to the child's.
			if(alttag == "GroundTag" && transform.GetChild(0).collider != null)
			{
				transform.GetChild(0).collider.enabled = true;

				gameObject.collider.enabled = false;
			}
			break;
		case InfoManager.BallType.TYPE_ImpactBall:
			if(m_ActionPhase != 2)
			{
				power = 7;
			}
			break;
		case InfoManager.BallType.TYPE_BombCluster:
			power = 2.5f;
			break;
		case InfoManager.BallType.TYPE_PufferBall:
			power = 5;

			if(transform.GetChild(0).collider != null)
			{
				transform.GetChild(0).collider.enabled = true;
				gameObject.collider.enabled = false;
			}
			break;
		}

		return power;
	}

	/// <summary>
	/// Hands the ball from path-following over to physics. The guard makes calls after the first
	/// one no-ops once the ball is physical and the path is cleared.
	/// </summary>
	public void SetDynamic(string tag = "")
	{
		if(!rigidbody.isKinematic && m_StrikePath == null)
		{
			return;
		}

		// Cleared first so UpdateBall stops steering the ball.
		m_StrikePath = null;

		float dynamic_power = GetDynamicPower(tag);

		Vector3 pos;
		pos = transform.position;
		// Direction comes from the last path step, so the ball keeps the heading it had on the
		// curve.
		Vector3 velocity = pos - m_LastActualPos;
		Vector3 vector = velocity.normalized * dynamic_power + Vector3.up*0.05f * dynamic_power;

		if(m_BallType == InfoManager.BallType.TYPE_ImpactBall)
		{
			transform.Find("FX_ImpactBall").gameObject.active = false;
			// An Impact ball that hits before acting is marked 3, which counts as spent.
			if(m_ActionPhase == 0)
			{
				m_ActionPhase = 3;
				ActionGUIManager.GetInstance().DecreaseActionButtonVisibility();
			}
		}
		if(rigidbody.isKinematic && (m_BallType != InfoManager.BallType.TYPE_PufferBall || m_ActionPhase == 0))
		{
			if(m_BallType == InfoManager.BallType.TYPE_PufferBall && m_ActionPhase == 0)
			{
				// Holds up 70% of the unactivated puffer's weight, so it falls at about 30% of
				// gravity.
				gameObject.AddComponent<ConstantForce>();
				constantForce.force = Vector3.up*(Physics.gravity.magnitude) * rigidbody.mass * 0.7f;
			}

			rigidbody.isKinematic = false;

			// Only a ball that was still kinematic gets the push, at 80% strength.
			gameObject.transform.rigidbody.AddForce(vector*0.8f, ForceMode.Impulse);
		}

		else
		{
			// In this branch an Impact ball keeps its kinematic setting.
			if(m_BallType != InfoManager.BallType.TYPE_ImpactBall)
			{
				Debug.Log("Setting ball non kinematic at " + Time.time);
				rigidbody.isKinematic = false;
			}
		}
	}

	public float GetCurveOffset()
	{
		// The path advances 25 points per second, scaled by type. Example: a BombBall after 1 s is
		// at 25 × 0.4 = 10.
		float offset = (Time.time - m_StrikeBeginTime)/0.04f;

		switch(m_BallType)
		{
		case InfoManager.BallType.TYPE_BombBall:
			offset *= 0.4f;
			break;
		case InfoManager.BallType.TYPE_BombCluster:
			offset *= m_SpeedMultiplier;
			break;
		case InfoManager.BallType.TYPE_PufferBall:
			offset *= 0.32f;
			break;
		case InfoManager.BallType.TYPE_ImpactBall:
			offset *= 0.4f;
			break;
		}

		return offset;
	}

	/// <summary>
	/// Returns false when the ball has been removed this tick. Only the SHOT state does any work.
	/// </summary>
	public bool UpdateBall ()
	{
		m_CurrentTime	= Time.fixedTime;
		
		if(m_BallState == BallState.STATE_SHOT)
		{		
			if(m_DelayedAction)
			{
				if((transform.position - BuzzManager.GetInstance().transform.position).magnitude > 0.7f)
				{
					m_DelayedAction = false;
					ForcedPuff();
				}
			}

			// The ball is removed once it is more than 15 from Buzz or below y = -0.2.
			if((transform.position -BuzzManager.GetInstance().transform.position).magnitude > 15.0f
			|| transform.position.y< -0.2f)
			{
				// DeleteAssets returns false for an unactivated bomb, which detonates instead, so
				// the manager keeps it until its blast finishes.
				if(DeleteAssets())
					BallManager.GetInstance().Forgot(this);
				
				return false;
			}
			
			if(m_PipeOutPos != Vector3.zero)
			{
				float dist = (m_PipeOutPos-transform.position).magnitude;

				if(dist >= 0.12f)
				{
					gameObject.collider.enabled = true;
					m_PipeOutPos = Vector3.zero;
				}
			}

			// A puffer pops 2 s after its puff started.
			if(m_BallType == InfoManager.BallType.TYPE_PufferBall 
				&& m_ActionPhase >= 2
				&& Time.time - m_ActionInitTimeStamp > 2)
			{
				BallManager.GetInstance().Forgot(this);
				DeleteAssets();
				
				if(ScoreManager.GetInstance().m_DoIngameSfx)
				{
					SfxManager.GetInstance().Play(SfxManager.Sounds.TS_PufferPop_1a);
				}
				
				return false;
			}

			if(m_ActionPhase == 1)
			{
				// Phase 1 lasts 0.18 s. Over it the puffer inflates: t runs from 0 to 0.15, so s
				// runs from 4.68 × 3 = 14.04 up to 4.68 × 7.5 = 35.1.
				if(Time.time - m_ActionInitTimeStamp < 0.18f)
				{
					switch(m_BallType)
					{
					case (InfoManager.BallType.TYPE_PufferBall):
						float t = (Time.time-m_ActionInitTimeStamp)/0.18f*0.15f;
						float s = ((30*t+3) *3 *1.3f )*1.2f;
						transform.GetChild(0).transform.localScale = new Vector3(s,s,s*1.2f);

						transform.GetChild(0).transform.rotation = Quaternion.AngleAxis(90,Vector3.left);

						break;
					}
				}
				else
				{
					// After 0.18 s the ability becomes active. A bomb's blast ends and the bomb is
					// removed.
					m_ActionPhase = 2;

					switch(m_BallType)
					{
					case (InfoManager.BallType.TYPE_BombBall):
						BallManager.GetInstance().Forgot(this);
						DeleteAssets();
						return false;
					case (InfoManager.BallType.TYPE_PufferBall):
						gameObject.AddComponent<ConstantForce>();
						// Lifts with 2.8 times the puffer's weight, a net 1.8 g upward, and adds a
						// slight spin.
						constantForce.force = Vector3.up*(Physics.gravity.magnitude)* rigidbody.mass*2.8f;
						constantForce.torque = Vector3.forward*Physics.gravity.magnitude*rigidbody.mass*0.001f;
						break;
					}
				}
			}

			//Puffer shadow size
		
			if(m_ActionPhase > 0 && m_BallType == InfoManager.BallType.TYPE_PufferBall)
			{
				Vector3 baseSize = transform.GetChild(0).transform.localScale;
				// The puffer's shadow grows with the body's size and as the ball gets lower,
				// capped at 50.
				float shadowSize = Mathf.Min(baseSize.magnitude * Mathf.Pow(3-transform.position.y,1.3f) *0.1f * BALL_SHADOW_SCALE_MULTY, 50);

				m_Shadow.transform.localScale	= Vector3.one * shadowSize;
			}

			transform.parent.parent	= null;
	
			if(m_StrikePath != null)
			{
				float offset = GetCurveOffset();
				// Recorded before moving so SetDynamic can read the direction of travel.
				m_LastActualPos = transform.position;

				Vector3 pos;

				if(m_BallType == InfoManager.BallType.TYPE_ImpactBall && m_ActionPhase == 2)
				{
					pos = GetPointOnCurve(offset);
				}
				else
				{
					pos = GetPointOnCurve(offset);
				}

				if(m_BallType == InfoManager.BallType.TYPE_ImpactBall)
				{
					// An Impact ball faces the camera. Other balls spin at 400 degrees per second.
					transform.rotation			= Camera.main.transform.rotation * Quaternion.AngleAxis(90,Vector3.right);
				}
				else
				{
					transform.rotation = Quaternion.AngleAxis((Time.time - m_StrikeBeginTime)*400,
					                                          Camera.main.transform.up-Camera.main.transform.right);
				}
				RaycastHit[] hits			= new RaycastHit[4];

				// Four probes are set 0.05 up, down, left and right around the heading to the next
				// point. Each is 0.8 long and tests four layers.
				Quaternion localSpacePerp	= Quaternion.LookRotation(GetPointOnCurve(offset+1)-pos);

				m_DebugRay[0]				= new Ray(pos + localSpacePerp * Vector3.up   * 0.05f, GetPointOnCurve(offset+1)-pos);
				m_DebugRay[1]				= new Ray(pos + localSpacePerp * Vector3.down * 0.05f, GetPointOnCurve(offset+1)-pos);
				m_DebugRay[2]				= new Ray(pos + localSpacePerp * Vector3.left * 0.05f, GetPointOnCurve(offset+1)-pos);
				m_DebugRay[3]				= new Ray(pos + localSpacePerp * Vector3.right* 0.05f, GetPointOnCurve(offset+1)-pos);
				
				transform.position			= pos;
				
				bool[] collisions			= new bool[4];
				for(int i = 0; i < 4; i++)
				{
					collisions[i]			= Physics.Raycast(m_DebugRay[i], out hits[i],0.8f,
					                     	1 << LayerMask.NameToLayer("Focus")
					                     	| 1 << LayerMask.NameToLayer("PHX_Active")
					                     	| 1 << LayerMask.NameToLayer("PHX_BallGround")
					                     	| 1 << LayerMask.NameToLayer("PHX_Static"));
					// The loop stops at the first hit. Each frame's hits array is new, so at most
					// one entry has a collider.
					if(collisions[i])
						break;
				}

				// Leaves the path on any hit while kinematic, or when the offset passes element
				// size - 3 near the path's end.
				if((collider.rigidbody.isKinematic && (collisions[0]||collisions[1]||collisions[2]||collisions[3]))
				   || offset > SlingManager.GetInstance().GetElementSize()-3)
				{
					// With no hit, index 3 is chosen. Its collider is then null, which leads to
					// SetDynamic(empty).
					int chosen = collisions[0] ? 0 : (collisions[1] ? 1 : (collisions[2] ? 2 : 3));

					if(hits[chosen].collider != null)
					{	
						// Static or ground layers count as ground.
						if(hits[chosen].collider.gameObject.layer==LayerMask.NameToLayer("PHX_Static")
						   || hits[chosen].collider.gameObject.layer==LayerMask.NameToLayer("PHX_BallGround"))
						{
							SetDynamic("GroundTag");
						}
						else if(!(m_BallType == InfoManager.BallType.TYPE_ImpactBall 
							&& m_ActionPhase != 0
							&& !(
							       (hits[chosen].collider.rigidbody != null && hits[chosen].collider.rigidbody.isKinematic)
							    || 
							       (hits[chosen].collider.transform.hingeJoint != null)
							    || 
							       (hits[chosen].collider.transform.parent != null
							    	&& hits[chosen].collider.transform.parent.hingeJoint != null))))
						{	
							SetDynamic(hits[chosen].collider.tag);
						}
					}
					else
					{
						SetDynamic(string.Empty);
					}

					// Aliens are notified unless this is an Impact ball whose ability is animating
					// or active.
					if(m_ActionPhase == 0
					   || m_ActionPhase == 3 && m_BallType == InfoManager.BallType.TYPE_ImpactBall
					   || m_BallType != InfoManager.BallType.TYPE_ImpactBall)
					{
						for(int i = 0; i < 4; i++)
						{
							if(hits[i].collider == null)
							{
								continue;
							}
							AlienTrigger la = hits[i].collider.gameObject.GetComponent<AlienTrigger>();
							
							if(la)
							{
								la.ShootedBallNotify();
							}
							
							Alien l = hits[i].collider.gameObject.GetComponent<Alien> ();
							
							if(l)
							{
								l.ShootedBallNotify();
							}
						}
					}
					
					if(hits[chosen].collider)
					{
						Block bl = hits[chosen].collider.gameObject.GetComponent<Block>();
						
						if(bl)
						{
							// Blocks take damage only from unactivated balls, or from Impact balls
							// that hit before acting.
							if(m_ActionPhase == 0 || m_BallType == InfoManager.BallType.TYPE_ImpactBall && m_ActionPhase == 3)
							{
								bl.ShootedBallNotify(m_BallType);
							}
						}
						
						Train train = hits[chosen].collider.gameObject.GetComponent<Train>();
						if(train)
						{
							train.ShootedBallNotify();
						}
					}
				}
			}

			m_lastVelocity = rigidbody.velocity;
			m_Velocity          = gameObject.transform.rigidbody.velocity.magnitude;
			
			// Starts the stillness timer once a physical ball slows to 0.1 or less, and resets it
			// when the ball speeds up.
			if(!rigidbody.isKinematic && m_Velocity <= 0.1f && m_StationaryTime == 0) {
				m_StationaryTime    = m_CurrentTime;
			} else if(m_Velocity > 0.1f && m_StationaryTime != 0) {
				m_StationaryTime    = 0;
			}

			SetShadowPosition();
		}

		return true;
	}

	/// <summary>
	/// Returns the velocity cached by UpdateBall. When that is zero, as after Disable, it falls
	/// back to the live velocity.
	/// </summary>
	public Vector3 GetLastVelocity()
	{
		if(m_lastVelocity != Vector3.zero)
		{
			return m_lastVelocity;
		}
		Debug.Log("; V1= "+m_lastVelocity);
		return rigidbody.velocity;
	}

	public Vector3 GetPosition() {
		return gameObject.transform.position;           
	}
	
	
	//Returns true if the object has stopped moving for more than a second
	public bool IsStationary() {
		// A second of stillness is needed. Example: still since fixed time 5.0 with m_CurrentTime
		// at 6.1 returns true. m_CurrentTime advances only in UpdateBall, and the call also sets
		// PENDING and heavy angular drag.
		if(m_StationaryTime != 0 && (m_CurrentTime - m_StationaryTime) > 1) {
			m_BallState = BallState.STATE_PENDING;
			rigidbody.angularDrag = 100;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Starts kinematic path-following. The path must hold at least 50 points, and only the first
	/// 50 are copied.
	/// </summary>
	public void Strike(Vector3[] path, Vector3 targetpos, GameObject target)
	{
		m_BallState = BallState.STATE_SHOT;


		switch(m_BallType)
		{
		case InfoManager.BallType.TYPE_PufferBall:
			SfxManager.GetInstance().Play(SfxManager.Sounds.TS_PufferThrow_1a);
			break;
		case InfoManager.BallType.TYPE_ImpactBall:
			SfxManager.GetInstance().Play(SfxManager.Sounds.TS_ChopperThrow_1a);
			// Swaps the Impact ball's nested visuals from the in-hand child to the thrown child.
			transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).gameObject.active = false;
			transform.GetChild(0).GetChild(0).GetChild(0).GetChild(1).gameObject.active = true;
			break;
		case InfoManager.BallType.TYPE_BombBall:
			SfxManager.GetInstance().Play(SfxManager.Sounds.TS_BombThrow_1a);
			SfxManager.GetInstance().PlayDelayedSound(SfxManager.GetInstance().GetLocalizedBuzzVoice(SfxManager.Sounds.TS_Buzz_BombsAway_1a_en), 0.5f);
			break;
		default:
			SfxManager.GetInstance().Play(SfxManager.Sounds.TS_BallFly_1a);
			break;
		}

		transform.localScale *=  BALL_SHADOW_SCALE_MULTY;

		m_StrikePath = new Vector3[50];

		for(int i = 0;i < 50; i++)
		{
			m_StrikePath[i] = path[i];
		}

		m_TargetObject	= target;
		m_StrikeBeginTime = Time.time;

		BallManager.GetInstance().SetAllPhysics(transform, true);
	}

	/// <summary>
	/// Returns true once the ball is destroyed. byPipe skips the action-button update.
	/// </summary>
	public bool DeleteAssets(bool byPipe = false)
	{
		if(!byPipe)
		{
			if(m_ActionPhase == 0)
			{
				if(m_BallType != InfoManager.BallType.TYPE_Normal )
				{
					ActionGUIManager.GetInstance().DecreaseActionButtonVisibility();
				}
			}
		}

		// An unactivated bomb detonates instead of vanishing. Nothing is destroyed and the call
		// returns false.
		if(m_BallType == InfoManager.BallType.TYPE_BombBall && m_ActionPhase == 0)
		{
			Dissolve();
			return false;
		}
		else
		{
			ActionGUIManager.GetInstance().ShowAimingTutorial();
		}

		SfxManager.GetInstance().Stop(SfxManager.Sounds.TS_BallFly_1a);
		// The effect depends on whether the ball flew and whether a puffer had popped.
		if(m_BallState == BallState.STATE_SHOT) {
			if(m_BallType == InfoManager.BallType.TYPE_PufferBall && m_ActionPhase >= 2)
			{
				Instantiate(	(GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_PufferBallDissapear", typeof(GameObject)),
				            	gameObject.transform.position,
				                Quaternion.identity           );
			}
			else
			{
				Instantiate(	(GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_BallDisappear", typeof(GameObject)),
				            	gameObject.transform.position,
				                Quaternion.identity           );
			}
		}
		else
		{
			Instantiate(	(GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_BallDisappearHand", typeof(GameObject)),
			            	gameObject.transform.position,
			                Quaternion.identity           );
		}
		
		// Unity runs Destroy at the end of the frame, so the lines after it still run.
		Destroy(transform.parent.gameObject);
		Destroy(this);
		Destroy (gameObject);
		

		m_BallState = BallState.STATE_RELEASED;

		return true;
	}
	
	/// <summary>
	/// An Impact ball's thrown visual and FX are hidden again afterward, even when state is true.
	/// Strike and Impact turn them back on.
	/// </summary>
	public void SetVisibility(bool state)
	{
		SetVisibility(transform, state);

		if(m_BallType == InfoManager.BallType.TYPE_ImpactBall)
		{
			transform.GetChild(0).GetChild(0).GetChild(0).GetChild(1).gameObject.active = false;
			transform.Find("FX_ImpactBall").gameObject.active = false;
		}
	}

	private void SetVisibility(Transform what, bool state)
	{
		for(int i = 0; i < what.childCount; i++)
		{
			SetVisibility(what.GetChild(i),state);
		}

		// Only nodes with a mesh or particle renderer are toggled. Other children keep their
		// active state.
		if(what.GetComponent<MeshRenderer>() != null || what.GetComponent<ParticleRenderer>() != null)
		{
			what.gameObject.active	= state;
		}
	}
	//Disables the object, making it invisible and marked to remove
	public void Disable() {
		// Zeroing the inertia tensor stops the body from turning while disabled.
		rigidbody.inertiaTensor = Vector3.zero;
		rigidbody.inertiaTensorRotation = Quaternion.identity;

		// The Impact ball's mesh sits one level deeper than the others'.
		if(m_BallType == InfoManager.BallType.TYPE_ImpactBall)
		{
			transform.GetChild(0).GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = false;
		}
		else
		{	
			transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = false;
		}
		SetVisibility(false);
		
		m_BallState 				= BallState.STATE_DISABLED;
		// Cleared so GetLastVelocity falls back to the live velocity.
		m_lastVelocity				= Vector3.zero;
	}
	
	/// <summary>
	/// Reverses Disable's mesh toggle and sets SHOT, but only re-activates the first child, not the
	/// whole hierarchy.
	/// </summary>
	public void Enable()
	{
		if(m_BallType == InfoManager.BallType.TYPE_ImpactBall)
		{
			transform.GetChild(0).GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = true;
		}
		else
		{
			transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = true;
		}
		
		m_BallState					= BallState.STATE_SHOT;
		
		Transform visual = transform.GetChild(0);
		
		if(visual != null)
		{
			visual.gameObject.active = true;
		}
	}
	
	public void SetState(BallState state)
	{
		m_BallState = state;
	}
	
	
	/// <summary>
	/// Detonates once, from phase 0. It sets phase 1, and UpdateBall removes the bomb 0.18 s later.
	/// </summary>
	public bool Dissolve()
	{
		if(m_ActionPhase == 0)
		{
			Debug.Log(" BOMB BALL!!! at: " + Time.time);

			GUI_BallCounter.GetInstance().IngameActivity(0);
			m_ActionPhase 				= 1;
			m_ActionInitTimeStamp		= Time.time;

			SfxManager.GetInstance().Play(SfxManager.Sounds.TS_BombExplosion_1a);

			Instantiate(	(GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_ExplosionStreaks", typeof(GameObject)),
			            	gameObject.transform.position,
			                Quaternion.identity           );
			
			transform.GetChild(0).renderer.enabled 			= false;
			transform.GetChild(1).renderer.enabled 			= false;

			// The retag, the trigger colliders and the 0.45-radius sphere form the blast area.
			tag = "BombTag";
			collider.isTrigger = true;

			gameObject.AddComponent<SphereCollider>();
			gameObject.GetComponent<SphereCollider>().enabled = true;
			gameObject.GetComponent<SphereCollider>().isTrigger = true;
			(GetComponent<SphereCollider>()).radius = 0.45f;

			return true;
		}
		
		return false;
	}
	
	private bool Impact()
	{
		if(m_ActionPhase == 0)
		{
			// Goes straight to phase 2, skipping the phase 1 animation. GetDynamicPower then gives
			// the full 10.
			m_ActionPhase	= 2;
			((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Game_Logic/Effects/FX_ImpactBallOneShot", typeof(GameObject)))).transform.position = transform.position;

			transform.Find("FX_ImpactBall").gameObject.active	= true;
			// Narrows the envelope capsule into a thin probe below the ball.
			transform.Find("Ball_Envelope").GetComponent<CapsuleCollider>().radius = 0.1f;
			transform.Find("Ball_Envelope").GetComponent<CapsuleCollider>().center = Vector3.up*-0.45f;
			transform.Find("Ball_Envelope").GetComponent<CapsuleCollider>().height = 1;
			ModifyCurveForImpact();
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Makes the ball light but heavily damped. It shrinks and shifts the inner visual, then leaves
	/// the path. Since the phase is no longer 0, SetDynamic only makes the ball non-kinematic, with
	/// no push.
	/// </summary>
	private void ForcedPuff()
	{
		m_ActionInitTimeStamp	= Time.time;
		rigidbody.mass			= 10;
		rigidbody.drag			= 20;
		transform.GetChild(0).GetChild(0).transform.localScale					*= 0.2f;
		transform.GetChild(0).GetChild(0).transform.localPosition				-= Vector3.forward*(transform.GetChild(0).GetChild(0).renderer.bounds.extents.y)*0.35f;
		
		m_ActionPhase							= 1;

		SetDynamic(string.Empty);
	}

	private bool Puff()
	{
		if(m_ActionPhase == 0 && m_BallState == BallState.STATE_SHOT)
		{
			// When the ball is within 0.7 of Buzz, the puff is deferred but still counts as a
			// valid action.
			if((transform.position - BuzzManager.GetInstance().transform.position).magnitude < 0.7f)
			{
				m_DelayedAction = true;
				return true;
			}
			ForcedPuff();
			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Spawns four cluster balls along hand-built paths.
	/// </summary>
	private bool FlakBomb()
	{
		if(m_ActionPhase == 0 && m_BallState == BallState.STATE_SHOT)
		{
			m_ActionInitTimeStamp	= Time.time;
			m_ActionPhase			= 1;

			Vector3[][] vec = new Vector3[4][];
			
			for(int i = 0; i < 4;i++)
			{
				vec[i] = new Vector3[50];
			}

			for(int i = 0; i < 4; i++)
			{
				Ball flak = BallManager.GetInstance().AddBall(InfoManager.BallType.TYPE_BombCluster, false);

				// The fan angles are -95, -85, -75 and -65 degrees around up, applied to the
				// camera's right, plus a random 0.5–1.0 lift.
				Vector3 vec3 = Quaternion.AngleAxis((10*i - 95), Vector3.up)*Camera.main.transform.right + Vector3.up*(0.5f + UnityEngine.Random.value*0.5f);

				vec3 = vec3*(0.02f + UnityEngine.Random.value*0.03f);

				float t = UnityEngine.Random.value*0.8f;
				float s = UnityEngine.Random.value*0.5f;

				for(int j = 0; j < 50;j++)
				{
					vec[i][j] = vec3*j + transform.position;
					// Each point steps linearly and then drops by (0.5 + s) × g × (j/50)^(3+t), so
					// the paths arc downward more steeply near the end.
					vec[i][j].y -= (0.5f + s)*Physics.gravity.magnitude * Mathf.Pow((float)j/50.0f,3.0f+t);
				}

				flak.Strike(vec[i], vec[i][15], null);
			}

			BallManager.GetInstance().EnterObject(this);
			return true;
		}
		return false;
	}

	private void OnCollisionEnter(Collision collision)
	{
		// A cluster bomb detonates on contact after its first 0.2 s. Earlier contacts fall through
		// to the normal bounce handling.
		if(m_BallType == InfoManager.BallType.TYPE_BombCluster && Time.time - m_InitTime > 0.2f)
		{
			Debug.Log("flak "+ Time.time);
			Dissolve();
		}
		else
		{
			rigidbody.interpolation = RigidbodyInterpolation.None;
			
			SfxManager.GetInstance().Stop(SfxManager.Sounds.TS_BallFly_1a);
			
			if(m_BallType == InfoManager.BallType.TYPE_ImpactBall)
			{
				// An unactivated Impact ball goes physical on touching the ground and is marked
				// spent.
				if(collision.collider.tag == "GroundTag" && m_ActionPhase == 0)
				{
					SetDynamic(string.Empty);
				}
				if(m_ActionPhase == 0)
				{
					m_ActionPhase = 3;
					ActionGUIManager.GetInstance().DecreaseActionButtonVisibility();
				}
			}
			
			float extra = 0.0f;
			// The struck object's own ObjectSfx plays the sound when it reports one. Otherwise the
			// sound is throttled to once per 0.2 s.
			if(collision.collider.GetComponent<ObjectSfx>() && collision.collider.GetComponent<ObjectSfx>().IsBallImpactSfx())
			{
			}
			else if(Time.time - m_LastFloorBounce > 0.2f)
			{
				if(m_BallType == InfoManager.BallType.TYPE_PufferBall)
				{
					SfxManager.GetInstance().Play(SfxManager.Sounds.TS_PufferBounce_1a);
				}
				else if(m_BallType == InfoManager.BallType.TYPE_ImpactBall)
				{
					SfxManager.GetInstance().Play(SfxManager.Sounds.TS_ChopperBounce_1a);
				}
				else
				{
					switch(collision.collider.tag)
					{
					case("Block_Wood_Light"):
						SfxManager.GetInstance().Play(SfxManager.Sounds.TS_PaperImpact_1a);
						break;
					case("Block_Wood"):
					case("Block_DynWood"):
						SfxManager.GetInstance().Play(SfxManager.Sounds.TS_WoodImpact_1a);
						break;
					case("Block_Wood_Heavy"):
					case("Block_Metal"):
					case("Block_MetalDynamic"):
						SfxManager.GetInstance().Play(SfxManager.Sounds.TS_MetalImpact_1a);
						break;
					case("Block_Glass"):
						SfxManager.GetInstance().Play(SfxManager.Sounds.TS_GlassImpact_1a);
						break;
					case("GroundTag"):
						extra = 2.5f;
						SfxManager.GetInstance().Play(SfxManager.Sounds.TS_BallBounce_1a);
						break;
					default:
						if(collision.collider.GetComponent<Pipe>())
						{
							SfxManager.GetInstance().Play(SfxManager.Sounds.TS_HitPipe_1a);
						}
						else
						{
							SfxManager.GetInstance().Play(SfxManager.Sounds.TS_BallBounce_1a);
						}
						break;
					}
				}
			}
			
			// Updated on every contact, so a steady stream of contacts keeps the sound muted.
			// Ground adds 2.5, which gives at least 2.7 s between its sounds.
			m_LastFloorBounce			= Time.time + extra;
			
			// Other types, such as Puffer and BombCluster, are put to sleep on their first
			// contact, and collision moves to the child collider.
			if(gameObject.collider != null
			   && gameObject.collider.enabled 
			   && m_BallType != InfoManager.BallType.TYPE_Normal
			   && m_BallType != InfoManager.BallType.TYPE_ImpactBall
			   && m_BallType != InfoManager.BallType.TYPE_BombBall)
			{
				rigidbody.Sleep();
				gameObject.collider.enabled = false;
				
				if(transform.GetChild(0).collider != null)
				{
					transform.GetChild(0).collider.enabled = true;
				}
			}
		}
	}
	
	//Gets the animation frame for the shot.
	private int GetAnimFrame() {
		int animsPerSecond      = 15;
		int animFrames          = 16;
		// Plays at 15 frames per second and loops over 16 frames. Example: 2 s in gives 30 % 16 =
		// 14.
		return (int)(((m_CurrentTime - m_InitTime) * animsPerSecond) % animFrames);
		
	}

	void OnDrawGizmos()
	{
		// The rays array is created in Init, so there is nothing to draw before then.
		if(m_DebugRay == null)
		{
			return;
		}

		Gizmos.color = Color.green;

		Gizmos.DrawRay(m_DebugRay[0]);
		Gizmos.DrawRay(m_DebugRay[1]);
		Gizmos.DrawRay(m_DebugRay[2]);
		Gizmos.DrawRay(m_DebugRay[3]);
	}
}
