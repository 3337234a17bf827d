/*
 * Plays keyed sounds from a table of categories through a pool of reusable AudioSources, and keeps
 * enable flags for music, effects, voice-over and UI. Awake indexes the table by upper-cased key,
 * reads the flags from the game profile and fills the pool. PlaySound starts PlaySoundCR, which
 * takes a pooled source, names it with an id and tracks it in m_playingSoundsDictionary. When the
 * sound is done, SoundStoppage hands the source back to the pool. Stop, pause, resume and restart
 * all look sources up by that id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SoundManager : MonoBehaviour
{
	private static SoundManager _instance = null;

	private static SoundManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// If no instance has run Awake yet, one is created from the SoundManager Resources
				// prefab on first use. Awake also sets _instance, so the newest manager wins.
				_instance = (Instantiate(Resources.Load("SoundManager")) as GameObject).GetComponent<SoundManager>();
				_instance.name = "_SoundManager";
			}

			return _instance;
		}
	}

	/// <summary>
	/// Number of pooled sources Awake creates before any sound plays.
	/// </summary>
	public int SoundPoolSize = 10;
	// If the sound memory pool isn't big enough should we create a new one?
	public bool DynamicPool = false;

	[SerializeField]
	private bool _musicEnabled;
	[SerializeField]
	private bool _effectsEnabled;
	[SerializeField]
	private bool _voiceOverEnabled;
	[SerializeField]
	private bool _uiSoundsEnabled;

	public static bool MusicEnabled
	{
		get
		{
			return GetSoundTypeEnabled(SoundType.Music);
		}
	}
	
	public static bool EffectsEnabled
	{
		get
		{
			return GetSoundTypeEnabled(SoundType.Effect);
		}
	}

	public static bool VoiceOverEnabled
	{
		get
		{
			return GetSoundTypeEnabled(SoundType.VoiceOver);
		}
	}
	
	public static bool UISoundsEnabled
	{
		get
		{
			return GetSoundTypeEnabled(SoundType.UI);
		}
	}
	
	public static bool GetSoundTypeEnabled(SoundType p_type)
	{
		switch(p_type)
		{
		case SoundType.Effect:
			return Instance._effectsEnabled;
			
		case SoundType.Music:
			return Instance._musicEnabled;
			
		case SoundType.VoiceOver:
			return Instance._voiceOverEnabled;
			
		case SoundType.UI:
			return Instance._uiSoundsEnabled;	
		}
		
		// Any SoundType not listed counts as disabled.
		return false;
	}
	
	/// <summary>
	/// Only stores the flag. Call UpdateVolumes afterwards so the change reaches sources and NGUI.
	/// </summary>
	public static void SetSoundTypeEnabled(SoundType p_type, bool p_enabled)
	{
		switch(p_type)
		{
		case SoundType.Effect:
			Instance._effectsEnabled = p_enabled;
			break;
			
		case SoundType.Music:
			Instance._musicEnabled = p_enabled;
			break;
			
		case SoundType.VoiceOver:
			Instance._voiceOverEnabled = p_enabled;
			break;
			
		case SoundType.UI:
			Instance._uiSoundsEnabled = p_enabled;
			break;
		}
	}
	
	/// <summary>
	/// Pushes the current flags to every SoundVolumeControl and SoundSettingsFromTable in the
	/// scene, and sets the NGUI sound volume to 1 or 0 from the UI flag.
	/// </summary>
	public static void UpdateVolumes(bool p_immediate = false)
	{
		foreach(SoundVolumeControl svc in GameObject.FindObjectsOfType(typeof(SoundVolumeControl)))
		{
			svc.UpdateVolumes(p_immediate);
		}
		
		foreach(SoundSettingsFromTable sst in GameObject.FindObjectsOfType(typeof(SoundSettingsFromTable)))
		{
			sst.UpdateVolumes(p_immediate);
		}
		
		if(GetSoundTypeEnabled(SoundType.UI))
		{
			NGUITools.soundVolume = 1;	
		}
		else
		{
			NGUITools.soundVolume = 0;	
		}
	}
	
	public SoundTableCategory[] SoundTable;
	
	private Queue<SoundVolumeControl> m_soundPool;
	
	private List<SoundTableItem> m_playingThisFrame;
	
	// Dictionaries
	private static Dictionary<string, SoundTableItem> m_tableDictionary;
	/// <summary>
	/// Tracked sources keyed by their id name; SoundStoppage removes entries.
	/// </summary>
	private Dictionary<string, AudioSource> m_playingSoundsDictionary;
	private Dictionary<string, Transform> m_3dSoundPositions;
	
	// Id for each sound so we can keep track of all of them
	// Ex. string id = PlaySound( p_key )
	private static int m_audioId = 0;

	//this just keeps track of the real delta time, as opposed to time.deltaTime and time.unscaledDeltaTime
	public static float RealDeltaTime;
	private float m_lastRealTime = 0;
	
	/// <summary>
	/// Linear scan in table order; returns the first item using the clip, or null.
	/// </summary>
	public static SoundTableItem GetFirstByClip(AudioClip p_clip)
	{
		for(int i = 0; i < Instance.SoundTable.Length; ++i)
		{
			for(int j = 0; j < Instance.SoundTable[i].Sounds.Length; ++j)
			{
				SoundTableItem item = Instance.SoundTable[i].Sounds[j];
				if(item.Clip == p_clip)
				{
					return item;
				}
			}
		}
		
		return null;
	}
	
	public static SoundTableItem GetByKey(string p_key)
	{
		SoundTableItem r_item = null;
		
		// Keys match ignoring case because both table and lookup are upper-cased; a missing key
		// gives null.
		m_tableDictionary.TryGetValue(p_key.ToUpper(), out r_item);
		
		return r_item;
	}
	
	void Awake()
	{
		_instance = this;

		m_tableDictionary = new Dictionary<string, SoundTableItem>();			
		m_playingSoundsDictionary = new Dictionary<string, AudioSource>();
		m_3dSoundPositions = new Dictionary<string, Transform>();

		for(int i = 0; i < SoundTable.Length; ++i)
		{
			for(int j = 0; j < SoundTable[i].Sounds.Length; ++j)
			{
				SoundTableItem item = SoundTable[i].Sounds[j];
				// Two items whose keys are equal once upper-cased make Add throw, which stops
				// Awake.
				m_tableDictionary.Add(item.Key.ToUpper(), item);
			}
		}

		LoadGameProfileConfig();
		
		m_soundPool = new Queue<SoundVolumeControl>();
		
		// ensure that there's an available sound
		for(int i = 0; i < SoundPoolSize; ++i)
		{
			m_soundPool.Enqueue(CreateAvailableAudio());
		}
		
		m_playingThisFrame = new List<SoundTableItem>();
		
		m_lastRealTime = Time.realtimeSinceStartup;
	}
	
	private SoundVolumeControl CreateAvailableAudio()
	{
		GameObject availableAudio = new GameObject("available_audio");
		availableAudio.transform.parent = transform;
		availableAudio.transform.localPosition = Vector3.zero;
		
		// Each pooled entry is a child object holding one SoundVolumeControl and a single
		// AudioSource, reached later through SourcesToConsider[0].
		SoundVolumeControl volumeControl = availableAudio.AddComponent<SoundVolumeControl>();		
		volumeControl.SourcesToConsider = new AudioSource[1];
		
		volumeControl.SourcesToConsider[0] = availableAudio.AddComponent<AudioSource>();
		volumeControl.SourcesToConsider[0].minDistance = 0.6f;
		return volumeControl;
	}
	
	private void LoadGameProfileConfig()
	{
		// Effects and UI sounds both follow the profile's Sound setting.
		_effectsEnabled = GameProfileController.Instance.Sound;
		_uiSoundsEnabled = GameProfileController.Instance.Sound;
		_musicEnabled = GameProfileController.Instance.Music;
		_voiceOverEnabled = GameProfileController.Instance.VoiceOvers;
	}
	
	void Start()
	{
		UpdateVolumes();
	}
	
	void Update()
	{
		// Unscaled seconds since the previous frame, read by SoundVolumeControl for its fade.
		RealDeltaTime = Time.realtimeSinceStartup - m_lastRealTime;
		m_lastRealTime = Time.realtimeSinceStartup;
	}
	
	private void UpdateIntros()
	{
		foreach(KeyValuePair<string, AudioSource> playing in m_playingSoundsDictionary)
		{
			if(!playing.Value.isPlaying)
			{
				// get the key out of the id, it's between the front and the last _
				// Id Format: audio_KEY_id
				string key = playing.Key.Substring(playing.Key.IndexOf('_') + 1, playing.Key.LastIndexOf('_') - playing.Key.IndexOf('_') - 1);
				// The id audio_Jump_12 has its first '_' at 5 and its last at 10, so Substring(6,
				// 4) gives Jump. Keys that contain '_' survive, since only the outer underscores
				// are used.
				SoundTableItem item = GetByKey(key);
				if(item == null)
				{
					continue;
				}
				if(!string.IsNullOrEmpty(item.FollowedBy))
				{
					item = GetByKey(item.FollowedBy);
					AudioSource source = playing.Value;
					// The finished source is reused for the follow-up item and restarted.
					SetAudioSource(source, item);
					source.Stop();
					source.Play();
				}
			}
		}
	}
		
	private void SetAudioSource(AudioSource p_source, SoundTableItem p_item)
	{
		p_source.clip = p_item.Clip;
		p_source.loop = p_item.Loop;
		p_source.volume = p_item.Volume;
		p_source.minDistance = p_item.MinDistance;
	}
	
	void LateUpdate()
	{
		// The once-per-frame checks in PlaySoundCR therefore hold within a single frame.
		if(m_playingThisFrame.Count > 0)
			m_playingThisFrame.Clear();
		
		if(m_3dSoundPositions.Count > 0)
		{
			foreach(KeyValuePair<string, Transform> pair in m_3dSoundPositions)
			{
				AudioSource source = null;
				
				m_playingSoundsDictionary.TryGetValue(pair.Key, out source);
				
				if(source != null)
				{
					if((pair.Value == null) || (!pair.Value.gameObject.activeInHierarchy))
					{
						SoundStoppage(source);
						
						// Leaving the loop is required because SoundStoppage removes from both
						// dictionaries, and changing a Dictionary while enumerating it throws. At
						// most one sound is stopped per frame.
						break;
					}
					
					source.transform.position = pair.Value.position;
				}
			}
		}
		
		// clean up dead sources
		if(m_playingSoundsDictionary.Count > 0)
		{
			foreach(KeyValuePair<string, AudioSource> pair in m_playingSoundsDictionary)
			{
				if(pair.Value == null)
				{
					m_playingSoundsDictionary.Remove(pair.Key);	
					
					// For the same reason, one dead entry is removed per frame.
					break;
				}
			}
		}
	}
	
	// sets up source, adds to playing sounds, and retrieves source from pool.
	private IEnumerator PlaySoundCR(string p_key, bool p_oncePerFrame, Transform p_parentPosition, float p_speed)
	{
		// The method returns before touching the pool in three cases: the key is unknown, the pool
		// is empty with DynamicPool off, or the item already started this frame with
		// p_oncePerFrame set.
		SoundTableItem item = GetByKey(p_key);
		
		if(item == null)
		{
			yield break;	
		}
		
		if(m_soundPool.Count == 0)
		{
			if(DynamicPool)
			{
				m_soundPool.Enqueue(CreateAvailableAudio());
			}
			else
			{
				yield break;	
			}
		}
		
		if(p_oncePerFrame)
		{
			if(m_playingThisFrame.Contains(item))
			{
				yield break;
			}
			
			m_playingThisFrame.Add(item);
		}
		
		SoundVolumeControl volumeControl = m_soundPool.Dequeue();
		volumeControl.Type = item.Type;
		volumeControl.Volume = item.Volume;
		
		// left here for consistency, also faster since we know its the same instance
		AudioSource source = volumeControl.SourcesToConsider[0]; 
		
		// Setup
		SetAudioSource(source, item);
		source.pitch = p_speed;
		
		// StartCoroutine runs this body synchronously up to the first yield. m_audioId therefore
		// still holds the value PlaySound used, and the name matches the id it returns.
		source.gameObject.name = GetSourceID(p_key);

		if(p_parentPosition != null)
		{
			source.transform.parent = p_parentPosition;
			source.transform.localPosition = Vector3.zero;
		}
		
		m_playingSoundsDictionary.Add(source.gameObject.name, source);
		source.Stop(); // just in case there's an issue with removing the audio
		
		// A source played at another speed than 1 lasts the clip's length over that speed.
		float itemLength = item.Clip.length / p_speed;
		
		// For a 2-second clip at speed 0.5, itemLength is 4 seconds.
		if(string.IsNullOrEmpty(item.FollowedBy))
		{
			source.Play();

			// Fix for sounds with volume 0 at start
			volumeControl.UpdateVolumes(true);

			if(!item.Loop)
			{
				// Looping items stay out of the pool until StopSound returns them.
				yield return new WaitForSeconds(itemLength); // End it
				
				SoundStoppage(source);
			}
		}
		else
		{
			string followKey = item.FollowedBy;
			item = GetByKey(followKey);
			if(item == null)
			{
				SoundStoppage(source);
				yield break;
			}
			
			if(m_soundPool.Count == 0)
			{
				// This grows the pool when it is empty, whatever DynamicPool says.
				m_soundPool.Enqueue(CreateAvailableAudio());
			}
			
			if(p_oncePerFrame)
			{
				if(m_playingThisFrame.Contains(item))
				{
					SoundStoppage(source);
					yield break;
				}
				
				m_playingThisFrame.Add(item);
			}

			// Fix for sounds with volume 0 at start
			volumeControl.UpdateVolumes(true);

			volumeControl = m_soundPool.Dequeue();
			volumeControl.Type = item.Type;
			volumeControl.Volume = item.Volume;
			AudioSource source2 = volumeControl.SourcesToConsider[0];
			
			SetAudioSource(source2, item);
			source2.pitch = p_speed;
			
			source2.gameObject.name = GetSourceID(followKey);
			m_playingSoundsDictionary.Add(source2.gameObject.name, source2);
			
			source2.Stop();

			// Fix for sounds with volume 0 at start
			volumeControl.UpdateVolumes(true);

			// Both sources are scheduled on the audio DSP clock: the first stops and the second
			// starts at the same moment, itemLength from now, so the hand-over has no gap.
			source.PlayScheduled(AudioSettings.dspTime);
			source.SetScheduledEndTime(AudioSettings.dspTime + itemLength);
			source2.PlayScheduled(AudioSettings.dspTime + itemLength);

			// Each source goes back to the pool once it has played; a looping follow-up stays out
			// until stopped.
			yield return new WaitForSeconds(itemLength);
			SoundStoppage(source);
			if(!item.Loop)
			{
				// item now refers to the follow-up, so this waits its own clip length at the same
				// speed.
				yield return new WaitForSeconds(item.Clip.length / p_speed);
				SoundStoppage(source2);
			}
		}
	}
	
	// returns string id
	public static string PlaySound(string p_key, bool p_oncePerFrame = false, Transform p_parentPosition = null, float p_speed = 1)
	{
		// Ids cycle from 1 to 999: at 999 the counter resets to 0 and is then incremented to 1.
		if(m_audioId + 1 >= 1000)
		{
			m_audioId = 0;
		}
		
		m_audioId++;
		
		Instance.StartCoroutine(Instance.PlaySoundCR(p_key, p_oncePerFrame, p_parentPosition, p_speed));
		
		return GetSourceID(p_key);
	}
	
	private static string GetSourceID(string p_key)
	{
		return "audio_" + p_key + "_" + m_audioId;
	}

	private void SoundStoppage(AudioSource p_source)
	{
		if(p_source == null)
		{
			return;	
		}
		
		p_source.Stop();
		
		// Removal uses the id name, so it must happen before the rename to available_audio, the
		// name ResumeAllSounds skips.
		m_playingSoundsDictionary.Remove(p_source.gameObject.name);
		
		m_3dSoundPositions.Remove(p_source.gameObject.name);
		p_source.gameObject.name = "available_audio";
		
		// Parented back under the manager, since PlaySoundCR may have attached it to another
		// transform.
		p_source.transform.parent = transform;
		p_source.transform.localPosition = Vector3.zero;
		
		SoundVolumeControl svc = p_source.GetComponent<SoundVolumeControl>();
		m_soundPool.Enqueue(svc);
		
	}
	
	private IEnumerator StopSoundCR(string p_key)
	{
		AudioSource source = null;
		
		m_playingSoundsDictionary.TryGetValue(p_key, out source);
		
		if(source != null)
		{
			source.Stop();
			
			// Non-looping sources stay tracked until PlaySoundCR's wait ends and returns them.
			// Looping ones have no such wait, so they go back to the pool here.
			if(source.loop)
			{
				SoundStoppage(source);
			}
		}

		yield break;
	}

	public static void StopSound(string p_key)
	{
		Instance.StartCoroutine(Instance.StopSoundCR(p_key));
	}
	
	public static bool IsPlaying(string p_key)
	{
		AudioSource source = null;
		
		Instance.m_playingSoundsDictionary.TryGetValue(p_key, out source);
		
		if(source == null)
		{
			// An unknown or already returned id counts as not playing.
			return false;
		}
		
		return source.isPlaying;
	}
	
	public static void PauseAllSounds()
	{
		foreach(KeyValuePair<string, AudioSource> pair in Instance.m_playingSoundsDictionary)
		{
			if(pair.Value != null)
			{
				if(pair.Value.isPlaying) // if were playing
				{
					// Each coroutine finishes inside StartCoroutine, so the dictionary is not
					// changed during this loop.
					Instance.StartCoroutine(Instance.PauseSoundCR(pair.Key));
				}
			}
		}
	}
	
	private IEnumerator PauseSoundCR(string p_key)
	{
		AudioSource source = null;

		m_playingSoundsDictionary.TryGetValue(p_key, out source);
		
		if(source != null)
		{
			source.Pause();
		}

		yield break;
	}
	
	public static void ResumeAllSounds()
	{
		foreach(KeyValuePair<string, AudioSource> pair in Instance.m_playingSoundsDictionary)
		{
			if(pair.Value != null)
			{
				// if were paused and the player not really stopped (looping)
				if(!pair.Value.isPlaying && pair.Value.time > 0 && !pair.Value.gameObject.name.Equals("available_audio"))
				{
					Instance.StartCoroutine(Instance.ResumeSoundCR(pair.Key));
				}
			}
		}
	}
	
	private IEnumerator ResumeSoundCR(string p_key)
	{
		AudioSource source = null;

		m_playingSoundsDictionary.TryGetValue(p_key, out source);
		
		if(source != null)
		{
			source.Play();
		}

		yield break;
	}
	
	private IEnumerator RestartSoundCR(string p_key)
	{
		AudioSource source = null;
		
		m_playingSoundsDictionary.TryGetValue(p_key, out source);
		
		if(source != null)
		{
			// Only rewinds the play position; a paused or stopped source stays that way.
			source.time = 0;
		}

		yield break;
	}
	
	public static void RestartSound(string p_key)
	{
		Instance.StartCoroutine(Instance.RestartSoundCR(p_key));
	}
}
