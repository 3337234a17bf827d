/*
 * Fades a set of AudioSources toward Volume, or toward 0 when muted, following the sound type's
 * enabled flag in SoundManager. Mute and UnMute set the state and flag Update to run, and with
 * p_immediate they also set the volume at once. Update keeps lerping each frame until every source
 * is within 0.0001 of its target.
 */
using UnityEngine;

// Component that allows for manipulation of the volumes of its audio sources
public class SoundVolumeControl : MonoBehaviour
{
	private SoundType m_type;
	
	public SoundType Type
	{
		get
		{
			return m_type;
		}
		
		set
		{
			m_type = value;
			
			// Changing the type applies that type's enabled flag at once.
			UpdateVolumes(true);
		}
	}
	
	public AudioSource[] SourcesToConsider;
	
	public bool Muted { get; private set; }
	
	public float Damping = 10;
	
	// Maximum volume to be between 0 and 1 values
	public float Volume = 1;
	/// <summary>
	/// Starts at -1, outside the 0 to 1 range, so the first Update runs a fade.
	/// </summary>
	private float m_lastVolume = -1;
	
	private bool m_updating = false;
	
	void Awake()
	{
		if(SourcesToConsider == null || SourcesToConsider.Length == 0)
		{
			SourcesToConsider = GetComponents<AudioSource>();
		}
		
		if(!SoundManager.GetSoundTypeEnabled(this.Type))
		{
			Mute(true);	
		}
		else
		{
			UnMute(true);
		}
	}
	
	void Update()
	{	
		if(Volume != m_lastVolume)
		{
			m_lastVolume = Volume;
			
			m_updating = true;
		}

		if(m_updating)
		{
			m_updating = false;
		
			foreach(AudioSource source in SourcesToConsider)
			{
				float vol = 0;
				
				if(Muted)
				{
					vol = 0;
				}
				else
				{
					vol = Volume;
				}
			
				// With Damping 10 and a 0.016-second frame, t is 0.16. A source at 0 heading for 1
				// reaches 0.16, then 0.2944 the next frame.
				source.volume = Mathf.Lerp(source.volume, vol, Damping * SoundManager.RealDeltaTime);
				
				if(Mathf.Abs(vol - source.volume) > 0.0001f)
				{
					m_updating = true;
				}
			}
		}
	}
	
	public void UpdateVolumes(bool p_immediate = false)
	{	
		if(SoundManager.GetSoundTypeEnabled(Type))
		{
			UnMute(p_immediate);
		}
		else
		{
			Mute(p_immediate);
		}
	}
	
	public void UnMute(bool p_immediate = false)
	{
		if(p_immediate)
		{
			foreach(AudioSource source in SourcesToConsider)
			{
				source.volume = Volume;
			}
		}
		
		Muted = false;

		m_updating = true;
	}
	
	public void Mute(bool p_immediate = false)
	{	
		if(p_immediate)
		{
			foreach(AudioSource source in SourcesToConsider)
			{
				source.volume = 0;
			}
		}
		
		Muted = true;
		
		m_updating = true;
	}
}
