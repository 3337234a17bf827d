/*
 * LoadComplete passes straight to Load, which keeps the screen from sleeping and loads the scene
 * named in AgeControlScene.
 */
using UnityEngine;

public class CNLoadingController : MonoBehaviour
{
	public string LoginScene;
	public string AgeControlScene;
	public string TutorialScene;
	public string TitleScene;
	public string ServerScene;
	
	public void OnLoad()
	{
	}
	
	public void LoadComplete()
	{
		Load();
	}
	
	public void Load()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.LoadLevel(AgeControlScene);
	}
}
