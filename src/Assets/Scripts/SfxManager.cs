/*
 * Plays the game's sound effects and music through one persistent Unity object. That object lazily
 * creates one child AudioSource per Sounds value and loads each clip from Resources under "Sfx/"
 * plus the enum field's name. Public entry points first make sure Init has run, which builds the
 * name-to-path table and the source cache, then reach a source through LoadSound and that cache.
 * PlayTheme picks a menu or level theme from an episode playlist, and FinalTheme swaps it for a
 * stinger chosen by star count. Update watches for the stinger's end to start a looping cricket
 * sound on the reward screen, and focus changes pause or resume whichever music is current.
 */
using UnityEngine;
using System.Collections.Generic;

public class SfxManager : MonoBehaviour {
	/// <summary>
	/// Real sounds run contiguously from 0 up to one before Count. The range check in FillPaths and
	/// the per-language offset arithmetic both rely on this order, so inserting a member shifts
	/// every later value.
	/// </summary>
	public enum Sounds {
		TS_Invalid = -1,
		TS_BirdImpact_1a = 0,
        TS_CardImpact_1a,
        TS_CarnivoImpact_1a,
        TS_CavemanImpact_1a,
        TS_CandyImpact_1a,
        TS_CometImpact_1a,
        TS_DogImpact_1a,
        TS_GlassImpact_1a,
        TS_MetalImpact_1a,
        TS_MoonImpact_1a,
        TS_PaperImpact_1a,
        TS_PeacockImpact_1a,
        TS_PlanetImpact_1a,
        TS_RadarImpact_1a,
        TS_SaloonImpact_1a,
        TS_ShuttleImpact_1a,
        TS_UnicornImpact_1a,
        TS_VultureImpact_1a,
        TS_WitchImpact_1a,
        TS_WoodImpact_1a,
        TS_ZurgImpact_1a,
        TS_ClockImpact_1a,
        TS_HugeBallRoll_1a,
        TS_HugeBallRoll_2a,
        TS_ActivateButton_1a,
        TS_CannonShot_1a,
        TS_Episode1_1a,
        TS_Episode2_1a,
        TS_Episode3_1a,
        TS_Episode4_1a,
        TS_BallEnd_1a,
        TS_BallStart_1a,
        TS_BombThrow_1a,
        TS_BombExplosion_1a,
        TS_BombExplosion_2a,
        TS_BallBounce_1a,
        TS_BallFly_1a,
        TS_ChopperAccel_1a,
        TS_ChopperThrow_1a,
        TS_PufferFloat_1a,
        TS_PufferPop_1a,
        TS_PufferThrow_1a,
        TS_SmallBall_1a,
        TS_SwingBall_1a,
        TS_FirstBall_1a,
        TS_LastBall_1a,
        TS_Revert_1a,
        TS_WinStamp_1a,
        TS_Windmill_1a,
        TS_HitPipe_1a,
        TS_LeavePipe_1a,
        TS_LeavePipe_2a,
        TS_PipeRoll_2a,
        TS_AlienSqueak_1a,
        TS_BuildFall_1a,
        TS_BuildFall_2a,
        TS_BuildFall_3a,
        TS_BuildFall_4a,
        TS_BuildFall_5a,
        TS_BuildFall_6a,
        TS_BuildFall_7a,
        TS_BuildFall_8a,
        TS_BuildFall_9a,
        TS_CandyFall_1a,
        TS_GlassFall_1a,
        TS_BuzzPrepare_1a,
        TS_BuzzReturn_1a,
        TS_BuzzRunL1_1a,
        TS_BuzzRunL2_1a,
        TS_BuzzRunR1_1a,
        TS_BuzzRunR2_1a,
        TS_BuzzShoot_1a,
        TS_BuzzWinRun_1a,
        TS_SceneSetUp_1a,
        TS_TrainEnd_1a,
        TS_TrainLoop_1a,
        TS_TrainStart_1a,
        TS_TrainWhistle_1a,
        TS_TrainWhistle_2a,
        TS_AlienCount_1a,
        TS_AlienPain_1a,
        TS_AlienPain_2a,
        TS_AlienHint_1a,
        TS_HintBubble_1a,
        TS_Achievement_1a,
        TS_ScoreCount_1a,
        TS_ScoreCounter_1a,
        TS_StarRewards_1a,
        TS_Button1_1a,
        TS_Button2_1a,
        TS_Button3_1a,
        TS_OptionOff_1a,
        TS_OptionOn_1a,
        TS_LevelLock_1a,
        TS_Tutorial_In_1a,
        TS_Tutorial_Out_1a,
        TS_CheckLevel_1a,
        TS_LevelUnlocked_1a,
        TS_Menu_YouGotAFriend_1a,
        TS_GenericTheme_1a,
        TS_GenericTheme_2a,
        TS_GenericTheme_3a,
        TS_SpaceTheme_1a,
        TS_WildWest_AndyBirthdayTheme_1a,
        TS_WildWest_YouveGotAFriend_1a,
        TS_Medievel_1a,
        TS_Medievel_2a,
        TS_Prehistoric_1a,
        TS_WinningStinger,
        TS_WinningStinger_0Stars_1a,
        TS_WinningStinger_1Stars_1a,
        TS_WinningStinger_2Stars_1a,
        TS_WinningStinger_3Stars_1a,
// ************* EN
        TS_AlienComment_1a_en,
        TS_AlienComment_2a_en,
        TS_AlienComment_3a_en,
        TS_AlienComment_4a_en,
        TS_AlienComment_5a_en,
        TS_AlienComment_7a_en,
        TS_AlienComment_8a_en,
        TS_AlienComment_9a_en,
        /// <summary>
        /// The 22 English Buzz lines from here to TS_Buzz_BullsEye_1a_en are repeated in the same
        /// order in each per-language Buzz block below, which GetLocalizedBuzzVoice relies on.
        /// </summary>
        TS_Buzz_Better_1a_en,
        TS_Buzz_BombsAway_1a_en,
        TS_Buzz_BombsNeed_1a_en,
        TS_Buzz_DayWork_1a_en,
        TS_Buzz_Excellant_1a_en,
        TS_Buzz_LetsSee_1a_en,
        TS_Buzz_Nice_1a_en,
        TS_Buzz_PreciseTiming_1a_en,
        TS_Buzz_Stellar_1a_en,
        TS_Buzz_Succeed_1a_en,
        TS_Buzz_TakeThat_1a_en,
        TS_Buzz_Victory_1a_en,
        TS_Buzz_Where_1a_en,
        TS_Buzz_YeeHaa_1a_en,
        TS_Buzz_Anyone_1a_en,
        TS_Buzz_Cough_1a_en,
        TS_Buzz_WellDone_1a_en,
        TS_Buzz_HahaYeah_1a_en,
        TS_Buzz_WooHoo_1a_en,
        TS_Buzz_Unfortunate_1a_en,
        TS_Buzz_Mission_1a_en,
        TS_Buzz_BullsEye_1a_en,
        TS_Buzz_Panting_1a,
        TS_Crickets_1a,
        TS_Stage_Cleared_1a,
        TS_Jessie_GoBuzz_1a,
        TS_Jessie_Hey_1a,
        TS_ChopperBounce_1a,
        TS_PufferBounce_1a,
        TS_LevelUnlocking_1a,
        TS_BuzzIntro_1a,
// ************* NL
        TS_AlienComment_1a_nl,
        TS_AlienComment_2a_nl,
        TS_AlienComment_3a_nl,
        TS_AlienComment_4a_nl,
        TS_AlienComment_5a_nl,
        TS_AlienComment_7a_nl,
        TS_AlienComment_8a_nl,
        TS_AlienComment_9a_nl,
 // ************* FR
        TS_AlienComment_1a_fr,
        TS_AlienComment_2a_fr,
        TS_AlienComment_3a_fr,
        TS_AlienComment_4a_fr,
        TS_AlienComment_5a_fr,
        TS_AlienComment_7a_fr,
        TS_AlienComment_8a_fr,
        TS_AlienComment_9a_fr,
// ************* GE
        TS_AlienComment_1a_de,
        TS_AlienComment_2a_de,
        TS_AlienComment_3a_de,
        TS_AlienComment_4a_de,
        TS_AlienComment_5a_de,
        TS_AlienComment_7a_de,
        TS_AlienComment_8a_de,
        TS_AlienComment_9a_de,
// ************* IT
        TS_AlienComment_1a_it,
        TS_AlienComment_2a_it,
        TS_AlienComment_3a_it,
        TS_AlienComment_4a_it,
        TS_AlienComment_5a_it,
        TS_AlienComment_7a_it,
        TS_AlienComment_8a_it,
        TS_AlienComment_9a_it,
// ************* RU
        TS_AlienComment_1a_ru,
        TS_AlienComment_2a_ru,
        TS_AlienComment_3a_ru,
        TS_AlienComment_4a_ru,
        TS_AlienComment_5a_ru,
        TS_AlienComment_7a_ru,
        TS_AlienComment_8a_ru,
        TS_AlienComment_9a_ru,
// ************* ES
        TS_AlienComment_1a_es,
        TS_AlienComment_2a_es,
        TS_AlienComment_3a_es,
        TS_AlienComment_4a_es,
        TS_AlienComment_5a_es,
        TS_AlienComment_7a_es,
        TS_AlienComment_8a_es,
        TS_AlienComment_9a_es,
// ****************** NL
        TS_Buzz_Better_1a_nl,
        TS_Buzz_BombsAway_1a_nl,
        TS_Buzz_BombsNeed_1a_nl,
        TS_Buzz_DayWork_1a_nl,
        TS_Buzz_Excellant_1a_nl,
        TS_Buzz_LetsSee_1a_nl,
        TS_Buzz_Nice_1a_nl,
        TS_Buzz_PreciseTiming_1a_nl,
        TS_Buzz_Stellar_1a_nl,
        TS_Buzz_Succeed_1a_nl,
        TS_Buzz_TakeThat_1a_nl,
        TS_Buzz_Victory_1a_nl,
        TS_Buzz_Where_1a_nl,
        TS_Buzz_YeeHaa_1a_nl,
        TS_Buzz_Anyone_1a_nl,
        TS_Buzz_Cough_1a_nl,
        TS_Buzz_WellDone_1a_nl,
        TS_Buzz_HahaYeah_1a_nl,
        TS_Buzz_WooHoo_1a_nl,
        TS_Buzz_Unfortunate_1a_nl,
        TS_Buzz_Mission_1a_nl,
        TS_Buzz_BullsEye_1a_nl,
// ****************** FR
        TS_Buzz_Better_1a_fr,
        TS_Buzz_BombsAway_1a_fr,
        TS_Buzz_BombsNeed_1a_fr,
        TS_Buzz_DayWork_1a_fr,
        TS_Buzz_Excellant_1a_fr,
        TS_Buzz_LetsSee_1a_fr,
        TS_Buzz_Nice_1a_fr,
        TS_Buzz_PreciseTiming_1a_fr,
        TS_Buzz_Stellar_1a_fr,
        TS_Buzz_Succeed_1a_fr,
        TS_Buzz_TakeThat_1a_fr,
        TS_Buzz_Victory_1a_fr,
        TS_Buzz_Where_1a_fr,
        TS_Buzz_YeeHaa_1a_fr,
        TS_Buzz_Anyone_1a_fr,
        TS_Buzz_Cough_1a_fr,
        TS_Buzz_WellDone_1a_fr,
        TS_Buzz_HahaYeah_1a_fr,
        TS_Buzz_WooHoo_1a_fr,
        TS_Buzz_Unfortunate_1a_fr,
        TS_Buzz_Mission_1a_fr,
        TS_Buzz_BullsEye_1a_fr,
// ****************** GE
        TS_Buzz_Better_1a_de,
        TS_Buzz_BombsAway_1a_de,
        TS_Buzz_BombsNeed_1a_de,
        TS_Buzz_DayWork_1a_de,
        TS_Buzz_Excellant_1a_de,
        TS_Buzz_LetsSee_1a_de,
        TS_Buzz_Nice_1a_de,
        TS_Buzz_PreciseTiming_1a_de,
        TS_Buzz_Stellar_1a_de,
        TS_Buzz_Succeed_1a_de,
        TS_Buzz_TakeThat_1a_de,
        TS_Buzz_Victory_1a_de,
        TS_Buzz_Where_1a_de,
        TS_Buzz_YeeHaa_1a_de,
        TS_Buzz_Anyone_1a_de,
        TS_Buzz_Cough_1a_de,
        TS_Buzz_WellDone_1a_de,
        TS_Buzz_HahaYeah_1a_de,
        TS_Buzz_WooHoo_1a_de,
        TS_Buzz_Unfortunate_1a_de,
        TS_Buzz_Mission_1a_de,
        TS_Buzz_BullsEye_1a_de,
// ****************** RU
        TS_Buzz_Better_1a_ru,
        TS_Buzz_BombsAway_1a_ru,
        TS_Buzz_BombsNeed_1a_ru,
        TS_Buzz_DayWork_1a_ru,
        TS_Buzz_Excellant_1a_ru,
        TS_Buzz_LetsSee_1a_ru,
        TS_Buzz_Nice_1a_ru,
        TS_Buzz_PreciseTiming_1a_ru,
        TS_Buzz_Stellar_1a_ru,
        TS_Buzz_Succeed_1a_ru,
        TS_Buzz_TakeThat_1a_ru,
        TS_Buzz_Victory_1a_ru,
        TS_Buzz_Where_1a_ru,
        TS_Buzz_YeeHaa_1a_ru,
        TS_Buzz_Anyone_1a_ru,
        TS_Buzz_Cough_1a_ru,
        TS_Buzz_WellDone_1a_ru,
        TS_Buzz_HahaYeah_1a_ru,
        TS_Buzz_WooHoo_1a_ru,
        TS_Buzz_Unfortunate_1a_ru,
        TS_Buzz_Mission_1a_ru,
        TS_Buzz_BullsEye_1a_ru,
// ****************** ES
        TS_Buzz_Better_1a_es,
        TS_Buzz_BombsAway_1a_es,
        TS_Buzz_BombsNeed_1a_es,
        TS_Buzz_DayWork_1a_es,
        TS_Buzz_Excellant_1a_es,
        TS_Buzz_LetsSee_1a_es,
        TS_Buzz_Nice_1a_es,
        TS_Buzz_PreciseTiming_1a_es,
        TS_Buzz_Stellar_1a_es,
        TS_Buzz_Succeed_1a_es,
        TS_Buzz_TakeThat_1a_es,
        TS_Buzz_Victory_1a_es,
        TS_Buzz_Where_1a_es,
        TS_Buzz_YeeHaa_1a_es,
        TS_Buzz_Anyone_1a_es,
        TS_Buzz_Cough_1a_es,
        TS_Buzz_WellDone_1a_es,
        TS_Buzz_HahaYeah_1a_es,
        TS_Buzz_WooHoo_1a_es,
        TS_Buzz_Unfortunate_1a_es,
        TS_Buzz_Mission_1a_es,
        TS_Buzz_BullsEye_1a_es,
        Footsteps_Sandal_loop,
        Footsteps_Combat_loop,
        /// <summary>
        /// Count is one past the last real sound and bounds FillPaths; it gets no path itself.
        /// </summary>
        Count,
        /// <summary>
        /// These aliases come after Count so they don't change it; each shares the value of an
        /// earlier member, e.g. Voice_DE_Offset equals TS_AlienComment_1a_de, where that language's
        /// alien-comment block starts.
        /// </summary>
        TS_Buzz_Start = TS_AlienComment_1a_en,
        Voice_DE_Offset = TS_AlienComment_1a_de,
        Voice_EN_Offset = TS_AlienComment_1a_en,
        Voice_ES_Offset = TS_AlienComment_1a_es,
        Voice_FR_Offset = TS_AlienComment_1a_fr,
        Voice_NL_Offset = TS_AlienComment_1a_nl,
        Voice_RU_Offset = TS_AlienComment_1a_ru,
    };

    /// <summary>
    /// Volumes are on the AudioSource 0 to 1 scale; every value here is 0.8 except the 0.1 prepare
    /// level.
    /// </summary>
    public const float SOUND_DEFAULT_VOLUME = 0.8f;
    public const float VOLUME_THEME_MENU = 0.8f;
    public const float VOLUME_THEME_GAME = 0.8f;
    public const float VOLUME_THEM_FINAL = 0.8f;
    public const float VOLUME_INGAMESFX_STARREWARD = 0.8f;
    public const float VOLUME_INGAMESFX_ALIEN = 0.8f;
    public const float VOLUME_INGAMESFX_BISCUIT = 0.8f;
    public const float VOLUME_INGAMESFX_GLASS = 0.8f;
    public const float VOLUME_INGAMESFX_PIPE = 0.8f;
    public const float VOLUME_INGAMESFX_JESSIE = 0.8f;
    public const float VOLUME_INGAMESFX_TRAIN = 0.8f;
    public const float VOLUME_INGAMESFX_BALLBOUNCE = 0.8f;
    public const float VOLUME_INGAMESFX_BUZZ = 0.8f;
    public const float VOLUME_INGAMESFX_PREPARE_LOW = 0.1f;
    public const float VOLUME_MENU_BUTTON = 0.8f;
    /// <summary>
    /// IsEnabled treats values above 0 as on, the first for music and the second for effects; at
    /// the starting -1, Play refuses every sound until something raises them.
    /// </summary>
    public int m_MusicOnOff = -1;
    public int m_SoundOnOff = -1;

    /// <summary>
    /// Theme whose source is current; TS_Invalid means none, which StopTheme and OnApplicationFocus
    /// check before acting.
    /// </summary>
    private Sounds m_CurentTheme = Sounds.TS_Invalid;
    /// <summary>
    /// Last in-game theme chosen, handed to GetRandomFromPlaylist so the next level avoids
    /// repeating it.
    /// </summary>
    private Sounds m_LastIngameThem = Sounds.TS_Invalid;

    static private SfxManager  m_Singleton;
    static private GameObject m_GameObject = null;

    /// <summary>
    /// One cached GameObject per sound, each with a single AudioSource, so replaying a sound
    /// restarts that source rather than layering a second copy.
    /// </summary>
    Dictionary< Sounds, GameObject> m_Sounds = null;
    private Dictionary<Sounds, string> m_Paths = null;

    /// <summary>
    /// Set at the very start of Init, before Init calls Loop, because Loop calls Init and would
    /// otherwise re-enter it without end.
    /// </summary>
    bool m_Initialized = false;

    /// <summary>
    /// Only one delayed sound can be pending; a second PlayDelayedSound call replaces the first.
    /// </summary>
    private Sounds m_DelayedSoundId;

    /// <summary>
    /// 0 means no delayed sound is pending.
    /// </summary>
    float m_DelayedSoundStartTime = 0.0f;
    /// To be added in this list is any sfx played in an asynchronous way, and
    /// the calling part would bet not to be notified of the end of the sound
    /// This is the list that  should be stopped whenever the levels ends, to avoid overlapping
    /// We don't need to add sounds that are part of the game, as those would stop automatically
    /// when the screen changes.
    List<Sounds> m_SfxHandlingList;

    /// <summary>
    /// float.MaxValue means no cricket sound is scheduled; UpdateTheme sets a real time 7.5 seconds
    /// after the stinger ends.
    /// </summary>
    float m_RewardWaitSfxStartTime = float.MaxValue;

    /// <summary>
    /// Holds the last theme's GameObject and keeps it after StopTheme, so FinalTheme's non-null
    /// check only tells whether any theme has been loaded.
    /// </summary>
    GameObject m_MainTheme = null;

    /// <summary>
    /// Takes the result of Play in FinalTheme and is cleared when the stinger ends or is stopped.
    /// </summary>
    bool m_FinalThemePlaying = false;
    GameObject m_FinalTheme = null;
    Sounds m_FinalthemeId = Sounds.TS_Invalid;

    /// <summary>
    /// Rebuilt by InitPlaylist for each level, so removing the last theme in GetRandomFromPlaylist
    /// only affects the current pick.
    /// </summary>
    List<Sounds> m_Playlist = null;
    bool m_AppFocus = true;
    /// <summary>
    /// int.MinValue marks no pending PlayTheme call, since -1 is a real value meaning the menu.
    /// </summary>
    int m_PlayThemeWhenWakeUp = int.MinValue;

    /// <summary>
    /// Builds m_Paths from the enum's public static fields, where each alias is a field of its own.
    /// The ContainsKey check keeps the first name found for each value, and TS_Invalid and Count
    /// fail the range test. Example: TS_WoodImpact_1a maps to "Sfx/TS_WoodImpact_1a".
    /// </summary>
    private void FillPaths() {
		// by declared name: ToString() of a value that has an alias may give the alias
		foreach ( System.Reflection.FieldInfo f in typeof ( Sounds ).GetFields ( System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static ) ) {
			Sounds s = (Sounds) f.GetValue ( null );
			if ( s >= Sounds.TS_BirdImpact_1a && s < Sounds.Count && ! m_Paths.ContainsKey ( s ) ) {
	        	m_Paths [ s ] = "Sfx/" + f.Name;
			}
		}
	}

	/// <summary>
	/// Creates the manager on first use, on a new GameObject named "#SFXManagerObject". It survives
	/// scene loads only once Init has called DontDestroyOnLoad.
	/// </summary>
	static public SfxManager GetInstance () {
		if ( m_Singleton == null ) {
			m_GameObject = new GameObject ("#SFXManagerObject");
			m_Singleton = m_GameObject.AddComponent < SfxManager > ();
		}
		return m_Singleton;
	}

	public Sounds GetLocalizedBuzzVoice ( Sounds _enVoice ){
		// Takes the English line's offset within the English Buzz block and adds the base of the
		// current language's block. Example: TS_Buzz_Nice_1a_en is 6 past TS_Buzz_Better_1a_en, so
		// for FR the result is TS_Buzz_Better_1a_fr plus 6, which is TS_Buzz_Nice_1a_fr. The input
		// must be one of the 22 English Buzz lines for the offset to land on the matching line.
		Sounds _voiceToPlay = (Sounds) ( _enVoice - Sounds.TS_Buzz_Better_1a_en );
		switch ( TextsFile.GetCurrentLang() ) {
		case TextsFile.lang.DE:
			_voiceToPlay += (int) Sounds.TS_Buzz_Better_1a_de;
			break;
		case TextsFile.lang.EN:
			_voiceToPlay += (int) Sounds.TS_Buzz_Better_1a_en;
			break;
		case TextsFile.lang.ES:
			_voiceToPlay += (int) Sounds.TS_Buzz_Better_1a_es;
			break;
		case TextsFile.lang.FR:
			_voiceToPlay += (int) Sounds.TS_Buzz_Better_1a_fr;
			break;
		// There is no Italian, Japanese or Chinese Buzz block, so these languages and any unlisted
		// one get the English line back unchanged.
		case TextsFile.lang.IT:
			_voiceToPlay += (int) Sounds.TS_Buzz_Better_1a_en;
			break;
		case TextsFile.lang.NL:
			_voiceToPlay += (int) Sounds.TS_Buzz_Better_1a_nl;
			break;
		case TextsFile.lang.RU:
			_voiceToPlay += (int) Sounds.TS_Buzz_Better_1a_ru;
			break;
		case TextsFile.lang.JP:
			_voiceToPlay += (int) Sounds.TS_Buzz_Better_1a_en;
			break;
		case TextsFile.lang.CN:
			_voiceToPlay += (int) Sounds.TS_Buzz_Better_1a_en;
			break;
		default:
			_voiceToPlay += (int) Sounds.TS_Buzz_Better_1a_en;
			break;
		}
		return _voiceToPlay;
	}

    public void SetVolume (Sounds name, float volume ) {
		// Unlike the other public methods this does not call Init, so the dictionaries must
		// already exist.
		LoadSound ( name ).GetComponent < AudioSource > ().volume = volume;
    }


    /// <summary>
    /// Returns the cached object when one exists, so the loop argument only takes effect on the
    /// call that first creates the source. Otherwise it needs a path from FillPaths and returns
    /// null for a name without one.
    /// </summary>
    GameObject LoadSound ( Sounds name, bool loop = false ) {
		if ( m_Sounds.ContainsKey ( name ) )  {
			//We already have it return it
			return m_Sounds [ name ];
		}

		//We don't have a sound named name
		if ( ! m_Paths.ContainsKey ( name ) ) {
			Debug.Log ( " this[" + name + "] not in list. At:" + Time.time );
			return null;
		}
		//we create a new gameObject for this Sfx
		GameObject g_Sound = new GameObject ();
		// Names are numbered by cache size, so the first source created is "#SFX_0".
		g_Sound.name = "#SFX_" + m_Sounds.Count;
		
		//Parent the audioSource to this object
		g_Sound.transform.parent = transform.gameObject.transform;
		
		//Add the relative components
		g_Sound.AddComponent < AudioSource > ();

		// Resources.Load returns null when no clip exists at the path; the source is still created
		// and cached without a clip.
		g_Sound.GetComponent < AudioSource > ().clip = Resources.Load ( m_Paths [ name ], typeof ( AudioClip ) ) as AudioClip;
		g_Sound.GetComponent < AudioSource > ().loop = loop;
		// With zero doppler and no play on awake, a source sounds only when Play is called, at a
		// constant pitch.
		g_Sound.GetComponent < AudioSource > ().dopplerLevel = 0.00f;
		g_Sound.GetComponent < AudioSource > ().playOnAwake = false;
	    g_Sound.GetComponent < AudioSource > ().volume = SOUND_DEFAULT_VOLUME;
		//Add the freshly created sound in the dictionary
		m_Sounds [ name ]	= g_Sound;

		//Return it
		return g_Sound;
    }

    /// <summary>
    /// Fixes pitch at 0.8 without playing; that pitch stays until a later Play passes a pitch other
    /// than 1.
    /// </summary>
    public void Speed ( Sounds name ) {
		if ( ! m_Initialized ) {
			Init ();
		}
		
		if ( ! m_Sounds.ContainsKey ( name ) ) {
			LoadSound( name );
		}
		
		//We don't do anything else but set the sound speed
		m_Sounds [ name ].GetComponent < AudioSource > ().pitch = 0.8f;
    }

	/// <summary>
	/// Only sets the loop flag; it neither starts nor stops the sound.
	/// </summary>
	public void Loop ( Sounds name, bool _loop = true ) {
		if ( ! m_Initialized ) {
			Init ();
		}
		
		if ( ! m_Sounds.ContainsKey ( name ) ) {
			LoadSound( name );
		}
		
		//We don't do anything else but set the sound Loop
		m_Sounds [ name ].GetComponent < AudioSource > ().loop = _loop;
    }

	/// <summary>
	/// Returns false without touching the source when IsEnabled rejects the sound, and true once
	/// Play has been issued.
	/// </summary>
	public bool Play ( Sounds name, float pitch = 1.0f, float volume = SfxManager.SOUND_DEFAULT_VOLUME ) {
		if ( ! m_Initialized ) {
			Init ();
		}

		if ( ! IsEnabled ( name ) ) {
			return false;
		}
		
		if ( ! m_Sounds.ContainsKey ( name ) ) {
			LoadSound( name );
		}
		// A pitch of exactly 1 leaves the earlier pitch in place, so a value set by Speed or a
		// previous call persists. Volume, by contrast, is reset on every call, to 0.8 when
		// omitted.
		if ( pitch != 1f ) {
				m_Sounds [ name ].GetComponent < AudioSource > ().pitch = pitch;
		}
		m_Sounds [ name ].GetComponent < AudioSource > ().volume = volume;
		m_Sounds [ name ].GetComponent < AudioSource > ().Play ();
		return true;
    }

    /// <summary>
    /// The listed themes and stingers follow the music switch; everything else, voices included,
    /// follows the sound switch.
    /// </summary>
    bool IsEnabled ( Sounds name ) {
		//DropOrders - When the sounds are off, only the music should play.
		switch ( name ) {
		case Sounds.TS_Menu_YouGotAFriend_1a:
		case Sounds.TS_GenericTheme_1a:
		case Sounds.TS_GenericTheme_2a:
		case Sounds.TS_GenericTheme_3a:
		case Sounds.TS_SpaceTheme_1a:
		case Sounds.TS_WildWest_AndyBirthdayTheme_1a:
		case Sounds.TS_WildWest_YouveGotAFriend_1a:
		case Sounds.TS_Medievel_1a:
		case Sounds.TS_Medievel_2a:
		case Sounds.TS_Prehistoric_1a:
		case Sounds.TS_WinningStinger:
		case Sounds.TS_WinningStinger_0Stars_1a:
		case Sounds.TS_WinningStinger_1Stars_1a:
		case Sounds.TS_WinningStinger_2Stars_1a:
		case Sounds.TS_WinningStinger_3Stars_1a:
			return m_MusicOnOff > 0;
		default:
			return m_SoundOnOff > 0;
		}
    }

    /// <summary>
    /// Asking about a sound not yet loaded creates its source first, which then reports not
    /// playing.
    /// </summary>
    public bool IsPlaying ( Sounds _name ) {
		if ( ! m_Initialized ) {
			Init ();
		}
		
		if ( ! m_Sounds.ContainsKey ( _name ) ) {
			LoadSound( _name );
		}
		return m_Sounds [ _name ].GetComponent < AudioSource > ().isPlaying;
    }

    public void Stop ( Sounds name ) {
		if ( ! m_Initialized ) {
			Init ();
		}
		
		if ( ! m_Sounds.ContainsKey ( name ) ) {
			LoadSound( name );
		}
		m_Sounds [ name ].GetComponent < AudioSource > ().Stop ();
    }

    /// <summary>
    /// Runs its body once; later calls return at once.
    /// </summary>
    public void Init () {
		if ( m_Initialized ) {
			return;
		}
		m_Initialized = true;

		//Init the sounds dictionary
		m_Sounds = new Dictionary< Sounds, GameObject>();
		m_Paths = new Dictionary< Sounds, string > ();
		FillPaths ();

		// Preloads this sound and marks it looping so later Play calls repeat it.
		Loop ( Sounds.TS_HugeBallRoll_1a, true );

		// Keeps the manager and its child sources across scene loads.
		DontDestroyOnLoad ( gameObject );

		if ( null == m_SfxHandlingList ) {
			m_SfxHandlingList = new List< Sounds >();
		}

		if ( null == m_Playlist ) {
			m_Playlist = new List< Sounds >();
		}
    }

    /// <summary>
    /// Runs each frame: first the stinger and cricket timing, then the pending delayed sound, which
    /// fires on the first frame after its start time.
    /// </summary>
    void Update () {
		UpdateTheme ();
		if ( ( m_DelayedSoundStartTime > 0.0f ) && m_DelayedSoundStartTime < Time.time ) {
			// Cleared before Play, so the sound is tried once even if IsEnabled refuses it.
			m_DelayedSoundStartTime = 0.0f;
			Play ( m_DelayedSoundId );
		}
    }

	/// <summary>
	/// The start time is absolute, so a delay of 2 called at time 10 fires on the first frame after
	/// 12.
	/// </summary>
	public void PlayDelayedSound ( Sounds name, float delay ) {
		m_DelayedSoundStartTime = Time.time + delay;
		m_DelayedSoundId = name;
	}


	/// <summary>
	/// Adding a sound already in the list is ignored, so one RemoveFromHandlingList call clears it.
	/// </summary>
	public void AddSfxToHandlingList ( Sounds _sound ) {
		if ( IsInHandlingList ( _sound ) < 0 ) {
			m_SfxHandlingList.Add ( _sound );
		}
	}

	/// <summary>
	/// Determines whether this instance is in handling list the specified _sound.
	/// </summary>
	/// <returns>-1 if not in the list, otherwise the actual index in the list.</returns>
	/// <param name="_sound">_sound.</param>
	int IsInHandlingList ( Sounds _sound ) {
		for ( int i=0; i < m_SfxHandlingList.Count; ++i ) {
			if ( _sound == m_SfxHandlingList[i] ) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Removing a sound not in the list does nothing; with _stop false the sound leaves the list
	/// but keeps playing.
	/// </summary>
	public void RemoveFromHandlingList ( Sounds _sound, bool _stop = true ) {
		int _index = IsInHandlingList ( _sound );
		if (  _index >= 0 ) {
			if ( _stop ) {
				Stop ( _sound );
			}
			m_SfxHandlingList.RemoveAt ( _index );
		}
	}

	public void StopAllSfxInHandlingList () {
		// Walks from the end so RemoveAt doesn't shift entries still to be visited.
		for ( int i = m_SfxHandlingList.Count-1; i >= 0; --i ) {
			Stop ( m_SfxHandlingList[i] );
			m_SfxHandlingList.RemoveAt ( i );
		}
	}

	/// <summary>
	/// Plays the theme.
	/// </summary>
	/// <param name="_levelIndex">_level index: Menu = -1, Level = 0 to 59 </param>
	public void PlayTheme ( int _levelIndex ) {
		if ( ! m_AppFocus ) {  //remember this call to wake up in case the app is in background 
			m_PlayThemeWhenWakeUp = _levelIndex;
			return;
		}
		m_PlayThemeWhenWakeUp = int.MinValue;
		if ( ! m_Initialized ) {
			Init ();
		}

		if ( InfoManager.GetInstance ().GetOptionValue ( InfoManager.OptionsMenu.MUSIC ) != 1 ) {
			return;
		}

		Sounds _themeId = Sounds.TS_Invalid;
		bool _loop = true;
		float _volume =  VOLUME_THEME_GAME;
		if ( 0 > _levelIndex ) {
			if ( Sounds.TS_Menu_YouGotAFriend_1a == m_CurentTheme
			     && null != m_MainTheme && m_MainTheme.GetComponent<AudioSource>().isPlaying) {
				//Already playing
				return;
			}

			_volume =  VOLUME_THEME_MENU;
			_themeId = Sounds.TS_Menu_YouGotAFriend_1a;
			_loop = true;
		} else {
			if ( null != m_MainTheme
		         && m_MainTheme.GetComponent < AudioSource > ().isPlaying
		         && Sounds.TS_Menu_YouGotAFriend_1a != m_CurentTheme ) {
				//Already playing
				return;
			}

			InitPlaylist ( _levelIndex );

			// The first level index and levels 15, 30 and 45 always open with the first playlist
			// entry; other levels draw at random, skipping the last in-game theme. Example: level
			// 20 is episode 1, and if the last theme was TS_GenericTheme_3a it is removed and one
			// of the other three is chosen.
			if ( _levelIndex == LevelSelectionManager.FIRST_LEVEL_INDEX
				|| _levelIndex == 15
				|| _levelIndex == 30
				|| _levelIndex == 45
			) {
				_themeId = m_Playlist[0];
			} else {
				_themeId = GetRandomFromPlaylist ( m_LastIngameThem );
			}
			m_LastIngameThem = _themeId;
		
		}
		PlayThemeMusic ( _themeId, _loop, _volume );
	}

	/// <summary>
	/// Leaves m_MainTheme pointing at the stopped source.
	/// </summary>
	public void StopTheme () {
		if ( Sounds.TS_Invalid == m_CurentTheme ) {
			return;//Nothing to stop
		}
		Stop ( m_CurentTheme );
		m_CurentTheme = Sounds.TS_Invalid;
	}

	/// <summary>
	/// When the stinger's source has stopped, crickets are scheduled 7.5 seconds later. When that
	/// time passes they start looping only if the player is still on the reward screen. Adding them
	/// to the handling list lets StopAllSfxInHandlingList end them.
	/// </summary>
	void UpdateTheme () {
		if ( m_FinalThemePlaying && ! m_FinalTheme.GetComponent < AudioSource > ().isPlaying ) {
			m_FinalThemePlaying = false;
			m_RewardWaitSfxStartTime = Time.time + 7.5f;
			m_FinalTheme = null;
		}

		if ( m_RewardWaitSfxStartTime < Time.time ) {
			m_RewardWaitSfxStartTime = float.MaxValue;
			if ( TouchManager.GetInstance ().m_Environment == TouchManager.Environment.REWARD_SCREEN ) {
				AddSfxToHandlingList ( SfxManager.Sounds.TS_Crickets_1a );
				Loop ( SfxManager.Sounds.TS_Crickets_1a );
				Play ( SfxManager.Sounds.TS_Crickets_1a );
			}
		}
	}
	
	/// <summary>
	/// Stops a playing stinger and then the current theme before loading the new one, so that only
	/// one music source plays. The loop flag only applies if this theme's source is created now; a
	/// cached theme keeps its earlier setting.
	/// </summary>
	void PlayThemeMusic ( Sounds _theme, bool _loop, float _volume ) {
		if ( m_FinalThemePlaying && m_FinalTheme.GetComponent < AudioSource > ().isPlaying ) {
			Stop ( m_FinalthemeId );
			m_FinalThemePlaying = false;
			m_FinalTheme = null;
		}

		StopTheme ();

		if ( Sounds.TS_Invalid != _theme ) {
			m_CurentTheme = _theme;
			m_MainTheme = LoadSound ( _theme, _loop );
			Play ( _theme, 1f, _volume );
		} else {
			Debug.Log ( " Try to  play invalid theme at: " + Time.time );
		}
	}

	/// <summary>
	/// Rebuilds the playlist from the loaded scene if it is empty, then removes the last entry
	/// equal to _exceptThis before picking. Random.value can be exactly 1, which gives an index
	/// equal to Count, and that is reset to 0. Example: with 3 entries, 0.5 gives index 1, while
	/// 1.0 gives 3, reset to 0.
	/// </summary>
	Sounds GetRandomFromPlaylist ( Sounds _exceptThis ) {
		if ( null == m_Playlist || 0 == m_Playlist.Count ) {
			InitPlaylist ( InfoManager.GetInstance ().GetLevelIndex ( Application.loadedLevelName ) );
		}
		int _indexErase = m_Playlist.Count;
		int _index;
		for ( _index = 0; _index < m_Playlist.Count; ++_index ) {
			if ( m_Playlist[_index] == _exceptThis ) {
				_indexErase = _index;
			}
		}
		if ( _indexErase < m_Playlist.Count ) {
			m_Playlist.RemoveAt ( _indexErase );
		}

		float _randomValue = UnityEngine.Random.value;
		int _randomIndex = (int) (_randomValue * m_Playlist.Count );
		if ( _randomIndex >= m_Playlist.Count ) {
			Debug.Log ( " + + + bad rv = " + _randomValue + "; index = " +
			           _randomIndex + " / " + m_Playlist.Count + "; at:" + Time.time );
			_randomIndex = 0;
		}
		return m_Playlist[ _randomIndex ];
	}

	/// <summary>
	/// Stops the stinger and three reward-screen effects and clears both ScoreManager flags. It
	/// then resets the stinger state so UpdateTheme won't schedule crickets for it.
	/// </summary>
	public void StopRewardsScreenSounds () {
		if ( m_FinalThemePlaying && m_FinalTheme.GetComponent < AudioSource > ().isPlaying ) {
			Stop ( m_FinalthemeId );
		}
		Stop ( SfxManager.Sounds.TS_ScoreCounter_1a );
		Stop ( SfxManager.Sounds.TS_Crickets_1a );
		Stop ( SfxManager.Sounds.TS_BuzzPrepare_1a );
		ScoreManager.GetInstance ().m_DoRewardSfx = false;
		ScoreManager.GetInstance ().m_DoIngameSfx = false;
		m_FinalThemePlaying = false;
		m_FinalTheme = null;
	}

	/// <summary>
	/// Acts only with the MUSIC option on, no stinger already running and some theme loaded before.
	/// Stars -1 (failed) and 0 share the 0-star stinger, and values above 3 or below -1 get
	/// TS_WinningStinger. If IsEnabled refuses the sound, the playing flag stays false and no
	/// crickets follow.
	/// </summary>
	public void FinalTheme (int stars) {
		if ( InfoManager.GetInstance ().GetOptionValue ( InfoManager.OptionsMenu.MUSIC ) == 1
		     && ! m_FinalThemePlaying && null != m_MainTheme) {
			StopTheme ();

			Sounds _winningTheme;
			switch (stars) {
			case -1://Level failed
				_winningTheme = SfxManager.Sounds.TS_WinningStinger_0Stars_1a;
				break;
			case 0:
				_winningTheme = SfxManager.Sounds.TS_WinningStinger_0Stars_1a;
				break;
			case 1:
				_winningTheme = SfxManager.Sounds.TS_WinningStinger_1Stars_1a;
				break;
			case 2:
				_winningTheme = SfxManager.Sounds.TS_WinningStinger_2Stars_1a;
				break;
			case 3:
				_winningTheme = SfxManager.Sounds.TS_WinningStinger_3Stars_1a;
				break;
			default:
				_winningTheme = SfxManager.Sounds.TS_WinningStinger;
				break;
			}
			m_FinalthemeId = _winningTheme;
			m_FinalTheme = LoadSound ( _winningTheme );
			m_FinalThemePlaying = Play ( _winningTheme, 1f, VOLUME_THEM_FINAL );
		}
	}

	/// <summary>
	/// The episode is the level index divided by 15 with integer division: 0–14 give 0, 15–29 give
	/// 1, 30–44 give 2 and 45–59 give 3. The menu's -1 truncates to 0. Any other episode is logged
	/// and leaves the playlist empty.
	/// </summary>
	void InitPlaylist ( int _levelIndex ) {
		if ( null == m_Playlist ) {
			m_Playlist = new List< Sounds >();
		}

		int _episodeId = _levelIndex / 15;
		m_Playlist.Clear ();
		switch ( _episodeId ) {
		case 0:
			m_Playlist.Add ( SfxManager.Sounds.TS_SpaceTheme_1a );
			m_Playlist.Add ( SfxManager.Sounds.TS_GenericTheme_1a );
			m_Playlist.Add ( SfxManager.Sounds.TS_GenericTheme_2a );
			m_Playlist.Add ( SfxManager.Sounds.TS_GenericTheme_3a );
			break;
		case 1:
			m_Playlist.Add ( SfxManager.Sounds.TS_WildWest_AndyBirthdayTheme_1a );
			m_Playlist.Add ( SfxManager.Sounds.TS_WildWest_YouveGotAFriend_1a );
			m_Playlist.Add ( SfxManager.Sounds.TS_GenericTheme_3a );
			m_Playlist.Add ( SfxManager.Sounds.TS_GenericTheme_2a );
			break;
		case 2:
			m_Playlist.Add ( SfxManager.Sounds.TS_Medievel_2a );
			m_Playlist.Add ( SfxManager.Sounds.TS_Medievel_1a );
			m_Playlist.Add ( SfxManager.Sounds.TS_GenericTheme_1a );
			m_Playlist.Add ( SfxManager.Sounds.TS_GenericTheme_2a );
			break;
		case 3:
			m_Playlist.Add ( SfxManager.Sounds.TS_Prehistoric_1a );
			m_Playlist.Add ( SfxManager.Sounds.TS_GenericTheme_1a );
			m_Playlist.Add ( SfxManager.Sounds.TS_GenericTheme_2a );
			m_Playlist.Add ( SfxManager.Sounds.TS_GenericTheme_3a );
			break;
		default:
			Debug.Log ( " BIG MISTAKE! episode id = " + _episodeId + "; _levelIndex = " + _levelIndex + "; at" + Time.time );
			break;
		}
	}

	/// <summary>
	/// m_AppFocus is set first so that a replayed PlayTheme sees the app as focused. On regaining
	/// focus a pending PlayTheme call comes first, then a running stinger, then the current theme.
	/// On losing focus the stinger is paused, or failing that the current theme.
	/// </summary>
	void OnApplicationFocus ( bool _value ) {
		m_AppFocus = _value;
		if ( _value ) { //   Status == active
			if ( m_PlayThemeWhenWakeUp > int.MinValue ) {//  when we launch the app "OnApplicationFocus" come before "PlayTheme "
				PlayTheme ( m_PlayThemeWhenWakeUp );
			} else if ( m_FinalThemePlaying && null != m_FinalTheme ) {//  ingame
				m_FinalTheme.GetComponent < AudioSource > ().Play();
			} else if ( null != m_MainTheme && m_CurentTheme != Sounds.TS_Invalid ) { //   menu
				m_MainTheme.GetComponent < AudioSource > ().Play ();
			}
		} else { //  ! status==active
			if ( m_FinalThemePlaying && null != m_FinalTheme ) {//  ingame
				m_FinalTheme.GetComponent < AudioSource > ().Pause ();
			} else if ( null != m_MainTheme && m_CurentTheme != Sounds.TS_Invalid ) { //   menu
				m_MainTheme.GetComponent < AudioSource > ().Pause ();
			}
		}

	}


}
