/*
 * Plays an intro made of four animated cutscenes in sequence, then shows a letter and moves on to
 * a later level once the player dismisses it. Start caches the scenes, sets their playback speeds
 * and hides all but the first. Update runs a step counter in m_Progress from 0 to 6, where each
 * check fires once because it also tests the current step. Timing comes from each clip's time and
 * length, and the letter step is detected by a "dismiss" child appearing and then disappearing.
 */
using UnityEngine;

public class TutorialBak : MonoBehaviour {
	private const string		ANIM_TAKE			= "Take 001";

	private int					m_JessieFirstDialogID;
	private int					m_BuzzLastDialogID;
	private Transform[]			m_Scene;
	private int					m_Progress;
	private GameObject			m_LetterInstance;

	void Start () {
		RenderSettings.ambientLight = new Color(0.74509805f, 0.6156863f, 0.5176471f, 1f);

		Transform intro = transform.Find("Intro01");
		m_Scene = new Transform[4];

		m_Scene[0] = intro.Find("cutsceneA01_bookopen");
		// Dividing by timeScale offsets the scaled clock, so with timeScale 0.5 the speed becomes
		// 3 and the clip still plays at 1.5 times in real time; this is computed once in Start.
		m_Scene[0].animation[ANIM_TAKE].speed = 1.5f / Time.timeScale;
		m_Scene[0].parent.Find("cutsceneA01_bookopenB").animation[ANIM_TAKE].speed = 1.5f / Time.timeScale;
		CameraManager.GetInstance().SetManualCamera(m_Scene[0].Find("CameraDummy"), m_Scene[0].Find("CameraDummyTarget"), null);

		m_Scene[1] = intro.Find("cutsceneA02_woodyflower");
		m_Scene[1].animation[ANIM_TAKE].speed = 1.2f / Time.timeScale;

		m_Scene[2] = intro.Find("cutsceneA03_buzzflower");
		m_Scene[2].animation[ANIM_TAKE].speed = 1.35f / Time.timeScale;

		m_Scene[3] = intro.Find("cutsceneA04_jessiekidnapped");
		m_Scene[3].animation[ANIM_TAKE].speed = 1.1f / Time.timeScale;

		for(int s=1; s<m_Scene.Length; s++)
			SetVisibility(m_Scene[s], false);
	}

	/// <summary>
	/// Recurses into every child because setting active changes only the object itself.
	/// </summary>
	private void SetVisibility(Transform which, bool state) {
		for(int c=0; c<which.childCount; c++) {
			SetVisibility(which.GetChild(c), state);
		}
		which.gameObject.active = state;
	}

	private void StartScene(int index, float start_time) {
		SetVisibility(m_Scene[index], true);
		CameraManager.GetInstance().SetManualCamera(m_Scene[index].Find("CameraDummy"), m_Scene[index].Find("CameraDummyTarget"), null);
		m_Scene[index].animation.Play();
		// Setting time after Play starts the clip partway through, skipping its first start_time
		// seconds.
		m_Scene[index].animation[ANIM_TAKE].time = start_time;
	}

	void Update () {
		AnimationState first_take = m_Scene[0].animation[ANIM_TAKE];
		// Switches 3.2 seconds before the first clip ends, so the next scene overlaps the book
		// animation's tail.
		if(first_take.time > first_take.length - 3.2f && m_Progress <= 0) {
			SetVisibility(m_Scene[0], false);
			SetVisibility(m_Scene[0].parent.Find("cutsceneA01_bookopenB"), false);
			StartScene(1, 0.7f);
			m_Progress = 1;
		}

		if(m_Scene[1].animation[ANIM_TAKE].time > 1.95f && m_Progress == 1) {
			SetVisibility(m_Scene[1], false);
			StartScene(2, 0.3f);
			m_Progress = 2;
		}

		if(!m_Scene[2].animation.isPlaying && m_Progress == 2) {
			SetVisibility(m_Scene[2], false);
			StartScene(3, 1.5f);
			m_Progress = 3;
		}

		AnimationState last_take = m_Scene[3].animation[ANIM_TAKE];
		if(last_take.time > last_take.length - 1.2f && m_Progress == 3) {
			GameObject letter_prefab = (GameObject)Resources.Load("Prefabs/Game_Logic/GUI/gui_letter", typeof(GameObject));
			// Writing to the loaded prefab before Instantiate means the copy inherits this notice
			// text.
			letter_prefab.GetComponent<GUI_Letter>().m_NoticeText = TextsFile.GetText(StringConst.STR_KEY.EMPTY);

			m_LetterInstance = (GameObject)Instantiate(letter_prefab);
			m_LetterInstance.name = "_TutorialLetter";
			m_LetterInstance.transform.Find("envelope").localScale = Vector3.one * 0.325f;
			m_LetterInstance.transform.parent = transform;
			m_Progress = 4;
		}

		if(m_Progress == 4 && m_LetterInstance.transform.Find("dismiss") != null) {
			m_Progress = 5;
		}

		if(m_Progress == 5 && m_LetterInstance.transform.Find("dismiss") == null) {
			m_Progress = 6;
			// With a current level index of 3, this loads level 5 and unlocks level 4.
			int next_level = InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName) + 2;
			LoadingScreenManager.GetInstance().LoadLevel(next_level, null);
			Debug.Log(" Tutorial load (" + next_level + ") next level !");
			InfoManager.GetInstance().Unlock(next_level - 1);
		}
	}
}

internal class TutorialStub
{
    public TutorialStub()
    {
    }
}
