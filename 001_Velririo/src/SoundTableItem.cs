using UnityEngine;

/// <summary>
/// One sound of the SoundManager's table: its key, clip and settings, and the key of the sound that
/// plays right after it.
/// </summary>
[System.Serializable]
public class SoundTableItem
{
	public string Key;
	public AudioClip Clip;
	public SoundType Type;
	public float Volume = 1;
	public bool Loop;
	public float MinDistance = 1;
	public string FollowedBy;
}
