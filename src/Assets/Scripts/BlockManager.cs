/*
 * Finds tagged scene objects, attaches a Block component to each and keeps them in one list, then
 * moves the level from an opening animation phase into play. Init builds the list and takes the
 * manager out of its default waiting state. Blocks report the start and end of their opening
 * animation through the register and remove calls. Update switches to play once that count falls
 * to zero, then wakes blocks, bombs, aliens and touch control. One instance is created on demand
 * by GetInstance, and other scripts reach it through that call.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlockManager : MonoBehaviour {
	public enum BlockManagerStates {
		STATE_WAIT,
		STATE_BEGIN_ANIMATION,
		STATE_PLAY,
	}

	/// <summary>
	/// Created lazily by GetInstance on its own GameObject; later calls return the same component.
	/// </summary>
	private static BlockManager m_Singleton;
	private static GameObject m_GameObject;
	/// <summary>
	/// Starts as STATE_WAIT, the enum's default value, so Update does nothing until Init runs.
	/// </summary>
	private BlockManagerStates m_State;
	/// <summary>
	/// Number of blocks still in their opening animation; RegistToBeginAnimBlock raises it and
	/// RemoveFromBeginAnimation lowers it.
	/// </summary>
	private int m_SumOfBlocksInAnim;
	private int m_LastPitchPlayed;
	/// <summary>
	/// Starting at -1 lets the first RemoveFromBeginAnimation call pass the 0.05 second gap check,
	/// because Time.time is never negative.
	/// </summary>
	private float m_LastPitchPlayedTimeStamp = -1;
	
	/// <summary>
	/// The slots of removed blocks are set to null rather than taken out, so every loop over the
	/// list checks for null.
	/// </summary>
	private List<Block> m_Blocks;
	/// <summary>
	/// Cleared at the end of each Update and counted up by AnotherNotSleeper in between.
	/// </summary>
	private int m_NonSleeperDebug;
	
	public static BlockManager GetInstance() {
		if(m_Singleton == null) {
			m_GameObject = new GameObject("#BlockManagerObject");
			m_Singleton = m_GameObject.AddComponent<BlockManager>();
		}
		return m_Singleton;
	}
	
	void Start () {
	}
	
	public void Init () {
		// Ids run in order of tag group, with bonus blocks lowest, then metal, wood and the rest;
		// within a group they follow FindGameObjectsWithTag order. For example, two buzz bonuses
		// and one laser bonus take ids 0, 1 and 2.
		int id = 0;
		m_SumOfBlocksInAnim = 0;
		
		// bonus
		m_Blocks = new List<Block>();
		foreach(GameObject bonus in GameObject.FindGameObjectsWithTag("BonusBuzzTag")) {
			bonus.AddComponent<Block>();
			bonus.GetComponent<Block>().Init(Block.BlockType.BLOCK_BONUS_BUZZ, id++);
			m_Blocks.Add(bonus.GetComponent<Block>());
		}
		foreach(GameObject bonus in GameObject.FindGameObjectsWithTag("BonusLaserTag")) {
			bonus.AddComponent<Block>();
			bonus.GetComponent<Block>().Init(Block.BlockType.BLOCK_BONUS_LASER, id++);
			m_Blocks.Add(bonus.GetComponent<Block>());
		}
		// rest of the blocks
		foreach(GameObject metal in GameObject.FindGameObjectsWithTag("Block_Metal")) {
			metal.AddComponent<Block>();
			metal.GetComponent<Block>().Init(Block.BlockType.BLOCK_METAL, id++);
			m_Blocks.Add(metal.GetComponent<Block>());
		}
		foreach(GameObject wood in GameObject.FindGameObjectsWithTag("Block_Wood")) {
			wood.AddComponent<Block>();
			wood.GetComponent<Block>().Init(Block.BlockType.BLOCK_WOOD, id++);
			m_Blocks.Add(wood.GetComponent<Block>());
		}
		foreach(GameObject wood_light in GameObject.FindGameObjectsWithTag("Block_Wood_Light")) {
			wood_light.AddComponent<Block>();
			wood_light.GetComponent<Block>().Init(Block.BlockType.BLOCK_WOOD_LIGHT, id++);
			m_Blocks.Add(wood_light.GetComponent<Block>());
		}
		foreach(GameObject wood_heavy in GameObject.FindGameObjectsWithTag("Block_Wood_Heavy")) {
			wood_heavy.AddComponent<Block>();
			wood_heavy.GetComponent<Block>().Init(Block.BlockType.BLOCK_WOOD_HEAVY, id++);
			m_Blocks.Add(wood_heavy.GetComponent<Block>());
		}
		foreach(GameObject glass in GameObject.FindGameObjectsWithTag("Block_Glass")) {
			glass.AddComponent<Block>();
			glass.GetComponent<Block>().Init(Block.BlockType.BLOCK_GLASS, id++);
			m_Blocks.Add(glass.GetComponent<Block>());
		}
		foreach(GameObject cracker in GameObject.FindGameObjectsWithTag("Block_Biscuit")) {
			cracker.AddComponent<Block>();
			cracker.GetComponent<Block>().Init(Block.BlockType.BLOCK_BISCUIT, id++);
			m_Blocks.Add(cracker.GetComponent<Block>());
		}
		foreach(GameObject gear in GameObject.FindGameObjectsWithTag("Block_MetalDynamic")) {
			gear.AddComponent<Block>();
			gear.GetComponent<Block>().Init(Block.BlockType.BLOCK_METAL_DYNAMIC, id++);
			m_Blocks.Add(gear.GetComponent<Block>());
		}
		// Objects with this tag get the same block type as the dynamic metal group above.
		foreach(GameObject dynamicMetalTower in GameObject.FindGameObjectsWithTag("Block_Accelerated")) {
			dynamicMetalTower.AddComponent<Block>();
			dynamicMetalTower.GetComponent<Block>().Init(Block.BlockType.BLOCK_METAL_DYNAMIC, id++);
			m_Blocks.Add(dynamicMetalTower.GetComponent<Block>());
		}
		
		// The two passes are separate, so every block has had NetSettings before the first
		// AfterInit runs.
		for(int i = 0; i < m_Blocks.Count; ++i)
			m_Blocks[i].NetSettings();
		for(int i = 0; i < m_Blocks.Count; ++i)
			m_Blocks[i].AfterInit();
		// If any block registered for the opening animation during these calls, bombs are held
		// kinematic until Update releases them through beginAnimationDelay.
		if(m_SumOfBlocksInAnim > 0) {
			foreach(GameObject bomb in GameObject.FindGameObjectsWithTag("BombTag")) {
				bomb.rigidbody.isKinematic = true;
			}
		}
		m_State = BlockManagerStates.STATE_BEGIN_ANIMATION;
	}
	
	/// <summary>
	/// Nulls the block's slot rather than removing it, so the other entries keep their indices.
	/// </summary>
	public void DissolveNotify(Block which) {
		m_Blocks[m_Blocks.IndexOf(which)] = null;
	}
	
	public void SetGravityAdjust(bool state) {
		for(int i = 0; i < m_Blocks.Count; ++i) {
			if (m_Blocks[i] != null) {
				m_Blocks[i].SetGravityAdjust(state);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (m_State == BlockManagerStates.STATE_WAIT) {
			return;
		}
		// Also fires when no block registered at all, since the count then stays at zero after
		// Init. Because the state switches to STATE_PLAY, this block runs only once.
		if(m_State == BlockManagerStates.STATE_BEGIN_ANIMATION && m_SumOfBlocksInAnim <= 0) {
			m_State = BlockManagerStates.STATE_PLAY;
			TouchManager.GetInstance().m_IngameTouch.EnabeBuzzControll(true);
			for(int i = 0; i < m_Blocks.Count; ++i) {
				if(m_Blocks[i] != null) {
					m_Blocks[i].SetState(Block.BlockState.STATE_PLAY);
				}
			}
			foreach(GameObject bomb in GameObject.FindGameObjectsWithTag("BombTag")) {
				bomb.GetComponent<Bomb>().beginAnimationDelay();
			}
			
			foreach(GameObject alien in GameObject.FindGameObjectsWithTag("AlienTag")) {
				((Alien)alien.GetComponent(typeof(Alien))).InGameNotify(Alien.GameState.GAME_BEGIN_ANIM_DONE);
			}
		}	
		m_NonSleeperDebug=0;
	}
	
	public void AnotherNotSleeper() {
		m_NonSleeperDebug++;
	}
	
	public void SleepToEverybody() {
		Debug.Log("SLEEP TO EVERYBODY !");
		for(int i = 0; i < m_Blocks.Count; ++i) {
			if(m_Blocks[i] != null) {
				m_Blocks[i].rigidbody.Sleep();
			}
		}
	}
	
	public void RegistToBeginAnimBlock() {
		++m_SumOfBlocksInAnim;
	}
	
	public void RemoveFromBeginAnimation() {
		--m_SumOfBlocksInAnim;
		// The pitch counter steps at most once per 0.05 seconds. For example, removals at 1.00,
		// 1.02 and 1.07 seconds raise it twice, because the 1.02 call falls inside the gap.
		if(Time.time - m_LastPitchPlayedTimeStamp > 0.05f) {
			m_LastPitchPlayed++;
			m_LastPitchPlayedTimeStamp = Time.time;
		}
	}
	
	/// <summary>
	/// Counts only objects tagged Block_Wood, in FindGameObjectsWithTag order, and returns the one
	/// at position blockId, or null if there are fewer. This position is not the id given in Init.
	/// </summary>
	public GameObject GetBlock(int blockId) {
		int id = 0;
		foreach(GameObject wood in GameObject.FindGameObjectsWithTag("Block_Wood")) {
			if(id++ == blockId)
				return wood.gameObject;
		}
		return null;
	}
	
	public BlockManagerStates GetState() {
		return m_State;
	}
	
	/// <summary>
	/// Destroys each remaining block's GameObject and then empties the list; Init builds a fresh
	/// one.
	/// </summary>
	public void DestroyAllBlocks() {
		for(int i=0; i<m_Blocks.Count; i++){
			Block block = m_Blocks[i];
			if(block != null){
				Destroy(block.gameObject);
				m_Blocks[i] = null;
			}
		}		
		m_Blocks.Clear();
	}
}
