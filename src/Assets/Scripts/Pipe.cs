/*
 * Builds and drives a tree of pipe segments that belongs to one Block, and carries a ball or laser
 * from segment to segment until it reaches a PipeTrigger end. Init walks the child hierarchy. Each
 * child named as a trigger gets a PipeTrigger, and each child named as a pipe gets its own Pipe,
 * which then runs Init on its own children. EatObject starts a timed transit, and Update then
 * calls SendForward, which hands the object to every neighbor except the one it came from. The
 * static PipeTrigger.m_BallsInPipes counter goes up when a ball splits into several branches and
 * down at dead ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pipe : MonoBehaviour
{
    /// <summary>
    /// Speed of the "Take 001" animation that plays while an object sits in this segment; it lasts
    /// for TIME_PIPE_TRANSFORM_DEALY seconds before the object moves on.
    /// </summary>
    private const float TIME_PIPE_ANIMATION_SPEED = 1.5f;
    private const float TIME_PIPE_TRANSFORM_DEALY = 0.15f;

    /// <summary>
    /// One adjacent element plus its kind, so forwarding code knows whether to call Pipe or
    /// PipeTrigger methods on it.
    /// </summary>
    private struct PipeNeighbor
    {
        public pipeElementType m_Type;
        public GameObject m_GObj;
        public PipeNeighbor(pipeElementType type, GameObject obj)
        {
            m_Type = type;
            m_GObj = obj;
        }
    }

    private enum pipeElementType
    {
        TRIGGER,
        PIPE
    };


    private Block m_BossBlock;
    /// <summary>
    /// Comes from the same Block counter as PipeTrigger ids, so a sender id can be compared against
    /// either kind of neighbor.
    /// </summary>
    private int m_Id;
    private bool m_IsInTransit;
    private float m_TransitTime;
    private InfoManager.BallType m_TransitObjectType;
    private GameObject m_TransitObject;
    /// <summary>
    /// Id of the element that handed in the current object. Forwarding skips the neighbor with this
    /// id, so the object never goes back the way it came.
    /// </summary>
    private int m_SenderId;
    private bool m_IsPipeIn;
    /// <summary>
    /// Holds the parent first when there is one, then the children in hierarchy order. Only the
    /// neighbor at index 0 receives the real transit GameObject; the others get null.
    /// </summary>
    private List<PipeNeighbor> m_NeighborList;
    
    void Start() { }

    /// <summary>
    /// Pass null as parent for the root pipe of a Block. Children are given this gameObject as
    /// their parent, so every link in the tree is stored from both sides.
    /// </summary>
    public void Init(Block boss, GameObject parent)
    {
        m_BossBlock = boss;

        m_Id = m_BossBlock.IncElementsInPipeTree();
        m_NeighborList=new List<PipeNeighbor>();
        if(parent!=null)
            m_NeighborList.Add(new PipeNeighbor(pipeElementType.PIPE, parent));

        if(gameObject.GetComponent<Focus>()==null)
            gameObject.AddComponent<Focus>().SetMyParent(m_BossBlock.gameObject);

        // Children with any other name are ignored and stay out of the neighbor list.
        for (int _i = 0; _i < transform.childCount; _i++)
        {
            if (transform.GetChild(_i).name.Equals("pipeTrigger") || transform.GetChild(_i).name.Equals("pipeTriggerOut"))
            {
                GameObject _neighbor_obj;
                _neighbor_obj = transform.GetChild(_i).gameObject;
                _neighbor_obj.AddComponent<PipeTrigger>().Init(m_BossBlock, this);
                m_NeighborList.Add(new PipeNeighbor(pipeElementType.TRIGGER, _neighbor_obj));
            }
            else if (transform.GetChild(_i).name.Equals("pipe_straight") || transform.GetChild(_i).name.Equals("pipe_90") || transform.GetChild(_i).name.Equals("pipe_t") || transform.GetChild(_i).name.Equals("pipe_in") || transform.GetChild(_i).name.Equals("pipe_out"))
            {
                GameObject _neighbor_obj;
                _neighbor_obj = transform.GetChild(_i).gameObject;
                // Recursion: the child pipe registers itself, its triggers and its own sub-pipes
                // before this loop moves on.
                _neighbor_obj.AddComponent<Pipe>().Init(m_BossBlock, gameObject);
                m_NeighborList.Add(new PipeNeighbor(pipeElementType.PIPE, _neighbor_obj));
            }
        }
        // Only an entry pipe that has a pipe_in_in child gets the scrolling texture in Update.
        if (name.Equals("pipe_in") && transform.Find("pipe_in_in")) {
            m_IsPipeIn = true;
        }
        gameObject.transform.animation.Stop();
    }

    /// <summary>
    /// Polls the transit timer that EatObject set. After the deadline passes, the object moves on
    /// exactly once and the pipe leaves BallManager's active list.
    /// </summary>
    void Update()
    {
        if (m_IsInTransit)
        {
            if (Time.time > m_TransitTime)
            {
                SendForward();
                BallManager.GetInstance().RemovePipeWithActiveBall(this);
                m_IsInTransit = false;
                GUI_BallCounter.GetInstance().IngameActivity(0.0f);
            }
        }
        if (m_IsPipeIn) {
            // Scrolls the third material diagonally at one texture unit per second.
            transform.Find("pipe_in_in").renderer.materials[2].mainTextureOffset = Vector2.one * Time.time;
        }
    }
    /// <summary>
    /// Returns true for ball types that have an action. A PufferBall in transit is released at once
    /// through every trigger reachable beyond its entry point, with actionAfterRelease set.
    /// </summary>
    public bool Action()
    {
        if (m_TransitObjectType == InfoManager.BallType.TYPE_PufferBall)
        {
            m_IsInTransit = false;
            ShiftNotifyAllEndings(gameObject, m_SenderId);
        }
        return m_TransitObjectType == InfoManager.BallType.TYPE_ImpactBall ||
                m_TransitObjectType == InfoManager.BallType.TYPE_PufferBall ||
                    m_TransitObjectType == InfoManager.BallType.TYPE_BombBall;
    }
    /// <summary>
    /// Depth-first walk of the pipe tree starting from sender. Any pipe neighbor whose id equals
    /// previousID is skipped, so the walk never goes back along the edge it came from. At the top
    /// call, previousID equals m_SenderId, so the triggers on this pipe itself are not notified.
    /// </summary>
    void ShiftNotifyAllEndings(GameObject sender, int previousID)
    {
        for (int _i = 0; _i < sender.GetComponent<Pipe>().m_NeighborList.Count; _i++)
        {
            PipeNeighbor _neighbor = sender.GetComponent<Pipe>().m_NeighborList[_i];
            if (_neighbor.m_GObj == null)
                continue;
            if (_neighbor.m_Type == pipeElementType.PIPE && _neighbor.m_GObj.GetComponent<Pipe>().m_Id != previousID)
            {
                ShiftNotifyAllEndings(sender.GetComponent<Pipe>().m_NeighborList[_i].m_GObj, sender.GetComponent<Pipe>().m_Id);
            }
            else if (_neighbor.m_Type == pipeElementType.TRIGGER && previousID != m_SenderId)
            {
                Debug.Log("previous id is " + previousID+" this id is "+sender.GetComponent<Pipe>().m_Id + " sender "+m_SenderId);
                // As in SendForward, only the neighbor at index 0 of the visited pipe receives the
                // real transit object.
                _neighbor.m_GObj.GetComponent<PipeTrigger>().ShitObjNotify(m_TransitObjectType, (_i == 0 ? m_TransitObject : null), true);
            }
        }
    }

    /// <summary>
    /// Sends the object to every neighbor except the sender. Pipe neighbors get EatObject with this
    /// pipe's id as the new sender, and trigger neighbors get ShitObjNotify. Example: a T-piece
    /// entered from its parent feeds two child pipes, so _activeOutList reaches 2 and the ball
    /// count goes up by one.
    /// </summary>
    void SendForward()
    {
        int _activeOutList = 0;
        for (int _i = 0; _i < m_NeighborList.Count; _i++)
        {
            GameObject _neighbor_gobj = m_NeighborList[_i].m_GObj;
            if (_neighbor_gobj == null)
                Debug.Log(" NEIGHBOR[" + _i + "] .type = " + m_NeighborList[_i].m_Type + "; is DELETED");
            else
            {
                PipeNeighbor _neighbor=m_NeighborList[_i];
                if (_neighbor.m_Type == pipeElementType.PIPE)
                {
                    // Skipping the sender keeps the object from looping between two pipes.
                    if (m_SenderId != _neighbor_gobj.GetComponent<Pipe>().GetId())
                    {
                        _neighbor_gobj.GetComponent<Pipe>().EatObject(m_Id, m_TransitObjectType, _i == 0 ? m_TransitObject : null);
                        _activeOutList++;
                        // The first outgoing pipe carries the original ball, and each further
                        // branch counts as one more ball in the pipes.
                        if (_activeOutList > 1)
                            PipeTrigger.m_BallsInPipes++;
                    }
                }
                else if (_neighbor.m_Type == pipeElementType.TRIGGER && m_SenderId != _neighbor_gobj.GetComponent<PipeTrigger>().GetId())
                {
                    SfxManager.GetInstance().Play(SfxManager.Sounds.TS_LeavePipe_1a, 1.0f, 0.8f);
                    _neighbor_gobj.GetComponent<PipeTrigger>().ShitObjNotify(m_TransitObjectType, _i == 0 ? m_TransitObject : null);
                }
            }
        }
        // Reached when the object only went to triggers or found nothing to enter. pipe_out and
        // pipe_in are exempt from this decrement.
        if (_activeOutList == 0 && name != "pipe_out" && name != "pipe_in")
            PipeTrigger.m_BallsInPipes--;
    }

    /// <summary>
    /// Starts a transit that Update completes. The caller must pass its own id, because that id
    /// decides which neighbor is skipped on the way out.
    /// </summary>
    public void EatObject(int neighbor_id, InfoManager.BallType type, GameObject obj)
    {
        m_IsInTransit = true;
        BallManager.GetInstance().AddPipeWithActiveBall(this);
        m_TransitObjectType = type;
        // Ordinary balls wait TIME_PIPE_TRANSFORM_DEALY (0.15 s) while the segment animates. A
        // BombCluster keeps the earlier m_TransitTime and plays no animation.
        if (m_TransitObjectType != InfoManager.BallType.TYPE_Laser && m_TransitObjectType != InfoManager.BallType.TYPE_BombCluster)
        {
            m_TransitTime = Time.time + TIME_PIPE_TRANSFORM_DEALY;
            animation["Take 001"].speed = TIME_PIPE_ANIMATION_SPEED;
            gameObject.animation.Play("Take 001");
        }
        else if (m_TransitObjectType == InfoManager.BallType.TYPE_Laser)
        {
            // A deadline of zero has always passed, so a laser moves on in the very next Update.
            m_TransitTime = 0.0f;
            Debug.Log(" P[" + m_Id + "] EAT LASER");
        }

        m_TransitObject = obj;
        m_SenderId = neighbor_id;
    }

    /// <summary>
    /// Recursive walk that adds every reachable trigger to to's list, except the neighbor whose id
    /// equals senderId. PipeTrigger.CreateNeighborList passes the trigger's own id, so the
    /// requesting trigger leaves itself out.
    /// </summary>
    public void RegisterTriggerNeighBors(PipeTrigger to, int senderId)
    {
        for (int _i = 0; _i < m_NeighborList.Count; _i++)
        {
            GameObject _neighbor_gobj = m_NeighborList[_i].m_GObj;
            if (_neighbor_gobj == null)
                Debug.Log(" NEIGHBOR[" + _i + "] .type = " + m_NeighborList[_i].m_Type + "; is DELETED");
            else
            {
                PipeNeighbor _neighbor = m_NeighborList[_i];
                // Deeper calls pass this pipe's id, so the walk never goes back up the edge it
                // came down.
                if (_neighbor.m_Type == pipeElementType.PIPE && senderId != _neighbor_gobj.GetComponent<Pipe>().GetId())
                {
                    _neighbor_gobj.GetComponent<Pipe>().RegisterTriggerNeighBors(to, m_Id);
                }
                else if (_neighbor.m_Type == pipeElementType.TRIGGER && senderId != _neighbor_gobj.GetComponent<PipeTrigger>().GetId())
                {
                    _neighbor_gobj.GetComponent<PipeTrigger>().RegisterTriggerNeighBors(to);
                }
            }
        }
    }
    public int GetId()
    {
        return m_Id;
    }
}
