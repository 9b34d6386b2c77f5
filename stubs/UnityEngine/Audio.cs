// Unity engine stand-in (not Unity): audio - AudioClip and AudioSource. Nothing is heard: a source only keeps
// the time of its clip. As Unity's, it plays on in real time whatever Time.timeScale is, faster or slower by its
// pitch; it stops when its clip ends (a blank clip, of length 0, at the next frame) unless it loops.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip() { }

		public float length { get { return 0f; } }	// blank art
	}

	public class AudioSource : Behaviour
	{
		bool m_Playing, m_Paused;
		float m_Time;

		public AudioSource() { volume = 1f; pitch = 1f; playOnAwake = true; dopplerLevel = 1f; }

		public AudioClip clip { get; set; }
		public float volume { get; set; }
		public float pitch { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; }
		public float dopplerLevel { get; set; }
		// Paused sources are not playing.
		public bool isPlaying { get { return !m_Paused && m_Playing; } }

		// From the start, or on from where it was paused. Without a clip nothing plays.
		public void Play()
		{
			if (m_Paused && m_Playing) { m_Paused = false; return; }
			m_Paused = false;
			m_Playing = clip != null;
			m_Time = 0f;
		}
		public void Stop()
		{
			m_Playing = m_Paused = false;
			m_Time = 0f;
		}
		public void Pause() { if (m_Playing) m_Paused = true; }

		internal override void EngineUpdate(float deltaTime)
		{
			if (m_Paused) return;
			// Real time: the scaled frame time unscaled (a stopped clock: the host's frame).
			float dt = (Time.timeScale > 0f ? deltaTime / Time.timeScale : Host.FrameTime) * Math.Abs(pitch);
			if (!m_Playing) return;
			if (clip == null) { m_Playing = false; m_Time = 0f; return; }
			m_Time += dt;
			if (m_Time < clip.length) return;
			if (loop) m_Time = clip.length > 0f ? m_Time % clip.length : 0f;
			else { m_Playing = false; m_Time = 0f; }
		}
	}
}
