/*
 * Runs a timed tutorial overlay. A second camera shows the tutorial animation inside a rectangle
 * that matches a GUI panel. Up to three captions then appear in turn with a bounce, followed by a
 * continue button; pressing it slides the panel off screen, and Dismiss restores time scale,
 * cameras and GUI. m_Progress drives this: 0 waits for setup, 1 is set up, 2 shows captions, 3
 * shows the button, 4 slides out, 5 dismisses, and 6 is finished. Delays divide elapsed time by
 * Time.timeScale so they run at a steady pace while time is slowed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour
{
	private Transform m_Tutorial;
	private Transform m_GUITutorial;

	/// <summary>
	/// Stage of the state machine described above. It only moves forward.
	/// </summary>
	private int m_Progress = 0;

	/// <summary>
	/// Counts how many caption slots (0 to 3) have passed, whether or not their keys were set.
	/// </summary>
	private int m_TextProgress = 0;

	/// <summary>
	/// When true, the end of the captions goes straight to PreDismiss and no button is shown.
	/// </summary>
	private bool m_DismissReady = false;

	private float m_InitTimeStamp;

	public StringConst.STR_KEY m_Text1 = StringConst.STR_KEY.INVALID_KEY;
	public StringConst.STR_KEY m_Text2 = StringConst.STR_KEY.INVALID_KEY;
	public StringConst.STR_KEY m_Text3 = StringConst.STR_KEY.INVALID_KEY;

	private Transform m_SecondaryCam;
	private Transform m_SecondaryCamRect;
	private GameObject m_CamHolder;

	/// <summary>
	/// A value of -1 means no time scale is saved. Dismiss restores the saved value only when one
	/// exists, then clears it.
	/// </summary>
	private float m_TimeScaleBak = -1f;

	private GameObject m_TextSkin1;
	private GameObject m_TextSkin2;
	private GameObject m_TextSkin3;

	private float m_ProgressTimeStamp;

	private float m_GUITutorialTimeStamp = -1f;

	private Transform m_EpisodeTitle;
	/// <summary>
	/// While true, Update does nothing after its first-frame setup, until DelayedStart is called.
	/// </summary>
	private bool m_DelayedStart = false;

	private Transform m_Particle1Position;
	private Transform m_Particle2Position;
	private Transform m_Particle3Position;

	private string m_AnimationName;

	private Transform m_ContinueButton;

	private bool m_TutorialEnded = false;

	private List<BouncingEffectData> m_BouncingEffectList;

	/// <summary>
	/// Latches on the first exit touch, so later touches do nothing.
	/// </summary>
	private bool m_ContinueButtonWasTouched = false;

	/// <summary>
	/// Acts only when Update chose the delayed path. The caption animation speed is 0.65 divided by
	/// timeScale, so at timeScale 0.05 it is 13 and plays at a steady real-time pace.
	/// </summary>
	public void DelayedStart()
	{
		if(!m_DelayedStart) return ;

		m_GUITutorialTimeStamp = Time.time;
		m_GUITutorial.animation.Play();
		InfoManager.GetInstance().SetVisibility(m_GUITutorial, true);

		m_GUITutorial.animation["gui_captionsshow"].speed = 1.0f / Time.timeScale * 0.65f;

		m_DelayedStart = false;
	}

	void Start ()
	{
		m_EpisodeTitle = InfoManager.GetInstance().GetRootTransform("EpisodeTitle");

		m_Tutorial = InfoManager.GetInstance().GetRootTransform("Tutorial");
		m_GUITutorial = InfoManager.GetInstance().GetRootTransform("gui_tutorial");

		m_BouncingEffectList = new List<BouncingEffectData>();
	}

	/// <summary>
	/// True until the first Update has done its one-time setup.
	/// </summary>
	private bool m_Dirty = true;

	/// <summary>
	/// Starts the slide-out. The timestamp is read by stage 4 to speed up the motion.
	/// </summary>
	private void PreDismiss()
	{
		InfoManager.GetInstance().ButtonPressed(InfoManager.ButtonType.TutorialDismiss);

		m_Progress = 4;
		CameraManager.GetInstance().DimmWorld(false);
		m_ProgressTimeStamp = Time.time;
	}

	/// <summary>
	/// Undoes the setup from stage 0 and the time slowdown, then parks the machine at 6, which no
	/// Update branch handles.
	/// </summary>
	private void Dismiss()
	{
		InfoManager.GetInstance().SetVisibility(m_Tutorial, false);
		if(m_TimeScaleBak != -1f)
		{
			Time.timeScale = m_TimeScaleBak;
			m_TimeScaleBak = -1f;
			CameraManager.GetInstance().NewTimeScale();
		}
		m_Tutorial.animation.Stop();
		CameraManager.GetInstance().SetManualCamera(null, 0f);

		InfoManager.GetInstance().SetVisibility(m_GUITutorial, false);

		ActionGUIManager.GetInstance().UnFreeze();

		CameraManager.GetInstance().LoadCullingMask();

		Camera.main.rect = new Rect(0,0,1,1);

		m_Progress = 6;
	}

	/// <summary>
	/// Only the "exit" button counts, and only its first touch. That touch plays the sounds in any
	/// stage, but starts the dismiss only at stage 3.
	/// </summary>
	public void TouchBegin(string buttonName)
	{
		if(buttonName == "exit")
		{
			if(m_ContinueButtonWasTouched) return ;

			if(m_Progress == 3)
			{
				PreDismiss();
			}

			PopupManager.playConfirmSound();
			SfxManager.GetInstance().Play(SfxManager.Sounds.TS_Tutorial_Out_1a, 1.0f, 0.8f);
			m_ContinueButtonWasTouched = true;
		}
	}

	/// <summary>
	/// Scale is the panel width minus a 2.35 margin, divided by the text's half-width and by the
	/// panel's parent scale, then capped at 0.07 times the panel's half-height. For example, panel
	/// extents (5, 20), text extent 3 and parent scale 1 give (10-2.35)/3 = 2.55, which is capped
	/// to 1.4.
	/// </summary>
	private void ShowText1()
	{
		if(m_Text1 != StringConst.STR_KEY.INVALID_KEY)
		{
			m_TextSkin1 = TextManager.GetInstance().GetWord(TextsFile.GetText(m_Text1), TextManager.TextSkin.F_White, TextManager.Align.ACenter);
			InfoManager.GetInstance().SetLayer(m_TextSkin1.transform, LayerMask.NameToLayer("GUI_CutScene"));

			m_TextSkin1.transform.parent = m_GUITutorial.Find("gui_tutorial_tablefront");

			// Sits 85% of the panel's half-height above its centre, slightly in front of it and
			// nudged right.
			m_TextSkin1.transform.position = m_TextSkin1.transform.parent.position + Vector3.up * (m_TextSkin1.transform.parent.renderer.bounds.extents.y * 0.85f) + Vector3.back * 0.01f + Vector3.right * 0.08f;

			float scale = (m_TextSkin1.transform.parent.renderer.bounds.extents.x * 2 - 2.35f)/m_TextSkin1.GetComponent<Boundary>().extents.x/m_TextSkin1.transform.parent.parent.localScale.x;

			if(scale > (m_TextSkin1.transform.parent.renderer.bounds.extents.y*0.07f))
				scale = m_TextSkin1.transform.parent.renderer.bounds.extents.y*0.07f;

			m_TextSkin1.transform.localScale = Vector3.one * scale;

			m_BouncingEffectList.Add(new BouncingEffectData(m_TextSkin1.transform));
		}
	}

	private void ShowText2()
	{
		if(m_Text2 != StringConst.STR_KEY.INVALID_KEY)
		{
			// Uses yellow when a third caption follows, and the normal skin otherwise.
			m_TextSkin2 = TextManager.GetInstance().GetWord(TextsFile.GetText(m_Text2), (m_Text3 == StringConst.STR_KEY.INVALID_KEY) ? TextManager.TextSkin.F_Normal : TextManager.TextSkin.F_Yellow, TextManager.Align.ACenter);
			m_TextSkin2.transform.parent = m_GUITutorial.Find("gui_tutorial_tablefront");
			InfoManager.GetInstance().SetLayer(m_TextSkin2.transform, LayerMask.NameToLayer("GUI_CutScene"));

			float scale = (m_TextSkin2.transform.parent.renderer.bounds.extents.x*2 - 2.5f)/m_TextSkin2.GetComponent<Boundary>().extents.x/m_TextSkin2.transform.parent.parent.localScale.x;

			if(scale > (m_TextSkin2.transform.parent.renderer.bounds.extents.y*0.07f))
				scale = m_TextSkin2.transform.parent.renderer.bounds.extents.y*0.07f;

			m_TextSkin2.transform.localScale = Vector3.one * scale;

			if(m_Text1 != StringConst.STR_KEY.INVALID_KEY)
			{
				// Stacks below caption 1 by that caption's scaled height times 1.6 times 6.5.
				// Without caption 1 it takes the top slot.
				m_TextSkin2.transform.position = m_TextSkin1.transform.position + Vector3.down * (m_TextSkin1.GetComponent<Boundary>().extents.y * 1.6f * m_TextSkin1.transform.localScale.y * 6.5f);
			}
			else
			{
				m_TextSkin2.transform.position = m_TextSkin2.transform.parent.position + Vector3.up * (m_TextSkin2.transform.parent.renderer.bounds.extents.y * 0.85f) + Vector3.back * 0.01f;
			}

			m_BouncingEffectList.Add(new BouncingEffectData(m_TextSkin2.transform));
		}
	}

	/// <summary>
	/// Reads m_TextSkin2 for both the size cap and the position, so it needs ShowText2 to have
	/// created that caption.
	/// </summary>
	private void ShowText3()
	{
		if(m_Text3 != StringConst.STR_KEY.INVALID_KEY)
		{
			m_TextSkin3 = TextManager.GetInstance().GetWord(TextsFile.GetText(m_Text3), TextManager.TextSkin.F_Normal, TextManager.Align.ACenter);
			InfoManager.GetInstance().SetLayer(m_TextSkin3.transform, LayerMask.NameToLayer("GUI_CutScene"));
			
			m_TextSkin3.transform.parent = m_GUITutorial.Find("gui_tutorial_tablefront");

			float scale = (m_TextSkin3.transform.parent.renderer.bounds.extents.x*2 - 2.5f)/m_TextSkin3.GetComponent<Boundary>().extents.x/m_TextSkin3.transform.parent.parent.localScale.x;

			if(scale > (m_TextSkin2.transform.parent.renderer.bounds.extents.y*0.07f))
				scale = m_TextSkin2.transform.parent.renderer.bounds.extents.y*0.07f;

			m_TextSkin3.transform.localScale = Vector3.one * scale;
			
			m_TextSkin3.transform.localScale = Vector3.one * scale;
			m_TextSkin3.transform.position = m_TextSkin2.transform.position + Vector3.down * (m_TextSkin2.GetComponent<Boundary>().extents.y * 1.6f * m_TextSkin2.transform.localScale.y * 6.5f);

			m_BouncingEffectList.Add(new BouncingEffectData(m_TextSkin3.transform));
		}
	}

	/// <summary>
	/// One bounce on a transform, lasting 0.2 seconds adjusted for time scale.
	/// </summary>
	private struct BouncingEffectData
	{
		private Transform m_What;
		private float m_TimeStamp;
		private Vector3 m_DefaultScale;

		public BouncingEffectData(Transform what)
		{
			m_What = what;
			m_TimeStamp = Time.time;
			m_DefaultScale = what.localScale;
		}
		
		/// <summary>
		/// Adds to the original scale a fast cosine, damped by a slow cosine, with an amplitude of
		/// 13.5% of the original x scale. At t=0 both cosines are 1, so the scale is the default
		/// plus 0.135 times default.x. Returns false once the time is over, and the list then drops
		/// it.
		/// </summary>
		public bool Update()
		{
			if((Time.time - m_TimeStamp) / Time.timeScale < 0.2f)
			{
				m_What.localScale = Vector3.one * (Mathf.Cos((Time.time - m_TimeStamp) / Time.timeScale / Mathf.PI * 36f / 0.2f) * (m_DefaultScale.x * 0.135f) * Mathf.Cos((Time.time - m_TimeStamp) / Time.timeScale / Mathf.PI * 4.5f / 0.2f)) + m_DefaultScale;
				return true;
			}

			return false;
		}
	}

	void Update()
	{
		if(m_Dirty)
		{
			// Skips the tutorial entirely on a restart of a level that was not lost and already
			// has stars, or when touch input is disabled.
			if((InfoManager.GetInstance().m_IsThisLevelRestarted && !InfoManager.GetInstance().m_IsPreviousLevelLost && InfoManager.GetInstance().GetTopStarScore(InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName)) != 0) || TouchManager.GetInstance().m_Environment == TouchManager.Environment.DISABLED)
			{
				Destroy(m_GUITutorial.gameObject);
				Destroy(m_Tutorial.gameObject);
				return ;
			}

			// The first entry with an episode title waits for DelayedStart. Otherwise time slows
			// to 0.05 at once, and the old scale is saved for Dismiss.
			if(m_EpisodeTitle != null && !InfoManager.GetInstance().m_IsThisLevelRestarted)
			{
				m_EpisodeTitle.GetComponent<EpisodeTitle>().DelayedStartCallback(this);
				m_DelayedStart = true;

				InfoManager.GetInstance().SetVisibility(m_GUITutorial, false);
			}
			else
			{
				m_GUITutorialTimeStamp = Time.time;
				m_TimeScaleBak = Time.timeScale;
				Time.timeScale = 0.05f;
				LoadingScreenManager.GetInstance().NewTimeScale();

				m_GUITutorial.animation["gui_captionsshow"].speed = 1.0f / Time.timeScale * 0.65f;
			}

			m_Dirty = false;
		}

		if(m_DelayedStart) return ;

		if( m_Progress == 0 )
		{
			// Setup waits until touch input is ready for, or already in, a cutscene.
			if(TouchManager.GetInstance().m_Environment != TouchManager.Environment.READY_FOR_CUTSCENE && TouchManager.GetInstance().m_Environment != TouchManager.Environment.CUTSCENE)
				return ;
			
			TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.CUTSCENE);

			m_InitTimeStamp = Time.time;

			CameraManager.GetInstance().SaveCullingMask();
			m_SecondaryCam = InfoManager.GetInstance().GetRootTransform("Camera001", transform);

			m_CamHolder = new GameObject();
			m_CamHolder.name = "_SecondaryCameraHolder";

			Transform target = InfoManager.GetInstance().GetRootTransform("Camera001_target", transform);
			Transform target2 = InfoManager.GetInstance().GetRootTransform("Camera001.Target", transform);

			CameraManager.GetInstance().SetManualCamera(m_SecondaryCam, (target == null)?target2:target, m_CamHolder.transform);

			// The second camera sees only the Tutorial layer, plus Default except on level index
			// 2. The & 31 keeps the shift between 0 and 31.
			m_CamHolder.camera.cullingMask = 1 << LayerMask.NameToLayer("Tutorial");

			if(InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName) != 2)
			{
				m_CamHolder.camera.cullingMask |= 1 << (LayerMask.NameToLayer("Default") & 31);
			}

			m_CamHolder.camera.clearFlags = CameraClearFlags.SolidColor;
			m_CamHolder.camera.backgroundColor = new Vector4(1f/255f, 90.0f/255f, 160f/255f, 1f);

			m_Progress = 1;

			m_SecondaryCamRect = m_GUITutorial.Find("gui_tutorial_tableback");
			// The back panel is hidden; only its bounds are used to size the camera rectangle.
			m_SecondaryCamRect.gameObject.active = false;

			m_ContinueButton = m_GUITutorial.Find("gui_tutorial_tablefront").Find("gui_OneButton");

			Transform buttonTextContainer = m_ContinueButton.GetChild(0);

			GameObject textSkin = TextManager.GetInstance().GetWord(TextsFile.GetText(StringConst.STR_KEY.CONTINUE), TextManager.TextSkin.F_Yellow, TextManager.Align.ACenter);
			InfoManager.GetInstance().SetLayer(textSkin.transform, LayerMask.NameToLayer("GUI_CutScene"));
			// A word with more than 9 children gets the smaller scale of 2, otherwise 2.2.
			if(textSkin.transform.childCount > 9)
			{
				textSkin.transform.localScale = Vector3.one * 2;
			}
			else
			{
				textSkin.transform.localScale = Vector3.one * 2.2f;
			}
			textSkin.transform.parent = buttonTextContainer;
			textSkin.transform.localPosition = Vector3.forward * 0.1f;

			InfoManager.GetInstance().SetVisibility(m_ContinueButton.GetChild(0), false);

			CameraManager.GetInstance().DimmWorld(true);

			// Chooses the first animation clip present. Only "tutorial_glass" sets all three
			// particle positions, and "tutorial_gift" sets only the first.
			if(m_Tutorial.animation["tutorial_glass"] != null)
			{
				m_Particle1Position = InfoManager.GetInstance().GetRootTransform("block_box1x1x005", transform);
				m_Particle2Position = InfoManager.GetInstance().GetRootTransform("block_box1x1x009", transform);
				m_Particle3Position = InfoManager.GetInstance().GetRootTransform("block_box1x1x007", transform);

				m_AnimationName = "tutorial_glass";
			}
			else if(m_Tutorial.animation["tutorial_gift"] != null)
			{
				m_Particle1Position = InfoManager.GetInstance().GetRootTransform("Block_bomb", transform).parent;
				m_AnimationName = "tutorial_gift";
			}
			else if(m_Tutorial.animation["Take 001"] != null)
			{
				m_AnimationName = "Take 001";
			}

			m_Tutorial.animation.Play();
			// Holds the animation on its first frame until one adjusted second has passed.
			m_Tutorial.animation[m_AnimationName].speed = 0f;

			SfxManager.GetInstance().PlayDelayedSound(SfxManager.Sounds.TS_Tutorial_In_1a, Time.timeScale * 0.4f);
		}

		// Recomputed every frame from the panel's viewport bounds as seen by the GUI camera. The
		// bottom edge is lowered by 0.65 world units.
		Vector3 botLeft = ActionGUIManager.GetInstance().camera.WorldToViewportPoint(m_SecondaryCamRect.position - m_SecondaryCamRect.renderer.bounds.extents + Vector3.down*0.1f * 6.5f);
		Vector3 topRight = ActionGUIManager.GetInstance().camera.WorldToViewportPoint(m_SecondaryCamRect.position + m_SecondaryCamRect.renderer.bounds.extents);

		m_CamHolder.camera.rect = new Rect(botLeft.x, botLeft.y, topRight.x - botLeft.x, topRight.y - botLeft.y);

		if((Time.time - m_InitTimeStamp) / Time.timeScale > 1.0f)
		{
			// Restarts the animation whenever it ends, so it loops while the tutorial is shown.
			if(m_Tutorial.animation[m_AnimationName].time >= m_Tutorial.animation[m_AnimationName].length || !m_Tutorial.animation.isPlaying)
			{
				Replay();

				if(!m_TutorialEnded)
				{
					m_TutorialEnded = true;
				}
			}
		}

		// At 1 adjusted second it moves to stage 2. Speed 1/timeScale (20 at 0.05) makes the
		// animation play in real time.
		if( m_Tutorial.animation[m_AnimationName].speed == 0f && (Time.time - m_InitTimeStamp) / Time.timeScale > 1.0f )
		{
			if(m_Progress < 2)
				m_Progress = 2;

			m_Tutorial.animation[m_AnimationName].speed = 1/Time.timeScale;
		}
		else if( m_Progress == 2 )
		{
			// Captions appear at 1.0, 1.5 and 2.0 adjusted seconds, at most one per frame. Stage 2
			// is first handled on the frame after the unfreeze.
			if(m_TextProgress == 0 && (Time.time - m_InitTimeStamp) / Time.timeScale > 1.0f)
			{
				ShowText1();
				m_TextProgress = 1;
			}
			else if(m_TextProgress < 2 && (Time.time - m_InitTimeStamp) / Time.timeScale > 1.5f)
			{					
				ShowText2();
				m_TextProgress = 2;
			}
			else if(m_TextProgress < 3 && (Time.time - m_InitTimeStamp) / Time.timeScale > 2.0f)
			{					
				ShowText3();
				m_TextProgress = 3;
			}

			// ShowContinueButton moves to stage 3, so this fires once.
			if(m_TextProgress == 3 && (Time.time - m_InitTimeStamp) / Time.timeScale > 2.5f)
			{
				if(m_DismissReady)
				{
					PreDismiss();
				}
				else
				{
					ShowContinueButton();
				}
			}
		}
		else if(m_Progress == 4)
		{
			// Each frame the step grows with the time since PreDismiss, so the panel speeds up as
			// it leaves.
			m_GUITutorial.transform.position += Vector3.right * (Time.time - m_ProgressTimeStamp) / Time.timeScale * 2f;
		
			// Stage 5 starts once the panel's left edge is past the right side of the viewport.
			if(ActionGUIManager.GetInstance().camera.WorldToViewportPoint(m_GUITutorial.transform.position-m_GUITutorial.Find("gui_tutorial_tablefront").renderer.bounds.extents).x > 1.0f)
			{
				m_Progress = 5;
			}
		}
		else if(m_Progress == 5)
		{
			Dismiss();
		}

		// Stepping i back after RemoveAt stops the next entry being skipped.
		for(int i = 0;i<m_BouncingEffectList.Count;++i)
		{
			if(!m_BouncingEffectList[i].Update())
			{
				m_BouncingEffectList.RemoveAt(i);
				--i;
				continue;
			}
		}
	}

	private void ShowContinueButton()
	{
		InfoManager.GetInstance().SetVisibility(m_ContinueButton, true);
		m_Progress = 3;
		m_BouncingEffectList.Add(new BouncingEffectData(m_ContinueButton));
		m_ProgressTimeStamp = Time.time;
	}

	private void Replay()
	{
		m_Tutorial.animation.Stop();
		m_Tutorial.animation.Play();
	}

	/// <summary>
	/// Spawns the glass effect on the Tutorial layer so the second camera renders it. It needs
	/// m_Particle1Position to be set.
	/// </summary>
	public void ParticleShow1()
	{
		GameObject obj = (GameObject)Instantiate( (GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_GlassBreakTutorial", typeof(GameObject)), m_Particle1Position.position + Vector3.up * 0.3f, Quaternion.identity);
		obj.layer = LayerMask.NameToLayer("Tutorial");
		obj.particleEmitter.minSize = 0.05f;
		obj.particleEmitter.maxSize = 0.1f;
	}

	public void ParticleShow2()
	{
		GameObject obj = (GameObject)Instantiate( (GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_GlassBreakTutorial", typeof(GameObject)), m_Particle2Position.position, Quaternion.identity);
		obj.layer = LayerMask.NameToLayer("Tutorial");
		obj.particleEmitter.minSize = 0.05f;
		obj.particleEmitter.maxSize = 0.1f;
	}

	public void ParticleShow3()
	{
		GameObject obj = (GameObject)Instantiate( (GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_GlassBreakTutorial", typeof(GameObject)), m_Particle3Position.position, Quaternion.identity);
		obj.layer = LayerMask.NameToLayer("Tutorial");
		obj.particleEmitter.minSize = 0.05f;
		obj.particleEmitter.maxSize = 0.1f;
	}

	public void ParticleShow4()
	{
		GameObject obj = (GameObject)Instantiate( (GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_ExplosionStreaksTutorial", typeof(GameObject)), m_Particle1Position.position, Quaternion.identity);
		obj.layer = LayerMask.NameToLayer("Tutorial");
	}

	public void ParticleShow5()
	{
		GameObject obj = (GameObject)Instantiate( (GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_ExplosionStreaksTutorial", typeof(GameObject)), m_Particle1Position.position, Quaternion.identity);
		obj.layer = LayerMask.NameToLayer("Tutorial");
	}
}
