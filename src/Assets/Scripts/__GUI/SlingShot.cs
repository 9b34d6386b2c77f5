/*
 * Drives one slingshot aim from touch to shot. Init picks up a ball and arms the sling.
 * UpdateSling runs on each drag: it turns the screen offset into a world aim point, raycasts along
 * it to highlight stars and warn aliens, and draws a fading trail of arrow sprites from the hand.
 * Release fills m_Elements with the arc points and hands them to the ball's Strike. Update fires
 * auto balls on a timer. m_State gates the calls: UpdateSling and the shot inside Release act only
 * while INITIALIZED, and Init(…, Vector2) accepts only UNINITIALIZED or RELEASED.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class SlingShot : MonoBehaviour {
	public enum SlingState {
		STATE_UNINITIALIZED = 0,
		STATE_INITIALIZED = 1,
		STATE_RELEASED = 2
	}

	private int m_TouchIndex;
	private Vector3 m_CameraPos;
	private float m_UpAngle;
	private Vector3 m_Velocity;

	public SlingState m_State {
		get;
		private set;
	}

	public SlingShot() {
		m_State = SlingState.STATE_UNINITIALIZED;
	}

	private bool m_InvalidSling = false;
	private Ball m_Ball;
	private int m_ElementSize;

	// actually 2D coordinates
	public Vector2 m_InitPos;
	public Vector2 m_CurrentPos;

	private float m_CurrentAlt;
	
	private Vector2 m_CurrentPosActualOffset;
	private Vector2 m_CurrentPosPolishOffset;
	
	public Vector3 m_WorldInitPos;

	private float m_InterShootTimeStamp; // Time between shots
	private float m_InitTimeStamp; // time before firing if holding too long
	private float m_HitDistance;
	private Vector3 m_DistantPosition;

	private GameObject m_ArrowContainer;
	private List<GameObject> m_ScreenArrowList;

	public float GetTouchIndex() {
		return m_TouchIndex;
	}

	private GameObject m_TargetBlock;
	private Vector3 m_TargetPos;

	/// <summary>
	/// Read by the laser branch of Release.
	/// </summary>
	private Ray[] m_SlingRays;
	private int m_HighestPointIndex;

	/// <summary>
	/// Arc points used as the ball's path. SetPositions fills them all; SetVisualPositions writes
	/// only index 20, so the element count must be above 20.
	/// </summary>
	private Vector3[] m_Elements;

	/// <summary>
	/// Direction of the last arc segment. When SetPositions cropped the arc at a hit, the two
	/// points before m_CropIndex are used instead. The crop is clamped to at least 2, so
	/// m_CropIndex - 2 never goes below 0.
	/// </summary>
	public Vector3 GetImpactVector() {
		if(m_CropIndex != -1) {
			return (m_Elements[m_CropIndex - 1] - m_Elements[m_CropIndex - 2]).normalized;
		}
		else {
			return (m_Elements[m_ElementSize - 1] - m_Elements[m_ElementSize - 2]).normalized;
		}
	}
	private RaycastHit[] m_AllRayLaserResult;
	private int m_ChildIndex;
	private int m_CropIndex;
	
	
	/// <summary>
	/// Setup shared by both public Init overloads. The arrays are allocated only on the first call,
	/// so they keep the element count they had then. A ball already held from an earlier shot is
	/// reused.
	/// </summary>
	private void Init(GameObject parent, GameObject instance) {
		m_TouchIndex = 0;

		m_InvalidSling = false;

		m_ElementSize = SlingManager.GetInstance().GetElementSize();

		if(m_SlingRays == null) {
			m_SlingRays = new Ray[m_ElementSize];
		}

		if(m_Elements == null) {
			m_Elements = new Vector3[m_ElementSize];
		}

		// Reactivate the arrow if needed
		if(m_ArrowContainer != null) {
			m_ArrowContainer.active = true;
		}
		
		if(!m_Ball) {
			m_Ball = ObtainBall(GUI_BallCounter.GetInstance().GetNextBallType());
		}

		m_State = SlingState.STATE_INITIALIZED;
	}

	/// <summary>
	/// Reuses a disabled pooled ball when its type matches and makes it visible and initialized
	/// again. Otherwise it adds a new ball of the requested type. Either way the result also
	/// becomes the current ball.
	/// </summary>
	public Ball ObtainBall(InfoManager.BallType _type = InfoManager.BallType.TYPE_Normal) {
		Ball ball = BallManager.GetInstance().GetAnyDisabledBall(_type);
		if(ball == null) {
			ball = BallManager.GetInstance().AddBall(_type, false);
		}
		else
		if(ball.m_BallType != _type) {
			ball = BallManager.GetInstance().AddBall(_type, false);
		}
		else {
			ball.SetVisibility(true);
			ball.SetState(Ball.BallState.STATE_INITIALIZED);
		}

		m_Ball = ball;
		
		return ball;
	}

	/// <summary>
	/// Stores the world start point, then runs the shared setup without checking the state.
	/// </summary>
	public void Init(GameObject parent, GameObject instance, Vector3 worldPos, Vector3 direction, SlingShot mentor, int childID) {
		m_WorldInitPos = worldPos;
		
		this.Init(parent, instance);
	}

	public void Init(GameObject parent, GameObject instance, Vector2 position) {
		// Re-arming is refused while a sling is already INITIALIZED.
		if(m_State != SlingState.STATE_UNINITIALIZED && m_State != SlingState.STATE_RELEASED) {
			return;
		}

		this.Init(parent, instance);
		// The origin of the drag is not the touch. It is the spine's screen position raised 100
		// pixels.
		m_InitPos = Camera.main.WorldToScreenPoint(BuzzManager.GetInstance().m_Spine1.transform.position) + Vector3.up * 100.0f;
		// Both timers start now. Update measures the auto-fire delay and the auto-release timeout
		// from these.
		m_InterShootTimeStamp = m_InitTimeStamp = Time.time;
	}
	
	public void UpdateSling(Vector2 position) {
		if(m_State != SlingState.STATE_INITIALIZED) {
			return;
		}

		m_CurrentPos = position;
		
		Vector3 firstPos = BuzzManager.GetInstance().GetPosition() + Vector3.up * 0.1f;
		
		float differenceX = 0.0f;
		// Sideways aim is active only in this mode. Dragging right aims left, and the offset is
		// capped at ±31.25% of the screen width, e.g. ±320 px on a 1024 px wide screen.
		if(InfoManager.GetInstance().FISH_HEROES) {
			differenceX = -(position.x - m_InitPos.x);
			if(differenceX > InfoManager.GetInstance().GetScreenWidth() * 0.3125f) {
				differenceX = InfoManager.GetInstance().GetScreenWidth() * 0.3125f;
			} else if(differenceX < -InfoManager.GetInstance().GetScreenWidth() * 0.3125f) {
				differenceX = -InfoManager.GetInstance().GetScreenWidth() * 0.3125f;
			}
		}
		
		// Dragging below the origin raises the aim by half the drag distance, on top of 20% of the
		// screen height. The result is capped at 56. For example, with the origin at y 400, the
		// touch at y 300 and a height of 768: 50 + 153.6 = 203.6, which is capped to 56.
		m_CurrentAlt = (-(position - m_InitPos).y) * 0.5f
						+ InfoManager.GetInstance().GetScreenHeight() * 0.2f;
		
		if(m_CurrentAlt > 56.0f) {
			m_CurrentAlt = 56.0f;
		}

		// Custom velocity factored by the original velocity defined by the Main object
		m_Velocity = m_Velocity.normalized * GameObject.Find("_Main").GetComponent<ReallyUsefulValues>().BALL_VELOCITY;
		
		if(SlingManager.GetInstance().TemporaryCancelCheck(true)) {
			SlingManager.GetInstance().SetSlingOffsetForCamera(differenceX);
		}

		// Direction Code - it is super though, make sure you understand it before you use it!
		RaycastHit targetSelection = new RaycastHit();
		Vector3 targetVectorScreen = Vector3.zero;
		
		// A screen point near the centre, shifted by the sideways offset and placed 5 units in
		// front of the camera, gives the aim direction.
		Vector3 toPosScreen = Camera.main.ScreenToWorldPoint(new Vector3(differenceX * 0.92f + InfoManager.GetInstance().GetScreenWidth() * 0.5f, m_CurrentAlt, 5.0f));

		Vector3 fromPosScreen = BuzzManager.GetInstance().GetPosition() + Vector3.up * 0.1f;
		// The aim is pushed 15 units out from the player along that direction and raised by the
		// sling power.
		Vector3 toPosScreen_Actual = (toPosScreen - firstPos).normalized * 15.0f + firstPos + Vector3.up * SlingManager.GetInstance().GetPower(-1.0f) * 0.15f;

		// The target marker is placed where arc point 12 would fall. This uses the same
		// straight-line step and 0.63·g·(i/size)^1.2 drop that SetPositions uses.
		targetVectorScreen = (toPosScreen_Actual - fromPosScreen) * 12.0f / (m_ElementSize - 2.0f) + fromPosScreen - Vector3.up * 0.63f * Physics.gravity.magnitude * Mathf.Pow(12.0f / m_ElementSize, 1.2f);

		SlingManager.GetInstance().SetTargetPosition(targetVectorScreen);

		// Recomputed with a 0.9 factor. This value drives the distant position and the visible
		// arrow, not the marker.
		toPosScreen = Camera.main.ScreenToWorldPoint(new Vector3(differenceX * 0.9f + InfoManager.GetInstance().GetScreenWidth() * 0.5f, m_CurrentAlt, 5.0f));

		Ray debugRayScreen = new Ray(Camera.main.transform.position, targetVectorScreen - Camera.main.transform.position);
		m_DebugRay = debugRayScreen;
		
		RaycastHit targetScreen;

		// This function is only to avoid shoot wrong target, ignore it.
		m_DistantPosition = Vector3.zero;
		m_HitDistance = 0.0f;
		// Stars on the no-sling layer are only highlighted. They do not stop the shot.
		if(Physics.Raycast(debugRayScreen, out targetScreen, 100, 1 << LayerMask.NameToLayer("PHX_ActiveNoSling"))) {
			if(targetScreen.collider.gameObject.GetComponent<Star>() != null) {
				targetScreen.collider.gameObject.GetComponent<Star>().Focus();
			}
		}
		// Hits on the sling layers highlight stars, notify alien triggers and record how far from
		// the player the hit lies.
		if(Physics.Raycast(debugRayScreen, out targetScreen, 100, (1 << LayerMask.NameToLayer("PHX_OnlySling")) | (1 << LayerMask.NameToLayer("PHX_Active")))) {
			if(targetScreen.collider.gameObject.GetComponent<Star>() != null) {
				targetScreen.collider.gameObject.GetComponent<Star>().Focus();
			}
			AlienTrigger alienTrig = targetScreen.collider.gameObject.GetComponent<AlienTrigger>();
			if(alienTrig) {
				alienTrig.UnderAttackNotify();
			}
			
			m_HitDistance = (targetScreen.point - fromPosScreen).magnitude;
			m_DistantPosition = targetScreen.point;
		}
		m_DistantPosition = (toPosScreen - fromPosScreen).normalized * 15.0f + fromPosScreen;
		
		BuzzManager.GetInstance().RotatePelvis(Camera.main.transform.forward);
		SetVisualPositions(BuzzManager.GetInstance().GetPosition() + Vector3.up * 0.1f, (toPosScreen - fromPosScreen).normalized * 15.0f + fromPosScreen + Vector3.up * SlingManager.GetInstance().GetPower(-1.0f) * 0.15f);
	}

	/// <summary>
	/// Computes only arc point 20, the same way SetPositions would, then draws the on-screen arrow
	/// from the hand 10% of the way toward it. It also clears the crop left by an earlier full arc.
	/// </summary>
	private void SetVisualPositions(Vector3 fromPos, Vector3 toPos) {
		Vector3 targetVector = Vector3.zero;
		
		m_CropIndex = -1;
		
		targetVector = (toPos - fromPos) * 20.0f / (m_ElementSize - 2.0f) + fromPos;

		float height = 0.1f;
		height = m_Ball.GetPosition().y;

		// The arc is not allowed below the negative of the ball's current height.
		if(targetVector.y < -height) {
			targetVector.y = -height;
		}

		m_Elements[20] = targetVector;
		m_Elements[20].y -= 0.63f * Physics.gravity.magnitude * Mathf.Pow(20.0f / m_ElementSize, 1.2f);

		// The arrow starts slightly above and right of the hand, in camera space.
		Vector3 arrowFrom = BuzzManager.GetInstance().GetHandParent().position + Camera.main.transform.up * 0.05f + Camera.main.transform.right * 0.01f;
		Vector3 arrowTo = (m_Elements[20] - arrowFrom) * 0.1f + (arrowFrom);

		HandleScreenArrow(arrowFrom, arrowTo);
	}
	
	/// <summary>
	/// Fills every arc point. Point i lies at i/(size-2) of the straight line from fromPos to
	/// toPos, so the last two points overshoot toPos. Each point is then lowered by gravity,
	/// growing with (i/size)^1.2.
	/// </summary>
	private void SetPositions(Vector3 fromPos, Vector3 toPos, float hitDistance = 0.0f) {
		Vector3 targetVector = Vector3.zero;
		
		int startIndex = 0, endIndex = m_ElementSize;

		for(int i = startIndex; i < endIndex; i++) {
			targetVector = (toPos - fromPos) * i / (m_ElementSize - 2.0f) + fromPos;

			float height = 0.1f;
			// Without a ball the floor defaults to -0.1.
			if(m_Ball) {
				height = m_Ball.GetPosition().y;
			}
			
			if(targetVector.y < -height) {
				targetVector.y = -height;
			}
			
			m_Elements[i] = targetVector;
			m_Elements[i].y = m_Elements[i].y - 0.63f * Physics.gravity.magnitude * Mathf.Pow(i / (float) m_ElementSize, 1.2f);
		}
		
		m_CropIndex = -1;
		Vector3 hitDistancePosition = Vector3.zero;
		// A hit crops the arc near the matching fraction, minus 3 points, clamped to [2, size].
		// For example, with 40 points, a hit at 7.5 of 15 units gives 20 - 3 = 17. The target
		// becomes the point at the hit distance on the straight line.
		if(hitDistance != 0) {
			m_CropIndex = Mathf.Clamp((int) (m_ElementSize * hitDistance / (toPos - fromPos).magnitude) - 3, 2, m_ElementSize);
			hitDistancePosition = fromPos + (toPos - fromPos).normalized * hitDistance;
			
			m_TargetPos = hitDistancePosition;
		}
		else {
			m_CropIndex = -1;
		}
	}
	
	public void FlushBall() {
		m_Ball = null;
	}
	
	/// <summary>
	/// Lays out a fading row of arrow sprites in screen space between the two projected points. The
	/// pooled sprites live under a container created on the first call. Nothing is drawn while the
	/// container is hidden or while the temporary cancel check holds.
	/// </summary>
	public void HandleScreenArrow(Vector3 worldFrom, Vector3 worldTo) {
		if(((m_ArrowContainer != null) && m_ArrowContainer.active == false) || SlingManager.GetInstance().TemporaryCancelCheck(false)) {
			return;
		}

		Vector3 screenFrom = Camera.main.WorldToScreenPoint(worldFrom);
		Vector3 screenTo = Camera.main.WorldToScreenPoint(worldTo);
		
		Vector3 camDifference = Camera.main.transform.position - BuzzManager.GetInstance().GetLHand().position;
		// Both points are pushed to the camera-to-hand depth minus 0.3, so the arrows sit in front
		// of the hand.
		screenTo.z = screenFrom.z = camDifference.magnitude - 0.3f;
		Bounds mesh = SlingManager.GetInstance().m_ArrowMiddleTemplate.transform.GetChild(0).renderer.bounds;
		Vector3 meshExtend = mesh.extents * Camera.main.orthographicSize;

		float sizeX = meshExtend.y * 0.7f;
		float distanceToGo = (screenFrom - screenTo).magnitude + sizeX * (1.0f/0.6f);
		// New formula, formerly this needed to be found empirically, but a new formula is in place.
		// (distance - start) / end = result
		// start = (int) 15 pixels
		float arrowPoolSize = (distanceToGo - 15.0f) / (sizeX * 0.82f);
		if(m_ScreenArrowList == null) {
			m_ArrowContainer = new GameObject();
			m_ArrowContainer.name = "_ArrowContainer";
			m_ArrowContainer.transform.parent = this.transform;
			
			m_ScreenArrowList = new List<GameObject>();
		}

		if(m_ScreenArrowList.Count < (int) arrowPoolSize) {
			while(m_ScreenArrowList.Count < (int) arrowPoolSize) {
				m_ScreenArrowList.Add((GameObject) Instantiate(SlingManager.GetInstance().m_ArrowMiddleTemplate));
				m_ScreenArrowList[m_ScreenArrowList.Count - 1].transform.parent = m_ArrowContainer.transform;
				m_ScreenArrowList[m_ScreenArrowList.Count - 1].name = "ArrowElement_" + (m_ScreenArrowList.Count);
			}
		}
		else
		if(arrowPoolSize >= 1) {
			// When the pool is large enough, sprites past the needed count are hidden.
			for(int i  = Mathf.CeilToInt(arrowPoolSize) - 1; i < m_ScreenArrowList.Count; i++) {
				SetVisibility(m_ScreenArrowList[i].transform, false);
			}
		}

		Vector3 lastPos = screenFrom;
		Quaternion rotation = Quaternion.identity;
		int index;
		for(index = 0; index < arrowPoolSize - 1; index++) {
			if(!m_ScreenArrowList[index].active) {
				SetVisibility(m_ScreenArrowList[index].transform, true);
				m_ScreenArrowList[index].animation.Play();
			}
			Vector3 lastLastPos = lastPos;
			// Each sprite steps further along the screen line, 0.82·sizeX per index.
			lastPos = screenFrom + (screenTo - screenFrom).normalized * index * 0.82f * sizeX;

			// A tiny forward offset per index keeps the sprites from sharing the same depth.
			m_ScreenArrowList[index].transform.position = Camera.main.ScreenToWorldPoint(lastPos) + Camera.main.transform.forward * 0.001f * index;
			m_ScreenArrowList[index].transform.rotation = Camera.main.transform.rotation * Quaternion.AngleAxis(180.0f, Vector3.up) * (Quaternion.AngleAxis(90.0f, Vector3.forward));

			Vector3 segmentDelta = lastLastPos - lastPos;
			// Each sprite is turned to follow the angle from its own point back to the previous
			// one.
			float segmentAngle = Mathf.Atan2(segmentDelta.y, segmentDelta.x);

			rotation = Quaternion.AngleAxis(-(segmentAngle * 180.0f / Mathf.PI), Vector3.forward);
			m_ScreenArrowList[index].transform.rotation *= rotation;

			// The scale shrinks from 0.3 at the hand to about 0.1 at the tip, and the alpha fades
			// the same way.
			m_ScreenArrowList[index].transform.localScale = new Vector3((0.1f + (1.0f - index / arrowPoolSize) * 0.2f) * 1.0f,
																		(0.1f + (1.0f - index / arrowPoolSize) * 0.2f) * 1.0f,
																		1.0f);

			m_ScreenArrowList[index].transform.GetChild(0).renderer.material.SetColor("_TintColor", new Vector4(0.5f, 0.5f, 0.5f, (1.0f - index / (arrowPoolSize - 2.0f)) * 0.5f));
			
			// At index 0 the previous point equals the current one, so the segment angle has no
			// direction. The first sprite copies the second one's rotation instead.
			if(index == 1) {
				m_ScreenArrowList[0].transform.rotation = m_ScreenArrowList[1].transform.rotation;
			}
		}
	}

	/// <summary>
	/// Deactivates or activates a whole hierarchy, children before their parent.
	/// </summary>
	private void SetVisibility(Transform what, bool state) {
		for(int i = 0; i < what.childCount; i++) {
			SetVisibility(what.GetChild(i), state);
		}

		what.gameObject.active = state;
	}
	
	/// <summary>
	/// Ends the aim. A cancel resets the field of view and marks the sling invalid. A normal
	/// release while armed and valid builds the full arc, attacks focused aliens, strikes the ball
	/// and counts the shot. Every path hides the target, resets movement resources and moves to
	/// RELEASED.
	/// </summary>
	public void Release(bool cancel) {
		if(m_ArrowContainer != null) {
			SetVisibility(m_ArrowContainer.transform, false);
		}

		if(cancel) {
			CameraManager.GetInstance().SetActualFov(0.0f, 1.0f);
			m_InvalidSling = true;
		} else {
			if(m_State == SlingState.STATE_INITIALIZED ) {
				if(!m_InvalidSling) {
					SetPositions(BuzzManager.GetInstance().GetPosition() + Vector3.up * 0.1f, m_DistantPosition + Vector3.up * SlingManager.GetInstance().GetPower(-1.0f) * 0.15f, m_HitDistance);

					// Attack the focused aliens
					AlienManager.GetInstance().AttackFocusedAliens();

					m_Ball.Strike(m_Elements, m_TargetPos, m_TargetBlock);
					ScoreManager.GetInstance().BallWasShooted();
					
					GUI_BallCounter.GetInstance().ShootTheBall();
				}
				else {
					// For an invalid laser release with a target block, all hits along the ray are
					// scanned. Every block closer than the nearest metal or accelerated block is
					// killed.
					if(BuzzManager.GetInstance().m_UsedWeapon == InfoManager.BallType.TYPE_Laser
					&& m_TargetBlock != null) {
						float nearestMetalDistance = float.MaxValue;

						m_AllRayLaserResult = Physics.RaycastAll(m_SlingRays[1]);
						Debug.Log("ALL RAY TEST COUNT: " + m_AllRayLaserResult.Length);
						foreach(RaycastHit hit in m_AllRayLaserResult) {
							Block block = hit.collider.gameObject.GetComponent<Block>();
							if(block) {
								if(block.collider.tag == "Block_Metal"
								|| block.collider.tag == "Block_MetalDynamic"
								|| block.collider.tag == "Block_Accelerated") {
									float tempDist = block.GetBuzzDistance();
									if(tempDist < nearestMetalDistance) {
										nearestMetalDistance = tempDist;
									}
								}
							}
						}

						foreach(RaycastHit hit in m_AllRayLaserResult) {
							Block block = hit.collider.gameObject.GetComponent<Block>();
							if(block) {
								block.KillIfBuzzDistanceLessThan(nearestMetalDistance);
							}
						}
					}
				}
			}
		}
		
		SlingManager.GetInstance().HideTarget();
		
		TouchManager.GetInstance().ResetIngameMovementResourcesAmount();
		
		m_State = SlingState.STATE_RELEASED;
	}
	
	public void SetSlingShotVisibility(bool state) {
		if(m_ArrowContainer == null) return;
		// Hiding is recursive. Showing reactivates only the container, and HandleScreenArrow turns
		// individual sprites back on as it draws them.
		if(!state) {
			SetVisibility(m_ArrowContainer.transform, state);
		} else {
			m_ArrowContainer.active = true;
		}
	}
	
	// Use this for initialization
	void Start() {	
	}
	
	// Update is called once per frame
	void Update() {
		// Nothing happens while the target marker is hidden.
		if(!SlingManager.GetInstance().m_Target.active) {
			return;
		}

		if(SlingManager.GetInstance().TemporaryCancelCheck(false)) {
			BuzzManager.GetInstance().SetState(BuzzManager.State.IDLE_BACK);
		} else if(SlingManager.GetInstance().TemporaryCancelCheck(true)) {
			BuzzManager.GetInstance().SetState(BuzzManager.State.HOLD);
		}

		if(m_State != SlingState.STATE_RELEASED) {
			// Auto balls release by themselves after about 3 s. After 0.75 s they fire every 0.2
			// s, each shot using the current arc and then taking a fresh auto ball.
			if(m_Ball.m_BallType == InfoManager.BallType.TYPE_AutoBall) {
				if(Time.time - m_InitTimeStamp > 2.99f) {
					this.Release(false);
				} else
				if(Time.time - m_InitTimeStamp > 0.75f && Time.time - m_InterShootTimeStamp > 0.2f) {
					m_InterShootTimeStamp = Time.time;

					SetPositions(BuzzManager.GetInstance().GetPosition() + Vector3.up * 0.1f, m_DistantPosition + Vector3.up * SlingManager.GetInstance().GetPower(-1.0f) * 0.15f, m_HitDistance);
					m_Ball.Strike(m_Elements, m_TargetPos, m_TargetBlock);
					m_Ball = ObtainBall(InfoManager.BallType.TYPE_AutoBall);
				}
			}
		}
	}
	
	private Ray m_DebugRay;
	
	/// <summary>
	/// Shows the last aim ray from UpdateSling in the editor.
	/// </summary>
	void OnDrawGizmos() {
	// debug lasers testing
		Gizmos.color = Color.green;
		Gizmos.DrawRay(m_DebugRay);
	}
}
