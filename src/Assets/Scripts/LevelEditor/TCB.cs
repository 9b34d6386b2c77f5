using UnityEngine;
using System.Collections.Generic;

public class TCB : MonoBehaviour {

	float m_GlobalTime;
	List<Vector3> m_PointList;
	List<Vector3> m_AList;
	List<Vector3> m_BList;
	List<float> m_LengthList;
	float m_TotalLength;

	//TCB Info
	public float m_Tension;
	public float m_Continuity;
	public float m_Bias;

	// Use this for initialization
	void Start () {
		Init ();
	}
	
	// Update is called once per frame
	void Update () {
		// A full loop takes 4 seconds. Subtracting the whole part keeps the time within 0 to 1.
		m_GlobalTime += Time.deltaTime * 0.25f;

		if (m_GlobalTime > 1.0f) 
		{
			m_GlobalTime-=((int)m_GlobalTime);
		}

		Debug.Log ("Global time is " + m_GlobalTime);

		// Needs a parent that has a child named "Tracer".
		transform.parent.Find("Tracer").position = GetPosInTime (m_GlobalTime);
	}

	/// <summary>
	/// Inits the List<Vector3s> of points, divide int segments.
	/// </summary>
	void Init()
	{
		m_PointList = new List<Vector3> ();
		m_AList = new List<Vector3> ();
		m_BList = new List<Vector3> ();
		m_LengthList = new List<float> ();

		// Pad the loop with the last child in front and the first two children behind, so every
		// segment has a point before and after it. This needs at least two children. With n
		// children there are n+3 points and n segments, and the last segment closes child n-1 back
		// to child 0.
		m_PointList.Add (transform.GetChild (transform.childCount - 1).position);

		for (int i = 0; i < transform.childCount; i++) 
		{
			m_PointList.Add(transform.GetChild (i).position);
		}

		m_PointList.Add (transform.GetChild (0).position);
		m_PointList.Add (transform.GetChild (1).position);

		PreProcess ();
	}

	/// <summary>
	/// preprocesses all the a t and b t vectors for each segment.
	/// </summary>
	void PreProcess()
	{
		m_TotalLength = 0.0f;

		// SubPreProcess reads m_TotalLength before it is increased, so the running total must be
		// updated after each call.
		for (int i = 1; i < m_PointList.Count - 2; i++) 
		{
			m_TotalLength+=SubPreProcess(i);
		}

		// Chord lengths are replaced with sampled arc lengths, so time maps to distance along the
		// curve.
		RecalculateLengths ();
	}

	/// <summary>
	/// Gets the segment that the given global (0-1) time lies within.
	/// The Largest the index is m_LengthList.Count - 1.
	/// </summary>
	/// <returns>The segment given global time.</returns>
	/// <param name="time">Time.</param>
	int GetSegment(float time)
	{
		time *= m_TotalLength;

		for (int i = 0; i < m_LengthList.Count; i++) 
		{
		    if (time < m_LengthList[i])
			{
				return i;
			}
		}

		return (m_LengthList.Count - 1);
	}

	/// <summary>
	/// Gets the length in time that the segment starts at.
	/// </summary>
	/// <returns>From time.</returns>
	/// <param name="segment">Segment.</param>
	float GetFromTime(int segment)
	{
		return (segment == 0 ? 0.0f : m_LengthList [segment - 1]);
	}

	/// <summary>
	/// Gets the length in time of a given segment.
	/// </summary>
	/// <returns>The length time.</returns>
	/// <param name="segment">Segment.</param>
	float GetLengthTime(int segment)
	{
		return m_LengthList [segment] - (segment == 0 ? 0.0f : m_LengthList [segment - 1]);
	}

	Vector3 GetSubPositionByTime(int indexFrom, float subTime)
	{
		float t0 = subTime;
		float t1 = Mathf.Pow (t0, 2.0f);
		float t2 = t1 * t0;

		float o0 = 2.0f * t2 - 3.0f * t1 + 1;
		float o1 = -2.0f * t2 + 3.0f * t1;
		float o2 = t2 - 2.0f * t1 + t0;
		float o3 = t2 - t1;

		return new Vector3 (
			o0 * m_PointList [indexFrom+1].x + 
			o1 * m_PointList [indexFrom+2].x + 
			o2 * m_AList[indexFrom].x +
			o3 * m_BList[indexFrom].x,
			
			o0 * m_PointList [indexFrom+1].y + 
			o1 * m_PointList [indexFrom+2].y + 
			o2 * m_AList[indexFrom].y +
			o3 * m_BList[indexFrom].y,

			o0 * m_PointList [indexFrom+1].z + 
			o1 * m_PointList [indexFrom+2].z + 
			o2 * m_AList[indexFrom].z +
			o3 * m_BList[indexFrom].z
			);
	}

	public Vector3 GetPosInTime(float time)
	{
		int segment = GetSegment (time);
		// Example: cumulative lengths [2,5] and time 0.6 give distance 3, which is segment 1 from
		// 2 over a length of 3, so subTime is 1/3.
		float subTime = ((time * m_TotalLength) - GetFromTime (segment))/GetLengthTime(segment);

		return GetSubPositionByTime (segment, subTime);
	}

	/// <summary>
	/// Sub preprocess for one TCB line
	/// </summary>
	/// <param name="indexFrom">Index from.</param>
	float SubPreProcess(int indexFrom)
	{
		// Tension, continuity and bias are read only here, during Start. With all three at 0 every
		// factor is 0.5, which gives a Catmull-Rom curve.
		float preComA = (1 - m_Tension) * (1 + m_Continuity) * (1 + m_Bias)/2;
		float preComB = (1 - m_Tension) * (1 - m_Continuity) * (1 - m_Bias)/2;
		float preComC = (1 - m_Tension) * (1 - m_Continuity) * (1 + m_Bias)/2;
		float preComD = (1 - m_Tension) * (1 + m_Continuity) * (1 - m_Bias)/2;


		m_AList.Add (new Vector3 (
			preComA * (m_PointList [indexFrom].x - m_PointList [indexFrom-1].x) +
			preComB * (m_PointList [indexFrom+1].x - m_PointList [indexFrom].x),
		
			preComA * (m_PointList [indexFrom].y - m_PointList [indexFrom-1].y) +
			preComB * (m_PointList [indexFrom+1].y - m_PointList [indexFrom].y),
		
			preComA * (m_PointList [indexFrom].z - m_PointList [indexFrom-1].z) +
			preComB * (m_PointList [indexFrom+1].z - m_PointList [indexFrom].z)
			));

		m_BList.Add (new Vector3 (
			preComC * (m_PointList [indexFrom+1].x - m_PointList [indexFrom].x) +
			preComD * (m_PointList [indexFrom+2].x - m_PointList [indexFrom+1].x),

			preComC * (m_PointList [indexFrom+1].y - m_PointList [indexFrom].y) +
			preComD * (m_PointList [indexFrom+2].y - m_PointList [indexFrom+1].y),

			preComC * (m_PointList [indexFrom+1].z - m_PointList [indexFrom].z) +
			preComD * (m_PointList [indexFrom+2].z - m_PointList [indexFrom+1].z)
			));

		float tempLength = (m_PointList [indexFrom] - m_PointList [indexFrom + 1]).magnitude;
		m_LengthList.Add (m_TotalLength + tempLength);

		return tempLength;
	}

	/// <summary>
	/// Recalculates the lengths of the curve to make GetPosInTime accurate.
	/// </summary>
	void RecalculateLengths()
	{
		float totalLength = 0.0f;

		for (int j = 0; j < m_LengthList.Count; j++) 
		{
			float tempLength = 0.0f;
			Vector3 position, lastPosition;
			float subTime = 0.0f;
			lastPosition = GetSubPositionByTime (j, subTime);

			while (subTime < 1.0f) 
			{
				position = GetSubPositionByTime(j, subTime);
				tempLength += (position - lastPosition).magnitude;
				lastPosition = position;

				subTime+=0.001f;
			}

			// Each entry stores the distance at which segment j ends, measured from the start of
			// the loop.
			m_LengthList[j] = tempLength + (j <= 0 ? 0.0f : m_LengthList[j-1]);
			totalLength += tempLength;
		}

		m_TotalLength = totalLength;
	}
}
