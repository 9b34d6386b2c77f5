/*
 * Routes single-finger touch input and the back key to whichever screen mode is active. Update
 * reads Unity touches each frame, follows only the finger that started the gesture, and passes its
 * phases to TouchBegan, TouchMoved and TouchEnded. Each of these raycasts the GUI layers through
 * the orthographic camera and dispatches on m_Environment to IngameTouch, LevelSelectionManager,
 * PopupManager, ScoreManager or the achievements manager. A GUI button fires only when the touch
 * ends on an object with the same name it began on, and ClickedGUI then runs that button's action.
 * Init must run after GetInstance and before the first touch, because it creates m_LastPositions
 * and IngameTouch.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchManager : MonoBehaviour
{
	/// <summary>
	/// A screen position paired with the time it was recorded; the element type of m_LastPositions.
	/// </summary>
	public struct TimedPos
	{
		public Vector2 m_Pos ;
		public float m_TimeStamp ;
		public TimedPos(Vector2 pos, float time)
		{
			m_Pos = pos ;
			m_TimeStamp = time ;
		}
	} ;
	
	/// <summary>
	/// The fingerId of the tracked touch, or -1 when none. Update drops events from every other
	/// finger.
	/// </summary>
	public int m_TouchIndex { get; private set; }
	public Environment m_Environment { get; private set; }
	public IngameTouch m_IngameTouch { get; private set; }

	bool m_MouseDrag = false;
	/// <summary>
	/// When true, Update returns right after the back-key check, so no touch is processed.
	/// </summary>
	bool m_IsReplay = false;
	/// <summary>
	/// True from TouchBegan until TouchEnded resets it. TouchMoved does nothing while it is false.
	/// </summary>
	bool m_TouchActive = false ;
	/// <summary>
	/// Name of the GUI object under the finger when the touch began, or null. End handlers compare
	/// against it, so a press that slides off a button and lifts elsewhere does not count as a
	/// click.
	/// </summary>
	string m_TouchBeganRay ;

	/// <summary>
	/// When set, the next TouchEnded resets tracking and releases the pressed item, then clears
	/// this flag and returns before raycasting or dispatching.
	/// </summary>
	bool m_SkipTouchEnd = false ;
	List<TimedPos> m_LastPositions ;			// m_LastPositions[0]  is oldest, m_LastPositions[ size - 1 ] is the last one
	public Vector2 m_LastPositionsDirectionMagnitude { get; private set; }
	public float m_LastPositionsDirectionTimes { get; private set; }
	
	Ray m_DebugRay ;
	/// <summary>
	/// The GUI object currently drawn shrunk as pressed, and its scale from before the shrink.
	/// </summary>
	GameObject m_TouchedGuiItem ;
	Vector3 m_TouchedGuiItemOriginalScale ;
	bool m_AppQuitting = false ;
	EpisodeTitle m_EpisodeTitleHandler = null;
	
	/// <summary>
	/// Lets Update end a gesture when the touch count drops to zero without an Ended phase being
	/// seen.
	/// </summary>
	bool m_TouchBeganHasHappen = false ;
	static TouchManager m_Singleton ;
	/// <summary>
	/// Time scale saved when the back key pauses the game; GoBackToAppFromGeneralPopup puts it
	/// back.
	/// </summary>
	float m_TimeScaleBeforeAndoridBackKey;
	/// <summary>
	/// Counts Updates since the back key was last handled. AndroidBackButton ignores presses until
	/// it reaches 10.
	/// </summary>
	float m_LastHandledBackButtonFrame = 0;
	public enum Environment
	{
		INGAME,				// Options when Moving and when stopped
		LEVEL_SELECTION,	// Episode Options and level options
		REWARD_SCREEN,		// This is in between exit game and next global state
		ALIEN_LETTER,
		CUTSCENE,
		READY_FOR_CUTSCENE,
		TUTORIAL,
		LOADING,
		INGAME_ENDING,
		ACHIEVMENTS,
		SHOP,
		POPUP,
		INIT,
		DISABLED
	}
	
	public void SetEpisodeTitleHandler( EpisodeTitle which )
	{
		m_EpisodeTitleHandler = which;			
	}

	/// <summary>
	/// Resets finger tracking and the direction values. The IngameTouch child is created only when
	/// none exists, so repeated calls keep the current one, while a call after LevelEndClear builds
	/// a new one.
	/// </summary>
	public void Init( bool menu )
	{
		if ( menu )
		{
			SetEnvironment( Environment.LEVEL_SELECTION ) ;
		}
		
		m_TouchIndex = -1 ;
		
		m_LastPositions = new List<TimedPos>() ;
		m_LastPositionsDirectionMagnitude = Vector2.zero ;
		m_LastPositionsDirectionTimes = 0 ;

		if ( m_IngameTouch == null )
		{
			m_IngameTouch = new GameObject( "#IngameTouch" ).AddComponent<IngameTouch>() ;
			m_IngameTouch.transform.parent = gameObject.transform ;
			m_IngameTouch.Init() ;
		}
	}
	
	/// <summary>
	/// Converts the screen point to a world point, moves the ray origin 50 units against the
	/// camera's forward, and casts 100 units forward against the GUI and GUI_CutScene layers. The
	/// ray therefore spans from 50 units before to 50 units past the point. Returns the hit
	/// collider's object or null, and keeps the ray for the gizmo.
	/// </summary>
	public GameObject GetGuRayObject( Vector2 position )
	{
		RaycastHit hit = new RaycastHit( ) ;
		
		// hit GUI item
		m_DebugRay = new Ray( InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint( position ) - InfoManager.GetInstance().GetOrthoCam().transform.forward * 50.0f, InfoManager.GetInstance().GetOrthoCam().transform.forward ) ;
		if(Physics.Raycast( m_DebugRay, out hit, 100.0f, (1 << LayerMask.NameToLayer( "GUI" ) ) | ( 1 << LayerMask.NameToLayer( "GUI_CutScene" ) )))
		{
			return hit.collider.gameObject ;
		}
		
		return null ;
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red ;
		// Draws the last GUI ray in the editor, raised by 3 units on the up axis.
		Gizmos.DrawRay( m_DebugRay.origin, m_DebugRay.direction * 100 + Vector3.up * 3.0f ) ;
		
	}
	
	/// <summary>
	/// Returns true only when the touch ends on a listed button whose name matches m_TouchBeganRay
	/// and the mode is not POPUP. In every other case it returns false, and TouchEnded then passes
	/// the touch to the current mode's handler.
	/// </summary>
	bool ClickedGUI( Vector2 position, GameObject guiRay )
	{
		if ( guiRay != null )
		{
			if ( m_TouchBeganRay == null || guiRay.name != m_TouchBeganRay || m_Environment == Environment.POPUP )
			{
				return false ;
			}
			
			int nextStage;
			
			switch( guiRay.name )
			{
			case "dismiss":
				// Restores the GUI camera to both GUI layers, returns to in-game mode and destroys
				// the dismiss object itself.
				ActionGUIManager.GetInstance().camera.cullingMask = (1 << LayerMask.NameToLayer("GUI_CutScene")) | ( 1 << LayerMask.NameToLayer("GUI")) ;
				GetInstance().SetEnvironment( TouchManager.Environment.INGAME ) ;
				ActionGUIManager.GetInstance().ActivateGui(true, 0f);
				Destroy(guiRay);
				return true ;

			case "gui_retry":
			case "buttonPrev_envelope":
				// The same button is reported under a different analytics type in game than after
				// a game, and only in game does it add a FOUL_BALL achievement step.
				if ( m_Environment == TouchManager.Environment.INGAME )
				{
					InfoManager.GetInstance().ButtonPressed( InfoManager.ButtonType.InGameRetry);
					InfoManager.GetInstance().AddAchievementValue(Achievments.bigEvent.FOUL_BALL, 1f, false);
				}
				else
				{
					InfoManager.GetInstance().ButtonPressed( InfoManager.ButtonType.AfterGameRetry ) ;
				}
				
				SfxManager.GetInstance().StopRewardsScreenSounds() ;
				ScoreManager.GetInstance().EndRewardGoToNextScreen() ;

				ActionGUIManager.GetInstance().DecreaseActionButtonVisibility( false ) ;
					
				ScoreManager.GetInstance().EndRewardGoToNextScreen() ;
				LoadingScreenManager.GetInstance().LoadLevel( -1, null ) ;
				InfoManager.GetInstance().AddAchievementValue(Achievments.bigEvent.TRIER, 1f, false);
				return true ;
			case "buttonRepl_envelope":
				// Consumed with no action, so it never reaches a mode handler.
				return true ;
				
			case "gui_menu":
				GoToMenuButton();
				return true ;
				
			case "buttonSkip":
				InfoManager.GetInstance().ButtonPressed( InfoManager.ButtonType.AfterGameSkipStage ) ;
				GoToNextLevel() ;
				return true ;
				
			case "buttonNext_envelope":
				InfoManager.GetInstance().ButtonPressed( InfoManager.ButtonType.AfterGameNextStage ) ;
				GoToNextLevel() ;
				return true ;

			case "buttonSkip_envelope":
				// Next index is the current scene's index plus one; for example, 7 gives 8. If
				// that level exists and is locked, it is unlocked, earns 1 experience and is saved
				// before GoToNextLevel runs, since GoToNextLevel sends locked levels back to level
				// 0.
				nextStage = InfoManager.GetInstance().GetLevelIndex( Application.loadedLevelName ) + 1 ;
				if ( nextStage < InfoManager.GetInstance().GetLevelsCount() && !InfoManager.GetInstance().IsUnlocked( nextStage ) )
				{
					InfoManager.GetInstance().Unlock( nextStage ) ;
					InfoManager.GetInstance().AddPlayerExp( 1 ) ;
					InfoManager.GetInstance().Save() ;
				}
				GoToNextLevel() ;
				return true ;
			
			case "buttonMenu_envelope":
				PopupManager.playConfirmSound() ;
				ScoreManager.GetInstance().EndRewardGoToNextScreen() ;
				LoadingScreenManager.GetInstance().LoadLevel( 0, null ) ;
				return true ;

			case "gui_menu_logo":
				Debug.Log( "Unlock all cheat. At: " + Time.time ) ;
				InfoManager.GetInstance().ButtonPressed( InfoManager.ButtonType.OptionsUnlock ) ;	//for analytics
				// Unlocks everything in InfoManager and the level selection, then refreshes the
				// episode lock display.
				InfoManager.GetInstance().UnlockAll() ;
				LevelSelectionManager.GetInstance().UnlockAll();
				LevelSelectionManager.GetInstance().LockUnlockEpisodes();
				
				return true ;
				
			case "menuOptions":
				InfoManager.GetInstance().ButtonPressed( InfoManager.ButtonType.MenuOptions ) ;	//for analytics
				// Hides the main menu before opening the options popup over it.
				InfoManager.GetInstance().SetVisibility( LevelSelectionManager.GetInstance().m_GUIMenu.transform, false );
				
				PopupManager.GetInstance().CreateWindow( PopupManager.PopupWindow.MENU_OPTIONS, PopupManager.PopupWindow.NO_WINDOW, null, 0.0f );
				PopupManager.playConfirmSound();
				return true ;
			case "achievemts":
				InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.MenuAchievements);
				InfoManager.GetInstance().SetVisibility(LevelSelectionManager.GetInstance().m_GUIMenu.transform, false);
				InfoManager.GetInstance().GetAchievmentsManager().ShowThem();
				PopupManager.playConfirmSound();
				return true ;
			}
		}
		
		return false ;
	}
	
	/// <summary>
	/// Reports analytics by mode, stops reward sounds, closes the reward screen, hides the action
	/// button and loads level 0. It serves the menu button, the back key on the reward screen and a
	/// confirmed back-key popup.
	/// </summary>
	void GoToMenuButton()
	{
		if ( m_Environment == TouchManager.Environment.INGAME )
		{
			InfoManager.GetInstance().ButtonPressed( InfoManager.ButtonType.InGameMenu ) ;	// for analytics
			InfoManager.GetInstance().AddAchievementValue(Achievments.bigEvent.FOUL_BALL, 1f, false);
		}
		else
		{
			InfoManager.GetInstance().ButtonPressed( InfoManager.ButtonType.AfterGameMenu );
		}
		
		SfxManager.GetInstance().StopRewardsScreenSounds() ;
		ScoreManager.GetInstance().EndRewardGoToNextScreen() ;
		ActionGUIManager.GetInstance().DecreaseActionButtonVisibility( false ) ;
		PopupManager.playConfirmSound();
		LoadingScreenManager.GetInstance().LoadLevel(0, null);		
	}

	/// <summary>
	/// Finds the next index from the loaded scene's index plus one. Indices 15, 30, 45 and 60 open
	/// the end popup for episodes 1 to 4 and select that episode instead of loading a level. For
	/// example, from index 9 the next index is 10, and if it is unlocked and in range, scene 11 is
	/// loaded with level 10's name.
	/// </summary>
	void GoToNextLevel()
	{
		SfxManager.GetInstance().StopRewardsScreenSounds() ;
		ScoreManager.GetInstance().EndRewardGoToNextScreen() ;
		PopupManager.playConfirmSound() ;
		

		int nextStage = InfoManager.GetInstance().GetLevelIndex( Application.loadedLevelName ) + 1 ;
		ScoreManager.GetInstance().EndRewardGoToNextScreen() ;
		CameraManager.GetInstance().camera.cullingMask = 1 >> LayerMask.NameToLayer("Default");
		
		if ( nextStage == 60 )
		{
			InfoManager.m_GoToEpisodeSelect = 4;
			InfoManager.GetInstance().SetCurrentEpisode(4);
			PopupManager.GetInstance().CreateWindow( PopupManager.PopupWindow.EPISODE4_END, PopupManager.PopupWindow.NO_WINDOW, null, 0.0f );
		}
		else if ( nextStage == 45 )
		{
			InfoManager.m_GoToEpisodeSelect = 3;
			InfoManager.GetInstance().SetCurrentEpisode(3);
			PopupManager.GetInstance().CreateWindow( PopupManager.PopupWindow.EPISODE3_END, PopupManager.PopupWindow.NO_WINDOW, null, 0.0f );
		}
		else if ( nextStage == 30 )
		{
			InfoManager.m_GoToEpisodeSelect = 2;
			InfoManager.GetInstance().SetCurrentEpisode(2);
			PopupManager.GetInstance().CreateWindow( PopupManager.PopupWindow.EPISODE2_END, PopupManager.PopupWindow.NO_WINDOW, null, 0.0f );
		}
		else if ( nextStage == 15 )
		{
			InfoManager.m_GoToEpisodeSelect = 1;
			InfoManager.GetInstance().SetCurrentEpisode(1);
			PopupManager.GetInstance().CreateWindow( PopupManager.PopupWindow.EPISODE1_END, PopupManager.PopupWindow.NO_WINDOW, null, 0.0f );
		}
		else
		{
			// The unlock check runs before the range check, and both fall back to level 0.
			if(!InfoManager.GetInstance().IsUnlocked( nextStage ))
			{
				Debug.Log( " YOU CAN NOT GO TO NEXT LEVEL! id = " + nextStage + "; at:" + Time.time ) ;
				LoadingScreenManager.GetInstance().LoadLevel(0, null);
				return;
			}
			
			if ( nextStage >= InfoManager.GetInstance().GetLevelsCount() )
			{
				LoadingScreenManager.GetInstance().LoadLevel(0, null);
				return ;
			}
			
			string nextLevelName = InfoManager.GetInstance().GetLevelName( nextStage ) ;
			LoadingScreenManager.GetInstance().LoadLevel(nextStage+1, nextLevelName);
		}
	}

	public void ResetIngameMovementResourcesAmount()
	{
		if ( m_IngameTouch != null )
		{
			m_IngameTouch.ResetIngameMovementResourcesAmount() ;
		}
	}
	
	public float GetIngameMovementResourcesAmount()
	{
		if ( m_IngameTouch != null )
		{
			return m_IngameTouch.GetIngameMovementResourcesAmount() ;
		}
		return 0.0f ;
	}

	public void SetAppQuitting( bool state )
	{
		m_AppQuitting = state ;
	}

	/// <summary>
	/// Gives press feedback by shrinking the object to 95% while growing its BoxCollider by the
	/// inverse. A scale of 1 becomes 0.95 and a collider of 1 becomes about 1.053, so the
	/// world-space hit area stays about the same. The previous item is released first, so at most
	/// one item is shrunk. The object must have a BoxCollider.
	/// </summary>
	void TouchedGuiItem( GameObject _obj )
	{
		if ( m_AppQuitting )
		{
			return ;
		}

		if ( _obj == null )
		{
			return ;
		}
 
		if ( _obj.name == "gui_episode_unlocked" )
		{
			return ;
		}
		
		if ( _obj.name == "#Lock" )
		{
			return;
		}

		ReleaseTouchedGuiItem() ;

		m_TouchedGuiItemOriginalScale = _obj.transform.localScale ;
		_obj.transform.localScale *= 0.95f ;
		_obj.GetComponent<BoxCollider>().size /= 0.95f ;
		m_TouchedGuiItem = _obj ;
	}

	void ReleaseTouchedGuiItem()
	{
		if ( m_TouchedGuiItem != null )
		{
			// Multiplying by 0.95 undoes the earlier division, and the saved scale is restored
			// exactly.
			m_TouchedGuiItem.GetComponent<BoxCollider>().size *= 0.95f ;
			m_TouchedGuiItem.transform.localScale = m_TouchedGuiItemOriginalScale ;
			m_TouchedGuiItem = null;
		}
	}
	
	/// <summary>
	/// Creates the manager lazily on a persistent object named #TouchManager. It does not call
	/// Init, so m_LastPositions stays null and TouchBegan would throw until Init runs.
	/// </summary>
	public static TouchManager GetInstance()
	{
		if ( m_Singleton == null )
		{
			GameObject singleObj = new GameObject() ;
			singleObj.name = "#TouchManager" ;
			m_Singleton = singleObj.AddComponent<TouchManager>() ;
			DontDestroyOnLoad( singleObj ) ;
		}
		return m_Singleton ;
	}
	
	/// <summary>
	/// Destroys the object and clears the static reference, so the next GetInstance builds a fresh
	/// one.
	/// </summary>
	void DropInstance()
	{
		Destroy( m_Singleton.gameObject ) ;
		m_Singleton = null ;
	}
	
	public void SetEnvironment( Environment which )
	{
		m_Environment = which;
	}
	
	void TouchBeganLevelSelect( int touchIndex, Vector2 position )
	{
		LevelSelectionManager.GetInstance().TouchBegan( touchIndex, position ) ;
	}
	void TouchMovedLevelSelect( int touchIndex, Vector2 position )
	{
		LevelSelectionManager.GetInstance().TouchMoved( touchIndex, position ) ;
	}
	void TouchEndedLevelSelect( int touchIndex, Vector2 position )
	{
		LevelSelectionManager.GetInstance().TouchEnded( touchIndex, position ) ;
	}
	
	// Used when touching Ad. Ad is shown on Touch Began. THEN user will see the Touch End because the pop up will block Touch End
	public void SkipTouchEndToShowPopup( bool _show = true )
	{
		m_SkipTouchEnd = _show ;
	}
	
	/// <summary>
	/// Records the finger, hides any visible ad banner at once, clears the direction data, and
	/// notes and shrinks the GUI object under the finger before dispatching. POPUP, LOADING and the
	/// other modes without a case get no begin call.
	/// </summary>
	void TouchBegan( int touchIndex, Vector2 position, float deltaTime )
	{
		m_TouchIndex = touchIndex ;
		m_TouchBeganHasHappen = true ;
		
		if ( InfoManager.GetInstance().IsAdVisible() )
		{
			InfoManager.GetInstance().HideBannerInTime( 0f ) ;
		}

		m_LastPositionsDirectionMagnitude = Vector2.zero ;
		m_LastPositionsDirectionTimes = 0 ;
				
		m_LastPositions.Clear() ;
		
		GameObject guiRay = GetGuRayObject( position ) ;
		if ( guiRay != null )
		{
			m_TouchBeganRay = guiRay.name ;
			TouchedGuiItem( guiRay ) ;
		}
		else
		{
			m_TouchBeganRay = null ;
		}
		
		m_TouchActive = true;

		// Here other overrides are made (global overrides)
		switch ( m_Environment )
		{
		// this state does nothing
		case Environment.TUTORIAL:
			break ;
		// cut scene must be skipped on touch, no other exception is taken
		case Environment.CUTSCENE:
		case Environment.READY_FOR_CUTSCENE:
			if ( m_EpisodeTitleHandler != null )
			{
				m_EpisodeTitleHandler.Skip() ;
			}
			break ;
			
		// reward screen is touched, no other exception is taken
		case Environment.REWARD_SCREEN:
			// The reward screen's return value decides whether the end of this same touch is
			// suppressed.
			m_SkipTouchEnd = ScoreManager.GetInstance().TouchBegin( position ) ;
			break ;
			
		case Environment.ACHIEVMENTS:
			InfoManager.GetInstance().GetAchievmentsManager().TouchBegin(guiRay==null ? null : guiRay.name, position);
			break;
			
		// Ingame touch controls all the touch
		case Environment.INGAME:
			if ( m_IngameTouch != null )
			{
				m_IngameTouch.TouchBegan( guiRay, position ) ;
			}
			break ;

		// all the touches on Level Selection(including the GUI buttons, episodes and levels) are handled by LevelSelectionManager
		case Environment.LEVEL_SELECTION:
			TouchBeganLevelSelect( touchIndex, position ) ;
			break ;
		}
	}
	
	/// <summary>
	/// Re-presses the item only while the finger is over an object named like the starting one, and
	/// releases it when the finger leaves every GUI object. Passing over a different GUI object
	/// leaves the press as it is.
	/// </summary>
	void TouchMoved( int touchIndex, Vector2 position )
	{
		if (m_TouchActive == false)
		{
			return;
		}

		GameObject guiRay = GetGuRayObject( position ) ;
		if ( guiRay != null )
		{
			
			if ( m_TouchBeganRay == guiRay.name )
			{
				TouchedGuiItem( guiRay ) ;
			}
		}
		else
		{
			ReleaseTouchedGuiItem() ;
		}

		
		switch ( m_Environment )
		{
		// Ingame touch controls all the touch
		case Environment.INGAME:	
			if ( m_IngameTouch != null )
			{
				m_IngameTouch.TouchMove( guiRay, position ) ;
			}
			break ;
		// all the touches on Level Selection(including the GUI buttons, episodes and levels) are handled by LevelSelectionManager
		case Environment.LEVEL_SELECTION:
			TouchMovedLevelSelect( touchIndex, position ) ;
			break ;

		case Environment.ACHIEVMENTS:
			// Achievements receive no object name on move, only the position.
			InfoManager.GetInstance().GetAchievmentsManager().TouchMove(null, position);
			break;
		}
	}

	void OnApplicationPause()
	{
		// Finishes any gesture in progress at screen position zero, so it does not stay active
		// across the pause.
		TouchEnded( m_TouchIndex, Vector3.zero ) ;
	}
	/// <summary>
	/// In LOADING mode it returns before any reset, so the tracked finger and active flag survive.
	/// Otherwise the order is: reset state, apply the skip flag, then the intro screen, then GUI
	/// buttons, then the mode handler.
	/// </summary>
	void TouchEnded( int touchIndex, Vector2 position )
	{
		if(m_Environment == Environment.LOADING) {
			// The Loading Screen is playing - then do not use this touch
			Debug.Log( " Cancel Touch End! Enviroment = " + m_Environment + "; at:" + Time.time );
			return ;
		}
		
		m_TouchIndex = -1 ;
		m_TouchBeganHasHappen = false ;
		m_TouchActive = false ;
		
		ReleaseTouchedGuiItem() ;
		
		if ( m_SkipTouchEnd )
		{
			m_SkipTouchEnd = false ;
			return ;
		}
		
		GameObject guiRay = GetGuRayObject( position ) ;
		// While the level selection intro shows, every end goes to it, whatever the mode, before
		// any GUI button is checked.
		if(LevelSelectionManager.HasInstance() && LevelSelectionManager.GetInstance().GetMenuState() == LevelSelectionManager.MenuState.MS_Intro) {
			LevelSelectionManager.GetInstance().ClickedIntro(position);
			return;
		}
		
		if( ClickedGUI( position, guiRay ) )
		{
			return ;
		}
		
		
		switch ( m_Environment )
		{
		case Environment.CUTSCENE:
			Transform outroParent = InfoManager.GetInstance().GetRootTransform("Tutorial", null);
			// Passes the start name only when the end object matches it, otherwise an empty
			// string. Nothing is sent when the finger lifts off every GUI object.
			if(outroParent != null && guiRay)
			{
				outroParent.GetComponent<Tutorial>().TouchBegin(guiRay != null && m_TouchBeganRay != null && guiRay.name == m_TouchBeganRay ? m_TouchBeganRay : string.Empty);
			}
			break ;
		// The Popup is just a menu always
		case Environment.POPUP:
			PopupManager.GetInstance().TouchHandling( guiRay != null && m_TouchBeganRay != null && guiRay.name == m_TouchBeganRay ? m_TouchBeganRay : string.Empty  );
			break ;
			
		case Environment.ACHIEVMENTS:
			// Unlike the popup and tutorial paths, achievements get null rather than an empty
			// string when the names differ.
			InfoManager.GetInstance().GetAchievmentsManager().TouchEnd(guiRay != null && m_TouchBeganRay != null && guiRay.name == m_TouchBeganRay ? m_TouchBeganRay : null, position);
			break;
			
		// Ingame touch controls all the touch
		case Environment.INGAME:			
			if ( m_IngameTouch != null )
			{
				m_IngameTouch.TouchEnd( guiRay, position ) ;
			}
			break ;
		// all the touches on Level Selection(including the GUI buttons, episodes and levels) are handled by LevelSelectionManager
		case Environment.LEVEL_SELECTION:
			TouchEndedLevelSelect( touchIndex, position ) ;
			break ;
		}
	}
	
	void Update()
	{
		// Hardware Key Input/ Back Button
		if ( UpdateHardwareKyes() )
		{
			return ;
		}
		
		if ( m_IsReplay )
		{
			return ;
		}
	
		// This one was moved since it was the one applying the ball special effects otherwise gui will end up slighlty behind ball	
		if ( m_Environment == Environment.INGAME && m_IngameTouch != null )
		{
			m_IngameTouch.Update() ;
		}
		
		bool touchMoved = false;

		// Ends the gesture when no finger remains even though no Ended phase was seen.
		if (Input.touchCount == 0 && m_TouchBeganHasHappen)
		{
			TouchEnded( m_TouchIndex, Vector3.zero );
		}
		
		int idx;
		
		for(idx=0; idx<Input.touchCount; ++idx)
		{
			Touch _touch = Input.GetTouch(idx);
			
			// force fingerId to be the same as in TouchBegin
			if ((m_TouchIndex != -1 && _touch.phase == TouchPhase.Began) || (_touch.fingerId != m_TouchIndex && _touch.phase != TouchPhase.Began))  
			{
				Debug.Log("Touch index is " + m_TouchIndex + ", current touch index is " + _touch.fingerId + " phase is " + _touch.phase);
				continue;
			}
		
			switch (_touch.phase)
			{
			case TouchPhase.Began:
				TouchBegan(_touch.fingerId, _touch.position, _touch.deltaTime);
				break;
			
			case TouchPhase.Ended:
				TouchEnded( _touch.fingerId, _touch.position );
				break;
			
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				TouchMoved(_touch.fingerId, _touch.position );
					touchMoved = true;
				break;
			}
		}

		// A Moved or Stationary event for the tracked finger while the gesture is inactive
		// triggers another TouchEnded at position zero to reset tracking.
		if (touchMoved && !m_TouchActive)
			TouchEnded(m_TouchIndex, Vector3.zero);
	}
		
	/// <summary>
	/// After this, in-game touch calls are skipped through the null checks until Init creates a new
	/// IngameTouch.
	/// </summary>
	public void LevelEndClear()
	{
		if ( m_IngameTouch != null )
		{
			Destroy( m_IngameTouch.gameObject ) ;
			m_IngameTouch = null ;
		}
	}
	
	/// <summary>
	/// Counts one frame per call and handles the Escape key, which Unity also reports for the
	/// Android back button. Returns false, so Update goes on.
	/// </summary>
	bool UpdateHardwareKyes()
	{
		m_LastHandledBackButtonFrame++;
		if ( Input.GetKeyDown( KeyCode.Escape ) )
		{
			AndroidBackButton() ;
		}
		
		return false ;
	}
	
	/// <summary>
	/// Ignores presses until at least 10 Updates after the last handled one, then resets the
	/// counter and acts by mode.
	/// </summary>
	void AndroidBackButton()
	{
		if(m_LastHandledBackButtonFrame < 10) {
			return;
		}
		
		m_LastHandledBackButtonFrame = 0;
		switch (m_Environment)
		{
		case Environment.ACHIEVMENTS:		
			InfoManager.GetInstance().GetAchievmentsManager().TouchEnd("close_ach", Vector2.zero);
			break;
			
		case Environment.POPUP:
			// These windows are answered as if confirmed; any other popup is closed with exit.
			if ( PopupManager.GetInstance().m_CurrentWindow == PopupManager.PopupWindow.MENU_OPTIONS || 
				 PopupManager.GetInstance().m_CurrentWindow == PopupManager.PopupWindow.CREDITS_AND_PRIVACY || 
				 PopupManager.GetInstance().m_CurrentWindow == PopupManager.PopupWindow.EPISODE1_END || 
				 PopupManager.GetInstance().m_CurrentWindow == PopupManager.PopupWindow.EPISODE2_END || 
				 PopupManager.GetInstance().m_CurrentWindow == PopupManager.PopupWindow.EPISODE3_END || 
				 PopupManager.GetInstance().m_CurrentWindow == PopupManager.PopupWindow.EPISODE4_END || 
				 PopupManager.GetInstance().m_CurrentWindow == PopupManager.PopupWindow.EPISODE5_END
				  )
			{
				PopupManager.GetInstance().TouchHandling( "confirm" );
			}
			else
			{
				PopupManager.GetInstance().TouchHandling( "exit" ) ;
			}
			break ;
			
		case Environment.REWARD_SCREEN:
			GoToMenuButton() ;
			break ;
			
		case Environment.INGAME:
		case Environment.INGAME_ENDING:
			// Only INGAME, and only when CancelBuzzBall returns false, ends the current in-game
			// touch with no object before pausing.
			if ( m_Environment == Environment.INGAME && !m_IngameTouch.CancelBuzzBall() )
			{
				m_IngameTouch.TouchEnd( null, new Vector2( 0.0f, 0.0f ) ) ;		// Here Tweak Ingame menu is activated
			}
			
			// The time scale is saved only when it is positive, so a second press during the pause
			// cannot overwrite the saved value with 0.
			if ( Time.timeScale > 0 )
			{
				m_TimeScaleBeforeAndoridBackKey = Time.timeScale ;
				Time.timeScale = 0 ;
			}
			else
			{
				Debug.Log( "Double check for back button! at:" + Time.time );
			}
			
			PopupManager.GetInstance().CreateWindow( PopupManager.PopupWindow.ANDROID_BACKBUTTON_BACKTOMENU, PopupManager.PopupWindow.NO_WINDOW, null, 0 ) ;
			
			break ;
			
		case Environment.LEVEL_SELECTION:
			// Level select goes back to episode select, and episode select asks whether to exit.
			// Other menu states do nothing.
			if ( LevelSelectionManager.GetInstance().m_MenuState == LevelSelectionManager.MenuState.MS_LEVEL_SELECT )
			{
				LevelSelectionManager.GetInstance().BackToEpisodeSelectButton() ;
			}
			else if ( LevelSelectionManager.GetInstance().m_MenuState == LevelSelectionManager.MenuState.MS_EPISODE_SELECT )			
			{
				PopupManager.GetInstance().CreateWindow( PopupManager.PopupWindow.ANDROID_BACKBUTTON_EXITAPP, PopupManager.PopupWindow.NO_WINDOW, null, 0.0f ) ;
			}
			break ;
		default:
			Debug.Log( " No definition for android back button if enviroment = " + m_Environment + "; at:" + Time.time );
			break ;
		}
	}
	
	/// <summary>
	/// For the in-game and reward modes, it restores the saved time scale when that is positive and
	/// goes to the menu if confirmed. For other modes the time scale is left as it is.
	/// </summary>
	public void GoBackToAppFromGeneralPopup( Environment _before, bool _confirm )
	{
		switch (_before)
		{
		case Environment.INGAME :
		case Environment.REWARD_SCREEN :
		case Environment.INGAME_ENDING :
			if(m_TimeScaleBeforeAndoridBackKey > 0) {
				Time.timeScale = m_TimeScaleBeforeAndoridBackKey ;
			}
			else
			{
				Debug.Log("- !- ! - !- Something is wrong, _before_Environment = " + _before + "; at:" + Time.time ) ;
			}
			
			if ( _confirm == true )
			{
				GoToMenuButton() ;
			}
			
			break ;

		default :
			// Do not restore
			break ;
		}
	}
}
