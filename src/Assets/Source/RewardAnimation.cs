/*
 * Runs the end-of-level reward screen. StartBuzz freezes the gameplay managers and spawns a
 * success or failure animation chosen by episode. UpdateRewardScore is called repeatedly to count
 * the shown score up to the total built by AddTargetScore, revealing stars and scaling a progress
 * bar. UpdateAlienHintAndAchievementShow is polled to spawn a delayed alien hint bubble and to
 * pull queued achievement cards, which stack upward and slide down together. Hint text comes from
 * a state derived from ScoreManager and avoids hints recorded on InfoManager. HideElements
 * deactivates what was spawned.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardAnimation : MonoBehaviour
{
    GameObject[] m_RewardCubes;
    Vector3[] m_RewardCubesPos;
    Vector3[] m_RewardCubesFinal;

    bool m_Frozen;

    /// <summary>
    /// Time.time when the last achievement card appeared; a positive value keeps the queue polled,
    /// and -1 stops polling.
    /// </summary>
    float m_AchievementShowTime;
    /// <summary>
    /// Number of cards shown so far; it multiplies the vertical spacing so each new card sits above
    /// the previous ones.
    /// </summary>
    int m_AchievmentCounter;

    /// <summary>
    /// Kept so HideElements can deactivate the bubble later.
    /// </summary>
    GameObject m_alienHintBuble;

    Transform m_SpineShadow;
    Transform m_LFootShadow;
    Transform m_RFootShadow;
    Transform m_Spine;
    Transform m_LFoot;
    Transform m_RFoot;

    bool m_BuzzStarted;
    int m_StarsCount;

    Ray m_Ray;

    string m_FinalAnimatonName;

    bool m_IsBuzzFinalVoicePlayed;
    float m_BuzzFinalAnimBeginTime;

    /// <summary>
    /// Absolute Time.time at which the hint bubble should appear; 0 or -1 means none is pending.
    /// </summary>
    float m_HintShowTime;

    /// <summary>
    /// Cards in creation order, so index 0 is the lowest one and anchors every shift step.
    /// </summary>
    List<GameObject> m_AchiementPopupList;
    /// <summary>
    /// Time of the next shift step; 0 or less disables shifting.
    /// </summary>
    float m_AchievementPopupShiftTime;
    /// <summary>
    /// Vertical distance between stacked cards, taken from the card's rendered height.
    /// </summary>
    float m_AchPopupDeltaHeight;
    /// <summary>
    /// Y the bottom card slides to during the current shift step.
    /// </summary>
    float m_AchPopupTargetY;
    /// <summary>
    /// Y of the bottom card after the latest shift; new cards use it so they land just above the
    /// shifted stack.
    /// </summary>
    float m_AchYPivot;

    int m_TargetScore;
    /// <summary>
    /// Kept as a float so the fractional 5% steps add up between calls.
    /// </summary>
    float m_CurrentScore;

    /// <summary>
    /// Stars revealed so far, 0 to 3; it selects the band that the score step and bar scale use.
    /// </summary>
    int m_RewardStars;

    /// <summary>
    /// Recreated on every UpdateRewardScore call after the old one is destroyed.
    /// </summary>
    GameObject m_ScoreText;

    /// <summary>
    /// Makes the achievement sound play only for the first card this component shows.
    /// </summary>
    bool m_IsItFirstAchSound = true;

    /// <summary>
    /// The order matters: (int)state indexes InfoManager.m_UsedAllFromCategorie. GetAlienHint never
    /// picks RANDOM as a state; it only adds RANDOM hints to the pool.
    /// </summary>
    public enum hintState
    {
        THREE_STARS,
        THREE_STARS_NO_HISCORE,
        NOT_ALL_KUBES,
        NOT_SAFE_BALLS,
        TWO_STARS,
        ONE_STAR,
        RANDOM
    }

    public void Freeze()
    {
        m_Frozen = true;
        Debug.Log(" REWARD ANIMATION FROZEN! At:" + Time.time);
    }

    /// <summary>
    /// Call before StartBuzz, which reads the count to choose the failure or success prefab and the
    /// fireworks.
    /// </summary>
    public void SetStarsCount(int stars)
    {
        m_StarsCount = stars;
    }

    void Start()
    {

    }

    /// <summary>
    /// Resets the achievement timers and counter. It also parks the pivot at a huge value so that
    /// no shift has yet limited card placement.
    /// </summary>
    public void Init()
    {
        m_AchievementPopupShiftTime = 0.0f;

        m_AchievementShowTime = 0.0f;
        m_AchievmentCounter = 0;

        // Because this is so large, the min in ShowAchievement takes the screen-based target until
        // UpdateShiftAchPopup records a real pivot.
        m_AchYPivot = 1.7014117e+38f;
    }

    public void StartBuzz()
    {
        // Freezes camera, GUI input and sling and removes unshot balls, so the level cannot go on
        // under the reward animation.
        UndeadObjects.GetInstance().SetFloorMaterial(true);

        CameraManager.GetInstance().Freeze(true);
        ActionGUIManager.GetInstance().Freeze(true);

        BallManager.GetInstance().DeleteUnShotBalls(false);

        // Fireworks only for a full three-star result.
        if (m_StarsCount == 3)
        {
            InfoManager.GetInstance().FireworksEffect(InfoManager.FireworksType.REWARD);
        }

        GameObject buzzAnimResource;

        // Zero stars loads the KO variant and any other count loads OK. Episodes 0 to 3 choose the
        // theme; any other episode value falls back to the space prefab.
        if (m_StarsCount == 0)
        {
            switch (InfoManager.GetInstance().m_CurrentEpisode)
            {
                case 0:
                    buzzAnimResource = (GameObject)Resources.Load("Prefabs/Game_Logic/_Reward/gui_rewardanim_spaceKO_A", typeof(GameObject));
                    break;
                case 1:
                    buzzAnimResource = (GameObject)Resources.Load("Prefabs/Game_Logic/_Reward/gui_rewardanim_westernKO_A", typeof(GameObject));
                    break;
                case 2:
                    buzzAnimResource = (GameObject)Resources.Load("Prefabs/Game_Logic/_Reward/gui_rewardanim_fairyKO_A", typeof(GameObject));
                    break;
                case 3:
                    buzzAnimResource = (GameObject)Resources.Load("Prefabs/Game_Logic/_Reward/gui_rewardanim_prehistoricKO_A", typeof(GameObject));
                    break;
                default:
                    buzzAnimResource = (GameObject)Resources.Load("Prefabs/Game_Logic/_Reward/gui_rewardanim_spaceKO_A", typeof(GameObject));
                    break;
            }
        }
        else
        {
            switch (InfoManager.GetInstance().m_CurrentEpisode)
            {
                case 0:
                    buzzAnimResource = (GameObject)Resources.Load("Prefabs/Game_Logic/_Reward/gui_rewardanim_spaceOK_A", typeof(GameObject));
                    break;
                case 1:
                    buzzAnimResource = (GameObject)Resources.Load("Prefabs/Game_Logic/_Reward/gui_rewardanim_westernOK_A", typeof(GameObject));
                    break;
                case 2:
                    buzzAnimResource = (GameObject)Resources.Load("Prefabs/Game_Logic/_Reward/gui_rewardanim_fairyOK_A", typeof(GameObject));
                    break;
                case 3:
                    buzzAnimResource = (GameObject)Resources.Load("Prefabs/Game_Logic/_Reward/gui_rewardanim_prehistoricOK_A", typeof(GameObject));
                    break;
                default:
                    buzzAnimResource = (GameObject)Resources.Load("Prefabs/Game_Logic/_Reward/gui_rewardanim_spaceOK_A", typeof(GameObject));
                    break;
            }
        }

        GameObject rewardAnim = (GameObject)Instantiate(buzzAnimResource);
        // HideElements later finds the animation by this exact name.
        rewardAnim.name = "gui_rewardanim";

        GameObject holder = new GameObject();
        holder.name = "rewardPapAndDeckelEnvelope";

        rewardAnim.transform.localRotation = Quaternion.AngleAxis(180.0f, Vector3.up);
        // Screen point (half width, 0, 7) is the bottom centre of the screen, 7 units in front of
        // the GUI camera.
        rewardAnim.transform.position = ActionGUIManager.GetInstance().camera.ScreenToWorldPoint(Vector3.right * InfoManager.GetInstance().GetScreenWidth() * 0.5f + Vector3.forward * 7.0f);
        SlingManager.GetInstance().Freeze();

        ActionGUIManager.GetInstance().camera.enabled = false;
        ActionGUIManager.GetInstance().camera.enabled = true;

        // Hides the in-game alien GUI while the reward animation plays.
        GUI_AlienManager.GetInstance().SetVisibility(false);

        m_BuzzStarted = true;
    }


    void Update()
    {

    }

    /// <summary>
    /// Update is empty, so a caller has to run this every frame for the hint timer and the card
    /// queue to advance.
    /// </summary>
    public void UpdateAlienHintAndAchievementShow()
    {
        // The delay counts as elapsed only when a time was set, and -1 then keeps the bubble from
        // spawning twice.
        if (m_HintShowTime > 0.0f && m_HintShowTime < Time.time)
        {
            InitAlienHint(true);
            m_HintShowTime = -1.0f;
        }

        // Init leaves the show time at 0, so the chain starts only when CheckForNextAchPopup is
        // called directly. With a show time of 0, 0 + 0.8 < Time.time holds and the first card
        // appears at once.
        if (m_AchievementShowTime > 0.0f)
        {
            CheckForNextAchPopup();
        }

        // Runs on every call but returns early until the first card has scheduled a shift.
        UpdateShiftAchPopup();
    }

    public void TouchBegin(Vector3 position)
    {
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawRay(m_Ray);
    }

    /// <summary>
    /// Turns a relative delay into an absolute time; a delay of 2 at Time.time 10 shows the bubble
    /// at 12.
    /// </summary>
    public void setHintDeltaTime(float _deltaTime)
    {
        m_HintShowTime = Time.time + _deltaTime;
    }

    /// <summary>
    /// With _bubble set, spawns a speech bubble holding a wrapped hint and returns it, or returns
    /// null when ScoreManager reports the reward moves to the next screen. Otherwise it spawns the
    /// alien figure. Both are placed by fixed offsets from the world point of the screen's
    /// bottom-right corner on the ortho camera.
    /// </summary>
    public GameObject InitAlienHint(bool _bubble)
    {
        Vector3 GUIPosition = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth(), 0, 0));

        if (_bubble)
        {
            if (ScoreManager.GetInstance().IsRewardGoToNextScreen())
            {
                return null;
            }

            GameObject bubble = (GameObject)GameObject.Instantiate((GameObject)Resources.Load("Prefabs/Game_Logic/GUI/_GUI_REWARD/alien_bubble", typeof(GameObject)));

            Vector3 bubblePos = GUIPosition;
            bubblePos.x += 7.3f;
            bubblePos.y -= 4.3f;

            bubble.transform.position = bubblePos;

            // The text goes under the bubble's first grandchild, so this depends on the prefab
            // hierarchy, and its renderer bounds set the wrap width.
            GameObject hintText = TextManager.GetInstance().GetWord(TextsFile.GetText(GetAlienHint()), TextManager.TextSkin.F_Blue, TextManager.Align.ALeft);
            hintText.transform.parent = bubble.transform.GetChild(0).transform.GetChild(0).transform;
            Debug.Log("hintText.length = " + hintText.transform.GetChildCount() + "; at:" + Time.time);
            // Text with more than 99 child objects gets a wider wrap (1.075 against 1.05 of the
            // half-width), tighter line spacing (1.3 against 1.4) and a smaller scale (0.14
            // against 0.15).
            if (hintText.transform.GetChildCount() > 99)
            {
                TextManager.GetInstance().Wrapper(hintText, hintText.transform.parent.renderer.bounds.extents.x * 1.075f, TextManager.Align.ACenter, 1.3f);
                // Each wrapped row lifts the text; 4 rows here give a local y of 0.21 + 4 * 0.0148
                // = 0.2692.
                float t = hintText.GetComponent<Boundary>().GetTextData().m_Rows * 0.0148f;

                hintText.transform.localPosition = new Vector3(0.005f, 0.21f + t, 0.01f);
                hintText.transform.localScale = Vector3.one * 0.14f;
            }
            else
            {
                TextManager.GetInstance().Wrapper(hintText, hintText.transform.parent.renderer.bounds.extents.x * 1.05f, TextManager.Align.ACenter, 1.4f);
                float t = hintText.GetComponent<Boundary>().GetTextData().m_Rows * 0.015f;

                hintText.transform.localPosition = new Vector3(0.005f, 0.22f + t, 0.01f);
                hintText.transform.localScale = Vector3.one * 0.15f;
            }

            m_alienHintBuble = bubble;

            SfxManager.GetInstance().Play(SfxManager.Sounds.TS_HintBubble_1a, 1.0f, 0.8f);

            return bubble;
        }
        else
        {
            GameObject alienHint = (GameObject)GameObject.Instantiate((GameObject)Resources.Load("Prefabs/Game_Logic/GUI/_GUI_REWARD/alien_hint", typeof(GameObject)));
            Vector3 alienPos = GUIPosition;
            alienPos.x += 6.2f;
            alienPos.y -= 2.75f;

            alienHint.transform.position = alienPos;
            return alienHint;
        }
    }

    /// <summary>
    /// Picks one hint key. It first derives a state from ScoreManager, then builds a candidate list
    /// that avoids hints already used. Every pick goes into InfoManager's last-ten list.
    /// </summary>
    StringConst.STR_KEY GetAlienHint()
    {
        float currentTime = Time.time;

        // The order of checks sets priority. Example: 3 earned stars wins outright. Otherwise 2
        // shot stars with 3 unused balls gives NOT_ALL_KUBES, and 3 shot stars with 1 unused ball
        // gives NOT_SAFE_BALLS. Anything else falls to ONE_STAR when 1 or fewer stars were earned,
        // else TWO_STARS.
        hintState state = hintState.THREE_STARS;

        if (ScoreManager.GetInstance().m_EarnedRewardStars == 3)
        {
            if (ScoreManager.GetInstance().m_HiScoreDelta < 0)
            {
                state = hintState.THREE_STARS_NO_HISCORE;
            }
            else
            {
                state = hintState.THREE_STARS;
            }
        }
        else if (ScoreManager.GetInstance().m_ShootedStars < 3 && ScoreManager.GetInstance().m_NotUsedBalls >= 2)
        {
            state = hintState.NOT_ALL_KUBES;
        }
        else if (ScoreManager.GetInstance().m_NotUsedBalls < 2 && ScoreManager.GetInstance().m_ShootedStars >= 3)
        {
            state = hintState.NOT_SAFE_BALLS;
        }
        else if (ScoreManager.GetInstance().m_EarnedRewardStars <= 1)
        {
            state = hintState.ONE_STAR;
        }
        else
        {
            state = hintState.TWO_STARS;
        }

        List<StringConst.STR_KEY> hintList = new List<StringConst.STR_KEY>();

        // True only when the pick comes from the never-used pool, so only such picks are recorded
        // in m_UsedHints.
        bool it_is_later_used = false;

        // First phase: the state's hints minus every hint ever used. When none are left, the state
        // is marked exhausted on InfoManager and stays so.
        if (!InfoManager.GetInstance().m_UsedAllFromCategorie[(int)state])
        {

            GetPossibleHints(hintList, state);

            RemoveUsed(hintList);

            if (hintList.Count == 0)
            {
                InfoManager.GetInstance().m_UsedAllFromCategorie[(int)state] = true;
            }
            else
            {
                it_is_later_used = true;
            }

        }

        // Second phase, which also runs in the same call that marks exhaustion. The pool is the
        // state's hints plus the eleven RANDOM hints, minus the last ten shown. The state's hints
        // are then appended again, so they stay available even when shown recently. Any that
        // survived the filter appear twice and are drawn twice as often.
        if (InfoManager.GetInstance().m_UsedAllFromCategorie[(int)state])
        {
            GetPossibleHints(hintList, state);
            GetPossibleHints(hintList, hintState.RANDOM);

            RemoveLastTenUsed(hintList);

            GetPossibleHints(hintList, state);
        }

        Debug.Log(" state = " + state + "; hint.count = " + hintList.Count + "; level (" + Application.loadedLevelName + ") index =" + InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName) + "; at:" + Time.time);
        // The first two levels by index exclude two specific hints. If that empties the pool, it
        // is rebuilt from state and RANDOM hints without the last-ten filter, minus those two.
        if (InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName) < 2)
        {
            RemoveHint(StringConst.STR_KEY.HINT_ONESTARS_4, hintList);
            RemoveHint(StringConst.STR_KEY.HINT_RANDOM_11, hintList);

            if (hintList.Count == 0)
            {
                GetPossibleHints(hintList, state);
                GetPossibleHints(hintList, hintState.RANDOM);

                RemoveHint(StringConst.STR_KEY.HINT_ONESTARS_4, hintList);
                RemoveHint(StringConst.STR_KEY.HINT_RANDOM_11, hintList);
            }
        }

        // The integer overload excludes its max, so every entry is equally likely, and duplicated
        // keys weigh more.
        int randomIndex = Random.Range(0, hintList.Count);
        StringConst.STR_KEY result = hintList[randomIndex];

        if (it_is_later_used)
        {
            InfoManager.GetInstance().m_UsedHints.Add(result);
        }

        // Keeps a rolling window: after the 11th add the oldest entry is dropped, leaving 10.
        InfoManager.GetInstance().m_LastTenHints.Add(result);

        if (InfoManager.GetInstance().m_LastTenHints.Count > 10)
        {
            InfoManager.GetInstance().m_LastTenHints.RemoveAt(0);
        }

        hintList.Clear();
        return result;
    }

    /// <summary>
    /// Appends without clearing, so repeated calls build up and can duplicate keys.
    /// HINT_TWO_STARS_1 belongs to three states, and RANDOM contributes 11 keys.
    /// </summary>
    void GetPossibleHints(List<StringConst.STR_KEY> _hintList, hintState _state)
    {
        switch (_state)
        {
            case hintState.THREE_STARS:
                _hintList.Add(StringConst.STR_KEY.HINT_THREE_STARS_1);
                _hintList.Add(StringConst.STR_KEY.HINT_THREE_STARS_2);
                _hintList.Add(StringConst.STR_KEY.HINT_THREE_STARS_3);
                _hintList.Add(StringConst.STR_KEY.HINT_THREE_STARS_4);
                break;
            case hintState.THREE_STARS_NO_HISCORE:
                _hintList.Add(StringConst.STR_KEY.HINT_GOING_TO_BETTER_HS);
                break;
            case hintState.NOT_SAFE_BALLS:
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_1);
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_2_S);
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_3_S);
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_4_S);
                break;
            case hintState.NOT_ALL_KUBES:
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_1);
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_5_B);
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_6_B);
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_7_B);
                break;
            case hintState.TWO_STARS:
                _hintList.Add(StringConst.STR_KEY.HINT_TWO_STARS_1);
                break;
            case hintState.ONE_STAR:
                _hintList.Add(StringConst.STR_KEY.HINT_ONESTARS_1);
                _hintList.Add(StringConst.STR_KEY.HINT_ONESTARS_2);
                _hintList.Add(StringConst.STR_KEY.HINT_ONESTARS_3);
                _hintList.Add(StringConst.STR_KEY.HINT_ONESTARS_4);
                break;
            case hintState.RANDOM:
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_1);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_2);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_3);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_4);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_5);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_6);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_7);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_8);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_9);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_10);
                _hintList.Add(StringConst.STR_KEY.HINT_RANDOM_11);
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Walks backwards so RemoveAt does not shift unvisited entries. It removes every entry that
    /// appears anywhere in InfoManager.m_UsedHints.
    /// </summary>
    void RemoveUsed(List<StringConst.STR_KEY> _hintList)
    {
        for (int i = _hintList.Count - 1; i >= 0; i--)
        {
            StringConst.STR_KEY key = _hintList[i];
            bool it_is_used = false;
            for (int j = 0; j < InfoManager.GetInstance().m_UsedHints.Count; j++)
            {
                it_is_used |= InfoManager.GetInstance().m_UsedHints[j] == key;
            }

            if (it_is_used)
            {
                _hintList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Same backward filter, checked against the rolling last-ten list.
    /// </summary>
    void RemoveLastTenUsed(List<StringConst.STR_KEY> _hintList)
    {
        for (int i = _hintList.Count - 1; i >= 0; i--)
        {
            StringConst.STR_KEY key = _hintList[i];
            bool it_is_used = false;
            for (int j = 0; j < InfoManager.GetInstance().m_LastTenHints.Count; j++)
            {
                it_is_used |= InfoManager.GetInstance().m_LastTenHints[j] == key;
            }

            if (it_is_used)
            {
                _hintList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Removes every copy of _hint, which matters because GetPossibleHints can add duplicates.
    /// </summary>
    void RemoveHint(StringConst.STR_KEY _hint, List<StringConst.STR_KEY> _hintList)
    {
        for (int i = _hintList.Count - 1; i >= 0; i--)
        {
            if (_hintList[i] == _hint)
            {
                _hintList.RemoveAt(i);
            }
        }
    }


    public void SkipAnimations()
    {

    }

    /// <summary>
    /// Builds one achievement card: it positions the card in the stack, adds the caption, the
    /// unlocked label and two icons, then registers the card for shifting and advances the counter.
    /// </summary>
    void ShowAchievement(Achievments.bigEvent _event)
    {
        GameObject achievement = (GameObject)GameObject.Instantiate((GameObject)Resources.Load("Prefabs/Game_Logic/GUI/_GUI_REWARD/gui_achievementresult", typeof(GameObject)));

        // Plays the card's show clip at 0.8 speed.
        achievement.animation["gui_captionsshow"].speed = 0.8f;

        // Anchored at the right screen edge, 61.5% of the screen height up.
        Vector3 position = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(InfoManager.GetInstance().GetScreenWidth(), InfoManager.GetInstance().GetScreenHeight() * 0.615f, 0.0f));

        position.z = -0.1f;

        if (m_IsItFirstAchSound)
        {
            SfxManager.GetInstance().Play(SfxManager.Sounds.TS_Achievement_1a, 1.0f, 0.8f);
            m_IsItFirstAchSound = false;
        }

        // The card's second child is its background; its world bounds size every local offset
        // below.
        GameObject baseAchiev = achievement.transform.GetChild(1).gameObject;
        Bounds bounds = baseAchiev.renderer.bounds;

        Vector3 halfSize = bounds.extents * 2.0f / 8.0f;

        // 7.9 * 2 / 8 = 1.975 times the extents, so the spacing is 0.9875 of the card's full
        // height and cards overlap slightly.
        m_AchPopupDeltaHeight = 7.9f * halfSize.y;

        // Example: counter 2, screen y 3, spacing 1. With the pivot still huge, oneTarget 5 wins.
        // After a shift leaves the pivot at 1, otherTarget 3 wins and the card sits on top of the
        // moved stack.
        float oneTarget = position.y + m_AchPopupDeltaHeight * m_AchievmentCounter;
        float otherTarget = m_AchYPivot + m_AchPopupDeltaHeight * m_AchievmentCounter;

        position.y = oneTarget < otherTarget ? oneTarget : otherTarget;

        achievement.transform.position = position;

        string caption = InfoManager.GetInstance().GetAchievmentsManager().GetCaption(_event);

        GameObject achCaption = TextManager.GetInstance().GetWord(caption, TextManager.TextSkin.F_Normal, TextManager.Align.ACenter);
        achCaption.transform.parent = baseAchiev.transform;

        // The position vector is reused as a local offset for each child, in multiples of
        // halfSize.
        position.x = halfSize.x * 0.4f;
        position.y = halfSize.y * 0.45f;
        position.z = 0.05f;

        // Captions with more than 13 children shrink and wrap to the card's half-width. If
        // wrapping made more than one row, the caption moves up from 0.45 to 0.55.
        if (achCaption.transform.childCount > 13)
        {
            achCaption.transform.localScale = Vector3.one * 0.16f;
            TextManager.GetInstance().Wrapper(achCaption, baseAchiev.renderer.bounds.extents.x, TextManager.Align.ACenter, 1.1f);

            if (achCaption.GetComponent<Boundary>().GetTextData().m_Rows > 1)
            {
                position.y = halfSize.y * 0.55f;
            }
        }
        else
        {
            achCaption.transform.localScale = Vector3.one * 0.19f;
        }

        achCaption.transform.localPosition = position;

        GameObject achUnloked = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.UNLOCKED_ACHIEVEMENT), TextManager.TextSkin.F_White, TextManager.Align.ACenter);
        achUnloked.transform.parent = baseAchiev.transform;

        position.x = halfSize.x * 0.4f;
        position.y = halfSize.y * 0.8f;
        position.z = 0.05f;

        // Same idea for the label: more than 12 children use the smaller 0.15 scale.
        if (achUnloked.transform.childCount > 12)
        {
            achUnloked.transform.localScale = Vector3.one * 0.15f;
        }
        else
        {
            achUnloked.transform.localScale = Vector3.one * 0.17f;
        }

        achUnloked.transform.localPosition = position;

        // The two icons share x and y but sit at z -0.01 and 0.01, so one is drawn over the other.
        GameObject icon = InfoManager.GetInstance().GetAchievmentsManager().GetIcon(_event, true);
        icon.transform.parent = baseAchiev.transform;
        icon.transform.localScale = Vector3.one * 0.62f;

        position.x = halfSize.x * 0.86f;
        position.y = halfSize.y * 0.52f;
        position.z = -0.01f;

        icon.transform.localPosition = position;
        icon.transform.rotation = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);

        GameObject icon1 = InfoManager.GetInstance().GetAchievmentsManager().GetIcon(_event, false);
        icon1.transform.parent = baseAchiev.transform;
        icon1.transform.localScale = Vector3.one * 0.6f;

        position.x = halfSize.x * 0.86f;
        position.y = halfSize.y * 0.52f;
        position.z = 0.01f;

        icon1.transform.localPosition = position;
        icon1.transform.rotation = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);


        // The first card creates the list and schedules the first shift 4.2 s later (5.0 - 0.8). A
        // MaxValue target keeps UpdateShiftAchPopup from moving anything before then.
        if (m_AchiementPopupList == null)
        {
            m_AchiementPopupList = new List<GameObject>();
            m_AchievementPopupShiftTime = Time.time + 5.0f - 0.8f;
            m_AchPopupTargetY = float.MaxValue;
        }

        float aspectRatio = InfoManager.GetInstance().GetScreenWidth() / InfoManager.GetInstance().GetScreenHeight();

        // Ratios below 1.35, such as 4:3 (1.333), get a narrower x scale so the card fits.
        if (aspectRatio < 1.35f)
        {
            achievement.transform.localScale = new Vector3(7.5f, 8.0f, 8.0f);
        }

        m_AchiementPopupList.Add(achievement);

        m_AchievementShowTime = Time.time;
        m_AchievmentCounter++;
    }

    /// <summary>
    /// Shows at most one card every 0.8 s. GetNextPopup returns LAST_EVENT when the queue is empty,
    /// and -1 then stops the polling from UpdateAlienHintAndAchievementShow.
    /// </summary>
    public void CheckForNextAchPopup()
    {
        if (m_AchievementShowTime + 0.8f < Time.time)
        {
            Achievments.bigEvent ach = InfoManager.GetInstance().GetAchievmentsManager().GetNextPopup();

            if (ach != Achievments.bigEvent.LAST_EVENT)
            {
                ShowAchievement(ach);
            }
            else
            {
                m_AchievementShowTime = -1.0f;
            }
        }
    }

    /// <summary>
    /// Every 1.3 s after the first deadline, it records the bottom card's y as the pivot and sets a
    /// target one spacing lower. On later calls all cards move down 10% of the spacing, so a step
    /// takes about ten calls. Example: spacing 1 and pivot 5 give target 4. If the bottom card
    /// passes below the target, the stack is snapped: bottom at 4, then 5, 6 and so on. The pivot
    /// then equals the target and motion stops until the next deadline.
    /// </summary>
    private void UpdateShiftAchPopup()
    {
        if (m_AchievementPopupShiftTime <= 0.0f)
        {
            return;
        }

        if (m_AchievementPopupShiftTime < Time.time)
        {
            m_AchievementPopupShiftTime = Time.time + 1.3f;
            m_AchYPivot = m_AchiementPopupList[0].transform.position.y;
            m_AchPopupTargetY = m_AchYPivot - m_AchPopupDeltaHeight;
        }

        if (m_AchYPivot > m_AchPopupTargetY)
        {
            for (int i = 0; i < m_AchiementPopupList.Count; i++)
            {
                Vector3 achPos = m_AchiementPopupList[i].transform.position;
                achPos.y -= m_AchPopupDeltaHeight * 0.1f;
                m_AchiementPopupList[i].transform.position = achPos;
            }

            Vector3 firstCard = m_AchiementPopupList[0].transform.position;

            if (firstCard.y < m_AchPopupTargetY)
            { 
                float y = m_AchPopupTargetY;

                for (int i = 0; i < m_AchiementPopupList.Count; i++)
                {
                    Vector3 achPos = m_AchiementPopupList[i].transform.position;
                    achPos.y = y;
                    m_AchiementPopupList[i].transform.position = achPos;

                    y += m_AchPopupDeltaHeight;
                }
            }

            m_AchYPivot = m_AchiementPopupList[0].transform.position.y;
        }
    }

    /// <summary>
    /// Adds to the total that UpdateRewardScore counts up to.
    /// </summary>
    public void AddTargetScore(int _score)
    {
        m_TargetScore += _score;
    }

    /// <summary>
    /// Advances the counter one step per call and returns true once it reaches m_TargetScore. The
    /// bands are one star at aliens * ALIEN_COST, two stars at that plus 2 * STARS_COST, and three
    /// stars at 99% of _maxScore. Each step is 5% of the current band, so a band takes about 20
    /// calls.
    /// </summary>
    public bool UpdateRewardScore(Transform _shield, int _maxScore)
    {
        bool complete = false;

        GameObject.Destroy(m_ScoreText);
        int aliens = AlienManager.GetInstance().GetSumOfAliens();

        float oneStarScore = aliens * ScoreManager.ALIEN_COST;
        float twoStarsScore = aliens * ScoreManager.ALIEN_COST + ScoreManager.STARS_COST + ScoreManager.STARS_COST;
        float threeStarsScore = _maxScore * 0.99f;

        float scale1 = 0.0f;

        // Each band fills a third of the bar. Example: oneStarScore 1000 and current 500 give 500
        // / 3000 = 0.167. In band 1 with twoStarsScore 1500 and current 1250, it gives 0.333 + 250
        // / 1500 = 0.5.
        switch (m_RewardStars)
        {
            case 0:
                m_CurrentScore += oneStarScore * 0.05f;
                scale1 = m_CurrentScore / (oneStarScore * 3.0f);
                break;
            case 1:
                m_CurrentScore += (twoStarsScore - oneStarScore) * 0.05f;
                scale1 = 0.33333334f + (m_CurrentScore - oneStarScore) / ((twoStarsScore - oneStarScore) * 3.0f);
                break;
            case 2:
                m_CurrentScore += (threeStarsScore - twoStarsScore) * 0.05f;
                scale1 = 0.6666667f + (m_CurrentScore - twoStarsScore) / ((threeStarsScore - twoStarsScore) * 3.0f);
                break;
            case 3:
                m_CurrentScore += (threeStarsScore - twoStarsScore) * 0.05f;
                scale1 = 1.0f;
                break;
        }

        // Clamps so the counter never shows more than the target.
        if (m_CurrentScore >= m_TargetScore)
        {
            m_CurrentScore = m_TargetScore;
            complete = true;
        }

        m_ScoreText = TextManager.GetInstance().GetNumber((int)m_CurrentScore, TextManager.TextSkin.F_Large, 5);
        m_ScoreText.transform.parent = _shield;
        m_ScoreText.transform.localPosition = new Vector3(0.1f, 0.14f, 0.01f);
        m_ScoreText.transform.localScale = Vector3.one * 0.065f;


        // At most one star is revealed per call. The new star is shown with a poing effect, the
        // counter gets an extra step, and the band changes from the next call on.
        if (InfoManager.GetInstance().GetEarnedStars((int)m_CurrentScore, _maxScore, aliens) > m_RewardStars)
        {
            m_RewardStars++;

            switch (m_RewardStars)
            {
                case 0:
                    m_CurrentScore += oneStarScore * 0.05f;
                    break;
                case 1:
                    InfoManager.GetInstance().SetVisibility(_shield.FindChild("Star_A").transform, true);
                    GUI_Effects.AddPoingEfect(_shield.FindChild("Star_A").transform, 0.73f, 1.0f);
                    m_CurrentScore += (twoStarsScore - oneStarScore) * 0.05f;
                    break;
                case 2:
                    InfoManager.GetInstance().SetVisibility(_shield.FindChild("Star_B").transform, true);
                    GUI_Effects.AddPoingEfect(_shield.FindChild("Star_B").transform, 0.73f, 1.0f);
                    m_CurrentScore += (threeStarsScore - twoStarsScore) * 0.05f;
                    break;
                case 3:
                    InfoManager.GetInstance().SetVisibility(_shield.FindChild("Star_C").transform, true);
                    GUI_Effects.AddPoingEfect(_shield.FindChild("Star_C").transform, 0.73f, 1.0f);
                    m_CurrentScore += (threeStarsScore - twoStarsScore) * 0.05f;
                    break;
            }

            // The second Play argument rises by 0.119377 per star: 1.0597, 1.1791 and 1.2984 for
            // stars 1 to 3.
            SfxManager.GetInstance().Play(SfxManager.Sounds.TS_StarRewards_1a, 0.9403115f + m_RewardStars * 0.0596885f * 2.0f, 0.8f);
        }

        // Depends on the shield prefab holding bar/progressbar; the x scale is the fill.
        _shield.FindChild("bar").transform.FindChild("progressbar").transform.localScale = new Vector3(scale1, 1.0f, 1.0f);

        return complete;
    }

    /// <summary>
    /// Deactivates the hint bubble, every achievement card and the reward animation, found by the
    /// name StartBuzz gave it. The bool test on the bubble also treats a destroyed object as
    /// absent.
    /// </summary>
    public void HideElements()
    {
        if (m_alienHintBuble)
            GUI_Effects.ActiveTransform(m_alienHintBuble.transform, false);

        if (m_AchiementPopupList != null)
        {
            for (int i = 0; i < m_AchiementPopupList.Count; i++)
            {
                GUI_Effects.ActiveTransform(m_AchiementPopupList[i].transform, false);
            }
        }

        if (GameObject.Find("gui_rewardanim") != null)
        {
            GUI_Effects.ActiveTransform(GameObject.Find("gui_rewardanim").transform, false);
        }
    }


}
