using UnityEngine;
using System.Collections.Generic;

public class CutsceneCameraComponent : MonoBehaviour 
{
	//HACK: This component is used as a work around so one object can disable another globally until the camera cutscenes are rewritten
	public List<GameObject> ObjectsToDisable;

	void OnEnable()
	{
		if( ObjectsToDisable == null || ObjectsToDisable.Count == 0 ) { return; }
		
		for( int i = 0; i < ObjectsToDisable.Count; i++ )
		{
			if( ObjectsToDisable[i].activeSelf == false ) { ObjectsToDisable[i].SetActive( true ); }
		}
	}

	void OnDisable()
	{
		if( ObjectsToDisable == null || ObjectsToDisable.Count == 0 ) { return; }
		
		for( int i = 0; i < ObjectsToDisable.Count; i++ )
		{
			if( ObjectsToDisable[i].activeSelf == true ) { ObjectsToDisable[i].SetActive( false ); }
		}
	}
}
