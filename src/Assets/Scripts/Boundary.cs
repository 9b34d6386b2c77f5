/*
 * Holds a size triple set through Set and, optionally, a nested record of text layout counts: a
 * row count, the index of the longest row and that row's character count. setTextData creates the
 * record on its first call and overwrites it in place afterwards, so GetTextData returns null
 * until setTextData has run once.
 */
using UnityEngine;

public class Boundary : MonoBehaviour { 
	public Vector3 extents { get; private set; }

	textData m_TextData = null;
	
	public void Set (float x, float y, float z)
	{
		extents = new Vector3 (x, y, z);
	}	
	public void setTextData(int _row, int _longestIndex, int _longestChars)
	{	
		if (m_TextData == null)
		{
			m_TextData = new textData(_row, _longestIndex, _longestChars);
		}
		else
		{
			m_TextData.setData(_row, _longestIndex, _longestChars);
		}
	}
	public textData GetTextData()
	{
		return m_TextData;
	}

	public class textData
	{
		public textData(int _row, int _longestIndex, int _longestChars)
		{
			m_Rows = _row;
			m_LongestRowIndex = _longestIndex;
			m_LongestRowChars = _longestChars;
		}
		public void setData(int _row, int _longestIndex, int _longestChars)
		{
			m_Rows = _row;
			m_LongestRowIndex = _longestIndex;
			m_LongestRowChars = _longestChars;
		}

		public int m_Rows { get; private set; }
		public int m_LongestRowIndex { get; private set; }
		public int m_LongestRowChars { get; private set; }
	};
}
