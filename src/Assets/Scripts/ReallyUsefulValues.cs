/*
 * Clamps tunable ball and sling values to fixed ranges every frame, in the editor as well because
 * of ExecuteInEditMode. The two sling limits bound each other through the reference properties,
 * which hold the previous frame's values. Setting the lower limit to 9 while the upper is 8 clamps
 * it back to 8.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ReallyUsefulValues : MonoBehaviour {
	
	public GameObject USED_BALL;
	public float referenceLowerSlingAngle { get; private set; }
	public float referenceUpperSlingAngle { private get; set; }
	
	public float BALL_VELOCITY = 5f;
	public float LOWER_SLING_ANGLE_LIMIT = 5.5f;
	public float UPPER_SLING_ANGLE_LIMIT = 8f;
	public float SLING_HORIZONTAL_ANGLE_LIMIT = 1f;
	public float MAX_SLING_VERTICAL_ANGLE = 10f;
	public float BALL_TOUCH_TOLERANCE = 10f;
	
	// Use this for initialization
	void Start () {
		referenceLowerSlingAngle = LOWER_SLING_ANGLE_LIMIT;
		referenceUpperSlingAngle = UPPER_SLING_ANGLE_LIMIT;
	}
	
	// Update is called once per frame
	void Update () {
		Limits(ref BALL_VELOCITY, 0f, 30f);
		Limits(ref MAX_SLING_VERTICAL_ANGLE, 0f, 60f);
		Limits(ref SLING_HORIZONTAL_ANGLE_LIMIT, 0f, 1000f);
		Limits(ref LOWER_SLING_ANGLE_LIMIT, -10f, referenceUpperSlingAngle);
		Limits(ref UPPER_SLING_ANGLE_LIMIT, Mathf.Max(-10f, referenceLowerSlingAngle), 100f);
		Limits(ref BALL_TOUCH_TOLERANCE, 0f, 100f);
		referenceUpperSlingAngle = UPPER_SLING_ANGLE_LIMIT;
		referenceLowerSlingAngle = LOWER_SLING_ANGLE_LIMIT;
	}
	
	/// <summary>
	/// The upper bound is checked first, so if lowerLimit exceeds upperLimit the value ends at
	/// upperLimit.
	/// </summary>
	void Limits(ref float target, float lowerLimit, float upperLimit)
	{
		if(target > upperLimit)
			target = upperLimit;
		else if(target < lowerLimit)
			target = lowerLimit;
	}
}
