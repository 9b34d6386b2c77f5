/*
 * Routes each touch's begin, move and end events to subtitle skipping, GUI button handling, or
 * in-game sling and camera control, with m_TouchType recording which of these the current touch is
 * in. TouchBegan chooses the path: a subtitle beats a GUI hit, and a GUI hit beats the in-game
 * handlers. TouchMove then either turns a drag that began on an arrow button into camera control,
 * or measures the movement amount and feeds the sling hold. TouchEnd completes a GUI press, or
 * falls through to TouchEndedIngame, which throws or cancels the ball through BuzzManager. Update
 * drains the movement amount after ResetIngameMovementResourcesAmount has been called.
 */
using UnityEngine;

public class IngameTouch : MonoBehaviour {
    public enum TouchType {
        INVALID = 0,
        SLING = 1,
        CAMERA = 2,
        LOOK_AROUND = 3,
        GUI = 4,
    };

    const float DISPLAY_MARGIN = 3.125f;
    const float DISPLAY_MARGIN_UP = 3.125f;

    /// <summary>
    /// Set from DISPLAY_MARGIN by Init, and readable statically by other code.
    /// </summary>
    public static float DISPLAY_MARGIN_BOTTOM { get; private set; }
    Vector2 m_TouchBegin;
    /// <summary>
    /// Time of the last throw; TouchBeganIngame ignores any new touch that comes within 0.2 s of
    /// it.
    /// </summary>
    float m_ThrowTimeStamp;

    /// <summary>
    /// Added to every in-game move position; a new sling resets it to zero.
    /// </summary>
    Vector2 m_IngameMovementCorrectionOffset;
    /// <summary>
    /// Stays in 0..400 while measured by MeasureDirection, and Update drains it toward 0.
    /// </summary>
    float m_IngameMovementResourcesAmount;
    /// <summary>
    /// Set by ResetIngameMovementResourcesAmount and cleared only when a new sling starts, so
    /// draining goes on until then.
    /// </summary>
    bool m_ResettingResources;

    /// <summary>
    /// Set through EnabeBuzzControll; while true, no sling starts and no throw happens.
    /// </summary>
    bool m_NoMoreBallLeft;

    void Start()
    {
    }

    public void Init()
    {
        DISPLAY_MARGIN_BOTTOM = DISPLAY_MARGIN;
        m_NoMoreBallLeft = false;
    }

    public void Update()
    {
        // Drains at 5000 units per second, so the largest value of 400 empties in 0.08 s, and the
        // value is clamped so it never goes below 0.
        if (true == m_ResettingResources && m_IngameMovementResourcesAmount > 0f)
        {
            m_IngameMovementResourcesAmount -= Time.deltaTime * 5000f;
            if (m_IngameMovementResourcesAmount < 0f)
                m_IngameMovementResourcesAmount = 0f;
        }
    }


    /// <summary>
    /// Start time of the sling; TouchEndedIngame treats a hold under 0.05 s or 0.1 s as a tap and
    /// cancels it.
    /// </summary>
    float m_TouchBeginTime;

    /// <summary>
    /// Projects the buzz position to screen space and returns its distance from the given point;
    /// the z of WorldToScreenPoint is depth, so it enters the magnitude too.
    /// </summary>
    float GetScreenTouchBuzzDelta(Vector3 position)
    {
        Vector3 buzzScreenPos = Camera.main.WorldToScreenPoint(BuzzManager.GetInstance().GetPosition());
        return (buzzScreenPos - position).magnitude;
    }

    /// <summary>
    /// Acts only during a sling and returns false otherwise; it cancels the buzz, clears the GUI
    /// drag delta, and allows running again unless no balls are left.
    /// </summary>
    public bool CancelBuzzBall()
    {
        if (TouchType.SLING != m_TouchType)
            return false;

        ActionGUIManager.GetInstance().m_CancelBall = false;

        BuzzManager.GetInstance().Cancel(false);
        ActionGUIManager.GetInstance().CancelTouchDelta();
        m_TouchType = TouchType.INVALID;
        ActionGUIManager.GetInstance().EnableRunWithBuz(!m_NoMoreBallLeft);

        m_TouchType = TouchType.INVALID;
        return true;
    }

    float m_ResourcesDecay;

    /// <summary>
    /// Records whether the touch began under a subtitle, so TouchEnd skips the subtitle only when
    /// both the start and the end saw it.
    /// </summary>
    bool m_IsTouchBeginSubtitle = false;
    GameObject m_GUIGameObject = null;
    public void TouchBegan(GameObject _guiRayObj, Vector2 _pos)
    {
        if(TextManager.GetInstance().IsThereSubtitle())
        {
            m_IsTouchBeginSubtitle = true;            
            SfxManager.GetInstance().Play(SfxManager.Sounds.TS_Revert_1a, 1.0f, 0.8f);
        }else
        {
            m_IsTouchBeginSubtitle = false;
            if(_guiRayObj != null)
            {
                // The object is kept so that TouchMove can spot arrow buttons and TouchEnd can
                // check the release lands on the same button.
                m_TouchType = TouchType.GUI;
                m_GUIGameObject = _guiRayObj;
            }else
            {
                m_GUIGameObject = null;
                TouchBeganIngame(0, _pos);
            }
        }
    }

    public void TouchMove(GameObject _guiRayObj, Vector2 _pos)
    {
        if (TextManager.GetInstance().IsThereSubtitle() == true)
            return;

        // A drag that began on a GUI object becomes camera control only for the arrow buttons;
        // other GUI drags do nothing here.
        if(m_GUIGameObject != null)
        {
            CheckLeftRightArrows(_pos);
        }else
        {
            // The amount is measured from the raw position, but the sling gets the corrected
            // position.
            MeasureDirection(_pos);
            TouchMovedIngame(0, _pos + m_IngameMovementCorrectionOffset);
        }
    }
               
    public void TouchEnd(GameObject _guiRayObj, Vector2 _pos)
    {
        if (true == TextManager.GetInstance().IsThereSubtitle())
        {
            // A subtitle that appeared after the touch began cancels any sling in progress instead
            // of skipping the subtitle.
            if(true == m_IsTouchBeginSubtitle)
            {
                TextManager.GetInstance().ReadyForSkip();
                m_IsTouchBeginSubtitle = false;
                m_TouchType = TouchType.INVALID;                
            }else
            {
                CancelBuzzBall();
                m_TouchType = TouchType.INVALID;
            }
        }else
        {
            // A GUI press completes only when it is released on a retry or menu object with the
            // same name; any other release goes down the in-game end path below.
            if (null != m_GUIGameObject)
            {
                if(null != _guiRayObj)
                {
                    if(true == TouchEndGuiItem(_guiRayObj))
                    {
                        m_GUIGameObject = null;
                        m_TouchType = TouchType.INVALID;                        
                        return;
                    }
                }
            }
            m_GUIGameObject = null;
            // In these buzz states the sling is cancelled first, so TouchEndedIngame then sees
            // INVALID and only resets its flags.
            if(BuzzManager.GetInstance().m_State == BuzzManager.State.IDLE_BACK ||
               BuzzManager.GetInstance().m_State == BuzzManager.State.RUNNING ||
               BuzzManager.GetInstance().m_State == BuzzManager.State.ENDPREPARE)
            {
                CancelBuzzBall();
            }
            TouchEndedIngame(0, _pos);
        }
    }

    TouchType m_TouchType;
    void TouchBeganIngame(int index, Vector2 position)
    {
        // Cleared on every touch, even one that the checks below go on to ignore.
        m_ResourcesDecay = 0f;
        m_IngameMovementResourcesAmount = 0;
        
        if (true == BallManager.GetInstance().Action()) // 공은 다른 터치에서 로직을 처리합니다
        {
            return;
        }

        if (Time.time - m_ThrowTimeStamp < 0.2f) // 던진지 얼마 안되서 아직 공이 준비상태가 아닙니다
        {
            return;
        }

        if(m_NoMoreBallLeft)
        {
            return;
        }

        // A GUI type left from an earlier touch does not block a new sling. Example for the check
        // below: on a 1000×600 screen, a camera touch lets a sling start only where x < 250 or x >
        // 750 and y < 228.
        if (m_TouchType == TouchType.GUI)
        {
            m_TouchType = TouchType.INVALID;
        }
        // 터치의 처리에 대한 일반적인 로직
        else if (TouchType.INVALID != m_TouchType)
        {
            // while the camera is held, only a touch in the lower left or right area starts a new sling
            if(m_TouchType != TouchType.CAMERA
                || !((position.x < InfoManager.GetInstance().GetScreenWidth() * 0.25f
                || position.x > InfoManager.GetInstance().GetScreenWidth() * 0.75f)
                && position.y < InfoManager.GetInstance().GetScreenHeight() * 0.38f))
            {
                return;
            }
        }
        m_ResettingResources = false;
        m_TouchBeginTime = Time.time;
        m_TouchBegin = position;
        // Picks the weapon before BuzzManager starts its hold at the same position.
        ActionGUIManager.GetInstance().SwitchToNearestWeapon(position);
        m_TouchType = TouchType.SLING;
        m_IngameMovementCorrectionOffset = Vector2.zero;
        BuzzManager.GetInstance().TouchBegin(position);

        ActionGUIManager.GetInstance().m_CancelBall = false;
        // Running with the buzz stays off until the touch ends or is cancelled.
        ActionGUIManager.GetInstance().EnableRunWithBuz(false);
    }

    void TouchMovedIngame(int index, Vector2 position)
    {
        if (TouchType.SLING == m_TouchType)
        {
            ActionGUIManager.GetInstance().UpdateTouchDelta(position);
            {
                BuzzManager.GetInstance().Hold(position);
            }
        }
        else if (TouchType.CAMERA == m_TouchType)
        {
            // True means the touch is left of centre; for example, width 1000 and x = 300 gives
            // -200 < 0.
            BuzzManager.GetInstance().TouchPending(position.x - InfoManager.GetInstance().GetScreenWidth()*0.5f < 0);
        }
    }

    void TouchEndedIngame(int index, Vector2 position)
    {
        ActionGUIManager.GetInstance().CancelTouchDelta();
        // Any touch shorter than 0.05 s cancels the buzz, whatever its type, unless a throw is
        // already under way.
        if (Time.time - m_TouchBeginTime < 0.05f && BuzzManager.GetInstance().m_State != BuzzManager.State.THROW)
        {
            BuzzManager.GetInstance().Cancel(false);
        }
        else if (false == m_NoMoreBallLeft && TouchType.SLING == m_TouchType)
        {
            if (BuzzManager.GetInstance().m_State != BuzzManager.State.THROW)
            {
                // A sling held under 0.1 s, or flagged for cancel by the GUI, is cancelled;
                // otherwise the ball is thrown and the time is stamped, which blocks new slings
                // for 0.2 s.
                if(ActionGUIManager.GetInstance().m_CancelBall || Time.time - m_TouchBeginTime < 0.1f)
                {
                    BuzzManager.GetInstance().Cancel(false);
                }else
                {
                    BuzzManager.GetInstance().Throw();
                    m_ThrowTimeStamp = Time.time;
                }
            }
        }
        else if (TouchType.CAMERA == m_TouchType)
        {
            BuzzManager.GetInstance().TouchEnded();
        }
        // These resets run on every end path, so running is re-enabled even when no balls are
        // left.
        m_TouchType = TouchType.INVALID;

        ActionGUIManager.GetInstance().m_CancelBall = false;
        ActionGUIManager.GetInstance().EnableRunWithBuz(true);
    }
     
     void MeasureDirection(Vector2 position)
     {
        // Higher values come from touches lower on the screen. Example with height 600: the limit
        // is 120, so y = 50 gives (120 − 50 + 5) × 1.5 = 112.5, any y above 125 gives 0, and an
        // on-screen touch reaches the cap of 400 only when the screen height is at least about
        // 1308.
        m_IngameMovementResourcesAmount = Mathf.Min(400f, Mathf.Max(0f, (InfoManager.GetInstance().GetScreenHeight() * 0.2f - position.y + 5) * 1.5f));
     }

    bool CheckLeftRightArrows(Vector2 _pos)
    {
        if(m_GUIGameObject != null)
        {
            if(m_GUIGameObject.name == "gui_arrow_left" ||
               m_GUIGameObject.name == "gui_arrow_right")
            {
                // Same left-of-centre test as the camera move, and it also switches the touch to
                // CAMERA so TouchMovedIngame takes over.
                BuzzManager.GetInstance().TouchPending(_pos.x - InfoManager.GetInstance().GetScreenWidth() * 0.5f < 0);
                m_TouchType = TouchType.CAMERA;
                return true;
            }
        }
        return false;
    }

    public void ResetIngameMovementResourcesAmount()
    {
        m_ResettingResources = true;
    }

    public float GetIngameMovementResourcesAmount()
    {
        // m_ResourcesDecay is only ever set to 0 in the code here, so this returns the amount
        // itself.
        return m_IngameMovementResourcesAmount - m_ResourcesDecay;
    }
    
    bool TouchEndGuiItem(GameObject _guiRayObj)
    {
        
        // Objects are matched by name rather than by reference; only retry and menu count as
        // completed presses.
        if(m_GUIGameObject.name == _guiRayObj.name)
        {
            switch(_guiRayObj.name)
            {
                case "gui_retry":
                   return true;
                case "gui_menu":
                    return true;
            }
        }

        return false;
    }
    
    public void EnabeBuzzControll(bool _enable)
    {
        // Disabling sets the no-balls flag, and running with the buzz is enabled in either case.
        m_NoMoreBallLeft = !_enable;
        ActionGUIManager.GetInstance().EnableRunWithBuz(true);
    }
    
    
    
}
