/*
 * Passes scores and badges to the hosting web page through Application.ExternalCall, calling two
 * page functions for each; Track, SendTracking, GetBadgeID and UpdateTimer do nothing or return a
 * constant.
 */
using UnityEngine;

public class CNGameTracking : MonoBehaviour
{
	public static bool				CNStart;
	public static bool				CNInit;
	public static bool 				CNPlay;

	private static float 			m_CNTimer;
	
	public static void Track(string p_type)
	{
	}
	
	private static void SendTracking(string p_type)
	{
	}
	
	public static void SendScore(int p_score)
	{
		Debug.Log("Sending Score: " + p_score);
		Application.ExternalCall("TopScoresModuleComm.onScore", p_score);
		Application.ExternalCall("cnlaGames.setPoints", p_score );
	}

	public static void SendBadge(string p_badge)
	{
		Debug.Log("Sending Badge: " + p_badge);
		// The badge goes out as a stat with ",1" appended, so "abc" becomes "abc,1"; the second
		// call sends it again with a fixed prefix.
		Application.ExternalCall("AchievementUnityComm.doSendStat", p_badge+",1");
		Application.ExternalCall("cnlaGames.notifyAction", "Copatoon_"+p_badge);
	}
	
	private static int GetBadgeID(string p_badge)
	{
		return 0;
	}
	
	public static void UpdateTimer(float p_deltaTime)
	{
	}
}
