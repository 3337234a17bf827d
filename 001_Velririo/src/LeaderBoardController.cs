/*
 * Keeps rank counters in the game profile: handlers registered with GameEventController add to
 * goals, tackles or points and save the profile after each change.
 */
using UnityEngine;
using Services;

public class LeaderBoardController : MonoBehaviour {

    public static LeaderBoardController Instance;

	// Use this for initialization
	void Awake () 
    {
        // The first instance is kept; any later one destroys its whole GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
	}

    void Start() 
    {
        // SendMessage finds handlers by these method names, so a rename must match here; e.g.
        // TackleOponent events reach TackledOponent.
        GameEventController.RegisterForEvent(this.gameObject, GameEventType.GoalScored, "GoalScored");
        GameEventController.RegisterForEvent(this.gameObject, GameEventType.TackleOponent, "TackledOponent");
        GameEventController.RegisterForEvent(this.gameObject, GameEventType.MatchLost, "MatchLost");
        GameEventController.RegisterForEvent(this.gameObject, GameEventType.MatchWon, "MatchWon");    
    }

    void GoalScored(object[] p_params)
    {
		GameProfileController.Instance.Data.RankGoals++;
        GameProfileController.Instance.SaveProfile();
    }

    void TackledOponent(object[] p_params)
    {
		GameProfileController.Instance.Data.RankTackles++;
        GameProfileController.Instance.SaveProfile();
    }

    void MatchLost(object[] p_params)
    {
		GameProfileController.Instance.Data.RankPoints++;
        GameProfileController.Instance.SaveProfile();
    }

    void MatchWon(object[] p_params)
    {
		// A win counts 3 points and a loss 1, so two wins and one loss give 7.
		GameProfileController.Instance.Data.RankPoints += 3;
        GameProfileController.Instance.SaveProfile();
    }
}
