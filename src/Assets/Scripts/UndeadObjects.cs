/*
 * Keeps one environment object alive across scene loads and restyles it for the current episode.
 * GetInstance lazily creates a holder object with this component. Init replaces any scene object
 * named "AndysRoom" with a copy of a Resources prefab, inheriting the old rotation, and places the
 * floor at the BuzzManager position. ReloadLightmaps runs Init, swaps in two lightmaps and picks
 * the cylinder texture by episode. SetAndysScale and SetFloorMaterial need Init to have run first,
 * because m_AndysRoom is null until then.
 */
using UnityEngine;

public class UndeadObjects : MonoBehaviour {

	/// <summary>
	/// Lets callers outside this class toggle an owned object by key rather than by reference.
	/// </summary>
	public enum expendables {
		ANDYS_ROOM,
	}

  	static UndeadObjects m_Singleton;
	static GameObject m_GameObject;

  	/// <summary>
  	/// Created once by Init and then reused; it is parented to the holder, so it survives scene
  	/// loads with it.
  	/// </summary>
  	GameObject m_AndysRoom;

 	public static UndeadObjects GetInstance()
	{
		if(m_Singleton == null)
		{
			m_GameObject = new GameObject("#UndeadObjects");
			m_Singleton = m_GameObject.AddComponent<UndeadObjects>();
		}

		return m_Singleton;
	}

	void Start ()
	{
		

	}

	void Update ()
	{

	}
	
	public void SetAndysScale(Vector3 scale)
	{
		m_AndysRoom.transform.localScale = scale;
	}
	
	/// <summary>
	/// False sets the floor to opaque white. True tints it per episode 0 to 3; any other episode
	/// leaves the colour unchanged.
	/// </summary>
	public void SetFloorMaterial(bool reward)
	{
		if(!reward)
		{
			m_AndysRoom.transform.Find("AR_FloorNew").renderer.material.color=new Color(255f/255f,255f/255f,255f/255f,255f/255f);
		}else if(reward)
		{
			switch(InfoManager.GetInstance().m_CurrentEpisode)
			{
			case 0:
				m_AndysRoom.transform.Find("AR_FloorNew").renderer.material.color=new Color(95f/256f,121f/256f,1f,188f/256f);
				break;
			case 1:
				m_AndysRoom.transform.Find("AR_FloorNew").renderer.material.color=new Color(253f/256f,201f/256f,178f/256f,144f/256f);
				break;
			case 2:
				m_AndysRoom.transform.Find("AR_FloorNew").renderer.material.color=new Color(135f/256f,200f/256f,247f/256f,203f/256f);
				break;
			case 3:
				m_AndysRoom.transform.Find("AR_FloorNew").renderer.material.color=new Color(97f/256f,160f/256f,35f/256f,195f/256f);
				break;
			}
		}


	}

	/// <summary>
	/// Only x and z are used; for example (3, 2, 5) becomes (3, 0, 5). The change affects only this
	/// copy, because Vector3 is a struct.
	/// </summary>
	void SetFloorPosition(Vector3 position)
	{
		position.y = 0;
		
		Debug.Log("sertting position to "+position);
		
		m_AndysRoom.transform.Find("AR_FloorNew").transform.position = position;
	}

	bool m_Initialized = false;

	public void Init()
	{
		GameObject prevAndyRoom = GameObject.Find("AndysRoom");

		Vector3 scale = Vector3.one * 1.5f;

		Quaternion rotation = Quaternion.identity;
		// The replacement keeps the orientation of the scene's own room, or identity if there is
		// none.
		if(prevAndyRoom != null)
		{
			rotation = prevAndyRoom.transform.rotation;
			Destroy(prevAndyRoom);
		}

		if(m_AndysRoom == null)
		{
			m_AndysRoom = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Environment/uoAndysRoomCylinder", typeof(GameObject)));
			m_AndysRoom.name = "#AndysRoom";
			m_AndysRoom.transform.parent = transform;
			
			// Marks the holder rather than the room, which is enough to carry the child room
			// across loads.
			DontDestroyOnLoad(gameObject);		
		}
		// Runs on every call, so a scale set earlier through SetAndysScale is reset to 1.5 by the
		// next Init.
		m_AndysRoom.transform.localScale = scale;
		m_AndysRoom.transform.rotation = rotation;
		
		Active(m_AndysRoom, true);
		
		
		if(BuzzManager.HasInstance())
		{
			GetInstance().SetFloorPosition(BuzzManager.GetInstance().m_ActualPosition);
		}
		
		if(m_Initialized) return ;
		
		m_Initialized = true;
	}

	public void ReloadLightmaps()
	{
		Init();

		// The existing array is changed in place and then assigned back, so that Unity applies it.
		// It must already hold at least two entries.
		LightmapData[] lights = LightmapSettings.lightmaps;
		
		LightmapData lightsData = new LightmapData();
		LightmapData lightsData2 = new LightmapData();

		lightsData.lightmapFar = (Texture2D)Resources.Load("Scenes/Levels/EP1/uoAndysRoomLightmap/LightmapFar-0", typeof(Texture2D));
		lights[0] = lightsData;
		
		lightsData2.lightmapFar = (Texture2D)Resources.Load("Scenes/Levels/EP1/uoAndysRoomLightmap/LightmapFar-1", typeof(Texture2D));
		lights[1] = lightsData2;
		
		LightmapSettings.lightmaps = lights;


		Texture2D prevTex;
		switch(InfoManager.GetInstance().m_CurrentEpisode)
		{
			case 0:
				prevTex=(Texture2D)Resources.Load("Prefabs/Environment/andysroomcylinder_rainy", typeof(Texture2D));
				break;
			case 1:
				prevTex=(Texture2D)Resources.Load("Prefabs/Environment/andysroomcylinder_sunset", typeof(Texture2D));
				break;
			case 2:
				prevTex=(Texture2D)Resources.Load("Prefabs/Environment/andysroomcylinder", typeof(Texture2D));
				break;
			case 3:
				prevTex=(Texture2D)Resources.Load("Prefabs/Environment/andysroomcylinder_green", typeof(Texture2D));
				break;
			// Unknown episodes fall back to the same texture as episode 2.
			default:
				prevTex=(Texture2D)Resources.Load("Prefabs/Environment/andysroomcylinder", typeof(Texture2D));
				break;	
			}
		
		m_AndysRoom.transform.Find("AR_CylinderNew").renderer.material.mainTexture = prevTex;
	}
	
	public void Active(expendables who, bool show)
	{
		switch(who)
		{
			case expendables.ANDYS_ROOM:
				Active(m_AndysRoom, show);
			break;
		}
	}

	/// <summary>
	/// Walks the whole hierarchy so that every descendant gets the flag, not just the root.
	/// </summary>
	void Active(GameObject obj, bool show)
	{
		if(obj != null)
		{
			obj.active = show;
			for(int i=0;i<obj.transform.GetChildCount();++i)
			{
				Active(obj.transform.GetChild(i).gameObject, show);
			}
		}
	}
}
