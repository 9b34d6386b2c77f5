/*
 * Drives one physics block of a level from setup to destruction. Init sets type-specific hit
 * points, physics material and kinematic state. NetSettings reads joints and BlockSetter options.
 * AfterInit then either starts a drop-in animation or goes straight to play. Update dispatches on
 * m_State each frame. Collisions, triggers, shot notifications and BlockManager calls lead to
 * Dissolve, which scores the block, notifies BlockManager and destroys it. AfterInit reads the
 * holder flag that other blocks' NetSettings set, so it gives the intended result only after
 * NetSettings has run on every joint owner.
 */
using UnityEngine;

public class Block : MonoBehaviour 
{
	/// <summary>
	/// Minimum relative collision speed for OnCollisionEnter to react to a contact with anything
	/// not tagged BallTag; ball contacts pass at any speed.
	/// </summary>
	private const float BLOCK_MINIMUM_DAMAGE_TO_BREAK = 0.85f;
	/// <summary>
	/// Height lost per frame during the begin animation; SetState also uses it as the glass
	/// short-kinematic window in seconds.
	/// </summary>
	public const float  BLOCK_BEGIN_ANIM_FALLING_SPEED = 0.2f;
	/// <summary>
	/// Seconds after entering STATE_PLAY through SetState during which OnCollisionEnter ignores
	/// every contact, measured from m_BeginAnimationDelay.
	/// </summary>
	private const float BLOCK_SCENE_BEGIN_INACTIVE_TIME = 0.5f; 
	/// <summary>
	/// Delay in seconds between a wood block touching metal or ground and its dissolve.
	/// </summary>
	private const float BLOCK_FLOOR_COLISION_DEATH_TIME = 0.25f;
	private const float BLOCK_METAL_BLINK_SPEED_MULL = 6f;
	/// <summary>
	/// Once m_State is STATE_REPLAY, the setup methods, ShootedBallNotify and SetState return at
	/// once, and Update only runs UpdateBlockMain. STATE_END is set by Dissolve and never left.
	/// </summary>
	public enum BlockState
    {
        STATE_BEGIN_ANIM = 0,
        STATE_WAIT_TO_TURN_TO_GAME,
        STATE_PLAY,
        STATE_SHORT_KINEMATIC,
        STATE_SHORT_KINEMATIC_GLASS,
        STATE_DEATH_TIMER,
        STATE_END,
        STATE_REPLAY, 
    }
	/// <summary>
	/// Init chooses hit points and physics material from this, and OnCollisionEnter, Dissolve and
	/// UpdateBlockPlay branch on it.
	/// </summary>
	public enum BlockType
    {
        BLOCK_METAL = 0,
        BLOCK_WOOD,
        BLOCK_WOOD_LIGHT,
        BLOCK_WOOD_HEAVY,
        BLOCK_METAL_DYNAMIC,
        BLOCK_GLASS, 
        BLOCK_BISCUIT,
        BLOCK_BONUS_BUZZ,
        BLOCK_BONUS_LASER,
        
    }
		
	///////////////////////////////////////////////////////////////
	BlockState	m_State			= BlockState.STATE_BEGIN_ANIM;
	/// <summary>
	/// Assigned only in Init.
	/// </summary>
	public BlockType   m_MyType	{		// Type of the block
		get;
		private set;
	}  
	///////////////////////////////////////////////////////////////

    public BlockState   State       {       get { return m_State; }  }
    
	/// <summary>
	/// Here it is read only by GetId and the log line in Dissolve.
	/// </summary>
	int         m_Id;               // id in the whole level
    /// <summary>
    /// Set by CheckForPipe when a pipe child is found; pipes are spared by
    /// KillIfBuzzDistanceLessThan and freeze briefly in ShootedBallNotify.
    /// </summary>
    bool        m_IsIamPipe         = false; //Should be in a childclass!
    /// <summary>
    /// Reset by CheckForPipe and post-incremented by IncElementsInPipeTree.
    /// </summary>
    int         m_ElementsInPipeTree= 0; // Should be in a childclass!
	
	/// <summary>
	/// UpdateBlockMain reads this and then clears it, so it must be raised again every frame to
	/// keep m_FocusedStrength rising.
	/// </summary>
	private bool m_Focused            = false;
	/// <summary>
	/// Ramps between 0 and 1 at 8 per second, so going from 0 to full takes 0.125 s.
	/// </summary>
	private float m_FocusedStrength   = 0.0f;

	/// <summary>
	/// When false and the block is not focused, UpdateBlockMain moves the block and all its
	/// descendants to the PHX_Active layer and sets this back to true.
	/// </summary>
	private bool m_PhxActiveLayer = true;
	
	/// <summary>
	/// Init starts it at float.MaxValue, so only biscuit, glass and bonus blocks get a finite
	/// count, and only biscuit and bonus blocks lose points, one per ball hit.
	/// </summary>
	float       m_HitPoints;        // destroy the block
	
	/// <summary>
	/// -1 means not started. Wood sets it to Time.time on hitting metal or ground. OnCollisionEnter
	/// ignores all contacts while it is 0 or more, and Dissolve sets it to 0.
	/// </summary>
	float       m_DeathTimer;		// started when the block has something under
	
	// for short kinematic stuff (for a little animation in the first second of the level)
	float m_ShortKinematicEndTime = 0f;
	
	// auxiliar var
	Vector3	    m_WorldCenterPosition;
    /// <summary>
    /// Init and UpdateBlockMain store a position in it with y zeroed.
    /// </summary>
    Vector3     m_TemporaryVector;
	
	// we need to know if a block is attached to another one (by hinge or fixed joint). So if we hit a block, we need to know if any block is atached to it, because we need to activate it.
    bool        m_JointHolder       = false;
    bool        m_JointOwner        = false;
    bool        m_JointMotor        = false;
	
	
	// for the begin animation 
	bool		m_DoImplosion			= false;
	/// <summary>
	/// Start of the drop: the final position with y multiplied by 4, so a final y of 2 starts at 8.
	/// </summary>
	Vector3		m_BeginPosition;		//  where we start the animation	
	Vector3		m_FinalPosition;		// 	where we have to finish the animation
	Quaternion	m_FinalRotation;
	/// <summary>
	/// float.MaxValue from Init keeps collisions ignored until SetState(STATE_PLAY) stores
	/// Time.time; UpdateBlockPlay sets it to -1 once 0.5 s have passed.
	/// </summary>
	float 		m_BeginAnimationDelay	= 0f;
	
	// for the begin animation
	bool		m_DoBeginAnimAsNormalWood = false;
	/// <summary>
	/// Copied from BlockSetter; lets a kinematic metal block become dynamic in SetState(STATE_PLAY)
	/// and forces the active-state toggle there.
	/// </summary>
	bool		m_ActivateAfterBeginAnim = false;
    
    float m_LastBiscuitHpCollisionTime = 0.0f;
    
    static float max_before;
    
    void Start()
    {
	}

    /// <summary>
    /// Must run before NetSettings and AfterInit; it resets the timers, picks type-specific values,
    /// then looks for pipe and cage children.
    /// </summary>
    public void Init(BlockType _blockType, int _id)
    {
        m_MyType                    = _blockType;
        m_Id                        = _id;
        m_DeathTimer                = -1.0f;
		// float.MaxValue is 0 or more, so OnCollisionEnter ignores contacts until
		// SetState(STATE_PLAY) replaces it with Time.time.
		m_BeginAnimationDelay		= float.MaxValue;
		m_HitPoints					= float.MaxValue;
					
		gameObject.rigidbody.useGravity = true;
		// The level setting is the default; the metal cases below override it.
		m_DoImplosion					= InfoManager.GetInstance().WouldLevelImplode();
        
        switch (_blockType)
        {
            case BlockType.BLOCK_BISCUIT:
                m_HitPoints                 = 3.0f;
                gameObject.collider.material = (PhysicMaterial)Resources.Load("Physics_Materials/BisCuit");
                gameObject.renderer.material = (Material)Resources.Load("Prefabs/Dynamic_Assets/Materials/cubes_biscuit_A");
                break;
            case BlockType.BLOCK_GLASS:
                m_HitPoints                 = 1.0f;
                gameObject.collider.material = (PhysicMaterial)Resources.Load("Physics_Materials/Glass");
                break;
            case BlockType.BLOCK_BONUS_BUZZ:
            case BlockType.BLOCK_BONUS_LASER:
				m_HitPoints 				= 1.0f;
                gameObject.collider.material = (PhysicMaterial)Resources.Load("Physics_Materials/Wood");
                break;
            case BlockType.BLOCK_WOOD:
                gameObject.collider.material = (PhysicMaterial)Resources.Load("Physics_Materials/Wood");
                break;
            case BlockType.BLOCK_WOOD_LIGHT:
                gameObject.collider.material = (PhysicMaterial)Resources.Load("Physics_Materials/Wood_Light");
                break;
            case BlockType.BLOCK_WOOD_HEAVY:
                gameObject.collider.material  = (PhysicMaterial)Resources.Load("Physics_Materials/Wood_Heavy");
                break;
            case BlockType.BLOCK_METAL:
                m_DoImplosion                = false;
                // Static metal starts kinematic, and SetState(STATE_PLAY) releases it only if it
                // owns a joint or has m_ActivateAfterBeginAnim.
                rigidbody.isKinematic        = true;
                gameObject.collider.material  = (PhysicMaterial)Resources.Load("Physics_Materials/Metal");
                break;
			case BlockType.BLOCK_METAL_DYNAMIC:
                m_DoImplosion                = false;
                rigidbody.isKinematic        = true;
                break;
            default:
                m_DoImplosion                = false;
                break;
        }
        
        CheckForPipe();
        
        // Both positions are kept with y zeroed, leaving only their horizontal part.
        m_WorldCenterPosition = BuzzManager.GetInstance().m_WorldCenter.transform.position;
        m_WorldCenterPosition.y = 0;
        m_TemporaryVector = BuzzManager.GetInstance().transform.position;
        m_TemporaryVector.y = 0;
        
        CheckForJesi();
    }
    
    /// <summary>
    /// Marks this block as a joint owner and flags each connected Block as a holder; connected
    /// bodies without a Block are skipped. BlockSetter options are then applied on top.
    /// </summary>
    public void NetSettings() 
    {
		if (m_State == BlockState.STATE_REPLAY) return;
        HingeJoint tHingeJoint = GetComponent<HingeJoint>();
        FixedJoint tJoint      = GetComponent<FixedJoint>();
        
        // this block is the owner of one joint.
        if (tJoint != null || tHingeJoint != null)
            m_JointOwner = true;
		
		if(tHingeJoint && tHingeJoint.useMotor)
			m_JointMotor = true;
        
        if (m_JointOwner)
        {
            if (tHingeJoint != null && tHingeJoint.connectedBody != null && tHingeJoint.connectedBody.GetComponent<Block>() != null)
                tHingeJoint.connectedBody.GetComponent<Block>().SetJointHolder();
                
            if (tJoint != null && tJoint.connectedBody != null && tJoint.connectedBody.GetComponent<Block>() != null)
                tJoint.connectedBody.GetComponent<Block>().SetJointHolder();
                
			// A joint owner does not drop in, unless a BlockSetter option below turns the
			// animation back on.
			m_DoImplosion=false;
        }

		// if this object has setter
		if (gameObject.GetComponent<BlockSetter>()!=null)
		{
			// if we don't want a begin animation
			if (gameObject.GetComponent<BlockSetter>().m_NoBeginAnimation)
			{
				m_DoImplosion = false;
			}
			// if we want a begin animation
			else if (gameObject.GetComponent<BlockSetter>().m_DoBeginAnimation)
			{
				m_DoImplosion = InfoManager.GetInstance().WouldLevelImplode();
				// Clearing the joint flags lets a jointed block drop in, but another owner's later
				// NetSettings can still mark it as holder unless m_DoBeginAnimAsNormalWood is set.
				m_JointOwner = false;
				m_JointHolder = false;
			}
		
			// if we want the kinematic stuff for the animation
			if (gameObject.GetComponent<BlockSetter>().m_IsKinematicWhileBeginAnim)
				rigidbody.isKinematic = true;
			
			// if we want to activate this block after the begin anim (we need to set false the kinematic before) 
			if (gameObject.GetComponent<BlockSetter>().m_BeginAnimAsNormalWood)
			{
				m_DoBeginAnimAsNormalWood = true;
				m_DoImplosion = InfoManager.GetInstance().WouldLevelImplode();
				m_JointOwner = false;
				m_JointHolder = false;
			}
			
			if(gameObject.GetComponent<BlockSetter>().m_ActivateAfterBeginAnim)
			{
				m_ActivateAfterBeginAnim = true;
			}
		}
    }
  
    /// <summary>
    /// Needs m_JointHolder to be final, so it relies on every connected owner's NetSettings having
    /// run first.
    /// </summary>
    public void AfterInit()
    {
		if (m_State == BlockState.STATE_REPLAY) return;
		
		// implosion animation
		InitImplosion(m_DoImplosion && !m_JointHolder);
		
		// if we are part of a joint, that's it, we need tobe kinematic
		if (m_JointHolder && !m_JointOwner)
			rigidbody.isKinematic = true;
		
		// Adds Focus to each direct child with a non-trigger collider but no Rigidbody and no
		// Block of its own, so only collider parts of this block's body get it.
		for(int i = 0 ; i < gameObject.transform.childCount; i++ )
		{
			if (gameObject.transform.GetChild(i).collider != null &&
				gameObject.transform.GetChild(i).rigidbody == null &&
				gameObject.transform.GetChild(i).GetComponent<Block>() == null &&
				!gameObject.transform.GetChild(i).collider.isTrigger)
			{
				gameObject.transform.GetChild(i).gameObject.AddComponent<Focus>();
			}
		}
    }
	
	/// <summary>
	/// With doIt, the block is made kinematic, counted by BlockManager and lifted; otherwise
	/// m_State is set to STATE_PLAY directly, without SetState, so m_BeginAnimationDelay is not
	/// refreshed.
	/// </summary>
	private void InitImplosion (bool doIt) {
		if (m_State == BlockState.STATE_REPLAY) return;
		if (doIt)
		{
			gameObject.rigidbody.isKinematic = true;
			BlockManager.GetInstance().RegistToBeginAnimBlock();
			m_State=BlockState.STATE_BEGIN_ANIM;
			m_FinalPosition = gameObject.transform.position;
			m_FinalRotation = gameObject.transform.rotation;
			m_BeginPosition = m_FinalPosition;
			// Only y changes; for example a final y of 2 gives a start y of 8.
			m_BeginPosition.y = (m_FinalPosition.y*4);
			gameObject.transform.position=m_BeginPosition;
		}
		else m_State = BlockState.STATE_PLAY;
	}
	
	public void SetJointHolder()
	{
		if (m_State == BlockState.STATE_REPLAY) return;
		// Blocks animating as normal wood keep m_JointHolder false whatever joints point at them.
		if (!m_DoBeginAnimAsNormalWood) m_JointHolder = true;
	}
	
    void Update()
    {
        switch (m_State)
        {
			case BlockState.STATE_REPLAY:
				UpdateBlockMain();
				break;
			////////////////////////////////////////////////////////////////////////////
			case BlockState.STATE_BEGIN_ANIM:
			//////////////////////////////////////////////////////////////
                Vector3 tTemporaryPosition = gameObject.transform.position;
				// The drop is a fixed distance per frame, not scaled by deltaTime; from y 8 to a
				// final y of 2 takes 30 frames.
				tTemporaryPosition.y-=BLOCK_BEGIN_ANIM_FALLING_SPEED;
				
				// if this block reached the final height, 
				if (tTemporaryPosition.y<=m_FinalPosition.y)
				{
					// Snapping to the stored pose removes any overshoot past the final height and
					// restores the stored rotation.
					tTemporaryPosition = m_FinalPosition;
					gameObject.transform.rotation = m_FinalRotation;
					// STATE_WAIT_TO_TURN_TO_GAME does nothing in Update and is left only through a
					// call to SetState.
					m_State = BlockState.STATE_WAIT_TO_TURN_TO_GAME;
					// Pairs with RegistToBeginAnimBlock in InitImplosion, so BlockManager can
					// count the blocks still dropping.
					BlockManager.GetInstance().RemoveFromBeginAnimation();
				}
				gameObject.transform.position = tTemporaryPosition;
					
		
				break;
				
			////////////////////////////////////////////////////////////////////////////
			case BlockState.STATE_WAIT_TO_TURN_TO_GAME:
			//////////////////////////////////////////////////////////////
				break;
			
			////////////////////////////////////////////////////////////////////////////
			case BlockState.STATE_PLAY:
			//////////////////////////////////////////////////////////////
				UpdateBlockPlay();
				break;
			
			////////////////////////////////////////////////////////////////////////////
			case BlockState.STATE_SHORT_KINEMATIC_GLASS:
			//////////////////////////////////////////////////////////////
				if (Time.time > m_ShortKinematicEndTime)
	            {
	                // After the window the glass turns dynamic, is reactivated and dissolved at
	                // once, so any glass sent here breaks 0.2 s after the shot.
	                gameObject.rigidbody.isKinematic = false;
	                gameObject.active	= false;
	                gameObject.active	= true;
	                // Assigned directly rather than through SetState, so the collision grace timer
	                // is not restarted.
	                m_State = BlockState.STATE_PLAY;
	                Dissolve(BuzzManager.Weapon.ALRIZO_BALL);
                    SfxManager.GetInstance().Play( SfxManager.Sounds.TS_GlassFall_1a, 1f, 0.8f );
	            }
				break;
			
			////////////////////////////////////////////////////////////////////////////
			case BlockState.STATE_SHORT_KINEMATIC:
			//////////////////////////////////////////////////////////////
				if (Time.time > m_ShortKinematicEndTime)
	            {
	                // Plain short-kinematic blocks turn dynamic again and go back to play after
	                // 0.4 s, with no damage.
	                gameObject.rigidbody.isKinematic = false;
	                gameObject.active	= false;
	                gameObject.active	= true;
	                m_State = BlockState.STATE_PLAY;
	            }
				break;
			
			////////////////////////////////////////////////////////////////////////////
			case BlockState.STATE_DEATH_TIMER:
			//////////////////////////////////////////////////////////////
				if (m_DeathTimer > 0.0f && ( m_DeathTimer + BLOCK_FLOOR_COLISION_DEATH_TIME) < Time.time)
                    Dissolve(BuzzManager.Weapon.ALRIZO_BALL);               
				break;
			
			////////////////////////////////////////////////////////////////////////////
			case BlockState.STATE_END:
			//////////////////////////////////////////////////////////////
				// nothin to do
				break;
			
			
		}
    }

	/// <summary>
	/// Ends the collision grace period and reports awake bodies to BlockManager. Static metal skips
	/// UpdateBlockMain, so it never dissolves for leaving the scene bounds.
	/// </summary>
	void UpdateBlockPlay()
	{
		
		// Entering play at t = 10 s makes collisions count only after t = 10.5 s.
		if (m_BeginAnimationDelay >= 0.0f && Time.time-m_BeginAnimationDelay>BLOCK_SCENE_BEGIN_INACTIVE_TIME) m_BeginAnimationDelay=-1.0f;
		
        if (!rigidbody.IsSleeping()) BlockManager.GetInstance().AnotherNotSleeper();
       
		
        switch (m_MyType)
		{
	        case BlockType.BLOCK_BONUS_BUZZ:
	        case BlockType.BLOCK_BONUS_LASER:
	            // The texture offset grows by 0.5 per second on both axes.
	            gameObject.renderer.material.mainTextureOffset = Vector2.one * Time.time * 0.5f;
				UpdateBlockMain();
	        break;
			
	        case BlockType.BLOCK_METAL:
	        break;
			
	        default:
	            UpdateBlockMain();
	        break;
	    }		
		
	}
	
	/// <summary>
	/// Also runs in replay. It updates the focus fade and layer, then dissolves the block once it
	/// is outside the scene bounds.
	/// </summary>
	void UpdateBlockMain()
	{		
		if(m_Focused)
		{
			// Rises at 8 per second and is clamped to 1.
			m_FocusedStrength += Time.deltaTime * 8;
			if(m_FocusedStrength > 1.0f)
				m_FocusedStrength = 1.0f;
		}
		else
		{
			if(m_FocusedStrength > 0.0f)
			{
				m_FocusedStrength -= Time.deltaTime * 8;
				if(m_FocusedStrength < 0.0f)
					m_FocusedStrength = 0.0f;
			}
		}
		if(!m_Focused && !m_PhxActiveLayer)
		{
			// The layer is set by name on the block and every descendant transform.
			gameObject.layer = LayerMask.NameToLayer("PHX_Active");
			foreach( Transform t in GetComponentsInChildren<Transform>())
				t.gameObject.layer = LayerMask.NameToLayer("PHX_Active");
			m_PhxActiveLayer = true;
		}
		m_Focused = false;
		
		m_TemporaryVector = transform.position;
		m_TemporaryVector.y = 0;
		
	    if ( IsOutOfTheScene() )
	      Dissolve(BuzzManager.Weapon.ALRIZO_BALL);
	}

    bool IsOutOfTheScene()
    {
        // The allowed area is x from -5.55 to 7.98 and z from -8.9 to 5.01, both ends included;
        // height is not checked.
        return transform.position.z < -8.9f || transform.position.z > 5.01f || transform.position.x > 7.98 || transform.position.x < -5.55f;
    }
    
    /// <summary>
    /// Reacts only in STATE_PLAY or STATE_SHORT_KINEMATIC, with no death timer running, after the
    /// grace period, not to AlienTag, and above the speed threshold unless the other collider is a
    /// ball.
    /// </summary>
    void OnCollisionEnter(Collision col)
    {
        // if we are in the begin anim, ignore it
        if ((m_State != BlockState.STATE_PLAY && m_State != BlockState.STATE_SHORT_KINEMATIC) || 
			m_State == BlockState.STATE_REPLAY || 
			m_DeathTimer >= 0.0f || 
			m_BeginAnimationDelay >= 0.0f || 
			col.collider.tag == "AlienTag" ||
			(col.relativeVelocity.magnitude < BLOCK_MINIMUM_DAMAGE_TO_BREAK && col.collider.tag != "BallTag"))
            return;
                    
        switch(m_MyType)
        {
            case BlockType.BLOCK_METAL_DYNAMIC:
                 // Acceleration mode ignores mass; the push follows the direction of the relative
                 // velocity.
                 if(col.collider.tag == "BallTag" && collider.tag == "Block_Accelerated")
                 		rigidbody.AddForce(col.relativeVelocity.normalized * 100, ForceMode.Acceleration);
                     break;
            case BlockType.BLOCK_METAL :
                // The hit effect is spawned at the ball's position, not at the block.
                if (col.collider.tag == "BallTag")
                {
					BeginMetalHitAnim();
					Object.Instantiate( (GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_MetalHit", typeof(GameObject)), col.gameObject.transform.position, Quaternion.identity);
                }
                break;
            case BlockType.BLOCK_GLASS:
                
				// Puffer and impact balls still in action phase 0 leave glass intact; any other
				// qualifying contact shatters it.
				if (col.gameObject.GetComponent<Ball>() != null && ((col.gameObject.GetComponent<Ball>().m_BallType == InfoManager.BallType.TYPE_PufferBall && col.gameObject.GetComponent<Ball>().m_ActionPhase == 0) || 
					(col.gameObject.GetComponent<Ball>().m_BallType == InfoManager.BallType.TYPE_ImpactBall && col.gameObject.GetComponent<Ball>().m_ActionPhase == 0) ) )
                    break;
                
				Dissolve(BuzzManager.Weapon.ALRIZO_BALL);
                SfxManager.GetInstance().Play( SfxManager.Sounds.TS_GlassFall_1a, 1f, 0.8f );
                break;
                
            case BlockType.BLOCK_BISCUIT:
            case BlockType.BLOCK_BONUS_BUZZ:
            case BlockType.BLOCK_BONUS_LASER:
                // Decrements only on ball hits; a biscuit starting at 3 dissolves on its third
                // ball hit, a bonus block on its first.
                if (col.collider.tag == "BallTag" && --m_HitPoints <= 0)
                    Dissolve(BuzzManager.Weapon.ALRIZO_BALL);
                break;
            case BlockType.BLOCK_WOOD:
            case BlockType.BLOCK_WOOD_LIGHT:
            case BlockType.BLOCK_WOOD_HEAVY:
                if (col.collider.tag == "Block_Metal" || col.collider.tag == "GroundTag")
                {
                	// Random.Range with ints excludes the maximum, so this picks one of three
                	// sound values counting up from TS_BuildFall_6a; wood against wood below picks
                	// one of four counting up from TS_BuildFall_1a.
                	int lSoundTemporalSeed = Random.Range( 0, 3 );
                	SfxManager.GetInstance().Play( (SfxManager.Sounds)((int)SfxManager.Sounds.TS_BuildFall_6a+lSoundTemporalSeed), 1.0f, 0.8f );
                	
                    // Starting the timer also makes OnCollisionEnter ignore all further contacts
                    // from this block.
                    m_DeathTimer    = Time.time;
                    m_State         = BlockState.STATE_DEATH_TIMER;
                }
                else if (col.collider.tag == "Block_Wood")
                {
                	int lSoundTemporalSeed = Random.Range( 0, 4 );
                	SfxManager.GetInstance().Play( (SfxManager.Sounds)((int)SfxManager.Sounds.TS_BuildFall_1a+lSoundTemporalSeed), 1.0f, 0.8f );
                }
	            break;
            default: break;
        }
    }
    
    ////////////////////////////////////////////////////////

    public void Dissolve(BuzzManager.Weapon weapon)
    {
		// Runs once per block; a second call after STATE_END only logs and returns.
		if (m_State == BlockState.STATE_END)
		{
			Debug.Log(" EXCEPTION! This Block["+m_Id+"].name = "+gameObject.name+" is already dead.");
			return;
		}
		
        // Every dissolve, metal included, feeds the achievement, the per-ball destroyed count and
        // the score below.
        InfoManager.GetInstance().AddAchievementValue( Achievments.bigEvent.WRECKING_BALL, 1 );
        ScoreManager.GetInstance().m_DestroyedBlocksByOneBall++;
        GUI_BallCounter.GetInstance().IngameActivity(0.0f);
        
        if (gameObject.GetComponent<ObjectSfx>())
        {
            foreach (ObjectSfx tSoundObj in gameObject.GetComponents<ObjectSfx>())
                tSoundObj.Dissolve();
        }
        
        // STATE_END stops Update from acting and makes SetState a no-op from here on.
        m_DeathTimer    = 0f;
        m_State         = BlockState.STATE_END;
        
        switch(m_MyType)
        {
            // Metal gets no effect but is still scored, reported and destroyed.
            case BlockType.BLOCK_METAL:
			case BlockType.BLOCK_METAL_DYNAMIC:
                break;
            case BlockType.BLOCK_BONUS_LASER:
                ShowDisappearEffect(weapon);
                GameObject tTemporaryObject = (GameObject)Instantiate( (GameObject)Resources.Load("Prefabs/Game_Logic/GUI/gui_laser", typeof(GameObject)));
                tTemporaryObject.name = "#Bonus_Jet";
                // The block's position goes to viewport space through the main camera, then back
                // to world space through the GUI camera, so the bonus appears where the block was
                // on screen.
                tTemporaryObject.GetComponent<BonusGui>().Init(m_MyType, ActionGUIManager.GetInstance().camera.ViewportToWorldPoint( Camera.main.WorldToViewportPoint( transform.position )));
                break;
            case BlockType.BLOCK_BONUS_BUZZ:
                ShowDisappearEffect(weapon);
                GameObject tTemporaryObject2 = (GameObject)Instantiate( (GameObject)Resources.Load("Prefabs/Game_Logic/GUI/gui_jet", typeof(GameObject)));
                tTemporaryObject2.name = "#Bonus_Jet";
                tTemporaryObject2.GetComponent<BonusGui>().Init(m_MyType, ActionGUIManager.GetInstance().camera.ViewportToWorldPoint( Camera.main.WorldToViewportPoint( transform.position )));
                break;
            case BlockType.BLOCK_GLASS:
                Object.Instantiate( (GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_GlassBreak", typeof(GameObject)), transform.position, Quaternion.identity );
                InfoManager.GetInstance().AddAchievementValue( Achievments.bigEvent.GLASS_BREAK, 1 );
                break;
            case BlockType.BLOCK_WOOD_HEAVY:
                ShowDisappearEffect(weapon);
                break;
			case BlockType.BLOCK_WOOD_LIGHT:
				ShowDisappearEffect(weapon);
				break;
            default:
                ShowDisappearEffect(weapon);
                break;
        }
        ScoreManager.GetInstance().AddScore( 1, ScoreManager.counter.BLOCK );
        // BlockManager is told before Destroy is called, so it receives this component while it
        // still exists.
        BlockManager.GetInstance().DissolveNotify(this);
        
        Destroy(gameObject);
    }
    
    private void ShowDisappearEffect(BuzzManager.Weapon weapon)
    {
        // Only the laser weapon picks the laser effect; every other weapon gets the default
        // effect.
        if(weapon == BuzzManager.Weapon.LASER)
            Object.Instantiate( ( GameObject )Resources.Load("Prefabs/Game_Logic/Effects/FX_Block_Disappear_Laser", typeof(GameObject)), transform.position, Quaternion.identity );
        else
            Object.Instantiate( ( GameObject )Resources.Load("Prefabs/Game_Logic/Effects/FX_Block_Disappear", typeof(GameObject)), transform.position, Quaternion.identity );
    }
    
	private void BeginMetalHitAnim()
	{
	}
	
	private void UpdateMetalHitAnim()
	{
		if (m_BeginAnimationDelay >= 0.0f && Time.time-m_BeginAnimationDelay>BLOCK_SCENE_BEGIN_INACTIVE_TIME) m_BeginAnimationDelay=-1.0f;
	}
	
	
	/////////////////////////////
	void OnDrawGizmos()
	{
	}
    
    void OnTriggerEnter(Collider with)
    {
        if (with.gameObject.tag == "BombTag")
        {
            // Velocity change of 10 × 0.7 = 7 units per second away from the bomb's centre,
            // whatever the mass.
            rigidbody.AddForce( (transform.position - with.transform.position).normalized * ( 10f * 0.7f ), ForceMode.VelocityChange);
        }
    }
    /////////////////////////////
    
    public void ShootedBallNotify(InfoManager.BallType type_ = InfoManager.BallType.TYPE_Invalid)
    {
		if (m_State == BlockState.STATE_REPLAY) return;
        // Glass waits 0.2 s and then breaks, except for puffer balls, which give the plain 0.4 s
        // freeze with no break. Biscuits and non-metal pipes freeze for 0.4 s; other blocks are
        // unaffected.
        if (m_MyType == BlockType.BLOCK_GLASS)
        {
            SetState(type_ != InfoManager.BallType.TYPE_PufferBall ? BlockState.STATE_SHORT_KINEMATIC_GLASS : BlockState.STATE_SHORT_KINEMATIC);
        }
        else if (m_MyType == BlockType.BLOCK_BISCUIT || (m_IsIamPipe && m_MyType!=BlockType.BLOCK_METAL))
        {
            SetState(BlockState.STATE_SHORT_KINEMATIC);
        }
    }
    
    public void SetState( BlockState _state )
    {
        // STATE_END and STATE_REPLAY are final; calls made while in them change nothing.
        if (m_State == BlockState.STATE_END || m_State == BlockState.STATE_REPLAY)
            return;
            
        m_State = _state;
        
        switch (_state)
        {
            case BlockState.STATE_PLAY:
                
				// Starts the 0.5 s window in which collisions are ignored.
				m_BeginAnimationDelay = Time.time;

				// Any kinematic non-static-metal body is released, including BLOCK_METAL_DYNAMIC;
				// static metal is released only as a joint owner or with m_ActivateAfterBeginAnim.
				if ( gameObject.rigidbody.isKinematic && 	(m_MyType != BlockType.BLOCK_METAL || m_JointOwner || m_ActivateAfterBeginAnim) )
	            {
	                // Set Kinematic status on or off
	                gameObject.rigidbody.isKinematic = false;
					// The released body starts asleep, so it stays still until something disturbs
					// it.
					rigidbody.Sleep();
					
					SetGravityAdjust(true);
					
	                // Reset active status to fix gravity on the object
	                if((!m_JointHolder && !m_JointOwner) || m_JointMotor || m_ActivateAfterBeginAnim)
	                {
	                	gameObject.active = false;
	                	gameObject.active = true;
	                }
	            }
                
			
                break;
            case BlockState.STATE_SHORT_KINEMATIC_GLASS:
                gameObject.rigidbody.isKinematic = true;
                
                // 0.2 s window, after which Update breaks the glass.
                m_ShortKinematicEndTime = (Time.time + BLOCK_BEGIN_ANIM_FALLING_SPEED);
                break;
            case BlockState.STATE_SHORT_KINEMATIC:
                gameObject.rigidbody.isKinematic = true;
                
                // 0.4 s window, after which Update makes the body dynamic again.
                m_ShortKinematicEndTime = (Time.time + 0.4f);
                break;
        }
    }
    
    /// <summary>
    /// Only light and heavy wood get a ConstantForce. Light wood is pushed up by 0.4 of its weight,
    /// leaving 60% of gravity, or fully with false. Heavy wood is pushed down by an extra 0.7 of
    /// its weight, giving 1.7 g, or 2 g with false. For mass 2 and g 9.81, light wood gets 7.848
    /// up.
    /// </summary>
    public void SetGravityAdjust(bool state)
    {
        switch(m_MyType)
        {
            case BlockType.BLOCK_WOOD_LIGHT:
                if (gameObject.GetComponent<ConstantForce>() == null)
                    gameObject.AddComponent<ConstantForce>();
                
                constantForce.force = Vector3.up * Physics.gravity.magnitude * rigidbody.mass * (state ? 0.4f : 1.0f);
                break;
            case BlockType.BLOCK_WOOD_HEAVY:
                if (gameObject.GetComponent<ConstantForce>() == null)
                    gameObject.AddComponent<ConstantForce>();
                    
                constantForce.force = Vector3.down  * Physics.gravity.magnitude * rigidbody.mass * (state ? 0.7f : 1.0f);
                break;
        }
    }
    ///////////////////////////////////////////////////////////////////////
    // Getters and setters
    ///////////////////////////////////////////////////////////////////////
    
    public int    GetId() { return m_Id; }
    
    public float GetBuzzDistance()
    {
		// The distance is computed by BuzzManager from this block's current position.
		return BuzzManager.GetInstance().GetDistance(transform.position);
    }
    
    public void KillIfBuzzDistanceLessThan( float maxBuzzDistance )
    {
        // Strictly less than the limit, and never for pipes or either metal type; the kill uses
        // the laser effect.
        if (GetBuzzDistance() < maxBuzzDistance && !m_IsIamPipe && m_MyType!=BlockType.BLOCK_METAL && m_MyType!=BlockType.BLOCK_METAL_DYNAMIC)
        {
            Dissolve(BuzzManager.Weapon.LASER);
        }
    }
    
    /// <summary>
    /// Scans children in order; the first child with one of the five pipe names gets an initialised
    /// Pipe component and the scan stops.
    /// </summary>
    private void CheckForPipe()
    {
        int tChilds = 0;
        bool bool_GotIt = false;
        m_ElementsInPipeTree = 0;
        
        while (!bool_GotIt && tChilds < transform.childCount)
        {   
            if (transform.GetChild(tChilds).name.Equals("pipe_straight") || transform.GetChild(tChilds).name.Equals("pipe_90") || transform.GetChild(tChilds).name.Equals("pipe_t") || transform.GetChild(tChilds).name.Equals("pipe_in") || transform.GetChild(tChilds).name.Equals("pipe_out"))
            {
                transform.GetChild(tChilds).gameObject.AddComponent<Pipe>().Init(this, null);
                m_IsIamPipe = true;
                bool_GotIt  = true;
            }
            
            tChilds++;
        }
    }
    
    public int IncElementsInPipeTree()
    {
        // Returns the value before the increment, so the first call returns 0.
        return m_ElementsInPipeTree++;
    }
    
    private void CheckForJesi()
    {
        // Only an object named cage with a child found as jessie by FindChild gets a JessieCage
        // component.
        if(gameObject.name == "cage")
                if(gameObject.transform.FindChild("jessie"))
                    gameObject.AddComponent<JessieCage>();
    }
}
