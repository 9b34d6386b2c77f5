/*
 * Keeps the GameObject passed to SetMyParent as a private parent reference.
 */
using UnityEngine;

public class Focus : MonoBehaviour {

	private GameObject m_MyParent;
	
	public void SetMyParent(GameObject parent)
	{
		m_MyParent = parent;
	}
}
