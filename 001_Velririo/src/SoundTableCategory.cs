using UnityEngine;

/// <summary>
/// A group of the SoundManager's table.
/// </summary>
[System.Serializable]
public class SoundTableCategory
{
	public SoundTableItem[] Sounds;
}
