/*
 * Drives the in-game ball counter: a column of ball icons on background slots, with the next ball
 * shown large at the bottom. Init builds one background slot and one Ammo icon per ball of the
 * loaded level, then lays out the slots. The list order matters: the last entry of m_BallList is
 * always the current ball and sits on background slot 0. AddNewBall, RemoveBall, BackToPool and
 * ShootTheBall only set timers and snapshot start positions; the per-frame Update plays the shift,
 * select and pop-in animations from those timers. When the counter is empty and the scene has
 * settled, Update reports a level fail once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GUI_BallCounter : MonoBehaviour
{
    /// <summary>
    /// Wraps one ball icon. m_Pos is the resting spot taken from its background slot, and
    /// m_BeforePos is the start point for the current animation.
    /// </summary>
    private class Ammo
    {
        public int m_Id;
        /// <summary>
        /// While true, SetHomePos stores the target without moving the icon, so an animation that
        /// is still running is not overwritten.
        /// </summary>
        public bool m_IsMoving;
        private InfoManager.BallType m_Type;
        private GameObject m_GuiBall;
        private Vector3 m_BeforePos;
        private Vector3 m_Pos;
		private float m_PopupBeginTime;
        public int m_CartridgeIndex = -1;
		public GameObject m_RewardScore;

        public Ammo(int id, GameObject _ball, InfoManager.BallType _type, int _cIndex)
        {
            m_Id = id;
            m_GuiBall = _ball;
            m_Type = _type;
			
			m_Pos = Vector3.zero;
			m_BeforePos = Vector3.up * Time.time;
			
			m_IsMoving = false;
			m_CartridgeIndex = _cIndex;
        }
		
		public void SetHomePos(Vector3 pos)
        {
			m_Pos.x = pos.x;
			m_Pos.y = pos.y;
			// The z offset of -0.02 puts the icon slightly apart from its background slot in
			// depth.
			m_Pos.z = pos.z + BALL_TO_BG_OFF_Z;
			
			if(!m_IsMoving)
				m_GuiBall.transform.position = m_Pos;
        }
		
		public void SlerpToHome(float deltaTime)
        {
			// Vector3.Slerp blends direction and length separately, so the icon moves along an arc
			// rather than a straight line. deltaTime is animation progress in 0..1, not frame
			// time.
			m_GuiBall.transform.position = Vector3.Slerp(m_BeforePos, m_Pos, deltaTime);
        }
		
		public void SetToDeafultPos(float scale)
		{
			m_GuiBall.transform.position = m_Pos;
			m_GuiBall.transform.localScale = Vector3.one * scale;
		}
		
		/// <summary>
		/// Must run before a Slerp-based animation starts, so each animation begins from where the
		/// icon is now.
		/// </summary>
		public void SetBeforePosNow()
        {
			m_BeforePos = m_GuiBall.transform.position;
        }
		
		public void SlerpToScale(Vector3 posTo, float deltaTime, float scale)
        {
			m_GuiBall.transform.position = Vector3.Slerp(m_BeforePos, posTo, deltaTime);
			m_GuiBall.transform.localScale = Vector3.one * scale;
        }
		
		public void SetScale(Vector3 scale)
        {
			m_GuiBall.transform.localScale = scale;
        }
		
		public GameObject GetMyObject()
        {
			return m_GuiBall;
        }
		
		public InfoManager.BallType GetBallType()
        {
			return m_Type;
        }
		
		public void Active(bool show)
        {
            m_GuiBall.active = show;
            if (m_RewardScore != null)
                GUI_Effects.ActiveTransform(m_RewardScore.transform, show);
        }

        /// <summary>
        /// Starts the pop-in timer at the current time, so the first scale uses zero elapsed time.
        /// </summary>
        public void Popup(float _ballScale)
        {
            Active(true);
		m_PopupBeginTime = Time.time;
		float popupScale = GUI_Effects.PopupScale(Time.time - m_PopupBeginTime, BUI_BALL_POPUP_TIME);
		m_GuiBall.transform.localScale = Vector3.one * _ballScale * popupScale;
        }

	public void Update(float _ballScale)
    	{
		// A begin time of 0 means no pop-in is running.
		if (m_PopupBeginTime != 0.0f)
		{
			float popup = Time.time - m_PopupBeginTime;
			// Once 0.5 s has passed, the icon settles at its base scale and the timer is cleared.
			if (popup >= BUI_BALL_POPUP_TIME)
			{
				m_GuiBall.transform.localScale = Vector3.one * _ballScale;
				m_PopupBeginTime = 0.0f;
			}
			else
			{
				float popupScale = GUI_Effects.PopupScale(popup, BUI_BALL_POPUP_TIME);
				m_GuiBall.transform.localScale = Vector3.one * _ballScale * popupScale;
			}
		}
	}
	
    }
	
	/// <summary>
	/// Set to true in Init. The public actions below do nothing when it is false.
	/// </summary>
	public bool m_Limited_Balls { get; private set; }
	const float BUI_BALL_POPUP_TIME = 0.50f;
	const float GUI_BALL_POP_DT_AFTER_1 = 0.35f;
    const float GUI_BALL_POP_DT_AFTER_2345 = 0.065f;
	/// <summary>
	/// 0 means the GUI is hidden and Update returns at once. Otherwise it holds the time of the
	/// next pop-in.
	/// </summary>
	float m_PopBallLastTime = -1.0f;
	/// <summary>
	/// Counts down through m_BallList indices while the balls pop in one after another.
	/// </summary>
	int m_PopBallLast = 99;
	bool m_IsFirstBallSound = true;
    const float GUI_BALL_SCALE = 1.2f;
	const float SMALL_BALL_SCALE = 4.1f;
	const float BIG_BALL_SCALE = 7.5f;
	const float CANCEL_BALL_SCALE = 8.0f;
	const float SHIFT_ANIMATION_TIME = 0.15f;
	const float BALL_SELECT_ANIM_TIME = 0.1f;
	/// <summary>
	/// The four animation timers hold an end time, and 0 means idle. Progress is (duration -
	/// remaining) / duration.
	/// </summary>
	float m_ShiftDownAnimationTime;
	float m_ShiftUpAnimationTime;
	float m_BallSelectionAnimationTime;
	float m_BallAddBackAnimationTime;
	float m_LastBallShootedTime;
	float m_LastActivityTime;
	const float BALL_IN_GUI_X = 0.0f;
	const float BALL_IN_GUI_Y = 0.0f;
	const float BALL_IN_CANCEL_X = -22.0f;
	const float BALL_IN_CANCEL_Y = 0.0f;
	const float BALL_TO_BG_OFF_Z = -0.02f;
	GameObject m_WarningGlow;
	int m_AllUsableBalls;
	/// <summary>
	/// Balls still available. It is decremented when a ball is shot, and AddNewBall stops at
	/// m_AllUsableBalls.
	/// </summary>
	int m_ActiveBallsCnt; 
	bool m_UseCancelPos = false;
    bool m_IsClassInited = false;
	List<Ammo> m_BallList;
	List<GameObject> m_BallBgList;
	/// <summary>
	/// Resting position of the large slot, bg 0. It is recorded during layout and used as the
	/// target of the select animation.
	/// </summary>
	Vector3 m_GUI_Selected_Ball_pos;

	bool m_BallInHand = false;
	bool m_GameEndNotify = false;

	static int m_IdCounter = 0;
	static GUI_BallCounter m_Singleton;

	/// <summary>
	/// Creates a GameObject holding this component on first use. Init still has to be called
	/// separately.
	/// </summary>
	public static GUI_BallCounter GetInstance()
	{
		if (m_Singleton == null)
		{
			m_Singleton = new GameObject("#GUI_BallCounterObject").AddComponent<GUI_BallCounter>();
		}
		return m_Singleton;
	}

	void Start()
	{

	}
	
	public void Init()
	{
		m_Limited_Balls = true;
		m_UseCancelPos = false;
		m_ShiftDownAnimationTime = 0.0f;
		m_ShiftUpAnimationTime = 0.0f;
		m_BallSelectionAnimationTime = 0.0f;
		m_BallAddBackAnimationTime = 0.0f;
		m_LastActivityTime = 0.0f;
		if(m_Limited_Balls)
		{
            m_WarningGlow = (GameObject)Instantiate(Resources.Load("Prefabs/Game_Logic/GUI/_GUI_INGAME/gui_fingerdotcancel", typeof(GameObject)));
            m_WarningGlow.active = false;
            m_WarningGlow.transform.parent = transform;

			// Ball types are read by index. The loop below adds index n-1 first and index 0 last,
			// so level ball 0 ends up at the end of the list as the first ball to shoot.
			int ballsInLevel = InfoManager.GetInstance().GetBallCount(Application.loadedLevelName, 1);
			m_AllUsableBalls = 0;
			m_BallList = new List<Ammo>();
			m_BallList.Clear();
			m_BallBgList = new List<GameObject>();
			m_BallBgList.Clear();
            if (ballsInLevel > 0)
			{
				m_AllUsableBalls = ballsInLevel;
                for (int i = 0; i < m_AllUsableBalls; i++)
				{
					GameObject ballBg = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Game_Logic/GUI/_GUI_INGAME/ball_background", typeof(GameObject)));
					ballBg.transform.parent = transform;
					// Names count down, so list index 0 gets "bg" followed by n-1.
					ballBg.name = "bg" + System.Convert.ToString(m_AllUsableBalls - i - 1);
					m_BallBgList.Add(ballBg);
				}
                for (int i = ballsInLevel; i > 0; i--)
					AddNewBall(InfoManager.GetInstance().GetBallType(Application.loadedLevelName, i - 1), false, Vector3.zero);
                CallculateBallsBgPos();

                int _curBall = m_BallList.Count - 1;
                // The current ball starts at full size on the large slot. The other balls keep the
                // small scale set in AddNewBall until the layout in Update places them.
                m_BallList[_curBall].SetToDeafultPos(BIG_BALL_SCALE);
			}

			m_BallInHand = false;
		}
        m_IsClassInited = true;
        // The counter starts hidden. ShowGui(true) later starts the pop-in sequence.
        ShowGui(false);
	}

	/// <summary>
	/// Returns false when every slot is taken or the type has no icon. When recallculatePositions
	/// is set, all icons start from where they are now and the shift-up animation moves the new
	/// ball into the large slot.
	/// </summary>
	public bool AddNewBall(InfoManager.BallType _type, bool recallculatePositions, Vector3 toPos, int _cIndex = -1)
	{
		if(m_ActiveBallsCnt >= m_AllUsableBalls)
			return false;

        GameObject _guiBall = GetBallIcon(_type);
        if (_guiBall == null)
            return false;

		_guiBall.name = "gui_ball_" + System.Convert.ToString(m_IdCounter);
        _guiBall.active = true;
		_guiBall.transform.localScale = Vector3.one * SMALL_BALL_SCALE;
        _guiBall.transform.parent = transform;
		_guiBall.transform.position = toPos;				
		m_BallList.Add(new Ammo(m_IdCounter, _guiBall, _type, _cIndex));
		
		m_ActiveBallsCnt++;
		m_IdCounter++;

		if (recallculatePositions)
		{
			for(int _curb = 0; _curb < m_BallList.Count; _curb++)
			{
				m_BallList[_curb].SetBeforePosNow();
				m_BallList[_curb].m_IsMoving = true;
			}

			m_BallInHand = false;
			m_ShiftUpAnimationTime = Time.time + SHIFT_ANIMATION_TIME;
			m_ShiftDownAnimationTime = 0.0f;
			m_BallAddBackAnimationTime = 0.0f;
			m_BallSelectionAnimationTime = 0.0f;
		}

		// The added ball is also registered with the BallManager.
		BallManager.GetInstance().AddBall(_type, true);
		return true;
	}

	void CallculateBallsBgPos()
	{
		// This guard also ensures m_BallBgList has entries before index 0 is read.
		if ((m_ActiveBallsCnt <= 0) || (m_AllUsableBalls <= 0))
			return;
		
		for (int _curBg = m_BallBgList.Count - 1; _curBg >= 0; _curBg--)
		{
			m_BallBgList[_curBg].transform.localScale = Vector3.one * SMALL_BALL_SCALE;
		}
		
		// The height is measured after all slots are set to the small scale, so it is the height
		// of one small slot.
		float sizeBgY = m_BallBgList[0].renderer.bounds.extents.y * 2.0f;
        Vector3 _bgPos;
		int _yOffset = 0;
		// Small slots from the highest index down to 1 are stacked downward from 80% of screen
		// height at 96% of screen width, one slot height apart. Their z rises by 0.01 per index.
		for (int _curBg = m_BallBgList.Count - 1; _curBg > 0; _curBg--)
		{  
            _bgPos = GetPos2D(InfoManager.GetInstance().GetScreenWidth() * 0.96f, InfoManager.GetInstance().GetScreenHeight() * 0.8f);
            _bgPos.z = _curBg * 0.01f;
			_bgPos.y =  _bgPos.y - _yOffset * sizeBgY;
			m_BallBgList[_curBg].transform.position = _bgPos;
			_yOffset++;
		}

		_bgPos = GetPos2D(InfoManager.GetInstance().GetScreenWidth() * 0.94f, InfoManager.GetInstance().GetScreenHeight() * 0.8f);
        _bgPos.z = 0.0f;
        _bgPos.y = _bgPos.y - (_yOffset - 1) * sizeBgY;
        // Slot 0 goes below the lowest small slot, leaving half a small slot plus half a large
        // one. For example, with 5 slots the four small ones use offsets 0 to 3, and slot 0 sits
        // at top - 3h - (0.5h + 0.5h * 7.5 / 4.1).
        _bgPos.y = _bgPos.y - (sizeBgY * 0.5f + sizeBgY * BIG_BALL_SCALE * 0.5f / SMALL_BALL_SCALE);
		m_BallBgList[0].transform.position = _bgPos;
		m_BallBgList[0].transform.localScale = Vector3.one * BIG_BALL_SCALE;
        m_GUI_Selected_Ball_pos = m_BallBgList[0].transform.position;

	}

    public Vector3 GetLowerBallPos()
    {
        return m_GUI_Selected_Ball_pos;
    }
	void Update()
	{   
		// The GUI is hidden, so no animation or fail check runs.
		if (m_PopBallLastTime == 0.0f)								
			return;

        // Pop-in step. Starting from the list count set by ShowGui, each due step pops the next
        // lower index. The current ball pops first at large scale and gets the first-ball sound.
        if (m_PopBallLast > 0 && m_PopBallLastTime < Time.time)
        {
            m_PopBallLast--;
            float _ballScale = m_PopBallLast != m_BallList.Count - 1 ? SMALL_BALL_SCALE : BIG_BALL_SCALE;
            m_BallList[m_PopBallLast].Popup(_ballScale);
			if(m_IsFirstBallSound)
			{
				SfxManager.GetInstance().Play(SfxManager.Sounds.TS_FirstBall_1a, 1.0f, 0.8f);
				m_IsFirstBallSound = false;
			}else
			{
				SfxManager.GetInstance().Play(SfxManager.Sounds.TS_SmallBall_1a, 1.0f, 0.8f);
			}
            if (m_PopBallLast < 0)
                m_PopBallLastTime = -1.0f;
            else
                m_PopBallLastTime = Time.time + (m_PopBallLast != m_BallList.Count - 1 ? GUI_BALL_POP_DT_AFTER_2345 : GUI_BALL_POP_DT_AFTER_1);
        }
		

		if (!m_GameEndNotify && (m_AllUsableBalls > 0) && (m_ActiveBallsCnt > 0))
		{
			if(m_ActiveBallsCnt == 1) // pulse the last ball
			{
				// The last ball pulses between scale 7.25 and 8.25, and its slot pulses with it.
				Vector3 newScale = Vector3.one * (Mathf.Sin(Time.time * 10.0f) * 0.5f + BIG_BALL_SCALE + 0.25f);
				m_BallList[0].SetScale(newScale);
				m_BallBgList[0].transform.localScale = newScale;				
				
				
				m_WarningGlow.active = true;
                // The warning glow is pushed 0.1 along the GUI camera's forward axis from slot 0.
                m_WarningGlow.transform.position = m_BallBgList[0].transform.position + ActionGUIManager.GetInstance().camera.transform.forward * 0.1f;
				m_WarningGlow.transform.localScale = Vector3.one * (Mathf.Sin(Time.time * 10.0f) * 10.0f + BIG_BALL_SCALE);
			
			}
			
			for (int _bg = 0; _bg < m_BallBgList.Count; _bg++)
				FloatingEffect(m_BallBgList[_bg], _bg, BALL_SELECT_ANIM_TIME);

			// Animations run before home positions are refreshed. Icons they mark as moving ignore
			// the SetHomePos snap below.
			ShiftDownAnimation();
			ShiftUpAnimation();
			SelectBallAnimation();
			AddBackBallAnimation();
			
			int _bgCnt = 0;
			// The list is walked from the end, so the current ball goes to slot 0 and earlier
			// balls go to slots 1, 2 and so on.
			for (int _curBall = m_BallList.Count - 1; _curBall >= 0; _curBall--)
            {
				m_BallList[_curBall].SetHomePos(m_BallBgList[_bgCnt].transform.position);
				_bgCnt++;
            }
		}
		else if(m_GameEndNotify && (m_AllUsableBalls > 0) && (m_ActiveBallsCnt > 0))
		{
			// After the game ends, only the shot's shift-down animation finishes. Select,
			// add-back, floating and pulse stop.
			ShiftDownAnimation();
			int _bgCnt = 0;
			for (int _curBall = m_BallList.Count - 1; _curBall >= 0; _curBall--)
            {
				m_BallList[_curBall].SetHomePos(m_BallBgList[_bgCnt].transform.position);
				_bgCnt++;
            }
		}

		// An empty counter checks the fail conditions every frame.
		if(m_ActiveBallsCnt <= 0)
		{   
			m_WarningGlow.active = false;
			NoBallInScene();
		}
		else
		{
            int _curBall = m_BallList.Count - 1;
            // Pop-in scaling is applied only when more than one ball remains. A single ball is
            // scaled by the pulse instead.
            if (_curBall > 0)
            {
                for (int i = 0; i < _curBall; i++)
                    m_BallList[i].Update(SMALL_BALL_SCALE);
                m_BallList[_curBall].Update(BIG_BALL_SCALE);
            }
		}
	}

	/// <summary>
	/// Returns true and does nothing unless balls are limited, configured and using the cancel
	/// position. Otherwise it takes the current ball into hand and starts the select animation. It
	/// returns false once the game has ended or no balls are left.
	/// </summary>
	public bool RemoveBall()
	{
		if ((m_AllUsableBalls == 0) || !m_Limited_Balls || !m_UseCancelPos)
            return true;

		if (m_GameEndNotify || (m_ActiveBallsCnt <= 0))
            return false;

        m_BallInHand = true;
		m_BallSelectionAnimationTime = Time.time + BALL_SELECT_ANIM_TIME;
        m_BallAddBackAnimationTime = 0.0f;
			
		for (int _curb = 0; _curb < m_BallList.Count; _curb++)
		{
			m_BallList[_curb].SetBeforePosNow();
		}
        return true;
	}

	/// <summary>
	/// Moves the current ball toward the selected position while growing it from 7.5 to 8.0. For
	/// example, with 0.04 s remaining the progress is 0.6 and the scale 7.8. When the timer
	/// expires, the ball is placed at scale 8.0.
	/// </summary>
	bool SelectBallAnimation()
	{
		if (m_BallSelectionAnimationTime == 0.0f)
			return false;

		int _curBall = m_BallList.Count - 1;
		float shift = m_BallSelectionAnimationTime - Time.time;
		if (shift <= 0.0f)
		{   
			m_BallSelectionAnimationTime = 0.0f;
			m_BallList[_curBall].SlerpToScale(m_GUI_Selected_Ball_pos, 1.0f, CANCEL_BALL_SCALE);

			return true;
		}

		shift = (BALL_SELECT_ANIM_TIME - shift) / BALL_SELECT_ANIM_TIME;
		if (shift < 0.0f)
			shift = 0.0f;
		
		m_BallList[_curBall].SlerpToScale(m_GUI_Selected_Ball_pos, shift, BIG_BALL_SCALE + 0.5f * shift);
		// Marks the ball as moving so the SetHomePos call in Update does not snap it back to its
		// slot.
		m_BallList[_curBall].m_IsMoving = true;
		
		return true;
	}

	/// <summary>
	/// Only acts while a ball is in hand. It cancels the select animation and starts the return.
	/// </summary>
	public void BackToPool()
	{
		if (!m_BallInHand || (m_AllUsableBalls == 0) || !m_Limited_Balls || m_GameEndNotify || (m_ActiveBallsCnt <= 0))
			return;

		m_BallInHand = false;
		m_BallAddBackAnimationTime = Time.time + BALL_SELECT_ANIM_TIME;
		m_BallSelectionAnimationTime = 0.0f;

		for (int _curb = 0; _curb < m_BallList.Count; _curb++)
		{
			m_BallList[_curb].SetBeforePosNow();
		}
	}

	/// <summary>
	/// Reverses the select animation: the ball goes back to slot 0 while shrinking from 8.0 to 7.5,
	/// then snaps to its resting spot and clears the moving flag.
	/// </summary>
	bool AddBackBallAnimation()
	{
		if (m_BallAddBackAnimationTime == 0.0f)
			return false;

		int _curBall = m_BallList.Count - 1;
		float shift = m_BallAddBackAnimationTime - Time.time;
		if (shift <= 0.0f)
		{   
			m_BallAddBackAnimationTime = 0.0f;
            m_BallList[_curBall].SetToDeafultPos(BIG_BALL_SCALE);
			m_BallList[_curBall].m_IsMoving = false;

			return true;
		}

		shift = (BALL_SELECT_ANIM_TIME - shift) / BALL_SELECT_ANIM_TIME;
		m_BallList[_curBall].SlerpToScale(m_BallBgList[0].transform.position, shift, BIG_BALL_SCALE + 0.5f * (1.0f - shift));
		return true;
	}

	public void ShootTheBall()
	{
		// When the cancel position is in use, a ball can only be shot while in hand.
		if ((m_AllUsableBalls == 0) || m_GameEndNotify || !m_Limited_Balls || ((!m_BallInHand && m_UseCancelPos) || (m_ActiveBallsCnt <= 0)))
			return;

		int _curBall = m_BallList.Count - 1;
		m_ActiveBallsCnt--;

		// Shooting the last ball disables buzz control, records the shot time used by
		// NoBallInScene, and stops random alien voices.
		if(m_ActiveBallsCnt == 0)
		{
			TouchManager.GetInstance().m_IngameTouch.EnabeBuzzControll(false);
			m_LastBallShootedTime = Time.time;
			AlienManager.GetInstance().m_CancelAnyNextRandomIngameVoices = true;
		}
		
		if (m_ActiveBallsCnt < 0)
		{
			m_ActiveBallsCnt = 0;
			Debug.Log(" YOU CAN NOT TAKE NEXT BALL ! ");
			return;
		}

		// The shot ball is the last list entry. Hiding it also hides any reward text attached to
		// it.
		m_BallList[_curBall].Active(false);
		m_BallList.RemoveAt(_curBall);
		InfoManager.GetInstance().AddAchievementValue(Achievments.bigEvent.ENDURANCE_BALL, 0.25f, false);

		for (int _curb = 0; _curb < m_BallList.Count; _curb++)
		{
			m_BallList[_curb].SetBeforePosNow();
			m_BallList[_curb].m_IsMoving = true;
		}

		m_BallInHand = false;
		m_ShiftDownAnimationTime = Time.time + SHIFT_ANIMATION_TIME;
		m_ShiftUpAnimationTime = 0.0f;
		m_BallAddBackAnimationTime = 0.0f;
		m_BallSelectionAnimationTime = 0.0f;

	}

	/// <summary>
	/// After a shot, the remaining balls move one slot down. The new current ball moves to slot 0
	/// while growing from 4.1 to 7.5 (4.1 + 3.4 × progress). When the timer expires, every icon
	/// snaps home, and the last-ball sound plays if exactly one ball remains.
	/// </summary>
	bool ShiftDownAnimation()
	{
		if (m_ShiftDownAnimationTime == 0.0f)
			return false;

		float shift = m_ShiftDownAnimationTime - Time.time;
		int _curBall = m_BallList.Count - 1;
		if (shift <= 0.0f)
		{   
			m_ShiftDownAnimationTime = 0.0f;
			for (int i = 0; i < m_BallList.Count; i++)
				m_BallList[i].m_IsMoving = false;
			m_BallList[_curBall].SetToDeafultPos(BIG_BALL_SCALE);

            if (m_ActiveBallsCnt == 1)
			{
				SfxManager.GetInstance().Play(SfxManager.Sounds.TS_LastBall_1a, 1.0f, 0.8f);
			} 
			return true;
		}

		shift = (SHIFT_ANIMATION_TIME - shift) / SHIFT_ANIMATION_TIME;
	
		for (int i = 0; i < m_BallList.Count - 1; i++)
			m_BallList[i].SlerpToHome(shift);
		
		m_BallList[_curBall].SlerpToScale(m_BallBgList[0].transform.position, shift, SMALL_BALL_SCALE + 3.4f * shift);
		return true;
	}

	/// <summary>
	/// After AddNewBall, the new ball moves to slot 0 while growing from 1.2 to 7.5. The previous
	/// current ball moves to slot 1 while shrinking from 7.5 to 4.1. When the timer expires, the
	/// slot matching the new list count is shown.
	/// </summary>
	bool ShiftUpAnimation()
	{
		if (m_ShiftUpAnimationTime == 0.0f)
			return false;

		float shift = m_ShiftUpAnimationTime - Time.time;
		int _curBall = m_BallList.Count - 1;
		if (shift <= 0.0f)
		{
			for (int i = 0; i < m_BallList.Count; i++)
				m_BallList[i].m_IsMoving = false;
			
			m_BallList[_curBall].SetToDeafultPos(BIG_BALL_SCALE);
			if (_curBall > 0)
				m_BallList[_curBall - 1].SetToDeafultPos(SMALL_BALL_SCALE);

			m_BallBgList[m_BallList.Count - 1].active = true;
			m_ShiftUpAnimationTime = 0.0f;

			return true;
		}
		
		shift = (SHIFT_ANIMATION_TIME - shift) / SHIFT_ANIMATION_TIME;
		for (int _i = 0; _i < m_BallList.Count - 1; _i++)
			m_BallList[_i].SlerpToHome(shift);
		
		m_BallList[_curBall].SlerpToScale(m_BallBgList[0].transform.position, shift, GUI_BALL_SCALE + 6.3f * shift);

		if (_curBall > 0)
			m_BallList[_curBall - 1].SlerpToScale(m_BallBgList[1].transform.position, shift, SMALL_BALL_SCALE + 3.4f * (1.0f - shift));

		return true;
	}

	/// <summary>
	/// Fails the level only once all of these hold: no balls left, no activity for more than 3 s,
	/// at least 4.01 s since the last shot if balls are still in the scene, and a static alien
	/// scene. m_GameEndNotify makes it fire only once.
	/// </summary>
	public void NoBallInScene()
	{
		if (m_GameEndNotify || (m_AllUsableBalls <= 0) || (m_ActiveBallsCnt > 0) || (m_LastActivityTime + 3.0f >= Time.time))
			return;

		if ((BallManager.GetInstance().BallsInScene() > 0) && (m_LastBallShootedTime + 4.01f >= Time.time))
			return;

		if (!AlienManager.GetInstance().IsStaticScene())
			return;

		m_GameEndNotify = true;

		// All balls used
	    AlienManager.GetInstance().LevelFail();
	}
	
	public void GameEndAnWin()
	{
		m_GameEndNotify = true;
	}

	public void IngameActivity(float _deltaTime = 0.0f)
	{
		// A positive delta pushes the activity time ahead, which delays the fail check by 3 s plus
		// the delta.
		m_LastActivityTime = Time.time + _deltaTime;
	}

	public int GetActiveBallCount()
	{
		return m_ActiveBallsCnt;
	}

  	void FloatingEffect(GameObject which, int i, float magnitude = 0.1f)
	{
        // Only visible objects float. Each index gets its own phase (1.3 per index) and one of
        // three speeds (3.0, 2.75 or 2.5). The offset scales with Time.deltaTime × 30, so at 30
        // fps each frame moves at most 0.02 × magnitude.
        if (which.active == true)
		{
			Vector3 pos = which.transform.position;
			pos.y += Mathf.Sin((Time.time + i * 1.3f) * (3.0f - (i % 3) * 0.25f)) * 0.02f * magnitude * Time.deltaTime * 30.0f;
			which.transform.position = pos;
		} 
	}

	Vector3 GetPos2D(float x, float y)
	{
		// Converts a screen pixel position into the world space of the orthographic GUI camera.
		return InfoManager.GetInstance().GetOrthoCam().ScreenToWorldPoint(new Vector3(x, y, 0.0f));
	}

	public void HideAllBalls()
	{
		for(int _curBall = 0; _curBall < m_BallList.Count; _curBall++)
		{
			m_BallList[_curBall].Active(false);
		}
		m_WarningGlow.active = false;

		for(int _curBg = 0; _curBg < m_BallBgList.Count; _curBg++)
		{
			m_BallBgList[_curBg].active = false;
		}
		// Sets the end flag, which stops further actions and the fail check.
		m_GameEndNotify = true;
	}

    public void ShowGui(bool _show)
	{
        // Before Init the lists do not exist, so the call is ignored.
        if (!m_IsClassInited)
            return;

        for (int _curBg = 0; _curBg < m_BallBgList.Count; _curBg++)
        {
            m_BallBgList[_curBg].active = _show;
        }

        if (!_show)
        {
			m_WarningGlow.active = _show;
			for(int _curBall = 0; _curBall < m_BallList.Count; _curBall++)
				m_BallList[_curBall].Active(_show);
			// Stops the pop-in sequence and freezes Update.
			m_PopBallLastTime = 0.0f;
		}
		else
		{
			m_PopBallLastTime = Time.time;
			// Restarts the pop-in sequence from the top of the list.
			m_PopBallLast = m_BallList.Count;
		}
	}
	
	public InfoManager.BallType GetNextBallType()
    {
        if (m_ActiveBallsCnt <= 0 || m_ActiveBallsCnt > m_AllUsableBalls || m_AllUsableBalls == 0 || m_BallList == null || m_BallList.Count == 0)
		{
			Debug.Log(" RETURN INVALID BALL TYPE! balls = " + m_ActiveBallsCnt + " / " + m_AllUsableBalls + "; At:" + Time.time);
			return InfoManager.BallType.TYPE_Invalid;
        }
		
	    // The next ball to shoot is the last list entry.
	    return m_BallList[m_BallList.Count - 1].GetBallType();
	}

    public void UpdateGuiPos()
    {
        if(m_BallBgList == null)
        {
            Debug.Log("Balls not initialized yet. At: " + Time.time);
            return;
        }
        CallculateBallsBgPos();
    }

	/// <summary>
	/// Attaches a "+" score text to each remaining ball. It sits 0.8 to the left of the current
	/// ball and 0.5 to the left of the others. Unless rewards go to the next screen, the texts
	/// appear one by one from the current ball, 0.4 apart, then bounce and fly to the in-game
	/// score.
	/// </summary>
	public float PopupScoreForRestBalls()
	{
		for (int _curBall = 0; _curBall < m_BallList.Count; _curBall++)
		{
            var _gobj = TextManager.GetInstance().GetWord("+" + ScoreManager.BALLS_COST, TextManager.TextSkin.F_White, TextManager.Align.ARight, null, 1.0f);
		    m_BallList[_curBall].m_RewardScore = _gobj;
			_gobj.transform.position = m_BallList[_curBall].GetMyObject().transform.position + Vector3.left * (_curBall != m_BallList.Count - 1 ? 0.5f : 0.8f);
			_gobj.transform.localScale = Vector3.one * 3.0f;

            if (!ScoreManager.GetInstance().IsRewardGoToNextScreen())
			{
                GUI_Effects.ActiveTransform(_gobj.transform, false);
                _gobj.active = true;
                GUI_Effects.AddDelayedAppear(_gobj.transform, (m_BallList.Count - _curBall - 1) * 0.4f);
                GUI_Effects.AddPoingEfect(_gobj.transform, 3.0f, 0.8f);
                GUI_Effects.AddDelay(_gobj.transform, 0.5f);
                GUI_Effects.AddFlyAwayEfect(_gobj.transform, ScoreManager.GetInstance().GetGuiIngameScorePos(), Vector3.one * 0.01f, 0.4f);
                GUI_Effects.AddFlyHideEfect(_gobj.transform, 0.0f);

                GUI_Effects.AddDelayedAppear(m_BallList[_curBall].GetMyObject().transform, (m_BallList.Count - _curBall - 1) * 0.4f);
                GUI_Effects.AddPoingEfect(m_BallList[_curBall].GetMyObject().transform, _curBall != m_BallList.Count - 1 ? SMALL_BALL_SCALE : BIG_BALL_SCALE, 1.0f);
            }
		}
		
		m_WarningGlow.active = false;
		GameEndAnWin();
		// The result grows with the ball count: 3 balls give (3 + 1) × 0.9 = 3.6.
		return (m_BallList.Count + 1) * 0.9f;
	}
    
    /// <summary>
    /// Creates a new icon instance from the prefab matching the ball type. It returns null for the
    /// invalid type and for any type not listed, and AddNewBall then refuses that ball.
    /// </summary>
    public GameObject GetBallIcon(InfoManager.BallType _type)
    {
        GameObject go = null;
        switch (_type)
        {
            case InfoManager.BallType.TYPE_Invalid: return null;
            case InfoManager.BallType.TYPE_PufferBall: go = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Game_Logic/GUI/_GUI_INGAME/gui_laser", typeof(GameObject))); break;
            case InfoManager.BallType.TYPE_Normal: go = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Game_Logic/GUI/_GUI_INGAME/ball_pixar", typeof(GameObject))); break;
            case InfoManager.BallType.TYPE_AutoBall: go = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Game_Logic/GUI/_GUI_INGAME/ball_blaster", typeof(GameObject))); break;
            case InfoManager.BallType.TYPE_BombBall: go = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Game_Logic/GUI/_GUI_INGAME/ball_bomb", typeof(GameObject))); break;
            case InfoManager.BallType.TYPE_BombCluster: go = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Game_Logic/GUI/_GUI_INGAME/ball_bombRed", typeof(GameObject))); break;
            case InfoManager.BallType.TYPE_ImpactBall: go = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Game_Logic/GUI/_GUI_INGAME/gui_singlebomb", typeof(GameObject))); break;
        }
        return go;
    }
}
