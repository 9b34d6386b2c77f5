/*
 * Queues timed visual effects on one transform and plays them in order, one per frame step. The
 * static Add methods get or attach this component on the target, then call the matching instance
 * method. That method stores the effect's data, appends a Task, and clears m_End so Update starts
 * ticking. Update runs only the head of m_TaskList; when it reports done, the head is dropped and
 * InitNextTask restarts the next task's clock. Only DELAY keeps a list of its own data; every
 * other kind has one shared data field, so the latest Add of that kind sets what it will use.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUI_Effects : MonoBehaviour 
{
	/// <summary>
	/// Wait state for showing the object again: it finishes once m_TargetDeltaTime seconds have
	/// passed since m_TaskBeginTime.
	/// </summary>
	private struct DelayedAppear
	{
		public float m_TaskBeginTime;
		public float m_TargetDeltaTime;
			
		public DelayedAppear(float _deltaTime)
		{
			m_TaskBeginTime = Time.time;
			m_TargetDeltaTime = _deltaTime;
		}
	}
	
	/// <summary>
	/// Scale oscillation data: the scale settles at m_FinalScale after m_ProcessTime seconds.
	/// </summary>
	private struct PoingEfect
	{
		public float m_AnimationBeginTime;
		public float m_FinalScale;
		public float m_ProcessTime;
		
		public PoingEfect(float _finalScale, float _timeSec = 1f)
		{
			m_AnimationBeginTime = Time.time;
			m_FinalScale = _finalScale;
			m_ProcessTime = _timeSec;
		}
	}
	
	/// <summary>
	/// Start and end pose for a move along an arc that also blends the scale.
	/// </summary>
	private struct FlyAwayEfect
	{
		public Vector3 m_BeginPos;
		public Vector3 m_FinalPos;
		
		public Vector3 m_BeginScale;
		public Vector3 m_FinalScale;
		
		public float m_ProcessTime;
		public float m_TaskBeginTime;
		
		public FlyAwayEfect(Vector3 _beginPos, Vector3 _finalPos, Vector3 _beginScale, Vector3 _finalScale, float _timeSec = 1f)
		{
			m_BeginPos = _beginPos;
			m_FinalPos = _finalPos;
			m_BeginScale = _beginScale;
			m_FinalScale = _finalScale;
			m_ProcessTime = _timeSec;
			m_TaskBeginTime = Time.time;
		}
	}
	
	/// <summary>
	/// Timer shared by HIDE (one field) and DELAY (a list); it expires after m_DelayTime seconds
	/// from m_BeginTime.
	/// </summary>
	private struct Delay
	{
		public float m_BeginTime;
		public float m_DelayTime;	
		
		public Delay(float _delay)
		{
			m_BeginTime = Time.time;
			m_DelayTime = _delay;
		}
	}
	
	public enum Task
	{
		DELAYED_APPEAR = 0,
		POING_EFECT = 1,
		FLY_AWAY = 2,
		HIDE = 3,
		DELAY = 4,
	}
	
	private bool m_IsInit = false;
	private bool m_End = false; // False is on task
	private List<Task> m_TaskList;
	private PoingEfect m_Poing;
	private DelayedAppear m_DelayedApp;
	private FlyAwayEfect m_FlyAway;
	private Transform m_ThisTransform;
	private Delay m_DelayedHide;
	/// <summary>
	/// DELAY entries are used in the same order as the DELAY tasks in m_TaskList, and UpdateDelay
	/// removes the head when one expires.
	/// </summary>
	private List<Delay> m_DelayList;
	
	void Start ()
	{
		Init();
	}
	
	/// <summary>
	/// The m_IsInit guard matters because PointerIfExist calls Init right after AddComponent, and
	/// Start runs later; without it Start would replace the task list and lose any tasks queued in
	/// that frame. m_End starts true so the component stays idle until a task is added.
	/// </summary>
	public void Init()
	{
		if(!m_IsInit)
		{
			m_End = true;
			m_TaskList = new List<Task>();
			m_IsInit = true;
		}
	}
	
	void Update () 
	{
		if(m_End)
		{
			return;
		}
		bool l_EndTask = false;
	
		switch(m_TaskList[0])
		{
			case Task.DELAYED_APPEAR:
				l_EndTask = UpdateDelayedAppear(m_ThisTransform, m_DelayedApp);
				break;
			case Task.POING_EFECT:
				l_EndTask = UpdatePoingEfect(m_ThisTransform, m_Poing);
				break;
			case Task.FLY_AWAY:
				l_EndTask = UpdateFlyAway(m_ThisTransform, m_FlyAway);
				break;
			case Task.HIDE:
				l_EndTask = UpdateHideEfect(m_ThisTransform, m_DelayedHide);
				break;
			case Task.DELAY:
				l_EndTask = UpdateDelay();
				break;
			default:
				break;
		}

		// A finished task with more behind it hands off to the next one in this same frame; the
		// last finished task parks the component by setting m_End.
		if(l_EndTask && m_TaskList.Count > 1)
		{
			m_TaskList.RemoveAt(0);
			InitNextTask(m_TaskList[0]);
		}
		else if(l_EndTask)
		{
			m_TaskList.RemoveAt(0);
			m_End = true;
		}		
	}
	
	/// <summary>
	/// Each task's data gets its timestamp when its Add call runs, which can be long before it
	/// reaches the head of the queue. This resets the start time so the duration counts from when
	/// the task really begins.
	/// </summary>
	private void InitNextTask(Task _next)
	{
		Delay l_tmpDelay;
		
		switch(_next)
		{
			case Task.DELAYED_APPEAR:
				m_DelayedApp.m_TaskBeginTime = Time.time;
				break;
			case Task.POING_EFECT:
				m_Poing.m_AnimationBeginTime = Time.time;
				break;
			case Task.FLY_AWAY:
				m_FlyAway.m_TaskBeginTime = Time.time;
				// Earlier tasks may have moved or scaled the object, so the fly starts from the
				// current pose and not the one saved at Add time.
				m_FlyAway.m_BeginPos = m_ThisTransform.position;
				m_FlyAway.m_BeginScale = m_ThisTransform.localScale;
				break;
			case Task.HIDE:
				m_DelayedHide.m_BeginTime = Time.time;
				break;
			case Task.DELAY:
				// List<Delay> returns a copy of the struct, so the copy is edited and written
				// back.
				l_tmpDelay = m_DelayList[0];
				l_tmpDelay.m_BeginTime = Time.time;
				m_DelayList[0] = l_tmpDelay;
				break;
			default:
				break;
		}		
	}
	
	/// <summary>
	/// Gets the existing GUI_Effects on the transform, or attaches a new one and initialises it at
	/// once so that its task list exists before the Add call that follows.
	/// </summary>
	private static GUI_Effects PointerIfExist(Transform _transform)
	{
		GUI_Effects l_Efect = _transform.GetComponent<GUI_Effects>();
		
		if(l_Efect == null)
		{
			_transform.gameObject.AddComponent<GUI_Effects>();
			l_Efect = _transform.GetComponent<GUI_Effects>();
			l_Efect.Init();
		}
		
		return l_Efect;
	}
	
	/**
	 * Aparicion retardada del objeto que lo llama 
	 * 
	 * @param _trans El transform del objeto
	 * @param _timeSec tiempo en segundos que tarda en completarse
	 * 
	 **/
	public static void AddDelayedAppear(Transform _trans, float _timeSec)
	{
		GUI_Effects l_Efect = PointerIfExist(_trans);
		l_Efect.nAddDelayedAppear(_trans,_timeSec);
	}
	
	/**
	 * Aparicion retardada del objeto que lo llama 
	 * 
	 * @param _trans El transform del objeto
	 * @param _timeSec tiempo en segundos que tarda en completarse
	 * 
	 **/
	public void nAddDelayedAppear(Transform _trans, float _timeSec)
	{
		DelayedAppear l_DelApp = new DelayedAppear(_timeSec);
		m_ThisTransform = _trans;
		m_TaskList.Add(Task.DELAYED_APPEAR);
		m_DelayedApp = l_DelApp;
		m_End = false;
	}
	
	/**
	 * @param _data DelayedAppear
	 * 
	 **/
	private bool UpdateDelayedAppear(Transform _trans, DelayedAppear _data)
	{
		// Strict comparison: the object is shown on the first frame after the delay has fully
		// passed.
		if(_data.m_TaskBeginTime + _data.m_TargetDeltaTime < Time.time)
		{
			ActiveTransform(_trans, true);	
			return true;	
		}

		return false;
	}
	
	
	public static void AddPoingEfect(Transform _trans, float _finalScale = 1f, float _timeSec = 1f)
	{
		GUI_Effects l_Efect = PointerIfExist(_trans);
		l_Efect.nAddPoingEfect(_trans, _finalScale, _timeSec);
	}
	
	public void nAddPoingEfect(Transform _trans, float _finalScale = 1f, float _timeSec = 1f)
	{
		PoingEfect l_Poing = new PoingEfect(_finalScale, _timeSec);
		m_ThisTransform = _trans;
		m_TaskList.Add(Task.POING_EFECT);
		m_Poing = l_Poing;
		m_End = false;
	}
	
	private bool UpdatePoingEfect(Transform _trans, PoingEfect _data)
	{
		bool l_End = false;
		
		float dt = Time.time - _data.m_AnimationBeginTime;
		float scale = PopupScale(dt, _data.m_ProcessTime);
	
		// On the last step the wobble term is dropped, so localScale ends at exactly m_FinalScale.
		if(dt >= _data.m_ProcessTime)
		{
			scale = 1f;
			l_End = true;
		}
		
		_trans.localScale = Vector3.one * _data.m_FinalScale * scale;
		
		return l_End;
	}
		
	/// <summary>
	/// Returns a rising base curve plus a sine wobble that fades out. Example with _processTime 1:
	/// at dt 0 it gives 0.0099. At dt 0.25 the base is 1.0099 − 1/26 ≈ 0.971 and the sine term is
	/// −1 × 0.199, giving ≈ 0.772. At dt 1 the base is ≈ 1.0 and sin(6π) is 0, giving ≈ 1.0. The
	/// sine completes three cycles over _processTime.
	/// </summary>
	public static float PopupScale(float _deltaTime, float _processTime)
	{
		float wScaleSlerp = (_deltaTime * 100)/_processTime;
		float efectPersectageComplete =  1.0099f - 1/(wScaleSlerp +1);
		float sinVelocity = (6 * Mathf.PI)/_processTime;
		float sinValue = Mathf.Sin(sinVelocity * _deltaTime);
		// The 0.001 offset keeps the division defined at dt 0.
		float inverseTDelta = (_processTime /(0.001f + _deltaTime)) * 0.05f;
		return (efectPersectageComplete+ (sinValue * inverseTDelta));
	}
	
	public static void AddFlyAwayEfect(Transform _trans, Vector3 _finalPos, Vector3 _finalScale, float _timeSec = 1f)
	{
		GUI_Effects l_Efect = PointerIfExist(_trans);
		l_Efect.nAddFlyAwayEfect(_trans, _finalPos, _finalScale, _timeSec);
	}
	
	public void nAddFlyAwayEfect(Transform _trans, Vector3 _finalPos, Vector3 _finalScale, float _timeSec = 1f)
	{
		FlyAwayEfect l_FlyAway = new FlyAwayEfect(_trans.position, _finalPos, _trans.localScale, _finalScale, _timeSec);
		m_ThisTransform = _trans;
		m_TaskList.Add(Task.FLY_AWAY);
		m_FlyAway = l_FlyAway;
		m_End = false;
	}
	
	private bool UpdateFlyAway(Transform _transform, FlyAwayEfect _data)
	{
		// dt is the fraction of the flight completed: 0 at the start and 1 or more when it is
		// done.
		float dt = (Time.time - _data.m_TaskBeginTime)/_data.m_ProcessTime;
		
		if(dt >= 1f)
		{
			m_ThisTransform.position = _data.m_FinalPos;
			m_ThisTransform.localScale = _data.m_FinalScale;
			// Each completed fly-away adds one to the BALLS counter.
			ScoreManager.GetInstance().AddScore(1, ScoreManager.counter.BALLS);
			return true;
		}
		float x = Slerp(_data.m_BeginPos.x, _data.m_FinalPos.x, dt);
		float y = Slerp(_data.m_BeginPos.y, _data.m_FinalPos.y, dt);
		float z = Slerp(_data.m_BeginPos.z, _data.m_FinalPos.z, dt);
		// Arc height follows sin(dt·π), peaking at mid-flight. For example, with x going from 0 to
		// 10 and dt 0.5, the object is lifted by 1 × 10 × 0.1 = 1 unit above the straight line.
		float yBounce = Mathf.Sin(dt * Mathf.PI) * (Mathf.Abs(_data.m_BeginPos.x - _data.m_FinalPos.x) * 0.1f);
		y += yBounce;
		
		m_ThisTransform.position = new Vector3(x ,y, z);
		m_ThisTransform.localScale = Vector3.Slerp(_data.m_BeginScale, _data.m_FinalScale, dt);
		
		return false;
	}
	
	/// <summary>
	/// Linear blend, for example (2, 6, 0.5) gives 4; _dt is not clamped.
	/// </summary>
	public static float Slerp(float _begin, float _end, float _dt)
	{
		return _begin + ((_end - _begin) * _dt);
	}
	
	public static void AddFlyHideEfect(Transform _trans, float _dleay = 0f)
	{
		GUI_Effects l_Efect = PointerIfExist(_trans);
		l_Efect.nAddFlyHideEfect(_trans, _dleay);
	}
	
	public void nAddFlyHideEfect(Transform _trans, float _dleay = 0f)
	{
		m_DelayedHide = new Delay(_dleay);
		m_ThisTransform = _trans;
		m_TaskList.Add(Task.HIDE);
		m_End = false;
	}
	
	private bool UpdateHideEfect(Transform _transform, Delay _data)
	{
		if(Time.time > _data.m_BeginTime + _data.m_DelayTime)
		{
			ActiveTransform(m_ThisTransform, false);	
			return true;
		}
		return false;
	}
	
	public static void AddDelay(Transform _trans, float _dleay = 0f)
	{
		GUI_Effects l_Efect = PointerIfExist(_trans);
		l_Efect.nAddDelay(_trans, _dleay);
	}
	
	public void nAddDelay(Transform _trans, float _dleay = 0f)
	{
		Delay l_Delay = new Delay(_dleay);
		if(m_DelayList == null)
		{
			m_DelayList = new List<Delay>();
		}
		m_DelayList.Add(l_Delay);
		m_ThisTransform = _trans;
		m_TaskList.Add(Task.DELAY);
		m_End = false;		
	}
	
	private bool UpdateDelay()
	{
		Delay l_tmp = m_DelayList[0];
		if(Time.time > l_tmp.m_BeginTime + l_tmp.m_DelayTime)
		{
			// Removing the head here keeps m_DelayList aligned with the next DELAY task.
			m_DelayList.RemoveAt(0);
			return true;
		}
		return false;
	}
	
	/**
	 * Rutina que muestra u oculta el objeto y sus hijos.
	 * 
	 * @param _tra objeto transform a mostrar u ocultar
	 * @param _show show true, hide false
	 * 
	 **/
	public static void ActiveTransform(Transform _tra, bool _show)
	{
		for(int i = 0; i< _tra.childCount; i++)
		{
			ActiveTransform(_tra.GetChild(i), _show);
		}
		
		_tra.gameObject.active =_show;
	}

}
