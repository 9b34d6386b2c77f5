/*
 * A button that fires once, on its first collision with anything not tagged AlienTag. It swaps its
 * visible state from the Button_Off subtree to the ButtonOn subtree and plays sounds. It then
 * applies its chosen function to each child of its parent except one named ButtonOnOff. The
 * function either switches hinge-joint motors on or off, or pushes a rigidbody along a marker
 * child named Vector.
 */
using UnityEngine;

public class Button : MonoBehaviour {
	
	public enum Function {
		TURN_ON_MOTORS,
		TURN_OFF_MOTORS,
		APPLY_IMPULSE,
	}
	
	public Function m_Funciton;
	/// <summary>
	/// Scales the Vector marker's offset into the velocity change that APPLY_IMPULSE applies.
	/// </summary>
	public float m_ImpulseMultiplier;
	
	/// <summary>
	/// Set in Start and cleared on the first switch, so later collisions are ignored.
	/// </summary>
	private bool m_IsNotUsed;
	
	// Use this for initialization
	void Start () {
		Active(transform.FindChild("ButtonOn").gameObject, false);
		m_IsNotUsed = true;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnCollisionEnter(Collision col){
		if(col.collider.tag=="AlienTag") {
			return;
		}
		SwitchButton(col);
	}
	
	void SwitchButton(Collision col) {
		if(m_IsNotUsed == true) {
			SfxManager.GetInstance().Play (SfxManager.Sounds.TS_ActivateButton_1a, 1, 0.8f);
			SfxManager.GetInstance().PlayDelayedSound(SfxManager.GetInstance().GetLocalizedBuzzVoice(SfxManager.Sounds.TS_Buzz_BullsEye_1a_en), 0.5f);
			m_IsNotUsed = false;
			Active(transform.FindChild("ButtonOn").gameObject, true);
			Active(transform.FindChild("Button_Off").gameObject, false);
			DoButtonFunction();
		}
	}
	
	void DoButtonFunction() {
		GameObject parent = transform.parent.gameObject;
		if(parent){
			for(int i=0; i<parent.transform.childCount; i++){
				if(parent.transform.GetChild(i).name != "ButtonOnOff") {
					switch(m_Funciton) {
					case Function.TURN_ON_MOTORS:
						TurnMotors(parent.transform.GetChild(i).gameObject, true);
						break;
					case Function.TURN_OFF_MOTORS:
						TurnMotors(parent.transform.GetChild(i).gameObject, false);
						break;
					case Function.APPLY_IMPULSE:
						ApplyImpulse(parent.transform.GetChild(i).gameObject);
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Descends the hierarchy until it reaches objects with a HingeJoint; children below a jointed
	/// object are not visited.
	/// </summary>
	void TurnMotors(GameObject obj, bool on){
		if(obj){
			if(obj.gameObject.GetComponent<HingeJoint>()){
				obj.gameObject.GetComponent<HingeJoint>().useMotor = on;
			}
			else{
				for(int i=0; i<obj.transform.childCount; i++){
					TurnMotors(obj.transform.GetChild(i).gameObject, on);
				}
			}
		}
	}
	
	/// <summary>
	/// Checks root's direct children for the name Vector first, then searches each child's subtree
	/// in turn, returning the first match or null.
	/// </summary>
	GameObject LookingForVector(GameObject root){
		GameObject find = null;
		if(root){
			for(int i=0; i<root.transform.childCount; i++){
				if(root.transform.GetChild(i).name == "Vector")
					return root.transform.GetChild(i).gameObject;
			}
			for(int i=0; i<root.transform.childCount; i++){
				find = LookingForVector(root.transform.GetChild(i).gameObject);
				if(find != null)
					return find;
			}
		}
		return find;
	}
	
	void ApplyImpulse(GameObject obj){
		GameObject vect = LookingForVector(obj);
		if(vect == null){
			Debug.Log(" CAN NOT FIND ANY VECTOR! Child of " + obj.name + "; At:" + Time.time);
			return;
		}
		if(vect.transform.parent == null){
			Debug.Log(" VECT ("+vect.name+") is null; At:" + Time.time);
			return;
		}
		if(vect.transform.parent.rigidbody){
			// The impulse is the Vector marker's offset from its parent, so the marker's placement
			// sets direction and strength. For example, a marker 2 units above the parent with
			// multiplier 3 gives an upward velocity change of 6, applied whatever the mass.
			Vector3 impulse = vect.transform.position - vect.transform.parent.transform.position;
			vect.transform.parent.rigidbody.AddForce(impulse * m_ImpulseMultiplier, ForceMode.VelocityChange);
			SfxManager.GetInstance().Play (SfxManager.Sounds.TS_CannonShot_1a, 1, 0.8f);
		}
		else{
			Debug.Log(" VECT ("+vect.name+").parent("+vect.transform.parent.name+") do not have any rigidbody; At:" + Time.time);
		}
	}
	
	/// <summary>
	/// Applies the same active flag to the object and its whole subtree.
	/// </summary>
	void Active(GameObject obj, bool show) {
		if(obj){
			obj.active = show;
			for(int i=0; i<obj.transform.childCount; i++){
				Active(obj.transform.GetChild(i).gameObject, show);
			}
		}
	}
}
