/*
 * Drives the main camera each frame. In automatic mode it follows the sling and Buzz, and it can
 * also run scripted manual or animation-mapped shots, smooth a targeting look offset, and fade a
 * dimming overlay over the world. Update runs the dimming fade first, then any manual shot, then
 * (unless frozen) eases the targeting offset and places the camera from the sling rotation. Either
 * SetManualCamera overload starts a shot and switches touch input and GUI culling to cutscene
 * mode. UpdateManualCamera ends the shot once the view is back on the backup camera. All state
 * lives on one singleton component, attached to the object tagged MainCamera the first time it is
 * requested.
 */
using UnityEngine;


public class CameraManager : MonoBehaviour
{
  /// <summary>
  /// Created lazily by GetInstance, and HasInstance checks it without creating one.
  /// </summary>
  private static CameraManager    m_Singleton;
  private static GameObject   m_GameObject;
  
  private GameObject[]            m_FocusLight;
  
  /// <summary>
  /// Main camera rotation captured in Update just before SetAutomaticCamera reorients the camera,
  /// and returned by GetRealRotation.
  /// </summary>
  private Quaternion              m_LastRealCameraRotation;    
  /// <summary>
  /// Vertical part of the smoothed targeting offset, which ResetTargetttingLookOffset reuses as the
  /// new target.
  /// </summary>
  private float                   m_LastRealTargettingLookOffset;
    
  private float                   m_InitTime = 0;
  private float                   m_FovTimeMultiplier = 0;
  
  private float                   m_UP = 0;
  private float                   m_FORWARD = 0; 
  private float                   m_RIGHT = 0;
  
  private Vector3                 m_ZeroAngleOffset;
    
  /// <summary>
  /// When true, Update skips targeting smoothing and automatic placement, while dimming and manual
  /// shots still update.
  /// </summary>
  private bool                    m_Frozen = false;
  
  // Manual Camera
  
  private Camera                  m_NextManualCamera;
  /// <summary>
  /// Camera the current interpolation starts from; while it is non-null, Update treats a manual
  /// shot as running.
  /// </summary>
  private Camera                  m_ManualCamera;
  /// <summary>
  /// Hidden "_backupCam" camera that Update keeps placing behind Buzz during a shot, so
  /// interpolating back to it returns the view to gameplay.
  /// </summary>
  private Camera			          m_ManualCameraBackup;
  /// <summary>
  /// Pose the main camera is pulled toward during a manual shot.
  /// </summary>
  private Vector3                 m_ActualManualCameraPos;
  private Quaternion              m_ActualManualCameraRot;
  /// <summary>
  /// Once the look-at point below is set, the camera sits at this transform each frame and looks at
  /// that point, which takes precedence over interpolation.
  /// </summary>
  private Transform               m_AnimationMappedPosition;
  private Transform               m_AnimationMappedLookAt;
  private Transform               m_AnimationSecondCam;
  /// <summary>
  /// Found lazily by DimmWorld as the "gui_fadescreen_streaks" child holding the dimming overlay.
  /// </summary>
  private Transform               m_DimmWorldTransform;
	private float                   m_DimmWorldTimeStamp = 0;
  
  private bool                    m_DimmWorldState = false;
  /// <summary>
  /// Overlay tint, whose w (alpha) fades up toward 0.25 while dimmed and down to 0 afterwards.
  /// </summary>
  private Vector4                 m_DimmWorldValue = Vector4.zero;

  /// <summary>
  /// Time.time at which the current interpolation started.
  /// </summary>
  private float                   m_ManualCameraTimestamp = 0;
  private float                   m_InterpolationTime;
  
  // Targetting Look
  private Vector3                 m_TargettingLookActualOffset = Vector3.zero;
  /// <summary>
  /// The actual offset set above is the target, and this one is the smoothed value Update moves
  /// toward it.
  /// </summary>
  private Vector3                 m_TargettingLookRealOffset = Vector3.zero;
  
  private bool                    m_DontGetIngameAfterManualCameraEnd;
  
  private int                     m_CameraCullingMask = 0;
  /// <summary>
  /// Nesting depth of SaveCullingMask, so only the outermost save records the mask.
  /// </summary>
  private int                     m_CullingMaskStack = 0;

  /// <summary>
  /// Time scale in effect before dimming, restored when dimming ends.
  /// </summary>
  private float                   m_TimeScaleBak;
  
  private CameraManager() { }
  
  public static bool HasInstance()
  {
    return m_Singleton != null;
  }
  /// <summary>
  /// The first call attaches the component to the object tagged MainCamera and renames it
  /// "#CameraManager", and later calls return that same component.
  /// </summary>
  public static CameraManager GetInstance()
  {
    if(m_Singleton == null)
    {
      m_GameObject = GameObject.FindGameObjectWithTag("MainCamera");
      m_Singleton = m_GameObject.AddComponent<CameraManager>();
      m_GameObject.name = "#CameraManager";
    }
    return m_Singleton;
  }
  
  public void DropInstance()
  {
    // Destroys the whole camera object, and clearing the field lets the next GetInstance attach a
    // fresh component.
    Destroy(m_Singleton.gameObject);
    m_Singleton = null;
  }
  
  public void DeInit()
  {
    Destroy(gameObject);
    Destroy(this);
  }
  
  /// <summary>
  /// Only the first of consecutive saves records camera.cullingMask, and later saves just deepen
  /// the count.
  /// </summary>
  public void SaveCullingMask()
  {
    if (m_CullingMaskStack > 0)
    {
      m_CullingMaskStack++;
      return;
    }
    m_CullingMaskStack++;
    m_CameraCullingMask = camera.cullingMask;
  }
  
  /// <summary>
  /// Every load restores the one saved mask and lowers the depth, and does nothing at depth zero;
  /// after two saves, the first load already restores the mask.
  /// </summary>
  public void LoadCullingMask()
  {
    if (m_CullingMaskStack == 0)
    { 
      return;
    }
    m_CullingMaskStack--;
    camera.cullingMask = m_CameraCullingMask;
  }
  
  public void DimmWorld(bool state)
  {
    // Repeating the current state is ignored, so the time-scale backup is not overwritten with the
    // already slowed value.
    if (m_DimmWorldState == state)
    {
      return;
    }
    
    if (m_DimmWorldTransform == null)
    {
      m_DimmWorldTransform = transform.Find("gui_fadescreen_streaks");
    }
    
    if (state)
    {
      m_TimeScaleBak = Time.timeScale;
      Time.timeScale = 0.05f;
      // With time slowed to 0.05 this gives speed 1, so the overlay animation plays at normal
      // real-time speed.
      m_DimmWorldTransform.animation["Take 001"].speed = 0.05f / Time.timeScale;
      LoadingScreenManager.GetInstance().NewTimeScale();
      
      SaveCullingMask();
      camera.cullingMask = 1 << LayerMask.NameToLayer("DimmScreen");
    }
    else
    {
      Time.timeScale = m_TimeScaleBak;
      // After restoring a time scale of 1, for example, the speed becomes 0.05.
      m_DimmWorldTransform.animation["Take 001"].speed = 0.05f / Time.timeScale;
      LoadCullingMask();
    }
    
    m_DimmWorldState = state;

    // The fade continues from the material's current tint alpha instead of a remembered value.
    m_DimmWorldValue = m_DimmWorldTransform.GetChild(0).renderer.material.GetColor("_TintColor");
    
    if (state)
    {
      // The overlay is only made visible here, and DimmWorldUpdate hides it once its alpha reaches
      // zero.
      InfoManager.GetInstance().SetVisibility(m_DimmWorldTransform, true);
    }
  }
  
  public void NewTimeScale()
  {
    // Keeps the overlay animation at 0.25 in real time (speed 5 at time scale 0.05). DimmWorld
    // must have run first, since it finds the transform.
    m_DimmWorldTransform.animation["Take 001"].speed = 0.25f / Time.timeScale;
  }
  
  private void DimmWorldUpdate()
  {
    if (m_DimmWorldState)
    {
      // Keeps the overlay 0.5 units in front of the main camera, turned 180 degrees to face it.
      m_DimmWorldTransform.position = Camera.main.transform.position + Camera.main.transform.forward * 0.5f;
      m_DimmWorldTransform.rotation = Camera.main.transform.rotation * Quaternion.AngleAxis(180, Vector3.up);
      if (m_DimmWorldValue.w < 0.25f)
      {
        // This uses scaled time, so at time scale 0.05 alpha rises by 0.02 per real second and
        // needs about 12.5 real seconds to reach 0.25.
        m_DimmWorldValue.w += Time.deltaTime * 0.4f;
        // Make GUI appear
        InfoManager.GetInstance().SetTintColor(m_DimmWorldTransform,m_DimmWorldValue);
      }
    }
    else if (!m_DimmWorldState && m_DimmWorldValue.w > 0.0f)
    {
      // Fades out at 2 alpha per scaled second and hides the overlay once alpha is no longer
      // positive.
      m_DimmWorldValue.w -= Time.deltaTime * 2;
      
      if (m_DimmWorldValue.w <= 0.0f)
      {
        InfoManager.GetInstance().SetVisibility(m_DimmWorldTransform, false);
      }
      else
      {
        InfoManager.GetInstance().SetTintColor(m_DimmWorldTransform,m_DimmWorldValue);
      }
    }
  }

  public void ResetTargetttingLookOffset()
  {
    // The horizontal and depth parts of the target are dropped, and only the last smoothed height
    // is kept.
    m_TargettingLookActualOffset = Vector3.up * m_LastRealTargettingLookOffset;
  }
  
  /// <summary>
  /// Sets the manual camera. IMPORTANT: only one can be active at a time
  /// </summary>
  /// <param name="position">Position.</param>
  /// <param name="lookatPoint">Lookat point.</param>
  /// <param name="newCamTransform">New cam transform.</param>
  public void SetManualCamera(Transform position, Transform lookatPoint, Transform newCamTransform = null)
  {
    // A non-null position enters cutscene mode: the GUI camera renders only GUI_CutScene, touch
    // switches to cutscene, and the action GUI hides. A null position returns all three to
    // in-game.
    if (position != null)
    {
      ActionGUIManager.GetInstance().camera.cullingMask = 1 << LayerMask.NameToLayer("GUI_CutScene");
      
      TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.CUTSCENE);
      
      ActionGUIManager.GetInstance().ActivateGui(false);
    }
    else
    {
      ActionGUIManager.GetInstance().camera.cullingMask = 1 << LayerMask.NameToLayer("GUI") | 1 << LayerMask.NameToLayer("GUI_CutScene");
      
      TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.INGAME);
      ActionGUIManager.GetInstance().ActivateGui(true);
    }
    // A Camera is added to the second transform only once. The main camera then clears depth only
    // and the new camera clears nothing, so both draw into the same frame.
    if (newCamTransform != null && newCamTransform.camera == null)
    {
      Camera.main.clearFlags = CameraClearFlags.Depth;
      newCamTransform.gameObject.AddComponent<Camera>();
      newCamTransform.camera.clearFlags = CameraClearFlags.Nothing;
      ActionGUIManager.GetInstance().camera.enabled = false;
      ActionGUIManager.GetInstance().camera.enabled = true;
      newCamTransform.camera.enabled = true;
    }
    
    // A null position or look-at point ends animation-mapped mode on the next Update.
    m_AnimationMappedPosition = position;
    m_AnimationMappedLookAt = lookatPoint;
    m_AnimationSecondCam = newCamTransform;
  }
  
  public void SetManualCamera(Camera camera, float interpolationTime = 0)
  {
    // Switching to interpolation mode drops any animation-mapped shot.
    m_AnimationMappedLookAt = null;
    m_AnimationMappedPosition = null;
    m_AnimationSecondCam = null;

    if (m_ManualCamera == null)
    {
      if (m_ManualCameraBackup == null)
      {
        // Requires this object to have a parent, under which the backup camera is created once and
        // then reused.
        if (transform.parent.Find("_backupCam") == null)
        {
          GameObject go = new GameObject();
          go.transform.parent = transform.parent;
          go.name = "_backupCam";
          go.AddComponent<Camera>();
          go.camera.enabled = false;
          // The backup never renders; it only supplies a transform and settings copied from the
          // main camera.
          go.active = false;
          base.camera.enabled = false;
          base.camera.enabled = true;
          ActionGUIManager.GetInstance().camera.enabled = false;
          ActionGUIManager.GetInstance().camera.enabled = true;
        }
        
        m_ManualCameraBackup = transform.parent.Find("_backupCam").camera;
        
        m_ManualCameraBackup.CopyFrom(Camera.main);
      }
      
      m_ManualCamera = m_ManualCameraBackup;
    }
    if (camera == null)
    {
      // A null camera means interpolating back to the backup, which ends the shot once reached.
      m_NextManualCamera = m_ManualCameraBackup;
    }
    else
    {
      m_NextManualCamera = camera;
    }
    
    m_ManualCameraTimestamp = Time.time;
    m_InterpolationTime = interpolationTime;
    
    // Zero interpolation snaps the main camera straight to the chosen camera's pose.
    if (interpolationTime == 0)
    {
      m_ManualCamera = m_NextManualCamera;
      m_ActualManualCameraPos = m_ManualCamera.transform.position;
      m_ActualManualCameraRot = m_ManualCamera.transform.rotation;
      Camera.main.transform.position = m_ActualManualCameraPos;
      Camera.main.transform.rotation = m_ActualManualCameraRot;
    }
    else
    {
      // Camera.CopyFrom also copies the transform, so interpolation starts from the main camera's
      // current view.
      m_ManualCamera.CopyFrom(base.camera);
    }
    
    ActionGUIManager.GetInstance().camera.cullingMask = 1 << LayerMask.NameToLayer("GUI_CutScene");
    TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.CUTSCENE);
    
    ActionGUIManager.GetInstance().ActivateGui(false);
  }
  
  public void SetActualFov(float relativeValue = 0, float timeMultiplier = 1)
  {
  }
  
  public void DontGetInGameAfterManualCameraEnd(bool val = true)
  {
    m_DontGetIngameAfterManualCameraEnd = val;
  }
  
  /// <summary>
  /// Returns false only when a second camera is driven by an animation-mapped shot; otherwise it
  /// moves the main camera and returns true.
  /// </summary>
  private bool UpdateManualCamera()
  {
    if (m_AnimationMappedLookAt != null)
    {
      
      if (m_AnimationSecondCam != null)
      {
        m_AnimationSecondCam.camera.fov = 30;
        m_AnimationSecondCam.camera.transform.position = m_AnimationMappedPosition.position;
        
        m_AnimationSecondCam.camera.transform.LookAt(m_AnimationMappedLookAt.position);
        return false;
      }
      
      Camera.main.fov = 30;
      Camera.main.transform.position = m_AnimationMappedPosition.position;
      
      Camera.main.transform.LookAt(m_AnimationMappedLookAt.position);
      
      return true;
    }
    
    if (m_NextManualCamera.transform.position != m_ManualCamera.transform.position)
    {
      Vector3 distance = m_NextManualCamera.transform.position - m_ManualCamera.transform.position;
      // Progress is elapsed time over interpolation time, capped at 1. With a 2 second
      // interpolation and 0.5 seconds elapsed, percent is 0.25 and the pose lies a quarter of the
      // way.
      float percent = Mathf.Min(1.0f, (Time.time - m_ManualCameraTimestamp) / m_InterpolationTime);
      // At full progress the target becomes the start camera, so the positions match on later
      // frames.
      if (percent == 1)
      {
        m_ActualManualCameraPos = m_NextManualCamera.transform.position;
        m_ActualManualCameraRot = m_NextManualCamera.transform.rotation;
        m_ManualCamera = m_NextManualCamera;
      }
      else
      {
        // The normalized direction times the magnitude is just the distance, so this is a straight
        // linear blend.
        m_ActualManualCameraPos = distance.normalized * distance.magnitude * percent + m_ManualCamera.transform.position;
        m_ActualManualCameraRot = Quaternion.Slerp(m_ManualCamera.transform.rotation,m_NextManualCamera.transform.rotation,percent);
      }
    }
    else if (m_ManualCamera == m_ManualCameraBackup)
    {
      // End 
      m_ManualCamera = null;
      
      // The flag keeps cutscene mode and the backup for one ending only, then is cleared.
      if (!m_DontGetIngameAfterManualCameraEnd)
      {
        ActionGUIManager.GetInstance().camera.cullingMask = 1 << LayerMask.NameToLayer("GUI") | 1 << LayerMask.NameToLayer("GUI_CutScene");
        TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.INGAME);
        ActionGUIManager.GetInstance().ActivateGui(true);
        m_ManualCameraBackup = null;
      }
      else
      {
        m_DontGetIngameAfterManualCameraEnd = false;
      }
    }
    if (Camera.main.transform.position != m_ActualManualCameraPos)
    {
      // The step is 0.1 times deltaTime times the gap, and any step under 0.1 snaps. At 60 fps a
      // 30 unit gap gives 0.05 and snaps, so only gaps above about 60 units are eased.
      Vector3 finalPos = (m_ActualManualCameraPos - Camera.main.transform.position) * 0.1f * Time.deltaTime;
      
      if (finalPos.magnitude < 0.1f)
      {
        Camera.main.transform.position = m_ActualManualCameraPos;
      }
      else
      {
        Debug.Log("Dot of cam pos is " + Vector3.Dot(Camera.main.transform.position,Camera.main.transform.position + finalPos));
        Camera.main.transform.position += finalPos;
      }
    }
    
    Camera.main.transform.rotation = m_ActualManualCameraRot;
    
    return true;
  }
  
  // Targetting Look methods
  public void SetTargetttingLookOffset(Vector3 offset)
  {
    m_TargettingLookActualOffset = offset;
  }
  
  public void UpdateTargettingLookOffset(Vector2 position)
  {
    m_TargettingLookActualOffset.x = ((position.x / (InfoManager.GetInstance().GetScreenWidth())) - 1) * 20;
    m_TargettingLookActualOffset.y = (position.y / (InfoManager.GetInstance().GetScreenHeight()) ) * 1.3f;
  }
  
  public void Freeze(bool state = true)
  {
    m_Frozen = state;
  }
  
  void Update()
  {
    DimmWorldUpdate();
    
    // Manual shots and dimming update even while frozen.
    if (m_ManualCamera != null || m_AnimationMappedPosition != null)
    {
      if (UpdateManualCamera())
      {
      }
    }
    
    if (m_Frozen == true)
    {
      return;
    } 
    
    if (m_TargettingLookActualOffset != m_TargettingLookRealOffset)
    {
      // Moves the smoothed offset 4 units per second toward the target.
      Vector3 delta = (m_TargettingLookActualOffset - m_TargettingLookRealOffset).normalized * Time.deltaTime * 4;
      
      // A negative dot means the step passed the target, so it snaps. With a gap of 0.01 and a
      // step of 0.08, the step overshoots and the offset lands exactly on the target.
      if (Vector3.Dot(m_TargettingLookRealOffset - m_TargettingLookActualOffset,m_TargettingLookRealOffset + delta - m_TargettingLookActualOffset) < 0)
      {
        m_TargettingLookRealOffset = m_TargettingLookActualOffset;
      }
      else
      {
        m_TargettingLookRealOffset += delta;
      }
    }
    
    m_LastRealTargettingLookOffset = m_TargettingLookRealOffset.y;
    
    m_LastRealCameraRotation = Camera.main.transform.rotation;
    // While a backup camera exists, automatic placement moves it instead of the main camera, which
    // stays under manual control.
    SetAutomaticCamera(m_ManualCameraBackup);
  }
  
  public void SetAutomaticCamera(Camera target = null)
  {
    Quaternion q = Quaternion.identity;
    
    q = SlingManager.GetInstance().GetSlingRotation();
    
    // Roll is removed from the sling rotation, keeping only pitch and yaw.
    Vector3 e = q.eulerAngles;
    e.z = 0;
    q.eulerAngles = e;
    
    if (target != null)
    {
      target.transform.rotation = q;
    }
    else
    {
      Camera.main.transform.rotation = q;
    }
    
    BuzzManager.GetInstance().SetShootingTargetRotation(SlingManager.GetInstance().GetBuzzRotation() * Quaternion.AngleAxis(180,Vector3.up));
    
    if (target != null)
    {
      // The camera goes 0.8 units behind and 0.41 above Buzz along the main camera's forward axis,
      // with a 56 degree field of view.
      target.transform.position = BuzzManager.GetInstance().transform.position - Camera.main.transform.forward *0.8f + Vector3.up * 0.41f;
      target.fov = 56;      
    }
    else
    {
      Camera.main.transform.position = BuzzManager.GetInstance().transform.position - Camera.main.transform.forward *0.8f + Vector3.up * 0.41f;
      Camera.main.fov = 56;
    }
  }
  
  public Quaternion GetRealRotation()
  {
    return m_LastRealCameraRotation;
  }
  
  public Vector3 GetLookAtPoint()
  {
    RaycastHit hit;
    // Ray through the horizontal screen center, 30 percent of the height up from the bottom.
    Ray ray = Camera.main.ScreenPointToRay(new Vector2(InfoManager.GetInstance().GetScreenWidth() * 0.5f
                                                         ,InfoManager.GetInstance().GetScreenHeight() * 0.3f));
    if(!Physics.Raycast(ray, out hit))
    {
      // Vector3.zero is returned when nothing is hit.
      return Vector3.zero;
    }
    
    return hit.point;
  }
}
