/*
 * Loads scenes either directly or through the load_level scene, keeping the last ten scene names
 * and the parameters handed on to the next scene. In the second route, the static target name
 * survives the scene switch, and a controller's Start loads it asynchronously between two delays.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class LoadLevelController : MonoBehaviour
{
    public const string LoadLevelSceneName = "load_level";
    private const int LevelHistorySize = 10;
    
    static public Queue<string> LevelHistory { get; private set; }
    static public object[] Params;

    static private string m_sceneToLoad;
    
    public float InitialDelay;
    public float FinalDelay;
    
    private GameObject m_rootObject;
    
    static LoadLevelController()
    {
        LevelHistory = new Queue<string>();
    }

    static public void LoadLevel(string p_sceneName, bool p_clean = true, params object[] p_params)
    {
        LevelHistory.Enqueue(p_sceneName);
        // Capped at ten names: the eleventh pushes out the oldest.
        if (LevelHistory.Count > LevelHistorySize)
        {
            LevelHistory.Dequeue();
        }

        Params = p_params;

        if (!p_clean)
            Application.LoadLevel(p_sceneName);
        else
        {
            // Static, so it still holds after the scene change, when a controller's Start reads
            // it.
            m_sceneToLoad = p_sceneName;

            Application.LoadLevel(LoadLevelSceneName);
        }
    }

    IEnumerator LoadSceneCR()
    {
        yield return new WaitForSeconds(InitialDelay);
        
        yield return Application.LoadLevelAsync(m_sceneToLoad);

        yield return new WaitForSeconds(FinalDelay);
        
        Destroy(m_rootObject);
    }

    private void Start()
    {
        StartCoroutine(LoadSceneCR());
    }
}
