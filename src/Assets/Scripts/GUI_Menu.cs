/*
 * Builds a level menu frame from 15 pieces in rows of three, resized to m_SizeX by m_SizeY, with
 * the level name written on it. The first Update runs Init, which caches the GUI camera, removes
 * the star and bubble parts, moves the play piece, and lays the frame out. Because Init returns
 * false that first time, Update lays the frame out a second time in the same frame. From then on
 * Init returns true and Update does nothing more.
 */
using UnityEngine;

public class GUI_Menu : MonoBehaviour 
{
	public float m_SizeX = 0;
	public float m_SizeY = 0;

	public int m_3starsValue = 1;
	public int m_2starsValue = 3;
	public int m_1starsValue = 9;
	public string m_LevelName = string.Empty;

	private Camera m_Camera;
	private GameObject m_3starsText = null;
	private GameObject m_2starsText = null;
	private GameObject m_1starText = null;
	private GameObject m_LevelNameText = null;

	// Use this for initialization
	void Start () 
	{
	}

	public bool Init()
	{
		if(m_Camera != null)
		{
			return true;
		}

		// All later lookups of the star, bubble and play parts go through the child named
		// "Prizes".
		Transform l_topEdge = transform.Find("Prizes");

		m_Camera = transform.parent.Find("_gui_camera").camera;
		m_Camera.gameObject.active = false;
		m_Camera.gameObject.active = true;

		TextManager.GetInstance().Init();

		Destroy(l_topEdge.Find("3stars").gameObject);
		Destroy(l_topEdge.Find("2stars").gameObject);
		Destroy(l_topEdge.Find("1stars").gameObject);
		Destroy(l_topEdge.Find("gui_menutableBubble").gameObject);
		Vector3 l_pos = l_topEdge.Find("gui_menutablePlay").transform.localPosition;
		l_pos.y = -0.1118f;
		l_topEdge.Find("gui_menutablePlay").transform.localPosition = l_pos;
		SetupWindow();
		return false;
	}

	private void SetupWindow()
	{
        // The W_LEVELNAME check stops the name text from being created again when the layout runs
        // a second time.
        Transform l_topEdge = transform.Find("Prizes");

    	if(l_topEdge.transform.Find("W_LEVELNAME") == null)
		{
			m_LevelNameText = TextManager.GetInstance().GetWord(m_LevelName, TextManager.TextSkin.F_Normal, TextManager.Align.ALeft);
			m_LevelNameText.name = "W_LEVELNAME";
			m_LevelNameText.transform.parent = l_topEdge;
	
			m_LevelNameText.transform.localPosition = (Vector3.left * 0.142f) + (Vector3.up * 0.07f);
			m_LevelNameText.transform.localScale = Vector3.one * 0.3f;
		}

		// The middle column pieces (children 1, 4, 7, 10, 13) are stretched across. For example,
		// with m_SizeX 3 and corner half-widths of 0.5 each, their x scale becomes 2.
		Vector3 l_newScale = new Vector3(m_SizeX - transform.GetChild(0).renderer.bounds.extents.x - transform.GetChild(2).renderer.bounds.extents.x, 1f, 1f);
		for(int i = 1; i < 16; i+=3)
		{
			l_newScale.y = transform.GetChild(i).localScale.y;
			transform.GetChild(i).localScale = l_newScale;
		}

		// The side pieces of rows two and four (children 3–5 and 9–11) are stretched down. Each
		// gets half of the height left after the half-heights of children 0, 6 and 12 are taken
		// out.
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

		// Each piece from index 3 on is hung below the piece three places before it, along the
		// camera's up axis, so the whole frame follows the top row placed just above.
		for(int i = 3; i < 15; i++)
		{
			transform.GetChild(i).position = transform.GetChild(i-3).position - m_Camera.transform.up * (transform.GetChild(i-3).renderer.bounds.extents.y + transform.GetChild(i).renderer.bounds.extents.y);
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if(Init())
		{
			return;
		}

        SetupWindow();
	}
}
