/*
 * Drives one alien through a per-frame state machine: an opening drop or wait, arrival, idling and
 * fidget animations while facing BuzzManager's position, reacting to aiming and ball hits, falling
 * and balancing under physics, and finally running off and dissolving. Init must run first,
 * because it caches the world center and Buzz distances and picks the opening state. Update then
 * keeps the shadow flat and the scale tied to camera distance, removes aliens that stray too far,
 * and dispatches to one Update method per state. State changes go through SetState, which resets
 * the shared timers and last height and starts the state's clip. Collision callbacks and notify
 * methods either set flags that later Update steps read or call SetState directly. Remove counts
 * the alien once toward score and the managers, and Dissolve spawns an effect and destroys the
 * object.
 */
using System;
using UnityEngine;


public class Alien : MonoBehaviour
{
    //
    // FSM
    public enum LifeState
    {
        /// <summary>
        /// Value before Init picks an opening state; Update returns at once for it and skips the
        /// fall and floor checks.
        /// </summary>
        STATE_UNDEF,
        /// <summary>
        /// Scripted drop, used when InfoManager reports that the level would implode: the alien is
        /// kinematic and moved down from four times its placed height.
        /// </summary>
        STATE_SCENE_BEGIN_ANIM,
        /// <summary>
        /// Landed after the drop; the alien holds here until it is focused or told
        /// GAME_BEGIN_ANIM_DONE through InGameNotify.
        /// </summary>
        STATE_WAIT_TO_BEGIN_NOTIFY,
        /// <summary>
        /// Physics is live here, and the alien waits a random 0.8 to 1.5 seconds before the arrival
        /// animation.
        /// </summary>
        STATE_WAIT_TO_SCENE_STABIL,
        STATE_COMING_TO_SCENE_ANIM,

        STATE_IDLE,
        STATE_BORING,
        /// <summary>
        /// Entered from STATE_BORING's SetState case, which writes m_State here directly when it
        /// picks the middle fidget clip.
        /// </summary>
        STATE_JUMPANDTURNTOBUZZ,

        STATE_UNDER_ATTACK,
        /// <summary>
        /// TARGETTING lasts while aiming notifications keep arriving within 0.2 seconds of each
        /// other; UNDER_ATTACK allows 0.8 seconds.
        /// </summary>
        STATE_TARGETTING,
        STATE_HIT_ME,

        /// <summary>
        /// FALLING through DYING form the exit path: a fall settles into balancing, balancing or
        /// floor contact leads to running away, and running ends in dying and Dissolve.
        /// </summary>
        STATE_FALLING,
        STATE_BALANCING,
        STATE_RUN_AWAY,
        STATE_DYING,

        /// <summary>
        /// Set by Dissolve just before the object is destroyed; no Update case handles it.
        /// </summary>
        STATE_END
    }

    /// <summary>
    /// Progress notice pushed in through InGameNotify; only GAME_BEGIN_ANIM_DONE is acted on, in
    /// STATE_WAIT_TO_BEGIN_NOTIFY, which then stores GAME_PLAY.
    /// </summary>
    public enum GameState
    {
        STATE_UNDEF,
        GAME_BEGIN_ANIM_DONE,
        GAME_PLAY
    }

    /// <summary>
    /// First index of m_Costume; Count sizes that dimension.
    /// </summary>
    public enum CostumeType
    {
        Fairytale,
        Prehistoric,
        Western,
        Zurg,

        Count
    }

    /// <summary>
    /// Third index of m_Costume.
    /// </summary>
    public enum CostumeVariation
    {
        Variation_A,
        Variation_B,
        Variation_C,
        Variation_D,

        Count
    }

    /// <summary>
    /// Second index of m_Costume; Tail is never assigned in FillCostumes, so its slots stay null
    /// and are skipped.
    /// </summary>
    public enum CostumePart
    {
        Helmet,
        Helmet2,
        Sword,
        Tail,
        Shield,

        Count
    }

    /// <summary>
    /// Serves as a height (below it counts as on the floor), as the drop that ends idling, as the
    /// center-of-mass offset, and as a crossfade time in seconds.
    /// </summary>
    private const float GROUND_ZERO = 0.1f;
    /// <summary>
    /// Seconds allowed for the arrival, fidget and balancing states.
    /// </summary>
    private const float STANDARD_ANIM_TIME = 1.7f;
    private const float UNDER_ATTACK_ANIM_TIME = 0.8f;
    /// <summary>
    /// Also used as the per-frame rate factor of the scene-begin drop and as a crossfade time.
    /// </summary>
    private const float TARGETTING_ANIM_TIME = 0.2f;
    private const float RUN_AWAY_THEN_DIE_TIME = 2.9f;
    /// <summary>
    /// Multiplier on Buzz's horizontal distance to the world center; an uncounted alien
    /// horizontally farther than that from the center is removed and dissolved.
    /// </summary>
    private const float FARAWAY_DISTANCE = 2.0f;
    /// <summary>
    /// World units moved per Update call while running, not scaled by frame time.
    /// </summary>
    private const float ALIEN_RUN_SPEED_MUL = 0.05f;
    private const float MAX_LOACAL_ZOOM = 2.5f;
    /// <summary>
    /// Serves both as the minimum seconds between fall checks and as the height drop per check that
    /// counts as falling.
    /// </summary>
    private const float FALLING_CHECKTIME_INTERVAL = 0.02f;

    /// <summary>
    /// Passed to AlienManager.DoRandomVoiceSfx when the alien is counted.
    /// </summary>
    private int m_Id;

    /// <summary>
    /// Changed through SetState, except where STATE_BORING's case overwrites it and where Dissolve
    /// sets STATE_END.
    /// </summary>
    private LifeState m_State = LifeState.STATE_UNDEF;

    //
    // externall notification 
    private GameState m_GameStateNotify = GameState.STATE_UNDEF;

    // for alien counting
    private bool m_AlreadyCounted = false;
    
    // Comming movement
    private Vector3 m_FinalPosition;
    /// <summary>
    /// m_FinalPosition holds where the alien stood when the drop began, and the drop snaps back to
    /// it; this is the start point, with the same x and z and a y four times higher.
    /// </summary>
    private Vector3 m_BeginPosition;

    // IDLE ===
    private float m_MyLastPosY;
    /// <summary>
    /// Height when idling or balancing began; UpdateIdle starts a fall once the alien is more than
    /// GROUND_ZERO below it.
    /// </summary>
    private float m_IdleStartY;
    /// <summary>
    /// Throttle clock shared by ChechForFalling and UpdateFalling; SetState resets it together with
    /// m_MyLastPosY.
    /// </summary>
    private float m_MyLastFallingCheckTime = 0.0f;

    // COLLISION CHECK
    CollisionState m_LastCollision = CollisionState.COL_SOMETHINGELSE;
    /// <summary>
    /// Kind of the latest collision, read together with m_CollisionFlag by the balancing and
    /// running states.
    /// </summary>
    public enum CollisionState
    {
        COL_SOMETHINGELSE,
        COL_METAL,
        COL_FLOOR,
        COL_BALL
    }

    /// <summary>
    /// Set by OnCollisionEnter (for a counted alien only on non-ground contact); cleared on
    /// entering falling or running and when balancing or running consumes it.
    /// </summary>
    private bool m_CollisionFlag = false;
    /// <summary>
    /// Set by metal-tagged contact, or by any contact not matched by the other tags while falling;
    /// it makes CheckForStandOnFloor or balancing send the alien running.
    /// </summary>
    private bool m_MetalCollision = false;

    /// <summary>
    /// Deadline in Time.time seconds for the current state, set by most SetState cases.
    /// </summary>
    private float m_AnimationTimer = 0.0f;
    /// <summary>
    /// Time.time of the last state change; STATE_JUMPANDTURNTOBUZZ waits 0.3 seconds past it before
    /// turning.
    /// </summary>
    private float m_AnimationBeginTime = 0.0f;
    /// <summary>
    /// Clip the current state plays; several states leave as soon as it stops playing.
    /// </summary>
    private string m_CurrentAnimation;

    /// <summary>
    /// Set by UnderAttackNotify; the waiting, arrival, idle and fidget states read and clear it to
    /// enter STATE_TARGETTING.
    /// </summary>
    public bool m_IsFocused { get; private set;}
    /// <summary>
    /// Time.time of the latest UnderAttackNotify, which UpdateUnderAtack measures from.
    /// </summary>
    private float m_LastTimeFocused = 0.0f;
    
    /// <summary>
    /// Run direction: zero runs to the point opposite Buzz, and a positive or negative value runs
    /// to one of the two sideways points; see UpdateRunning.
    /// </summary>
    private float m_RunRightOrLeft = 0.0f;


    /// <summary>
    /// Passed to StarNotifier by Dissolve.
    /// </summary>
    private int m_StarNotifierScoreStack = 150;
    /// <summary>
    /// Time of the last StarNotifier call; once the alien is counted, Update calls StarNotifier
    /// again after more than a second has passed.
    /// </summary>
    private float m_StarNotifierTimeStamp = 0.0f;

    // DIST FROM CAMERA ===
    private Vector3 m_WorldCenter;
    /// <summary>
    /// Holds a ratio in [0, 1): the camera-to-alien distance divided by itself plus
    /// m_BuzzCenterDistance.
    /// </summary>
    private float m_WorldCenterDistance;
    private float m_LocalScale;

    // DIST FROM SCENE BEGIN ===
    private float m_BuzzCenterDistance;


    // __________________________________________________________________________________
    void Start()
    {

    }

    /// <summary>
    /// Clears any pending focus and returns to idle; if the alien is already idle, SetState ignores
    /// the call but the focus is still cleared.
    /// </summary>
    public void SetVulneable()
    {
        m_IsFocused = false;
        SetState( LifeState.STATE_IDLE );
    }

    // ________________________________________________________________________________
    public void Init( int _id )
    {
        // Must run before the first Update, because Update's far-away test and scaling rely on the
        // distances cached here.
        m_Id = _id;

        m_WorldCenter = BuzzManager.GetInstance().m_WorldCenter.transform.position;
        Vector3 buzzPos = BuzzManager.GetInstance().transform.position;
        m_BuzzCenterDistance = ( m_WorldCenter - buzzPos ).magnitude;

        m_GameStateNotify = GameState.STATE_UNDEF;

        m_IsFocused = false;
        m_CollisionFlag = false;
        m_MetalCollision = false;
        m_AlreadyCounted = false;
        m_RunRightOrLeft = 0.0f;
        
        // A horizontal Buzz-to-center distance, with y zeroed, is kept apart from the full one:
        // the full one feeds SetAlienScale and the flat one feeds the far-away test in Update.
        m_WC_y0 = m_WorldCenter;
        m_WC_y0.y = 0.0f;
        buzzPos.y = 0.0f;
        m_BCD_y0 = ( m_WC_y0 - buzzPos ).magnitude;

        // Implosion levels start with the scripted drop; other levels go straight to physics and
        // the arrival wait.
        if( InfoManager.GetInstance().WouldLevelImplode() )
        {
            SetState( LifeState.STATE_SCENE_BEGIN_ANIM );
        }
        else
        {
            SetState( LifeState.STATE_WAIT_TO_SCENE_STABIL );
        }

        // Looping idle clip, played at the shared speed multiplier like the other clips.
        animation[ "alien_static" ].wrapMode = WrapMode.Loop;
        animation[ "alien_static" ].speed = BuzzManager.GetInstance().SPEED_MULTIPLIER;
    }

    // _________________________________________________________________________________________
    void Update()
    {
        if( Time.deltaTime == 0.0f ) return; // to avoid black screen after IMGUI appearance
        //
        // alien shadow
        Transform shadow = this.transform.Find( "Reference/Alien_shadow" );
        // The shadow keeps a fixed world rotation and sits just above y = 0 under the alien, so it
        // stays on the floor while the alien tilts or falls.
        if( shadow != null )
        {
            shadow.transform.rotation = Quaternion.identity;
            shadow.transform.position = new Vector3( this.transform.position.x, 0.005f, this.transform.position.z );
        }

        //
        // visual alien scale
        SetAlienScale();

        if( !m_AlreadyCounted ) // check way from center of the level
        {
            // Example: with Buzz 4 units from the center horizontally, the limit is 8, so an
            // uncounted alien 8.5 units out is counted by Remove and then dissolved.
            m_MyPos_y0 = this.transform.position;
            m_MyPos_y0.y = 0.0f;
            if( ( m_MyPos_y0 - m_WC_y0 ).magnitude > m_BCD_y0 * FARAWAY_DISTANCE )
            {
                Remove();
				Dissolve();
                return;     // die whe too far
            }
        }
        else
        {
            // After counting, the star timestamp is refreshed about once a second; without stars,
            // StarNotifier does nothing else.
            if( Time.time - m_StarNotifierTimeStamp > 1.0f )
            {
                StarNotifier( 25 );
            }
        }
        //
        // FSM
        switch( m_State )
        {
            // Cases that return skip the fall and floor checks after the switch; cases that break
            // run them.
            case LifeState.STATE_UNDEF:

            return;

            case LifeState.STATE_SCENE_BEGIN_ANIM:

                UpdateSceneBeginAnimation();
            return;

            case LifeState.STATE_WAIT_TO_BEGIN_NOTIFY:

                if( m_IsFocused )
                {
                    {
                        // Focus during the landing wait starts physics the same way
                        // STATE_WAIT_TO_SCENE_STABIL's entry does, since entering TARGETTING does
                        // not.
                        this.gameObject.rigidbody.isKinematic = false;
                        this.gameObject.active = false;
                        this.gameObject.active = true;
                        this.gameObject.rigidbody.centerOfMass = Vector3.down * GROUND_ZERO;
                    }
                    m_IsFocused = false;
                    SetState( LifeState.STATE_TARGETTING );
                }
                else if( m_GameStateNotify == GameState.GAME_BEGIN_ANIM_DONE )
                {
                    // Stored as GAME_PLAY so the notice is acted on only once.
                    m_GameStateNotify = GameState.GAME_PLAY;
                    SetState( LifeState.STATE_WAIT_TO_SCENE_STABIL);
                }
                else
                {
                    TurnToBuzz();
                }
            return;

            case LifeState.STATE_WAIT_TO_SCENE_STABIL:

                if( m_IsFocused )
                {
                    m_IsFocused = false;
                    SetState( LifeState.STATE_TARGETTING );
                }
                else if( Time.time > m_AnimationTimer )
                {
                    SetState( LifeState.STATE_COMING_TO_SCENE_ANIM);
                }
                else
                {
                    TurnToBuzz();
                }
            return;

            case LifeState.STATE_COMING_TO_SCENE_ANIM:

                UpdateWelcomeAnimation();
            return;

            case LifeState.STATE_IDLE:

                UpdateIdle();
            break;

            case LifeState.STATE_BORING:

                UpdateBoring();
            break;

            case LifeState.STATE_JUMPANDTURNTOBUZZ:

                UpdateJumpAndTurnToBuzz();
            break;

            case LifeState.STATE_TARGETTING:

                UpdateUnderAtack( true );
            break;

            case LifeState.STATE_UNDER_ATTACK:

                UpdateUnderAtack( false );
            break;

            case LifeState.STATE_HIT_ME:

                UpdateHitMe();
            break;

            case LifeState.STATE_FALLING:

                UpdateFalling();
            return;

            case LifeState.STATE_BALANCING:

                UpdateBallancing();
            break;

            case LifeState.STATE_RUN_AWAY:

                // When running ends in dying, the floor checks are skipped for this frame.
                if( !UpdateRunning() )
                {
                    return;
                }
            break;

            case LifeState.STATE_DYING:

                // DYING's entry sets the deadline to the entry time, so this dissolves on the
                // first later frame in which Time.time has advanced.
                if( Time.time > m_AnimationTimer )
                {
                    Dissolve();
                }
            return;
        }

        // The fall check runs first; the floor and metal checks run only when no fall was detected
        // this frame.
        if( !ChechForFalling() )
        {
            CheckForStandOnFloor();
        }
    }

    // ________________________________________________________________
    void SetAlienScale()
    {
        // Example: if the camera is as far from the alien as the world center is from Buzz, the
        // ratio is 0.5 and the scale is 1.05 + 0.875 = 1.925; the 2.5 cap is reached once the
        // camera is about 4.83 times that distance away.
        Vector3 camDist = CameraManager.GetInstance().transform.position - this.transform.position;
        float dist = camDist.magnitude;
        m_WorldCenterDistance = dist / ( m_BuzzCenterDistance + dist );

        m_LocalScale = 1.05f + m_WorldCenterDistance * 1.75f;
        if( m_LocalScale > MAX_LOACAL_ZOOM ) m_LocalScale = MAX_LOACAL_ZOOM;

        this.transform.localScale = Vector3.one * m_LocalScale;
    }

    // _________________________________________________________________________________________
    void UpdateSceneBeginAnimation()
    {
        // Drops 12 units per second (0.2 × 60 × deltaTime per frame); an alien placed at y = 1
        // starts at y = 4, reaches 1 after 0.25 seconds, and then snaps exactly to its placed
        // position.
        Vector3 myPos = this.gameObject.transform.position;
        myPos.y -= TARGETTING_ANIM_TIME * Time.deltaTime * 60.0f;
        if( myPos.y <= m_FinalPosition.y )
        {
            myPos = m_FinalPosition;
            SetState( LifeState.STATE_WAIT_TO_BEGIN_NOTIFY );
        }
        this.gameObject.transform.position = myPos;
    }

    // _________________________________________________________________________________________
    void UpdateWelcomeAnimation()
    {
        // Focus takes priority over the timer, so aiming interrupts the arrival animation at once.
        if( m_IsFocused )
        {
            m_IsFocused = false;
            SetState( LifeState.STATE_TARGETTING );
        }
        else if( ( Time.time > m_AnimationTimer ) || !this.gameObject.animation.IsPlaying( m_CurrentAnimation ) )
        {
            // Leaves at the 1.7 second deadline, or earlier if the clip stops.
            SetState( LifeState.STATE_IDLE );
        }
        else
        {
            TurnToBuzz();
        }
    }

    // _________________________________________________________________________________________
    void UpdateIdle()
    {
        // The order sets the priority: focus first, then a drop of more than GROUND_ZERO below the
        // idle start height, then the 3 to 8 second idle deadline.
        if( m_IsFocused )
        {
            m_IsFocused = false;
            SetState( LifeState.STATE_TARGETTING );
        }
        else if( m_IdleStartY - this.gameObject.transform.position.y > GROUND_ZERO )
        {
            SetState( LifeState.STATE_FALLING );
        }
        else if( Time.time > m_AnimationTimer )
        {
            SetState( LifeState.STATE_BORING );
        }
        else
        {
            TurnToBuzz();
        }
    }

    //
    //_____________________ ALIEN COSTUME MANAGEING ___________________
    //

    private Transform[,,] m_Costume;
    /// <summary>
    /// Builds the lookup once per alien, and later calls return at once. Slots are [type, part,
    /// variation], with parts 0 Helmet, 1 Helmet2, 2 Sword and 4 Shield; unlisted slots stay null.
    /// Transform.Find returns null for a missing child, so the chained lookups below need the whole
    /// Reference/Hips hierarchy to be present.
    /// </summary>
    void FillCostumes()
    {
        if( m_Costume != null ) return;

        m_Costume = new Transform[ (int)CostumeType.Count, (int)CostumePart.Count, (int)CostumeVariation.Count ];

        Transform reference = this.transform.Find( "Reference" );
        Transform hips = reference.Find( "Hips" );
        Transform head = hips.Find( "Head" );
        Transform rightWrist = hips.Find( "RightShoulder" ).Find( "RightWrist" );
        Transform leftWrist = hips.Find( "LeftShoulder" ).Find( "LeftWrist" );

        // 0 ================= FAIRY TALE
        m_Costume[ 0, 0, 0 ] = head.Find( "alien_helmetA_fairytale" );
        m_Costume[ 0, 0, 1 ] = head.Find( "alien_helmetA_fairytale" );
        m_Costume[ 0, 0, 2 ] = head.Find( "Head_Anthene" );
        m_Costume[ 0, 0, 3 ] = head.Find( "Head_Anthene" );

        m_Costume[ 0, 4, 0 ] = rightWrist.Find( "alien_shield_fairytale" );
        m_Costume[ 0, 4, 1 ] = rightWrist.Find( "alien_shield_fairytale" );
        m_Costume[ 0, 4, 2 ] = rightWrist.Find( "alien_shield_fairytale" );
        m_Costume[ 0, 4, 3 ] = rightWrist.Find( "alien_shield_fairytale" );

        m_Costume[ 0, 2, 0 ] = leftWrist.Find( "alien_sword_fairytale" );
        m_Costume[ 0, 2, 1 ] = leftWrist.Find( "alien_sword_fairytale" );
        m_Costume[ 0, 2, 2 ] = leftWrist.Find( "alien_sword_fairytale" );
        m_Costume[ 0, 2, 3 ] = leftWrist.Find( "alien_sword_fairytale" );

        // 1 == PRE && FAR
        m_Costume[ 1, 0, 0 ] = head.Find( "alien_helmetA_prehistoric" );
        m_Costume[ 1, 0, 1 ] = head.Find( "alien_helmetA_prehistoric" );
        m_Costume[ 1, 0, 2 ] = head.Find( "Head_Anthene" );
        m_Costume[ 1, 0, 3 ] = head.Find( "Head_Anthene" );

        // The other types' shields and swords are children of the fairytale objects under the
        // wrists.
        m_Costume[ 1, 4, 0 ] = rightWrist.Find( "alien_shield_fairytale" ).Find( "alien_shield_prehistoric" );
        m_Costume[ 1, 4, 1 ] = rightWrist.Find( "alien_shield_fairytale" ).Find( "alien_shield_prehistoric" );
        m_Costume[ 1, 4, 2 ] = rightWrist.Find( "alien_shield_fairytale" ).Find( "alien_shield_prehistoric" );
        m_Costume[ 1, 4, 3 ] = rightWrist.Find( "alien_shield_fairytale" ).Find( "alien_shield_prehistoric" );

        m_Costume[ 1, 2, 0 ] = leftWrist.Find( "alien_sword_fairytale" ).Find( "alien_sword_prehistoric" );
        m_Costume[ 1, 2, 1 ] = leftWrist.Find( "alien_sword_fairytale" ).Find( "alien_sword_prehistoric" );
        m_Costume[ 1, 2, 2 ] = leftWrist.Find( "alien_sword_fairytale" ).Find( "alien_sword_prehistoric" );
        m_Costume[ 1, 2, 3 ] = leftWrist.Find( "alien_sword_fairytale" ).Find( "alien_sword_prehistoric" );

        // 2 ================= WESTERN
        m_Costume[ 2, 0, 0 ] = head.Find( "alien_helmetA_western" );
        m_Costume[ 2, 0, 1 ] = head.Find( "alien_helmetB_western" );
        m_Costume[ 2, 0, 2 ] = head.Find( "Head_Anthene" );
        m_Costume[ 2, 0, 3 ] = head.Find( "alien_helmetA_western" );
        // Variation D of this type and of index 3 also fills Helmet2, so both helmets show at
        // once.
        m_Costume[ 2, 1, 3 ] = head.Find( "alien_helmetB_western" );

        m_Costume[ 2, 4, 0 ] = rightWrist.Find( "alien_shield_fairytale" ).Find( "alien_shield_western" );
        m_Costume[ 2, 4, 1 ] = rightWrist.Find( "alien_shield_fairytale" ).Find( "alien_shield_western" );
        m_Costume[ 2, 4, 2 ] = rightWrist.Find( "alien_shield_fairytale" ).Find( "alien_shield_western" );
        m_Costume[ 2, 4, 3 ] = rightWrist.Find( "alien_shield_fairytale" ).Find( "alien_shield_western" );

        m_Costume[ 2, 2, 0 ] = leftWrist.Find( "alien_sword_fairytale" ).Find( "alien_sword_western" );
        m_Costume[ 2, 2, 1 ] = leftWrist.Find( "alien_sword_fairytale" ).Find( "alien_sword_western" );
        m_Costume[ 2, 2, 2 ] = leftWrist.Find( "alien_sword_fairytale" ).Find( "alien_sword_western" );
        m_Costume[ 2, 2, 3 ] = leftWrist.Find( "alien_sword_fairytale" ).Find( "alien_sword_western" );

        // 3 ================= SPACE
        m_Costume[ 3, 0, 0 ] = head.Find( "alien_helmetA_space" );
        // Index 3 is CostumeType.Zurg, whose parts SetCostume shows through InfoManager.
        m_Costume[ 3, 0, 1 ] = head.Find( "alien_helmetB_space" );
        m_Costume[ 3, 0, 2 ] = head.Find( "Head_Anthene" );
        m_Costume[ 3, 0, 3 ] = head.Find( "alien_helmetA_space" );
        m_Costume[ 3, 1, 3 ] = head.Find( "alien_helmetB_space" );

        m_Costume[ 3, 4, 0 ] = rightWrist.Find( "alien_shield_fairytale" ).Find( "alien_shield_space" );
        m_Costume[ 3, 4, 1 ] = rightWrist.Find( "alien_shield_fairytale" ).Find( "alien_shield_space" );
        m_Costume[ 3, 4, 2 ] = rightWrist.Find( "alien_shield_fairytale" ).Find( "alien_shield_space" );
        m_Costume[ 3, 4, 3 ] = rightWrist.Find( "alien_shield_fairytale" ).Find( "alien_shield_space" );

        m_Costume[ 3, 2, 0 ] = leftWrist.Find( "alien_sword_fairytale" ).Find( "alien_sword_space" );
        m_Costume[ 3, 2, 1 ] = leftWrist.Find( "alien_sword_fairytale" ).Find( "alien_sword_space" );
        m_Costume[ 3, 2, 2 ] = leftWrist.Find( "alien_sword_fairytale" ).Find( "alien_sword_space" );
        m_Costume[ 3, 2, 3 ] = leftWrist.Find( "alien_sword_fairytale" ).Find( "alien_sword_space" );
    }

    /// <summary>
    /// Hides every part of every type, then shows each non-null part of the chosen type and
    /// variation, Zurg parts through InfoManager.SetVisibility and others by activating their game
    /// object; for example, Western with Variation_D shows helmets A and B plus the western shield
    /// and sword.
    /// </summary>
    public void SetCostume( CostumeType type, CostumeVariation variation )
    {
        FillCostumes();

        HideAllCostumes();
        for( int part = 0; part < (int)CostumePart.Count; ++part )
        {
            if( m_Costume[ (int)type, part, (int)variation ] != null )
            {
                if( type == CostumeType.Zurg )
                {
                    InfoManager.GetInstance().SetVisibility( m_Costume[ (int)type, part, (int)variation ], true );
                }
                else
                {
                    m_Costume[ (int)type, part, (int)variation ].gameObject.active = true;
                }
            }
        }
    }

    /// <summary>
    /// Needs m_Costume filled, which holds here because its caller, SetCostume, runs FillCostumes
    /// first.
    /// </summary>
    void HideAllCostumes()
    {
        for( int type = 0; type < (int)CostumeType.Count; ++type )
        {
            for( int part = 0; part < (int)CostumePart.Count; ++part )
            {
                for( int variation = 0; variation < (int)CostumeVariation.Count; ++variation )
                {
                    if( m_Costume[ type, part, variation ] != null )
                    {
                        InfoManager.GetInstance().SetVisibility( m_Costume[ type, part, variation ], false );
                    }
                }
            }
        }
    }

    // _________________________________________________________________________________________
    void UpdateBoring()
    {
        // Same exits as the arrival animation: focus first, then the 1.7 second deadline or the
        // end of the clip.
        if( m_IsFocused )
        {
            m_IsFocused = false;
            SetState( LifeState.STATE_TARGETTING );
        }
        else if( ( Time.time > m_AnimationTimer ) || !this.gameObject.animation.IsPlaying( m_CurrentAnimation ) )
        {
            SetState( LifeState.STATE_IDLE );
        }
        else
        {
            TurnToBuzz();
        }
    }

    // _________________________________________________________________________________________
    void UpdateJumpAndTurnToBuzz()
    {
        // Turning is held back for the first 0.3 seconds of the clip, so the alien keeps its
        // heading during that part.
        if( m_IsFocused )
        {
            m_IsFocused = false;
            SetState( LifeState.STATE_TARGETTING );
        }
        else if( ( Time.time > m_AnimationTimer ) || !this.gameObject.animation.IsPlaying( m_CurrentAnimation ) )
        {
            SetState( LifeState.STATE_IDLE );
        }
        else if( Time.time > ( m_AnimationBeginTime + 0.3f ) )
        {
            TurnToBuzz();
        }
    }

    /// <summary>
    /// Moves to the longer 0.8 second reaction state; UpdateUnderAtack still measures from the last
    /// UnderAttackNotify.
    /// </summary>
    public void AttackFocusedAlien()
    {
        SetState( LifeState.STATE_UNDER_ATTACK );
    }

    // _________________________________________________________________________________________
    void UpdateUnderAtack( bool justTargetting )
    {
        // Example: if the alien was last focused at t = 10, targeting ends after t = 10.2 and
        // under-attack after t = 10.8, unless another UnderAttackNotify moves the time forward.
        if( Time.time - m_LastTimeFocused > ( justTargetting ? TARGETTING_ANIM_TIME : UNDER_ATTACK_ANIM_TIME ) )
        {
            m_IsFocused = false;
            SetState( LifeState.STATE_IDLE );
        }
        else
        {
            TurnToBuzz();
        }
    }

    // _________________________________________________________________________________________
    void TurnToBuzz()
    {
        // Only the horizontal heading matters; the rotation is replaced outright, which removes
        // any tilt.
        Vector3 toBuzz = BuzzManager.GetInstance().GetPosition() - gameObject.transform.position;
        toBuzz.y = 0;  // otherwise he will be upside down (underwater)
        this.transform.rotation = Quaternion.LookRotation( toBuzz );
    }

    // _________________________________________________________________________________________
    void UpdateHitMe()
    {
        // After the 0.7 second hit deadline, physics is switched back on with the lowered center
        // of mass before the alien idles.
        if( Time.time > m_AnimationTimer )
        {
            {
                this.gameObject.rigidbody.isKinematic = false;
                this.gameObject.rigidbody.centerOfMass = Vector3.down * GROUND_ZERO;
            }
            m_IsFocused = false;
            SetState( LifeState.STATE_IDLE );
        }
    }

    // _________________________________________________________________________________________
    bool ChechForFalling()
    {
        // Runs at most once per 0.02 seconds. Example: y goes from 1.00 to 0.97 between checks, a
        // drop of 0.03 > 0.02, so the alien enters STATE_FALLING, whose SetState call records the
        // new height.
        if( m_MyLastFallingCheckTime + FALLING_CHECKTIME_INTERVAL > Time.time ) return false;
        m_MyLastFallingCheckTime = Time.time;

        float myNewPosY = this.gameObject.transform.position.y;
        if( m_MyLastPosY - myNewPosY > FALLING_CHECKTIME_INTERVAL )
        {
            SetState( LifeState.STATE_FALLING );
            return true;
        }
        // The height is stored only when no fall was found; a fall leaves that to SetState.
        m_MyLastPosY = myNewPosY;
        return false;
    }

    // _________________________________________________________________________________________
    bool CheckForStandOnFloor()
    {
        // A height below GROUND_ZERO counts as the floor and starts running away, unless the alien
        // is balancing or already running; balancing checks floor and metal itself when its timer
        // ends.
        if( this.gameObject.transform.position.y < GROUND_ZERO &&
            m_State != LifeState.STATE_BALANCING &&
            m_State != LifeState.STATE_RUN_AWAY )
        {
            SetState( LifeState.STATE_RUN_AWAY );
            return true;
        }

        // The metal flag is kept while balancing so UpdateBallancing can consume it.
        if( m_MetalCollision && m_State != LifeState.STATE_BALANCING )
        {
            m_MetalCollision = false;
            SetState( LifeState.STATE_RUN_AWAY );
            return true;
        }
        return false;
    }

    // _________________________________________________________________________________________
    void UpdateBallancing()
    {
        // Waits out the landing (1.7 seconds, or 0.3 once counted). Then a pending metal or floor
        // collision, floor height, the metal flag, or being counted each lead to running away;
        // otherwise the alien settles back to idle.
        if( Time.time > m_AnimationTimer )
        {
            if( m_CollisionFlag )
            {
                if( m_LastCollision == CollisionState.COL_METAL || m_LastCollision == CollisionState.COL_FLOOR )
                {
                    m_CollisionFlag = false;
                    SetState( LifeState.STATE_RUN_AWAY );
                    return;
                }
            }

            if( this.gameObject.transform.position.y < GROUND_ZERO )
            {
                SetState( LifeState.STATE_RUN_AWAY );
            }
            else if( m_MetalCollision || m_AlreadyCounted )
            {
                m_MetalCollision = false;
                SetState( LifeState.STATE_RUN_AWAY );
            }
            else
            {
                SetState( LifeState.STATE_IDLE );
            }
        }
    }

    // _________________________________________________________________________________________
    void UpdateFalling()
    {
        // Uses its own 0.025 second throttle on the clock shared with ChechForFalling. Example: y
        // from 2.000 to 1.995 between checks is a drop under 0.01, so the fall has stopped and
        // balancing begins; a rise also counts as stopped.
        const double TYPICAL_STACK_INTERVAL = 0.025;

        if( m_MyLastFallingCheckTime + TYPICAL_STACK_INTERVAL > Time.time ) return;
        m_MyLastFallingCheckTime = Time.time;

        float newHeight = this.gameObject.transform.position.y;
        if( m_MyLastPosY - newHeight < 0.01f )
        {
            SetState( LifeState.STATE_BALANCING );
        }
        m_MyLastPosY = newHeight;
    }

    // _________________________________________________________________________________________
    bool UpdateRunning()
    {
        // Returns false after switching to dying, so Update skips the floor checks, and true after
        // a normal step.
        if( Time.time > m_AnimationTimer )
        {
            SetState( LifeState.STATE_DYING );
            return false;
        }

        // A non-floor hit while running toggles between the straight-back run and a random side;
        // floor hits are ignored here.
        if( m_CollisionFlag && m_LastCollision != CollisionState.COL_FLOOR )
        {
            m_CollisionFlag = false;
            if( m_RunRightOrLeft == 0.0f )
            {
                m_RunRightOrLeft = UnityEngine.Random.value - 0.5f;
            }
            else
            {
                m_RunRightOrLeft = 0.0f;
            }
        }

        // Targets are built from Buzz's position about the world origin, not the world center.
        // Example: Buzz at x = 1, z = 0 gives x, z of (-2, 0) when the direction is zero, (0, -2)
        // when it is positive and (0, 2) when it is negative.
        Vector3 runTarget = BuzzManager.GetInstance().GetPosition();
        if( m_RunRightOrLeft == 0.0f )
        {
            runTarget.x *= -2.0f;
            runTarget.z *= -2.0f;
        }
        else if( m_RunRightOrLeft > 0.0f )
        {
            float x = runTarget.x;
            runTarget.x = runTarget.z * 2.0f;
            runTarget.z = x * -2.0f ;
        }
        else
        {
            float x = runTarget.x;
            runTarget.x = runTarget.z * -2.0f;
            runTarget.z = x * 2.0f ;
        }

        Vector3 toTarget = runTarget - this.gameObject.transform.position;
        toTarget.y = 0.0f;
        if( toTarget.x * toTarget.x + toTarget.z * toTarget.z < 1.0f ) // too close - die
        {
            SetState( LifeState.STATE_DYING );
            return false;
        }
        this.transform.rotation = Quaternion.LookRotation( toTarget );

        toTarget.Normalize();
        // Steps 0.05 units per call along the flattened direction, leaving y unchanged.
        Vector3 newAlienPos = this.gameObject.transform.position + toTarget * ALIEN_RUN_SPEED_MUL;
        this.gameObject.transform.position = newAlienPos;

        return true;
    }

    // _________________________________________________________________________________________
    public void SetState( LifeState _state )
    {
        // Repeating the current state does nothing, so entry effects and timers are not restarted.
        // Each real change resets the fall-check clock and height and stamps the state start time
        // before the per-state setup.
        if( m_State == _state ) return;
        m_State = _state;

        m_MyLastFallingCheckTime = Time.time;
        m_MyLastPosY = this.gameObject.transform.position.y;
        m_AnimationBeginTime = Time.time;

        switch( _state )
        {
            case LifeState.STATE_SCENE_BEGIN_ANIM:

                this.gameObject.rigidbody.isKinematic = true;
                m_FinalPosition = this.gameObject.transform.position;
                m_BeginPosition = m_FinalPosition;
                // Example: an alien placed at y = 1 starts at y = 4, and UpdateSceneBeginAnimation
                // brings it back down.
                m_BeginPosition.y = m_FinalPosition.y * 4.0f;
                this.gameObject.transform.position = m_BeginPosition;

                m_CurrentAnimation = "alien_falling";
                animation[ m_CurrentAnimation ].speed = BuzzManager.GetInstance().SPEED_MULTIPLIER;
                this.gameObject.animation.Play( m_CurrentAnimation );
            break;

            case LifeState.STATE_WAIT_TO_BEGIN_NOTIFY:

                m_CurrentAnimation = "alien_landingfromfall";
                animation[ m_CurrentAnimation ].speed = BuzzManager.GetInstance().SPEED_MULTIPLIER;
                this.gameObject.animation.Play( m_CurrentAnimation );
            break;
            case LifeState.STATE_WAIT_TO_SCENE_STABIL:

                {
                    // Switches the waiting alien to physics, with its center of mass lowered by
                    // GROUND_ZERO below the origin.
                    this.gameObject.rigidbody.isKinematic = false;
                    this.gameObject.active = false;
                    this.gameObject.active = true;
                    this.gameObject.rigidbody.centerOfMass = Vector3.down * GROUND_ZERO;
                }

                // Random wait in [0.8, 1.5] seconds before the arrival animation.
                m_AnimationTimer = Time.time + UnityEngine.Random.Range( UNDER_ATTACK_ANIM_TIME, 1.5f );

                m_CurrentAnimation = "alien_landingfromfall";
                animation[ m_CurrentAnimation ].speed = BuzzManager.GetInstance().SPEED_MULTIPLIER;
                this.gameObject.animation.CrossFade( m_CurrentAnimation, 0.3f );
            break;
            
            case LifeState.STATE_COMING_TO_SCENE_ANIM:
                
                m_CurrentAnimation = "alien_startlevel";
                animation[ m_CurrentAnimation ].speed = BuzzManager.GetInstance().SPEED_MULTIPLIER;
                this.gameObject.animation.CrossFade( m_CurrentAnimation, 0.3f );
                // The static clip is queued to follow the arrival clip with a 0.2 second fade.
                this.gameObject.animation.CrossFadeQueued( "alien_static", TARGETTING_ANIM_TIME );
                m_AnimationTimer = Time.time + STANDARD_ANIM_TIME;
            break;
            
            // _________________________________________________________________________________________
            case LifeState.STATE_IDLE:
                {
                    m_IdleStartY = this.gameObject.transform.position.y;
                
                    // The integer Random.Range(0, 6) yields 0 to 5, so idling lasts 3 to 8 whole
                    // seconds before a fidget.
                    m_AnimationTimer = Time.time + 3.0f + UnityEngine.Random.Range(0, 6);
                
                    // When idle is entered from another clip, that clip is replayed and faded into
                    // the static loop over 0.1 seconds; m_CurrentAnimation still names the
                    // previous clip here and is updated just after.
                    if( !animation.IsPlaying( "alien_static" ) )
                    {
                        this.gameObject.animation.Play( m_CurrentAnimation );
                        this.gameObject.animation.CrossFade( "alien_static", GROUND_ZERO );
                    }

                    m_CurrentAnimation = "alien_static";
                }
            break;

            case LifeState.STATE_BORING:
            {
                // The value lies in [0, 6): below 1 (about one in six) picks A, above 5 (about one
                // in six) picks C, and the rest picks B and overwrites m_State with
                // STATE_JUMPANDTURNTOBUZZ without a second SetState.
                float rndAnim = UnityEngine.Random.value * 6.0f;
                if( rndAnim < 1.0f )
                {
                    m_CurrentAnimation = "alienboringA";
                }
                else if( rndAnim > 5.0f )
                {
                    m_CurrentAnimation = "alienboringC";
                }
                else
                {
                    m_CurrentAnimation = "alienboringB";
                    m_State = LifeState.STATE_JUMPANDTURNTOBUZZ;
                }

                m_AnimationTimer = Time.time + STANDARD_ANIM_TIME;
                animation[ m_CurrentAnimation ].speed = BuzzManager.GetInstance().SPEED_MULTIPLIER;
                this.gameObject.animation.CrossFade( m_CurrentAnimation, GROUND_ZERO );
                this.gameObject.animation.CrossFadeQueued( "alien_static", TARGETTING_ANIM_TIME );
            }
            break;

            // _________________________________________________________________________________________
            case LifeState.STATE_UNDER_ATTACK:
            case LifeState.STATE_TARGETTING:
                
                // Both attack states share the shield clip and differ only in how long
                // UpdateUnderAtack lets them last.
                m_CurrentAnimation = "alien_idleshield";
                animation[ m_CurrentAnimation ].speed = BuzzManager.GetInstance().SPEED_MULTIPLIER;
                this.gameObject.animation.CrossFade( m_CurrentAnimation, GROUND_ZERO );
                m_AnimationTimer = Time.time + UNDER_ATTACK_ANIM_TIME;
            break;

            // _________________________________________________________________________________________
            case LifeState.STATE_HIT_ME:

                // Picks one of two footstep loops with equal chance.
                SfxManager.Sounds footsteps = UnityEngine.Random.value < 0.5f ? SfxManager.Sounds.Footsteps_Sandal_loop :
                                                                             SfxManager.Sounds.Footsteps_Combat_loop;
                SfxManager.GetInstance().Play( footsteps, 1.0f, SfxManager.VOLUME_INGAMESFX_ALIEN );

                m_CurrentAnimation = "alien_hitshield";
                // AlienManager places a kinematic barrier at this alien's transform.
                AlienManager.GetInstance().CreateKinematicBarrier( this.transform );
                
                m_AnimationTimer = Time.time + 0.7f;
                animation[ m_CurrentAnimation ].speed = BuzzManager.GetInstance().SPEED_MULTIPLIER;
                this.gameObject.animation.CrossFade( m_CurrentAnimation, TARGETTING_ANIM_TIME );
                this.gameObject.animation.CrossFadeQueued( "alien_static", 0.3f );
            break;

            // _________________________________________________________________________________________
            case LifeState.STATE_FALLING:

                // Collisions from before the fall are dropped, so balancing reacts only to what is
                // hit during the fall.
                m_CollisionFlag = false;

                m_CurrentAnimation = "alien_falling";
                animation[ m_CurrentAnimation ].speed = BuzzManager.GetInstance().SPEED_MULTIPLIER;
                this.gameObject.animation.Play( m_CurrentAnimation );
            break;

            // _________________________________________________________________________________________
            case LifeState.STATE_BALANCING:

                // Balancing records its start height, as idling does.
                m_IdleStartY = this.gameObject.transform.position.y;

                m_CurrentAnimation = "alien_landingfromfall";
                animation[ m_CurrentAnimation ].speed = BuzzManager.GetInstance().SPEED_MULTIPLIER;
                this.gameObject.animation.Play( m_CurrentAnimation );

                // A 1.7 second landing, cut to 0.3 seconds once the alien has been counted.
                m_AnimationTimer = Time.time + STANDARD_ANIM_TIME;
                if( m_AlreadyCounted ) // implosion
                {
                    m_AnimationTimer = Time.time + 0.3f;
                }
            break;

            // _________________________________________________________________________________________
            case LifeState.STATE_RUN_AWAY:
                
                m_CollisionFlag = false;

                // Entering a run picks a random side when the direction is zero; an existing
                // nonzero side is kept.
                if( m_RunRightOrLeft == 0.0f )
                {
                    m_RunRightOrLeft = UnityEngine.Random.value - 0.5f;
                }

                m_CurrentAnimation = "run";
                animation[ m_CurrentAnimation ].wrapMode = WrapMode.Loop;
                // The run clip loops and plays a quarter faster than the other clips.
                animation[ m_CurrentAnimation ].speed = BuzzManager.GetInstance().SPEED_MULTIPLIER * 1.25f;
                this.gameObject.animation.CrossFade( m_CurrentAnimation, 0.3f );
                
                m_AnimationTimer = Time.time + RUN_AWAY_THEN_DIE_TIME;
            break;
            
            // _________________________________________________________________________________________
            case LifeState.STATE_DYING:
                // A deadline equal to the entry time makes Update dissolve the alien on the next
                // frame with a later Time.time.
                m_AnimationTimer = Time.time;
            break;
        }
    }

    public LifeState GetState()
    {
        return m_State;
    }

    /// <summary>
    /// Only stored; STATE_WAIT_TO_BEGIN_NOTIFY's Update case reads it.
    /// </summary>
    public void InGameNotify( GameState _state )
    {
        m_GameStateNotify = _state;
    }

    // _________________________________________________________________________________________
    public void UnderAttackNotify()
    {
        // Each call renews the timestamp UpdateUnderAtack measures from, so repeated calls keep a
        // targeted alien in its state.
        m_IsFocused = true;
        m_LastTimeFocused = Time.time;
    }
    
    // _________________________________________________________________________________________
    public void ShootedBallNotify()
    {
        // Starts the hit reaction at once from whatever state the alien is in, unless it is
        // already in STATE_HIT_ME.
        SetState( LifeState.STATE_HIT_ME );
    }

    // ********************************COLLISION***********************
    // _________________________________________________________________________________________
    void OnCollisionEnter( Collision col )
    {
        // Once counted, ground contact is ignored and any other contact is recorded only as
        // SOMETHINGELSE, without counting again.
        if( m_AlreadyCounted )
        {
            if( col.collider.tag != "GroundTag" )
            {
                m_CollisionFlag = true;
                m_LastCollision = CollisionState.COL_SOMETHINGELSE;
            }
            return; // do not hit counted again
        }
        m_CollisionFlag = true;
        
        string colTag = col.collider.tag;
        // Metal-like and visual-static contacts count the alien and raise the metal flag that
        // sends it running.
        if( colTag == "Block_Metal" || colTag == "Block_MetalDynamic" || colTag == "Block_Accelerated" ||
            colTag == "VisualStatic" )
        {
            Remove();
            m_LastCollision = CollisionState.COL_METAL;
            m_MetalCollision = true;
            SfxManager.GetInstance().Play( SfxManager.Sounds.TS_AlienSqueak_1a, 1.0f, SfxManager.VOLUME_INGAMESFX_ALIEN );
       }
        else if( colTag == "BallTag" )
        {
            // A ball hit is recorded without counting the alien.
            m_LastCollision = CollisionState.COL_BALL;
        }
        else if( colTag == "GroundTag" )
        {
            Remove();
            m_LastCollision = CollisionState.COL_FLOOR;
            SfxManager.GetInstance().Play( SfxManager.Sounds.TS_AlienSqueak_1a, 1.0f, SfxManager.VOLUME_INGAMESFX_ALIEN );
        }
        else if( m_State == LifeState.STATE_FALLING )  // implosion
        {
            // While falling, contact with anything not matched above is treated like metal.
            Remove();
            m_MetalCollision = true;
            m_LastCollision = CollisionState.COL_METAL;
        }
        else
        {
            m_LastCollision = CollisionState.COL_SOMETHINGELSE;
        }
    }
    // ********************************COLLISION***********************

    // _______________________________________________________________________________
    // _______________________________________________________________________________
    public void Dissolve()
    {
        // Counts the alien if it is not yet counted, marks it STATE_END, spawns the disappear
        // effect from Resources at its position, and destroys its game object.
        Remove();
        StarNotifier( m_StarNotifierScoreStack );
        m_State = LifeState.STATE_END;
        GameObject o = (GameObject) Resources.Load( "Prefabs/Game_Logic/Effects/FX_Block_Disappear", typeof( GameObject ) );
        Instantiate( o, transform.position, Quaternion.identity );
        Destroy( this.gameObject );
    }

    // _______________________________________________________________________________
    // _______________________________________________________________________________
    void StarNotifier( int score, bool withStars = false )
    {
        // Always stamps the time Update uses for its once-a-second call; only with withStars does
        // it spawn the blue, red, orange and green star effects from Resources, each GROUND_ZERO
        // above the alien.
        m_StarNotifierTimeStamp = Time.time;

        if( withStars )
        {
            {
                GameObject o = (GameObject) Resources.Load( "Prefabs/Game_Logic/Effects/FX_StarBlue", typeof( GameObject ) );
                Vector3 pos = this.transform.position + Vector3.up * GROUND_ZERO;
                Instantiate( o, pos, Quaternion.identity );
            }
            {
                GameObject o = (GameObject) Resources.Load( "Prefabs/Game_Logic/Effects/FX_StarRed", typeof( GameObject ) );
                Vector3 pos = this.transform.position + Vector3.up * GROUND_ZERO;
                Instantiate( o, pos, Quaternion.identity );
            }
            {
                GameObject o = (GameObject) Resources.Load( "Prefabs/Game_Logic/Effects/FX_StarOrange", typeof( GameObject ) );
                Vector3 pos = this.transform.position + Vector3.up * GROUND_ZERO;
                Instantiate( o, pos, Quaternion.identity );
            }
            {
                GameObject o = (GameObject) Resources.Load( "Prefabs/Game_Logic/Effects/FX_StarGreen", typeof( GameObject ) );
                Vector3 pos = this.transform.position + Vector3.up * GROUND_ZERO;
                Instantiate( o, pos, Quaternion.identity );
            }
        }
    }

    /// <summary>
    /// Horizontal copies used by the far-away test: the alien's position, the world center and
    /// Buzz's distance to it, each with y zeroed.
    /// </summary>
    private Vector3 m_MyPos_y0;
    private Vector3 m_WC_y0;
    private float m_BCD_y0;

    // _______________________________________________________________________________
    // _______________________________________________________________________________
    void Remove()
    {
        // Counts the alien once; the m_AlreadyCounted guard turns later calls from collisions,
        // Update or Dissolve into no-ops. Counting adds the score popup and counter, informs
        // AlienManager and GUI_AlienManager, spawns stars, and plays the squeak and a voice.
        if( !m_AlreadyCounted )
        {
            ScoreManager.GetInstance().AddPopup( ScoreManager.ALIEN_COST, transform.position );
            StarNotifier( 50 );
            ActionGUIManager.GetInstance().EndAimingTutorial();
            m_AlreadyCounted = true;
            AlienManager.GetInstance().RemoveOne();
            GUI_AlienManager.GetInstance().KillAlien( this.transform.position );
            StarNotifier( 0, true );
            ScoreManager.GetInstance().AddScore( 1, ScoreManager.counter.ALIEN );
            SfxManager.GetInstance().Play( SfxManager.Sounds.TS_AlienSqueak_1a, 1.0f, SfxManager.VOLUME_INGAMESFX_ALIEN );
            AlienManager.GetInstance().DoRandomVoiceSfx( m_Id );
        }
    }

    // _______________________________________________________________________________
    // _______________________________________________________________________________
    public bool IsCollectibleCountable()
    {
        // False only for an alien that is both counted and running away.
        return !m_AlreadyCounted || m_State != LifeState.STATE_RUN_AWAY;
    }

}
