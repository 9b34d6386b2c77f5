/*
 * Keeps the game's level progress and settings in one Unity component: a level table with ball
 * allowances, star and high-score records, an episode unlock bitmask, and a packed options integer
 * for music, sound and language. Init (or pLoad) builds the level table from LoadScoreTable in
 * call order, then Load lays values from PlayerPrefs over it. Gameplay code reports results
 * through SetTopStarScore, which updates the records, unlocks the next level and possibly an
 * episode, and calls Save. m_PlayerExp doubles as a change counter: Save writes per-level keys
 * only when it differs from the value at the last save, so SetTopStarScore, Reset and UnlockAll
 * bump it after changing level records. Update drives timed fireworks, a banner-hide deadline and
 * GUI re-layout when the screen size changes.
 */
using UnityEngine;

public class InfoManager : MonoBehaviour
{
    public const string APP_VERSION = "1.0.1"; 
    /// <summary>
    /// Load compares this with the stored "rms_version" key; on mismatch it calls
    /// PlayerPrefs.DeleteAll, which clears every key and not only this class's, then rewrites
    /// defaults.
    /// </summary>
    public const int RMS_VERSION = 650; // On model change this need to be incremented.. (this assure that RMS will be deleted)

    /// <summary>
    /// GetSystemTimeSec divides a tick difference by this to turn 100-nanosecond file-time ticks
    /// into seconds.
    /// </summary>
    private const float SYSTEM_TIME_TO_SECCOND = 10000000.0f; // Windows system is in <10e-7sec> *10e7=sec
    /// <summary>
    /// Offset in file-time ticks subtracted in GetSystemTimeSec, so its result counts seconds from
    /// this fixed point rather than from the file-time epoch.
    /// </summary>
    private const long SYSTEM_TIME_DEVELOP_TIME = 129828567780000000L;
    private const int BALL_ADD_TIME_DELAY = 120;
    /// <summary>
    /// IsPossibleToLoad compares a level caption with this exact text, newline included, and
    /// refuses to load that level on a match.
    /// </summary>
    private const string UNDER_CONSTR = "UNDER\nCONSTR.";

    /// <summary>
    /// Entries of a level's ball list use these values in list order; GetBallType returns
    /// TYPE_Invalid when the index runs past that list.
    /// </summary>
    public enum BallType
    {
        TYPE_Invalid = 0,
        TYPE_Normal = 1,
        TYPE_BombBall = 2,
        TYPE_MultiBall = 3,
        TYPE_BombCluster = 4,
        TYPE_AutoBall = 5,
        TYPE_Laser = 6,
        TYPE_ImpactBall = 7,
        TYPE_PufferBall = 8,
    };

    public enum LevelEpisode
    {
        EPISODE_ZURG = 0,
        EPISODE_WESTERN = 1,
        EPISODE_FAIRYTALE = 2,
        EPISODE_PREHISTORIC = 3,
    };

    public bool FISH_HEROES = true;

    private int m_PreviousLevelIndex = -1;

    /// <summary>
    /// Index of the level last passed to SetTopStarScore; it is -1 after the table is built and
    /// until a score is recorded.
    /// </summary>
    public int m_LastScoredLevel { get; private set; }
    public int m_CurrentEpisode { get; private set; }
    /// <summary>
    /// SetCurrentLevelRestarted moves this flag into m_IsPreviousLevelRestarted before overwriting
    /// it, so the pair covers the current and the previous level start.
    /// </summary>
    public bool m_IsThisLevelRestarted { get; private set; }
    public bool m_IsPreviousLevelRestarted { get; private set; }
    public bool m_IsPreviousLevelLost { get; private set; }

    //time of initialization of the level
    public float m_LevelInitTimeStamp { get; private set; }

    /// <summary>
    /// Created once by InitRandomHints; they stay null until then, and that null is what the method
    /// checks before creating them.
    /// </summary>
    public System.Collections.Generic.List<StringConst.STR_KEY> m_UsedHints;
    public System.Collections.Generic.List<StringConst.STR_KEY> m_LastTenHints;
    public System.Collections.Generic.List<bool> m_UsedAllFromCategorie;

    /// <summary>
    /// Defines every level in play order: each AddScore takes the next index from m_ScoreIndex, and
    /// an AddBalls right after it replaces that level's one-star ball list. Saved progress is keyed
    /// by level name, while captions and the unlock order follow the index, so moving an entry
    /// keeps its saved stars but changes its caption and the level it unlocks. Example: level_4_6
    /// is ScoreT(2, 4) followed by four balls, so it allows 4 balls for one star and 2 for three.
    /// </summary>
    private void LoadScoreTable()
    {
        // Resets numbering to 0; callers create fresh dictionaries first, because AddScore skips
        // names that are already present.
        m_ScoreIndex = 0;

        // A third argument of true marks a level unlocked by default, and Load and Reset fall back
        // to that flag. With no AddBalls after it, this level keeps the five Normal balls made by
        // the constructor.
        AddScore("level_connectedbuildings", new ScoreT(3, 5, true));
        AddScore("level_dominonorun", new ScoreT(1, 3));
        AddScore("level_obstacled", new ScoreT(2, 4));
        AddScore("level_2_2", new ScoreT(1, 3));
        AddScore("level_metaltutor", new ScoreT(2, 4));
        AddScore("level_glasstutor", new ScoreT(1, 3));
        AddScore("level_MB_ballinstructure", new ScoreT(3, 5));
        AddScore("level_4_4", new ScoreT(1, 3));
        AddScore("level_threerotatingmills", new ScoreT(3, 5));
        AddScore("level_4_6", new ScoreT(2, 4));
        // Replaces the four Normal balls from ScoreT(2, 4) with this exact sequence;
        // GetBallType("level_4_6", 2) then returns TYPE_Normal.
        AddBalls(BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_Normal, BallType.TYPE_ImpactBall);
        AddScore("level_4_7", new ScoreT(3, 5));
        AddBalls(BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall);
        AddScore("level_12bombintroduction", new ScoreT(1, 3));
        AddScore("level_TB_star5", new ScoreT(2, 4));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_2_4_metal", new ScoreT(1, 3));
        AddScore("level_baserotatorEasy", new ScoreT(3, 5));
        AddBalls(BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall);
        AddScore("level_barrelroll", new ScoreT(2, 4, true));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_ww_2", new ScoreT(3, 5));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_bombipact", new ScoreT(2, 4));
        AddBalls(BallType.TYPE_ImpactBall, BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_0_ballshowcase_2_wooden", new ScoreT(3, 5));
        AddBalls(BallType.TYPE_PufferBall, BallType.TYPE_PufferBall, BallType.TYPE_PufferBall, BallType.TYPE_PufferBall, BallType.TYPE_PufferBall);
        AddScore("level_0_ballshowcase_1", new ScoreT(1, 3));
        AddBalls(BallType.TYPE_PufferBall, BallType.TYPE_PufferBall, BallType.TYPE_PufferBall);
        AddScore("level_glasspuff", new ScoreT(4, 8));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_PufferBall, BallType.TYPE_Normal, BallType.TYPE_PufferBall, BallType.TYPE_Normal, BallType.TYPE_PufferBall);
        AddScore("level_nb_13_glassbridge", new ScoreT(1, 3));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_nb_8_circling", new ScoreT(2, 4));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_nb_26_wood", new ScoreT(1, 3));
        AddBalls(BallType.TYPE_PufferBall, BallType.TYPE_Normal, BallType.TYPE_PufferBall);
        AddScore("level_4_2", new ScoreT(3, 5));
        AddBalls(BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall);
        AddScore("level_3_7", new ScoreT(1, 3));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_1_1", new ScoreT(1, 3));
        AddBalls(BallType.TYPE_PufferBall, BallType.TYPE_PufferBall, BallType.TYPE_PufferBall);
        AddScore("level_4_10", new ScoreT(2, 4));
        AddBalls(BallType.TYPE_ImpactBall, BallType.TYPE_PufferBall, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_5_2", new ScoreT(2, 4));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_Normal);
        AddScore("level_safeclock", new ScoreT(2, 4));
        AddBalls(BallType.TYPE_ImpactBall, BallType.TYPE_PufferBall, BallType.TYPE_Normal, BallType.TYPE_Normal);

        AddScore("level_ft_1", new ScoreT(2, 4, true));
        AddScore("level_ft_2", new ScoreT(2, 4));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_PufferBall, BallType.TYPE_Normal, BallType.TYPE_PufferBall);
        AddScore("level_reflectivecastle", new ScoreT(1, 3));
        AddScore("level_easyafterpeak", new ScoreT(2, 4));
        AddScore("level_ft_3", new ScoreT(2, 4));
        AddBalls(BallType.TYPE_PufferBall, BallType.TYPE_PufferBall, BallType.TYPE_PufferBall, BallType.TYPE_PufferBall);
        AddScore("level_ft_5", new ScoreT(2, 4));
        AddBalls(BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_mill", new ScoreT(3, 5));
        AddBalls(BallType.TYPE_PufferBall, BallType.TYPE_PufferBall, BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_ft_4", new ScoreT(2, 4));
        AddBalls(BallType.TYPE_BombBall, BallType.TYPE_BombBall, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_bombbrotatingbuildings", new ScoreT(1, 3));
        AddBalls(BallType.TYPE_BombBall, BallType.TYPE_BombBall, BallType.TYPE_BombBall);
        AddScore("level_ft_6", new ScoreT(1, 3));
        AddBalls(BallType.TYPE_BombBall, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_villageimpactcage", new ScoreT(3, 5));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall);
        AddScore("level_ft_7", new ScoreT(1, 3));
        AddBalls(BallType.TYPE_BombBall, BallType.TYPE_BombBall, BallType.TYPE_BombBall);
        AddScore("level_buttonintro", new ScoreT(1, 3));
        AddScore("level_canonbomb", new ScoreT(2, 4));
        AddBalls(BallType.TYPE_BombBall, BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);

        AddScore("level_car_button", new ScoreT(2, 4));
        AddScore("level_j_1", new ScoreT(1, 3, true));
        AddBalls(BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall, BallType.TYPE_ImpactBall);
        AddScore("level_glass_puzzle", new ScoreT(2, 4));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_PufferBall, BallType.TYPE_Normal, BallType.TYPE_PufferBall);
        AddScore("level_j_2", new ScoreT(3, 5));
        AddBalls(BallType.TYPE_BombBall, BallType.TYPE_PufferBall, BallType.TYPE_BombBall, BallType.TYPE_PufferBall, BallType.TYPE_BombBall);
        AddScore("level_j_3", new ScoreT(2, 4));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_ImpactBall, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_j_4", new ScoreT(1, 3));
        AddBalls(BallType.TYPE_PufferBall, BallType.TYPE_PufferBall, BallType.TYPE_PufferBall);
        AddScore("level_cannon", new ScoreT(3, 5));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_ImpactBall, BallType.TYPE_Normal, BallType.TYPE_ImpactBall, BallType.TYPE_Normal);
        AddScore("level_button_machine_rocket", new ScoreT(2, 4));
        AddBalls(BallType.TYPE_PufferBall, BallType.TYPE_Normal, BallType.TYPE_PufferBall, BallType.TYPE_Normal);
        AddScore("level_piperain", new ScoreT(1, 3));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_nb_27_starpipe", new ScoreT(1, 3));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_3_1", new ScoreT(1, 3));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_button_bombcircling", new ScoreT(1, 3));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_rocket_metal_TB", new ScoreT(2, 4));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_BombBall, BallType.TYPE_Normal, BallType.TYPE_BombBall);
        AddScore("level_pipetripod", new ScoreT(3, 5));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_BombBall, BallType.TYPE_Normal, BallType.TYPE_Normal, BallType.TYPE_Normal);
        AddScore("level_nb_17_pipes", new ScoreT(2, 4));
        AddBalls(BallType.TYPE_Normal, BallType.TYPE_PufferBall, BallType.TYPE_Normal, BallType.TYPE_PufferBall);
        AddScore("level_deadlypipes", new ScoreT(1, 3));
        AddBalls(BallType.TYPE_PufferBall, BallType.TYPE_Normal, BallType.TYPE_PufferBall);
    }

    // Searches for root transforms (with no parent)
    public Transform GetRootTransform(string name, Transform root = null)
    {
        // With root null it looks only at parentless objects among those FindObjectsOfType returns
        // and ignores their children. With a root it searches depth first: each child's name is
        // checked before recursing into that child, so the first match in pre-order wins and root
        // itself is never compared. Returns null when nothing matches.
        if (root == null)
        {
            foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
            {
                if (go.transform.parent == null)
                {
                    if (go.name == name)
                    {
                        return go.transform;
                    }
                    
                }
                
            }
        }
        else
        {
            Transform t = null;

            for (int i = 0; i < root.childCount; i++)
            {
                if (root.GetChild(i).name == name)
                {
                    return root.GetChild(i);
                }
                else
                {
                    t = GetRootTransform(name, root.GetChild(i));

                    if (t != null)
                    {
                        return t;
                    }
                }
            }
        }

        return null;
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public void SetCurrentEpisode(int no)
    {
        m_CurrentEpisode = no;
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public void SetLayer(Transform what, int layer)
    {
        // Recurses into every descendant before setting this object, so the whole hierarchy under
        // what ends on the same layer; what must not be null.
        for (int i = 0; i < what.childCount; i++)
        {
            SetLayer(what.GetChild(i), layer);
        }

        what.gameObject.layer = layer;
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public void SetVisibility(Transform what, bool state)
    {
        if (what == null)
        {
            return;
        }

        // Each descendant is switched individually, children before the parent; a null what
        // returns at once.
        for (int i = 0; i < what.childCount; i++)
        {
            SetVisibility(what.GetChild(i), state);
        }

        what.gameObject.active = state;
    }

    public void SetTintColor(Transform what, Vector4 color)
    {
        if (what == null)
        {
            return;
        }

        // Walks the whole subtree and skips objects without a renderer. Reading renderer.material
        // gives each renderer its own material instance in Unity, so the tint does not spread to
        // other objects sharing the original material.
        for (int i = 0; i < what.childCount; i++)
        {
            SetTintColor(what.GetChild(i), color);
        }

        if (what.renderer != null)
        {
            what.renderer.material.SetColor("_TintColor", color);
        }
    }

    void AddScore(string name)
    {
    }

    /// <summary>
    /// Per-level record held by value in m_ScoreList. Because it is a struct, every change is made
    /// on a copy and written back with m_ScoreList[name] = copy, as AddBalls, Unlock and Save do.
    /// </summary>
    struct ScoreT
    {
        /// <summary>
        /// Ball allowance for three stars; GetBallCount with 3 stars returns it, and IsUnlocked
        /// reports a level with 0 here as locked.
        /// </summary>
        public int m_3StarsBalls;
        public int m_TopStarScore;
        public int m_Index;
        public bool m_IsUnlocked;
        public bool m_DeafultUnlocked;
        /// <summary>
        /// High score, stored in bits 4 and up of the packed saved value.
        /// </summary>
        public int m_HighScoore;
        /// <summary>
        /// The packed value last read from or written to PlayerPrefs; Save compares against it so
        /// it writes only the levels that changed.
        /// </summary>
        public int m_SavedValue;
        public System.Collections.Generic.List<BallType> m_Balls;

        /// <summary>
        /// oneStarBalls becomes the number of Normal entries in m_Balls, whose length is the
        /// one-star ball allowance until AddBalls replaces it. Example: ScoreT(3, 5, true) gives 3
        /// three-star balls, five Normal balls and a level that starts unlocked.
        /// </summary>
        public ScoreT(int threeStarBalls, int oneStarBalls, bool unlockDeafult = false)
        {
            m_3StarsBalls = threeStarBalls;
            m_TopStarScore = 0;
            m_Index = 0;
            m_IsUnlocked = unlockDeafult;
            m_DeafultUnlocked = unlockDeafult;
            m_HighScoore = 0;
            m_Balls = new System.Collections.Generic.List<BallType>();
            for (int i = 0; i < oneStarBalls; ++i)
            {
                m_Balls.Add(BallType.TYPE_Normal);
            }
            m_SavedValue = 0;
        }
    }

    /// <summary>
    /// Registers a level in both maps, name to record and index to name. A duplicate name is only
    /// logged; m_ScoreIndex and m_lastAddName keep their values, so indices stay contiguous and an
    /// AddBalls that follows still targets the previous level.
    /// </summary>
    void AddScore(string _name, ScoreT _score)
    {
        if (m_ScoreList.ContainsKey(_name))
        {
            UnityEngine.Debug.Log("Level[" + _name + "] already exist! Can not duplicate!)");
            return;
        }
        
        // Setting m_Index on the local copy before storing it is what ties the record to its
        // position in the table.
        _score.m_Index = m_ScoreIndex;

        m_ScoreList[_name] = _score;
        m_HashList[m_ScoreIndex] = _name;
        m_lastAddName = _name;
        ++m_ScoreIndex;
    }

    /// <summary>
    /// Applies to the most recent successful AddScore and does nothing before the first one. The
    /// balls are copied into a new List, and the record is read, changed and stored back because
    /// ScoreT is a value type.
    /// </summary>
    void AddBalls(params BallType[] balls)
    {
        if (m_lastAddName != null && m_ScoreList.ContainsKey(m_lastAddName))
        {
            System.Collections.Generic.List<BallType> ballsClass = new System.Collections.Generic.List<BallType>();
            int i = 0;
            for (i = 0; i < balls.Length; ++i)
            {
                ballsClass.Add(balls[i]);
            }

            ScoreT score = m_ScoreList[m_lastAddName];
            score.m_Balls = ballsClass;
            m_ScoreList[m_lastAddName] = score;
        }
    }

    private string m_lastAddName = null;

    public bool WouldLevelImplode()
    {
        return true;
    }

    public void SetPreviousLevelIndex(int index)
    {
        m_PreviousLevelIndex = index;
    }

    public int GetPreviousLevelIndex()
    {
        return m_PreviousLevelIndex;
    }

    /// <summary>
    /// Level-name text keys are laid out consecutively from LEVELN_NAME_0, so index 3 reads key
    /// LEVELN_NAME_0 + 3. The lazy Init only makes sure the tables exist; the index is not checked
    /// against them.
    /// </summary>
    public string GetLevelCaption(int index)
    {
        if (m_HashList == null)
            Init();

        return TextsFile.GetText((StringConst.STR_KEY)((int)StringConst.STR_KEY.LEVELN_NAME_0 + index));
    }

    public int GetLevelIndex(string name)
    {
        // Returns -1 for a name that is not in the table.
        if (m_ScoreList == null)
            Init();

        if (!m_ScoreList.ContainsKey(name))
        {
            return -1;
        }

        return m_ScoreList[name].m_Index;
    }

    public string GetLevelName(int index)
    {
        // Unknown indices fall back to level 0's name instead of null, so GetTopStarScore,
        // Unlock(int) and GetBallCount(int, …) act on level 0 for an out-of-range id. With an
        // empty table the fallback has no key 0 to read.
        if (m_HashList == null)
            Init();

        if (m_HashList.ContainsKey(index))
        {
            return m_HashList[index];
        }

        return m_HashList[0];
    }

    public int GetLevelsCount()
    {
        // Has no lazy Init, so m_HashList must already exist when this is called.
        return m_HashList.Count;
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public static InfoManager GetInstance()
    {
        // Creates the manager object on first use. Init runs here only when the static unlock flag
        // is true; it starts false, so otherwise the tables come from an explicit Init or pLoad or
        // from the lazy checks in the level getters. DontDestroyOnLoad is applied by the first
        // Init or by pLoad.
        if (m_Singleton == null)
        {
            m_GameObject = new GameObject("#InfoManager");
            m_Singleton = m_GameObject.AddComponent<InfoManager>();
            if (unlock)
                m_Singleton.Init();
        }

        return m_Singleton;
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public bool IsUnlocked(int id)
    {
        if (m_ScoreList == null)
            Init();

        // The id is checked against m_HashList before GetLevelName is called, so an out-of-range
        // id returns false here instead of falling back to level 0.
        if (!m_HashList.ContainsKey(id))
        {
            return false;
        }

        string name = GetLevelName(id);
        if (name == null)
        {
            return false;
        }

        var lvl = m_ScoreList[name];

        // A level with no three-star ball allowance reports locked whatever its saved flag says.
        if (lvl.m_3StarsBalls == 0)
        {
            return false;
        }
        return m_ScoreList[name].m_IsUnlocked;
    }


    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public bool Unlock(int id)
    {

        // Goes through GetLevelName, so an out-of-range id unlocks level 0.
        return Unlock(GetLevelName(id));
    }

    public bool Unlock(string levelName)
    {

        // Returns true only when the level changes from locked to unlocked. The change stays in
        // memory until a Save that takes the full path, which happens only after m_PlayerExp has
        // changed.
        if (levelName == null)
            return false;

        ScoreT score;

        m_ScoreList.TryGetValue(levelName, out score);

        if (score.m_IsUnlocked)
            return false;

        score.m_IsUnlocked = true;

        m_ScoreList[levelName] = score;

        return true;
    }
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public int GetTopStarScore(int id)
    {
        // Top stars come from a 3-bit saved field, so values from 0 to 7 can appear;
        // QickCountAllStar caps them at 3.
        if (m_ScoreList == null)
            Init();

        string name = GetLevelName(id);
        if (name == null)
        {
            return 0;
        }

        return m_ScoreList[name].m_TopStarScore;
    }

    /* Gets id level highest accessible level */
    public int GetHighestPlayedLevelId()
    {
        // Walks indices from 0 and stops at the first locked level, returning the index before it.
        // Example: levels 0 to 4 unlocked and 5 locked gives 4; level 0 locked gives -1; all
        // unlocked gives Count - 1. Unlocked levels after a locked gap are not counted.
        int i = 0;
        for (; i < m_HashList.Count; ++i)
        {
            if (m_ScoreList[m_HashList[i]].m_IsUnlocked)
                continue;
            else
                return i - 1;
        }

        return i - 1;

    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public bool IsPossibleToLoad(int levelId)
    {
        // levelId is one-based here: levelId 5 checks the caption at index 4. On a match an OK
        // popup is shown and the load is refused.
        if (GetLevelCaption(levelId - 1) == UNDER_CONSTR)
        {
            PopupManager.GetInstance().CreateOkPopup(StringConst.STR_KEY.UNDER_CONSTRUCTION, string.Empty);

            return false;
        }

        return true;
    }

    /// <summary>
    /// Forwards to the achievements component, so Init or pLoad must already have created
    /// m_Achievements.
    /// </summary>
    public bool AddAchievementValue(Achievments.bigEvent achie, float _value, bool _overideOnlyIfMore = false)
    {
        return m_Achievements.AddPoints(achie, _value, _overideOnlyIfMore);
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public Achievments GetAchievmentsManager()
    {
        return m_Achievements;
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public void InitRandomHints()
    {
        // Runs once: later calls return because m_UsedHints is already set. m_UsedAllFromCategorie
        // gets one false per hint state from THREE_STARS up to, but not including, RANDOM, so it
        // is indexed by those states.
        if (m_UsedHints != null)
            return;

        m_UsedHints = new System.Collections.Generic.List<StringConst.STR_KEY>();

        m_LastTenHints = new System.Collections.Generic.List<StringConst.STR_KEY>();

        m_UsedAllFromCategorie = new System.Collections.Generic.List<bool>();

        for (RewardAnimation.hintState state = RewardAnimation.hintState.THREE_STARS; state < RewardAnimation.hintState.RANDOM; ++state)
        {
            m_UsedAllFromCategorie.Add(false);
        }
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public void SetLevelInitTimeStamp()
    {
        // Time.time is scaled game time since start-up, so a level's elapsed time is Time.time
        // minus this stamp.
        m_LevelInitTimeStamp = Time.time;
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public enum ButtonType
    {
        MenuOptions,
        OptionsSFXON,
        OptionsSFXOFF,
        OptionsMusicON,
        OptionsMusicOFF,
        OptionsReset,
        OptionsUnlock,
        OptionsLanguageEnglish,
        OptionsLanguageDeutsch,
        OptionsLanguageEspanol,
        OptionsLanguageFrancais,
        OptionsLanguageItaliano,
        OptionsLanguageDutch,
        OptionsLanguageRusskij,
        OptionsLanguageJapanese,
        OptionsLanguageChinese,
        OptionsReturn,

        MenuAchievements,
        AchievementsReturn,

        MenuEpisode,
        MenuSplashButton,
        EpisodeLevel,
        EpisodeReturn,

        CreditsAndPrivacy,
        MenuMoreCytera,

        InGameRetry,
        TutorialDismiss,
        InGameMenu,

        AfterGameMenu,
        AfterGameRetry,
        AfterGameNextStage,
        AfterGameSkipStage,

        TermsOfUse,
        PrivacyPolicies,

        Episode1Locked,
        Episode2Locked,
        Episode3Locked,
        Episode4Locked,
        EpisodeCommingSoon,
        CyteraVisitUs,
        CyteraCustomerSupport,
    };

    public static int m_GoToEpisodeSelect = -1;

    /// <summary>
    /// Indexed by (int)ButtonType: the 41 captions follow the enum's 41 entries in the same order,
    /// so adding or moving a ButtonType needs the same change here.
    /// </summary>
    private string[] m_ButtonTypeCaption = new string[]
    {
        "Menu Options",
        "Options SFX ON",
        "Options SFX OFF",
        "Options Music ON",
        "Options Music OFF",
        "Options Reset",
        "Options Unlock",
        "Options Language English",
        "Options Language German",
        "Options Language Spanish",
        "Options Language French",
        "Options Language Italian",
        "Options Language Nederlands",
        "Options Language Russian",
        "Options Language Japanese",
        "Options Language Chinese",
        "Options Return",

        "Menu Achievements",
        "Achievements Return",

        "Menu Episode",
        "Menu Splash Button",
        "Episode Level",
        "Episode Return",

        "Credits and Privacy",
        "Menu More Cytera",

        "In Game Retry",
        "Tutorial Dismiss",
        "In Game Menu",

        "After Game Menu",
        "After Game Retry",
        "After Game Next Stage",
        "After Game Skip Stage",

        "Terms of Use",
        "Privacy Policies",

        "Episode 1 Locked",
        "Episode 2 Locked",
        "Episode 3 Locked",
        "Episode 4 Locked",
        "Episode Comming Soon",
        "Cytera Visit Us link",
        "Cytera Customer Support link",
    };

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public void ButtonPressed(ButtonType which)
    {
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    private void InitDefaultValues(bool _resetOpt)
    {
        // Resets the progress fields: only episode 0 stays unlocked (bit 0 of the mask), and
        // experience and its last-saved copy go to 0. With _resetOpt true it also turns music and
        // sound on and picks the language from the device; with false it keeps the stored options.
        m_UnlockedEpisode = 1;

        m_PlayerExp = 0;
        m_LastSavedExp = 0.0f;

        TextsFile.lang el = TextsFile.lang.EN;

        if (_resetOpt)
        {
            // 0x03 sets the MUSIC (bit 0) and SOUNDS (bit 1) fields to 1 and leaves LANGUAGE at 0
            // until the SetOption call below writes it.
            m_Options = 0x03;

            SfxManager.GetInstance().m_MusicOnOff = 1;
            SfxManager.GetInstance().m_SoundOnOff = 1;

            // Appending an empty string turns the SystemLanguage enum into its name for the string
            // switch; a language not listed keeps English.
            switch (Application.systemLanguage + "")
            {
                case "English":
                    el = TextsFile.lang.EN;
                    break;
                case "German":
                    el = TextsFile.lang.DE;
                    break;
                case "Spanish":
                    el = TextsFile.lang.ES;
                    break;
                case "French":
                    el = TextsFile.lang.FR;
                    break;
                case "Italian":
                    el = TextsFile.lang.IT;
                    break;
                case "Dutch":
                    el = TextsFile.lang.NL;
                    break;
                case "Russian":
                    el = TextsFile.lang.RU;
                    break;
                case "Japanese":
                    el = TextsFile.lang.JP;
                    break;
                case "Chinese":
                    el = TextsFile.lang.CN;
                    break;
                case "ChineseSimplified":
                    el = TextsFile.lang.CN;
                    break;
                case "ChineseTraditional":
                    el = TextsFile.lang.CN;
                    break;
            }
        }
        else
        {
            // Reads the current language, so the SetOption below writes the same value back and
            // does not reload texts.
            el = (TextsFile.lang)GetOptionValue(InfoManager.OptionsMenu.LANGUAGE);
        }

        this.SetOption(OptionsMenu.LANGUAGE, (int)el);
        // Save runs only on a full reset. When Load triggers this during Init, m_Achievements does
        // not exist yet, which Save checks for, and with experience and last-saved experience both
        // 0 it takes the short path.
        if (_resetOpt)
            Save();
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public enum OptionsMenu
    {
        MUSIC = 0,
        SOUNDS = 1,
        LANGUAGE = 2,
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public void SetOption(OptionsMenu _type, int _value)
    {
        // _value is shifted into place without masking, so it must fit its field: 0 or 1 for MUSIC
        // and SOUNDS, 0 to 15 for LANGUAGE. The shift equals the enum value, which is the lowest
        // bit of each mask.
        int prevValue = GetOptionValue(_type);
        // Clears the field's bits first. Example: m_Options 0x03 and LANGUAGE set to 2 gives 0x03
        // & ~0x3C = 0x03, then 0x03 | (2 << 2) = 0x0B.
        int newValue = m_Options & (~GetOptionMask(_type));

        m_Options = newValue | (_value << ((int)_type));

        switch (_type)
        {
            case OptionsMenu.MUSIC:
                SfxManager.GetInstance().m_MusicOnOff = _value;
                // Only a real on/off change touches the theme; setting the same value again
                // neither stops nor restarts it.
                if (_value == 0 && prevValue == 1)
                {
                    SfxManager.GetInstance().StopTheme();
                }
                else if (_value == 1 && prevValue == 0)
                {
                    SfxManager.GetInstance().PlayTheme(-1);
                }
                break;
            case OptionsMenu.SOUNDS:
                SfxManager.GetInstance().m_SoundOnOff = _value;
                break;
            case OptionsMenu.LANGUAGE:
                // Texts are reloaded only when the language really changes.
                if (_value != prevValue)
                {
                    TextsFile.GetInstance().Init(true);
                }
                break;
        }
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public int GetOptionValue(OptionsMenu _type)
    {
        // Example: with m_Options 0x0B, LANGUAGE gives (0x0B & 0x3C) >> 2 = 2 and SOUNDS gives
        // (0x0B & 0x02) >> 1 = 1.
        return (m_Options & GetOptionMask(_type)) >> ((int)_type);
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    private int GetOptionMask(OptionsMenu _type)
    {
        // Bit layout of m_Options: MUSIC bit 0, SOUNDS bit 1, LANGUAGE bits 2 to 5. Any other
        // value gets mask 0, so GetOptionValue returns 0 and SetOption only ORs the value in.
        switch (_type)
        {
            case OptionsMenu.MUSIC:
                return 0x01;
            case OptionsMenu.SOUNDS:
                return 0x02;
            case OptionsMenu.LANGUAGE:
                return 0x3C;
        }

        return 0;
    }
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------

    private float m_PlayerExp;
    /// <summary>
    /// Packed options, saved under the "opts" key and read and written through the mask helpers.
    /// </summary>
    private int m_Options;
    /// <summary>
    /// Next index AddScore will assign; after LoadScoreTable it equals the number of levels.
    /// </summary>
    private int m_ScoreIndex;
    /// <summary>
    /// Bitmask of unlocked episodes, bit n for episode n, saved under the "episode" key.
    /// </summary>
    private int m_UnlockedEpisode;

    /// <summary>
    /// A full Save sets this to the highest index whose top star score is above 0; Load does not
    /// restore it.
    /// </summary>
    public int m_HighestPlayedLevel;

    /// <summary>
    /// Value of m_PlayerExp at the last full save or load; when the two are equal, Save skips the
    /// per-level writes.
    /// </summary>
    private float m_LastSavedExp;

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    // Unity methods
    private static InfoManager m_Singleton;
    private static GameObject m_GameObject;

    /// <summary>
    /// Read only in GetInstance; while false, GetInstance leaves initialization to the caller.
    /// </summary>
    private static bool unlock = false;

    /// <summary>
    /// Time scale captured by Init; it is 0.65 when Time.timeScale was 0.1 or less at that moment,
    /// such as while paused.
    /// </summary>
    public float m_InGameTimeScale { get; private set; }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public void Init()
    {
		// Some steps run on every call: orientation, statistics, time scale, screen size, restart
		// flags and the GUI camera. The level table, saved data, achievements and frame settings
		// are set up only on the first call, detected by m_ScoreList being null. Episodes 0 to 3
		// are unlocked in memory on every call.
		m_Orientation = Screen.orientation;

        StatisticsManager.GetInstance().Init();

        if (Time.timeScale > 0.1f)
        {
            m_InGameTimeScale = Time.timeScale;
        }
        else
        {
            UnityEngine.Debug.Log(" time scale setting error at: " + Time.time);
            m_InGameTimeScale = 0.65f;
        }

        m_ScreenWidth = GetScreenWidth();
        m_ScreenHeight = GetScreenHeight();

        m_IsThisLevelRestarted = false;
        m_IsPreviousLevelRestarted = false;

        // The camera tagged GUI_Camera becomes the ortho camera that fireworks placement uses;
        // without one, m_Camera keeps its previous value.
        GameObject guiCam = GameObject.FindGameObjectWithTag("GUI_Camera");
        if (guiCam)
        {
            this.NewOrthoCam(guiCam.camera);
        }

        if (m_ScoreList == null)
        {
            m_LastScoredLevel = -1;

            m_HashList = new System.Collections.Generic.Dictionary<int, string>();
            m_ScoreList = new System.Collections.Generic.Dictionary<string, ScoreT>();
            // The table must be built before Load, which iterates m_HashList and lays saved state
            // over the table's defaults.
            LoadScoreTable();

            Load();

            // Made a child of this object so it shares the DontDestroyOnLoad below.
            m_Achievements = new GameObject("#AchievementManager").AddComponent<Achievments>();

            m_Achievements.transform.parent = gameObject.transform;

            m_Achievements.Init();

            InitRandomHints();

            m_CurrentEpisode = 0;

            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 60;

            DontDestroyOnLoad(gameObject);
            // Runs Update's checks once at once instead of waiting for the next frame.
            this.Update();
        }

        // These bits are set in memory on every call and reach PlayerPrefs with the next Save.
        UnlockEpisode(0);
        UnlockEpisode(1);
        UnlockEpisode(2);
        UnlockEpisode(3);
    }

    private bool m_AdVisible = false;

    public void SetAdVisible()
    {
        m_AdVisible = true;
    }

    public bool IsAdVisible()
    {
        return m_AdVisible;
    }

    /// <summary>
    /// Deadline in Time.time for clearing m_AdVisible; -1 means none is pending. Update clears the
    /// flag and the deadline once it passes.
    /// </summary>
    float m_HideBannerTime = -1;
    public void HideBannerInTime(float delay)
    {
        m_HideBannerTime = UnityEngine.Time.time + delay;
    }
    
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    private float FIREWORKS_DELTA_TIME = 0.06f;

    private float FIREWORKS_DELTA_TIME_RANDOM = 0.2f;

    public InfoManager() : base() { }
    private float m_NextFireworkTimeStamp;
    /// <summary>
    /// INVALID means no fireworks: Update deploys only while the type is something else, and
    /// FireworksEffect(FireworksType.INVALID) stops them.
    /// </summary>
    private FireworksType m_FireworkType = FireworksType.INVALID;
    private GameObject[] m_FireworksTemplate = null;

    public enum FireworksType
    {
        REWARD = 0,
        EPISODE_FINISHED,

        INVALID,
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public float GetScreenWidth()
    {

        return Screen.width;
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public float GetScreenHeight()
    {
        return Screen.height;
    }

    /// <summary>
    /// Last seen screen size; Update compares it each frame and calls UpdateGuiPos when it changes.
    /// </summary>
    float m_ScreenWidth = 0;
    float m_ScreenHeight = 0;

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public void SplashScreenHasCome()
    {
        m_SplashScreenHasCome = true;
    }
    public bool m_SplashScreenHasCome { get; private set; } 

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public int BALLS_REFILL_MAX = 20;
    public int BALLS_TRADE_DEAFULT = 10;
    public int COINS_TO_BALL_DEAFULT = 100;
    public int COINS_TRADE_DEAFULT = 500;

    public int EPISODE2_UNLOCK_PRICE = 250;

    private ScreenOrientation m_Orientation;

    private void FireworksDeploy()
    {
        // Spawns one of the four loaded templates at random on the GUI layer. With w =
        // orthographicSize * aspect, REWARD fireworks get x in [-w, 0] and other types x in [-w,
        // w]; y lies in [0, orthographicSize]. Example: size 5 and aspect 1.5 give w = 7.5, so a
        // REWARD firework lands between x -7.5 and 0. Needs m_Camera set and the templates loaded
        // by FireworksEffect.
        GameObject go = (GameObject)GameObject.Instantiate(m_FireworksTemplate[Random.Range(0, m_FireworksTemplate.Length)]);
        go.layer = LayerMask.NameToLayer("GUI");
        go.transform.position = new Vector3(
            (m_FireworkType != FireworksType.REWARD ? Random.value * 2 : Random.value) * GetOrthoCam().orthographicSize * GetOrthoCam().aspect - GetOrthoCam().orthographicSize * GetOrthoCam().aspect,
            Random.value * GetOrthoCam().orthographicSize,
            5.89f);


    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    private void Update()
    {
        if (m_FireworkType != FireworksType.INVALID && Time.time > m_NextFireworkTimeStamp)
        {
            FireworksDeploy();
            // Example for the next delay: REWARD waits 0.06 to 0.26 seconds after each firework,
            // EPISODE_FINISHED 0.03 to 0.13 seconds.
            m_NextFireworkTimeStamp = Time.time + (FIREWORKS_DELTA_TIME + Random.Range(0.0f, FIREWORKS_DELTA_TIME_RANDOM)) * (m_FireworkType != FireworksType.REWARD ? 0.5f : 1);
        }

        // -1 is the no-deadline value, set back here once the banner is marked hidden.
        if (m_HideBannerTime != -1 && Time.time > m_HideBannerTime)
        {
            m_HideBannerTime = -1;
            m_AdVisible = false;
        }

        // Screen sizes are compared as floats each frame, and only a change triggers a relayout.
        if (m_ScreenWidth != GetScreenWidth() ||
            m_ScreenHeight != GetScreenHeight())
        {
            m_ScreenWidth = GetScreenWidth();
            m_ScreenHeight = GetScreenHeight();

            UpdateGuiPos();
        }


    }

    public void UpdateGuiPos()
    {
        // Passes the layout update only to the managers of the current touch environment; other
        // environments are left as they are.
        switch (TouchManager.GetInstance().m_Environment)
        {
            case TouchManager.Environment.ACHIEVMENTS:
                {
                    m_Achievements.UpdateGuiPos();

                    break;
                }
            case TouchManager.Environment.POPUP:
                {
                    PopupManager.GetInstance().UpdateGuiPos();

                    break;
                }
            case TouchManager.Environment.INGAME:
                {
                    ActionGUIManager.GetInstance().UpdateGuiPos();
                    ScoreManager.GetInstance().UpdateGuiPos();
                    GUI_BallCounter.GetInstance().UpdateGuiPos();
                    GUI_AlienManager.GetInstance().UpdateGuiPos();
                    TextManager.GetInstance().UpdateGuiPos();

                    break;
                }
            case TouchManager.Environment.LEVEL_SELECTION:
                {
                    LevelSelectionManager.GetInstance().UpdateGuiPos();

                    break;
                }
        }

        
    }

    Camera m_Camera;
    
    public Camera GetOrthoCam()
    {
        return m_Camera;
    }

    public void NewOrthoCam(Camera cam)
    {
        m_Camera = cam;

        // The loading screen is told only when it already exists and cam is not null; a null cam
        // is still stored.
        if (LoadingScreenManager.HasInstance() && cam != null)
            LoadingScreenManager.GetInstance().OrthoCamChanged(cam.gameObject);
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------

    public int GetBallCount(int id, int stars)
    {

        // 1 star returns the length of the ball list and 3 stars the three-star allowance; any
        // other star count returns 0. Example: level_4_6 gives 4 for one star and 2 for three. An
        // out-of-range id reads level 0 through GetLevelName.
        switch (stars) {
            case 1:
                {
                    var curLevel = m_ScoreList[GetLevelName(id)];
                return curLevel.m_Balls.Count;
                }
            case 3:
                {
                    var curLevel = m_ScoreList[GetLevelName(id)];
                    return curLevel.m_3StarsBalls;
                }


            default:
                return 0;
        }

    }
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------

    public int GetBallCount(string levelName, int stars)
    {
        // An unknown name falls back to the first level instead of failing the dictionary lookup.
        if (!m_ScoreList.ContainsKey(levelName))
            levelName = GetLevelName(0);

        switch (stars)
        {
            case 1:
                {
                    var curLevel = m_ScoreList[levelName];
                    return curLevel.m_Balls.Count;
                }
            case 3:
                {
                    var curLevel = m_ScoreList[levelName];
                    return curLevel.m_3StarsBalls;

                }

            default:
                return 0;
        }
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public BallType GetBallType(string levelName, int index)
    {
        // An unknown name reads the first level. TYPE_Invalid comes back once index reaches the
        // list length, for example index 4 on level_4_6's four-entry list.
        if (!m_ScoreList.ContainsKey(levelName))
            levelName = m_HashList[0];

        ScoreT level = m_ScoreList[levelName];

        if (level.m_Balls.Count <= index)
        {
            return BallType.TYPE_Invalid;
        }

        return m_ScoreList[levelName].m_Balls[index];
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public float GetPlayerExp()
    {
        return m_PlayerExp;
    }

    public int ShotOneBall()
    {
        return 1;
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------

    public double GetSystemTimeSec()
    {
        // ToFileTime gives 100-nanosecond ticks in UTC; subtracting the fixed offset and dividing
        // by 10,000,000 yields seconds as a double, so fractions are kept.
        return ((System.DateTime.Now.ToFileTime() - SYSTEM_TIME_DEVELOP_TIME) / (double)SYSTEM_TIME_TO_SECCOND);
    }

    public void UnlockEpisodeWithPopup(int id, float delay)
    {
        UnlockEpisode(id);
    }

    /// <summary>
    /// if == -1 => unlocking by popup is disabled
    /// </summary>
    public int CheckIfUnlockEpisode(int allstars, float delay)
    {
        // The branches try episodes 1, 2 and 3 in turn, and the first one that meets its star
        // threshold while still locked wins, so at most one episode unlocks per call and its id is
        // returned; -1 means none. Since Init sets episodes 0 to 3, this returns -1 after Init
        // unless Reset has cleared the mask since then.
        if (allstars >= LevelSelectionManager.STARS_TO_UNLOCK_EPISODE_2 && !InfoManager.GetInstance().IsEpisodeUnlocked(1))
        {
            if (delay == -1)
                UnlockEpisode(1);
            else
                UnlockEpisodeWithPopup(1, delay);

            return 1;
        }
        else if (allstars >= LevelSelectionManager.STARS_TO_UNLOCK_EPISODE_3 && !InfoManager.GetInstance().IsEpisodeUnlocked(2))
        {
            if (delay == -1)
                UnlockEpisode(2);
            else
                UnlockEpisodeWithPopup(2, delay);

            return 2;
        }
        else if (allstars >= LevelSelectionManager.STARS_TO_UNLOCK_EPISODE_4 && !InfoManager.GetInstance().IsEpisodeUnlocked(3))
        {
            if (delay == -1)
                UnlockEpisode(3);
            else
                UnlockEpisodeWithPopup(3, delay);

            return 3;
        }
        return -1;
    }

    public void UnlockEpisode(int id)
    {
        // Masking with 0x1f keeps the shift between 0 and 31. Example: a mask of 1 with
        // UnlockEpisode(2) becomes 1 | 4 = 5.
        m_UnlockedEpisode |= (1 << (id & 0x1f));
    }

    public bool IsEpisodeUnlocked(int id)
    {
        // The id is not masked, so only ids 0 to 31 map to distinct bits.
        return (m_UnlockedEpisode & (1 << id)) != 0;
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public void Save()
    {
        // Version, episode mask, options and achievements are written on every call. Per-level
        // keys are written only when m_PlayerExp differs from m_LastSavedExp; otherwise the method
        // flushes and returns.
        PlayerPrefs.SetInt("rms_version", RMS_VERSION);
        PlayerPrefs.SetInt("episode", m_UnlockedEpisode);

        PlayerPrefs.SetInt("opts", m_Options);

        if (m_Achievements != null)
        {
            m_Achievements.Save();
        }


        if (m_LastSavedExp == m_PlayerExp)
        {
            PlayerPrefs.Save();
            PlayerPrefs.Save();

            Debug.Log("SHORT SAVE; exp =  " + m_PlayerExp + "; at:" + Time.time);

            return;
        }

        // Each level packs into one int: bit 0 unlocked, bits 1 to 3 top stars, bits 4 and up high
        // score. Example: unlocked, 2 stars and high score 1500 give 1 | (2 << 1) | (1500 << 4) =
        // 24005.
        for (int i = 0; i < m_HashList.Count; ++i)
        {
            string name = m_HashList[i];
            var level = m_ScoreList[name];

            int savedValue = level.m_SavedValue;

            int bNewLS = level.m_IsUnlocked ? 1 : 0;
            bNewLS |= (level.m_TopStarScore & 0x07) << 1;
            bNewLS |= (level.m_HighScoore) << 4;

            // Indices ascend, so the last level with stars sets the value.
            if (level.m_TopStarScore > 0)
            {
                m_HighestPlayedLevel = i;
            }

            level.m_SavedValue = bNewLS;
            m_ScoreList[name] = level;

            // A key is written only when its packed value differs from the cached m_SavedValue, so
            // untouched levels cost no PlayerPrefs write.
            if (bNewLS != savedValue)
            {
                PlayerPrefs.SetInt(name, bNewLS);
            }
        }
        
        // Experience is stored rounded to an int, and Load reads back that whole number.
        PlayerPrefs.SetInt("exp", Mathf.RoundToInt(m_PlayerExp));

        PlayerPrefs.Save();
        PlayerPrefs.Save();

        m_LastSavedExp = m_PlayerExp;
    }

    public void FireworksEffect(FireworksType type)
    {
        // Asking for the type already running does nothing and keeps the current timer. Templates
        // are loaded from Resources on the first call that gets past this check, even one that
        // passes INVALID, and kept for later calls.
        if (m_FireworkType == type)
            return;

        if (m_FireworksTemplate == null)
        {
            m_FireworksTemplate = new GameObject[4];

            m_FireworksTemplate[0] = (GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_FireworksBlue", typeof(GameObject));
            m_FireworksTemplate[1] = (GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_FireworksRed", typeof(GameObject));
            m_FireworksTemplate[2] = (GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_FireworksOrange", typeof(GameObject));
            m_FireworksTemplate[3] = (GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_FireworksGreen", typeof(GameObject));
        }

        m_FireworkType = type;
        // Schedules the first burst; Update schedules each one after it.
        m_NextFireworkTimeStamp = Time.time + FIREWORKS_DELTA_TIME + Random.Range(0.0f, FIREWORKS_DELTA_TIME_RANDOM);
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public void Reset()
    {
        // Restores defaults in memory without saving: the episode mask goes back to episode 0
        // only, experience to 0, and each level to its default unlock flag with no stars and no
        // high score. Options, language included, are kept.
        int oldLang = GetOptionValue(OptionsMenu.LANGUAGE);

        InitDefaultValues(false);

        for (int i = 0; i < m_HashList.Count; ++i)
        {
            ScoreT level = m_ScoreList[m_HashList[i]];
            level.m_IsUnlocked = level.m_DeafultUnlocked;
            level.m_TopStarScore = 0;
            level.m_HighScoore = 0;
            m_ScoreList[m_HashList[i]] = level;
        }

        // Experience becomes 1 while m_LastSavedExp is 0, so the next Save takes the full path and
        // writes every level whose packed value changed.
        m_PlayerExp += 1.0f;

        if (oldLang != GetOptionValue(OptionsMenu.LANGUAGE))
        {
            TextsFile.GetInstance().Init(true);
        }
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public void UnlockAll()
    {
        // Sets every level's unlock flag, unlocks episodes 1 to 3, and bumps experience so the
        // Save that follows writes the levels instead of taking the short path.
        for (int i = 0; i < m_HashList.Count; ++i)
        {
            ScoreT level = m_ScoreList[m_HashList[i]];
            level.m_IsUnlocked = true;
            m_ScoreList[m_HashList[i]] = level;
        }

        UnlockEpisode(1);
        UnlockEpisode(2);
        UnlockEpisode(3);


        m_PlayerExp += 1.0f;
        Save();
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    private void Load()
    {
        // GetInt returns 0 for a missing key, so a first run also mismatches RMS_VERSION and goes
        // through the wipe-and-defaults path.
        int rmsVersion = PlayerPrefs.GetInt("rms_version");
        if (rmsVersion != RMS_VERSION)
        {
            PlayerPrefs.DeleteAll();
            InitDefaultValues(true);
            Debug.Log(" DELETE RMS TO VER: " + RMS_VERSION);
            return;
        }

        // These load as stored; the music and sound bits are then copied to SfxManager.
        m_UnlockedEpisode = PlayerPrefs.GetInt("episode");

        m_Options = PlayerPrefs.GetInt("opts");

        SfxManager.GetInstance().m_MusicOnOff = GetOptionValue(OptionsMenu.MUSIC);
        SfxManager.GetInstance().m_SoundOnOff = GetOptionValue(OptionsMenu.SOUNDS);

        int curStars = 0;

        m_PlayerExp = PlayerPrefs.GetInt("exp");
        // Saved experience of 0 or less means no level data is read, and every level keeps its
        // table defaults.
        if (m_PlayerExp <= 0)
        {
            return;
        }

        int savedValue = 0;

        for (int i = 0; i < m_HashList.Count; ++i)
        {
            string name = m_HashList[i];

            savedValue = PlayerPrefs.GetInt(name);
             

            // A packed value of 0 (locked, no stars, no score) or a missing key leaves the table
            // defaults in place.
            if (savedValue <= 0)
                continue;

            ScoreT level = m_ScoreList[name];

            level.m_SavedValue = savedValue;


            // A level unlocked by default stays unlocked even when its saved bit is 0. Decoding
            // reverses Save: 24005 gives unlocked, (24005 >> 1) & 7 = 2 stars, and 24005 >> 4 =
            // 1500.
            level.m_IsUnlocked = (savedValue & 0x01) == 0x01 || level.m_DeafultUnlocked;

            savedValue >>= 1;

            level.m_TopStarScore = savedValue & 0x07;
            curStars += level.m_TopStarScore;

            savedValue >>= 3;
            level.m_HighScoore = savedValue;
            m_ScoreList[name] = level;
        }

        // Marks the loaded state as saved, so a Save before any change takes the short path.
        m_LastSavedExp = m_PlayerExp;
    }

    private void OnApplicationFocus(bool state)
    {
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    private void OnApplicationQuit()
    {
        // Goes through the normal Save, so if experience has not changed only the short path runs
        // on quit.
        Save();
    }
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public void pLoad()
    {
        // Rebuilds the level table and reloads PlayerPrefs on every call, replacing in-memory
        // progress that was not saved, and creates a new achievements child each time. Unlike Init
        // it does not set the time scale, camera, hints or episode unlocks.
        m_ScreenWidth = GetScreenWidth();
        m_ScreenHeight = GetScreenHeight();

        m_LastScoredLevel = -1;

        m_HashList = new System.Collections.Generic.Dictionary<int, string>();
        m_ScoreList = new System.Collections.Generic.Dictionary<string, ScoreT>();
        LoadScoreTable();

        Load();

        m_Achievements = new GameObject("#AchievementManager").AddComponent<Achievments>();

        m_Achievements.transform.parent = gameObject.transform;

        m_Achievements.Init();

        m_CurrentEpisode = 0;

        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        DontDestroyOnLoad(gameObject);
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------

    public int GetHighScore(string _levelName)
    {
        // Unknown names give 0.
        if (m_ScoreList.ContainsKey(_levelName))
        {
            return m_ScoreList[_levelName].m_HighScoore;
        }
        return 0;
    }

    private System.Collections.Generic.Dictionary<string, ScoreT> m_ScoreList;
    private System.Collections.Generic.Dictionary<int, string> m_HashList;
    private Achievments m_Achievements;


    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public void SetCurrentLevelRestarted(bool isRestart)
    {
        // Call once per level start: the old current flag becomes the previous one before the new
        // value is stored.
        m_IsPreviousLevelRestarted = m_IsThisLevelRestarted;
        m_IsThisLevelRestarted = isRestart;
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public void SetCurrentLevelFailed(bool failed)
    {
        // Writes the previous-level-lost flag directly; there is no separate current flag for it.
        m_IsPreviousLevelLost = failed;
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public int SetTopStarScore(string _levelName, int _scoore, int _aliens)
    {
        ScoreT level;
        m_ScoreList.TryGetValue(_levelName, out level);

        // The maximum score is the worth of all aliens, plus BALLS_COST for each ball in the
        // one-star allowance beyond the three-star one, plus a flat 15000. Example: level_4_6 has
        // 4 and 2, so max = aliens * ALIEN_COST + 2 * BALLS_COST + 15000. A score above that
        // raises the maximum to the score, which then earns three stars.
        int maxScore = _aliens * ScoreManager.ALIEN_COST;
        maxScore += (GetBallCount(_levelName, 1) - level.m_3StarsBalls) * ScoreManager.BALLS_COST;
        maxScore += 15000;

        if (_scoore > maxScore)
        {
            maxScore = _scoore;
        }

        int stars = GetEarnedStars(_scoore, maxScore, _aliens);
        bool newTopStar = false;
        bool newPerfect = false;

        // Stars only ever go up, and newPerfect is set only when the level newly reaches three or
        // more.
        if (level.m_TopStarScore < stars)
        {
            level.m_TopStarScore = stars;
            newTopStar = true;

            if (stars >= 3)
                newPerfect = true;
        }

        // Level completed
        if (level.m_HighScoore == 0 && m_IsThisLevelRestarted == false)
        {
            m_Achievements.AddPoints(Achievments.bigEvent.ORACLE, 1, false);
        }

        // OldHiScore gets 0 and the gain on a new record, or the standing record and a zero or
        // negative difference otherwise.
        if (level.m_HighScoore < _scoore)
        {
            ScoreManager.GetInstance().OldHiScore(0, _scoore - level.m_HighScoore);
            level.m_HighScoore = _scoore;
        }
        else
        {
            ScoreManager.GetInstance().OldHiScore(level.m_HighScoore, _scoore - level.m_HighScoore);
        }

        // The changed copy must be stored back before m_LastScoredLevel reads the dictionary and
        // before Save packs the record.
        m_ScoreList[_levelName] = level;

        m_LastScoredLevel = m_ScoreList[_levelName].m_Index;

        m_Achievements.CheckLevelsProgress(m_CurrentEpisode);

        // Next level by index; the last level in the table unlocks nothing.
        int nextLevel = (GetLevelIndex(_levelName) + 1);
        if (nextLevel < GetLevelsCount())
        {
            Unlock(nextLevel);
        }

        if (newTopStar)
        {
            // A delay of -1 unlocks the episode at once, without a popup.
            CheckIfUnlockEpisode(QickCountAllStar(), -1);
        }

        if (newPerfect)
        {
            m_Achievements.CheckForPerfectOneAch(m_CurrentEpisode);
        }

        // Bumping experience makes the Save below take the full path.
        m_PlayerExp += 1.0f;

        Save();

        return maxScore;
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public int GetEarnedStars(int _score, int _maxScore, int _aliens)
    {
        // Thresholds are checked from the top: 3 stars at 99% of _maxScore, 2 stars at all aliens'
        // worth plus twice STARS_COST, 1 star at all aliens' worth, otherwise 0. Example: a
        // _maxScore of 20000 needs 19800 for three stars.
        if (_score >= _maxScore * 0.99f)
            return 3;
        else if (_score >= _aliens * ScoreManager.ALIEN_COST + ScoreManager.STARS_COST + ScoreManager.STARS_COST)
            return 2;
        else if (_score >= _aliens * ScoreManager.ALIEN_COST)
            return 1;
        return 0;
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public int QickCountAllStar()
    {
        // Sums top stars over indices 0 to Count - 1, capping each at 3 because the saved 3-bit
        // field can hold up to 7. Relies on the m_HashList keys being contiguous, which AddScore
        // keeps.
        int all = 0;
        for (int i = 0; i < m_ScoreList.Count; ++i)
        {
            var topStars = m_ScoreList[m_HashList[i]].m_TopStarScore;
            all += topStars <= 3 ? topStars : 3;
        }
        return all;
    }

    //------------------------------------------------------------------------------
    //------------------------------------------------------------------------------
    public void AddPlayerExp(float _add)
    {
        // Any change to experience also makes the next Save write the level records.
        m_PlayerExp += _add;
    }
}
