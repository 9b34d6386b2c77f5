/*
 * Lays out a 15-piece window frame of m_SizeX by m_SizeY with a centered caption, using the same
 * row-of-three layout as the menu frame but along world up. The whole layout runs in the first
 * Update, then the component destroys itself, so the layout happens only once. The m_Iniatialized
 * guards split the one pass into caption creation before the layout and dismiss-collider creation
 * after it.
 */
using UnityEngine;

public class GUI_Window : MonoBehaviour 
{
	public float m_SizeX = 0;
	public float m_SizeY = 0;

	public string m_Caption = string.Empty;

	private bool m_Iniatialized = false;
	private GameObject m_CaptionText = null;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!m_Iniatialized)
		{
			TextManager.GetInstance().Init();

			m_CaptionText = TextManager.GetInstance().GetWord(m_Caption, TextManager.TextSkin.F_Normal, TextManager.Align.ACenter);
			m_CaptionText.transform.parent = transform;
		}

		Vector3 l_newScale = new Vector3(m_SizeX - transform.GetChild(0).renderer.bounds.extents.x - transform.GetChild(2).renderer.bounds.extents.x, 1f, 1f);
		for(int i = 1; i < 16; i+=3)
		{
			l_newScale.y = transform.GetChild(i).localScale.y;
			transform.GetChild(i).localScale = l_newScale;
		}

		Vector3 l_sideScale = new Vector3(1f, 0.5f * (m_SizeY - transform.GetChild(0).renderer.bounds.extents.y - transform.GetChild(6).renderer.bounds.extents.y - transform.GetChild(12).renderer.bounds.extents.y), 1f);
		for(int i = 3; i < 6; i++)
		{
			l_sideScale.x = transform.GetChild(i).localScale.x;
			transform.GetChild(i).localScale = l_sideScale;
		}
		for(int i = 9; i < 12; i++)
		{
			l_sideScale.x = transform.GetChild(i).localScale.x;	
			transform.GetChild(i).localScale = l_sideScale;
		}
	
		transform.GetChild(1).position = transform.GetChild(0).position + Vector3.right * (transform.GetChild(0).renderer.bounds.extents.x + transform.GetChild(1).renderer.bounds.extents.x);
		transform.GetChild(2).position = transform.GetChild(1).position + Vector3.right * (transform.GetChild(1).renderer.bounds.extents.x + transform.GetChild(2).renderer.bounds.extents.x);

		for(int i = 3; i < 15; i++)
		{
			transform.GetChild(i).position = transform.GetChild(i-3).position - Vector3.up * (transform.GetChild(i-3).renderer.bounds.extents.y + transform.GetChild(i).renderer.bounds.extents.y);
		}

		// The caption is 0.13 times its parent's scale and sits just in front of child 6, offset
		// 2.35 units to the right.
		m_CaptionText.transform.localScale = m_CaptionText.transform.parent.localScale * 0.13f;
		m_CaptionText.transform.position = transform.GetChild(6).transform.position - Vector3.forward * 0.01f + Vector3.right * 2.35f;

		if(!m_Iniatialized)
		{
			m_Iniatialized = true;
			// An invisible BoxCollider child named "dismiss" is placed on the GUI layer, sized
			// from the window dimensions.
			GameObject l_dismissButton = new GameObject();
			l_dismissButton.transform.parent = gameObject.transform;
			l_dismissButton.transform.localScale = new Vector3(m_SizeX * 0.8f, m_SizeY, 0.1f);
			l_dismissButton.transform.localPosition = Vector3.one * 0.5f;
			l_dismissButton.AddComponent<BoxCollider>();
			l_dismissButton.layer = LayerMask.NameToLayer("GUI");
			l_dismissButton.GetComponent<BoxCollider>().name = "dismiss";
		}

		// Destroy takes effect after this frame's update, so this method body runs only this once.
		Destroy(this);		
	}
}
