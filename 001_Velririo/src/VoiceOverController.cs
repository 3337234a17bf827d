/*
 * Plays voice-over clips through MasterAudio by building group names from the clip type, team
 * names and a lowercased language name. A single instance persists across scene loads; any later
 * duplicate destroys itself in Awake. Every clip except the title clip plays only when
 * Localization.language is in AvailableLanguages. The versus sequence plays player team, "versus",
 * then opponent, waiting on clip lengths between them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class VoiceOverController : MonoBehaviour {
	
	public enum Type {
		None,
		Versus,
		Goal,
		GoldenGoal,
		Title
	}
	
	/// <summary>
	/// Set by the first instance to run Awake.
	/// </summary>
	public static VoiceOverController Instance;
	
	public List<string> AvailableLanguages;
	
	private bool m_audioLoaded;
	private GameMapper.TeamName m_playerTeam;
	private GameMapper.TeamName m_opponentTeam;
	private string m_currentLanguage = string.Empty;
	private bool m_hasTitle;
	
	private void Awake() {
		if (Instance == null) {
			Debug.Log("[VOController] Setting instance");
			Instance = this;
			// Keep this object alive across scene loads.
		    DontDestroyOnLoad(gameObject);
		} else if (Instance != this) {
            // Only one instance may exist.
			Debug.Log("[VOController] Instance exists. Destroying.");
			Destroy(gameObject);
			return;
        }	
	}
	
	private string GetFormatedLanguage() {
		// Looks up the profile's language in knownLanguages and lowercases it, e.g. "English"
		// becomes "english", which yields names like "vo_goal_english".
		return Localization.knownLanguages[GameProfileController.Instance.Language].ToLower();
	}
	
	public void PlayVersusVO() {
		
		if(!AvailableLanguages.Contains(Localization.language)) {
			return;
		}
		
		string lang = GetFormatedLanguage();
		
		string playerVO		= "vo_team_" + GameFlowController.Instance.PlayerTeam.Team.ToString().ToLower() 	+ "_" + lang;
		string opponentVO	= "vo_team_" + GameFlowController.Instance.OpponentTeam.Team.ToString().ToLower() 	+ "_" + lang;
		
		StartCoroutine(VersusVORoutine(playerVO, opponentVO, lang));
	}
	
	public void PlayVO(Type p_type) {
		if (p_type == Type.Title) {
			// The title clip ignores AvailableLanguages: it plays in English if either the
			// localization or the system language is English, and in Portuguese otherwise. The
			// switch below has no Title case, so nothing else plays.
			if (Localization.language.Equals("English") || Application.systemLanguage.ToString() == "English") {
				MasterAudio.PlaySoundAndForget("vo_title_english");
			} else {
				MasterAudio.PlaySoundAndForget("vo_title_portuguese");
			}
		}
		
		if(!AvailableLanguages.Contains(Localization.language)) {
			return;
		}
		
		string lang = GetFormatedLanguage();
	
		switch(p_type) {
			case Type.Goal: 
				MasterAudio.PlaySoundAndForget("vo_goal_"+lang);
			break;
			case Type.GoldenGoal:
				MasterAudio.PlaySoundAndForget("vo_golden_goal_"+lang);
			break;
			case Type.Versus:
				MasterAudio.PlaySoundAndForget("vo_versus_"+lang);
			break;
		}
	
	}
	
	private IEnumerator VersusVORoutine(string p_player, string p_opponent, string p_language) {
		
		MasterAudio.PlaySoundAndForget(p_player);
		
		// The wait uses the length of the group's first variation, so a longer variation that gets
		// picked would overlap the next clip.
		yield return new WaitForSeconds(MasterAudio.GrabGroup(p_player).groupVariations[0].audio.clip.length);
		
		Debug.Log("[VOController] playing Versus");
		MasterAudio.PlaySoundAndForget("vo_versus_"+p_language);
		yield return new WaitForSeconds(MasterAudio.GrabGroup("vo_versus_"+p_language).groupVariations[0].audio.clip.length);
		MasterAudio.PlaySoundAndForget(p_opponent);
		
	}
}
