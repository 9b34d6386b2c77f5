/*
 * A lazily created singleton: GetInstance builds a #StatisticsManager GameObject on first use, and
 * Init, which acts only once, keeps it alive across scene loads.
 */
using UnityEngine;

public class StatisticsManager : MonoBehaviour
{	
	static StatisticsManager m_Singleton = null;
	bool m_Initialized = false;
	
	public static StatisticsManager GetInstance()
	{
		if(m_Singleton == null)
		{
			GameObject newObject = new GameObject("#StatisticsManager");
			m_Singleton = newObject.AddComponent<StatisticsManager>();
		}
		
		return m_Singleton;
	}

	public void Init()
	{
		if(m_Initialized)
			return;

		DontDestroyOnLoad(gameObject);
		m_Initialized = true;
	}
	
	void Start ()
	{
	}	
	
	void Update () 
	{
	}
}
