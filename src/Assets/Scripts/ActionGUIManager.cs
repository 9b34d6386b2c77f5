/*
 * Drives the in-game GUI camera's overlay, which includes the action button, the left and right
 * arrow icons, the retry and level-selection buttons, the weapon items, the aiming tutorial and
 * the episode dialogs. One instance is created lazily on the object tagged GUI_Camera, and Init
 * must run before Update, because Update uses the icons and transforms that Init creates. Each
 * frame, Update triggers any delayed GUI activation, moves the cancel-icon anchor and fades the
 * arrows. Freeze stops all of this until UnFreeze is called. Positions from the main camera are
 * turned into GUI-camera world positions through viewport coordinates.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// muss an der gui_camera hängen
/// </summary>
public class ActionGUIManager : MonoBehaviour {

  private const string STR_MOVE_LEVEL_TUTORIAL = "level_move2_tutorial"; 
  // Singleton members
  private static ActionGUIManager m_Singleton;
  private List<GameObject> m_ItemList;
  private GameObject m_LeftIcon;
  private GameObject m_RightIcon;
  private float m_MaxLeftAlpha;
  private float m_MaxRightAlpha;
  private float m_MaxCancelAlpha;
  private Transform m_Menu;
  private Transform m_Retry;

  private float m_InitTimeStamp;
  /// <summary>
  /// Reference count of requests to show the action button; the button is visible while it is above
  /// zero.
  /// </summary>
  private int m_ActionButtonVisibility = 0;
  
  // Singleton constructor
  private ActionGUIManager()
  {
    // Create vector
    m_ItemList = new List<GameObject>();
  }
  
  public bool IsActionButtonVisible()
  {
    return m_ActionButtonVisibility != 0;
  }


  private bool m_Frozen = false;
  private GameObject m_ActionButton;
  public bool m_CancelBall;



  /// <summary>
  /// A first call with _toPipe only sets m_OneInPipe and leaves the count alone, so it pairs with a
  /// later IncreaseActionButtonVisibility(true). Calls at zero are ignored, so the count never goes
  /// negative.
  /// </summary>
  public void DecreaseActionButtonVisibility(bool _toPipe = false)
  {
    if(_toPipe && ! m_OneInPipe)
    {
      m_OneInPipe = true;
      return ;
    }
    if(m_ActionButtonVisibility > 0)
    {
      m_ActionButtonVisibility --;

      if(m_ActionButtonVisibility == 0)
      {
        SetVisibility(m_ActionButton.transform,false);
      }
    }
  }

  /// <summary>
  /// The button is shown on the 0→1 transition. A pending pipe call is consumed without
  /// incrementing, but the button is still shown if the count was zero.
  /// </summary>
  public void IncreaseActionButtonVisibility(bool _fromPipe = false)
  {
    if(m_ActionButtonVisibility == 0)
    {
      SetVisibility(m_ActionButton.transform ,true);
      m_ActionButton.transform.GetChild(0).animation.wrapMode = WrapMode.Loop;
    }
    if(m_OneInPipe)
    {
      if(_fromPipe)
      {
        m_OneInPipe = false;
        return ;
      }

    }
    m_ActionButtonVisibility ++;
  }


  
  // Static singleton property
  public static ActionGUIManager GetInstance()
  {
    // Do we exist?
    if (m_Singleton == null) {
      // Adds the component to the tagged GUI camera object, so that object's camera is the one
      // used by every `camera` reference in this class.
      m_Singleton = (ActionGUIManager)GameObject.FindGameObjectWithTag("GUI_Camera").gameObject.AddComponent("ActionGUIManager");
      m_Singleton.gameObject.name = "#ActionGUIManager";
      m_Singleton.transform.position = Vector3.zero;
      m_Singleton.transform.rotation = Quaternion.identity;
    }
    // Return instance
    return m_Singleton;
  }
  
  /// <summary>
  /// Each new item is parented to the previous one, and the first to this object, so the items form
  /// a chain in which each offset is applied relative to its predecessor.
  /// </summary>
  private void AddItem(string name , Vector3 offset){
    GameObject obj = (GameObject)Instantiate( Resources.Load(name, typeof(GameObject)));
    obj.AddComponent("ActionGUIItem");
    obj.name = "#ActionGUIItem_" + m_ItemList.Count;
    if (m_ItemList.Count == 0)
      obj.transform.parent = this.gameObject.transform;
    else
      obj.transform.parent = m_ItemList[m_ItemList.Count-1].transform;
    m_ItemList.Add(obj);
    
    obj.GetComponent<ActionGUIItem>().Init(offset , m_ItemList.Count);
  }
  
  /// <summary>
  /// Drops the instance but leaves the prefab objects floating around.
  /// (But ensures there are no remaining dependencies to the object when a new scene gets loaded)
  /// </summary>
  public void DropInstance()
  {
    // Destroys the whole GUI camera object, not only this component. Clearing the static field
    // makes the next GetInstance build a fresh one.
    Destroy(this.gameObject);
    m_Singleton = null;
  }

  private GameObject m_DebugText;
  private bool m_OneInPipe;




  /// <summary>
  /// Freezes Update when an EpisodeTitle root exists and the level is not a restart; UnFreeze must
  /// be called later.
  /// </summary>
  public void Init()
  {
    
    if(InfoManager.GetInstance().GetRootTransform("EpisodeTitle")&&  ! InfoManager.GetInstance().m_IsThisLevelRestarted)
    {
      m_Frozen = true;
    }
    
    // Resets the button count for the new level; the button itself is hidden further down.
    m_ActionButtonVisibility = 0 ;



    Camera cam = this.camera;
    m_InitTimeStamp = Time.time;

    cam.orthographicSize = 4.78f;
    
    // The camera is disabled and re-enabled right after its orthographic size is set.
    this.camera.enabled = false;
    this.camera.enabled = true;


    m_ActionButton = (GameObject)Instantiate( Resources.Load("Prefabs/Game_Logic/GUI/GUI_actionbutton", typeof(GameObject)));


    m_LeftIcon = (GameObject)Instantiate( Resources.Load("Prefabs/Game_Logic/GUI/GUI_tutoricons_Right", typeof(GameObject)));
    m_LeftIcon.transform.localScale = Vector3.one * 9.375f * 1.25f;
    m_LeftIcon.name = "gui_arrow_left";
    m_LeftIcon.animation.wrapMode = WrapMode.Loop;
    m_LeftIcon.layer = LayerMask.NameToLayer("GUI");



    m_RightIcon = (GameObject)Instantiate( Resources.Load("Prefabs/Game_Logic/GUI/GUI_tutoricons_Left", typeof(GameObject)));
    m_RightIcon.transform.localScale = Vector3.one * 9.375f * 1.25f;
    m_RightIcon.name = "gui_arrow_right";
    m_RightIcon.animation.wrapMode = WrapMode.Loop;
    m_RightIcon.layer = LayerMask.NameToLayer("GUI");
    



    // Only level index 2 plays the arrow caption animation at triple speed; SetArrowVisibility
    // stops it once the left arrow is hidden.
    if(InfoManager.GetInstance().GetLevelIndex( Application.loadedLevelName) == 2 )
    {
      m_LeftIcon.animation["gui_captionsshow"].speed = 3;
      m_RightIcon.animation["gui_captionsshow"].speed = 3;
      m_LeftIcon.animation.Play();
      m_RightIcon.animation.Play();
    }

    m_Retry = transform.FindChild("gui_retry");
    m_Retry.transform.localScale = Vector3.one * 11;

    m_Menu = transform.FindChild("gui_levelSelection");
    m_Menu.transform.localScale = Vector3.one * 11;

    // Must run after m_Retry, m_Menu and both icons are assigned, since it anchors each of them.
    UpdateGuiPos();




    InfoManager.GetInstance().NewOrthoCam(this.camera);

    FloatingWindowManager.GetInstance().DropInstance();

    // The level index selects the dialog that UpdateIngameDialogs plays once after 0.5 s.
    m_UsedDialog = InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName);


    // Centred horizontally, 1% above the bottom edge of the screen.
    m_ActionButton.transform.position = this.camera.ScreenToWorldPoint(new Vector3(   InfoManager.GetInstance().GetScreenWidth() * 0.5f  , InfoManager.GetInstance().GetScreenHeight() *0.01f , 0));

    SetVisibility(m_ActionButton.transform , false);


    // Both arrows start hidden on these two levels, and later show requests are ignored there.
    // Only level_connectedbuildings gets the aiming tutorial.
    if(Application.loadedLevelName == "level_connectedbuildings")
    {
      SetArrowVisibility(true,false,false);
      SetArrowVisibility(false,false,false);
      InitAimingTutorial();
    }
    else if(Application.loadedLevelName == "level_dominonorun")
    {
      SetArrowVisibility(true,false,false);
      SetArrowVisibility(false,false,false);
    }

    // Setting the flag to true first makes ActivateGui(false) really hide the buttons.
    // ActivateGui(true, 1.5) then schedules them to reappear 1.5 s later through Update.
    m_GuiIsActive = true;
    ActivateGui(false,0);
    ActivateGui(true,1.5f);
    m_OneInPipe = false;
  }

  /// <summary>
  /// Depth-first: deactivates or activates all descendants before the node itself.
  /// </summary>
  private void SetVisibility(Transform what , bool state)
  {
    for(int i = 0 ; i < what.childCount ; i ++)
    {
      SetVisibility(what.GetChild(i) , state);
    }
    
    what.gameObject.active = state;
  }

  public void ShowAllWeapons()
  {
    for(int i = 0 ; i < m_ItemList.Count ; i ++)
    {
      m_ItemList[i].GetComponent<ActionGUIItem>().Show();
    }
  }
  
  /// <summary>
  /// Maps the screen touch through the main camera's viewport into this camera's world space. It
  /// picks the closest visible, unselected item within 2 units. That item is selected and every
  /// other item is hidden, so when none qualifies all of them are hidden.
  /// </summary>
  public void SwitchToNearestWeapon(Vector2 position)
  {
    Vector3 aTouchPoint = camera.ViewportToWorldPoint(Camera.main.ScreenToViewportPoint(position));
    
    int nearestIndex = -1;
    float nearest_dist = -1;
    
    foreach(GameObject g in m_ItemList)
    {
      // Matching z makes the distance purely planar for each item.
      aTouchPoint.z = g.transform.position.z;
      float dist = (g.transform.position - aTouchPoint).magnitude;
      
      ActionGUIItem item = g.GetComponent<ActionGUIItem>();
      if ( item.m_Visible && !item.m_Selected && dist < 2.0f && ( nearestIndex == -1 || dist < nearest_dist ) )
      {
        nearestIndex = item.m_Index;
        nearest_dist = dist;
      }
    }
    
    for(int i = 0 ; i< m_ItemList.Count ; i ++)
    {
      if(m_ItemList[i].GetComponent<ActionGUIItem>().m_Index !=  nearestIndex)
        m_ItemList[i].GetComponent<ActionGUIItem>().Hide();
      else
        m_ItemList[i].GetComponent<ActionGUIItem>().Select();
    }
  }
  
  public void UnFreeze()
  {
    m_Frozen = false;
  }
  
  /// <summary>
  /// Along with freezing Update, this hides the GUI and disables the aiming tutorial permanently.
  /// With andDelete it also destroys both arrow icons.
  /// </summary>
  public void Freeze(bool andDelete)
  {
    m_Frozen = true;
    if(m_LeftIcon != null)
      m_LeftIcon.transform.GetChild(0).gameObject.active = false;
    if(m_RightIcon != null)
      m_RightIcon.transform.GetChild(0).gameObject.active = false;
    
    EndGUI();
    if(andDelete)
      DeleteArrowTutorial();
    
    EndAimingTutorial();
    GetInstance().HideAimingTutorial();
  }
  
  public void EndGUI()
  {
    Visible( this.transform.Find("gui_retry").gameObject, false );
    Visible( this.transform.Find("gui_levelSelection").gameObject, false );
    GUI_BallCounter.GetInstance().HideAllBalls();
    SlingManager.GetInstance().HideTarget();
    HideAimingTutorial();
  }

  private float m_GuiActivationDelayTime;
  private bool  m_GuiIsActive;

  /// <summary>
  /// A show with a positive delay only records the due time; Update later calls ActivateGui(true,
  /// 0) once that time passes. A hide always acts immediately and cancels any pending show.
  /// </summary>
  public void ActivateGui( bool _show, float _delay = 0.0f){
    if(!_show && m_GuiActivationDelayTime > 0)
      m_GuiActivationDelayTime = 0;

    // Repeated requests for the current state do nothing, apart from the pending-show cancel
    // above.
    if(m_GuiIsActive == _show)
      return;


    if(_delay > 0)
      if(_show)
    {
      m_GuiActivationDelayTime = Time.time + _delay;
      return ;
    }

    m_GuiIsActive = _show;

    m_GuiActivationDelayTime = 0;

    Visible( this.transform.Find("gui_retry").gameObject, _show );
    Visible( this.transform.Find("gui_levelSelection").gameObject, _show );
    GUI_BallCounter.GetInstance().ShowGui(_show);
  }
  
  /// <summary>
  /// Null-tolerant recursive toggle that handles the object first and then its children.
  /// </summary>
  private void Visible(GameObject obj , bool show){
    if(obj != null){
      obj.active = show;
      for(int i=0 ;i < obj.transform.GetChildCount() ; i ++)
        Visible(obj.transform.GetChild(i).gameObject , show);
    }
  }
  
  /// <summary>
  /// The cancel anchor lives in GUI-camera world space; -1 for the magnitude means no touch is
  /// being tracked.
  /// </summary>
  private Vector3 m_CancelIconPosition = Vector3.zero;
  private float m_CancelTouchMagnitude = -1;
  /// <summary>
  /// Stores the planar distance between the touch and the cancel anchor, measured at the anchor's
  /// z.
  /// </summary>
  public void UpdateTouchDelta(Vector3 touchPos)
  {
    Vector3 aTouchPoint = camera.ScreenToWorldPoint( touchPos );
    aTouchPoint.z = m_CancelIconPosition.z;
    
    m_CancelTouchMagnitude = (m_CancelIconPosition - aTouchPoint).magnitude;
  }
  
  public void CancelTouchDelta( )
  {
    m_CancelTouchMagnitude = -1;
    m_CancelIconPosition = Vector3.zero;
  }
  
  public bool HasLeftCancelPosition(Vector3 touchPos)
  {
    return false;
  }
  
  // automatically cancel ball if in this tolerance value
  public bool HasReachedCancelPosition()
  {
    if ( m_CancelTouchMagnitude == -1 )
      return false;
    
    return m_CancelTouchMagnitude < (GUI_BallCounter.GetInstance().m_Limited_Balls?0.6f:1.2f);
  }
  
  void Update()
  {
    if(m_Frozen)
      return ;
    UpdateIngameDialogs();
    // Fires a show that ActivateGui delayed once its due time has passed.
    if(m_GuiActivationDelayTime > 0 && m_GuiActivationDelayTime < Time.time)
      ActivateGui(true,0);
    
    Ball b = BallManager.GetInstance().GetBall();
    
    // The cancel anchor follows the lower ball in the counter when balls are limited, otherwise a
    // pending ball's parent. Failing both, it follows the spine transform, with world positions
    // projected from the main camera.
    if(GUI_BallCounter.GetInstance().m_Limited_Balls)
    {
      m_CancelIconPosition = GUI_BallCounter.GetInstance().GetLowerBallPos();
    }
    else if(b != null && b.m_BallState == Ball.BallState.STATE_PENDING)
    {
      Vector3 pos = b.transform.parent.position;
      m_CancelIconPosition = camera.ViewportToWorldPoint(  Camera.main.WorldToViewportPoint(pos) );
    }
    else
    {
      m_CancelIconPosition = camera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(BuzzManager.GetInstance().m_Spine1.transform.position));
    }

    if(m_LeftIcon != null)
    GUI_AlienManager.GetInstance().FloatingEffect( m_LeftIcon , 3.0f, 1);
    if(m_RightIcon != null)
    GUI_AlienManager.GetInstance().FloatingEffect( m_RightIcon , 3.0f, 2);
    GUI_AlienManager.GetInstance().FloatingEffect( gameObject.transform.FindChild("gui_retry").gameObject , 1.0f, 3); 
    GUI_AlienManager.GetInstance().FloatingEffect( gameObject.transform.FindChild("gui_levelSelection").gameObject, 1.0f, 4);

		UpdateArrows();
  }
  
  /// <summary>
  /// Anchors each element to a screen corner or edge and insets it by its child renderer's
  /// half-size (bounds extents), so it stays fully on screen. Retry goes top-right, the menu
  /// top-left, and the arrows sit at 15% of the screen height on each side.
  /// </summary>
  public void UpdateGuiPos()
  {
    if(m_Retry)
      m_Retry.position = camera.ScreenToWorldPoint( new Vector3(InfoManager.GetInstance().GetScreenWidth()
                                                                , InfoManager.GetInstance().GetScreenHeight()
                                                                , 0)) +
                                                   Vector3.left * m_Retry.GetChild(0).renderer.bounds.extents.x   + Vector3.down * m_Retry.GetChild(0).renderer.bounds.extents.y;
    
    if(m_Menu)
      m_Menu.position = camera.ScreenToWorldPoint( new Vector3(0
                                                               , InfoManager.GetInstance().GetScreenHeight()
                                                               , 0)) + 
                                                  Vector3.right * m_Menu.GetChild(0).renderer.bounds.extents.x   + Vector3.down * m_Menu.GetChild(0).renderer.bounds.extents.y;
    
    if(m_LeftIcon)
      m_LeftIcon.transform.position = camera.ScreenToWorldPoint( new Vector3(0
                                                                             , InfoManager.GetInstance().GetScreenHeight() * 0.15f)) + 
                                                                             Vector3.right * m_LeftIcon.transform.GetChild(0).renderer.bounds.extents.x * 1.2f;

    if(m_RightIcon)
      m_RightIcon.transform.position = camera.ScreenToWorldPoint( new Vector3(InfoManager.GetInstance().GetScreenWidth()
                                                                              ,InfoManager.GetInstance().GetScreenHeight() * 0.15f)) + 
                                                                              Vector3.left  * m_RightIcon.transform.GetChild(0).renderer.bounds.extents.x  * 0.55f;
  }

  /// <summary>
  /// Each dialog case negates m_UsedDialog after queuing its subtitles, which fails the `&gt; 0`
  /// test so the dialog plays only once. Positive indices without a case pass the test again every
  /// frame but do nothing.
  /// </summary>
  private void UpdateIngameDialogs()
  {
    if(m_UsedDialog > 0 && Time.time - m_InitTimeStamp > 0.5f)
    {
      switch(m_UsedDialog)
      {
        case 0:
        {
          m_UsedDialog = - m_UsedDialog;

          break;

        }
        case 1:
        {
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogWoodySpaceCalling,StringConst.STR_KEY.EP1_DIALOG1_W_STAR_COMMAND);
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogWoodySpaceProblem,StringConst.STR_KEY.EP1_DIALOG2_W_THE_PIRATES);
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogHamSpace,StringConst.STR_KEY.EP1_DIALOG3_H_IM_SENDING);
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogBuzzToTheStars,StringConst.STR_KEY.EP1_DIALOG4_B_PROGRES);
          m_UsedDialog = - m_UsedDialog;
          break;
        }
        case 15:
        {
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogJessieHelpMe,StringConst.STR_KEY.EP2_DIALOG1_J_JUMPIN);
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogWoodyHurry,StringConst.STR_KEY.EP2_DIALOG2_W_ROUND_UP);
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogHam,StringConst.STR_KEY.EP2_DIALOG3_H_GOOD_LUCK);
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogBuzzWeGotProblem,StringConst.STR_KEY.EP2_DIALOG4_B_THINKING_AGAIN);
          m_UsedDialog = - m_UsedDialog;
          break;

        }
        case 30:
        {
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogWoodyOhMyGod,StringConst.STR_KEY.EP3_DIALOG1_W_SIR_BUZZ);
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogBuzzToTheStars,StringConst.STR_KEY.EP3_DIALOG2_B_FEAR_NOT);
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogAliens,StringConst.STR_KEY.EP3_DIALOG3_A_YOU_EVIL);
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogRex,StringConst.STR_KEY.EP3_DIALOG4_R_SOUND_THE_ALARM);
          m_UsedDialog = - m_UsedDialog;
          break;

        }
        case 45:
        {
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogBuzzGoAwayIWillDoIt,StringConst.STR_KEY.EP_4_DIALOG1_B_DOCTOR_JESSIE);
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogJessieGoodWeed,StringConst.STR_KEY.EP_4_DIALOG2_J_GREAT_GIGAVOLTS);
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogBuzzWeGotProblem,StringConst.STR_KEY.EP_4_DIALOG3_B_TOO_LATE);
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogWoodyRexgar,StringConst.STR_KEY.EP_4_DIALOG4_W_SQUAK);
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogJessieGlasses,StringConst.STR_KEY.EP_4_DIALOG5_J_OH_NO);
          TextManager.GetInstance().DisplaySubtitle(TextManager.Character.C_DialogBuzzToTheStars,StringConst.STR_KEY.EP_4_DIALOG6_B_IM_ON_IT);
          m_UsedDialog = - m_UsedDialog;
          break;
        }
        default:
          break;
      }
    }
  }

	/// <summary>
	/// Target visibility of each arrow. The timestamps record when the target last changed and
	/// drive a fade in UpdateArrows.
	/// </summary>
	public bool m_DisplayLeftArrow = true;
  public bool m_DisplayRightArrow = true;
  private bool m_IsEnableRunWithBuzz = true;
  private float m_DisplayRightArrowTimeStamp = -1;
  private float m_DisplayLeftArrowTimeStamp = -1;
  private int m_UsedDialog = -1;
  /// <summary>
  /// Alpha ramps over 0.25 s from the last change: s = elapsed × 4, clamped to 1 and inverted when
  /// hidden. For example, 0.1 s after hiding, s = 0.4 and the alpha is 0.6.
  /// </summary>
  void UpdateArrows()
  {
    if(!m_IsEnableRunWithBuzz)
      return ;
    float s = 0;
    
    s = (Time.time - m_DisplayLeftArrowTimeStamp) * 4;
    if(s > 1)
      s = 1;
    
    if(m_DisplayLeftArrow == false)
      s = 1-s;

    m_LeftIcon.transform.GetChild(0).renderer.material.SetColor("_TintColor" , new Color(1f,1f,1f,s));
    
    s = (Time.time - m_DisplayRightArrowTimeStamp) * 4;
    if(s > 1)
      s = 1;
    
    if(m_DisplayRightArrow == false)
      s = 1-s;
    
    
    m_RightIcon.transform.GetChild(0).renderer.material.SetColor("_TintColor" , new Color(1f,1f,1f,s));

  }

  /// <summary>
  /// Disabling stops the BuzzManager movement, hides both arrows and makes UpdateArrows return
  /// early.
  /// </summary>
  public void EnableRunWithBuz(bool enable)
  {
    if(!enable)
      BuzzManager.GetInstance().Stop();

    m_IsEnableRunWithBuzz = enable;
    Visible(m_LeftIcon, enable);
    Visible(m_RightIcon, enable);
  }
	
	/// <summary>
	/// Show requests are ignored on the two special levels. The XOR means the timestamp only
	/// restarts on an actual change, so repeated calls don't restart the fade.
	/// </summary>
	public void SetArrowVisibility(bool left , bool state,bool natural = false)
	{
	  if(state)
	    if(Application.loadedLevelName == "level_connectedbuildings" || Application.loadedLevelName == "level_dominonorun")
	      return;


	  if(left && (m_DisplayLeftArrow ^ state))
	  {
      if( state == false &&  InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName) == 2 )
      {
        m_LeftIcon.animation.Stop();
        m_RightIcon.animation.Stop();
      }

      // A natural hide of the left arrow moves m_UsedDialog from -2 to -1.
      if (natural && m_UsedDialog == - 2)
      {
        m_UsedDialog = -1;
      }
		  m_DisplayLeftArrow = state;
		  m_DisplayLeftArrowTimeStamp = Time.time;

	  }
	  else if((!left) && (m_DisplayRightArrow ^ state))
	  {
		  
		  m_DisplayRightArrowTimeStamp = Time.time;
		  m_DisplayRightArrow = state;
	  }
	}

  private bool m_IsAnimgTutorialEnabled = true;
  private GameObject m_AimingTutorial;
  /// <summary>
  /// Places the tutorial at the horizontal centre and 32% of the screen height, using the ortho
  /// camera registered with InfoManager.
  /// </summary>
  private void InitAimingTutorial()
  {
    m_AimingTutorial = (GameObject)Instantiate( Resources.Load("Prefabs/Game_Logic/GUI/_GUI_INGAME/gui_aiming_tutorial", typeof(GameObject)));

    m_AimingTutorial.transform.FindChild("gui_help_ingame_aiming").animation.wrapMode = WrapMode.PingPong;
    m_AimingTutorial.transform.position = InfoManager.GetInstance().GetOrthoCam ().ScreenToWorldPoint(new Vector3(Screen.width * 0.5f , Screen.height * 0.32f ,-1)); 
  }

  public void HideAimingTutorial()
  {
    if(m_AimingTutorial != null)
    {
      GUI_Effects.ActiveTransform(m_AimingTutorial.transform,false);
    }
  }
  /// <summary>
  /// Shown only before EndAimingTutorial, only where the tutorial exists, and only while no
  /// slingshot is active. It also zeroes the sling rotation.
  /// </summary>
  public void ShowAimingTutorial()
  {
    if(m_IsAnimgTutorialEnabled && m_AimingTutorial != null && ! SlingManager.GetInstance().HasSlingShot())
    {
      GUI_Effects.ActiveTransform(m_AimingTutorial.transform, true);
      SlingManager.GetInstance().SetSlingRotationtoZero();
    }
  }
  public void EndAimingTutorial()
  {
    m_IsAnimgTutorialEnabled = false;
    HideAimingTutorial();
  }
  /// <summary>
  /// Like SetArrowVisibility applied to both arrows at once, without the level-2 animation and
  /// dialog handling.
  /// </summary>
  public void SetArrowTutorialVisibility(bool state)
  {
    if(state)
      if(Application.loadedLevelName == "level_connectedbuildings" || Application.loadedLevelName == "level_dominonorun")
      return;

	  //check left
	  if(m_DisplayLeftArrow != state){
		  m_DisplayLeftArrow = state;
		  m_DisplayLeftArrowTimeStamp = Time.time;
	  }
	  
	  //check right
	  if(m_DisplayRightArrow != state){
		  m_DisplayRightArrowTimeStamp = Time.time;
		  m_DisplayRightArrow = state;
	  }
  }

  public void DeleteArrowTutorial()
  {
    if(m_LeftIcon != null)
      Destroy(m_LeftIcon);

    if(m_RightIcon != null)
      Destroy(m_RightIcon);
  }

  /// <summary>
  /// Replaces any earlier debug text, so at most one exists at a time.
  /// </summary>
  public void ShowDebugText(string txt)
  {
    if(m_DebugText != null)
    {
      Destroy(m_DebugText);
    }
      m_DebugText = TextManager.GetInstance().GetWord(txt, TextManager.TextSkin.F_Normal, TextManager.Align.ACenter,null,1);
      m_DebugText.transform.localScale = Vector3.one;
      m_DebugText.gameObject.transform.position = Vector3.right + Vector3.down;
  }

}
