/*
 * Replaces any scene object named _Main with a fresh instance of the _Main prefab, hands
 * BuzzManager this object's _world_center and Buzz children, then destroys itself.
 */
using UnityEngine;

public class Init : MonoBehaviour {

	void Start () {
		// call init of container
		GameObject container = GameObject.Find("_Main");
		Destroy(container);

		GameObject _Main = (GameObject)Instantiate(Resources.Load("Prefabs/Game_Logic/_Main", typeof(GameObject)));

		_Main.name = "_Main";

		BuzzManager.GetInstance().SetWorldCenter(transform.Find("_world_center"));
		BuzzManager.GetInstance().SetBuzzPos(transform.Find("Buzz"));

		Destroy(gameObject);
	}
	
	void Update (){
	}
}
