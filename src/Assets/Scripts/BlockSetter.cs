using UnityEngine;

/// <summary>
/// Only meaningful for blocks that can move: Update reads the rigidbody's velocity and needs one to
/// be present.
/// </summary>
public class BlockSetter : MonoBehaviour {

	public bool m_NoBeginAnimation = false;

	public bool m_DoBeginAnimation = false;

	public bool m_IsKinematicWhileBeginAnim = false;

	public bool m_BeginAnimAsNormalWood = false;

	public bool m_ActivateAfterBeginAnim = false;

	// true if block must wait until it is moving to later win calculation
	public bool m_NotEndWhileMooving = false;

	void Update () {
		if (m_NotEndWhileMooving) {
				// Any speed above 0.4 reports in-game activity again each frame, so the block
				// counts as active until it nearly stops.
				if (gameObject.rigidbody.velocity.magnitude > 0.4f)
					GUI_BallCounter.GetInstance().IngameActivity(0);
		}
    }
}
