// Stand-in for MasterAudio's sound variation: a child object of a sound group whose AudioSource
// (the engine's `audio` shortcut) holds the clip and the variation's own volume and pitch.
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundGroupVariation : MonoBehaviour
{
	private bool m_hasBaseSettings;
	private float m_baseVolume;
	private float m_basePitch;

	/// <summary>Plays the clip from its start at the variation's volume times p_volume (at most 1), at
	/// p_pitch or the variation's pitch, after p_delay seconds of audio time.</summary>
	internal void Play(float p_volume, float? p_pitch, float p_delay)
	{
		AudioSource source = audio;
		if (source == null || source.clip == null)
		{
			Debug.LogWarning("MasterAudio: the variation '" + name + "' has no AudioSource with a clip.");
			return;
		}
		if (!gameObject.activeInHierarchy)
		{
			Debug.LogWarning("MasterAudio: the variation '" + name + "' is inactive and can't play.");
			return;
		}
		// The variation's own settings are those of its AudioSource before the first play.
		if (!m_hasBaseSettings)
		{
			m_baseVolume = source.volume;
			m_basePitch = source.pitch;
			m_hasBaseSettings = true;
		}
		source.volume = Mathf.Clamp01(m_baseVolume * p_volume);
		source.pitch = p_pitch.HasValue ? p_pitch.Value : m_basePitch;
		source.time = 0f;
		if (p_delay > 0f)
		{
			source.PlayScheduled(AudioSettings.dspTime + p_delay);
		}
		else
		{
			source.Play();
		}
	}

	internal void Stop()
	{
		AudioSource source = audio;
		if (source != null)
		{
			source.Stop();
		}
	}
}
