using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(AudioSource))]
public class SoundSettingsFromTable : MonoBehaviour
{
	// Key that this gameObjects sounds were set to.
	public string KeyInTable;
	
	// Whether or not we should attempt to find the appropriate key from our source's current clip
	public bool AutoFindKey;

	// Whether or not we should add a volume control when none is present
	public bool AutoAddVolumeControl;
	
	private AudioSource m_source;
	
	private SoundVolumeControl m_volumeControl;
	
	/// <summary>
	/// Assumes KeyInTable names an existing table item, or item is null. With a volume control
	/// present, the new volume is applied at once only when asked and not muted. Otherwise the
	/// control fades to it.
	/// </summary>
	public void UpdateVolumes(bool p_immediate = false)
	{
		SoundTableItem item = SoundManager.GetByKey(KeyInTable);
		
		if(m_volumeControl == null)
		{
			m_source.volume = item.Volume;
			return;
		}
		
		m_volumeControl.Volume = item.Volume;
		
		if(p_immediate && !m_volumeControl.Muted)
		{
			m_source.volume = item.Volume;
		}
	}
	
	void Awake()
	{
		m_source = GetComponent<AudioSource>();
		m_volumeControl = GetComponent<SoundVolumeControl>();
		
		SoundTableItem item = null;
		
		// might want to move this to an editor script instead
		if(AutoFindKey && string.IsNullOrEmpty(KeyInTable) && m_source.clip != null)
		{
			item = SoundManager.GetFirstByClip(m_source.clip);
			
			if(item != null)
			{
				KeyInTable = item.Key;
			}
		}
		
		if(AutoAddVolumeControl && m_volumeControl == null)
		{
			m_volumeControl = gameObject.AddComponent<SoundVolumeControl>();
		}
		
		item = SoundManager.GetByKey(KeyInTable);
		
		m_source.clip = item.Clip;
		
		if(m_volumeControl != null)
		{
			m_volumeControl.Type = item.Type;
			
			m_volumeControl.Volume = item.Volume;
			
			if(!m_volumeControl.Muted)
			{
				m_volumeControl.UnMute(true);
			}
		}
		else
		{
			m_source.volume = item.Volume;
		}
	}
}
