using UnityEngine;

public class AlienTrigger : MonoBehaviour {

  // Use this for initialization
  void Start() {
    // Layer must be defined; NameToLayer returns -1 otherwise.
    gameObject.layer = LayerMask.NameToLayer("PHX_OnlySling");
  }

  // Update is called once per frame
  void Update() {

  }

  public void UnderAttackNotify() {
    // Needs an Alien on the parent object, or this throws.
    transform.parent.GetComponent<Alien>().UnderAttackNotify();
  }

  public void ShootedBallNotify() {
    transform.parent.GetComponent<Alien>().ShootedBallNotify();
  }
}
