/*
 * When a trigger is entered, this flips the hinge axis of every MotorSwitcher under the same
 * parent, itself included; each one then ignores triggers and switch requests for 2 seconds. The
 * static counter numbers instances in Start order for the logs.
 */
using UnityEngine;

public class MotorSwitcher : MonoBehaviour
{
    private float OFF_TIME = 2;
    static int counter;

    float m_OffTime;
    int m_Id;

    void Start ()
	{
        m_Id = counter;
        ++counter;
	}

    void Update()
    {
    }
    
    void OnTriggerEnter(Collider col)
    {
        // The cooldown also stops sibling triggers from flipping the whole group straight back.
        if (Time.time < m_OffTime)
            return;
        
        Debug.Log("[" + m_Id + "] On Trigger Enter.  colider = " + col.collider + "; time = " + Time.time);
        SwitchThemAll();
    }

    void SwitchThemAll()
    {
        GameObject parentObject;
        MotorSwitcher switcher;

        parentObject = this.transform.parent.gameObject;
        for (int i = 0; i < parentObject.transform.childCount; ++i)
        {
            switcher = parentObject.transform.GetChild(i).GetComponent<MotorSwitcher>();
            if(switcher)
                switcher.SwitchMe();
        }
    }

    public void SwitchMe()
    {
        if (Time.time < m_OffTime)
            return;

        m_OffTime = Time.time + OFF_TIME;

        HingeJoint joint;
        joint = this.transform.GetComponent<HingeJoint>();
        // Negating the axis reverses the hinge's direction of rotation.
        joint.axis *= -1;
        Debug.Log("Switch ME[" + m_Id + "]: " + Time.time);
    }
}
