/*
 * Tracks the live Ball components and the pipes that currently hold a ball, through a singleton
 * that is created on first use. AddBall loads a prefab chosen by ball type, puts it under a
 * container object and registers it. LeaveObject reuses a queued disabled ball of the requested
 * type, or creates one, and then shoots it. Each frame, UpdateBalls lets every ball update and
 * removes the ones that are finished, at rest or out of range, and it restores full gravity about
 * 0.2 seconds after SetGravity(false). Action forwards a player action to all balls and registered
 * pipes, then forgets the pipes, so pipes must register again before each call.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallManager : MonoBehaviour {

    /// <summary>
    /// Set by GetInstance, or by Start when a BallManager already sits on a scene object.
    /// </summary>
    static BallManager m_Singleton = null;
    /// <summary>
    /// Only assigned when GetInstance creates the host object itself.
    /// </summary>
    static GameObject m_GameObject;

    Transform TP_AlrizoBall;
    /// <summary>
    /// Distance from the world centre to the Buzz position, measured in Init; ten times this value
    /// is the radius beyond which a ball counts as gone.
    /// </summary>
    float m_BuzzDistance;
    List<Ball> m_BallList;
    /// <summary>
    /// Pipes registered since the last Action; BallsInScene counts them until Action clears the
    /// list.
    /// </summary>
    List<Pipe> m_ActivePipeList;
    GameObject m_WorldCenter;
    /// <summary>
    /// -1 means no gravity reset is pending; otherwise it holds the Time.time at which gravity was
    /// lowered.
    /// </summary>
    float m_GravityResetInitTime = -1f;

    BallManager()
    {
        m_BallList = new List<Ball>();
        m_ActivePipeList = new List<Pipe>();
    }

    //////////////////////////////////////
    // Get instance of this
    //////////////////////////////////////
    public static BallManager GetInstance()
    {
        if (m_Singleton == null)
        {
            m_GameObject = new GameObject("#BallManagerObject");
            m_Singleton = m_GameObject.AddComponent<BallManager>();
        }
        return m_Singleton;
    }

    public void DropInstance()
    {
        // Clearing the singleton lets the next GetInstance build a fresh host object.
        Destroy(m_GameObject);
        m_Singleton = null;
    }

    public void AddPipeWithActiveBall(Pipe which)
    {
        m_ActivePipeList.Add(which);
    }
    
    public void RemovePipeWithActiveBall(Pipe which)
    {
        m_ActivePipeList.Remove(which);
    }

    //////////////////////////////////////
    // Set Gravity 
    //////////////////////////////////////
    public void SetGravity(bool state)
    {
        // true gives 10.8 downward; false gives 0.4 * 10.8 = 4.32 downward.
        Physics.gravity = Vector3.down * (state ? 1f : 0.4f) * 10.8f;
        BlockManager.GetInstance().SetGravityAdjust(state);

        // Lowering gravity starts the timer that UpdateBalls checks, and restoring it cancels any
        // pending reset.
        m_GravityResetInitTime = state ? -1f : Time.time;
    }

    //////////////////////////////////////
    // Action
    //////////////////////////////////////
    public bool Action()
    {        
        bool ret = false;
        for (int i = 0; i < m_BallList.Count; i++)
        {
            // The bitwise |= evaluates every ball's Action, so a true result does not skip the
            // remaining balls.
            ret |= m_BallList[i].Action();
        }
        for (int i = 0; i < m_ActivePipeList.Count; i++)
        {
            if (m_ActivePipeList[i].Action())
            {
                Debug.Log("Return would be true");
                ret = true;
            }
        }
        // Pipe registrations last for a single Action call.
        m_ActivePipeList.Clear();

        return ret;
    }

    //////////////////////////////////////
    // Init
    //////////////////////////////////////
    public void Init()
    {
        // Only the first object tagged BallTag that is found gets destroyed.
        GameObject obj = GameObject.FindGameObjectWithTag("BallTag");
        if (obj != null)
        {
            Destroy(obj);
        }
        
        // The world centre is looked up once and then cached across Init calls.
        if (m_WorldCenter == null)
        {
            m_WorldCenter = GameObject.FindGameObjectWithTag("CameraTarget");
        }

        // Requires an object tagged CameraTarget, because m_WorldCenter is dereferenced here
        // without a check.
        m_BuzzDistance = (BuzzManager.GetInstance().GetPosition() - m_WorldCenter.transform.position).magnitude;
    }

    //////////////////////////////////////
    // UNITY
    //////////////////////////////////////
    void Start()
    {
        // Assigns the singleton for a scene-placed instance; m_GameObject is not set in that case.
        m_Singleton = this;
    }

    //////////////////////////////////////
    // Is ball out of the scene
    //////////////////////////////////////
    bool IsOutOfTheScene(int ballIndex)
    {
        if (m_WorldCenter != null)
        {
            Vector3 dist = m_BallList[ballIndex].GetPosition() - m_WorldCenter.transform.position;
            
            // For example, with a buzz distance of 5, a ball farther than 50 units from the centre
            // is out.
            if (dist.magnitude > m_BuzzDistance * 10f)
            {
                return true;
            }
        }

         // Bomb clusters also count as out once they fall below y = 0; other types are judged by
         // distance only.
         return m_BallList[ballIndex].GetPosition().y < 0f && m_BallList[ballIndex].m_BallType == InfoManager.BallType.TYPE_BombCluster;
    }

    //////////////////////////////////////
    // Update Balls
    //////////////////////////////////////
    public void UpdateBalls()
    {
        // Iterates backwards so that RemoveAt does not shift entries that have not been visited
        // yet.
        for (int i = m_BallList.Count - 1; i >= 0; i--)
        {
            if (m_BallList[i].UpdateBall())
            {
                // A ball is removed only after UpdateBall returns true, and only if one of these
                // holds: Buzz is idle and the ball is still initialized, the ball is stationary,
                // or it is out of the scene.
                if ((BuzzManager.GetInstance().m_State == BuzzManager.State.IDLE && 
                    m_BallList[i].m_BallState == Ball.BallState.STATE_INITIALIZED) || (
                    m_BallList[i].IsStationary() || IsOutOfTheScene(i)))
                {
                    // If DeleteAssets returns false, the ball stays in the list and is tried again
                    // on a later frame.
                    if (m_BallList[i].DeleteAssets())
                    {
                        m_BallList.RemoveAt(i);
                    }
                }
            }
        }

        // For example, after SetGravity(false) at t = 3.0, the first UpdateBalls call after t =
        // 3.2 restores full gravity.
        if (m_GravityResetInitTime != -1f && (Time.time - m_GravityResetInitTime) > .2f)
        {
            SetGravity(true);
        }
    }

    //////////////////////////////////////
    // info on balls in scene
    //////////////////////////////////////
    public int BallsInScene()
    {
        // Includes pipes registered since the last Action, not just free balls.
        return m_BallList.Count + m_ActivePipeList.Count;
    }
    
    //////////////////////////////////////
    // Set Add Ball to List
    //////////////////////////////////////
    public Ball AddBall(InfoManager.BallType type = InfoManager.BallType.TYPE_Invalid, bool toQueue = false)
    {
        // TYPE_Invalid means the type is taken from the GUI ball counter's next ball.
        if (type == InfoManager.BallType.TYPE_Invalid)
        {
            type = GUI_BallCounter.GetInstance().GetNextBallType();
        }

        string file;
        switch (type)
        {
            case InfoManager.BallType.TYPE_BombBall:
                file = "Prefabs/Game_Logic/Ball_Bomb";
                break;
            case InfoManager.BallType.TYPE_BombCluster:
                file = "Prefabs/Game_Logic/Ball_BombCluster";
                break;
            case InfoManager.BallType.TYPE_AutoBall:
                file = "Prefabs/Game_Logic/Ball_AutoBall";
                break;
            case InfoManager.BallType.TYPE_ImpactBall:
                file = "Prefabs/Game_Logic/Ball_Heavy";
                break;
            case InfoManager.BallType.TYPE_PufferBall:
                file = "Prefabs/Game_Logic/Ball_Puffler";
                break;
            // Any type not listed above uses the Alrizo prefab.
            default:
                file = "Prefabs/Game_Logic/Ball_Alrizo";
                break;
        }
        GameObject objBall = (GameObject)Instantiate(Resources.Load(file, typeof(GameObject)));
        // Every collider in the prefab's hierarchy starts disabled.
        SetAllPhysics(objBall.transform, false);

        // Each ball gets its own parent container, and the ball object is named after the current
        // fixedTime.
        GameObject obj = new GameObject();
        obj.name = "#BallContainer";
        
        objBall.transform.parent = obj.transform;
        objBall.name = "#BallObject_" + Time.fixedTime;
        Ball ball = objBall.AddComponent<Ball>();
        ball.Init(type);

        
        // A queued ball stays disabled until GetAnyDisabledBall hands it out.
        if (toQueue)
        {
            ball.SetState(Ball.BallState.STATE_DISABLED);
        }

        
        m_BallList.Add(ball);
        return ball;        
    }
    
    //////////////////////////////////////
    // Sets set all physic nodes to state
    //////////////////////////////////////
    public void SetAllPhysics(Transform parent, bool state)
    {
        // Recurses depth-first through all children before setting this node's own collider.
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            SetAllPhysics(parent.transform.GetChild(i), state);
        }

        if (parent.collider != null)
        {
            parent.collider.enabled = state;
        }
    }
    
    //////////////////////////////////////
    // Remove Ball from List
    //////////////////////////////////////
    public void Forgot(Ball which)
    {
        for (int i = 0; i < m_BallList.Count; i++)
        {
            // Matches by reference.
            if (m_BallList[i] == which)
            {
                m_BallList.RemoveAt(i);
            }
        }
    }

    ////////////////////////////////////////////
    // Enter Object
    ////////////////////////////////////////////
    public void EnterObject(Ball which)
    {
        for (int i = 0; i < m_BallList.Count; i++)
        {
            if (m_BallList[i] == which)
            {
                // Bomb balls are given action phase 1 before their assets are deleted.
                if (m_BallList[i].m_BallType == InfoManager.BallType.TYPE_BombBall)
                {
                    m_BallList[i].m_ActionPhase = 1;
                }

                m_BallList[i].DeleteAssets(true);
                m_BallList.RemoveAt(i);
            }
        }
    }

    ////////////////////////////////////////////
    // Get Any Disabled Ball
    ////////////////////////////////////////////
    public Ball GetAnyDisabledBall(InfoManager.BallType type)
    {
        for (int i = 0; i < m_BallList.Count; i++)
        {
            // Returns the first match in list order and enables it before returning.
            if (m_BallList[i].m_BallState == Ball.BallState.STATE_DISABLED && m_BallList[i].m_BallType == type)
            {                
                m_BallList[i].Enable();
                return m_BallList[i];
            }
        }
        return null;
    }

    ////////////////////////////////////////////
    // Leave Object
    ////////////////////////////////////////////
    public void LeaveObject(Vector3 origin, Vector3 direction, InfoManager.BallType type, bool actionAfterRelease = false)
    {
        Ball ball = GetAnyDisabledBall(type);
        if (ball == null)
        {
            ball = AddBall(type);
        }
        else
        {
            // A reused ball's GameObject is reactivated before it is shot.
            ball.gameObject.active = true;
        }


        // Returns without shooting if no ball could be obtained.
        if (ball == null)
        {
            Debug.Log("Invalid ball, At:" + Time.time);
            return;
        }
        ball.Shoot(origin, direction, 0.76f);
        if (actionAfterRelease)
        {
            ball.Action();
        }
    }

    ////////////////////////////////////////////
    // Get Ball
    ////////////////////////////////////////////
    public Ball GetBall()
    {
        if (m_BallList.Count > 0)
        {
            // Returns the most recently added ball, since AddBall appends to the end of the list.
            return m_BallList[m_BallList.Count - 1];
        }
        else
        {
            return null;
        }
    }

    ////////////////////////////////////////////
    // Disable all balls
    ////////////////////////////////////////////
    public void DeleteAllBalls()
    {
        // Calls Disable on every ball; the balls stay in m_BallList.
        for (int i = 0; i < m_BallList.Count; i++)
        {
            m_BallList[i].Disable();
        }
    }

    ////////////////////////////////////////////
    // Disable balls in disabled state
    ////////////////////////////////////////////
    public void DisableDisabledBalls()
    {
        for (int i = 0; i < m_BallList.Count; i++)
        {
            if (m_BallList[i].m_BallState == Ball.BallState.STATE_DISABLED)
            {
                m_BallList[i].Disable();
            }
        }
    }

    ////////////////////////////////////////////
    // Disable balls that were not shot
    ////////////////////////////////////////////
    public void DeleteUnShotBalls(bool excludePuffer = false)
    {
        for (int i = 0; i < m_BallList.Count; i++)
        {
            // Acts on every ball whose state is anything other than shot.
            if (m_BallList[i].m_BallState != Ball.BallState.STATE_SHOT)
            {
                if (excludePuffer && m_BallList[i].m_BallType == InfoManager.BallType.TYPE_PufferBall)
                {
                    // Clearing the flag spares only the first unshot puffer ball; any later puffer
                    // balls are disabled.
                    excludePuffer = false;
                    continue;
                }

                Debug.Log("hiding ball " + m_BallList[i].m_BallState);
                m_BallList[i].Disable();
            }
        }
    }
}
