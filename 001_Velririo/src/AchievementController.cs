/*
 * Keeps the player's unlocked achievements as bit flags and shows a popup for each new one. Child
 * AchievementCondition components raise the AchievementUnlocked event. EventAchievementUnlocked
 * then sets that bit once, saves the profile, reports the badge and queues the condition.
 * ShowAchievements empties the queue one popup at a time. ShowAchievement builds each popup, and
 * named child objects animate it in and out when they receive OnClick.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementController : MonoBehaviour
{
	private struct BadgeDescription
	{
		public string BadgeIcon;
		public string BadgeName;
	}
	
	public GameObject AchievementPopup;
	private GameObject m_UIRoot;

	public static AchievementController Instance;
	
	private AchievementCondition[] m_achievements;
	private Achievement m_achievementsAcquired;
	
	private bool m_showingAchievements;

	private Transform m_window;
	
	private Queue<AchievementCondition> m_newAchievementQueue;

	void Awake()
	{
		// The first instance survives scene loads, and any later one destroys its own GameObject.
		if(Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if(Instance != this)
		{
			Destroy(gameObject);
		}
		
		m_UIRoot = UICamera.mainCamera.gameObject;
		
		m_newAchievementQueue = new Queue<AchievementCondition>();

		GameEventController.RegisterForEvent(gameObject, GameEventType.AchievementUnlocked, "EventAchievementUnlocked");

		m_showingAchievements = false;
	}
	
	void Start()
	{
		m_achievements = GetComponentsInChildren<AchievementCondition>(true);
		
		// validate achievement types
		HashSet<Achievement> achievementSet = new HashSet<Achievement>();
		
		bool success = true;
		
		foreach(AchievementCondition achievement in m_achievements)
		{
			// Add is evaluated before the && so every ID is still added after a duplicate has
			// turned success false.
			success = achievementSet.Add(achievement.AchievementID) && success;
		}
		
		if(!success)
		{
			Debug.Log("AchievementController has multiple achievements of the same type.");
		}
		
		if(achievementSet.RemoveWhere(delegate(Achievement a){ return a == Achievement.None; }) > 0)
		{
			Debug.Log("AchievementController has an achievement without a proper ID.");
		}
		
		// since the achievement controller sets up listeners in its awake method, it must be set to run before the normal gameobjects in the execution order.
		m_achievementsAcquired = Achievement.None;
		// The profile stores the flags as an int, and every bit it holds counts as already
		// acquired.
		m_achievementsAcquired = (Achievement)GameProfileController.Instance.Data.Achievements;
	}

	private void EventAchievementUnlocked(object[] p_params)
	{
		if(p_params == null || p_params.Length < 1 || !(p_params[0] is AchievementCondition))
		{
			return;
		}
		
		AchievementCondition achievement = (AchievementCondition)p_params[0];
		
		// verify that we haven't unlocked it yet (catch for multiple unlocking)
		if((m_achievementsAcquired & achievement.AchievementID) == 0)
		{
			// Setting the bit makes the check above ignore later events for the same achievement,
			// so it is saved, reported and queued only once.
			m_achievementsAcquired |= achievement.AchievementID;
			
			GameProfileController.Instance.Data.Achievements = (int)m_achievementsAcquired;

			GameProfileController.Instance.SaveProfile();
		
			CNGameTracking.SendBadge(AchievementCondition.AchievementIDToCNID(achievement.AchievementID).ToString());

			m_newAchievementQueue.Enqueue(achievement);

			// Only one ShowAchievements coroutine runs at a time; while it runs, new unlocks just
			// join its queue.
			if(!m_showingAchievements)
			{
				StartCoroutine(ShowAchievements());
			}
		}
	}
	
	private IEnumerator ShowAchievements()
	{
		m_showingAchievements = true;
		
		while(Instance.m_newAchievementQueue.Count > 0)
		{
			ShowAchievement(Instance.m_newAchievementQueue.Dequeue());
			
			// Each popup stays 6 seconds before the call-out click. Shows are serialized, so
			// m_window is still this popup's window.
			yield return new WaitForSeconds(6.0f);

			m_window.Find("_call_out_itself").SendMessage("OnClick");
		}
		
		m_showingAchievements = false;
	}
	
	private void ShowAchievement(AchievementCondition p_achievement)
	{
		// The popup goes under the UI camera's object at z -500. Only the sprite named badge and
		// the label named Label are filled from the condition.
		GameObject tempObj = (GameObject)GameObject.Instantiate(Instance.AchievementPopup);

		if(Instance.m_UIRoot == null)
		{
			m_UIRoot = UICamera.mainCamera.gameObject;
		}
		
		tempObj.transform.parent = Instance.m_UIRoot.transform;
		tempObj.transform.localScale = Vector3.one;

		Vector3 oldPosition = tempObj.transform.localPosition;
		tempObj.transform.localPosition = new Vector3(oldPosition.x, oldPosition.y, -500);
		
		UISprite[] sprites = tempObj.GetComponentsInChildren<UISprite>(true);
		UILabel[] labels = tempObj.GetComponentsInChildren<UILabel>(true);

		for(int i = 0; i < sprites.Length; i++)
		{
			if(sprites[i].gameObject.name == "badge")
			{
				sprites[i].spriteName = p_achievement.BadgeIcon;
			}
		}
		
		for(int i = 0; i < labels.Length; i++)
		{
			if(labels[i].gameObject.name == "Label")
			{
				labels[i].text = Localization.Get(p_achievement.BadgeName);
			}
		}
		
		tempObj.SetActive(true);
		
		m_window = tempObj.transform.Find("window");
		// The call-in click waits 0.1 seconds, after the popup has been activated.
		StartCoroutine(YieldForAnimation());
		
		MasterAudio.PlaySoundAndForget("sfx_achievement");
		
		// don't destroy it too early so that pops can overlap a little bit
		Destroy(tempObj, 7.0f);
	}
	
	private IEnumerator YieldForAnimation()
	{
		yield return new WaitForSeconds(0.1f);
		
		m_window.Find("_call_in_itself").SendMessage("OnClick");
	}
	
	public static void DebugAchievements()
	{
		GameProfileController.Instance.Data.Achievements = 0;
		
		// Conditions are triggered in child order, one per call. With 6 conditions the index
		// becomes 6 after the sixth call and wraps to 0.
		int achievementIndex = Instance.m_debugAchievementIndex++;

		Instance.m_achievements[achievementIndex].DebugAchievementUnlocked();
		
		if(Instance.m_debugAchievementIndex >= Instance.m_achievements.Length)
		{
			Instance.m_debugAchievementIndex = 0;
		}
		
		Debug.Log("Achievement unlocked by debug: " + Instance.m_achievements[achievementIndex].BadgeName);
	}

	void Update()
	{
		// The debug key is for development builds only: it clears the saved achievements.
		if(Debug.isDebugBuild && Input.GetKeyDown(KeyCode.U))
		{
			DebugAchievements();
		}
	}
	
	/// <summary>
	/// Index of the next condition DebugAchievements triggers; starts at 0.
	/// </summary>
	private int m_debugAchievementIndex;
}
