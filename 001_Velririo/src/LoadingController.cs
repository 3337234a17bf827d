/*
 * Runs in the loading scene: waits WaitTimeBeforeLoad seconds, then has GameFlowController load
 * its stored target. Without that controller, it loads the gameplay scene directly.
 */
using UnityEngine;
using System.Collections;

public class LoadingController : MonoBehaviour
{
	public GameObject InstructionsCallin;

	public float WaitTimeBeforeLoad = 3.0f;

	void Start ()
	{
		StartCoroutine(WaitForLoad());
	}

	IEnumerator WaitForLoad()
	{
		yield return new WaitForSeconds(WaitTimeBeforeLoad);

		if (GameFlowController.Instance != null)
		{
			GameFlowController.Instance.LoadNextLevel();
		}
		else 
		{
			yield return Application.LoadLevelAsync("gameplay");
		}

		Debug.Log("Loading complete");
	}
}
