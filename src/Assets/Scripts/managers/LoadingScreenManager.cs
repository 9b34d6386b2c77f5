/*
 * Runs level transitions through a single overlay object, which is built from a prefab on the
 * first GetInstance and kept across scene loads. LoadLevel resolves the target scene name and
 * starts the fade. Update then moves the state one stage at a time: it fades in a spinning star
 * and the Buzz sprite, plays an intro animation, loads the scene asynchronously, plays an outro
 * and shrinks the star away. At the end the object destroys itself and clears the singleton, so
 * the next GetInstance builds a fresh overlay. The stage timers share m_InitTime, which is reset
 * whenever a stage begins.
 */
using System;
using UnityEngine;

public class LoadingScreenManager : MonoBehaviour
{
	/// <summary>
	/// Update moves through these from LP_FadeIn onward in declared order; LoadLevel only accepts a
	/// request while the state is LP_Init.
	/// </summary>
	public enum LoadingProgress
	{
		LP_Init,
		LP_FadeIn,
		LP_FadeFinished,
		LP_AnimationInStarted,
		LP_LoadingStarted,
		LP_LoadingFinished,
		LP_AnimaitonOutStarted,
		LP_FadeOut,
		LP_Finished
	}

	/// <summary>
	/// Time.time at the start of the current stage; LoadLevel and the stage changes to
	/// FadeFinished, AnimationOutStarted and LoadingFinished reset it.
	/// </summary>
	private float m_InitTime;

	private static LoadingScreenManager m_Singleton;

	private static string m_LevelName;

	private AsyncOperation m_LoadingOperation;

	private bool m_Initialized;

	public LoadingScreenManager.LoadingProgress m_LoadingProgress
	{
		get;
		private set;
	}

	private Transform m_FadeStar;

	/// <summary>
	/// 0 means level selection, -1 reloads the current scene, and any other value picks a level.
	/// </summary>
	private int m_LevelNumber;

	private Transform m_AnimationTransform;

	private GameObject m_OrthoCam;

	public static bool HasInstance()
	{
		return LoadingScreenManager.m_Singleton != null;
	}

	public static LoadingScreenManager GetInstance()
	{
		if (LoadingScreenManager.m_Singleton == null)
		{
			// The Buzz renderer stays hidden until LoadLevel enables it, and the loading animation
			// starts hidden; DontDestroyOnLoad keeps the overlay alive through the scene switch it
			// drives.
			GameObject loadingScreen = (GameObject)UnityEngine.Object.Instantiate((GameObject)Resources.Load("Prefabs/Game_Logic/_LoadingScreen", typeof(GameObject)));
			loadingScreen.transform.Find("Buzz").Find("Buzznew").renderer.enabled = false;
			LoadingScreenManager.m_Singleton = loadingScreen.GetComponent<LoadingScreenManager>();
			InfoManager.GetInstance().SetVisibility(loadingScreen.transform.Find("animEnvelope").Find("gui_loading"), false);
			UnityEngine.Object.DontDestroyOnLoad(loadingScreen);
		}
		return LoadingScreenManager.m_Singleton;
	}

	/// <summary>
	/// m_Initialized makes this run once per instance; LoadLevel calls it with the action GUI
	/// camera if nobody did earlier.
	/// </summary>
	public void Init(Camera camera_)
	{
		if (this.m_Initialized)
		{
			return;
		}
		this.OrthoCamChanged(camera_.gameObject);
		this.m_AnimationTransform = base.transform.Find("animEnvelope").Find("gui_loading");
		InfoManager.GetInstance().SetVisibility(this.m_AnimationTransform, false);
		TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.LOADING);
		this.m_Initialized = true;
		this.m_LoadingProgress = LoadingScreenManager.LoadingProgress.LP_Init;
		this.m_FadeStar = base.transform.Find("gui_fadestar");
		SfxManager.GetInstance().StopAllSfxInHandlingList();
	}

	public void OrthoCamChanged(GameObject newCamObject)
	{
		// Parents the overlay to the camera 20 units back; Update keeps re-pinning that offset
		// while a parent exists.
		base.transform.parent = newCamObject.transform;
		this.m_OrthoCam = newCamObject;
		base.transform.localPosition = Vector3.back * 20f;
		// The screen point is 15 pixels in from the right edge and 15 up from the bottom; it is
		// then shifted left by 1.5 times the half-width of Buzz's bounds, so the sprite sits fully
		// on screen.
		Vector3 buzzPos = this.m_OrthoCam.camera.ScreenToWorldPoint(Vector3.right * (InfoManager.GetInstance().GetScreenWidth() - 15f) + Vector3.up * 15f) - Vector3.right * base.gameObject.transform.Find("Buzz").Find("Buzznew").renderer.bounds.extents.x * 1.5f;
		buzzPos.z = -35f;
		base.gameObject.transform.Find("Buzz").transform.position = buzzPos;
	}

	public void DropInstance()
	{
		// Moves the fade star back under this object so that Destroy removes it along with the
		// overlay, and clears the singleton so that GetInstance creates a new one.
		this.m_FadeStar.parent = base.transform;
		UnityEngine.Object.Destroy(base.gameObject);
		LoadingScreenManager.m_Singleton = null;
	}

	public void LoadLevel(int number, string name = null)
	{
		// Any call made during a running transition is ignored.
		if (this.m_LoadingProgress != LoadingScreenManager.LoadingProgress.LP_Init)
		{
			return;
		}
		InfoManager.GetInstance().FireworksEffect(InfoManager.FireworksType.INVALID);
		InfoManager.GetInstance().SetCurrentLevelRestarted(number == -1);
		this.m_LevelNumber = number;
		if (!this.m_Initialized)
		{
			this.Init(ActionGUIManager.GetInstance().camera);
		}
		// For example, LoadLevel(3) with no name uses GetLevelName(2), because numbers are
		// one-based here; -1 reuses the currently loaded scene.
		if (number == 0)
		{
			LoadingScreenManager.m_LevelName = "LevelSelection";
		}
		else
		{
			if (number == -1)
			{
				LoadingScreenManager.m_LevelName = Application.loadedLevelName;
			}
			else
			{
				if (name != null)
				{
					LoadingScreenManager.m_LevelName = name;
				}
				else
				{
					LoadingScreenManager.m_LevelName = InfoManager.GetInstance().GetLevelName(number - 1);
				}
			}
		}
		this.m_LoadingProgress = LoadingScreenManager.LoadingProgress.LP_FadeIn;
		base.transform.Find("Buzz").Find("Buzznew").renderer.enabled = true;
		this.m_InitTime = Time.time;
		SfxManager.GetInstance().Play(SfxManager.Sounds.TS_Button2_1a, 1f, 0.8f);
		// The theme is looked up from the resolved scene name, so the -1 case replays the current
		// level's theme.
		if (this.m_LevelNumber != 0)
		{
			SfxManager.GetInstance().PlayTheme(InfoManager.GetInstance().GetLevelIndex(LoadingScreenManager.m_LevelName));
		}
		this.WrieLevelName(number, LoadingScreenManager.m_LevelName);
	}

	/// <summary>
	/// Runs once, in the frame where the async load reports done, before the outro animation
	/// finishes.
	/// </summary>
	private void PostLoading()
	{
		UndeadObjects.GetInstance().ReloadLightmaps();
		if (this.m_LevelNumber == 0)
		{
			TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.LEVEL_SELECTION);
			InfoManager.GetInstance().NewOrthoCam(LevelSelectionManager.GetInstance().transform.Find("_camera").camera);
		}
		else
		{
			if (this.m_LevelNumber == -1)
			{
				UndeadObjects.GetInstance().SetFloorMaterial(false);
			}
			else
			{
				UndeadObjects.GetInstance().SetFloorMaterial(false);
			}
		}
		InfoManager.GetInstance().SetLevelInitTimeStamp();
	}

	/// <summary>
	/// Divides by timeScale so the animations keep real-time speed; at timeScale 0.5, "running"
	/// plays at 1/0.5*0.65 = 1.3.
	/// </summary>
	public void NewTimeScale()
	{
		if (base.transform.Find("Buzz") == null || this.m_AnimationTransform == null)
		{
			return;
		}
		base.transform.Find("Buzz").animation["running"].speed = 1f / Time.timeScale * 0.65f;
		this.m_AnimationTransform.animation["gui_loading_levelend"].speed = 1f / Time.timeScale;
	}

	private void Update()
	{
		if (base.transform.parent != null)
		{
			base.transform.localPosition = Vector3.back * 20f;
		}
		// Ends the last stage when elapsed/timeScale*0.65 exceeds 0.5, which is about 0.77 s at
		// timeScale 1. After DropInstance the state is FadeOut, so the block below is skipped.
		if (this.m_LoadingProgress == LoadingScreenManager.LoadingProgress.LP_LoadingFinished && (Time.time - this.m_InitTime) / Time.timeScale * 0.65f > 0.5f)
		{
			this.m_LoadingProgress = LoadingScreenManager.LoadingProgress.LP_FadeOut;
			if (base.transform.Find("Buzz") != null)
			{
				UnityEngine.Object.Destroy(base.transform.Find("Buzz").gameObject);
			}
			if (this.m_LevelNumber != 0 && TouchManager.GetInstance().m_Environment == TouchManager.Environment.READY_FOR_CUTSCENE)
			{
				TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.INGAME);
			}
			this.DropInstance();
		}
		if (this.m_LoadingProgress == LoadingScreenManager.LoadingProgress.LP_LoadingFinished)
		{
			this.m_FadeStar.rotation = Quaternion.AngleAxis(360f * Time.time / Time.timeScale * 0.65f, Vector3.forward) * Quaternion.AngleAxis(180f, Vector3.up);
			// The star shrinks from 40 and reaches 0 at the same 0.77 s, while Buzz's alpha falls
			// from 0.4 and reaches 0 after 0.16 s.
			this.m_FadeStar.localScale = new Vector3(1f, 1f, 0f) * (40f - 80f * (Time.time - this.m_InitTime) / Time.timeScale * 0.65f);
			Color color = base.transform.Find("Buzz").Find("Buzznew").renderer.material.color;
			color.a = 0.4f - (Time.time - this.m_InitTime) * 2.5f;
			base.transform.Find("Buzz").Find("Buzznew").renderer.materials[0].SetColor("_Color", color);
			base.transform.Find("Buzz").Find("Buzznew").renderer.materials[1].SetColor("_Color", color);
		}
		else
		{
			// The stages are tested from the latest back to the earliest; each branch sets a later
			// state, so at most one stage change happens per frame.
			if (this.m_LoadingProgress == LoadingScreenManager.LoadingProgress.LP_AnimaitonOutStarted && !this.m_AnimationTransform.animation.isPlaying)
			{
				InfoManager.GetInstance().SetVisibility(this.m_AnimationTransform, false);
				// The timer restarts here so the closing fade above measures from the end of the
				// outro.
				this.m_LoadingProgress = LoadingScreenManager.LoadingProgress.LP_LoadingFinished;
				if (this.m_LevelNumber != 0)
				{
					ActionGUIManager.GetInstance().ActivateGui(true, 0.5f);
					TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.READY_FOR_CUTSCENE);
				}
				this.m_InitTime = Time.time;
			}
			else
			{
				// Once the scene has loaded, the outro animation plays at real-time speed, the new
				// scene is prepared, and any popup is dismissed.
				if (this.m_LoadingProgress == LoadingScreenManager.LoadingProgress.LP_LoadingStarted && this.m_LoadingOperation.isDone)
				{
					this.m_AnimationTransform.animation["gui_loading_levelend"].speed = 1f / Time.timeScale;
					this.m_AnimationTransform.animation.Play("gui_loading_levelend");
					this.m_LoadingProgress = LoadingScreenManager.LoadingProgress.LP_AnimaitonOutStarted;
					this.PostLoading();
					PopupManager.GetInstance().DestroyPopup(PopupManager.PopupWindow.NO_WINDOW);
					this.m_InitTime = Time.time;
				}
				else
				{
					// While the load is still running, nothing here changes.
					if (this.m_LoadingProgress != LoadingScreenManager.LoadingProgress.LP_LoadingStarted)
					{
						if (this.m_LoadingProgress == LoadingScreenManager.LoadingProgress.LP_AnimationInStarted && !this.m_AnimationTransform.animation.isPlaying)
						{
							this.m_LoadingProgress = LoadingScreenManager.LoadingProgress.LP_LoadingStarted;
							// The previous level index is recorded from the scene that is still
							// loaded, before LoadLevelAsync replaces it. Clearing the parent stops
							// Update from pinning the overlay to the camera.
							InfoManager.GetInstance().SetPreviousLevelIndex(InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName));
							this.m_LoadingOperation = Application.LoadLevelAsync(LoadingScreenManager.m_LevelName);
							base.transform.parent = null;
							Application.backgroundLoadingPriority = ThreadPriority.Low;
						}
						else
						{
							// Waits until the animation object is inactive. For every target
							// except level selection, the two "B" parts stay hidden.
							if (this.m_LoadingProgress == LoadingScreenManager.LoadingProgress.LP_FadeFinished && !this.m_AnimationTransform.gameObject.active)
							{
								InfoManager.GetInstance().SetVisibility(this.m_AnimationTransform, true);
								if (LoadingScreenManager.m_LevelName != "LevelSelection")
								{
									InfoManager.GetInstance().SetVisibility(this.m_AnimationTransform.Find("gui_loading_blueB"), false);
									InfoManager.GetInstance().SetVisibility(this.m_AnimationTransform.Find("gui_loading_blueframeB"), false);
								}
								this.m_AnimationTransform.animation["gui_loading_levelstart"].speed = 1f / Time.timeScale;
								this.m_LoadingProgress = LoadingScreenManager.LoadingProgress.LP_AnimationInStarted;
							}
							else
							{
								// The fade-in lasts 0.5 s of Time.time, after which the star is
								// fixed at scale 50.
								if (this.m_LoadingProgress == LoadingScreenManager.LoadingProgress.LP_FadeIn && Time.time - this.m_InitTime > 0.5f)
								{
									this.m_FadeStar.localScale = new Vector3(1f, 1f, 0f) * 50f;
									this.m_LoadingProgress = LoadingScreenManager.LoadingProgress.LP_FadeFinished;
									this.m_InitTime = Time.time;
								}
								else
								{
									if (this.m_LoadingProgress == LoadingScreenManager.LoadingProgress.LP_FadeIn)
									{
										this.m_FadeStar.rotation = Quaternion.AngleAxis(360f * Time.time / Time.timeScale, Vector3.forward) * Quaternion.AngleAxis(180f, Vector3.up);
										// The scale grows as 100*elapsed/timeScale, so at
										// timeScale 1 it reaches 50 at 0.5 s, matching the fixed
										// value set above. The star turns once per second divided
										// by timeScale.
										this.m_FadeStar.localScale = new Vector3(1f, 1f, 0f) * 100f * (Time.time - this.m_InitTime) / Time.timeScale;
										Color color = base.transform.Find("Buzz").Find("Buzznew").renderer.material.color;
										color.a = (Time.time - this.m_InitTime) * 3.5f;
										base.transform.Find("Buzz").Find("Buzznew").renderer.materials[0].SetColor("_Color", color);
										base.transform.Find("Buzz").Find("Buzznew").renderer.materials[1].SetColor("_Color", color);
										base.transform.Find("Buzz").animation["running"].speed = 1f / Time.timeScale * 0.65f;
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Writes "N. CAPTION" onto the blue frame, where N is the one-based index found from the scene
	/// name; index 4 gives "5. " followed by the upper-cased caption. Level selection gets no
	/// caption.
	/// </summary>
	private void WrieLevelName(int num, string name)
	{
		if (num == 0)
		{
			return;
		}
		num = InfoManager.GetInstance().GetLevelIndex(name);
		name = InfoManager.GetInstance().GetLevelCaption(num);
		GameObject word = TextManager.GetInstance().GetWord(string.Concat(new object[]
		{
			string.Empty,
			num + 1,
			". ",
			name.ToUpper()
		}), TextManager.TextSkin.F_Blue, TextManager.Align.ACenter, null, 1f);
		word.transform.parent = this.m_AnimationTransform.Find("gui_loading_blueframe");
		word.transform.localPosition = Vector3.forward * 1f + Vector3.up * 0.115f;
		// A word with more than 30 child objects is drawn slightly narrower, at 0.29 instead of
		// 0.3.
		if (word.transform.childCount > 30)
		{
			word.transform.localScale = new Vector3(0.29f, 0.6f, 0.3f);
		}
		else
		{
			word.transform.localScale = new Vector3(0.3f, 0.6f, 0.3f);
		}
		// The animation stays hidden until the FadeFinished stage shows it.
		InfoManager.GetInstance().SetVisibility(this.m_AnimationTransform, false);
	}
}
