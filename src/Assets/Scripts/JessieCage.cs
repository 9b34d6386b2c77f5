/*
 * Animates a child "jessie" model inside a physics-driven cage, using a state machine whose timers
 * choose animations and whose rigidbody motion decides when she balances, tumbles and settles
 * again. Each Update first pushes the current linear and angular speed into 12-frame buffers. From
 * these it computes long averages (all 12 frames) and short averages (the newest 3 frames), then
 * runs the handler for the current state. States that don't return early then test for a tumble
 * through IsRotating and, failing that, for loss of balance. SetState is the one place the state
 * changes: it restarts the animation and timer and clears m_RotateToBuzz. Collisions record a time
 * that drives the bouncing during ROTATE.
 */
using UnityEngine;

public class JessieCage : MonoBehaviour {

    public enum state
    {
        INVALID,
        BEGIN_ANIM,
        IDLE,
        BORING1,
        BORING2,
        BORING3,
        BALANCING,
        HIT,
        ROTATE,
        ROTATEEND,
    };

    state m_State;

    float m_AnimationTimer;
    string m_CurrentAnimation;

    GameObject m_Jessie;
    /// <summary>
    /// Seeded with 9, so early averages are high; BEGIN_ANIM returns before any balance checks for
    /// its first second while real samples fill the buffers.
    /// </summary>
    float[] m_dirArray = {9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9};
    float[] m_rotArray = { 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9, 9 };

    float m_dirAvarge = 10.0f;
    float m_rotAvarge = 10.0f;

    /// <summary>
    /// Averages over the newest 3 samples, used to spot sudden spins.
    /// </summary>
    float m_DeltaDir;
    float m_DeltaRot;

    /// <summary>
    /// Set only when a tumble settles; it makes BALANCING keep facing the buzz and then snap to a
    /// 90° face when it exits.
    /// </summary>
    bool m_RotateToBuzz;

    // Use this for initialization
    void Start () {
        Init();
    }

    void Init()
    {
        m_Jessie = gameObject.transform.FindChild("jessie").gameObject;
        if(null != m_Jessie)
            SetState(state.BEGIN_ANIM);
        else
            SetState(state.INVALID);

        RotToNearestFace();
    }
	
    float m_TestTime = 0;
	// Update is called once per frame
	void Update () {
        // The buffers update every frame, including while INVALID.
        UpdateVectorArrays();
        // Cases that return skip the tumble and balance checks below; ROTATE handles its own exit.
        switch (m_State)
        {
            case state.INVALID:
                return;
            case state.BEGIN_ANIM:
                if (m_AnimationTimer < Time.time)
                    SetState(state.IDLE);
                return;
            case state.IDLE:
                UpdateIdle();
                break;
            case state.BORING1:
                UpdateBoring();
                break;
            case state.BALANCING:
                UpdateBalancing();
                break;
            case state.ROTATE:
                UpdateRotating();
                return;
            case state.ROTATEEND:
                UpdateBoring();
                break;
            case state.HIT:
                UpdateBoring();
                break;
        }

        if (false == IsRotating())
            CheckIfLoseBalance();
        
    }

    void UpdateVectorArrays()
    {
        float dAvg = 0;
        float rAvg = 0;

        // Shifts from the end toward the front so each value is copied before it is overwritten,
        // summing slots 1..11 along the way.
        for (int i = m_dirArray.Length - 1; i > 0 ; --i)
        {
            m_dirArray[i] = m_dirArray[i - 1];
            m_rotArray[i] = m_rotArray[i - 1];
            dAvg += m_dirArray[i];
            rAvg += m_rotArray[i];
        }

        // Example: a steady speed of 0.5 for 12 frames gives a long average of 0.5, which is above
        // 0.4 and starts BALANCING.
        m_dirArray[0] = gameObject.rigidbody.velocity.magnitude;
        m_rotArray[0] = gameObject.rigidbody.angularVelocity.magnitude;
        dAvg += m_dirArray[0];
        rAvg += m_rotArray[0];

        m_dirAvarge = dAvg / 12;
        m_rotAvarge = rAvg / 12;

        dAvg = 0;
        rAvg = 0;
        for (int i = 0; i < 3; ++i)
        {
            dAvg += m_dirArray[i];
            rAvg += m_rotArray[i];
        }

        m_DeltaDir = dAvg / 3;
        m_DeltaRot = rAvg / 3;
    }

    void UpdateIdle()
    {
        if (m_AnimationTimer < Time.time)
        {
            SetState(state.BORING1);
        }
    }
    void UpdateBoring()
    {
        if (m_AnimationTimer < Time.time)
        {
            SetState(state.IDLE);
        }
    }

    /// <summary>
    /// Balance is lost above 0.4 but regained only below 0.2 in UpdateBalancing, which keeps the
    /// state from flickering.
    /// </summary>
    void CheckIfLoseBalance()
    {
        if (m_State == state.BALANCING)
            return;

        if (m_dirAvarge > 0.4f || m_rotAvarge > 0.4f)
        {
            SetState(state.BALANCING);
        }
    }

    void UpdateBalancing ()
    {
        if (true == m_RotateToBuzz)
        {
            Vector3 temp = BuzzManager.GetInstance().GetPosition() - gameObject.transform.position;
            temp.y = 0;
            m_Jessie.transform.rotation = Quaternion.LookRotation(temp);
        }

        // Leaving needs the 1.5 s balancing animation to be over and both long averages to be
        // below 0.2.
        if (m_AnimationTimer < Time.time && m_dirAvarge < 0.2f && m_rotAvarge < 0.2f)
        {
            if (true == m_RotateToBuzz)
                RotToNearestFace();
            SetState(state.IDLE);
        }
    }

    bool IsRotating()
    {
        // Relies on enum order: INVALID and BEGIN_ANIM sort before IDLE, so reordering the enum
        // changes which states are excluded.
        if (m_State < state.IDLE || m_State == state.ROTATE)
            return false;

        Vector3 down = m_Jessie.transform.rotation * Vector3.down;
        
        // Tumbles when the model's down vector has y ≥ -0.75 (tilted more than about 41°). It also
        // tumbles on fast short-term motion: both averages over 2, or, with no HingeJoint, linear
        // over 1.1 and angular over 2.5.
        if (down.y >= -0.75f || ((m_DeltaDir > 2 && m_DeltaRot > 2) || (m_DeltaDir > 1.1f && m_DeltaRot > 2.5f && false == gameObject.GetComponent<HingeJoint>())))
        {
            Debug.Log("GO TO ROTATION:  downrot.y = " + down.y + "; short rot = " + m_DeltaDir + " / " + m_DeltaRot + "; at:" + Time.time);
            SetState(state.ROTATE);
            return true;
        }

        return false;
    }

    float m_LastColisionTime;
    Vector3 m_ArkanoidDirectionVector = Vector3.one;
    void UpdateRotating()
    {
        // 각도를 버저쪽으로 항상 유지합니다
        Vector3 buzzVec = BuzzManager.GetInstance().GetPosition() - gameObject.transform.position;
        buzzVec.y = 0;
        m_Jessie.transform.rotation = Quaternion.LookRotation(buzzVec);

        // For 0.25 s after any collision, and only with no hinge, the model slides inside the cage
        // at 5 units/s. Each axis reverses with a random speed of 0.2–0.4 once it passes 0.2 of
        // the cage scale; for example, a scale of 1 gives a bound of ±0.2.
        if (m_LastColisionTime + 0.25f > Time.time && false == gameObject.GetComponent<HingeJoint>())
        {
            m_Jessie.transform.localPosition += m_ArkanoidDirectionVector.normalized * Time.deltaTime * 5;

            float bounce = 0.2f;

            if (m_Jessie.transform.localPosition.x > this.transform.localScale.x * bounce)
                m_ArkanoidDirectionVector.x = -bounce - (Random.value * bounce);
            else if (m_Jessie.transform.localPosition.x < -this.transform.localScale.x * bounce)
                m_ArkanoidDirectionVector.x = bounce + (Random.value * bounce);
            if (m_Jessie.transform.localPosition.y > this.transform.localScale.y * bounce)
                m_ArkanoidDirectionVector.y = -bounce - (Random.value * bounce);
            else if (m_Jessie.transform.localPosition.y < -this.transform.localScale.y * bounce)
                m_ArkanoidDirectionVector.y = bounce + (Random.value * bounce);
            if (m_Jessie.transform.localPosition.z > this.transform.localScale.z * bounce)
                m_ArkanoidDirectionVector.z = -bounce - (Random.value * bounce);
            else if (m_Jessie.transform.localPosition.z < -this.transform.localScale.z * bounce)
                m_ArkanoidDirectionVector.z = bounce + (Random.value * bounce);
        }
        else if (m_DeltaDir < 0.3f && m_DeltaRot < 0.8f && m_dirAvarge < 0.4f && m_rotAvarge < 1.0f)
        {
            // Recentres the model. m_RotateToBuzz is set after SetState because SetState clears
            // it.
            m_Jessie.transform.localPosition = Vector3.zero;
            SetState(state.BALANCING);
            m_RotateToBuzz = true;
        }
    }

    void OnCollisionEnter(Collision col)
    {
        
        // Only ball hits change the state, but any collision restarts the bounce window.
        if (col.collider.tag == "BallTag")
        {
            SetState(state.HIT);
        }

        m_LastColisionTime = Time.time;
    }

    public void SetState(state st)
    {
        m_State = st;
        m_RotateToBuzz = false;
        switch (m_State)
        {
            case state.INVALID:
                return;
            case state.BEGIN_ANIM:
                StartAnim("jessie_ballancing", 1);
                break;
            case state.IDLE:
                // The integer overload leaves out the maximum, so the idle lasts 3 or 4 seconds.
                StartAnim("jessie_cagestatic", Random.Range(3, 5));
                break;
            case state.BORING1:
                StartAnim("jessie_cageboringA", 3);
                break;
            case state.BALANCING:
                StartAnim("jessie_ballancing", 1.5f);
                break;
            case state.HIT:
                StartAnim("jessie_cagehit", 2);
                break;
            case state.ROTATE:
                // Plays with no crossfade and leaves the timer as it was; the state exits only
                // through the settle test in UpdateRotating.
                m_CurrentAnimation = "jessie_falling";
                m_Jessie.gameObject.animation.Play(m_CurrentAnimation);
                break;
            case state.ROTATEEND:
                StartAnim("jessie_fallend", 2);
                break;
        }
    }

    void StartAnim(string animName, float refTime = 0)
    {
        m_CurrentAnimation = animName;
        m_Jessie.gameObject.animation.CrossFade(m_CurrentAnimation, 0.15f);
        // With the default refTime of 0, the timer has already passed on the next Update.
        m_AnimationTimer = Time.time + refTime;
    }

    void RotToNearestFace()
    {
        Vector3 temp = BuzzManager.GetInstance().GetPosition() - gameObject.transform.position;
        temp.y = 0;
        m_Jessie.transform.rotation = Quaternion.LookRotation(temp);

        float x, y, z;
        x = m_Jessie.transform.localEulerAngles.x;
        y = m_Jessie.transform.localEulerAngles.y;
        z = m_Jessie.transform.localEulerAngles.z;
        // Snaps each Euler angle to the nearest multiple of 90. Example: 130/90 ≈ 1.44 rounds to
        // 1, giving 90, while 140 gives 180; an exact .5 rounds to even.
        x = Mathf.RoundToInt(x / 90) * 90;
        y = Mathf.RoundToInt(y / 90) * 90;
        z = Mathf.RoundToInt(z / 90) * 90;
        m_Jessie.transform.localEulerAngles = new Vector3(x, y, z);
    }

    /// <summary>
    /// Rights a lying or upside-down model with fixed quarter or half turns, then turns it about
    /// its up axis by a multiple of 90° relative to the camera.
    /// </summary>
    void SetJessieRotation()
    {
        // between standing or lying
        Vector3 up = m_Jessie.transform.rotation * Vector3.up;
        // it's not standing
        if (Mathf.Abs(up.y) < Mathf.Abs(up.z) || Mathf.Abs(up.y) < Mathf.Abs(up.x))
        {
            // it is lying
            m_Jessie.transform.rotation = m_Jessie.transform.rotation * Quaternion.AngleAxis(90, Vector3.forward);
            m_Jessie.transform.rotation = m_Jessie.transform.rotation * Quaternion.AngleAxis(90, Vector3.left);
        }

        // if the jessie is upsidedown
        if (up.y < 0)
        {
            m_Jessie.transform.rotation = m_Jessie.transform.rotation * Quaternion.AngleAxis(180, Vector3.left);
        }

        float subAngle = 180 - (Camera.main.transform.eulerAngles.y - m_Jessie.transform.eulerAngles.y);
        // Adding ±45 before the truncating int cast rounds to the nearest 90. Example: camera 30,
        // model 0 gives subAngle 150, and (195/90 → 2) gives 180; subAngle -100 gives (-145/90 →
        // -1), which is -90.
        int rotAngle = 90 * (int)((subAngle + (subAngle > 0 ? 45 : -45)) / 90);
        m_Jessie.transform.localRotation = m_Jessie.transform.localRotation * Quaternion.AngleAxis(rotAngle, Vector3.up);
    }
}
