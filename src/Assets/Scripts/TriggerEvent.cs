/*
 * Reacts when a collider enters this trigger, acting on hinge-joint motors according to the mode
 * that is set. CheckForTarget screens the collider and DoAction applies the change. A successful
 * action blocks further triggers for OFF_TIME seconds. NOTHING never acts.
 */
using UnityEngine;

public class TriggerEvent : MonoBehaviour {
	float m_OffTime = 0;
	public enum exe
	{
		NOTHING,
		SWICH_MOTORS,
		TURN_OFF_MOTORS,
		SWICH_THIS_MOTOR
	};
	public exe	m_MyFunction = exe.NOTHING;
	public float OFF_TIME = 2;
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	public void	Init( exe myFunction)
	{
		m_MyFunction = myFunction;
	}
	void	OnTriggerEnter( Collider col)
	{
		// Cooldown: after an action at t=5 with OFF_TIME 2, entries before t=7 are ignored.
		if ( Time.time < m_OffTime) return;

		if ( CheckForTarget( col.collider))
		{
			if ( DoAction(col.collider))
			{
				// The cooldown starts only when some joint actually changed.
				m_OffTime = Time.time + OFF_TIME;
			}
		}
	}
	void 	OnCollisionEnter( Collision col)
	{
	}
	bool CheckForTarget( Collider col)
	{
		switch( m_MyFunction)
		{
			case exe.SWICH_MOTORS:
			{
				return HasThisMotor(col.gameObject);
			}
			case exe.TURN_OFF_MOTORS:
			{
				return HasThisMotor(col.gameObject, true);
			}
			case exe.SWICH_THIS_MOTOR:
			{
				return HasThisMotor(col.gameObject);
			}
			default:
			{
				return false;
			}
		}
	}
	bool	DoAction( Collider	col)
	{
		switch( m_MyFunction)
		{
		case exe.SWICH_MOTORS:
			{
				return SwitchMotors(col.gameObject);
			}
		case exe.TURN_OFF_MOTORS:
			{
				return TurnMotors(col.gameObject, false);
			}
			case exe.SWICH_THIS_MOTOR:
			{
				return SwitchThisMotor(col.gameObject);
			}
		default:
			{
				return false;
			}
		}
	}
	/// <summary>
	/// The parent is checked only when the object has no hinge. The recursive call drops
	/// lookFather, so the search climbs one level at most.
	/// </summary>
	bool  HasThisMotor(	GameObject obj,	bool lookFather = false)
	{
		HingeJoint hj = obj.GetComponent<HingeJoint>();
		if ( hj)
		{
			if ( hj.useMotor)
			{
				return true;
			}
		}
		else
		if ( lookFather)
		{
			if ( obj.transform.parent)return HasThisMotor(obj.transform.parent.gameObject);
		}
		return false;
	}
	bool	SwitchMotors( GameObject obj)
	{
		bool did = false;
		if (  obj == null || obj.transform.parent == null)
		{
			Debug.Log(" swichMotors obj == nulll || parent == null; this = "+name);
			return false;
		}
		{
			HingeJoint hj;
			GameObject go =obj.transform.parent.gameObject;
			if ( go.GetComponent<Train>()) go.GetComponent<Train>().TriggerRewerseMe();
			for (int i =0; i < go.transform.childCount; i++)
			{
				hj = go.transform.GetChild(i).GetComponent<HingeJoint>();
				if (hj && hj.useMotor)
				{
					// Negating the hinge axis reverses the motor's direction of turn, for example
					// (0,0,1) becomes (0,0,-1).
					hj.axis = hj.axis * -1;
					did = true;
				}
			}
		}
		return did;
	}
	bool SwitchThisMotor( GameObject obj)
	{
		bool did = false;
		if (  obj == null)
		{
			Debug.Log(" swich This Motors obj == null; this = "+name+"; at:"+Time.time);
			return false;
		}
		{
			HingeJoint hj;
			hj = obj.GetComponent<HingeJoint>();
			if (hj && hj.useMotor)
			{
				hj.axis = hj.axis * -1;
				did = true;
			}
		}
		return did;
	}



	/// <summary>
	/// Returns true if the parent or any of its direct children had a hinge set.
	/// </summary>
	bool	TurnMotors( GameObject obj, bool on)
	{
		bool did = false;
		if (  obj == null || obj.transform.parent == null)
		{
			Debug.Log(" turnMotors obj == nulll || parent == null; this = "+name);
			return false;
		}
		{
			GameObject go =obj.transform.parent.gameObject;
			if ( go.GetComponent<HingeJoint>())
			{
				go.GetComponent<HingeJoint>().useMotor = on;
				did = true;
			}
			for (int i =0; i < go.transform.childCount; i++)
			{
				if ( go.transform.GetChild(i).GetComponent<HingeJoint>())
				{
					go.transform.GetChild(i).GetComponent<HingeJoint>().useMotor = on;
					did = true;
				}
			}
		}
		return did;
	}

}
