// Stand-in for MasterAudio's playlists: a named list of songs (MusicSetting: a clip and a songName),
// kept in MasterAudio.musicPlaylists and played on the MasterAudio object's AudioSource.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Playlist
{
	public string playlistName = string.Empty;
	public List<MusicSetting> MusicSettings = new List<MusicSetting>();

	/// <summary>The song whose songName is p_name, or else the first whose clip is named p_name.</summary>
	internal MusicSetting FindSong(string p_name)
	{
		if (MusicSettings == null)
		{
			return null;
		}
		foreach (MusicSetting song in MusicSettings)
		{
			if (song != null && song.songName == p_name)
			{
				return song;
			}
		}
		foreach (MusicSetting song in MusicSettings)
		{
			if (song != null && song.clip != null && song.clip.name == p_name)
			{
				return song;
			}
		}
		return null;
	}
}

[Serializable]
public class MusicSetting
{
	public AudioClip clip;
	public string songName = string.Empty;
}
