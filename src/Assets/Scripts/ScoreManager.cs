/*
 * Tracks the player's score during a level and runs the end-of-level reward or fail sequence.
 * AddScore multiplies amounts by per-category costs, counts the items and feeds a scale counter.
 * Each frame, Update floats and fades score popups, steps the reward state machine once it has
 * started, and counts the on-screen score toward its target while pulsing its size. FinishLevel
 * starts the sequence by moving m_RewardState from NOT_STARTED to CLEAR_GUI, and UpdateReward then
 * advances it on timers and touch-environment checks until END_UPDATE or CLICK_GOTONEXTSCREEN.
 * Init must run before the first Update, because Update reads the popup list that Init creates.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour {
    /// <summary>
    /// Points per counted item. AddScore multiplies its amount by these, and the reward tally
    /// multiplies the final counts by them again, one bar at a time.
    /// </summary>
    public const int BLOCK_COST = 25;
    public const int ALIEN_COST = 500;
    public const int STARS_COST = 5000;
    public const int BALLS_COST = 2500;
    
    /// <summary>
    /// Seconds that CLEAR_GUI waits after FinishLevel. It is 0.15 on a fail; otherwise it is
    /// whatever GUI_BallCounter returns for its leftover-ball popup.
    /// </summary>
    private float m_BeginDelay;

    /// <summary>
    /// Lazily created by GetInstance together with its host GameObject.
    /// </summary>
    private static ScoreManager m_Singleton;
    private static GameObject m_GameObject;

    /// <summary>
    /// m_Score is the authoritative score. m_MaxScore is what SetTopStarScore returns in
    /// CountRewards, and it is passed to the reward animation on every tally frame.
    /// </summary>
    private int m_Score;
    private int m_MaxScore;

    /// <summary>
    /// These count AddScore calls per category, not units of amount, and each is multiplied by its
    /// cost during the tally.
    /// </summary>
    private int m_Blocks;
    private int m_Aliens;
    /// <summary>
    /// Incremented by BallWasShooted. GetNotUsedBalls subtracts it from the level's ball count.
    /// </summary>
    private int m_ShootedBalls;
   
    /// <summary>
    /// Capped at 3 by AddScore, because the result screen has only three slots.
    /// </summary>
    public int m_ShootedStars;
    /// <summary>
    /// Filled by CountRewards from GetNotUsedBalls and shown on the balls bar.
    /// </summary>
    public int m_NotUsedBalls  ;
    public int m_EarnedRewardStars;
    /// <summary>
    /// m_LevelHiscore and m_HiScoreDelta are set by OldHiScore and zeroed by Init. A zero
    /// m_LevelHiscore makes ShowNewHiScore show the new-hi-score label.
    /// </summary>
    public int m_LevelHiscore;
    public int m_HiScoreDelta;
    /// <summary>
    /// Reported to the MO_DEMOLITION achievement and reset by BallWasShooted, and reported once
    /// more by InitRes for the last ball.
    /// </summary>
    public int m_DestroyedBlocksByOneBall;

    /// <summary>
    /// Selects which cost multiplier and counter AddScore applies. NONE adds the amount as given.
    /// </summary>
    public enum counter
    {
        NONE = 0,
        ALIEN = 1,
        BALLS = 2,
        STARS = 3,
        BLOCK = 4
    }

    // List of popups
    private struct PopupScore
    {
        /// <summary>
        /// Stamps Time.time so Update can compute each popup's age for fading and removal.
        /// </summary>
        public PopupScore(GameObject score,int amount)
        {
            m_StartTimeStamp = Time.time;
            m_Text = score;
            m_Amount = amount;
        }

        public GameObject m_Text;
        public float m_StartTimeStamp;
        public int m_Amount;
    }
    
    /// <summary>
    /// Live score popups. AddPopup appends to it and Update removes entries older than one second.
    /// </summary>
    private System.Collections.Generic.List<PopupScore> m_PopupScore;

    // Rewardanimation
    private bool m_LevelFailed ;
    /// <summary>
    /// Steps of the end sequence. Declaration order is not transition order: UpdateReward runs
    /// CLEAR_GUI, INIT_RES, CALLCULATE_AND_SAVE_DATA, CLEAR_SCENE and BEGIN_SHIELD. On a fail it
    /// then jumps to END_UPDATE; otherwise it continues through BEGIN_BUZZ_CUBES, UPDATE,
    /// CAST_ALIEN, SHOW_POPUP, SHOW_ACHIEVEMENTS and END_UPDATE. CLICK_GOTONEXTSCREEN is set only
    /// through EndRewardGoToNextScreen.
    /// </summary>
    private enum RewardState
    {
        NOT_STARTED = 0,

        CLEAR_GUI,
        INIT_RES,
        CALLCULATE_AND_SAVE_DATA,
        CLEAR_SCENE,
        BEGIN_SHIELD,
        BEGIN_BUZZ_CUBES,
        UPDATE,
        CAST_ALIEN,
        SHOW_ACHIEVEMENTS,
        SHOW_POPUP,
        END_UPDATE,
        CLICK_GOTONEXTSCREEN
    }
    private RewardState         m_RewardState;
    /// <summary>
    /// The tally bar currently counting up. UpdateReward visits them in the order ALIENS, BALLS,
    /// STARS, BLOCKS.
    /// </summary>
    private enum ScoreUpdate
    {
        BLOCKS = 0,
        ALIENS,
        STARS,
        BALLS
    }
    /// <summary>
    /// Meaningful only during RewardState.UPDATE; BEGIN_BUZZ_CUBES sets it to ALIENS.
    /// </summary>
    private ScoreUpdate         m_ScoreUpdateState;
    /// <summary>
    /// While true, AddScore ignores every call. CountRewards sets it just before saving the score,
    /// and Init clears it.
    /// </summary>
    private bool m_LevelEndStopScoreCount = false;
    /// <summary>
    /// Created by InitRes only for a won level; ShowNewHiScore checks it for null.
    /// </summary>
    public GameObject m_ResultScreen; 
    /// <summary>
    /// Parent transform of the result bars, stars and hi-score label; InitRes finds it inside
    /// m_ResultScreen.
    /// </summary>
    private Transform m_BackTable;
    /// <summary>
    /// Instantiated by FinishLevel on success. InitRes takes its RewardAnimation component into
    /// m_RewardAnimaClass.
    /// </summary>
    private GameObject m_RewardAnimation;
    private RewardAnimation m_RewardAnimaClass;
    /// <summary>
    /// On a failed level FinishLevel instantiates the same prefab here instead, and StartAnimation
    /// and TouchBegin use its component directly.
    /// </summary>
    private GameObject m_FailAnimation;
    private GameObject m_FailScreen;
    private GameObject m_NotificationCaption;
    /// <summary>
    /// One-shot flag, so CAST_ALIEN enables the result buttons only once until Init resets it.
    /// </summary>
    private bool m_show_buttons = true;
    private GameObject m_HintAlien;
    /// <summary>
    /// Time of the last state change. CLEAR_GUI and SHOW_ACHIEVEMENTS measure their delays from it;
    /// Init sets -1 and TouchBegin sets 0.
    /// </summary>
    private float m_RewardNextAnimTime;
    /// <summary>
    /// Set by ShowNewEpisodePopupAfterAnimationDone and consumed by SHOW_POPUP; TouchBegin also
    /// reads it to skip animations.
    /// </summary>
    private bool m_ShowNewEpisodePopup = false;
    /// <summary>
    /// Set by CountRewards when an achievement popup is pending. SHOW_ACHIEVEMENTS clears it after
    /// triggering that popup.
    /// </summary>
    private bool m_UnlockedAchievementPopup = false;

    // INGAME GUI
    private int m_CurrentScore = -1;
    /// <summary>
    /// m_CurrentScore is the displayed value and counts toward m_TargetScore. Starting at -1 forces
    /// a first draw: UpdateIngameScore raises it to 379, clamps it to the target 0 and shows
    /// "00000".
    /// </summary>
    private int m_TargetScore = 0;
    private GameObject m_ScoreText;
    private GameObject m_ScoreTitle;
    private GameObject m_HiScoreTitle;
    private GameObject m_HiscoreText;
    /// <summary>
    /// 1.75 on screens under 288000 pixels, else 1. It shifts the score and hi-score positions.
    /// </summary>
    private float m_ScoreScale = 1.0f;
    /// <summary>
    /// Size multiplier for the score text. m_AproxMaxScale caps it and creeps upward while the cap
    /// is hit.
    /// </summary>
    private float m_AproxScale = 1.0f;
    private float m_AproxMaxScale = 1.75f;
    /// <summary>
    /// m_TargetScaleCounter collects points from AddScore and decays every frame;
    /// m_CurentScaleCounter chases it and drives m_AproxScale.
    /// </summary>
    private float m_TargetScaleCounter = 0;
    private float m_CurentScaleCounter = 0;


    /// <summary>
    /// Next time a Buzz voice line may play in END_UPDATE. MaxValue keeps it silent until something
    /// schedules it.
    /// </summary>
    private float m_NextBuzzWaitVoiceTime = float.MaxValue;
    public bool m_DoIngameSfx = true;
   /// <summary>
   /// When false, UpdateReward and StartAnimation end the reward sequence at once by jumping to
   /// CLICK_GOTONEXTSCREEN.
   /// </summary>
   public bool m_DoRewardSfx = true;

    void Start()
    {
    }

#region Init
	/// <summary>
	/// Creates a GameObject named "#ScoreManager" with this component on first use. Unity's == also
	/// treats a destroyed component as null, so a destroyed instance is replaced.
	/// </summary>
	public static ScoreManager GetInstance()
    {
		if(m_Singleton == null)
        {
            m_GameObject = new GameObject("#ScoreManager");
            m_Singleton = m_GameObject.AddComponent<ScoreManager>();
		}
		return m_Singleton;
	}

    /// <summary>
    /// Resets the per-level counters, flags and popup list, and rebuilds the score and hi-score
    /// titles. It is safe to call again for each new level.
    /// </summary>
    public void Init()
    {
        m_Score = 0;
        m_Blocks = 0;
        m_Aliens = 0;
        m_ShootedStars = 0;
        m_ShootedBalls = 0;
        m_NotUsedBalls = 0;
        m_RewardState = RewardState.NOT_STARTED;
        m_RewardNextAnimTime = -1;
        m_DestroyedBlocksByOneBall = 0;

        m_LevelEndStopScoreCount = false;
        
        // no hiscroe cause, no hiscore got written in this level
        m_LevelHiscore = 0;
        m_HiScoreDelta = 0;
        m_show_buttons = true;
        m_ShowNewEpisodePopup = false;
        m_UnlockedAchievementPopup = false;

        m_PopupScore = new System.Collections.Generic.List<PopupScore>();
        
        m_ScoreScale = 1;
        // Small screens (width times height below 288000) get a 1.75 GUI scale; UpdateGuiPos
        // recomputes the same value.
        if (InfoManager.GetInstance().GetScreenWidth() * InfoManager.GetInstance().GetScreenHeight() < 288000.0f)
        {
            m_ScoreScale = 1.750f;
        }

        m_ScoreTitle = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.SCORE),
                                TextManager.TextSkin.F_White, TextManager.Align.ACenter, null, 1.0f);
        int hiscore = InfoManager.GetInstance().GetHighScore(Application.loadedLevelName);
        // The hi-score title and number are created only when the stored high score for this scene
        // exceeds 10. UpdateGuiPos positions them only when both exist.
        if (hiscore > 10)
        {
            m_HiScoreTitle = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.HI_SCORE),
                                TextManager.TextSkin.F_White, TextManager.Align.ACenter, null, 1.0f);
            m_HiscoreText = TextManager.GetInstance().GetNumber(
                    InfoManager.GetInstance().GetHighScore(Application.loadedLevelName),
                    TextManager.TextSkin.F_White, 5);
        }

        // Places the titles just created and recomputes m_ScoreScale.
        UpdateGuiPos();

        m_DoIngameSfx = true;
        m_DoRewardSfx = true;
    }

    #endregion Init

#region ScoreFunctions
	/// <summary>
	/// Adds points unless counting has been stopped by CountRewards. For example, AddScore(3,
	/// counter.BLOCK) raises m_Blocks by one, turns 3 into 75, adds 75 to the scale counter and
	/// sets the score 75 higher. BALLS has no counter here; unused balls are computed later by
	/// GetNotUsedBalls.
	/// </summary>
	public void AddScore(int _addition, counter _special = counter.NONE)
    {
        if (m_LevelEndStopScoreCount)
            return;
        
        switch(_special)
        {
            case counter.BLOCK:
                m_Blocks++;
                _addition *= BLOCK_COST;
                m_TargetScaleCounter += _addition;
                break;
            case counter.ALIEN:
                m_Aliens++;
                _addition *= ALIEN_COST;
                m_TargetScaleCounter += _addition;
                break;
            case counter.STARS:
                m_ShootedStars++;
                // Clamps to three and logs, so IsAllStarsDone and the 3-slot result screen stay
                // consistent.
                if (m_ShootedStars > 3)
                {
                    m_ShootedStars = 3;
                    Debug.Log("EXCEPTION!!! There is only 3 spaces for stars/cubes in result screen! ");
                }
                _addition *= STARS_COST;
                // One star adds 5000 points but only 1000 to the scale counter, which keeps the
                // pulse from maxing out.
                m_TargetScaleCounter += _addition / 5;
                break;
            case counter.BALLS:
                _addition *= BALLS_COST;
                // move to 5000 to fast
                m_TargetScaleCounter += _addition / 2;
                break;
            default:
                m_TargetScaleCounter += _addition;
                break;
        }
        // Routes through ChangeScore so the displayed target follows the real score.
        ChangeScore(m_Score + _addition);
    }
    
    /// <summary>
    /// Sets both the real score and the display target. UpdateIngameScore then counts the visible
    /// number up to it.
    /// </summary>
    private void ChangeScore(int newScore)
    {
        m_Score = newScore;
        m_TargetScore = m_Score;

    }
    /// <summary>
    /// True once three stars have been counted; AddScore never lets the count go above three.
    /// </summary>
    public bool IsAllStarsDone()
    {
        return m_ShootedStars >= 3;
    }

    /// <summary>
    /// Reports how many blocks the previous ball destroyed to the MO_DEMOLITION achievement, then
    /// zeroes the count so the next ball starts fresh.
    /// </summary>
    public void BallWasShooted()
    {
        m_ShootedBalls++;
        InfoManager.GetInstance().AddAchievementValue(Achievments.bigEvent.MO_DEMOLITION, m_DestroyedBlocksByOneBall, true);
        m_DestroyedBlocksByOneBall = 0;
    }
#endregion ScoreFunctions

	/// <summary>
	/// Runs every frame: popup fade, reward state machine (only after FinishLevel) and in-game
	/// score display, in that order.
	/// </summary>
	void Update ()
    {
        //UPDATE Popup
        for (int i = 0; i < m_PopupScore.Count; i++)
        {
            PopupScore score = m_PopupScore[i];
            // Moves up 0.02 world units per frame, so rise speed depends on frame rate.
            score.m_Text.transform.position += (Vector3.up * 0.02f);
            
            float lifetime = Time.time - m_PopupScore[i].m_StartTimeStamp;
            int j = 0;
            {
                PopupScore iter = m_PopupScore[i];
                while (iter.m_Text.transform.childCount > j)
                {
                    iter = m_PopupScore[i];
                    // Alpha is 1.5 - 2 × age. It stays at or above 1 until 0.25 s, is 0.5 at 0.5 s
                    // and reaches -0.5 at 1 s.
                    iter.m_Text.transform.GetChild(j).renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 1.5f - lifetime*2.0f);
                    j++;
                }
                // After one second the text is destroyed and removed. Decrementing i makes the
                // entry that shifts into slot i get processed in this same pass.
                if (lifetime > 1.0f)
                {
                    Destroy(m_PopupScore[i].m_Text);
                    m_PopupScore.RemoveAt(i);
                    i--;
                }
            }
        }

        if (m_RewardState != RewardState.NOT_STARTED)
            UpdateReward();

        UpdateIngameScore();
    }


    /// <summary>
    /// Advances the end sequence by at most one state per frame, and does nothing while a popup
    /// owns the touch environment. The next state is collected in lastRewardState and written back
    /// at the end.
    /// </summary>
    private void UpdateReward()
    {
        if (TouchManager.GetInstance().m_Environment ==  TouchManager.Environment.POPUP)
            return;

        // Holds the next state. States that are still waiting leave it unchanged.
        RewardState lastRewardState = m_RewardState;

        switch (m_RewardState)
        {
            case RewardState.CLEAR_GUI:
                // Waits m_BeginDelay seconds after FinishLevel, which gives the ball-counter popup
                // or fail mute time to play.
                if (m_RewardNextAnimTime + m_BeginDelay < Time.time)
                {
                    lastRewardState = RewardState.INIT_RES;
                    m_RewardNextAnimTime = Time.time;
                }
                break;
            case RewardState.INIT_RES:
                // Builds the result or fail screen and switches touch handling to REWARD_SCREEN.
                InitRes();
                lastRewardState = RewardState.CALLCULATE_AND_SAVE_DATA;
                m_RewardNextAnimTime = Time.time;
                break;
            case RewardState.CALLCULATE_AND_SAVE_DATA:

                // When the component is missing, as on a failed level where InitRes doesn't fetch
                // it, CountRewards is not called here; StartAnimation calls it for the fail path.
                if (m_RewardAnimaClass != null)
                    m_RewardAnimaClass.SetStarsCount(CountRewards());

                lastRewardState = RewardState.CLEAR_SCENE;
                m_RewardNextAnimTime = Time.time;
                break;
            case RewardState.CLEAR_SCENE:
                // Removes the in-game score GUI and lets TouchManager clean up its level-end state
                // before the scene is emptied.
                ClearGui();
                TouchManager.GetInstance().LevelEndClear();
                lastRewardState = RewardState.BEGIN_SHIELD;
                m_RewardNextAnimTime = Time.time;
                break;
            case RewardState.BEGIN_SHIELD:
                // Hides Buzz, freezes and then disables the game camera, and deletes the balls
                // before ClearScene removes blocks, aliens and collectibles.
                BuzzManager.GetInstance().SwitchBuzz(BuzzManager.BuzzType.BT_None);
                
                UndeadObjects.GetInstance().SetAndysScale(new Vector3(0.3f,0.25f,0.3f));
                CameraManager.GetInstance().Freeze(true);
                BallManager.GetInstance().DeleteAllBalls();
                
                CameraManager.GetInstance().camera.enabled = false;

                ClearScene();
                StartAnimation();

                // A failed level skips the score tally and waits in END_UPDATE.
                if (m_LevelFailed)
                    lastRewardState = RewardState.END_UPDATE;
                else
                    lastRewardState = RewardState.BEGIN_BUZZ_CUBES;

                m_RewardNextAnimTime = Time.time;
                break;
            // Starts the looping counter sound and the first tally bar. With reward sound off the
            // sequence ends here instead.
            case RewardState.BEGIN_BUZZ_CUBES:
 
                if (m_DoRewardSfx)
                {                
                    SfxManager.GetInstance().Loop(SfxManager.Sounds.TS_ScoreCounter_1a, true);
                    SfxManager.GetInstance().Play(SfxManager.Sounds.TS_ScoreCounter_1a, 1, 0.8f);
                }
                else
                {
                    EndRewardGoToNextScreen();
                    break;
                }

                m_RewardAnimaClass.StartBuzz();
                // Aliens come first: for example, two aliens queue 2 × 500 = 1000 points for the
                // animation to count up.
                m_RewardAnimaClass.AddTargetScore(m_Aliens*ALIEN_COST);
                m_ScoreUpdateState = ScoreUpdate.ALIENS;
                ShowScorreDetailAlien();

                lastRewardState = RewardState.UPDATE;

                m_RewardNextAnimTime = Time.time;
                break;
            case RewardState.UPDATE:

                // Each time the animation reports its current target reached, the next category's
                // points are queued and its bar is shown. After the blocks bar the tally ends.
                if (m_RewardAnimaClass.UpdateRewardScore(m_BackTable,m_MaxScore))
                {
                    switch(m_ScoreUpdateState)
                    {
                        case ScoreUpdate.ALIENS:
                            m_RewardAnimaClass.AddTargetScore(m_NotUsedBalls*BALLS_COST);
                            m_ScoreUpdateState = ScoreUpdate.BALLS;
                            ShowScorreDetailBall();
                            break;

                        case ScoreUpdate.BALLS:
                            m_RewardAnimaClass.AddTargetScore(m_ShootedStars*STARS_COST);
                            m_ScoreUpdateState = ScoreUpdate.STARS;
                            ShowScoreDetailStars();
                            break;

                        case ScoreUpdate.STARS:
                            m_RewardAnimaClass.AddTargetScore(m_Blocks*BLOCK_COST);
                            m_ScoreUpdateState = ScoreUpdate.BLOCKS;
                            ShowScorreDetailBlocks();
                            break;

                        // Last bar done: stops the counter loop and adds the hi-score label before
                        // moving on.
                        case ScoreUpdate.BLOCKS:
                            SfxManager.GetInstance().Stop(SfxManager.Sounds.TS_ScoreCounter_1a);
                            ShowNewHiScore();
                            lastRewardState = RewardState.CAST_ALIEN;
                            m_RewardNextAnimTime = Time.time;
                            break;
                    }
                }
                break;
            // Enables menu, next and retry buttons once, loops the next-button caption at triple
            // speed, and starts the hint alien's caption animation that InitRes froze at speed 0.
            case RewardState.CAST_ALIEN:
                if (m_show_buttons)
                {
                   Active(m_ResultScreen.transform.FindChild("buttonMenu_envelope").gameObject, true);
                   Active(m_ResultScreen.transform.FindChild("buttonNext_envelope").gameObject, true);
                   m_ResultScreen.transform.FindChild("buttonNext_envelope").animation["gui_captionsshow"].wrapMode = WrapMode.Loop;
                   m_ResultScreen.transform.FindChild("buttonNext_envelope").animation["gui_captionsshow"].speed = 3.0f;
                    
                    Active(m_ResultScreen.transform.FindChild("buttonPrev_envelope").gameObject, true);
                    m_show_buttons = false;
                }
                m_HintAlien.transform.GetChild(0).animation["gui_captionsshow"].speed = 1;
                m_RewardAnimaClass.setHintDeltaTime(0.65f);
                
                if (m_DoRewardSfx)
                {
                    SfxManager.GetInstance().Play(SfxManager.Sounds.TS_AlienHint_1a, 1, 0.8f);
                }
                lastRewardState = RewardState.SHOW_POPUP;
                m_RewardNextAnimTime = Time.time;
                m_RewardAnimaClass.UpdateAlienHintAndAchievementShow();
                break;
            // Shows the pending new-episode popup once. UpdateReward then stays paused by the
            // POPUP check at its top until that popup closes.
            case RewardState.SHOW_POPUP:

                if (m_ShowNewEpisodePopup)
                {
                    m_ShowNewEpisodePopup = false;
                    // Shown once; the flag is cleared first so the popup isn't created again on
                    // later frames.
                    PopupManager.GetInstance().CreateOkPopup(StringConst.STR_KEY.NEW_EPISODE_UNLOCKED, string.Empty, 0.0f);
                }

                // If multiple popups have been created only ok the last popup
                if (TouchManager.GetInstance().m_Environment == TouchManager.Environment.REWARD_SCREEN)
                {
                    lastRewardState = RewardState.SHOW_ACHIEVEMENTS;
                    m_RewardNextAnimTime = Time.time;
                }
                break;
            // With an achievement popup pending, waits 1.1 s from entering this state, triggers it
            // and clears the flag. On the next frame the flag is false and the state moves to
            // END_UPDATE.
            case RewardState.SHOW_ACHIEVEMENTS:
                m_RewardAnimaClass.UpdateAlienHintAndAchievementShow();
                if (m_UnlockedAchievementPopup)
                {
                    if (m_RewardNextAnimTime + 1.1f < Time.time)
                    {
                        m_RewardAnimaClass.CheckForNextAchPopup();
                        m_UnlockedAchievementPopup = false;
                    }
                }
                else
                {
                    lastRewardState = RewardState.END_UPDATE;
                    m_RewardNextAnimTime = Time.time;
                }
                break;
            // Final waiting state for both won and failed levels. It keeps the hint and
            // achievement animation updating and plays an idle Buzz voice at intervals.
            case RewardState.END_UPDATE:

                if (m_RewardAnimaClass != null)
                    m_RewardAnimaClass.UpdateAlienHintAndAchievementShow();

                if (TouchManager.GetInstance().m_Environment != TouchManager.Environment.REWARD_SCREEN)
                {
                    // reset buzz wait time
                    m_NextBuzzWaitVoiceTime = Time.time + 5.5f;
                    break;
                }

                if (m_NextBuzzWaitVoiceTime < Time.time)
                {
                    SfxManager.Sounds soundId = SfxManager.Sounds.TS_Invalid;
                    // Gives 0 to 3. If Random.value returns exactly 1, rand is 4, no case matches,
                    // soundId stays TS_Invalid and the check below plays nothing.
                    int rand = (int)((Random.value) * (4));
                    switch (rand)
                    {
                        case 0:
                            soundId = SfxManager.GetInstance().GetLocalizedBuzzVoice(SfxManager.Sounds.TS_Buzz_LetsSee_1a_en);
                            break;
                        case 1:
                            soundId = SfxManager.GetInstance().GetLocalizedBuzzVoice(SfxManager.Sounds.TS_Buzz_Where_1a_en);
                            break;
                        case 2:
                            soundId = SfxManager.GetInstance().GetLocalizedBuzzVoice(SfxManager.Sounds.TS_Buzz_Cough_1a_en);
                            break;
                        case 3:
                            soundId = SfxManager.GetInstance().GetLocalizedBuzzVoice(SfxManager.Sounds.TS_Buzz_Anyone_1a_en);
                            break;
                    }

                    if (soundId != SfxManager.Sounds.TS_Invalid && m_DoRewardSfx)
                    {
                        SfxManager.GetInstance().Play(soundId, 1, 0.8f);
                    }

                    // After a voice line, the next one comes 10 s later as long as the reward
                    // screen stays active.
                    m_NextBuzzWaitVoiceTime = Time.time + 10.0f;
                }
                break;
        }
        // Runs after every state, so turning reward sound off at any point ends the sequence on
        // this frame.
        if (!m_DoRewardSfx)
        {
            EndRewardGoToNextScreen();
        }

        // Once EndRewardGoToNextScreen has set CLICK_GOTONEXTSCREEN, the pending state is not
        // written back over it.
        if (!IsRewardGoToNextScreen())
            m_RewardState = lastRewardState;
    }

    /// <summary>
    /// Starts the end sequence. A fail is turned into a win when AlienManager's GetLeftLive() is
    /// zero or less. Only the first call per level has an effect, because later calls find
    /// m_RewardState no longer NOT_STARTED.
    /// </summary>
    public void FinishLevel(bool fail)
    {
        if (fail && AlienManager.GetInstance().GetLeftLive() <= 0)
        {
            fail = false;
        }

        if (m_RewardState == RewardState.NOT_STARTED)
        {
           
            m_DoIngameSfx = false;

            m_LevelFailed = fail;
            ActionGUIManager.GetInstance().EnableRunWithBuz(false);
            TouchManager.GetInstance().m_IngameTouch.CancelBuzzBall();
            // Switches touch handling to INGAME_ENDING, and hides the sling, aiming radar, action
            // button and finger dot below.
            TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.INGAME_ENDING);
            if(m_LevelFailed)
            {
                // Both outcomes load the same prefab; only the field that holds it differs, and
                // that field selects the path in InitRes, StartAnimation and TouchBegin.
                m_FailAnimation = Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_REWARD/_RewardAnimation", typeof(GameObject))) as GameObject;
            }
            else
            {
                m_RewardAnimation = Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_REWARD/_RewardAnimation", typeof(GameObject))) as GameObject;
            }
            m_RewardNextAnimTime = Time.time;
            // Hands control to UpdateReward, which waits m_BeginDelay from m_RewardNextAnimTime.
            m_RewardState = RewardState.CLEAR_GUI;
            
            BuzzManager.GetInstance().SetState(BuzzManager.State.GAME_END_IDLE);

            // HIDE SLING SHOT AND AIM DOT
            Active(GameObject.Find("#SlingManagerObject"),false);
            Active(GameObject.Find("gui_aiming_radar(Clone)"), false);
            Active(GameObject.Find("GUI_actionbutton(Clone)"), false);
            Active(GameObject.Find("gui_fingerdot(Clone)"), false);

            // `fail` already holds the corrected value here, so it matches m_LevelFailed.
            if(fail)
            {
                m_BeginDelay = 0.15f;

                // HERE ARE ALL SFX MUATED IN FAIL COURSE
                SfxManager.GetInstance().StopAllSfxInHandlingList();
                SfxManager.GetInstance().FinalTheme(-1);
            }
            else
            {
                // GUI_BallCounter manages the popup for the rest balls
                m_BeginDelay = GUI_BallCounter.GetInstance().PopupScoreForRestBalls();
            }
        }
    }
    /// <summary>
    /// Removes the in-game GUI and score texts before the reward screen appears.
    /// </summary>
    private void ClearGui()
    {
        // Remove the buttons and additional stuff
        ActionGUIManager.GetInstance().EndGUI();

        // DESTROY UNNECCESSRY STUFF
        BuzzManager.GetInstance().gameObject.active = false;

        Destroy(m_ScoreText);
        Destroy(m_ScoreTitle);
        Destroy(m_HiScoreTitle);
        Destroy(m_HiscoreText);

        // Hack! HelpTouchManager fade out animation! not the best code
        m_CurrentScore = 999999;

        // Resets the pulse in one frame: the counter of 1 drops by the 50-point minimum to below
        // zero and is clamped to 0, which brings m_CurentScaleCounter to 0 and m_AproxScale to 1.
        m_TargetScaleCounter = 1.0f;
    }
    /// <summary>
    /// Empties the play field: blocks and aliens through their managers, tagged scenery and wood
    /// blocks, collectibles, and bombs.
    /// </summary>
    private void ClearScene()
    {
        BlockManager.GetInstance().DestroyAllBlocks();
        AlienManager.GetInstance().DestroyAllAliens();

        DestroyTag("VisualStatic");
        DestroyTag("Block_DynWood");        
        
        GameObject [] collectibles = GameObject.FindGameObjectsWithTag("Collectible");
        
        foreach(GameObject o in collectibles)
        {
            // Collectibles are childs of the star, take the star
            if (o.name == "IngameStar" && o.transform.parent != null && o.transform.parent.name == "IngameStar")
            {
                GameObject star = o.transform.parent.gameObject;
                Destroy(star);
            }

            else
                Destroy(o);
        }

        GameObject[] bombs = GameObject.FindGameObjectsWithTag("BombTag");
        foreach (GameObject g in bombs)
        {
            // Bombs are terminated through their own component rather than destroyed. Objects
            // tagged BombTag without a Bomb component stay.
            if (g.GetComponent<Bomb>())
                g.GetComponent<Bomb>().Terminate();
        }
    }    

    /// <summary>
    /// Destroys the first active object found under that name, if any.
    /// </summary>
    private void DestroyObj(string _name)
    {
        GameObject obj = GameObject.Find(_name);
        if (obj!=null)
            Destroy(obj);
    }
    /// <summary>
    /// Destroys every active object carrying the given tag.
    /// </summary>
    private void DestroyTag(string _name)
    {
        GameObject [] objs = GameObject.FindGameObjectsWithTag(_name);
        foreach (GameObject i in objs)
        {
            Destroy(i);
        }
    }
    
    /// <summary>
    /// Builds the hidden fail or result screen and prepares the reward animation. StartAnimation
    /// shows the screen later.
    /// </summary>
    private void InitRes()
    {
        // Counts the blocks of the last ball, which BallWasShooted hasn't reported because no
        // further shot follows.
        InfoManager.GetInstance().AddAchievementValue(Achievments.bigEvent.MO_DEMOLITION, m_DestroyedBlocksByOneBall, true);

        // Init different screen
        if (m_LevelFailed)
        {
            m_FailScreen = Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_REWARD/_FailScreen", typeof(GameObject))) as GameObject;
            // Both caption labels use the localized stagefail texture, loaded by
            // GetLocalizedTexture.
            m_FailScreen.transform.Find("labelStage_envelope").GetChild(0).renderer.material.mainTexture = GetLocalizedTexture("gui_captions_stagefail");
            m_FailScreen.transform.Find("labelClear_envelope").GetChild(0).renderer.material.mainTexture = GetLocalizedTexture("gui_captions_stagefail");
            Active(m_FailScreen,false);
        }
        else
        {   
            m_ResultScreen = Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_REWARD/_RewardScreen_Nov12", typeof(GameObject))) as GameObject;
            Active(m_ResultScreen, false);
            // m_RewardAnimation comes from FinishLevel's success branch, so this line relies on
            // FinishLevel having run with fail false.
            m_RewardAnimaClass = m_RewardAnimation.GetComponent<RewardAnimation>();
            m_ResultScreen.transform.Find("labelStage_envelope").GetChild(0).renderer.material.mainTexture = GetLocalizedTexture("gui_captions_stageclear");
            m_ResultScreen.transform.Find("labelClear_envelope").GetChild(0).renderer.material.mainTexture = GetLocalizedTexture("gui_captions_stageclear");
            m_RewardAnimaClass.Init();
            m_HintAlien = m_RewardAnimaClass.InitAlienHint(false);
            // Frozen at speed 0 until CAST_ALIEN sets it back to 1.
            m_HintAlien.transform.GetChild(0).animation["gui_captionsshow"].speed = 0;
            m_BackTable = m_ResultScreen.transform.FindChild("back_envelope").transform.FindChild("caption_reward_backtable").transform;
            Debug.Log("Camera done");
        }

        // UpdateReward's SHOW_POPUP and END_UPDATE states compare against this environment.
        TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.REWARD_SCREEN);
        SfxManager.GetInstance().Stop(SfxManager.Sounds.TS_ScoreCounter_1a);
    }

    /// <summary>
    /// Reveals the prepared screen, adds the localized retry (and on success, next-stage) captions,
    /// and adjusts animation speeds. With reward sound off it ends the sequence instead.
    /// </summary>
    private void StartAnimation()
    {
        if (!m_DoRewardSfx)
        {
            EndRewardGoToNextScreen();
            return;
        }
        
        if (m_LevelFailed)
        {
            // Start animation
            m_FailAnimation.GetComponent<RewardAnimation>().SetStarsCount(CountRewards());
            m_FailAnimation.GetComponent<RewardAnimation>().StartBuzz();
            // Show gui
            Active(m_FailScreen,true);

            GameObject buttonObj = m_FailScreen.transform.FindChild("buttonPrev_envelope").gameObject;
            GameObject buttonText = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.BUTTON_RETRY),
                                TextManager.TextSkin.F_Blue, TextManager.Align.ACenter, null, 1.0f);
            
            buttonText.transform.parent = buttonObj.transform.FindChild("caption_reward_buttonretry").transform;
            buttonText.transform.localPosition = new Vector3(-0.007f, 0.0f, 0.01f);

            // Scales the caption by its child count: six or fewer get 0.2, ten or more get 0.15,
            // and seven to nine get 0.17.
            if (buttonText.transform.GetChildCount() <= 6)
                buttonText.transform.localScale = Vector3.one * 0.2f;
            else if (buttonText.transform.GetChildCount() >= 10)
                buttonText.transform.localScale = Vector3.one * 0.15f;
            else
                buttonText.transform.localScale = Vector3.one * 0.17f;


            for (int i = 0; i < m_FailScreen.transform.childCount; i++)
            {
                if (m_FailScreen.transform.GetChild(i).animation != null)
                {
                    // Divides each child's default clip speed by InfoManager's m_InGameTimeScale.
                    // For example, a scale of 0.5 doubles the speed.
                    m_FailScreen.transform.GetChild(i).animation[m_FailScreen.transform.GetChild(i).animation.clip.name].speed /= InfoManager.GetInstance().m_InGameTimeScale;
                }
            }

            m_NotificationCaption = TextManager.GetInstance().GetWord(
                TextsFile.GetText(StringConst.STR_KEY.RESULT_FAIL_R1), TextManager.TextSkin.F_Normal, TextManager.Align.ALeft, null, 1.0f);

            m_NotificationCaption.transform.localScale = Vector3.one * 1.9f;
            m_NotificationCaption.transform.parent = m_FailScreen.transform.Find("back_envelope").GetChild(0);
            m_NotificationCaption.transform.localPosition = Vector3.forward * 0.1f + Vector3.up * 0.277f;
            // Wraps to 0.7 of the panel's half-width (bounds extents), so about 35% of its full
            // width.
            TextManager.GetInstance().Wrapper(m_NotificationCaption, m_FailScreen.transform.Find("back_envelope").GetChild(0).renderer.bounds.extents.x * 0.7f, TextManager.Align.ACenter, 0.85f);
        }
        else
        {
            Active(m_ResultScreen,true);

            GameObject buttonObj = m_ResultScreen.transform.FindChild("buttonPrev_envelope").gameObject;
            GameObject buttonText = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.BUTTON_RETRY),
                                TextManager.TextSkin.F_Blue, TextManager.Align.ACenter, null, 1.0f);

            buttonText.transform.parent = buttonObj.transform.FindChild("caption_reward_buttonretry").transform;
            buttonText.transform.localPosition = new Vector3(-0.008f, 0.0f, 0.01f);


            if (buttonText.transform.GetChildCount() <= 6)
                buttonText.transform.localScale = Vector3.one * 0.2f;
            else if (buttonText.transform.GetChildCount() >= 10)
                buttonText.transform.localScale = new Vector3(0.15f, 0.185f, 0.17f);
            else
                buttonText.transform.localScale = new Vector3(0.17f, 0.2f, 0.170f);



            GameObject buttonObj2 = m_ResultScreen.transform.FindChild("buttonNext_envelope").gameObject;
            GameObject buttonText2 = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.BUTTON_NEXT_STAGE),
                                TextManager.TextSkin.F_Blue, TextManager.Align.ALeft, null, 1.0f);

            buttonText2.transform.parent = buttonObj2.transform.FindChild("caption_reward_buttonnext").transform;
            buttonText2.transform.localPosition = new Vector3(0.0f, 0.016f, 0.01f);
            buttonText2.transform.localScale = new Vector3(0.165f, 0.185f, 1.7f);

            TextManager.GetInstance().Wrapper(buttonText2, buttonObj2.transform.FindChild("caption_reward_buttonnext").renderer.bounds.extents.x * 0.7f, TextManager.Align.ACenter, 0.75f);
            
            // Buttons, stars and all four bars start hidden. The tally states and CAST_ALIEN
            // reveal them one by one.
            Active(m_ResultScreen.transform.FindChild("buttonMenu_envelope").gameObject, false);
            Active(buttonObj, false);
            Active(buttonObj2, false);

            Active(m_BackTable.FindChild("Star_A").gameObject, false);
            Active(m_BackTable.FindChild("Star_B").gameObject, false);
            Active(m_BackTable.FindChild("Star_C").gameObject, false);
            m_BackTable.FindChild("caption_reward_backtable_barbonus").gameObject.active = false;
            m_BackTable.FindChild("caption_reward_backtable_baraliens").gameObject.active = false;
            m_BackTable.FindChild("caption_reward_backtable_barballs").gameObject.active = false;
            m_BackTable.FindChild("caption_reward_backtable_barcubes").gameObject.active = false;
            for (int i = 0; i < m_ResultScreen.transform.childCount; i++)
            {
                if (m_ResultScreen.transform.GetChild(i).animation != null)
                {
                    m_ResultScreen.transform.GetChild(i).animation[m_ResultScreen.transform.GetChild(i).animation.clip.name].speed /= InfoManager.GetInstance().m_InGameTimeScale;
                }
            }
        }
    }

    /// <summary>
    /// Level ball count minus balls shot. For example, with 5 available and 3 shot it gives 2,
    /// worth 5000 in the tally.
    /// </summary>
    public int GetNotUsedBalls()
    {
        return InfoManager.GetInstance().GetBallCount(Application.loadedLevelName, 1)-m_ShootedBalls;
    }
    
    /// <summary>
    /// Loads "&lt;name&gt;_&lt;language id&gt;" from the _LOCALIZED folder and returns null if no
    /// texture of that type exists.
    /// </summary>
    private Texture2D GetLocalizedTexture(string _name)
    {
        string lang = TextsFile.GetLangIdentifier(TextsFile.GetCurrentLang());
        return Resources.Load("Prefabs/Game_Logic/GUI/_LOCALIZED/" + _name + "_" + lang, typeof(Texture2D)) as Texture2D;
    }
    /// <summary>
    /// Saves the level result and returns the star count for the animation. A fail returns 0. A win
    /// stops score counting, saves the top score and reads the earned stars, flags any achievement
    /// popup and plays the final theme. The result is at least 1, so 0 earned stars gives 1.
    /// </summary>
    private int CountRewards()
    {
        if (m_LevelFailed)
        {
            InfoManager.GetInstance().SetCurrentLevelFailed(true);
            return 0;
        }

        InfoManager.GetInstance().SetCurrentLevelFailed(false);
        m_NotUsedBalls = GetNotUsedBalls();

        // Set before saving, so no late AddScore call can change m_Score after it has been stored.
        m_LevelEndStopScoreCount = true;
        m_MaxScore = InfoManager.GetInstance().SetTopStarScore(Application.loadedLevelName, m_Score, m_Aliens);
        m_EarnedRewardStars = InfoManager.GetInstance().GetEarnedStars(m_Score, m_MaxScore, m_Aliens);

        if (InfoManager.GetInstance().GetAchievmentsManager().IsNeedToShowPopup())
        {
            TouchManager.GetInstance().SkipTouchEndToShowPopup(true);
            m_UnlockedAchievementPopup = true;
        }
        else
        {
            m_UnlockedAchievementPopup = false;
        }
        // MUTE ALL SFX
        SfxManager.GetInstance().StopAllSfxInHandlingList();
        // PLAY APPLAUS
        SfxManager.GetInstance().FinalTheme(m_EarnedRewardStars);
        return Mathf.Max(1,m_EarnedRewardStars);
    }





    

    /// <summary>
    /// Sets the object and all its descendants, children first. A null object is ignored.
    /// </summary>
    private void Active(GameObject _obj, bool _show)
    {
        if (_obj == null)
            return;
        for(int i = 0 ; i < _obj.transform.childCount ; i++)
        {
            Active(_obj.transform.GetChild(i).gameObject, _show);
        }
        _obj.active = _show;
    }
    
    /// <summary>
    /// Same recursive show or hide as Active, starting from a Transform.
    /// </summary>
    private void ActiveTransform(Transform _tra, bool _show)
    {
        if (_tra == null)
            return;
        for (int i = 0; i < _tra.childCount; i++)
        {
            ActiveTransform(_tra.GetChild(i), _show);
        }
        _tra.gameObject.active = _show;
    }

    /// <summary>
    /// Records the previous hi-score for ShowNewHiScore. A score of 0 selects the new-hi-score
    /// label.
    /// </summary>
    public void OldHiScore(int _score, int _delta)
    {
        m_LevelHiscore = _score;
        m_HiScoreDelta = _delta;
    }

    /// <summary>
    /// Adds the hi-score label to the back table once. The name lookup prevents a duplicate, and a
    /// result screen must exist. Labels with more than 14 children are drawn at 0.13 instead of
    /// 0.15.
    /// </summary>
    private void ShowNewHiScore()
    {
        if (m_ResultScreen == null)
            return;
        if (m_BackTable.FindChild("LabelNewHiScore") == null)
        {
            GameObject label;
            if (m_LevelHiscore == 0)
            {
                label = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.NEW_HI_SCORE),
                                TextManager.TextSkin.F_White, TextManager.Align.ACenter, null, 1.0f);
            }
            else
            {
                label = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.HISCORE) + " " + m_LevelHiscore,
                                TextManager.TextSkin.F_White, TextManager.Align.ACenter, null, 1.0f);
            }
            label.transform.parent = m_BackTable;
            label.name = "LabelNewHiScore";
            if(label.transform.childCount > 14)
            {
                label.transform.localScale = Vector3.one * 0.13f;
            }
            else
            {
                label.transform.localScale = Vector3.one * 0.15f;
            }
            label.transform.localPosition = new Vector3(0.0f,0.19f,0.01f);

        }
    }

    /// <summary>
    /// Shows the stars bar with "&lt;count&gt;X" on the left and the per-star cost on the right.
    /// For example, 3 stars show "3X" and "5000".
    /// </summary>
    private void ShowScoreDetailStars()
    {
        GameObject statObj = m_BackTable.FindChild("caption_reward_backtable_barbonus").gameObject;
        statObj.active = true;

        GameObject tObj = TextManager.GetInstance().GetWord(m_ShootedStars + "X", TextManager.TextSkin.F_White, TextManager.Align.ALeft, null, 1.0f);
        tObj.transform.parent = statObj.transform;
        tObj.name = "ScoreDetail_Stars_score";
        tObj.transform.localScale = Vector3.one * 0.1f;
        tObj.transform.localPosition = new Vector3(0.03f, 0.0f, 0.01f);

        GameObject eObj = TextManager.GetInstance().GetWord("" + STARS_COST, TextManager.TextSkin.F_Normal, TextManager.Align.ARight, null, 1.0f);
        eObj.transform.parent = statObj.transform;
        eObj.name = "ScoreDetail_Stars_cost";
        eObj.transform.localScale = Vector3.one * 0.1f;
        eObj.transform.localPosition = new Vector3(-0.055f, 0.0f, 0.01f);
    }

    /// <summary>
    /// Shows the aliens bar with the alien count and 500 per alien.
    /// </summary>
    private void ShowScorreDetailAlien()
    {
        GameObject statObj = m_BackTable.FindChild("caption_reward_backtable_baraliens").gameObject;
        statObj.active = true;

        GameObject tObj = TextManager.GetInstance().GetWord(m_Aliens + "X", TextManager.TextSkin.F_White, TextManager.Align.ALeft, null, 1.0f);
        tObj.transform.parent = statObj.transform;
        tObj.name = "ScoreDetail_Alien_score";
        tObj.transform.localScale = Vector3.one * 0.1f;
        tObj.transform.localPosition = new Vector3(0.03f, 0.0f, 0.01f);

        GameObject eObj = TextManager.GetInstance().GetWord("" + ALIEN_COST, TextManager.TextSkin.F_Normal, TextManager.Align.ARight, null, 1.0f);
        eObj.transform.parent = statObj.transform;
        eObj.name = "ScoreDetail_Alien_cost";
        eObj.transform.localScale = Vector3.one * 0.1f;
        eObj.transform.localPosition = new Vector3(-0.055f, 0.0f, 0.01f);
    }

    /// <summary>
    /// Shows the unused-balls bar with m_NotUsedBalls and 2500 per ball.
    /// </summary>
    private void ShowScorreDetailBall()
    {
        GameObject statObj = m_BackTable.FindChild("caption_reward_backtable_barballs").gameObject;
        statObj.active = true;

        GameObject tObj = TextManager.GetInstance().GetWord(m_NotUsedBalls + "X", TextManager.TextSkin.F_White, TextManager.Align.ALeft, null, 1.0f);
        tObj.transform.parent = statObj.transform;
        tObj.name = "ScoreDetail_Balls_score";
        tObj.transform.localScale = Vector3.one * 0.1f;
        tObj.transform.localPosition = new Vector3(0.03f, 0.0f, 0.01f);

        GameObject eObj = TextManager.GetInstance().GetWord("" + BALLS_COST, TextManager.TextSkin.F_Normal, TextManager.Align.ARight, null, 1.0f);
        eObj.transform.parent = statObj.transform;
        eObj.name = "ScoreDetail_Balls_cost";
        eObj.transform.localScale = Vector3.one * 0.1f;
        eObj.transform.localPosition = new Vector3(-0.055f, 0.0f, 0.01f);
    }

    /// <summary>
    /// Shows the blocks bar with the block count and 25 per block.
    /// </summary>
    private void ShowScorreDetailBlocks()
    {
        GameObject statObj = m_BackTable.FindChild("caption_reward_backtable_barcubes").gameObject;
        statObj.active = true;

        GameObject tObj = TextManager.GetInstance().GetWord(m_Blocks + "X", TextManager.TextSkin.F_White, TextManager.Align.ALeft, null, 1.0f);
        tObj.transform.parent = statObj.transform;
        tObj.name = "ScoreDetail_Blocks_score";
        tObj.transform.localScale = Vector3.one * 0.1f;
        tObj.transform.localPosition = new Vector3(0.03f, 0.0f, 0.01f);

        GameObject eObj = TextManager.GetInstance().GetWord("" + BLOCK_COST, TextManager.TextSkin.F_Normal, TextManager.Align.ARight, null, 1.0f);
        eObj.transform.parent = statObj.transform;
        eObj.name = "ScoreDetail_Blocks_cost";
        eObj.transform.localScale = Vector3.one * 0.1f;
        eObj.transform.localPosition = new Vector3(-0.055f, 0.0f, 0.01f);
    }

    /// <summary>
    /// Queues the new-episode popup for the SHOW_POPUP state instead of opening it immediately.
    /// </summary>
    public void ShowNewEpisodePopupAfterAnimationDone()
    {
        m_ShowNewEpisodePopup = true;
        // Don't show here
        TouchManager.GetInstance().SkipTouchEndToShowPopup(true);
    }

    /// <summary>
    /// Forwards the touch to the active reward or fail animation. Only when a new-episode popup is
    /// pending does it zero the timer, skip the animations and return true.
    /// </summary>
    public bool TouchBegin(Vector3 position)
    {
        if (!m_LevelFailed)
            m_RewardAnimaClass.TouchBegin(position);
        else
            m_FailAnimation.GetComponent<RewardAnimation>().TouchBegin(position);

        // Skip Animations
        if (m_ShowNewEpisodePopup)
        {
            m_RewardNextAnimTime = 0.0f;
            m_RewardAnimaClass.SkipAnimations();
            Debug.Log(" SKIP REWARD ANIM. At: " + Time.time);
            return true;
        }
        return false;
    }

#region ingame_score_screen
    /// <summary>
    /// Spawns a floating score number at a world position, mapped through the main camera's
    /// viewport into the GUI camera. Size grows slightly with the value: 500 gives 1.005 and 5000
    /// gives 1.05.
    /// </summary>
    public void AddPopup(int val, Vector3 pos)
    {
        GameObject popupText = TextManager.GetInstance().GetWord(
                    "" + val, TextManager.TextSkin.F_White,
                   TextManager.Align.ACenter,
                    Resources.Load("Prefabs/Game_Logic/Materials/gui_alphabetAlphaBig", typeof(Material)) as Material, 1.0f);

        popupText.transform.localScale = Vector3.one * (1.0f + 0.00001f * val);
       
       
        popupText.transform.position = ActionGUIManager.GetInstance().camera.ViewportToWorldPoint(
            Camera.main.WorldToViewportPoint(pos));
        m_PopupScore.Add(new PopupScore(popupText, val));

    }

    /// <summary>
    /// Empties the popup list without calling Destroy on the popup text objects.
    /// </summary>
    private void DeleteAllPopups()
    {
        m_PopupScore.Clear();
    }

    /// <summary>
    /// Counts the displayed score up by 380 per frame and rebuilds its text. It also decays the
    /// scale counter to pulse the text size. It returns early only when the display is caught up
    /// and the counter is zero.
    /// </summary>
    private void UpdateIngameScore()
    {
        if (m_CurrentScore >= m_TargetScore && m_TargetScaleCounter == 0)
            return;
        if (m_CurrentScore < m_TargetScore)
        {
            // For example, a target of 1000 from 0 shows 380, then 760, then clamps to 1000 on the
            // third frame.
            m_CurrentScore += 380;
           
            if (m_CurrentScore >= m_TargetScore)
            {
                m_CurrentScore = m_TargetScore;
            }

            Destroy(m_ScoreText);
            string str = m_CurrentScore.ToString();
            // Zero-pads to five digits, so 75 shows as "00075". Longer numbers are left as they
            // are.
            for (int i = str.Length; i < 5; i++)
            {
                str = "0" + str;
            }
            m_ScoreText = TextManager.GetInstance().GetWord(str, TextManager.TextSkin.F_White, TextManager.Align.ACenter, null, 1.0f);
            m_ScoreText.transform.localPosition = GetGuiIngameScorePos();

        }

        if (m_TargetScaleCounter > 0)
        {
            if(m_CurentScaleCounter < m_TargetScaleCounter)
            {
                // For example, an alien adds 500: the current counter becomes 250 while the target
                // decays to 400, giving a scale of 1.0875. The next frame it is 450, clamped to
                // 320, giving about 1.112.
                m_CurentScaleCounter += m_TargetScaleCounter / 2.0f;
            }

            float deduct = m_TargetScaleCounter / 5.0f;
            // Removes a fifth of the counter each frame, but at least 50, so a single 25-point
            // block decays to 0 at once and gives no pulse.
            m_TargetScaleCounter -= (deduct > 50.0f) ? deduct : 50.0f;
            if(m_TargetScaleCounter < 0)
            {
                m_TargetScaleCounter = 0;
            }

            if (m_CurentScaleCounter > m_TargetScaleCounter)
            {
                m_CurentScaleCounter = m_TargetScaleCounter;
            }

            m_AproxScale = 1 + m_CurentScaleCounter * 0.00035f;
            // Hitting the cap holds the scale at the cap and raises the cap by 0.01 per frame.
            // Dropping below 1.4 restores the 1.75 cap.
            if (m_AproxScale > m_AproxMaxScale)
            {
                m_AproxScale = m_AproxMaxScale;
                m_AproxMaxScale += 0.01f;
            }
            else if (m_AproxScale < 1.4f) 
                m_AproxMaxScale = 1.75f;
        }
        if (m_ScoreText != null)
        {
            // The score text's base size is 2.8, multiplied by the current pulse.
            m_ScoreText.transform.localScale = Vector3.one * 2.8f * m_AproxScale;
        }
    }
#endregion ingame_score_screen

    /// <summary>
    /// Score number position below the title. At a scale of 1.75 it moves a further 0.075 down and
    /// 0.0525 right, and 0.01 toward the camera.
    /// </summary>
    public Vector3 GetGuiIngameScorePos()
    {
        return m_ScoreTitle.transform.position +
                Vector3.down * 0.33f + Vector3.down * (m_ScoreScale - 1.0f) * 0.1f + Vector3.back * 0.01f +
                Vector3.right * (m_ScoreScale - 1.0f) * 0.07f;
    }
    /// <summary>
    /// Anchors the titles to the top-left at 98% of screen height through the orthographic camera.
    /// The hi-score block sits further right, with its number offset down and left. It recomputes
    /// m_ScoreScale each call.
    /// </summary>
    public void UpdateGuiPos()
    {
        m_ScoreScale = 1.0f;
        Vector3 pos;
        if (m_ScoreTitle)
        {
            if (InfoManager.GetInstance().GetScreenWidth() * InfoManager.GetInstance().GetScreenHeight() < 288000.0f)
            {
                m_ScoreScale = 1.750f;
            }

            pos = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(0, InfoManager.GetInstance().GetScreenHeight() * 0.98f, 0));

            m_ScoreTitle.transform.position = pos + Vector3.right * 2.5f;
        }
        if (m_HiScoreTitle && m_HiscoreText)
        {
            pos = InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(0, InfoManager.GetInstance().GetScreenHeight() * 0.98f, 0));

            m_HiScoreTitle.transform.position = pos + Vector3.right * 4.4f + Vector3.right * (m_ScoreScale - 1.0f) * 0.7f;
            m_HiScoreTitle.transform.localScale = Vector3.one * m_ScoreScale;

            pos = m_HiScoreTitle.transform.position +
                Vector3.down * 0.3f + Vector3.down * (m_ScoreScale - 1.0f) * 0.1f + Vector3.left * 0.6f +
                Vector3.left * (m_ScoreScale - 1.0f) * 0.15f;

            m_HiscoreText.transform.localPosition = pos;
            m_HiscoreText.transform.localScale = Vector3.one * 2.1f;
        }

        if (m_ScoreText)
        {
            m_ScoreText.transform.localPosition = GetGuiIngameScorePos();
        }
    }

    /// <summary>
    /// Hides the reward and fail screens, the reward animation elements, the hint alien and the
    /// reward-screen Buzz, but keeps the result screen's _background visible.
    /// </summary>
    public void HideRewardScreen()
    {
        if (m_ResultScreen)
        {
            GUI_Effects.ActiveTransform(m_ResultScreen.transform, false);
            m_ResultScreen.transform.FindChild("_background").gameObject.active = true;
        }
        if (m_FailScreen)
        {
            GUI_Effects.ActiveTransform(m_FailScreen.transform, false);
        }

        if (m_RewardAnimaClass)
        {
            m_RewardAnimaClass.HideElements();
        }

        if (m_HintAlien)
        {
            GUI_Effects.ActiveTransform(m_HintAlien.transform, false);
        }

        BuzzManager.GetInstance().HideRewardScreenBuzz();
    }

    /// <summary>
    /// Terminal state. UpdateReward stops writing pending states once this is set.
    /// </summary>
    public void EndRewardGoToNextScreen()
    {
        m_RewardState = RewardState.CLICK_GOTONEXTSCREEN;
    }

    public bool IsRewardGoToNextScreen()
    {
        return m_RewardState == RewardState.CLICK_GOTONEXTSCREEN;
    }

    public void StartCricketSounds()
    {
        m_NextBuzzWaitVoiceTime = Time.time + 15.0f;
    }
}
