/*
 * Shows a level-info window floating beside a clicked 3D target. It draws the window through its
 * own GUI camera and keeps one popup target at a time. GetInstance builds the manager object
 * lazily, with the `_gui_camera` child that Update later finds by name. CreatePopup and
 * DestroyPopup swap the tracked target and reset its look. While a window object exists, Update
 * steps through a few short bubble stages, then plays a bouncing scale-in. Each frame it also pins
 * the window near the target's on-screen position, clamped to the screen edges.
 */
using System;
using UnityEngine;

public class FloatingWindowManager : MonoBehaviour {
    // CONSTANTS
    private const float INFO_TABLE_FINAL_SCALE = 3.824f;

    // STATIC
    private static FloatingWindowManager m_Singleton = null;

    // STATE
    private GameObject m_WindowGameObject = null;
    private Transform m_WindowObjectTarget = null;

    private enum Progress {
        P_Preinit,
        P_FirstBubble,
        P_SecondBubble,
        P_ThirdBubble,
        P_Menu,
        P_End
    };

    private Progress m_Progress;
    private float m_ProgressTimeStamp;

    // CODE
    public static FloatingWindowManager GetInstance() {
        if (m_Singleton == null) {
            GameObject singleton = new GameObject();
            singleton.name = "#GUIManager";

            m_Singleton = singleton.AddComponent<FloatingWindowManager>();

            // load gui camera
            GameObject GUICamera = (GameObject) Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_gui_camera", typeof(GameObject)));
            GUICamera.transform.parent = singleton.transform;
            GUICamera.name = "_gui_camera";
        }

        return m_Singleton;
    }

    /// <summary>
    /// Clearing the static field makes the next GetInstance build a fresh manager and camera.
    /// </summary>
    public void DropInstance() {
        Destroy(this.gameObject);
        m_Singleton = null;
    }

    public void Init() {}
    
    // Use this for initialization
    void Start() {}

    /// <summary>
    /// Resets the previous target: its first material's texture offset goes back to (0.25, 1) and
    /// its `gui_menucastleHover` child is hidden.
    /// </summary>
    public void DestroyPopup() {
        Destroy(m_WindowGameObject);
        m_WindowGameObject = null;
        
        if(m_WindowObjectTarget != null) {
            m_WindowObjectTarget.renderer.materials[0].mainTextureOffset = new Vector2(0.25f, 1f);
            Transform hover = m_WindowObjectTarget.Find("gui_menucastleHover");
            if(hover != null) {
                hover.gameObject.active = false;
            }
            m_WindowObjectTarget = null;
        }
    }

    /// <summary>
    /// Asking again for the current target does nothing, so the popup is not torn down and rebuilt
    /// each time it is requested.
    /// </summary>
    public void CreatePopup(Transform parent, int threeStars, int twoStars, int oneStar, string levelName) {
        if(m_WindowObjectTarget == parent) {
            return;
        }

        if(m_WindowObjectTarget != null) {
            DestroyPopup();
        }

        m_WindowObjectTarget = parent;
    }

    /// <summary>
    /// Recurses depth-first from the window root, setting each child's active flag before its
    /// parent's.
    /// </summary>
    private void SetWindowVisibility(bool state, Transform subchild = null) {
        if(subchild == null)
            subchild = m_WindowGameObject.transform;

        for(int i = 0; i < subchild.childCount; i++) {
            SetWindowVisibility(state, subchild.GetChild(i));
        }

        subchild.gameObject.active = state;
    }

    // Update is called once per frame
    void Update() {
        if(m_WindowGameObject) {
            // Each stage check compares elapsed time with 0, so the machine moves at most one
            // stage per frame. It goes Preinit, SecondBubble, ThirdBubble, Menu, and FirstBubble
            // is never entered.
            if(m_Progress < Progress.P_End) {
                if(m_Progress == Progress.P_Preinit && (Time.time - m_ProgressTimeStamp) > 0.0f) {
                    m_ProgressTimeStamp = Time.time;
                    m_Progress = Progress.P_SecondBubble;
                }
                else if(m_Progress == Progress.P_SecondBubble && (Time.time - m_ProgressTimeStamp) > 0.0f) {
                    m_ProgressTimeStamp = Time.time;
                    m_Progress = Progress.P_ThirdBubble;
                }
                else if(m_Progress == Progress.P_ThirdBubble && (Time.time - m_ProgressTimeStamp) > 0.0f) {
                    m_ProgressTimeStamp = Time.time;
                    m_Progress = Progress.P_Menu;
                }
                else if(m_Progress == Progress.P_Menu) {
                    SetWindowVisibility(true);

                    // The x and y scale follow FxObjectScale times 3.824, while z stays at 0.4.
                    Vector3 menuScale = Vector3.one * FxObjectScale(Time.time - m_ProgressTimeStamp) * INFO_TABLE_FINAL_SCALE;
                    menuScale.z = 0.4f;
                    m_WindowGameObject.transform.localScale = menuScale;

                    // After 2.3 seconds the scale snaps to exactly 3.824 and the animation stops
                    // at P_End.
                    if((Time.time - m_ProgressTimeStamp) > 2.30f) {
                        m_Progress = Progress.P_End;

                        menuScale = Vector3.one * INFO_TABLE_FINAL_SCALE;
                        menuScale.z = 0.4f;
                        m_WindowGameObject.transform.localScale = menuScale;
                    }
                }
            }
            
            // Maps the target from main-camera viewport space into the GUI camera's world space,
            // then flattens it onto z = 0.
            Vector3 point = transform.Find("_gui_camera").camera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(m_WindowObjectTarget.position));
            point.z = 0;

            // Needs the window to have at least 15 children, because child 14 is the reference
            // point for the offset.
            Vector3 centerOffset = m_WindowGameObject.transform.GetChild(0).position - m_WindowGameObject.transform.GetChild(14).position;
            Vector3 actualPoint = point + centerOffset + (m_WindowGameObject.transform.localScale - Vector3.one * 2) - m_WindowObjectTarget.renderer.bounds.extents * 2;

            Vector3 screenPos = transform.Find("_gui_camera").camera.WorldToScreenPoint(actualPoint);

            // Clamps x to between 20 pixels and screen width minus 260, so the window never runs
            // off either side.
            if(screenPos.x < 20) {
                screenPos.x = 20;
            }
            else if(screenPos.x > InfoManager.GetInstance().GetScreenWidth() - 260) {
                screenPos.x = InfoManager.GetInstance().GetScreenWidth() - 260;
            }

            // Lifts the window by 20% of screen height, then caps it 20 pixels below the top edge.
            screenPos.y = screenPos.y + InfoManager.GetInstance().GetScreenHeight() * 0.2f;

            if(screenPos.y > InfoManager.GetInstance().GetScreenHeight() - 20) {
                screenPos.y = InfoManager.GetInstance().GetScreenHeight() - 20;
            }

            actualPoint = transform.Find("_gui_camera").camera.ScreenToWorldPoint(screenPos);


            Vector3 halfCenterOffset = centerOffset;
            halfCenterOffset.x = halfCenterOffset.x * 0.5f;

            m_WindowGameObject.transform.position = actualPoint;
        }
    }

    /// <summary>
    /// A bounce that settles to 1. t rises from 0 toward 1, and the |sin| term, with a period of
    /// 1/6 s, has amplitude 1.5·(1 − t). For example, at 0.1 s t ≈ 0.9615 and the result is ≈
    /// 1.016. After about 0.396 s, t exceeds 0.99, so the result snaps to 1 once it is also above
    /// 0.99.
    /// </summary>
    private float FxObjectScale(float deltaTime) {
        if(deltaTime <= 0)
            return 0;

        float line = deltaTime * 6.0f * Mathf.PI;
        float t = (100 - 1 / (deltaTime * 2.50f + 0.01f)) / 100;
        float factor = 1.5f - 0.50f * t;
        float y = Mathf.Sin(line);
        y = Mathf.Abs(y);
        y *= (factor - t);
        float end = y + t;

        if(t > 0.99f && end > 0.99f)
            return 1;

        return end;
    }
}
