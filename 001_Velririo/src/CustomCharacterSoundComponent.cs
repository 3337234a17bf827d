/*
 * Plays a random sound from a group chosen by sound type. Awake indexes the inspector list by
 * type, and Play picks one name from that group at random and hands it to MasterAudio.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomCharacterSoundComponent : MonoBehaviour 
{
	public enum CharacterSoundType
	{
		None,
		Grunt,
	}

	[System.Serializable]
	public class CharacterSoundDefinitions
	{
		public CharacterSoundType Type;
		public List<string> Sounds;
	}

	public List<CharacterSoundDefinitions> SoundGroups;
	
	private Dictionary<CharacterSoundType, CharacterSoundDefinitions> m_soundGroups;
	
	void Awake()
	{
		m_soundGroups = new Dictionary<CharacterSoundType, CharacterSoundDefinitions>();
		foreach( CharacterSoundDefinitions def in SoundGroups )
		{
			// Dictionary.Add throws on a repeated Type, so each sound type may appear only once in
			// SoundGroups.
			m_soundGroups.Add( def.Type, def );
		}
	}

	public void Play( CharacterSoundType p_type )
	{
		if( p_type == CharacterSoundType.None || !m_soundGroups.ContainsKey( p_type ) )
		{
			return;
		}

		if( m_soundGroups[p_type].Sounds.Count == 0 )
		{
			return;
		}

		int soundIndex = Random.Range( 0, m_soundGroups[p_type].Sounds.Count );
		MasterAudio.PlaySoundAndForget( m_soundGroups[p_type].Sounds[soundIndex] );
	}
}
