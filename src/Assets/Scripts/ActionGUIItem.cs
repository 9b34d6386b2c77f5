/*
 * Drives one floating icon that trails the position BuzzManager reports, mapped from the main
 * camera's view into ActionGUIManager's camera. Each frame Update builds a target from the running
 * speed, the item's offset, sine wobbles keyed on its index and shifts for the hidden or selected
 * state. It then eases the transform and scale toward that target. Init or ResetHierarchy must run
 * first, because they set the offsets, index, scale and parent link. When a parent ActionGUIItem
 * exists, the item follows the parent's position instead of the projected anchor.
 */
using UnityEngine;

public class ActionGUIItem : MonoBehaviour {

	const float HIDE_DISTANCE = 5f;

	private Vector3 m_TargetPosition;

	private Vector3 m_BuzzOffset;

	private float m_SelectedTimeStamp;

	private bool m_SelectedEffectTrigged;

	private Vector3 m_BuzzHiddenOffset;

	private Vector3 m_BuzzSelectedOffset;

	private Vector3 m_BuzzActualOffset;

	private Vector3 m_BuzzRealOffset;

	private float m_InterpolationTimeStamp;

	private bool m_InitPositionDirty = true;


	// ref
	private ActionGUIItem m_Parent;

	private Vector3 m_TargetScale;

	private Vector3 m_ActualScale;

	public bool m_Visible { get; private set; }

	public bool m_Selected { get; private set; }

	public int m_Index { get; private set; }

	public Vector3 m_BasicScale { get; private set; }

	public ActionGUIItem()
	{
		m_Visible = true;
		m_Selected = false;
	}

	// Use this for initialization
	void Start () {
		m_InterpolationTimeStamp = Time.time;
	}

	void ApplyRunningVector( float vector ){

		if( m_Parent ) {
			// With a parent the net x shift is +0.4 × speed; without one it is −0.5 + 0.4 = −0.1 ×
			// speed. For example, speed 2 gives +0.8 versus −0.2.
			m_TargetPosition = m_Parent.transform.position;
		}else{
			m_TargetPosition = WorldToOrtho( BuzzManager.GetInstance().GetPosition() );
			m_TargetPosition.x += vector * -0.5f;
		}

		m_TargetPosition.x += vector * 0.4f;

	}

	// Update is called once per frame
	void Update ()
	{
		float runningSpeed = BuzzManager.GetInstance().GetRunningSpeed();
		ApplyRunningVector( runningSpeed );

		m_TargetScale = m_Selected && m_SelectedEffectTrigged ? Vector3.zero : m_BasicScale * 0.95f;

		m_BuzzActualOffset = (m_BuzzOffset + (!m_Selected ? (!m_Visible ? m_BuzzHiddenOffset : (Vector3.zero)) : m_BuzzSelectedOffset ));
		if( m_Parent ){
			if( !m_Parent.m_Visible ) {
				// The parent's transform already carries its hidden or selected shift, so it is
				// removed here to keep the child from applying it twice.
				m_BuzzActualOffset -= m_Parent.m_BuzzHiddenOffset;
			}else{
				if( m_Parent.m_Selected ){
					m_BuzzActualOffset -= m_Parent.m_BuzzSelectedOffset;
				}
			}
		}

		m_BuzzRealOffset = m_BuzzActualOffset;

		if( runningSpeed != 0 ) {

			m_TargetPosition.x -= m_BuzzRealOffset.x * Mathf.Abs( runningSpeed ) * 0.3f;
			Vector3 addition = Vector3.down * Mathf.Sin ( m_Index * 3f * (Time.time - m_InterpolationTimeStamp) ) * (m_Index * 0.02f - 0.5f) * 0.1f * Mathf.Abs( runningSpeed );
			m_TargetPosition += addition;
			addition = Vector3.down * Mathf.Sin ( m_Index * 5.7f * (Time.time - m_InterpolationTimeStamp) ) * (m_Index * 0.005f) * Mathf.Abs( runningSpeed ) * 0.2f;
			m_TargetPosition += addition;
			addition = Vector3.down * Mathf.Sin ( m_Index * 14.9f * (Time.time - m_InterpolationTimeStamp) ) * (m_Index * 0.007f) * Mathf.Abs( runningSpeed ) * 0.2f;
			m_TargetPosition += addition;
			addition = Vector3.left * Mathf.Sin ( m_Index * 2f * (Time.time - m_InterpolationTimeStamp) ) * (m_Index * 0.07f) * Mathf.Abs( runningSpeed ) * 0.2f;
			m_TargetPosition += addition;

		} else {
			// While standing still the wobble clock restarts, so every wobble term begins from
			// phase zero when running resumes.
			m_InterpolationTimeStamp = Time.time;
		}

		m_TargetPosition += Vector3.down * Mathf.Sin( m_Index * 1.5f + Time.time * 2 ) * 0.05f;

		m_TargetPosition += m_BuzzRealOffset;

		if (transform.position != m_TargetPosition) {

			// On the first frame the item jumps straight to its target instead of sliding in from
			// wherever it was spawned.
			if( m_InitPositionDirty ) {
				m_InitPositionDirty = false;
				transform.position = m_TargetPosition;
			}

			Vector3 beforeInterpolaionPosition = transform.position;
			// Each frame closes 20 × deltaTime of the remaining gap; at 60 fps that is about a
			// third.
			transform.position += ( m_TargetPosition - transform.position ) * 20f * Time.deltaTime;

			float val = Vector3.Dot( (m_TargetPosition - beforeInterpolaionPosition).normalized, (transform.position - m_TargetPosition).normalized );

			// A dot product above 0.9 means this step carried the position past the target, so it
			// snaps there instead of oscillating.
			if( val > 0.9f ){
				transform.position = m_TargetPosition;
			}
		}

		if (m_ActualScale != m_TargetScale ) {
			Vector3 beforeScale = m_ActualScale;
			// Scale moves a fixed 0.02 units per second toward the target, unlike the proportional
			// easing used for position.
			m_ActualScale += ( m_TargetScale - m_ActualScale ).normalized * Time.deltaTime * 0.02f;
			{
				float val = Vector3.Dot( (m_TargetScale - beforeScale).normalized, (m_ActualScale - m_TargetScale).normalized );
				if( val > 0.9f ){
					m_ActualScale = m_TargetScale;
				}
			}
		}

		// Alpha starts at 1.3 on selection and falls 4 per second. It crosses 0.5 after 0.2 s, and
		// from then on the target scale is zero.
		float alpha = m_Selected ? (1.3f - 4.0f * (Time.time - m_SelectedTimeStamp)) : 1;
		if (alpha < 0.5f && !m_SelectedEffectTrigged) {
			m_TargetScale *= 0;
			m_SelectedEffectTrigged = true;
		}
		renderer.material.color = new Color(1f, 1f, 1f, alpha);

		transform.localScale = m_ActualScale;
	}

	public void Select()
	{
		m_SelectedTimeStamp = Time.time;
		m_Selected = true;
		m_SelectedEffectTrigged = false;
	}

	public void Hide()
	{
		m_Visible = false;
		m_Selected = false;
	}

	public void Show()
	{
		m_Visible = true;
		m_Selected = false;
	}

	public void ResetHierarchy( Vector3 localScale, int newIndex, Vector3 newBasicOffset ){

		// Requires a parent transform; the lookup yields null when that parent has no
		// ActionGUIItem.
		m_Parent = transform.parent.GetComponent<ActionGUIItem>();
		m_BasicScale = m_ActualScale = localScale;
		transform.localScale = localScale;
		m_Index = newIndex;

		m_BuzzOffset = m_BuzzActualOffset = newBasicOffset;
		m_BuzzHiddenOffset = new Vector3(0, -HIDE_DISTANCE, 0);
		// Cancels the base offset, then adds (−1, 1.3, 0), so a selected item sits at that fixed
		// spot relative to the anchor.
		m_BuzzSelectedOffset = -m_BuzzOffset;
		m_BuzzSelectedOffset.y += 1.3f;
		m_BuzzSelectedOffset.x -= 1.0f;
	}

	public void Init( Vector3 buzzOffset, int index )
	{
		m_Index = index;

		m_BuzzActualOffset = m_BuzzRealOffset = m_BuzzOffset = buzzOffset;
		m_BuzzHiddenOffset = new Vector3(0, -HIDE_DISTANCE, 0);
		m_BuzzSelectedOffset = -m_BuzzOffset;
		m_BuzzSelectedOffset.y += 1.3f;
		m_BuzzSelectedOffset.x -= 1.0f;
		transform.position = WorldToOrtho( BuzzManager.GetInstance().GetPosition() );
		m_Parent = transform.parent.GetComponent<ActionGUIItem>();
		m_BasicScale = m_ActualScale = m_TargetScale = transform.localScale;
	}

	private Vector3 WorldToOrtho( Vector3 worldPos ){
		// Includes m_BuzzOffset, so Init places the item at its own offset from the anchor.
		return ActionGUIManager.GetInstance().camera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(worldPos)) + m_BuzzOffset;
	}
}
