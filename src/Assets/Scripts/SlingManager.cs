/*
 * Drives one touch slingshot: it owns a single SlingShot instance and the GUI helpers around it,
 * which are a spinning target, an eight-line aiming radar, and a finger dot with a red cancel
 * variant. Init must run before the other methods, because nearly all of them use the objects it
 * creates. A drag runs AddSlingShot(Vector2) to start, UpdateSlingShot on each move, and
 * ReleaseSlingShot or CancelSling to end. NegativeSling and SetSlingShotVisibility record
 * timestamps, with -1 meaning idle, and Update plays out the matching animations. Update also
 * eases the real rotation offset toward the actual offset that the rotation getters write.
 */
using UnityEngine;

public class SlingManager : MonoBehaviour
{
  /// <summary>
  /// Created by GetInstance on first use and assigned again in Start; DropInstance sets it to null
  /// so the next GetInstance builds a new host object.
  /// </summary>
  private static SlingManager m_Singleton;
  private static GameObject   m_GameObject;

  /// <summary>
  /// Loaded as a prefab in Init but not instantiated here.
  /// </summary>
  public  GameObject m_ArrowMiddleTemplate { get; private set; }

  private GameObject m_SlingTemplate;
  private GameObject m_SlingInstance;
  /// <summary>
  /// Only x is ever non-zero, because SetSlingOffsetForCamera multiplies Vector3.left; while a
  /// sling is active this x becomes the target rotation offset.
  /// </summary>
  private Vector3 m_SlingOffsetForCamera;
  private Vector3 m_BasicSlingOffsetForCamera;
  private bool m_SlingInstanceActive = false;
  private float m_ActualSlingRotationOffsetY = 0f;
  /// <summary>
  /// Smoothed offset in degrees that Update moves toward m_ActualSlingRotationOffset; the rotation
  /// getters and the compass read this value.
  /// </summary>
  private float m_RealSlingRotationOffset     = 0f;
  private float m_RealOverrideY               = 0f;
  public  float m_ActualSlingRotationOffset         { get; private set; }

  public GameObject m_Target = null;
  private Vector3 m_TargetPosition;

  /// <summary>
  /// Set by Freeze and checked by both AddSlingShot overloads; nothing in this class sets it back
  /// to false.
  /// </summary>
  private bool m_Frozen = false;

  private GameObject m_AimingRadar;
  private GameObject[] m_AimingRadarLine;

  private GameObject m_FingerDot;
  private GameObject m_FingerDotCancel;
  private bool m_FingerDotHidden = false;
  /// <summary>
  /// Start time of the finger-dot hide fade, or -1 when no fade is running.
  /// </summary>
  private float m_FingerDotHiddenTimeStamp = -1f;

  private bool m_NegativeSling = false;
  /// <summary>
  /// Start time of the 0.2 s negative-sling animation, or -1 when none is running.
  /// </summary>
  private float m_NegativeSlingTimeStamp = -1f;

  /// <summary>
  /// Time Init deleted unshot balls, or -1; Update uses it to call DisableDisabledBalls once, 0.2 s
  /// later.
  /// </summary>
  private float m_UnShotBallsDirty = -1f;

  private SlingManager() { }

  public static SlingManager GetInstance()
  {
    if (m_Singleton == null)
    {
      m_GameObject = new GameObject("#SlingManagerObject");
      m_Singleton = m_GameObject.AddComponent<SlingManager>();
    }

    return m_Singleton;
  }

  /// <summary>
  /// A point whose main-camera viewport y is below 0 (for example -0.3) is clamped to 0, so the
  /// target never sits below the bottom edge; the point is then reprojected through the GUI camera.
  /// </summary>
  public void SetTargetPosition(Vector3 worldPos)
  {
    Vector3 toGUIPos = Camera.main.WorldToViewportPoint(worldPos);

    if (toGUIPos.y < 0) toGUIPos.y = 0;

    m_TargetPosition = ActionGUIManager.GetInstance().camera.ViewportToWorldPoint(toGUIPos);
    m_Target.gameObject.transform.position = m_TargetPosition;
  }

  /// <summary>
  /// Returns false when the ball counter has no active balls or no sling instance exists; otherwise
  /// it hands the counter's next ball type to the SlingShot.
  /// </summary>
  public bool ObtainBall()
  {
    if (GUI_BallCounter.GetInstance().GetActiveBallCount() < 1)
    {
      return false;
    }

    if (m_SlingInstance != null)
    {
      m_SlingInstance.GetComponent<SlingShot>().ObtainBall(GUI_BallCounter.GetInstance().GetNextBallType());

      return true;
    }

    return false;
  }

  public void DropInstance()
  {
    SetSlingShotVisibility(false);

    Destroy(m_GameObject);
    Destroy(m_Target);
    m_Singleton = null;
  }

  public int GetElementSize()
  {
    return 50;
  }

  public void FlushBall()
  {
    m_SlingInstance.GetComponent<SlingShot>().FlushBall();
  }

  /// <summary>
  /// Loads the prefabs and builds every helper object, then runs one full press, move and cancel
  /// cycle and flushes the ball, leaving the sling inactive and hidden.
  /// </summary>
  public void Init()
  {
    m_SlingTemplate = (GameObject)Resources.Load("Prefabs/Game_Logic/Slingshot_Custom", typeof(GameObject));
    m_SlingInstance = (GameObject)GameObject.Instantiate(m_SlingTemplate);
    m_SlingInstance.renderer.enabled = false;
    m_SlingInstance.name = "#Slingshot";

    m_Target = (GameObject)GameObject.Instantiate((GameObject)Resources.Load("Prefabs/Game_Logic/Slingshot_Target", typeof(GameObject)));
    m_Target.name = "#Slingshot_Target";

    m_Target.gameObject.transform.parent = ActionGUIManager.GetInstance().transform;
    m_Target.transform.localScale = Vector3.one * 15f;

    m_AimingRadar = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_INGAME/gui_aiming_radar", typeof(GameObject)));

    m_AimingRadarLine = new GameObject[8];

    m_NegativeSlingTimeStamp = -1f;

    for (int i = 0; i < 8; i++)
    {
      m_AimingRadarLine[i] = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_INGAME/gui_aiming_rotatingline", typeof(GameObject)));
      // Parenting the lines to the host object means that destroying the host in DropInstance also
      // destroys them.
      m_AimingRadarLine[i].transform.parent = transform;
    }

    m_FingerDot = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_INGAME/gui_fingerdot", typeof(GameObject)));
    m_FingerDot.active = false;

    // The base finger-dot scale is 36 × 0.85 = 30.6; every reset and animation below scales from
    // the same 36 and 0.85.
    m_FingerDot.transform.localScale = Vector3.one * 36f * 0.85f;
    m_FingerDot.renderer.material.SetColor("_TintColor", new Vector4(0.5f, 0.5f, 0.5f, 0.5f));

    m_FingerDotCancel = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_INGAME/gui_fingerdotcancel", typeof(GameObject)));
    m_FingerDotCancel.active = false;  

    m_ArrowMiddleTemplate = ((GameObject)Resources.Load("Prefabs/Game_Logic/GUI/gui_aimingsquare", typeof(GameObject)));

    m_SlingInstance.AddComponent<SlingShot>();

    // The Vector3 arguments convert implicitly to Vector2 and select the touch overloads;
    // ReleaseSlingShot(true) cancels, so it also calls ShowAimingTutorial.
    AddSlingShot(Vector3.zero);
    UpdateSlingShot(Vector3.one);
    ReleaseSlingShot(true);
    m_SlingInstance.GetComponent<SlingShot>().FlushBall();

    m_UnShotBallsDirty = Time.time;
    BallManager.GetInstance().DeleteUnShotBalls(true);

    m_Target.active = false;
  }

  void Start()
  {
    m_Singleton = this;
  }

  public bool HasSlingShot()
  {
    return m_SlingInstanceActive;
  }

  public void ResetActualRotationOffset()
  {
    m_ActualSlingRotationOffset = 0f;
  }

  /// <summary>
  /// Aims from the world centre toward a point above Buzz, and that point drops 0.005 per unit of
  /// movement resources (amount 10 gives 0.65 - 0.05 - 0.5 = 0.1 up). The smoothed offset is
  /// applied about the down axis. While active it sets the target offset to 0.2 × the camera offset
  /// x under FISH_HEROES, or the full x otherwise.
  /// </summary>
  public Quaternion GetBuzzRotation()
  {
    Vector3 to = BuzzManager.GetInstance().transform.position + Vector3.up * (0.65f - TouchManager.GetInstance().GetIngameMovementResourcesAmount() * 0.005f)
                                                               - BuzzManager.GetInstance().m_WorldCenter.transform.position - Vector3.up * 0.5f;

    if (m_SlingInstanceActive)
    {
      if (InfoManager.GetInstance().FISH_HEROES)
        m_ActualSlingRotationOffset = m_SlingOffsetForCamera.x * 0.2f;
      else
        m_ActualSlingRotationOffset = m_SlingOffsetForCamera.x * 1f;
    }

    return Quaternion.LookRotation(-to) * Quaternion.AngleAxis(m_RealSlingRotationOffset, Vector3.down);
  }

  /// <summary>
  /// Built like GetBuzzRotation but with heights 0.5 and 0.2, and it applies only a fifth of the
  /// smoothed offset. Both getters write m_ActualSlingRotationOffset, so whichever runs last sets
  /// the target.
  /// </summary>
  public Quaternion GetSlingRotation()
  {
    Vector3 to = BuzzManager.GetInstance().transform.position + Vector3.up * (0.5f - TouchManager.GetInstance().GetIngameMovementResourcesAmount() * 0.005f)
                                                               - BuzzManager.GetInstance().m_WorldCenter.transform.position - Vector3.up * 0.2f;

    if (m_SlingInstanceActive)
    {
      m_ActualSlingRotationOffset = m_SlingOffsetForCamera.x;
    }

    return Quaternion.LookRotation(-to) * Quaternion.AngleAxis(m_RealSlingRotationOffset * 0.2f, Vector3.down);
  }

  public void SetSlingRotationtoZero()
  {
    m_RealSlingRotationOffset = 0f;
  }
    
  void Update()
  {
    // Dividing elapsed scaled time by timeScale makes the 0.2 s wait roughly real time when the
    // game is slowed down.
    if (m_UnShotBallsDirty != -1f)
      if ((Time.time - m_UnShotBallsDirty) / Time.timeScale > 0.2f)
      {
        BallManager.GetInstance().DisableDisabledBalls();
        m_UnShotBallsDirty = -1f;
      }

    // In the first 0.1 s the finger dot grows from factor 36 to 46. After that the red cancel dot
    // replaces it and shrinks back from 46 toward 36, while the target shrinks from 15 to 7.5 and
    // fades to red. At 0.15 s the cancel factor is 36 + 10 × 0.5 = 41, dTime is 0.75, and the
    // target scale is 9.375.
    if (m_NegativeSlingTimeStamp != -1f && !m_FingerDotHidden)
    {
      if (Time.time - m_NegativeSlingTimeStamp < 0.2f)
      {
        if (Time.time - m_NegativeSlingTimeStamp < 0.1f)
          m_FingerDot.transform.localScale = Vector3.one * (36f + 10f * ((Time.time - m_NegativeSlingTimeStamp) / 0.1f)) * 0.85f;
        else
        {
          m_FingerDot.active = false;
          m_FingerDotCancel.active = true;
          m_FingerDotCancel.transform.localScale = Vector3.one * (36f + 10f * (1f-((Time.time - m_NegativeSlingTimeStamp - 0.1f) / 0.1f))) * 0.85f;
          m_FingerDotCancel.renderer.material.SetColor("_TintColor", new Vector4(1f, 0f, 0f, 0.8f));
        }

        float dTime = (Time.time - m_NegativeSlingTimeStamp) / 0.2f;

        m_Target.transform.localScale = Vector3.one * (15f - 7.5f * dTime);
        m_Target.renderer.material.SetColor("_TintColor", new Vector4(1f, 1f * (1f - dTime), 1f * (1f - dTime), 0.8f));

      }
      else
      {
        // Past 0.2 s the end values are set directly and the timestamp is cleared, so this branch
        // runs only once per negative sling.
        m_FingerDotCancel.renderer.material.SetColor("_TintColor", new Vector4(1f, 0f, 0f, 0.8f));
        m_FingerDotCancel.transform.localScale = Vector3.one * 36f * 0.85f;
        m_Target.transform.localScale = Vector3.one * 7.5f;

        m_NegativeSlingTimeStamp = -1f;
      }
    }
    else
    {
      // A hidden finger dot drops any pending negative animation.
      if (m_NegativeSlingTimeStamp != -1f)
        m_NegativeSlingTimeStamp = -1f;

    }

    UpdateCompass();

    // The hide fade lasts 0.1 s: the scale factor grows 200 per second (36 to 56) and the alphas
    // fall from 0.5 and 0.8 toward 0, tinted red when m_NegativeSling is set. Afterward both dots
    // are deactivated.
    if (m_FingerDotHiddenTimeStamp != -1f)
    {
      if (Time.time - m_FingerDotHiddenTimeStamp < 0.1f)
      {
        m_FingerDot.transform.localScale = m_FingerDotCancel.transform.localScale = Vector3.one * (36f + (Time.time - m_FingerDotHiddenTimeStamp) * 200) * 0.85f;
        m_FingerDot.renderer.material.SetColor("_TintColor", new Vector4(0.5f, !m_NegativeSling ? 0.5f : 0f, !m_NegativeSling ? 0.5f : 0f, 0.5f - 5f * (Time.time - m_FingerDotHiddenTimeStamp)));
        m_FingerDotCancel.renderer.material.SetColor("_TintColor", new Vector4(1f, !m_NegativeSling ? 1f : 0f, !m_NegativeSling ? 1f : 0f, 0.8f - 8f * (Time.time - m_FingerDotHiddenTimeStamp)));

      }
      else
      {
        m_FingerDotHidden = true;
        m_FingerDot.active = false;
        m_FingerDotCancel.active = false;
        m_FingerDotHiddenTimeStamp = -1f;
      }
    }

    // Each frame covers 15 × deltaTime of the remaining gap, so a gap of 10 at deltaTime 0.02
    // moves by 3. If a long frame would step past the target, the value snaps to it. No easing
    // happens while Buzz is in IDLE_BACK.
    if ((m_RealSlingRotationOffset != m_ActualSlingRotationOffset) && (BuzzManager.GetInstance().m_State != BuzzManager.State.IDLE_BACK))
    {
      float delta = (m_ActualSlingRotationOffset - m_RealSlingRotationOffset) * Time.deltaTime * 15f;

      if (((m_RealSlingRotationOffset > m_ActualSlingRotationOffset) && (m_RealSlingRotationOffset + delta < m_ActualSlingRotationOffset)) ||
        ((m_RealSlingRotationOffset < m_ActualSlingRotationOffset) && (m_RealSlingRotationOffset + delta > m_ActualSlingRotationOffset)))
      {
        m_RealSlingRotationOffset = m_ActualSlingRotationOffset;
      }
      else m_RealSlingRotationOffset += delta;
    }

    // Spins the target 60° per second in the GUI camera plane; this runs every frame, so it
    // replaces any rotation set by SetTargetRotation.
    m_Target.transform.rotation = ActionGUIManager.GetInstance().camera.camera.transform.rotation * Quaternion.AngleAxis(Time.time * 60f, Vector3.back) * Quaternion.AngleAxis(180f, Vector3.up);
  }

  public void SetTargetRotation(Vector2 direction)
  {
    float angle = Mathf.Atan2(direction.y, direction.x);
    // Atan2 gives radians, converted here to degrees and offset by 90°; direction (0,1) gives 0°
    // and (1,0) gives 90° about the back axis.
    m_Target.transform.rotation = ActionGUIManager.GetInstance().camera.camera.transform.rotation * Quaternion.AngleAxis(-angle * 180f / Mathf.PI + 90f, Vector3.back);
  }
  
  public void DrawSlings()
  {
  }

  /// <summary>
  /// natural = true passes cancel = false, so SlingShot.Release is not told to cancel and no aiming
  /// tutorial is shown.
  /// </summary>
  public void CancelSling(bool natural = false)
  {
    
    m_Target.active = false;
    ReleaseSlingShot(!natural);
  }

  public void ResetSlingOffsetForCamera()
  {
    m_SlingOffsetForCamera = Vector3.zero;
  }

  public bool TemporaryCancelCheck(bool positive)
  {
    float BORDER_PERCENTAGE = 0.05f;

    // Power at most 60 means no downward drag yet (see GetPower).
    if (!positive && m_SlingInstance.GetComponent<SlingShot>().m_State == SlingShot.SlingState.STATE_INITIALIZED && GetInstance().GetPower() <= 60f)
      return true;

    // With a 1000-pixel-wide screen, a touch x below 50 or above 950 counts as near the edge, and
    // the same 5% rule applies to height.
    if ((BuzzManager.GetInstance().m_TouchPosition.x < InfoManager.GetInstance().GetScreenWidth() * BORDER_PERCENTAGE)
      || (BuzzManager.GetInstance().m_TouchPosition.y < InfoManager.GetInstance().GetScreenHeight() * BORDER_PERCENTAGE)
      || (BuzzManager.GetInstance().m_TouchPosition.x > InfoManager.GetInstance().GetScreenWidth() * (1f - BORDER_PERCENTAGE))
      || (BuzzManager.GetInstance().m_TouchPosition.y > InfoManager.GetInstance().GetScreenHeight() * (1f - BORDER_PERCENTAGE))) return true;

    //EMERGENCY TUTORIAL POSITIVE CHECK

    if (positive && m_SlingInstance.GetComponent<SlingShot>().m_State == SlingShot.SlingState.STATE_INITIALIZED && GetInstance().GetPower() > 60f)
    {
      if ((BuzzManager.GetInstance().m_TouchPosition.x >= InfoManager.GetInstance().GetScreenWidth() * BORDER_PERCENTAGE)
       || (BuzzManager.GetInstance().m_TouchPosition.y >= InfoManager.GetInstance().GetScreenHeight() * BORDER_PERCENTAGE)
       || (BuzzManager.GetInstance().m_TouchPosition.x <= InfoManager.GetInstance().GetScreenWidth() * (1f - BORDER_PERCENTAGE))
       || (BuzzManager.GetInstance().m_TouchPosition.y <= InfoManager.GetInstance().GetScreenHeight() * (1f - BORDER_PERCENTAGE))) return true;
    }

    return false;
  }

  public void SetSlingOffsetForCamera(float offset)
  {
    // Stores -offset in x; an offset of 3 gives a camera offset x of -3.
    m_SlingOffsetForCamera = Vector3.left * offset;
  }

  public void AddSlingShot(Vector3 position, Vector3 direction, int childID, SlingShot parent)
  {
    // Any call with a parent, or any call while frozen, does nothing; only parentless calls
    // initialise the instance.
    if (m_Frozen || parent != null) return;

    m_SlingInstanceActive = true;

    Debug.Log("Release active " + m_SlingInstanceActive + " at " + Time.time);

    m_SlingInstance.GetComponent<SlingShot>().Init(m_SlingInstance, m_SlingInstance, position, direction, parent, childID);
  }
  
  /// <summary>
  /// Starts a drag. It resets the finger-dot tint and scale, shows the dot, hides the cancel dot,
  /// clears pending negative and hide animations, and initialises the SlingShot at the touch point.
  /// The target is activated only under FISH_HEROES.
  /// </summary>
  public void AddSlingShot(Vector2 position)
  {
    if (m_Frozen) return;

    if (InfoManager.GetInstance().FISH_HEROES)
    {
      m_Target.active = true;
      m_Target.renderer.material.SetColor("_TintColor", new Vector4(1f, 1f, 1f, 0.8f));
      m_Target.transform.localScale = Vector3.one * 15f;
    }
  
    m_SlingInstanceActive = true;

    Debug.Log("Release active " + m_SlingInstanceActive + " at " + Time.time);

    m_SlingInstance.gameObject.active = true;
    m_FingerDot.renderer.material.SetColor("_TintColor", new Vector4(0.5f, 0.5f, 0.5f, 0.5f));

    m_FingerDot.transform.localScale = m_FingerDotCancel.transform.localScale = Vector3.one * 36f * 0.85f;
    m_FingerDot.active = true;
    m_FingerDotCancel.gameObject.active = false;
    m_Target.transform.localScale = Vector3.one * 15f;
    m_Target.renderer.material.SetColor("_TintColor", new Vector4(1f, 1f, 1f, 0.8f));

    m_NegativeSlingTimeStamp = -1f;

    m_FingerDotHidden = false;
    m_FingerDotHiddenTimeStamp = -1f;

    m_SlingInstance.GetComponent<SlingShot>().Init(m_SlingInstance, m_SlingInstance, position);
  }

  public void SetCompassVisibility(bool state)
  {
    m_AimingRadar.active = state;

    for (int i = 0; i < 8; i++) m_AimingRadarLine[i].active = state; 
  }

  /// <summary>
  /// Places the radar over Buzz by projecting through the main camera into the GUI camera, tilted
  /// 60°.
  /// </summary>
  public void UpdateCompass()
  { 
    m_AimingRadar.transform.position = ActionGUIManager.GetInstance().camera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(BuzzManager.GetInstance().GetPosition() + Vector3.up * 0.1f));
    m_AimingRadar.transform.rotation = ActionGUIManager.GetInstance().camera.camera.transform.rotation * Quaternion.AngleAxis(60, ActionGUIManager.GetInstance().camera.camera.transform.right);

    // The doubled offset is wrapped into [-74.5, 74.5], and each of the eight lines steps 149/8 =
    // 18.625 further, wrapping again past 74.5, so the fan scrolls with the rotation. Real offset
    // 40 gives 80, which wraps to -69, so the first line sits at -50.375.
    float offset = m_RealSlingRotationOffset * 2f;
    float max = 149f;

    while (offset < -max * 0.5f) offset += max;
    while (offset > max * 0.5f) offset -= max;

    for (int i = 0; i < 8; i++)
    {
      offset += max/8f;

      if (offset > max * 0.5f) offset -= max;

      // Adding Vector3.forward puts each line one unit deeper than the radar in the GUI camera's
      // view.
      m_AimingRadarLine[i].transform.position = ActionGUIManager.GetInstance().camera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(BuzzManager.GetInstance().GetPosition() + Vector3.up * 0.1f) + Vector3.forward);
      m_AimingRadarLine[i].transform.rotation = ActionGUIManager.GetInstance().camera.camera.transform.rotation * Quaternion.AngleAxis(60, ActionGUIManager.GetInstance().camera.camera.transform.right) * Quaternion.AngleAxis(offset, Vector3.forward);
    }
  }

  /// <summary>
  /// Passes the touch to the SlingShot and moves both finger dots to it through the GUI camera.
  /// </summary>
  public void UpdateSlingShot(Vector2 position)
  {
    m_SlingInstance.GetComponent<SlingShot>().UpdateSling(position);

    m_FingerDot.transform.position = ActionGUIManager.GetInstance().camera.ScreenToWorldPoint(position);
    m_FingerDotCancel.transform.position = ActionGUIManager.GetInstance().camera.ScreenToWorldPoint(position);
  }

  public void Freeze()
  {
    // Hides at once with no fade, then blocks new slings and cancels the current one, which also
    // shows the aiming tutorial.
    SetSlingShotVisibility(false, true);
    m_Frozen = true;
    ReleaseSlingShot(true);
  }

  public void HideTarget()
  {
      m_Target.active = false;
  }

  public void NegativeSling(bool state)
  {
    // Returns before Init has created the instance.
    if (m_SlingInstance == null) return;

    m_NegativeSling = state;
    m_SlingInstance.GetComponent<SlingShot>().SetSlingShotVisibility(!state);

    // true hides the sling and starts the animation in Update; false restores the normal dot and
    // target and stops the animation.
    if (state)
    {
      m_NegativeSlingTimeStamp = Time.time;
    }
    else
    {
      m_FingerDotCancel.active = false;
      m_FingerDot.active = true;

      
      m_Target.transform.localScale = Vector3.one * 15f;
      m_Target.renderer.material.SetColor("_TintColor", new Vector4(1f, 1f, 1f, 0.8f));
      m_NegativeSlingTimeStamp = -1f;
    }
  }

  /// <summary>
  /// m_FingerDotHidden changes immediately, which also stops the negative animation. When hiding,
  /// now = true deactivates the dots at once; otherwise Update fades them over 0.1 s. When showing,
  /// both the dot and the cancel dot are activated.
  /// </summary>
  public void SetSlingShotVisibility(bool state, bool now = false)
  {
    m_SlingInstance.GetComponent<SlingShot>().SetSlingShotVisibility(state);
    m_Target.active = state;
    m_FingerDotHidden = !state;

    if (!state)
    {

      if (now)
      {
        m_FingerDot.active = state;
        m_FingerDotCancel.active = state;
      }
      else
      {
        
        m_FingerDotHiddenTimeStamp = Time.time;
      }
    }
    else
    {

      m_FingerDot.renderer.material.SetColor("_TintColor", new Vector4(0.5f, 0.5f, 0.5f, 0.5f));
      m_FingerDot.transform.localScale = Vector3.one * 36f * 0.85f;

      m_FingerDot.active = state;
      m_FingerDotCancel.active = state;

 
    }
  }

  public float GetPower(float over = -1)
  {
    // 60 plus 0.4 per unit the current position lies below the start in y: a 100-unit drag down
    // gives 100, and 150 units up clamps to 0.
    float power = (m_SlingInstance.GetComponent<SlingShot>().m_InitPos - m_SlingInstance.GetComponent<SlingShot>().m_CurrentPos).y * 0.4f + 60f;

    if (power < 0f) power = 0f;

    return power;
  }

  /// <summary>
  /// Deactivates the sling and hides the target. It also starts the finger-dot fade timestamp that
  /// Update plays out, even though m_FingerDotHidden is not set here.
  /// </summary>
  public void ReleaseSlingShot(bool cancel = false)
  {
    m_SlingInstance.GetComponent<SlingShot>().Release(cancel);

    m_SlingInstanceActive = false;

    Debug.Log("Release active " + m_SlingInstanceActive + " at " + Time.time);

    m_SlingInstance.gameObject.active = false;
    m_FingerDotHiddenTimeStamp = Time.time;

    m_Target.active = false;

    if (cancel) ActionGUIManager.GetInstance().ShowAimingTutorial();
  }
}
