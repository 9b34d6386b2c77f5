/*
 * Shows a letter cut-scene. The animated model plays in front of the main camera, and a note panel
 * is kept in front of the ortho GUI camera. When the clip is about to end, the model is hidden and
 * the note is shown, holding text built by TextManager. m_Progress moves from P_Initialized to
 * P_Animation to P_GUIStage; it starts at P_Initialized as the enum default, and the final step
 * happens only once.
 */
using UnityEngine;

public class GUI_Letter : MonoBehaviour {

	public string m_NoticeText;

	private enum Progress
	{
		P_Initialized,
		P_Animation,
		P_GUIStage,
	}

	private GameObject m_NoticeObject;
	private Progress m_Progress;

	// Use this for initialization
	void Start () 
	{
		// While the letter is open, a running BuzzManager is set to idle and the compass is
		// hidden.
		if(BuzzManager.GetInstance().m_State == BuzzManager.State.RUNNING)
		{
			BuzzManager.GetInstance().Idle();
			SlingManager.GetInstance().SetCompassVisibility(false);
		}

		// The clip plays at five times normal speed, which shortens the wait before the note
		// appears.
		transform.GetChild(0).GetChild(0).animation["Take 001"].speed = 5f;
	}
	
	// Update is called once per frame
	void Update ()
    {
		if(m_Progress != Progress.P_GUIStage)
		{
			// The letter is held half a unit in front of the main camera, shifted right by 1.1
			// times the model's half-width. It is turned 180° around up so it faces the camera.
			transform.position = 
			CameraManager.GetInstance().camera.transform.position +
			CameraManager.GetInstance().camera.transform.forward * 0.5f +
			CameraManager.GetInstance().camera.transform.right * transform.GetChild(0).GetChild(0).renderer.bounds.extents.x * 1.1f;
			
			transform.rotation = CameraManager.GetInstance().camera.transform.rotation * Quaternion.AngleAxis(180f, Vector3.up);
		}

		// The note panel (child 1) is placed only after the ortho camera exists; until then the
		// state stays P_Initialized. The panel is hidden until the animation finishes.
		if(m_Progress == Progress.P_Initialized && InfoManager.GetInstance().GetOrthoCam() != null)
		{
			m_Progress = Progress.P_Animation;
			transform.GetChild(1).transform.position = 
			InfoManager.GetInstance().GetOrthoCam().camera.transform.position +
			InfoManager.GetInstance().GetOrthoCam().camera.transform.forward +
			InfoManager.GetInstance().GetOrthoCam().camera.transform.right * 
			InfoManager.GetInstance().GetOrthoCam().camera.ScreenToWorldPoint(transform.GetChild(1).renderer.bounds.extents).x * 0.25f;
			
			transform.GetChild(1).transform.localScale = Vector3.one * 289f;
			transform.GetChild(1).transform.rotation = InfoManager.GetInstance().GetOrthoCam().camera.transform.rotation * Quaternion.AngleAxis(180f, Vector3.up);
			transform.GetChild(1).gameObject.active = false;
		}
		else if(m_Progress == Progress.P_Animation)
		{
			transform.GetChild(1).transform.position = 
			InfoManager.GetInstance().GetOrthoCam().camera.transform.position +
			InfoManager.GetInstance().GetOrthoCam().camera.transform.forward;

			transform.GetChild(1).transform.rotation = InfoManager.GetInstance().GetOrthoCam().camera.transform.rotation * Quaternion.AngleAxis(180f, Vector3.up);
		}

		// The switch happens 0.1 s before the clip ends, so the model's last frame is never shown.
		if(m_Progress != Progress.P_GUIStage && transform.GetChild(0).GetChild(0).animation["Take 001"].time >= transform.GetChild(0).GetChild(0).animation["Take 001"].length - 0.1f)
		{
			m_Progress = Progress.P_GUIStage;
			transform.GetChild(0).GetChild(0).gameObject.active = false;
			transform.GetChild(1).gameObject.active = true;
			m_NoticeObject = TextManager.GetInstance().GetWord(m_NoticeText, TextManager.TextSkin.F_HandMade, TextManager.Align.ALeft);
			
			for(int i = 0; i < m_NoticeObject.transform.childCount; i++)
			{
				// Only the direct children of the text object are moved to the GUI_CutScene layer.
				m_NoticeObject.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("GUI_CutScene");
			}

			GameObject l_Container = new GameObject();
			l_Container.transform.parent = transform.GetChild(1);
			l_Container.name = "noteContainer";
			m_NoticeObject.transform.parent = l_Container.transform;
			m_NoticeObject.transform.localPosition = 
			Vector3.left * m_NoticeObject.GetComponent<Boundary>().extents.x * 1f + 
			Vector3.up * m_NoticeObject.GetComponent<Boundary>().extents.y * 0.5f;
			
			m_NoticeObject.transform.localScale = Vector3.one * 2f;
			
			l_Container.transform.localPosition = new Vector3(0f, m_NoticeObject.GetComponent<Boundary>().extents.y * 0.02f, 0.01f);

			// A trigger BoxCollider is added to the panel and the panel is renamed "dismiss".
			l_Container.transform.parent.gameObject.AddComponent<BoxCollider>();
			l_Container.transform.parent.gameObject.GetComponent<BoxCollider>().isTrigger = true;
			l_Container.transform.parent.name = "dismiss";

			transform.position = 
			CameraManager.GetInstance().camera.transform.position + 
			CameraManager.GetInstance().camera.transform.forward;
	
			transform.rotation = CameraManager.GetInstance().camera.transform.rotation * Quaternion.AngleAxis(180f, Vector3.up);
		}
	}
}
