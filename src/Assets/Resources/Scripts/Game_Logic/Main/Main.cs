using UnityEngine;

//-----------------------------------------------------------------------------
/**
 * Main class of the Prefabs/Game_Logic/_Main prefab that Init instantiates
 * in each level
 *
 *
 * @class Main
 * @extends MonoBehaviour
 * @file Main.cs
 */
//-----------------------------------------------------------------------------
public class Main : MonoBehaviour
{
    public enum WEB
    {
        NONE = 0,
        CYTERA_GAMES,
        CYTERA_TERMS,
        CYTERA_PRIVACY,
        CYTERA_CUSTOMER_SUPPORT,
        CYTERA_VISIT_US,
    }

    // Starts the level's managers once per level, each after the ones it reads:
    // Buzz's bones and world centre first (CameraManager comes with them, and its
    // Update asks SlingManager early, so the sling is made in this same frame),
    // the GUI camera before the counters that place themselves with it, the balls
    // before the sling that takes one, the sling before the aliens (a level without
    // aliens, a cut-scene, freezes it), the aliens before the blocks that wake them.
    void Start()
    {
        BuzzManager.GetInstance().Init();
        ActionGUIManager.GetInstance().Init();
        TouchManager.GetInstance().Init(false);
        BallManager.GetInstance().Init();
        GUI_BallCounter.GetInstance().Init();
        SlingManager.GetInstance().Init();
        AlienManager.GetInstance().Init();
        GUI_AlienManager.GetInstance().Init(AlienManager.GetInstance().GetSumOfAliens());
        BlockManager.GetInstance().Init();
        ScoreManager.GetInstance().Init();
    }

    // The thrown balls fly their computed paths.
    void Update()
    {
        BallManager.GetInstance().UpdateBalls();
    }
}
