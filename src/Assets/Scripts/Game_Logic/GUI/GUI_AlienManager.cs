/*
 * Keeps a column of alien icons in the top-left corner of the HUD, one icon per alien. Kills are
 * animated by flying a copy from the kill site into its icon. Init must run first: it loads four
 * prefabs and cycles through them, building a faded icon and a hidden travelling copy for each
 * alien. KillAlien starts the next travelling copy from the killed alien's screen position. Update
 * moves each started copy toward its matching icon, bounces its scale, then hides it, shifts the
 * icon's texture and plays a sound once. Update also bobs each icon row up and down on its own
 * sine phase.
 */
using UnityEngine;

public class GUI_AlienManager : MonoBehaviour {
    private GameObject[] m_GUI_AlienArray;
    private GameObject[] m_TraversingArray;
    private GameObject[] m_Templates;
    private bool[] m_SoundPlayed;
    private float[] m_DeadTimes;
    private int m_DeadAlienDone;
    private int m_DeadAlienCount;
    private int m_AlienCount;
    private static GUI_AlienManager m_Singleton;

    public static GUI_AlienManager GetInstance()
    {
        if (m_Singleton == null)
        {
            GameObject gui_alienManagerObj = new GameObject("#GUI_AlienManagerObject");
            m_Singleton = gui_alienManagerObj.AddComponent<GUI_AlienManager>();
        }

        return m_Singleton;
    }

    /// <summary>
    /// Only the column icons are toggled; travelling copies keep their own state.
    /// </summary>
    public void SetVisibility(bool state)
    {
        if (state == true)
        {
            for (int i = 0; i < m_AlienCount; ++i)
            {
                m_GUI_AlienArray[i].active = true;
                
            }
        }
        else
        {
            for (int i = 0; i < m_AlienCount; ++i)
            {
                m_GUI_AlienArray[i].active = false;

            }
        }
    }
	
	private void Start () {
	}

    public void Init(int alienCount) {
        m_Templates = new GameObject[4];
        m_AlienCount = alienCount;

        m_Templates[0] = (GameObject)Resources.Load("Prefabs/Game_Logic/GUI/GUI_Alien_1", typeof(GameObject));
        m_Templates[1] = (GameObject)Resources.Load("Prefabs/Game_Logic/GUI/GUI_Alien_2", typeof(GameObject));
        m_Templates[2] = (GameObject)Resources.Load("Prefabs/Game_Logic/GUI/GUI_Alien_3", typeof(GameObject));
        m_Templates[3] = (GameObject)Resources.Load("Prefabs/Game_Logic/GUI/GUI_Alien_4", typeof(GameObject));

        m_GUI_AlienArray = new GameObject[alienCount];
        m_TraversingArray = new GameObject[alienCount];
        m_DeadTimes = new float[alienCount];

        // Screen point (0, height) is the top-left corner. The column starts half a template width
        // to the right and 1.4 units down from it.
        Vector3 position = ActionGUIManager.GetInstance().camera.ScreenToWorldPoint(new Vector3(0, InfoManager.GetInstance().GetScreenHeight(), 0));

        position.x = position.x + m_Templates[0].renderer.bounds.extents.x;
        position.y = position.y - 1.4f;

        this.transform.position = position; 

        m_SoundPlayed = new bool[alienCount];
        
        for(int i = 0; i < alienCount; ++i) {
            m_SoundPlayed[i] = false;
            m_DeadTimes[i] = 0;
            m_TraversingArray[i] = (GameObject) Instantiate(m_Templates[i % 4]);
            m_TraversingArray[i].active = false;

            m_GUI_AlienArray[i] = (GameObject) Instantiate(m_Templates[i % 4]);

            GameObject container = new GameObject();
            container.name = "GUI_Alien_Container_" + i;
            container.transform.parent = this.transform;

            m_GUI_AlienArray[i].transform.parent = container.transform;
            m_GUI_AlienArray[i].transform.position = Vector3.zero;
            m_GUI_AlienArray[i].transform.localScale *= 0.75f;
            // Rows step down by 1.8 icon half-heights. For example, with half-height 0.2, row 0
            // sits 0.2 down and row 2 sits 0.2 + 0.72 = 0.92 down.
            container.transform.localPosition = Vector3.down * (m_GUI_AlienArray[0].renderer.bounds.extents.y + m_GUI_AlienArray[i].renderer.bounds.extents.y * i * 1.8f);
            m_GUI_AlienArray[i].renderer.material.color = new Color(1f, 1f, 1f, 0.5f);
        }
    }

    /// <summary>
    /// Each call takes the next slot in order, so there must be no more calls than the count given
    /// to Init. The 0.5 texture shift marks the copy as dead.
    /// </summary>
    public void KillAlien(Vector3 position) {
        m_TraversingArray[m_DeadAlienCount].transform.position = ActionGUIManager.GetInstance().camera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(position));
        m_TraversingArray[m_DeadAlienCount].renderer.material.mainTextureOffset += Vector2.up * 0.5f;
        m_TraversingArray[m_DeadAlienCount].active = true;
        m_DeadTimes[m_DeadAlienCount] = Time.time;
        ++m_DeadAlienCount;
    }

    public void FloatingEffect(GameObject which, float magnitude = 1.0f, int indexOffset = 0) {
        for (int i = 0; i < which.transform.childCount; ++i)
        {
            Vector3 final = which.transform.GetChild(i).transform.position;
            // Each child bobs 0.02·magnitude around the parent's y. Its phase is offset by 1.3 s
            // per index, and its speed is 3, 2.75 or 2.5 rad/s, cycling with the index.
            final.y = which.transform.position.y + (Mathf.Sin(((Time.time + (i + indexOffset) * 1.3f) * (3 - ((i + indexOffset) % 3) * 0.25f))) * 0.02f) * magnitude;
            which.transform.GetChild(i).transform.position = final;
        }
    }

    /// <summary>
    /// For 1.41 s the scale wobbles around 6 + (multiplier − 1); with multiplier 1 the wobble is at
    /// most about ±0.94. After that it settles at exactly multiplier.
    /// </summary>
    public void BlopEffect(Transform which, float fromTime, float multiplier = 1f) {
        if (Time.time - fromTime < 1.410f)
            which.localScale = Vector3.one * (((Mathf.Cos((Time.time - fromTime) * 20)) * (Mathf.Sin((Time.time - fromTime) * 0.35f)) * 2) + 6 + (multiplier - 1));
        else
            which.localScale = Vector3.one * multiplier;
    }

	// Update is called once per frame
	void Update () {
        // There are no containers before Init, so nothing is animated.
        if(this.transform.childCount == 0) {
            return;
        }

        // Starts at the first unfinished kill. Kills finish in the order they started, so finished
        // ones are never revisited.
        for(int i = m_DeadAlienDone; i < m_DeadAlienCount; ++i) {
            if(m_DeadTimes[i] == 0) {
                continue;
            }

            float diff = Time.time - m_DeadTimes[i];

            BlopEffect(m_TraversingArray[i].transform, m_DeadTimes[i], 1f);

            if(diff < 0.7f) {
                // Slerp with t = diff from the current position closes a growing fraction of the
                // remaining gap each frame. The copy is also held 0.5 units toward the camera so
                // it draws in front.
                m_TraversingArray[i].transform.position = Vector3.Slerp(m_TraversingArray[i].transform.position, m_GUI_AlienArray[i].transform.position, diff) - Vector3.forward * 0.5f;
            }
            else
            {
                // Runs once per kill, because the loop start then moves past it. That also keeps
                // the icon's texture from shifting twice.
                m_DeadAlienDone = i + 1;
                m_TraversingArray[i].active = false;
                m_GUI_AlienArray[i].renderer.material.mainTextureOffset += Vector2.up * 0.5f;                
            }

            // The flag makes the sound play once. It still plays if a long frame jumps diff
            // straight past 0.7, since this check follows the else branch.
            if (diff > 0.63f && !m_SoundPlayed[i])
            {
                SfxManager.GetInstance().Play(SfxManager.Sounds.TS_AlienCount_1a, 1, 0.8f);
                m_SoundPlayed[i] = true;
            }
       }
        
        for(int i = 0; i < this.transform.childCount; ++i) {
            FloatingEffect(this.transform.GetChild(i).gameObject, 1, i);
        }
	}

    /// <summary>
    /// Re-anchors the column to the current top-left corner, for example after the screen size
    /// changes. Before Init it does nothing.
    /// </summary>
    public void UpdateGuiPos()
    {
        if (m_GUI_AlienArray == null)
            return;

        Vector3 position = ActionGUIManager.GetInstance().camera.ScreenToWorldPoint(new Vector3(0, InfoManager.GetInstance().GetScreenHeight(), 0));

        position.x = position.x + m_Templates[0].renderer.bounds.extents.x;
        position.y = position.y - 1.4f;

        this.transform.position = position;
    }
}
