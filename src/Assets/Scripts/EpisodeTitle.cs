/*
 * Plays an episode's title animation as a short cutscene at level start, unless the level was
 * restarted. Start prepares a hidden secondary camera, picks the clip and loads the localized
 * caption texture. Update then steps m_Progress from 0 to 3: it takes over the environment, GUI
 * and camera, waits about one real second, shows the title with its sound, and finally calls
 * Dismiss. Skip jumps straight to the last stage. Dismiss either hands control to a Tutorial
 * registered through DelayedStartCallback or restores the GUI, camera and dimming itself.
 */
using UnityEngine;

public class EpisodeTitle : MonoBehaviour {
	SfxManager.Sounds m_Sound = SfxManager.Sounds.TS_Invalid;

	Tutorial m_DelayedStartCaller;
	GameObject m_Camera;
	int m_Progress;
	float m_InitTime;
	Transform m_Background;
	AnimationState m_EPTitleState;
	
	void Start () {

		if (InfoManager.GetInstance().m_IsThisLevelRestarted){
			Destroy(gameObject);
			return;
		}
		//set pause handler
		TouchManager.GetInstance().SetEpisodeTitleHandler(this);

		// create secondary camera
		m_Camera = new GameObject();
        m_Camera.AddComponent<Camera>();
		m_Camera.name = "_secondaryCam";
		InfoManager.GetInstance().SetVisibility(transform, false);
		transform.gameObject.active = true;
		m_Camera.transform.parent = transform;
		
		m_Progress = 0;

		// Tries the clip names in order and keeps the first one the animation contains.
		m_EPTitleState = transform.Find("EpisodeTitle").animation["Take 001"];
		if (m_EPTitleState == null)
			m_EPTitleState =  transform.Find("EpisodeTitle").animation["EpisodeTitle01"];
		if (m_EPTitleState == null)
			m_EPTitleState =  transform.Find("EpisodeTitle").animation["EpisodeTitle02"];
		if (m_EPTitleState == null)
			m_EPTitleState =  transform.Find("EpisodeTitle").animation["EpisodeTitle03"];
		if (m_EPTitleState == null)
			m_EPTitleState =  transform.Find("EpisodeTitle").animation["EpisodeTitle04"];

		m_EPTitleState.speed = GetAnimationSpeed();


		string langIdent = TextsFile.GetLangIdentifier(TextsFile.GetCurrentLang());
		
		int index = InfoManager.GetInstance().m_CurrentEpisode + 1;
		
		// For episode 2 on screens wider than 2:1, such as 2400x1080 (about 2.22), one plane of
		// the title art is hidden.
		if(index == 2 && (float)Screen.width / (float)Screen.height > 2.0f)
		{
			transform.FindChild("EpisodeTitle").transform.FindChild("Ep2_anim_grp").transform.FindChild("pPlane49").renderer.enabled = false;
		}
		
		transform.FindChild("EpisodeTitle").transform.FindChild("multi_language").transform.renderer.material.mainTexture = 
			(Texture2D)Resources.Load("Prefabs/Game_Logic/GUI/_LOCALIZED/episode"+index+"_caption_"+langIdent, typeof(Texture2D));
	}

	/// <summary>
	/// Inverse of the time scale, so the clip keeps its real-time length: at timeScale 0.5 it plays
	/// at speed 2.
	/// </summary>
	private float GetAnimationSpeed()
	{
		return (1 / Time.timeScale);
	}

	void Update () {
		if((TouchManager.GetInstance().m_Environment == TouchManager.Environment.INIT ||
		   TouchManager.GetInstance().m_Environment == TouchManager.Environment.READY_FOR_CUTSCENE) && // wait for GUI fade-in before starting cutscene!
		   m_Progress == 0)
		{
				// start timer for init fade-ins
				m_InitTime = Time.time;

				// change environment
				TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.CUTSCENE);

				// unvisible gui
				ActionGUIManager.GetInstance().ActivateGui(false, 0.0f);

				// create new empty gameObject above the world center
				GameObject target = new GameObject();
				target.transform.position = BuzzManager.GetInstance().m_WorldCenter.transform.position + Vector3.up * 2f;  

				// position and rotate the camera like the main camera
				CameraManager.GetInstance().SetAutomaticCamera(null);
				m_Camera.camera.transform.rotation = Camera.main.transform.rotation;
				m_Camera.transform.position = Camera.main.transform.position;

				CameraManager.GetInstance().SetManualCamera(m_Camera.camera, 0.0f);
				
				// refresh action gui camera
				ActionGUIManager.GetInstance().camera.enabled = false;
				ActionGUIManager.GetInstance().camera.enabled = true;

				// Schedules the return from the manual camera after (clip length + 0.5) times the
				// time scale, e.g. (4 + 0.5) * 0.5 = 2.25 for a 4-second clip at timeScale 0.5.
				CameraManager.GetInstance().SetManualCamera(null, (m_EPTitleState.length + 0.5f) / GetAnimationSpeed());
				CameraManager.GetInstance().DontGetInGameAfterManualCameraEnd(true);

				CameraManager.GetInstance().DimmWorld(true);

				m_Progress = 1;
		}
		else if (m_Progress == 1 && (((Time.time - m_InitTime) / Time.timeScale) > 1f)) // wait for 1 sec
		{
			// Dividing scaled elapsed time by timeScale gives real seconds: at timeScale 0.5, one
			// real second adds 0.5 to Time.time, and 0.5 / 0.5 = 1.
			m_Progress = 2;
		}
		else if (m_Progress == 2 && (((Time.time - m_InitTime) / Time.timeScale) > 1f)) // wait to display title
		{

			// The wait check matches stage 1, so this stage runs on the frame after stage 1
			// passes.
			PlayEpisodeTitleSfx();

			InfoManager.GetInstance().SetVisibility(transform, true);

			// start playing
			m_EPTitleState.speed = 1 / Time.timeScale;

			
			m_Progress = 3;
		}
		else if (m_Progress == 3)
		{
			// Finishes when the clip reaches its length or the Animation component stops playing,
			// which also covers Skip.
			if (m_EPTitleState.time >= m_EPTitleState.length ||
				!transform.Find("EpisodeTitle").animation.isPlaying){
				Dismiss();
			}
		}
	}
	
	/// <summary>
	/// With a Tutorial caller, only the manual camera is released before the tutorial's
	/// DelayedStart runs, and the GUI and dimming are not touched here. Otherwise this method
	/// clears the flag set in Update, unfreezes the GUI, undims the world and fades the GUI in over
	/// 0.7.
	/// </summary>
	void Dismiss()
	{
		if(m_DelayedStartCaller != null)
		{
			CameraManager.GetInstance().SetManualCamera(null, 0.0f);
			
			m_DelayedStartCaller.DelayedStart();
			Destroy(gameObject);
			
			TouchManager.GetInstance().SetEpisodeTitleHandler(null);
		}
		else
		{
			CameraManager.GetInstance().DontGetInGameAfterManualCameraEnd(false);
			
			// show GUI
			ActionGUIManager.GetInstance().UnFreeze();
			
			// destroy gameobject
			Destroy(gameObject);
			
			// set cam to main cam
			CameraManager.GetInstance().SetManualCamera(null, 0.0f);
			CameraManager.GetInstance().DimmWorld(false);

			ActionGUIManager.GetInstance().ActivateGui(true, 0.7f);
			
			TouchManager.GetInstance().SetEpisodeTitleHandler(null);
		}
	}

	/// <summary>
	/// Forces the final stage and the clip's end so the next Update calls Dismiss.
	/// </summary>
	public void Skip()
	{
		m_Progress = 3;
		m_EPTitleState.time = m_EPTitleState.length;
		transform.Find("EpisodeTitle").animation.Stop();
	}

	public void DelayedStartCallback(Tutorial caller)
	{
		m_DelayedStartCaller = caller;
	}

	/// <summary>
	/// Only level indices 0, 15, 30 and 45 select a sound; any other index plays whatever m_Sound
	/// already holds, TS_Invalid at first.
	/// </summary>
	void PlayEpisodeTitleSfx() {
		int lvl_idx = InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName);
		switch(lvl_idx){
		case 0:
			m_Sound = SfxManager.Sounds.TS_Episode1_1a;
			break;
		case 15:
			m_Sound = SfxManager.Sounds.TS_Episode2_1a;
			break;
		case 30:
			m_Sound = SfxManager.Sounds.TS_Episode3_1a;
			break;
        case 45:
            m_Sound = SfxManager.Sounds.TS_Episode4_1a;
            break;
		}
		SfxManager.GetInstance().Play(m_Sound);
	}
}
