// Stand-in for MasterAudio's sound group: a child object of the MasterAudio object, named after the
// group, whose children are its variations (SoundGroupVariation); busName puts it on a bus for StopBus.
using System.Collections.Generic;
using UnityEngine;

public class MasterAudioGroup : MonoBehaviour
{
	public string busName = string.Empty;

	/// <summary>The variations: the SoundGroupVariations on the children, read again on each use by MasterAudio.</summary>
	public List<SoundGroupVariation> groupVariations = new List<SoundGroupVariation>();

	void Awake()
	{
		FindVariations();
	}

	internal void FindVariations()
	{
		if (groupVariations == null)
		{
			groupVariations = new List<SoundGroupVariation>();
		}
		groupVariations.Clear();
		foreach (Transform child in transform)
		{
			SoundGroupVariation variation = child.GetComponent<SoundGroupVariation>();
			if (variation != null)
			{
				groupVariations.Add(variation);
			}
		}
	}

	/// <summary>The variation named p_variationName, or a random one when no name is given; null (with a
	/// warning) if there is none.</summary>
	internal SoundGroupVariation PickVariation(string p_variationName)
	{
		if (!string.IsNullOrEmpty(p_variationName))
		{
			foreach (SoundGroupVariation variation in groupVariations)
			{
				if (variation.name == p_variationName)
				{
					return variation;
				}
			}
			Debug.LogWarning("MasterAudio: the sound group '" + name + "' has no variation named '" + p_variationName + "'.");
			return null;
		}
		if (groupVariations.Count == 0)
		{
			Debug.LogWarning("MasterAudio: the sound group '" + name + "' has no variations.");
			return null;
		}
		return groupVariations[Random.Range(0, groupVariations.Count)];
	}

	internal void StopAll()
	{
		foreach (SoundGroupVariation variation in groupVariations)
		{
			variation.Stop();
		}
	}
}
