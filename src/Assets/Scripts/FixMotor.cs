/*
 * Keeps a hinge joint's motor off until the Block on this object enters play, then enables it and
 * removes itself.
 */
using UnityEngine;

public class FixMotor : MonoBehaviour {

	public HingeJoint motor;
	Block block;
	// Use this for initialization

	void Awake () {
		motor.useMotor = false;
	}

	void Update () {
	
		if(block == null)
		{
			block = GetComponent<Block>();
		}

		else if(block.State == Block.BlockState.STATE_PLAY)
		{
		
			motor.useMotor = true;
		
			motor = null;
			Destroy(this);
		}
	}
}
