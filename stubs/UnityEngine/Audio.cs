// Unity engine stand-in (not Unity): audio - AudioClip and AudioSource. Nothing is heard: a source only keeps
// the time of its clip. As Unity's, it plays on in real time whatever Time.timeScale is, faster or slower by its
// pitch; it stops when its clip ends (a blank clip, of length 0, at the next frame) unless it loops.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float m_Length;	// blank art: 0

		public AudioClip() { }
		internal AudioClip(string name, float length) { this.name = name; m_Length = length; }

		public float length { get { return m_Length; } }
	}

	public class AudioSource : Behaviour
	{
		bool m_Playing, m_Paused;
		float m_Time;
		List<float> m_OneShots = new List<float>();	// time left of each one-shot

		public AudioSource() { volume = 1f; pitch = 1f; playOnAwake = true; dopplerLevel = 1f; }

		public AudioClip clip { get; set; }
		public float volume { get; set; }
		public float pitch { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; }
		public float dopplerLevel { get; set; }
		public float time { get { return m_Time; } set { m_Time = value; } }
		// Paused sources are not playing.
		public bool isPlaying { get { return !m_Paused && (m_Playing || m_OneShots.Count > 0); } }

		// From the start, or on from where it was paused. Without a clip nothing plays.
		public void Play()
		{
			if (m_Paused && m_Playing) { m_Paused = false; return; }
			m_Paused = false;
			m_Playing = clip != null;
			m_Time = 0f;
		}
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			m_Paused = false;
			m_OneShots.Add(clip.length);
		}
		public void Stop()
		{
			m_Playing = m_Paused = false;
			m_Time = 0f;
			m_OneShots.Clear();
		}
		public void Pause() { if (m_Playing || m_OneShots.Count > 0) m_Paused = true; }

		internal override void EngineUpdate(float deltaTime)
		{
			if (m_Paused) return;
			// Real time: the scaled frame time unscaled (a stopped clock: the host's frame).
			float dt = (Time.timeScale > 0f ? deltaTime / Time.timeScale : Host.FrameTime) * Math.Abs(pitch);
			for (int i = m_OneShots.Count - 1; i >= 0; i--)
			{
				m_OneShots[i] -= dt;
				if (m_OneShots[i] <= 0f) m_OneShots.RemoveAt(i);
			}
			if (!m_Playing) return;
			if (clip == null) { m_Playing = false; m_Time = 0f; return; }
			m_Time += dt;
			if (m_Time < clip.length) return;
			if (loop) m_Time = clip.length > 0f ? m_Time % clip.length : 0f;
			else { m_Playing = false; m_Time = 0f; }
		}
	}
}
