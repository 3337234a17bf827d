/*
 * Keeps one player's settings and progress as a ScriptableObject. Reset puts the tracked values
 * back to their defaults and wipes all PlayerPrefs; UpdateProfile copies another profile's values
 * in field by field, so anything holding this object keeps seeing the same instance; ToString and
 * Print write a summary to the log. Each of these runs a shared part first, then a private
 * project-specific part covering captains, multiplayer stats, rank counts and region.
 */
using UnityEngine;
using System;
using System.Text;

[Serializable]
public class EncapsulatedDouble
{
    public double Value;
}

public class GameProfile : ScriptableObject
{
    public bool TutorialComplete;

    /// <summary>
    /// Time.time stamps: Reset sets ResetTime and UpdateProfile sets CopyTime; neither is copied
    /// from another profile, and neither method writes BirthTime.
    /// </summary>
    public double BirthTime;
    public double ResetTime;
    public double CopyTime;

    public double PlayTime;

    public bool Sound = true;
    public bool Music = true;
    public bool VoiceOvers = true;

    //Age Gate
    public string Region;

    public int Achievements;
    public bool ConfirmedAge;
    public bool UnlockMultiplayer;

    public int ReportedAge;

    /// <summary>
    /// One completion flag per value of GameMapper.CharacterName.
    /// </summary>
    public bool[] CaptainsCompleted = new bool[System.Enum.GetValues(typeof(GameMapper.CharacterName)).Length];
    
    public int GoalsScoredMultiplayer;
    public int MatchesWonMultiplayer;
    public int TacklesHitInMultiplayer;
    public int GoalsScoredWithMinionsInMultiplayer;
    public int MultiplayerMatchesWonByGoldenGoal;

    public int SelectedLanguage;
    
    public int RankPoints = 0;
    public int RankGoals = 0;
    public int RankTackles = 0;
    
    private void DebugLog(object s)
    {
        Debug.Log(s);
    }

    /// <summary>
    /// Leaves SelectedLanguage, BirthTime and CopyTime untouched. PlayerPrefs.DeleteAll clears
    /// every stored key, not just the profile, so the profile is gone from disk until it is saved
    /// again.
    /// </summary>
    public void Reset()
    {
        DebugLog("[BEFORE RESET] " + this.ToString());

        DebugLog("Creating new Profile.");
        
        this.ResetTime = Time.time;
        this.name = "profile@" + this.ResetTime;

        this.TutorialComplete = false;

        this.PlayTime = 0;

        this.Music = true;
        this.Sound = true;
        this.VoiceOvers = true;

        this.Achievements = 0;
        
        this.ConfirmedAge = false;
        this.UnlockMultiplayer = false;
       
        this.ReportedAge = 0;

        this.ProjectSpecificReset();

        PlayerPrefs.DeleteAll();

        DebugLog("[AFTER RESET] " + this.ToString());
    }

    /// <summary>
    /// Takes p's values but keeps this profile's BirthTime and ResetTime; a null p throws on the
    /// first field read.
    /// </summary>
    public void UpdateProfile(GameProfile p)
    {
        DebugLog("[UPDATE FROM] " + this.ToString());
        DebugLog("[UPDATE TO] " + p);

        this.CopyTime = Time.time;
        this.name = "profile@" + this.CopyTime;

        this.TutorialComplete = p.TutorialComplete;

        this.PlayTime = p.PlayTime;

        this.Sound = p.Sound;
        this.Music = p.Music;
        this.VoiceOvers = p.VoiceOvers;

        this.Achievements = p.Achievements;

        this.ConfirmedAge = p.ConfirmedAge;
        this.UnlockMultiplayer = p.UnlockMultiplayer;

        this.ReportedAge = p.ReportedAge;
        
        this.ProjectSpecificUpdateProfile(p);

        DebugLog("[UPDATE FINISHED] " + this.ToString());
    }
    
    public override string ToString()
    {
        StringBuilder s = new StringBuilder();

        s.AppendLine("PLAYER PROFILE: " + this.name);
        s.Append("   - ").Append("PlayTime: ").AppendLine(this.PlayTime.ToString());
        s.Append("   - ").Append("TutorialComplete: ").AppendLine(this.TutorialComplete.ToString());
        s.Append("   - ").Append("Sound: ").AppendLine(this.Sound.ToString());
        s.Append("   - ").Append("Music: ").AppendLine(this.Music.ToString());
        s.Append("   - ").Append("BirthTime: ").AppendLine(this.BirthTime.ToString());
        s.Append("   - ").Append("ResetTime: ").AppendLine(this.ResetTime.ToString());
        s.Append("   - ").Append("CopyTime: ").AppendLine(this.CopyTime.ToString());

        s.AppendLine(this.ProjectSpecificToString());

        return s.ToString();
    }

    [ContextMenu("Print")]
    public void Print()
    {
        Debug.Log(ToString());
    }

    private void ProjectSpecificReset()
    {
        CaptainsCompleted = new bool[System.Enum.GetValues(typeof(GameMapper.CharacterName)).Length];
        
        GoalsScoredMultiplayer = 0;
        MatchesWonMultiplayer = 0;
        TacklesHitInMultiplayer = 0;
        GoalsScoredWithMinionsInMultiplayer = 0; 
        MultiplayerMatchesWonByGoldenGoal = 0;

        RankGoals = 0;
        RankPoints = 0;
        RankTackles = 0;

        Region = "";

    }

    private void ProjectSpecificUpdateProfile(GameProfile p)
    {
        // Copies as many flags as p holds: a longer source array throws, and a shorter one leaves
        // the remaining flags as they were.
        Array.Copy(p.CaptainsCompleted, this.CaptainsCompleted, p.CaptainsCompleted.Length);
        
        GoalsScoredMultiplayer = p.GoalsScoredMultiplayer;
        MatchesWonMultiplayer = p.MatchesWonMultiplayer;
        TacklesHitInMultiplayer = p.TacklesHitInMultiplayer;
        GoalsScoredWithMinionsInMultiplayer = p.GoalsScoredWithMinionsInMultiplayer;
        MultiplayerMatchesWonByGoldenGoal = p.MultiplayerMatchesWonByGoldenGoal;

        SelectedLanguage = p.SelectedLanguage;

        RankGoals = p.RankGoals;
        RankPoints = p.RankPoints;
        RankTackles = p.RankTackles;

        Region = p.Region;
    }

    private string ProjectSpecificToString()
    {
        StringBuilder s = new StringBuilder();

        // A profile starts with one flag per captain, so there is always an array to list.
        s.AppendLine("CAPTAINS: " + CaptainsCompleted.Length);
        for (int i = 0; i < CaptainsCompleted.Length; ++i)
        {
            s.Append("   - ").Append("CAPTAINS[" + i + "]: ").AppendLine(CaptainsCompleted[i].ToString());
        }

        return s.ToString();
    }
}
