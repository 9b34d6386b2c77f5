/*
 * A bomb that stays inert until the block manager starts play and then explodes after impact.
 * beginAnimationDelay arms it with a 0.1 second grace period. After that, a collision with
 * relative speed above 0.1 starts a fuse. The bomb then dissolves on a further collision more than
 * 150 ms later, or through Update after 500 ms. Dissolve plays the explosion and turns the bomb
 * into a trigger sphere, Update destroys it 0.1 seconds later, and Terminate stops all of this.
 */
using UnityEngine;

public class Bomb : MonoBehaviour {
	private bool m_Dissolved;
	private float m_PredisolveTimeStamp;
	private float m_DissolvedTime;
	private float m_BeginAnimationDelay;
	private bool m_IsReplay;
	private bool m_IsTerminated;
	
	void Start () {
		m_IsReplay = false;
		
		// float.MaxValue keeps the delay checks in Update and OnCollisionEnter blocking until
		// beginAnimationDelay replaces it with a real time.
		m_BeginAnimationDelay = float.MaxValue;
	}
	
	void Update () {
		if(m_IsReplay || m_IsTerminated) {
			return;
		}
		// A value of 0 or more means the grace period is running; -1 marks it finished.
		if(m_BeginAnimationDelay >= 0) {
			if(Time.time - m_BeginAnimationDelay > 0.1) {
				m_BeginAnimationDelay=-1;
			}
			return;
		}
		if(m_Dissolved == true && Time.time - m_DissolvedTime > 0.1f) {
			Destroy(gameObject);
		} else if(m_PredisolveTimeStamp != 0.0f){
			if(Time.time - m_PredisolveTimeStamp > 500 * 0.001f) {
				Dissolve(BuzzManager.Weapon.ALRIZO_BALL);
			}
		}
	}
	
	void OnCollisionEnter(Collision col) {
		if(m_BeginAnimationDelay >= 0 || m_IsReplay || m_IsTerminated) {
			return;
		}
		if(m_PredisolveTimeStamp != 0.0f) {
			if(Time.time - m_PredisolveTimeStamp > 150 * 0.001f){
				Dissolve(BuzzManager.Weapon.ALRIZO_BALL);
				m_PredisolveTimeStamp=0;
			}
		} else {
			if((col.relativeVelocity.magnitude > 0.1f) && m_PredisolveTimeStamp==0){
				m_PredisolveTimeStamp = Time.time;
			}
		}
	}
	
	public void Dissolve(BuzzManager.Weapon weapon) {
		// Makes repeated calls do nothing after the first, such as those Update makes each frame
		// while the fuse is past 500 ms.
		if(m_Dissolved == false){
			SfxManager.GetInstance().Play (SfxManager.Sounds.TS_BombExplosion_1a, 1, 0.8f);
			SfxManager.GetInstance().PlayDelayedSound(SfxManager.GetInstance().GetLocalizedBuzzVoice(SfxManager.Sounds.TS_Buzz_BombsNeed_1a_en), 0.5f);
			Instantiate((GameObject)Resources.Load("Prefabs/Game_Logic/Effects/FX_ExplosionStreaks", typeof(GameObject)), gameObject.transform.position, Quaternion.identity);
			GUI_BallCounter.GetInstance().IngameActivity(0f);
			
			// The bomb's own collider becomes a trigger and a unit-radius trigger sphere is added,
			// so other bodies pass through it from now on.
			collider.isTrigger = true;
			gameObject.AddComponent<SphereCollider>();
			gameObject.GetComponent<SphereCollider>().isTrigger = true;
			GetComponent<SphereCollider>().radius = 1;
			m_Dissolved = true;
			m_DissolvedTime = Time.time;
		}
	}
	
	public void beginAnimationDelay() {
		if(m_IsReplay || m_IsTerminated) {
			return;
		}
		m_BeginAnimationDelay = Time.time;
		rigidbody.isKinematic = false;
		gameObject.active = false;
		gameObject.active = true;
	}
	
	public void Terminate() {
		m_IsTerminated = true;
		GUI_Effects.ActiveTransform(gameObject.transform, false);
	}
}
