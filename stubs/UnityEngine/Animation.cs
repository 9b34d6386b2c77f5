// Unity engine stand-in (not Unity): animation - Animation, AnimationState, AnimationClip, AnimationEvent.
// Nothing is posed: a playing state only keeps its time. It advances by deltaTime * speed each frame (after the
// scripts' Update); a Once/Clamp/Default state stops when its time reaches its length (a blank clip, of length 0,
// at the next frame) and is rewound; Loop, PingPong and ClampForever play until stopped. Clip events are sent
// as messages to the object when the state's time passes their time (each loop too). Cross-fades only move
// weights: a faded-out state plays on until its weight is 0. Queued states start when all others have stopped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public sealed class AnimationEvent
	{
		public string functionName = "";
		public float time;
		public int intParameter;
		public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;

		public AnimationEvent() { }
		internal AnimationEvent Copy() { return (AnimationEvent)MemberwiseClone(); }
	}

	public class AnimationClip : Object
	{
		internal float m_Length;	// blank art: 0
		internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

		public AnimationClip() { }
		internal AnimationClip(string name, float length) { this.name = name; m_Length = length; }

		public float length { get { return m_Length; } }
		public WrapMode wrapMode { get; set; }
		// The clip keeps its own copy of the event, as Unity's does.
		public void AddEvent(AnimationEvent evt)
		{
			if (evt == null) throw new ArgumentNullException("evt");
			m_Events.Add(evt.Copy());
			m_Events.Sort((a, b) => a.time.CompareTo(b.time));
		}
	}

	public sealed class AnimationState
	{
		readonly AnimationClip m_Clip;
		internal bool m_Enabled;
		internal float m_FadeTarget, m_FadeRate;	// weight moves to target at rate per second; rate 0: no fade

		internal AnimationState(AnimationClip clip, string name, WrapMode wrapMode)
		{
			m_Clip = clip;
			this.name = name;
			this.wrapMode = wrapMode;
			speed = 1f;
		}

		public string name { get; set; }
		public AnimationClip clip { get { return m_Clip; } }
		public float length { get { return m_Clip.length; } }
		public float speed { get; set; }
		public float time { get; set; }
		public WrapMode wrapMode { get; set; }
		public float weight { get; set; }
		public int layer { get; set; }
		// Playing: setting it true plays the state, false stops it where it is.
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; if (value && weight == 0f) weight = 1f; m_FadeRate = 0f; } }
		public void AddMixingTransform(Transform mix, bool recursive) { }
	}

	public class Animation : Behaviour, IEnumerable
	{
		AnimationClip m_Clip;
		WrapMode m_WrapMode;
		List<AnimationState> m_States = new List<AnimationState>();
		List<Queued> m_Queue = new List<Queued>();

		sealed class Queued { internal AnimationState state; internal float fade; internal PlayMode mode; }

		public Animation() { playAutomatically = true; }

		// The default clip. Blank art: without one, the first state's clip, or a new blank clip.
		public AnimationClip clip
		{
			get
			{
				if (m_Clip == null) m_Clip = m_States.Count > 0 ? m_States[0].clip : State("Take 001").clip;
				return m_Clip;
			}
			set { m_Clip = value; if (value != null && Find(value.name) == null) Add(value, value.name); }
		}
		public bool playAutomatically { get; set; }
		// For scene and prefab files: clips of some length, "name:length" joined by ';' (art that is not here).
		internal string clips { set { foreach (string c in value.Split(';')) { string[] p = c.Split(':'); Add(new AnimationClip(p[0], float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture)), p[0]); } } }
		// The default wrap mode; setting it sets it on every state, as Unity does.
		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { m_WrapMode = value; foreach (AnimationState s in m_States) s.wrapMode = value; }
		}

		// Blank art: a name that is not here yet is a state of a blank clip, made then.
		public AnimationState this[string name] { get { return name == null ? null : State(name); } }

		public bool isPlaying { get { foreach (AnimationState s in m_States) if (s.m_Enabled) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s = Find(name); return s != null && s.m_Enabled; }

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return Play(clip.name, mode); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		// Plays at once without blending; a state already playing is not rewound.
		public bool Play(string name, PlayMode mode)
		{
			AnimationState state = State(name);
			DropQueued(state, mode);
			StopOthers(state, mode);
			state.m_Enabled = true;
			state.weight = 1f;
			state.m_FadeRate = 0f;
			return true;
		}

		public void CrossFade(string name, float fadeLength) { CrossFade(name, fadeLength, PlayMode.StopSameLayer); }
		public void CrossFade(string name, float fadeLength, PlayMode mode)
		{
			AnimationState state = State(name);
			DropQueued(state, mode);
			Fade(state, fadeLength, mode);
		}

		public AnimationState CrossFadeQueued(string name, float fadeLength) { return CrossFadeQueued(name, fadeLength, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
		public AnimationState CrossFadeQueued(string name, float fadeLength, QueueMode queue, PlayMode mode)
		{
			AnimationState state = State(name);
			if (queue == QueueMode.PlayNow) CrossFade(name, fadeLength, mode);
			else m_Queue.Add(new Queued { state = state, fade = fadeLength, mode = mode });
			return state;
		}

		// Stopping rewinds.
		public void Stop()
		{
			m_Queue.Clear();
			foreach (AnimationState s in m_States) StopState(s);
		}
		public void Stop(string name)
		{
			AnimationState s = Find(name);
			if (s == null) return;
			m_Queue.RemoveAll(q => q.state == s);
			StopState(s);
		}

		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }

		// ---- the frame
		internal override void EngineUpdate(float deltaTime)
		{
			foreach (AnimationState s in m_States.ToArray())
			{
				if (!s.m_Enabled) continue;
				Advance(s, deltaTime);
				if (s.m_Enabled && s.m_FadeRate > 0f)
				{
					s.weight = Mathf.MoveTowards(s.weight, s.m_FadeTarget, s.m_FadeRate * deltaTime);
					if (s.weight == s.m_FadeTarget) { s.m_FadeRate = 0f; if (s.weight == 0f) StopState(s); }
				}
			}
			if (m_Queue.Count > 0 && !isPlaying)
			{
				Queued q = m_Queue[0];
				m_Queue.RemoveAt(0);
				Fade(q.state, q.fade, q.mode);
			}
		}

		void Advance(AnimationState s, float deltaTime)
		{
			float length = s.length, from = s.time, to = from + deltaTime * s.speed;
			WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : s.clip.wrapMode != WrapMode.Default ? s.clip.wrapMode : m_WrapMode;
			bool ends = (mode == WrapMode.Once || mode == WrapMode.Default) && (s.speed >= 0f ? to >= length : to < 0f);
			s.time = to;
			if (ends) to = s.speed >= 0f ? length : 0f;
			SendEvents(s, from, to, ends, mode);
			if (ends) StopState(s);
		}

		// The clip's events whose time the state passed over [from, to), the end included when the state ends.
		// A looping clip repeats them each loop (PingPong: forth and back); a clip of length 0 passes them once.
		void SendEvents(AnimationState s, float from, float to, bool ends, WrapMode mode)
		{
			List<AnimationEvent> events = s.clip.m_Events;
			if (events.Count == 0 || from == to && !ends) return;
			float lo = Math.Min(from, to), hi = Math.Max(from, to), length = s.length;
			bool loops = (mode == WrapMode.Loop || mode == WrapMode.PingPong) && length > 0f;
			float period = mode == WrapMode.PingPong ? 2f * length : length;
			var due = new List<KeyValuePair<float, AnimationEvent>>();
			foreach (AnimationEvent e in events.ToArray())
			{
				if (!loops) { if (e.time >= lo && (e.time < hi || ends && e.time <= hi)) due.Add(new KeyValuePair<float, AnimationEvent>(e.time, e)); continue; }
				if (e.time > length) continue;
				for (float k = (float)Math.Floor(lo / period) * period; k <= hi; k += period)
				{
					if (k + e.time >= lo && k + e.time < hi) due.Add(new KeyValuePair<float, AnimationEvent>(k + e.time, e));
					float back = k + period - e.time;
					if (mode == WrapMode.PingPong && e.time > 0f && e.time < length && back >= lo && back < hi) due.Add(new KeyValuePair<float, AnimationEvent>(back, e));
				}
			}
			due.Sort((a, b) => to >= from ? a.Key.CompareTo(b.Key) : b.Key.CompareTo(a.Key));
			foreach (var d in due) Send(d.Value);
		}

		// As Unity: the parameter is picked by the receiving method's parameter type.
		void Send(AnimationEvent e)
		{
			object arg = null;
			foreach (Component c in gameObject.GetComponents<MonoBehaviour>())
			{
				MethodInfo m = World.FindMethod(c.GetType(), e.functionName);
				if (m == null) continue;
				ParameterInfo[] p = m.GetParameters();
				if (p.Length == 1) arg = p[0].ParameterType == typeof(AnimationEvent) ? (object)e.Copy() : p[0].ParameterType == typeof(int) ? (object)e.intParameter : null;
				break;
			}
			gameObject.SendMessage(e.functionName, arg, e.messageOptions);
		}

		// ---- states
		AnimationState Find(string name)
		{
			foreach (AnimationState s in m_States) if (s.name == name) return s;
			return null;
		}
		AnimationState State(string name)
		{
			return Find(name) ?? Add(new AnimationClip(name, 0f), name);
		}
		AnimationState Add(AnimationClip clip, string name)
		{
			var s = new AnimationState(clip, name, clip.wrapMode != WrapMode.Default ? clip.wrapMode : m_WrapMode);
			m_States.Add(s);
			return s;
		}
		// A state played at once or cross-faded to drops what was queued in its layer (or all).
		void DropQueued(AnimationState state, PlayMode mode) { m_Queue.RemoveAll(q => mode == PlayMode.StopAll || q.state.layer == state.layer); }
		void StopOthers(AnimationState state, PlayMode mode)
		{
			foreach (AnimationState s in m_States)
				if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) StopState(s);
		}
		static void StopState(AnimationState s)
		{
			s.m_Enabled = false;
			s.time = 0f;
			s.weight = 0f;
			s.m_FadeRate = 0f;
		}
		// Cross-fades to the state: the others of its layer (or all) fade out, it fades in (without fade: plays).
		void Fade(AnimationState state, float fadeLength, PlayMode mode)
		{
			if (fadeLength <= 0f) { StopOthers(state, mode); state.enabled = true; state.weight = 1f; return; }
			foreach (AnimationState s in m_States)
				if (s != state && s.m_Enabled && (mode == PlayMode.StopAll || s.layer == state.layer)) { s.m_FadeTarget = 0f; s.m_FadeRate = 1f / fadeLength; }
			if (!state.m_Enabled) { state.m_Enabled = true; state.weight = 0f; }
			state.m_FadeTarget = 1f;
			state.m_FadeRate = 1f / fadeLength;
		}
	}
}
