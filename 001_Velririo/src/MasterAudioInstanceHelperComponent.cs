/*
 * Destroys this MasterAudio's GameObject unless it is the object MasterAudio.Instance returns.
 */
using UnityEngine;

public class MasterAudioInstanceHelperComponent : MonoBehaviour {
	void Awake()
	{
		MasterAudio master = GetComponent<MasterAudio>();
		
		if(MasterAudio.Instance != master)
		{
			Destroy(master.gameObject);	
		}
	}
}
