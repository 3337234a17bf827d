// Stand-in for MasterAudio: the sound library's main component (global namespace, as it ships). Its
// child objects are the sound groups (MasterAudioGroup), played by name; its musicPlaylists play on the
// AudioSource of its own object (the playlist controller is folded in here). Nothing is heard: what
// plays is the state of the AudioSources.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MasterAudio : MonoBehaviour
{
	private static MasterAudio s_instance;

	/// <summary>The playlists; the first one is the current one until ChangePlaylistByName picks another.</summary>
	public List<Playlist> musicPlaylists = new List<Playlist>();

	[SerializeField]
	private bool m_mixerMuted;
	[SerializeField]
	private bool m_playlistsMuted;

	private Playlist m_currentPlaylist;
	private string m_currentSongName;
	private AudioSource m_musicSource;

	/// <summary>The MasterAudio of the scene: the first one awoken, or else the first one found live.</summary>
	public static MasterAudio Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType<MasterAudio>();
			}
			return s_instance;
		}
	}

	/// <summary>While true, sound groups don't play; setting it stops what they play now.</summary>
	public static bool MixerMuted
	{
		get
		{
			MasterAudio master = Require("MixerMuted");
			return master != null && master.m_mixerMuted;
		}
		set
		{
			MasterAudio master = Require("MixerMuted");
			if (master == null)
			{
				return;
			}
			master.m_mixerMuted = value;
			if (value)
			{
				foreach (MasterAudioGroup group in master.Groups())
				{
					group.StopAll();
				}
			}
		}
	}

	/// <summary>Mutes the music source without stopping it.</summary>
	public static bool PlaylistsMuted
	{
		get
		{
			MasterAudio master = Require("PlaylistsMuted");
			return master != null && master.m_playlistsMuted;
		}
		set
		{
			MasterAudio master = Require("PlaylistsMuted");
			if (master == null)
			{
				return;
			}
			master.m_playlistsMuted = value;
			master.MusicSource.mute = value;
		}
	}

	/// <summary>The selected playlist (the first one until another is chosen), or null if there is none.</summary>
	public Playlist CurrentPlaylist
	{
		get
		{
			if (m_currentPlaylist == null && musicPlaylists != null && musicPlaylists.Count > 0)
			{
				return musicPlaylists[0];
			}
			return m_currentPlaylist;
		}
	}

	/// <summary>The songName (or clip name) of the song the music source plays, or null when it plays none.</summary>
	public string CurrentSongName
	{
		get { return MusicSource.isPlaying ? m_currentSongName : null; }
	}

	private AudioSource MusicSource
	{
		get
		{
			if (m_musicSource == null)
			{
				m_musicSource = GetComponent<AudioSource>();
				if (m_musicSource == null)
				{
					m_musicSource = gameObject.AddComponent<AudioSource>();
				}
			}
			return m_musicSource;
		}
	}

	void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		MusicSource.mute = m_playlistsMuted;
	}

	void OnDestroy()
	{
		if (ReferenceEquals(s_instance, this))
		{
			s_instance = null;
		}
	}

	#region Sound groups
	/// <summary>Plays a variation of the group: the named one, or else a random one, at its own volume
	/// times p_volume, at p_pitch if given, after p_delay seconds. Nothing plays while MixerMuted.</summary>
	public static void PlaySoundAndForget(string p_groupName, float p_volume = 1f, float? p_pitch = null, float p_delay = 0f, string p_variationName = null)
	{
		MasterAudio master = Require("PlaySoundAndForget(" + p_groupName + ")");
		if (master == null)
		{
			return;
		}
		MasterAudioGroup group = master.FindGroup(p_groupName);
		if (group == null || master.m_mixerMuted)
		{
			return;
		}
		SoundGroupVariation variation = group.PickVariation(p_variationName);
		if (variation != null)
		{
			variation.Play(p_volume, p_pitch, p_delay);
		}
	}

	public static void StopAllOfSound(string p_groupName)
	{
		MasterAudio master = Require("StopAllOfSound(" + p_groupName + ")");
		if (master == null)
		{
			return;
		}
		MasterAudioGroup group = master.FindGroup(p_groupName);
		if (group != null)
		{
			group.StopAll();
		}
	}

	/// <summary>Stops every variation of the groups whose busName is p_busName.</summary>
	public static void StopBus(string p_busName)
	{
		MasterAudio master = Require("StopBus(" + p_busName + ")");
		if (master == null)
		{
			return;
		}
		bool found = false;
		foreach (MasterAudioGroup group in master.Groups())
		{
			if (group.busName == p_busName)
			{
				found = true;
				group.StopAll();
			}
		}
		if (!found)
		{
			Debug.LogWarning("MasterAudio: no sound group is on the bus '" + p_busName + "'.");
		}
	}

	/// <summary>The group of that name, its groupVariations read from its children; null (with a warning) if unknown.</summary>
	public static MasterAudioGroup GrabGroup(string p_groupName)
	{
		MasterAudio master = Require("GrabGroup(" + p_groupName + ")");
		return master != null ? master.FindGroup(p_groupName) : null;
	}

	private MasterAudioGroup FindGroup(string p_groupName)
	{
		foreach (MasterAudioGroup group in Groups())
		{
			if (group.name == p_groupName)
			{
				return group;
			}
		}
		Debug.LogWarning("MasterAudio: no sound group named '" + p_groupName + "'.");
		return null;
	}

	/// <summary>The groups: the MasterAudioGroups on the children of this object, their variations refreshed.</summary>
	private List<MasterAudioGroup> Groups()
	{
		List<MasterAudioGroup> groups = new List<MasterAudioGroup>();
		foreach (Transform child in transform)
		{
			MasterAudioGroup group = child.GetComponent<MasterAudioGroup>();
			if (group != null)
			{
				group.FindVariations();
				groups.Add(group);
			}
		}
		return groups;
	}
	#endregion

	#region Playlists
	/// <summary>Selects the playlist of that name and, if asked, plays its first song.</summary>
	public static void ChangePlaylistByName(string p_playlistName, bool p_playFirstClip)
	{
		MasterAudio master = Require("ChangePlaylistByName(" + p_playlistName + ")");
		if (master == null)
		{
			return;
		}
		Playlist playlist = null;
		foreach (Playlist candidate in master.musicPlaylists)
		{
			if (candidate != null && candidate.playlistName == p_playlistName)
			{
				playlist = candidate;
				break;
			}
		}
		if (playlist == null)
		{
			Debug.LogWarning("MasterAudio: no playlist named '" + p_playlistName + "'.");
			return;
		}
		master.m_currentPlaylist = playlist;
		if (!p_playFirstClip)
		{
			return;
		}
		if (playlist.MusicSettings == null || playlist.MusicSettings.Count == 0)
		{
			Debug.LogWarning("MasterAudio: the playlist '" + p_playlistName + "' has no songs.");
			return;
		}
		master.PlaySong(playlist.MusicSettings[0]);
	}

	/// <summary>Plays the song of the current playlist whose songName, or else whose clip's name, is p_clipName.</summary>
	public static void TriggerPlaylistClip(string p_clipName)
	{
		MasterAudio master = Require("TriggerPlaylistClip(" + p_clipName + ")");
		if (master == null)
		{
			return;
		}
		Playlist playlist = master.CurrentPlaylist;
		if (playlist == null)
		{
			Debug.LogWarning("MasterAudio: no playlist to play '" + p_clipName + "' from.");
			return;
		}
		MusicSetting song = playlist.FindSong(p_clipName);
		if (song == null)
		{
			Debug.LogWarning("MasterAudio: no song '" + p_clipName + "' in the playlist '" + playlist.playlistName + "'.");
			return;
		}
		master.PlaySong(song);
	}

	public static void StopPlaylist()
	{
		MasterAudio master = Require("StopPlaylist");
		if (master == null)
		{
			return;
		}
		master.MusicSource.Stop();
		master.m_currentSongName = null;
	}

	/// <summary>A song plays from its start and loops until another is played or the playlist stops.</summary>
	private void PlaySong(MusicSetting p_song)
	{
		if (p_song.clip == null)
		{
			Debug.LogWarning("MasterAudio: the song '" + p_song.songName + "' has no clip.");
			return;
		}
		AudioSource source = MusicSource;
		source.clip = p_song.clip;
		source.loop = true;
		source.mute = m_playlistsMuted;
		source.time = 0f;
		source.Play();
		m_currentSongName = string.IsNullOrEmpty(p_song.songName) ? p_song.clip.name : p_song.songName;
	}
	#endregion

	/// <summary>The instance, or null with a warning saying what was not done.</summary>
	private static MasterAudio Require(string p_call)
	{
		MasterAudio master = Instance;
		if (master == null)
		{
			Debug.LogWarning("MasterAudio: there is no MasterAudio object in the scene; " + p_call + " does nothing.");
		}
		return master;
	}
}
