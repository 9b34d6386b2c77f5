/*
 * Animates a bonus pickup icon from its start position toward the player's on-screen position
 * while growing it, then destroys it and grants a weapon. Init must be called with the block type
 * and start position before Update runs. Only BLOCK_BONUS_BUZZ yields a bomb ball; every other
 * type adds an auto ball to the counter.
 */
using UnityEngine;

public class BonusGui : MonoBehaviour {

	Vector3 m_BeginTransform;
	float m_InitTimeStamp;
  Block.BlockType m_Type;

  public BonusGui()
  {
  }

	void Start () {
	
	}

  public void Init(Block.BlockType type , Vector3 position)
  {
    m_Type = type;
    this.transform.position = m_BeginTransform = position;
    m_InitTimeStamp = Time.time;
    transform.localScale = Vector3.one * 1;
  }

	// Update is called once per frame
	void Update () {
		if(Time.time - m_InitTimeStamp < 0.5f){
			// Slerp clamps t. With t = elapsed⁴ × 8, the icon is only halfway along at 0.5 s, when
			// t = 0.0625 × 8 = 0.5.
			transform.position = Vector3.Slerp(m_BeginTransform,
			                                   ActionGUIManager.GetInstance().camera.ViewportToWorldPoint( Camera.main.WorldToViewportPoint(BuzzManager.GetInstance().transform.position) ),
			                                   Mathf.Pow(Time.time - m_InitTimeStamp,4)*8);
			
			// ln(elapsed + 1) × 8 reaches 1 at about 0.13 s, after which the scale stays at 8.
			transform.localScale = Vector3.Slerp(
				Vector3.one * 1,Vector3.one * 8,
			                                     Mathf.Log((Time.time - m_InitTimeStamp) + 1)*8) ;
		}
		else{
			// Unity defers Destroy to the end of the frame, so the weapon switch below still runs.
			Destroy(gameObject);
			
      InfoManager.BallType ballType = m_Type!= Block.BlockType.BLOCK_BONUS_BUZZ ? InfoManager.BallType.TYPE_AutoBall:InfoManager.BallType.TYPE_BombBall;
      if (ballType == InfoManager.BallType.TYPE_AutoBall)
        GUI_BallCounter.GetInstance().AddNewBall(InfoManager.BallType.TYPE_AutoBall,true, Vector3.zero, -1);
			BuzzManager.GetInstance().SwitchWeapon ( ballType);
		}
	}
}
