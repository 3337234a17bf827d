// Stand-in for the engine's audio: AudioClip (a length, no samples), AudioSource keeping its play state
// over time (Play, Stop, Pause, PlayScheduled, SetScheduledEndTime), AudioSettings.dspTime. Nothing
// is heard.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float minDistance = 1f;
		private bool m_playing;
		private float m_time;
		private double m_scheduledStart = -1;
		private double m_scheduledEnd = -1;

		public bool isPlaying
		{
			get { return m_playing && (m_scheduledStart < 0 || AudioSettings.dspTime >= m_scheduledStart); }
		}

		public float time
		{
			get { return m_time; }
			set { m_time = value; }
		}

		public void Play()
		{
			m_playing = clip != null;
			m_time = 0f;
			m_scheduledStart = -1;
			m_scheduledEnd = -1;
		}

		public void PlayScheduled(double p_time)
		{
			Play();
			m_scheduledStart = p_time;
		}

		public void SetScheduledEndTime(double p_time)
		{
			m_scheduledEnd = p_time;
		}

		public void Stop()
		{
			m_playing = false;
			m_time = 0f;
		}

		public void Pause()
		{
			m_playing = false;
		}

		internal void Advance(float p_deltaTime)
		{
			if (!isPlaying)
			{
				return;
			}
			m_time += p_deltaTime * pitch;
			if (m_scheduledEnd >= 0 && AudioSettings.dspTime >= m_scheduledEnd)
			{
				Stop();
			}
			else if (m_time >= clip.length)
			{
				if (loop && clip.length > 0f)
				{
					m_time %= clip.length;
				}
				else
				{
					Stop();
				}
			}
		}

		internal static void UpdateAll(float p_deltaTime)
		{
			foreach (Component component in Engine.LiveComponents(typeof(AudioSource)))
			{
				((AudioSource)component).Advance(p_deltaTime);
			}
		}
	}

	public static class AudioSettings
	{
		/// <summary>The audio clock runs in real time, whatever the time scale.</summary>
		public static double dspTime
		{
			get { return Time.realtimeSinceStartup; }
		}
	}
}
