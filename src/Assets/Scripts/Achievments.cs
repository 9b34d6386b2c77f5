/// <summary>
/// Tracks progress toward a fixed set of achievements, saves it to PlayerPrefs, queues completion
/// popups and builds a scrollable on-screen list of them. Init builds one record per event and then
/// loads saved progress. Gameplay code feeds values in through AddPoints and the Check methods. A
/// completed entry raises a pending flag that GetNextPopup hands out one entry at a time. ShowThem
/// builds the list from prefabs on first use; the touch handlers and Update then drag, coast and
/// snap it between vertical bounds worked out during row layout. Close saves and destroys the list,
/// so the next ShowThem rebuilds it from current values.
/// </summary>
public class Achievments : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// The numeric value of each member is the PlayerPrefs key suffix, the row name suffix and the
    /// loop index. Every loop runs from FIRST_EVENT up to but not including LAST_EVENT, and
    /// LAST_EVENT also serves as the "nothing" result of GetNextPopup. Inserting a member shifts
    /// the values of the later ones and so the keys they are saved under.
    /// </summary>
    public enum bigEvent
    {
        FIRST_EVENT = 0,

        HOW_TO_PLAY,
        GLASS_BREAK,
        ENDURANCE_BALL,
        COLLECTOR,
        WRECKING_BALL,
        RUNNER,
        MO_DEMOLITION,
        STAR_COMMAND,
        PERFECT_ONE,

        RICH_MAN,
        TRIER,
        ORACLE,
        FOUL_BALL,

        FIRST_ROUND,
        SECOND_CUT,
        THIRD_DAY,
        FOURTH_DIMENSION,

        BALLOON_TIME,
        FLY_FAST,
        CELEBRATION,
        BAALLLLSS,
        UNLOCKER,

        LAST_EVENT
    };

    private enum reward
    {
        PIXAR_BALL = 0,
        CHOPPER_BALL,
        BIRTHDAY_BALL,
        MULTI_BALLS,
        ALL_BALLS,
        OPEN_EXTRAS,
        BALLOON_BALL
    };
    /// <summary>
    /// Because this is a struct, each read from m_Dictionary yields a copy. Every method that
    /// changes a field therefore writes the whole value back into the dictionary; without that step
    /// the change is lost.
    /// </summary>
    private struct achievement
    {
        public StringConst.STR_KEY m_Caption;
        public int m_CoinReward;
        public int m_BallReward;
        public reward m_Reward;
        /// <summary>
        /// Current progress. AddPoints never lets it go past m_WinTarget.
        /// </summary>
        public float m_Progres;
        /// <summary>
        /// Value last loaded or saved. Save writes an entry only when m_Progres differs from this.
        /// </summary>
        public float m_SavedValue;
        public int m_WinTarget;
        /// <summary>
        /// Set when the entry completes, and cleared when GetNextPopup reports it.
        /// </summary>
        public bool m_NeedToTell;
        public bool m_NeedToPost;

        /// <summary>
        /// Both the live and the saved value start at _progress, so Save treats a fresh record as
        /// unchanged.
        /// </summary>
        public achievement(StringConst.STR_KEY _caption, int _coinReward, int _ballReward, reward _reward, int _target, int _progress = 0)
        {
            m_Caption = _caption;
            m_CoinReward = _coinReward;
            m_BallReward = _ballReward;
            m_Reward = _reward;
            m_Progres = _progress;
            m_SavedValue = _progress;
            m_WinTarget = _target;
            m_NeedToTell = false;
            m_NeedToPost = true;
        }
    };

    /// <summary>
    /// Holds one record per bigEvent member, filled by InitList. Any method that indexes it needs
    /// Init to have run first, or the lookup throws.
    /// </summary>
    private System.Collections.Generic.Dictionary<bigEvent, achievement> m_Dictionary = null;
    public bool m_ShowPopup = false;
    public static string EMPTY_STRING = string.Empty;

    UnityEngine.Camera m_OrhtoCam;
    UnityEngine.GameObject m_Foreground;
    UnityEngine.GameObject m_MainButtonLayer;
    private int m_ShowedCoins = 0;
    /// <summary>
    /// Screen y of the latest drag sample. A value above zero marks a drag or glide in progress; -1
    /// marks none.
    /// </summary>
    private float m_MoveBeginPosInScreen_y = -1.0f;
    /// <summary>
    /// World y of the latest drag sample. TouchMove subtracts the new sample from it to get the
    /// per-move shift.
    /// </summary>
    private float m_MoveBeginPosInWorld_y = -1.0f;
    /// <summary>
    /// The list layer's y rests between TopY, the lower value and the layout start, and BottomY,
    /// which grows with the number of rows. Dragging can push the layer past either limit by at
    /// most m_ButtonLayerMaxOversize.
    /// </summary>
    private float m_ButtonLayerTopY;
    private float m_ButtonLayerBottomY;
    private float m_ButtonLayerMaxOversize;
    /// <summary>
    /// Time of the last touch event. Update waits until 0.1 s after it before coasting or snapping
    /// back; 0 removes the wait.
    /// </summary>
    private float m_TouchOverTime;
    /// <summary>
    /// Average of the last four per-move shifts, used to keep the list gliding after release.
    /// </summary>
    private float m_MoveInertia;
    private bool m_ScreenShiftIsEnd = false;
    /// <summary>
    /// Recent per-move shifts, newest at index 0.
    /// </summary>
    private float[] m_ScreenShiftArray = new float[4];

    void Start()
    {

    }

    public void Init()
    {
        // Load reads and writes existing entries, so InitList must run first; otherwise the
        // dictionary indexer throws.
        InitList();
        Load();
    }

    private void InitList()
    {
        if (m_Dictionary == null)
        {
            m_Dictionary = new System.Collections.Generic.Dictionary<bigEvent, achievement>();
        }

        // All records are rebuilt without pending flags, so the popup flag is cleared with them.
        m_ShowPopup = false;
        m_Dictionary.Clear();

        // A target of -1 marks an entry that AddPoints can never complete, because progress 0 is
        // already at or above -1. InitItem also gives such an entry no row. RICH_MAN, CELEBRATION
        // and BAALLLLSS use the same target.
        m_Dictionary[bigEvent.FIRST_EVENT] = new achievement(StringConst.STR_KEY.EMPTY, 0, 0, reward.PIXAR_BALL, -1, 0);

        // Argument order is caption, coin reward, ball reward, reward kind, win target, then
        // starting progress.
        m_Dictionary[bigEvent.HOW_TO_PLAY] = new achievement(StringConst.STR_KEY.HOW_TO_PLAY, 99, 10, reward.OPEN_EXTRAS, 3, 0);
        m_Dictionary[bigEvent.GLASS_BREAK] = new achievement(StringConst.STR_KEY.GLASS_BREAK, 50, 1, reward.PIXAR_BALL, 50, 0);
        m_Dictionary[bigEvent.ENDURANCE_BALL] = new achievement(StringConst.STR_KEY.ENDURANCE_BALL, 50, 2, reward.PIXAR_BALL, 100, 0);
        m_Dictionary[bigEvent.COLLECTOR] = new achievement(StringConst.STR_KEY.COLLECTOR, 1, 20, reward.PIXAR_BALL, 200, 0);
        m_Dictionary[bigEvent.WRECKING_BALL] = new achievement(StringConst.STR_KEY.WRECKING_BALL, 500, 1, reward.PIXAR_BALL, 5000, 0);
        m_Dictionary[bigEvent.RUNNER] = new achievement(StringConst.STR_KEY.RUNNER, 50, 2, reward.PIXAR_BALL, 500, 0);
        m_Dictionary[bigEvent.MO_DEMOLITION] = new achievement(StringConst.STR_KEY.MO_DEMOLITION, 1, 10, reward.PIXAR_BALL, 40, 0);
        m_Dictionary[bigEvent.STAR_COMMAND] = new achievement(StringConst.STR_KEY.STAR_COMMAND, 100, 5, reward.BALLOON_BALL, 300, 0);
        m_Dictionary[bigEvent.PERFECT_ONE] = new achievement(StringConst.STR_KEY.PERFECT_ONE, 200, 10, reward.BALLOON_BALL, 15, 0);

        m_Dictionary[bigEvent.RICH_MAN] = new achievement(StringConst.STR_KEY.RICH_MAN, 1, 1, reward.PIXAR_BALL, -1, 0);
        m_Dictionary[bigEvent.TRIER] = new achievement(StringConst.STR_KEY.TRIER, 1, 30, reward.PIXAR_BALL, 200, 0);
        m_Dictionary[bigEvent.ORACLE] = new achievement(StringConst.STR_KEY.ORACLE, 300, 1, reward.PIXAR_BALL, 5, 0);
        m_Dictionary[bigEvent.FOUL_BALL] = new achievement(StringConst.STR_KEY.FOUL_BALL, 500, 1, reward.PIXAR_BALL, 50, 0);

        m_Dictionary[bigEvent.FIRST_ROUND] = new achievement(StringConst.STR_KEY.FIRST_ROUND, 500, 10, reward.CHOPPER_BALL, 15, 0);
        m_Dictionary[bigEvent.SECOND_CUT] = new achievement(StringConst.STR_KEY.SECOND_CUT, 500, 10, reward.BIRTHDAY_BALL, 15, 0);
        m_Dictionary[bigEvent.THIRD_DAY] = new achievement(StringConst.STR_KEY.THIRD_DAY, 500, 10, reward.MULTI_BALLS, 15, 0);
        m_Dictionary[bigEvent.FOURTH_DIMENSION] = new achievement(StringConst.STR_KEY.FOURTH_DIMENSION, 500, 3, reward.ALL_BALLS, 15, 0);

        m_Dictionary[bigEvent.BALLOON_TIME] = new achievement(StringConst.STR_KEY.BALLOON_TIME, 200, 5, reward.BALLOON_BALL, 1, 0);
        m_Dictionary[bigEvent.FLY_FAST] = new achievement(StringConst.STR_KEY.FLY_FAST, 200, 5, reward.CHOPPER_BALL, 1, 0);
        m_Dictionary[bigEvent.CELEBRATION] = new achievement(StringConst.STR_KEY.CELEBRATION, 200, 5, reward.BIRTHDAY_BALL, -1, 0);
        m_Dictionary[bigEvent.BAALLLLSS] = new achievement(StringConst.STR_KEY.BAALLLLSS, 200, 5, reward.MULTI_BALLS, -1, 0);
        m_Dictionary[bigEvent.UNLOCKER] = new achievement(StringConst.STR_KEY.UNLOCKER, 300, 1, reward.PIXAR_BALL, 10, 0);
    }

    /// <summary>
    /// Zeroes progress and pending flags in memory only. Saved values are set to -1 so they differ
    /// from the new progress of 0; PlayerPrefs is not touched and m_ShowPopup is left as it is.
    /// </summary>
    public void Reset()
    {
        for (bigEvent iter = bigEvent.FIRST_EVENT; iter < bigEvent.LAST_EVENT; iter += 1)
        {
            achievement ach     = m_Dictionary[iter];
            ach.m_Progres       = 0;
            ach.m_SavedValue    = -1;
            ach.m_NeedToTell    = false;
            m_Dictionary[iter]  = ach;
        }
    }

    /// <summary>
    /// Progress is stored as an integer in hundredths under "ach" plus the event number; a missing
    /// key reads as 0. For example, a stored 1250 loads as 12.5, and that value also becomes the
    /// saved value.
    /// </summary>
    private void Load()
    {
        for (bigEvent iter = bigEvent.FIRST_EVENT; iter < bigEvent.LAST_EVENT; iter += 1)
        {
            achievement ach     = m_Dictionary[iter];
            ach.m_Progres       = (((float)UnityEngine.PlayerPrefs.GetInt("ach" + (int)iter))) * 0.01f;
            ach.m_SavedValue    = ach.m_Progres;
            m_Dictionary[iter]  = ach;
        }
    }

    public void Save()
    {
        // Writes only entries whose progress changed and is above zero. For example, progress 12.5
        // is stored as 1250 under "ach2" for GLASS_BREAK, and m_SavedValue is updated so the next
        // Save skips it.
        for (bigEvent iter = bigEvent.FIRST_EVENT; iter < bigEvent.LAST_EVENT; iter += 1)
        {
            achievement ach = m_Dictionary[iter];
            if (ach.m_SavedValue != ach.m_Progres && ach.m_Progres > 0)
            {
                ach.m_SavedValue    = ach.m_Progres;
                m_Dictionary[iter]  = ach;

                UnityEngine.PlayerPrefs.SetInt(("ach" + (int)iter), (int)(ach.m_Progres * 100.0f));
            }
        }
    }

    /// <summary>
    /// Adds _value to an entry's progress, or with _overideOnlyIfMore sets progress to _value only
    /// if that raises it. Returns true only when this call completes the entry. Unknown events,
    /// entries already complete and entries with target -1 return false unchanged.
    /// </summary>
    public bool AddPoints(bigEvent _event, float _value, bool _overideOnlyIfMore = false)
    {
        if (!m_Dictionary.ContainsKey(_event))
        {
            return(false);
        }

        achievement ach    = m_Dictionary[_event];

        if (ach.m_Progres >= ach.m_WinTarget)
        {
            return(false);
        }

        // Used for counts recomputed from scratch, such as levels passed, so that a lower recount
        // never reduces stored progress.
        if (_overideOnlyIfMore)
        {
            if (_value > ach.m_Progres)
            {
                ach.m_Progres = _value;
            }
            else
            {
                return(false);
            }
        }
        else
        {
            ach.m_Progres += _value;
        }

        // Progress is capped at the target. For example, progress 48 plus 5 toward a target of 50
        // is stored as 50, not 53.
        if (ach.m_Progres >= ach.m_WinTarget)
        {
            ach.m_Progres      = ach.m_WinTarget;
            ach.m_NeedToTell   = true;
            // The record is written back before counting so that the entry just completed is
            // included in the count.
            m_Dictionary[_event]= ach;
            m_ShowPopup        = true;

            // Counts every entry whose progress equals its target and offers that count to
            // UNLOCKER (target 10) as a new maximum. When UNLOCKER itself completes, this runs
            // again, and that recursive call returns early because UNLOCKER is already complete.
            int unlocked = 0;
            for (bigEvent iter = bigEvent.FIRST_EVENT; iter < bigEvent.LAST_EVENT; iter += 1)
            {
                unlocked += (m_Dictionary[iter].m_Progres == m_Dictionary[iter].m_WinTarget) ? 1 : 0;
            }
            AddPoints(bigEvent.UNLOCKER, unlocked, true);

            return(true);
        }

        // Reached when the target is not yet met; stores the raised progress.
        m_Dictionary[_event] = ach;
        return(false);
    }

    /// <summary>
    /// Marks an entry complete and queues its popup without the target check or the UNLOCKER
    /// recount done by AddPoints. It also works for entries with target -1, whose progress then
    /// becomes -1.
    /// </summary>
    public void ShowAchievement(bigEvent _event)
    {
        achievement ach     = m_Dictionary[_event];
        ach.m_Progres       = ach.m_WinTarget;
        ach.m_NeedToTell    = true;
        m_Dictionary[_event]= ach;
        m_ShowPopup         = true;
    }

    public float GetProgres(bigEvent _event)
    {
        return(m_Dictionary[_event].m_Progres);
    }

    public int GetTarget(bigEvent _event)
    {
        return(m_Dictionary[_event].m_WinTarget);
    }

    public bool IsNeedToShowPopup()
    {
        return(m_ShowPopup);
    }

    /// <summary>
    /// Returns the first pending entry in enum order and clears its flag. The popup flag stays
    /// raised only while others are still pending. For example, with GLASS_BREAK and RUNNER
    /// pending, the first call returns GLASS_BREAK and the second returns RUNNER and clears
    /// m_ShowPopup. Returns LAST_EVENT when nothing is pending.
    /// </summary>
    public bigEvent GetNextPopup()
    {
        bigEvent result = bigEvent.LAST_EVENT;

        if (!m_ShowPopup)
        {
            return(result);
        }

        bool more = false;
        for (bigEvent iter = bigEvent.FIRST_EVENT; iter < bigEvent.LAST_EVENT; iter += 1)
        {
            achievement ach = m_Dictionary[iter];
            if (ach.m_NeedToTell)
            {
                if (result == bigEvent.LAST_EVENT)
                {
                    result = iter;
                    ach.m_NeedToTell = false;
                    m_Dictionary[iter] = ach;
                }
                else
                {
                    more = true;
                }
            }
        }

        if (!more)
        {
            m_ShowPopup = false;
        }

        return(result);
    }

    public string GetCaption(bigEvent _event)
    {
        // The caption is a text key resolved through TextsFile at call time.
        return(TextsFile.GetText(m_Dictionary[_event].m_Caption));
    }

    /// <summary>
    /// Always hides the level menu and routes touches here. The list itself is built only when
    /// m_Foreground is null, meaning on the first call or after Close has destroyed it.
    /// </summary>
    public void ShowThem()
    {
        LevelSelectionManager.GetInstance().HideMenu(true, false);
        TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.ACHIEVMENTS);

        if (m_Foreground == null)
        {
            InitForeground();
            InitItems();
        }
    }

    /// <summary>
    /// Instantiates the list frame under #InfoManager and anchors its bars to screen edges through
    /// the orthographic camera, so placement follows the current screen size.
    /// </summary>
    private void InitForeground()
    {
        m_Foreground = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Game_Logic/GUI/_GUI_SHOP/AchForeground", typeof(UnityEngine.GameObject))) as UnityEngine.GameObject;
        m_Foreground.transform.parent = UnityEngine.GameObject.Find("#InfoManager").transform;
        m_Foreground.name = "AchMenu";

        m_OrhtoCam = InfoManager.GetInstance().GetOrthoCam();

        //set top and bottom positions
        UnityEngine.GameObject go;
        UnityEngine.Vector3 temp_Vector3;

        // The top bar is centred on the top edge of the screen.
        go      = m_Foreground.transform.FindChild("top").gameObject;
        temp_Vector3 = m_OrhtoCam.ScreenToWorldPoint(new UnityEngine.Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight(), 0.0f));
        go.transform.position = temp_Vector3;

        // The coin bar's centre is moved in from the top-left corner by 55% of its full size,
        // which leaves a small margin, and the bar is then hidden.
        go              = m_Foreground.transform.FindChild("top").transform.FindChild("gui_bar_coins").gameObject;
        temp_Vector3    = m_OrhtoCam.ScreenToWorldPoint(new UnityEngine.Vector3(0.0f, InfoManager.GetInstance().GetScreenHeight(), 0.0f));
        UnityEngine.Vector3 bb          = go.renderer.bounds.extents * 2.0f;
        temp_Vector3.x                 += (bb.x * 0.55f);
        temp_Vector3.y                 -= (bb.y * 0.55f);
        go.transform.position           = temp_Vector3;
        go.active                       = false;

        // The bottom group sits at the bottom centre, lowered by a quarter of the bottom panel's
        // height.
        go      = m_Foreground.transform.FindChild("down").gameObject;
        temp_Vector3 = m_OrhtoCam.ScreenToWorldPoint(new UnityEngine.Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, 0, 0.0f));
        UnityEngine.Bounds bounds = m_Foreground.transform.FindChild("down").transform.FindChild("gui_panel_bottom").renderer.bounds;
        bb          = bounds.extents * 2.0f;
        temp_Vector3.y -= (bb.y * 0.25f);
        go.transform.position = temp_Vector3;

        // The close button is scaled by 1.45 and then offset by its own half extents so that its
        // corner meets the top-left corner of the screen. UpdateGuiPos repeats this placement.
        go = m_Foreground.transform.FindChild("down").transform.FindChild("close_ach").gameObject;
        go.transform.localScale = UnityEngine.Vector3.one * 1.45f;
        go.transform.position = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(UnityEngine.Vector3.up * UnityEngine.Screen.height) + UnityEngine.Vector3.right * go.renderer.bounds.extents.x + UnityEngine.Vector3.down * go.renderer.bounds.extents.y;
        UnityEngine.Transform plate = m_Foreground.transform.FindChild("top").transform.FindChild("gui_bar_episodename");

        // The title plate copies the position of the level selection's episode-name bar, with z
        // set to -1.5 and y raised to at least 4.23.
        temp_Vector3 = UnityEngine.GameObject.Find("#LevelSelection").transform.FindChild("gui_bar_episodename(Clone)").transform.position;
        temp_Vector3.z = -1.5f;
        temp_Vector3.y = temp_Vector3.y > 4.23f ? temp_Vector3.y : 4.23f;

        plate.position = temp_Vector3;
        plate.localScale = UnityEngine.Vector3.one * 1.548f;

        // The title text is parented to the plate and placed in its local space so that it moves
        // and scales with the plate.
        UnityEngine.GameObject tempText = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.ACHIEVEMENTS), TextManager.TextSkin.F_Blue, TextManager.Align.ACenter);
        tempText.transform.parent = m_Foreground.transform.FindChild("top").transform.FindChild("gui_bar_episodename").transform;
        tempText.transform.localPosition = new UnityEngine.Vector3(-0.01f, 0.017f, 0.01f);
        tempText.transform.localScale = UnityEngine.Vector3.one * 0.19f;
    }

    /// <summary>
    /// Re-anchors the close button to the top-left screen corner using the same formula as
    /// InitForeground. It needs m_Foreground to have been built by ShowThem.
    /// </summary>
    public void UpdateGuiPos()
    {
        UnityEngine.Transform t = m_Foreground.transform.FindChild("down").transform.Find("close_ach");
        if (t) {
            t.position = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(UnityEngine.Vector3.up * UnityEngine.Screen.height) + UnityEngine.Vector3.right * t.renderer.bounds.extents.x + UnityEngine.Vector3.down * t.renderer.bounds.extents.y;
        }
    }

    /// <summary>
    /// Places the scroll layer with its top edge on the top of the screen and hides the layer's own
    /// renderer. It then lays out the rows from top to bottom, each row under the previous one.
    /// </summary>
    private void InitItems()
    {
        m_MainButtonLayer                   = m_Foreground.transform.FindChild("_DimmScreen").gameObject;
        m_MainButtonLayer.GetComponent<UnityEngine.Renderer>().enabled       = false;
        UnityEngine.Vector3 temp_Vector     = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new UnityEngine.Vector3(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight(), 0.0f));
        UnityEngine.Vector3 bb              = m_MainButtonLayer.renderer.bounds.extents * 2.0f;
        temp_Vector.y                      -= bb.y * 0.5f;
        temp_Vector.z                       = -1.0f;
        m_MainButtonLayer.transform.position= temp_Vector;

        // Both limits start at the layer's initial y; InitItem then raises the bottom limit for
        // rows past the first few.
        m_ButtonLayerTopY = temp_Vector.y;
        m_ButtonLayerBottomY = temp_Vector.y;
        m_TouchOverTime = 0.0f;

        UnityEngine.Vector3 nextPos = temp_Vector;
        nextPos.z -= 0.1f;
        // The first row position works out to 0.5 units below the top of the screen, because half
        // the layer height is added back to a y that was lowered by half the layer height.
        nextPos.y += (bb.y * 0.5f - 0.5f);

        for (bigEvent iter = bigEvent.FIRST_EVENT; iter < bigEvent.LAST_EVENT; iter += 1)
        {
            nextPos = InitItem(m_Dictionary[iter], (int)iter, nextPos);
        }
        // Adds extra scroll room beyond the last row.
        m_ButtonLayerBottomY += 1.1f;
    }

    /// <summary>
    /// Builds one row from a record and returns the position of that row, which the next call steps
    /// down from. _i is the event number, used for the row name, the scroll-limit rule and the icon
    /// lookup.
    /// </summary>
    private UnityEngine.Vector3 InitItem(achievement _item, int _i, UnityEngine.Vector3 _lastTop)
    {
        // Entries with target at or below 0 get no row, and the unchanged position means no gap is
        // left.
        if (_item.m_WinTarget <= 0)
        {
            return(_lastTop);
        }

        UnityEngine.GameObject main   = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Game_Logic/GUI/_GUI_SHOP/AchOneRow", typeof(UnityEngine.GameObject))) as UnityEngine.GameObject;
        main.name   = "AchOneRow_" + _i;
        main.transform.parent = m_MainButtonLayer.transform;

        UnityEngine.Bounds bg = main.transform.FindChild("gui_panel_achievement").renderer.bounds;
        UnityEngine.Vector3 bb = bg.extents * 2.0f;
        UnityEngine.Vector3 nextPos = _lastTop;
        // Each row sits 1.2 panel heights below the previous one.
        nextPos.y -= bb.y * 1.2f;
        nextPos.z = 2;

        // Only rows with event number above 4 extend the scroll range, so the first rows fit
        // without scrolling.
        if (_i > 4)
            m_ButtonLayerBottomY += bb.y * 1.2f;

        m_ButtonLayerMaxOversize = bb.y;

        // The panel size is converted to pixels as the screen-space distance between the world
        // origin and the size vector. For example, a panel 1200 px wide on a 960 px screen is
        // scaled by 0.8 in x, and its bounds are then re-read.
        UnityEngine.Vector3 temp2_vector    = m_OrhtoCam.WorldToScreenPoint(UnityEngine.Vector3.zero);
        UnityEngine.Vector3 toPixele        = m_OrhtoCam.WorldToScreenPoint(bb) - temp2_vector;
        if (toPixele.x > InfoManager.GetInstance().GetScreenWidth())
        {
            UnityEngine.Vector3 tempScale   = main.transform.FindChild("gui_panel_achievement").transform.localScale;
            float tempK                     = InfoManager.GetInstance().GetScreenWidth() / toPixele.x;
            tempScale.x                    *= tempK;
            main.transform.FindChild("gui_panel_achievement").transform.localScale = tempScale;

            bg = main.transform.FindChild("gui_panel_achievement").renderer.bounds;
            bb = bg.extents * 2.0f;
        }


        main.transform.position = nextPos;

        UnityEngine.Bounds tempBounds   = main.transform.FindChild("gui_frame_item").renderer.bounds;
        UnityEngine.Vector3 frBB        = tempBounds.extents * 2;

        UnityEngine.Vector3 frPos       = nextPos;
        // Aligns the left edge of the icon frame with the left edge of the panel.
        frPos.x                        -= (bb.x * 0.5f - frBB.x * 0.5f);
        float frameOffset               = 0.04f;

        float winTarget                 = _item.m_WinTarget;
        float progress                  = _item.m_Progres;

        // Each layer steps to a smaller z by frameOffset, which fixes the order in which the parts
        // stack.
        frPos.z                        -= (frameOffset);

        UnityEngine.GameObject description = TextManager.GetInstance().GetWord(TextsFile.GetText(_item.m_Caption), TextManager.TextSkin.F_Normal, TextManager.Align.ALeft);
        description.transform.parent = main.transform;
        description.transform.localScale = UnityEngine.Vector3.one * 0.3f;

        UnityEngine.Vector3 tempPos = frPos;
        tempPos.x += frBB.x * 0.65f;
        tempPos.y += bb.y * 0.28f;
        description.transform.position = tempPos;

        // The body text uses the key that follows the caption key in StringConst.STR_KEY.
        UnityEngine.GameObject text     = TextManager.GetInstance().GetWord(TextsFile.GetText(_item.m_Caption + 1), TextManager.TextSkin.F_White, TextManager.Align.ALeft);

        text.transform.parent = main.transform;
        float wrapperWidth;
        // A text object with more than 70 children is drawn smaller and wrapped to a wider share
        // of the panel width.
        if (text.transform.GetChildCount() > 70)
        {
            text.transform.localScale = UnityEngine.Vector3.one * 0.18f;
            wrapperWidth = 0.45f;
        }
        else
        {
            text.transform.localScale = UnityEngine.Vector3.one * 0.21f;
            wrapperWidth = 0.38f;
        }

        tempPos.y -= bb.y * 0.28f;
        text.transform.position = tempPos;

        TextManager.GetInstance().Wrapper(text, bb.x * wrapperWidth, TextManager.Align.ALeft, 0.9f);

        // An incomplete entry shows the locked frame, lock, progress bar, count and unchecked
        // mark. A complete entry shows its icons and the checked mark.
        if (progress < winTarget)
        {
            main.transform.FindChild("gui_frame_item").gameObject.active = false;

            //amount notification
            main.transform.FindChild("gui_frameover_amount").transform.position = frPos;

            //locked frame
            frPos.z                    -= frameOffset;
            main.transform.FindChild("gui_frame_itemlocked").transform.position = frPos;

            //lock mark
            frPos.z                    -= frameOffset * 2.0f;
            UnityEngine.Transform t     = main.transform.FindChild("gui_lock");
            t.transform.position        = frPos + new UnityEngine.Vector3(0.0f, bb.y * 0.25f, 0.0f);
            t.transform.localScale      = UnityEngine.Vector3.one * 0.8f;

            //slider background
            frPos.z                    -= frameOffset;
            UnityEngine.GameObject slider_bg = main.transform.FindChild("gui_yellowcaption").gameObject;
            UnityEngine.Vector3 sliderExtents   = slider_bg.renderer.bounds.extents;
            UnityEngine.Vector3 sliderPos       = frPos + new UnityEngine.Vector3(-sliderExtents.x, -bb.y * 0.35f, 0.0f);
            UnityEngine.Vector3 sliderScale     = slider_bg.transform.localScale;
            // The bar's x scale is multiplied by the progress fraction; for example, 25 of 100
            // gives 0.25.
            sliderScale.x *= progress / winTarget;
            slider_bg.transform.localScale = sliderScale;
            // The position starts at the frame minus the unscaled half width and adds the scaled
            // half width, so the bar's left edge stays fixed while it shrinks.
            sliderPos.x += slider_bg.renderer.bounds.extents.x;
            slider_bg.transform.position = sliderPos;

            //slider
            frPos.z -= frameOffset * 2.0f;
            main.transform.FindChild("gui_frameover_completebar").transform.position = frPos;

            frPos.z -= frameOffset * 2.0f;
            // The count label shows the whole-number progress over the target, for example
            // "25/100".
            UnityEngine.GameObject progress_achievment = TextManager.GetInstance().GetWord("" + (int)progress + "/" + winTarget, TextManager.TextSkin.F_Normal, TextManager.Align.ACenter);
            progress_achievment.transform.parent = main.transform;
            progress_achievment.transform.position = frPos + new UnityEngine.Vector3(0.0f, -bb.y * 0.15f, 0.0f);
            progress_achievment.transform.localScale = UnityEngine.Vector3.one * 0.175f;
            main.transform.FindChild("gui_checked").gameObject.active = false;
            tempBounds = main.transform.FindChild("gui_checked").renderer.bounds;
            frBB = tempBounds.extents * 2.0f;
            frPos = nextPos;
            frPos.x += bb.x * 0.5f - frBB.x * 0.9f;
            frPos.z -= frameOffset;
            main.transform.FindChild("gui_unchecked").transform.position = frPos;
        }
        else
        {
            // Progress has reached the target, so the locked parts and the progress bar are
            // hidden.
            main.transform.FindChild("gui_frameover_amount").gameObject.active = false;
            main.transform.FindChild("gui_frame_itemlocked").gameObject.active = false;
            main.transform.FindChild("gui_yellowcaption").gameObject.active = false;
            main.transform.FindChild("gui_frameover_completebar").gameObject.active = false;

            //real icon
            UnityEngine.GameObject realIcon = GetIcon((bigEvent)_i);
            realIcon.transform.parent = main.transform;
            realIcon.transform.position = frPos;
            realIcon.transform.localScale = UnityEngine.Vector3.one * 1.35f;
            realIcon.transform.rotation = new UnityEngine.Quaternion(0, 0, 0, 0);

            //real frame
            frPos.z -= frameOffset;
            main.transform.FindChild("gui_frame_item").transform.position = frPos;

            frPos.z -= frameOffset;
            UnityEngine.GameObject icon_Back = GetIcon((bigEvent)_i, false);
            icon_Back.transform.parent = main.transform;
            icon_Back.transform.position = frPos;
            icon_Back.transform.localScale = UnityEngine.Vector3.one * 1.35f;
            icon_Back.transform.rotation = new UnityEngine.Quaternion(0, 0, 0, 0);

            main.transform.FindChild("gui_unchecked").gameObject.active = false;
            frBB = main.transform.FindChild("gui_checked").renderer.bounds.extents * 2.0f;
            frPos = nextPos;
            frPos.x += bb.x * 0.5f - frBB.x * 0.9f;
            frPos.z -= frameOffset;
            main.transform.FindChild("gui_checked").transform.position = frPos;
        }

        // The coin and ball reward frames are hidden in both cases.
        main.transform.FindChild("gui_frame_coin").gameObject.active = false;
        main.transform.FindChild("gui_frame_ball").gameObject.active = false;

        return(nextPos);
    }

    /// <summary>
    /// Instantiates a ball-background prefab and points its texture offset at one cell of an atlas
    /// with 8 columns. Each event picks a row pair i and a column j; the back flag selects the
    /// upper or lower cell of that pair. Events not listed in the switch use cell 0,0, and ORACLE
    /// and BAALLLLSS share the same cell.
    /// </summary>
    public UnityEngine.GameObject GetIcon(bigEvent _event, bool back = true)
    {
        UnityEngine.GameObject go   = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Game_Logic/GUI/_GUI_SHOP/gui_shop_ball_bg", typeof(UnityEngine.GameObject))) as UnityEngine.GameObject;

        int i                       = 0;
        int j                       = 0;

        switch (_event)
        {
            case bigEvent.GLASS_BREAK:
                i = 0;
                j = 1;
                break;
            case bigEvent.WRECKING_BALL:
                i = 0;
                j = 2;
                break;
            case bigEvent.FOUL_BALL:
                i = 0;
                j = 3;
                break;
            case bigEvent.RICH_MAN:
                i = 0;
                j = 4;
                break;
            case bigEvent.ORACLE:
                i = 0;
                j = 5;
                break;
            case bigEvent.BAALLLLSS:
                i = 0;
                j = 5;
                break;
            case bigEvent.MO_DEMOLITION:
                i = 0;
                j = 6;
                break;
            case bigEvent.TRIER:
                i = 0;
                j = 7;
                break;

            case bigEvent.RUNNER:
                i = 1;
                j = 1;
                break;
            case bigEvent.COLLECTOR:
                i = 1;
                j = 2;
                break;
            case bigEvent.PERFECT_ONE:
                i = 1;
                j = 3;
                break;
            case bigEvent.ENDURANCE_BALL:
                i = 1;
                j = 4;
                break;
            case bigEvent.SECOND_CUT:
                i = 1;
                j = 5;
                break;
            case bigEvent.FIRST_ROUND:
                i = 1;
                j = 6;
                break;
            case bigEvent.THIRD_DAY:
                i = 1;
                j = 7;
                break;

            case bigEvent.BALLOON_TIME:
                i = 2;
                j = 0;
                break;
            case bigEvent.HOW_TO_PLAY:
                i = 2;
                j = 1;
                break;
            case bigEvent.CELEBRATION:
                i = 2;
                j = 2;
                break;
            case bigEvent.UNLOCKER:
                i = 2;
                j = 3;
                break;
            case bigEvent.FLY_FAST:
                i = 2;
                j = 4;
                break;
            case bigEvent.FOURTH_DIMENSION:
                i = 2;
                j = 5;
                break;
            case bigEvent.STAR_COMMAND:
                i = 2;
                j = 6;
                break;
        }

        //texture coordinates
        float x                 = j * 0.125f;
        // For example, RUNNER (i=1, j=1) gives x 0.125 and y 0.625 with back set to true, and y
        // 0.5 with back set to false.
        float y                 = 0.875f - i * 0.25f - (!back ? 0.125f : 0.0f);

        go.transform.renderer.material.mainTextureOffset = new UnityEngine.Vector2( x, y );

        go.name                 = back ? "bg" : "icon";

        return(go);
    }

    /// <summary>
    /// A touch that hits no named object (_rayName is null) starts a drag: it records the start
    /// point and time and clears the shift history. A touch on a named object disables dragging
    /// until the next touch.
    /// </summary>
    public void TouchBegin(string _rayName, UnityEngine.Vector2 _pos)
    {
        if (_rayName == null)
        {
            m_MoveBeginPosInScreen_y = _pos.y;
            m_MoveBeginPosInWorld_y = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new UnityEngine.Vector3(_pos.x, _pos.y, 0.0f)).y;
            m_TouchOverTime = UnityEngine.Time.time;
            m_ScreenShiftIsEnd = false;

            for (int i = 0; i < m_ScreenShiftArray.Length; i ++)
            {
                m_ScreenShiftArray[i] = 0;
            }
        }
        else
        {
            m_MoveBeginPosInScreen_y = -1;
        }
    }

    /// <summary>
    /// While a drag is active, moves the layer by the world-space finger movement since the last
    /// sample and keeps a running average of the shift for the glide after release.
    /// </summary>
    public void TouchMove(string _rayName, UnityEngine.Vector2 _pos)
    {
        if (m_MoveBeginPosInScreen_y > 0)
        {
            m_TouchOverTime = UnityEngine.Time.time;
            float movement;
            UnityEngine.Vector3 p = m_MainButtonLayer.transform.position;

            float futureShift = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new UnityEngine.Vector3(_pos.x, _pos.y, 0.0f)).y;

            movement = m_MoveBeginPosInWorld_y - futureShift;
            m_MoveBeginPosInWorld_y = futureShift;
            m_MoveBeginPosInScreen_y = _pos.y;
            float k = 1.0f;

            // Outside the rest limits, the layer follows the finger at 30% speed, which gives a
            // rubber-band feel.
            if ((p.y > m_ButtonLayerBottomY) || (p.y < m_ButtonLayerTopY))
            {
                k *= 0.3f;
            }

            p.y -= movement * k;


            float inertia   = 0.0f;

            // Shifts the history one slot toward the end, dropping the oldest value, and sums the
            // remaining values. For example, shifts of 0.2, 0.2, 0.1 and 0 average to 0.125.
            for (int i = m_ScreenShiftArray.Length - 1; i > 0; i--)
            {
                m_ScreenShiftArray[i] = m_ScreenShiftArray[i - 1];
                inertia += m_ScreenShiftArray[i];
            }
            m_ScreenShiftArray[0] = movement * k;

            inertia             += m_ScreenShiftArray[0];
            m_MoveInertia       = inertia / m_ScreenShiftArray.Length;

            // A hard clamp stops the layer from travelling more than one row height past either
            // limit.
            if (p.y > m_ButtonLayerBottomY + m_ButtonLayerMaxOversize)
            {
                p.y = m_ButtonLayerBottomY + m_ButtonLayerMaxOversize;
            }
            else if (p.y < m_ButtonLayerTopY - m_ButtonLayerMaxOversize)
            {
                p.y = m_ButtonLayerTopY - m_ButtonLayerMaxOversize;
            }
            m_MainButtonLayer.transform.position = p;
        }
    }

    /// <summary>
    /// Releasing on close_ach returns to the level menu. Releasing elsewhere after a drag starts
    /// the glide, and the drag state is kept so that Update goes on acting on the layer.
    /// </summary>
    public void TouchEnd(string _rayName, UnityEngine.Vector2 _pos)
    {
        if (_rayName != null)
        {
            if (_rayName.Equals("close_ach"))
            {
                InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.AchievementsReturn);
                InfoManager.GetInstance().SetVisibility(LevelSelectionManager.GetInstance().m_GUIMenu.transform, true);
                Close();
                PopupManager.playCancelSound();
                return;
            }
        }
        else if (m_MoveBeginPosInScreen_y > 0)
        {
            m_ScreenShiftIsEnd = true;
        }

        // Zero lets Update start gliding and snapping on the next frame instead of waiting 0.1 s.
        m_TouchOverTime = 0.0f;
    }

    /// <summary>
    /// Saves progress and hands control back to level selection. Unity's null check reports a
    /// destroyed object as null, so the next ShowThem builds the list again.
    /// </summary>
    private void Close()
    {
        Save();

        LevelSelectionManager.GetInstance().HideMenu(false, false);
        TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.LEVEL_SELECTION);

        m_Foreground.transform.parent = null;
        Destroy(m_Foreground);
    }

    /// <summary>
    /// Runs only while the list exists, and only once no touch event has arrived for 0.1 s.
    /// </summary>
    public void Update()
    {
        if (m_Foreground == null)
        {
            return;
        }

        if ((m_MoveBeginPosInScreen_y > 0) && (UnityEngine.Time.time > (m_TouchOverTime + 0.1f)))
        {
            //touch started more than 0.1 sec ago -> pull the screen back inside its bounds
            UnityEngine.Vector3 p = m_MainButtonLayer.transform.position;

            // Each frame the glide speed is multiplied by 0.8 and applied to the layer. It stops
            // once the speed is below 0.001, roughly 30 frames after a release at 0.125.
            if (m_ScreenShiftIsEnd)
            {
                //slow down screen shift
                m_MoveInertia *= 0.8f;
                p.y    -= m_MoveInertia;
                m_MainButtonLayer.transform.position = p;

                if (UnityEngine.Mathf.Abs(m_MoveInertia) < 0.001f)
                {
                    m_ScreenShiftIsEnd = false;
                }
            }

            // Past a limit, the layer moves back by up to 0.5 units per frame without
            // overshooting. For example, a layer 0.7 above the bottom limit becomes 0.2 above it,
            // then sits exactly on it.
            if (p.y > m_ButtonLayerBottomY)
            {
                p.y -= 0.5f;
                if (p.y < m_ButtonLayerBottomY)
                {
                    p.y = m_ButtonLayerBottomY;
                }
                m_MainButtonLayer.transform.position = p;
            }
            else if (p.y < m_ButtonLayerTopY)
            {
                p.y += 0.5f;
                if (p.y > m_ButtonLayerTopY)
                {
                    p.y = m_ButtonLayerTopY;
                }
                m_MainButtonLayer.transform.position = p;
            }
        }
    }

    /// <summary>
    /// Episodes hold 15 levels, so episode e covers level indices e*15 to e*15+14. Each level adds
    /// its top star score divided by 3, rounded down, so a score of 3 adds one and a score of 2
    /// adds none. Only the amount above the current progress is added; for example, progress 4 with
    /// 6 such levels adds 2.
    /// </summary>
    public void CheckForPerfectOneAch(int _episode)
    {
        achievement ach = m_Dictionary[bigEvent.PERFECT_ONE];
        if (ach.m_Progres < ach.m_WinTarget)
        {
            int perfectLevels = 0;
            for (int i = _episode * 15; i < (_episode + 1) * 15; i ++)
            {
                perfectLevels += InfoManager.GetInstance().GetTopStarScore(i) / 3;
            }

            if (perfectLevels > ach.m_Progres)
            {
                int add = perfectLevels - (int)ach.m_Progres;
                AddPoints( bigEvent.PERFECT_ONE, add, false);
            }
        }
    }

    /// <summary>
    /// Counts the levels of the episode that have any stars and offers that count as a new maximum
    /// to the achievement for that episode. Episode 0 also feeds HOW_TO_PLAY, whose target of 3
    /// completes at three levels; episodes above 3 update none of these.
    /// </summary>
    public void CheckLevelsProgress(int _episode)
    {
        int all_levels_passed = 0;
        for (int i = _episode * 15; i < (_episode + 1) * 15; i ++)
        {
            all_levels_passed += (InfoManager.GetInstance().GetTopStarScore(i) > 0) ? 1 : 0;
        }

        switch (_episode)
        {
            case 0:
                AddPoints(bigEvent.FIRST_ROUND, all_levels_passed, true);
                AddPoints(bigEvent.HOW_TO_PLAY, all_levels_passed, true);
                break;
            case 1:
                AddPoints(bigEvent.SECOND_CUT, all_levels_passed, true);
                break;
            case 2:
                AddPoints(bigEvent.THIRD_DAY, all_levels_passed, true);
                break;
            case 3:
                AddPoints(bigEvent.FOURTH_DIMENSION, all_levels_passed, true);
                break;
        }

        // Then checks the ball types of the currently loaded scene. An impact ball or a puffer
        // ball completes FLY_FAST or BALLOON_TIME, each of which has a target of 1.
        int bc = InfoManager.GetInstance().GetBallCount(UnityEngine.Application.loadedLevelName, 1);

        for (int j = 0; j < bc; j ++)
        {
            InfoManager.BallType bt = InfoManager.GetInstance().GetBallType(UnityEngine.Application.loadedLevelName, j);
            if (bt == InfoManager.BallType.TYPE_ImpactBall)
            {
                AddPoints(bigEvent.FLY_FAST, 1.0f, true);
            }
            else if (bt == InfoManager.BallType.TYPE_PufferBall)
            {
                AddPoints(bigEvent.BALLOON_TIME, 1.0f, true);
            }
        }
    }
}
