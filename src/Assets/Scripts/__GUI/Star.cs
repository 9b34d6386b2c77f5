/*
 * A collectible star with two children: child 0 is a highlight and child 1 is the spinning body.
 * The slingshot's aim calls Focus, which shows the highlight and shakes the body, and Update hides
 * the highlight once Focus has not been called for 0.1 s. The first qualifying trigger during play
 * awards achievements and score, spawns effects and destroys the star.
 */
using UnityEngine;

public class Star : MonoBehaviour {
	private float m_RandomRot;
	private Vector3 m_DefaultPosition;
	private float m_FocusTime = 0;

	void Start() {
		// Each star spins at its own speed, up to 0.5 above the base, and starts at a random
		// angle.
		m_RandomRot = Random.value * .5f;
		transform.GetChild(1).RotateAroundLocal(Vector3.up, Random.value * 360);

		m_DefaultPosition = this.transform.position;

		this.transform.localScale = Vector3.one;

		transform.GetChild(0).gameObject.active = false;
		transform.GetChild(0).localPosition = transform.GetChild(1).localPosition;
	}

	void Update() {
		// The highlight is turned to face the camera each frame.
		transform.GetChild(0).rotation = CameraManager.GetInstance().camera.transform.rotation * Quaternion.AngleAxis(90, Vector3.right);

		transform.GetChild(1).RotateAroundLocal(Vector3.up, Time.deltaTime * (2.0f + m_RandomRot));

		if(Time.time - m_FocusTime > 0.1f) {
			transform.GetChild(0).gameObject.active = false;
		}
	}

	public void Focus() {
		transform.GetChild(0).gameObject.active = true;
		// The body jitters a few millimetres around the star's start position while focused.
		transform.GetChild(1).position = m_DefaultPosition + new Vector3(Mathf.Sin(Time.time * 26) * 0.005f,
			                                        Mathf.Sin(Time.time * 24.5f) * 0.005f,
			                                        Mathf.Sin(Time.time * 25) * 0.005f);
		m_FocusTime = Time.time;
	}

	private bool m_Counted = false;

	void OnTriggerEnter(Collider col) {
		// A star counts once, and only while the block manager is in play.
		if(m_Counted) return;
		if(BlockManager.GetInstance().GetState() != BlockManager.BlockManagerStates.STATE_PLAY) {
			return;
		}

		string tag = col.collider.tag;
		if(tag == "BallTag") {
			InfoManager.GetInstance().AddAchievementValue(Achievments.bigEvent.COLLECTOR, 1, false);
		}

		// Balls also add to the collector count. Any tag except these counts as collecting the
		// star.
		if(tag != "Untagged" && tag != "Particle" && tag != "GroundParticle" && tag != "GroundTag") {
			InfoManager.GetInstance().AddAchievementValue(Achievments.bigEvent.STAR_COMMAND, 1, false);
			ScoreManager.GetInstance().AddScore(1, ScoreManager.counter.STARS);
			ScoreManager.GetInstance().AddPopup(ScoreManager.STARS_COST, transform.position);
			m_Counted = true;
			
			Instantiate((GameObject) Resources.Load("Prefabs/Game_Logic/Effects/FX_StarBlue", typeof(GameObject)), transform.position, Quaternion.identity);
			Instantiate((GameObject) Resources.Load("Prefabs/Game_Logic/Effects/FX_StarRed", typeof(GameObject)), transform.position, Quaternion.identity);
			Instantiate((GameObject) Resources.Load("Prefabs/Game_Logic/Effects/FX_StarOrange", typeof(GameObject)), transform.position, Quaternion.identity);
			Instantiate((GameObject) Resources.Load("Prefabs/Game_Logic/Effects/FX_StarGreen", typeof(GameObject)), transform.position, Quaternion.identity);
			Destroy(this.gameObject);
			SfxManager.GetInstance().Play(SfxManager.Sounds.TS_StarRewards_1a, 1.0f, 0.8f);
		}
	}
}
