/*
 * Marks one opening of a pipe tree. It swallows balls that arrive through the opening, hands them
 * to its owning Pipe, and later ejects whatever the Pipe sends back through it. Which way the
 * opening faces is found once in Init, as one of the parent pipe's six local axes, and both entry
 * and exit are measured against that axis. Entry triggers also show a hidden focus icon and split
 * incoming lasers across all other reachable triggers. The static m_BallsInPipes counter, shared
 * with Pipe, tracks balls inside pipes so the rolling sound can stop.
 */
using UnityEngine;
using System.Collections.Generic;

public class PipeTrigger : MonoBehaviour
{
    /// <summary>
    /// Lockout after each entry or exit, so a ball that was just ejected can't fall straight back
    /// into this trigger.
    /// </summary>
    private const float TIME_SHITTING = 0.5f;
    /// <summary>
    /// Smallest dot product between the opening's outward axis and the ball's reversed velocity
    /// that still counts as entering.
    /// </summary>
    private const float PUSSY_MIN_DOT = 0.18f;

    private Pipe m_PipeBlock;
    private Block m_BossBlock;
    private bool m_Init;
    private int m_Id;
    /// <summary>
    /// Exit-only triggers never accept balls or lasers, but they can still eject objects.
    /// </summary>
    private bool m_IsOutTrigger;
    private bool m_IsInTransit;
    private float m_TransitTime;
    private InfoManager.BallType m_TransitObjectType;
    private float m_IOTimeLock;
    /// <summary>
    /// Stored in the parent's local space and rotated again on each use, so it follows the pipe if
    /// the pipe turns.
    /// </summary>
    private Vector3 m_ParentFaceDirection;
    /// <summary>
    /// Built lazily on the first laser hit and then kept.
    /// </summary>
    private List<PipeTrigger> m_NeighborList=null;
    private float m_FocusTimeLimit;
    private GameObject m_Target;
    bool m_ActionAfterRelease;
    /// <summary>
    /// Shared by every trigger and pipe. Init, Delete and the entry and exit paths all change it.
    /// </summary>
    public static int m_BallsInPipes = 0;

	void Start ()
    {

    }

    /// <summary>
    /// Requires parent to be set before callculateMyDirection runs, because the facing is measured
    /// from the parent's position.
    /// </summary>
    public void Init(Block boss, Pipe parent)
    {
        m_BossBlock = boss;
        m_Id = m_BossBlock.IncElementsInPipeTree();
        m_PipeBlock = parent;
        m_Init = true;
        m_IOTimeLock = 0.0f;
        m_IsOutTrigger = transform.name.Equals("pipeTriggerOut");

        callculateMyDirection();
        if (!m_IsOutTrigger) {
            gameObject.AddComponent<Focus>().SetMyParent(gameObject);

            m_FocusTimeLimit = 0.0f;
            // The icon's name joins the Block id and this trigger's id without a separator.
            m_Target = (GameObject)Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/GUI_tutoricons_1", typeof(GameObject)));
            m_Target.name = "#PipeInTarget" + m_BossBlock.GetId() + m_Id;
            m_Target.active = false;
        }
        // Each trigger that initialises resets the shared ball count to zero.
        m_BallsInPipes = 0;
    }


    void OnDisable()
    {
    }
    /// <summary>
    /// Picks the parent's local axis that points most toward this trigger. Example: identity
    /// rotation with the trigger 2 units along +z gives dots of 2 for forward, -2 for back and 0
    /// for the rest, so forward is chosen. Ties keep the axis tested first, because the comparison
    /// is strict.
    /// </summary>
    void callculateMyDirection()
    {
        float bestDot = float.MinValue;
        float dot;
        Vector3 dist = transform.position - m_PipeBlock.transform.position;
        Vector3 to_test = m_PipeBlock.transform.rotation * Vector3.forward;
        dot = Vector3.Dot(dist,to_test);
        if (dot > bestDot)
        {
            bestDot = dot;
            m_ParentFaceDirection = Vector3.forward;
        }
        to_test = m_PipeBlock.transform.rotation * Vector3.back;
        dot = Vector3.Dot(dist, to_test);
        if (dot > bestDot)
        {
            bestDot = dot;
            m_ParentFaceDirection = Vector3.back;
        }

        to_test = m_PipeBlock.transform.rotation * Vector3.up;
        dot = Vector3.Dot(dist, to_test);
        if (dot > bestDot)
        {
            bestDot = dot;
            m_ParentFaceDirection = Vector3.up;
        }
        to_test = m_PipeBlock.transform.rotation * Vector3.down;
        dot = Vector3.Dot(dist, to_test);
        if (dot > bestDot)
        {
            bestDot = dot;
            m_ParentFaceDirection = Vector3.down;
        }
        to_test = m_PipeBlock.transform.rotation * Vector3.left;
        dot = Vector3.Dot(dist, to_test);
        if (dot > bestDot)
        {
            bestDot = dot;
            
            m_ParentFaceDirection = Vector3.left;
        }
        to_test = m_PipeBlock.transform.rotation * Vector3.right;
        dot = Vector3.Dot(dist, to_test);
        if (dot > bestDot)
        {
            bestDot = dot;
            m_ParentFaceDirection = Vector3.right;
        }
    }

    /// <summary>
    /// The pipe walk fills m_NeighborList through addNeighborTriggerToList.
    /// </summary>
    void CreateNeighborList()
    {
        m_NeighborList = new List<PipeTrigger>();
        m_PipeBlock.RegisterTriggerNeighBors(this, m_Id);
    }
    public void addNeighborTriggerToList(PipeTrigger neighbor)
    {
        m_NeighborList.Add(neighbor);
    }
    public void RegisterTriggerNeighBors(PipeTrigger to)
    {
        to.addNeighborTriggerToList(this);
    }
    /// <summary>
    /// World-space outward direction of the opening.
    /// </summary>
    Vector3 GetMyParentFaceDirection()
    {
        return m_PipeBlock.transform.rotation * m_ParentFaceDirection;
    }
    /// <summary>
    /// Does nothing until Init runs. It fires a pending ejection once its deadline passes, keeps
    /// the focus icon on screen, and deletes this trigger once the owning Block is gone.
    /// </summary>
    void Update()
    {
        if (!m_Init)
            return;
        if (m_IsInTransit)
        {
            if (Time.time > m_TransitTime)
            {
                Shoot();
                m_IsInTransit = false;
            }
        }
        if (m_FocusTimeLimit > Time.time)
        {
            // Projects the trigger through the main camera into viewport space, then back out
            // through the GUI camera, so the icon sits over the trigger on screen. The icon spins
            // at 100 degrees per second.
            m_Target.gameObject.transform.position = ActionGUIManager.GetInstance().camera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(transform.position));
            m_Target.transform.rotation = Quaternion.AngleAxis(Time.time * 100.0f, ActionGUIManager.GetInstance().camera.camera.transform.forward);
        }
        else if(m_Target)
            m_Target.active = false;

        if (m_BossBlock == null)
        {
            Delete();
            return;
        }
    }
    void OnCollisionEnter(Collision col)
    {
        Debug.Log(" trigger collision enter! Time = "+Time.time);
    }
    void OnTriggerEnter(Collider col)
    {
        // Exit triggers and triggers inside their lockout ignore every collider.
        if (m_IOTimeLock > Time.time || m_IsOutTrigger)
            return;

        switch (col.collider.tag)
        {
            case "BallTag":
                {
                    Ball _ball = col.gameObject.GetComponent<Ball>();
                    if (_ball == null)
                    {
                        // The tagged collider may sit on a child of the ball, so the parent is
                        // checked as well.
                        _ball = col.transform.parent.GetComponent<Ball>();
                        if (_ball == null)
                        {
                            Debug.Log("T[" + m_Id + "] collide with object that is not ball");
                            break;
                        }
                    }
                    if (_ball.m_BallType == InfoManager.BallType.TYPE_PufferBall && _ball.m_ActionPhase > 0)
                        break;

                    if (_ball.m_BallState == Ball.BallState.STATE_DISABLED)
                    {
                        Debug.Log("T[" + m_Id + "] ball state DISABLE");
                        break;
                    }
                    Vector3 BallDir = -_ball.GetLastVelocity().normalized;

                    // The reversed velocity points back out of the opening. Example: with the face
                    // along +z and velocity (0,0,-5), the dot is 1 and the ball is accepted;
                    // velocity along +x gives 0, which is below 0.18, and the ball is rejected.
                    float _dot = Vector3.Dot(GetMyParentFaceDirection(), BallDir);
                    if (_dot < PUSSY_MIN_DOT)
                        break;
                    if (_ball.m_BallType == InfoManager.BallType.TYPE_BombBall || _ball.m_BallType == InfoManager.BallType.TYPE_ImpactBall || _ball.m_BallType == InfoManager.BallType.TYPE_PufferBall) {
                        ActionGUIManager.GetInstance().DecreaseActionButtonVisibility(true);
                    }
                    BallManager.GetInstance().EnterObject(_ball);
                    m_BossBlock.ShootedBallNotify(InfoManager.BallType.TYPE_Invalid);
                    // Passing m_Id as the sender stops the pipe from sending the ball straight
                    // back out of this trigger.
                    m_PipeBlock.EatObject(m_Id, _ball.m_BallType, col.gameObject);
                    SfxManager.GetInstance().Play(SfxManager.Sounds.TS_HitPipe_1a, 1.0f, 0.8f);

                    m_IOTimeLock = Time.time + TIME_SHITTING;

                    SfxManager.GetInstance().Loop(SfxManager.Sounds.TS_PipeRoll_2a, true);
                    // Starts the looping roll sound; Shoot stops it when the count drops to zero.
                    SfxManager.GetInstance().Play(SfxManager.Sounds.TS_PipeRoll_2a, 1.0f, 0.8f);
                    SfxManager.GetInstance().AddSfxToHandlingList(SfxManager.Sounds.TS_PipeRoll_2a);
                    m_BallsInPipes++;
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Accepts a laser only when it travels against the outward face, meaning a dot below -0.06. It
    /// then fires a laser from every other reachable trigger, passing each one its list index.
    /// </summary>
    public void OnLaserEnter(Vector3 direction, SlingShot parent)
    {
        if (m_IOTimeLock > Time.time || m_IsOutTrigger)
            return;
        if (m_NeighborList == null)
            CreateNeighborList();

        float dot = Vector3.Dot(GetMyParentFaceDirection(), direction);
        if (dot < -0.06f) {
            for (int i = 0; i < m_NeighborList.Count; i++) {
                m_NeighborList[i].ShootLaser(parent, i);
            }
        }
    }

    /// <summary>
    /// Queues an ejection for the next Update, about 0.01 s later. actionAfterRelease is kept for
    /// Shoot.
    /// </summary>
    public void ShitObjNotify(InfoManager.BallType type, GameObject obj, bool actionAfterRelease = false)
    {
        m_ActionAfterRelease = actionAfterRelease;
        m_IsInTransit = true;
        m_TransitTime = Time.time + 0.01f;
        m_TransitObjectType = type;
    }

    /// <summary>
    /// Ejects an object of the stored type outward along the opening's axis and locks this trigger
    /// against re-entry.
    /// </summary>
    void Shoot()
    {
         m_IOTimeLock = Time.time + TIME_SHITTING;
        BallManager.GetInstance().LeaveObject(transform.position, GetMyParentFaceDirection(), m_TransitObjectType, m_ActionAfterRelease);
        if (m_TransitObjectType == InfoManager.BallType.TYPE_BombBall || m_TransitObjectType == InfoManager.BallType.TYPE_PufferBall || m_TransitObjectType == InfoManager.BallType.TYPE_ImpactBall){
            ActionGUIManager.GetInstance().IncreaseActionButtonVisibility(true);
        }


        m_BallsInPipes--;
       
        // The roll sound stops only when no ball is left in any pipe, because the count is shared.
        if (m_BallsInPipes <= 0){
            SfxManager.GetInstance().Stop(SfxManager.Sounds.TS_PipeRoll_2a);
        }

    }

    /// <summary>
    /// Locks this trigger too, so the laser it fires can't come straight back in through it.
    /// </summary>
    public void ShootLaser(SlingShot parent, int _id)
    {
        m_IOTimeLock = Time.time + TIME_SHITTING;
        SlingManager.GetInstance().AddSlingShot(transform.position, GetMyParentFaceDirection(), _id, parent);
    }
    /// <summary>
    /// Destroys the owning pipe object, the focus icon and this trigger, then resets the shared
    /// ball count.
    /// </summary>
    void Delete()
    {
        Debug.Log("Trigger["+m_Id+"] DELETE !!!");

        if(transform.parent!=null)
            Destroy(transform.parent.gameObject);

        if(m_Target!=null)
            Destroy(m_Target);

        Destroy(this);
        Destroy(gameObject);
        m_BallsInPipes = 0;

    }

    public int GetId()
    {
        return m_Id;
    }
}
