/*
 * Static wrapper over PlayerPrefs for settings, progress, time-attack records and achievement
 * flags, each stored under a short fixed key. Getters return a default when a key is missing: true
 * for sound settings, 0 for counts. Booleans are stored as 0 or 1. Deserializing an instance bumps
 * the stored startup count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameState : ISerializationCallbackReceiver
{
    #region Player Preferences
    //startup key
    static string FirstStartKey = "FSK";
    // nStart key
    static string StartCountKey = "SCK";	
	//sfx key
    static string SFXKey = "SFX";
    //menu key
    static string MenuMusicKey = "MMK";
	//game levels key
	static string GameLevelsKey = "GLS";
	//single player level key
	static string SpLevelStatusID = "SPS";
	//time attack keys
	static string TaHighScoreKey = "TAHS";
	static string TaMaxLevelKey = "TAML";
	static string TaMaxSecondsKey = "TAMS";
	#endregion

	public static bool IsFirstStart {
		// Reading this consumes it: the first read writes the key and returns true, and every
		// later read returns false.
		get { if (PlayerPrefs.HasKey(FirstStartKey)) { 
						return false; 
				} else  {
					PlayerPrefs.SetInt(FirstStartKey, 1);
					return true;	
				} 
			}
	}

	//start count management
	public static int StartupCount
	{
		// Reading also creates the key with 1 when it is missing.
		get{ if (PlayerPrefs.HasKey(StartCountKey))
				return PlayerPrefs.GetInt(StartCountKey);
			else {
				PlayerPrefs.SetInt(StartCountKey, 1);
				return 1; 
			}
		} 
		// A set on a missing key stores 1 rather than value. For example, StartupCount++ on a
		// fresh install: the get writes and returns 1, the key now exists, so the set stores 2.
		set{ if (PlayerPrefs.HasKey(StartCountKey)) PlayerPrefs.SetInt(StartCountKey, value); 
				else PlayerPrefs.SetInt(StartCountKey, 1); 
		}
	}

	//save key management
	public static bool SFXEnabled
	{
		get { if (PlayerPrefs.HasKey(SFXKey)) {
						return Convert.ToBoolean(PlayerPrefs.GetInt(SFXKey));
				} else {
						return true;
					}
			}
	}

	public static bool MenuMusicEnabled
	{
		get { if (PlayerPrefs.HasKey(MenuMusicKey)) {
						return Convert.ToBoolean(PlayerPrefs.GetInt(MenuMusicKey));
				} else {
						return true;
					}
			}
	}

	//complete puzzles for mounting total progress bar
	public static int GameLevelsCompleted
	{
		get { if (PlayerPrefs.HasKey(GameLevelsKey)) {
				return PlayerPrefs.GetInt(GameLevelsKey);
			}
			// A missing key means no puzzles completed yet.
			return 0;
			}
	}

	//singleplayer progress
	public static List<int> SinglePlayerCompletePuzzles
	{
		get {
			// Builds a new list from the prefs on every read.
			return LoadSPLevelStatus();
		}
	}

	public static int TimeAttackHighScore
	{
		get { if (PlayerPrefs.HasKey(TaHighScoreKey)) {
				return PlayerPrefs.GetInt(TaHighScoreKey);
			}
			return 0;
			}
	}
	public static int TimeAttackMaxLevel
	{
		get { if (PlayerPrefs.HasKey(TaMaxLevelKey)) {
				return PlayerPrefs.GetInt(TaMaxLevelKey);
			}
			return 0;
			}
	}
	public static int TimeAttackMaxSeconds
	{
		get { if (PlayerPrefs.HasKey(TaMaxSecondsKey)) {
				return PlayerPrefs.GetInt(TaMaxSecondsKey);
			}
			return 0;
			}
	}

	#region set state
	public static void SetMenuMusicStatus(bool status) {
		PlayerPrefs.SetInt(MenuMusicKey, Convert.ToInt32(status));
		PlayerPrefs.Save();
	}
	
	public static void SetSFXStatus(bool status) {
		PlayerPrefs.SetInt(SFXKey, Convert.ToInt32(status));
		PlayerPrefs.Save();
	}

	public static void SetGameLevelsStatus(int totalPuzzlesCompleted) {
		PlayerPrefs.SetInt(GameLevelsKey, totalPuzzlesCompleted);
		PlayerPrefs.Save();
	}

	public static void SetSinglePlayerStatus(int nCompletePuzzle, int nCompleteStage) {
		PlayerPrefs.SetInt(GetSpLevelKey(nCompletePuzzle), nCompleteStage);
		PlayerPrefs.Save();
	}

	public static void SetTimeAttackStatus( int HighScore,  int MaxLevel,  int MaxSeconds) {
		PlayerPrefs.SetInt(TaHighScoreKey, HighScore);
		PlayerPrefs.SetInt(TaMaxLevelKey, MaxLevel);
		PlayerPrefs.SetInt(TaMaxSecondsKey, MaxSeconds);
		PlayerPrefs.Save();
	}

    /// <summary>
    /// value is true for completion
    /// </summary>
    /// <param name="achievementID"></param>
    /// <param name="state"></param>
	public static void SetAchievement(string achievementID, bool state)
	{
		PlayerPrefs.SetInt(achievementID, Convert.ToInt32(state));
	}

    public static bool GetAchievement(string achievementID)
    {
        if (!PlayerPrefs.HasKey(achievementID))
            return false;

        return Convert.ToBoolean(PlayerPrefs.GetInt(achievementID));
    }

	#endregion

	#region internal Logic
	static string GetSpLevelKey(int nCPuzzle) {
		// Keys are the prefix plus the puzzle index with no separator, so index 4 gives SPS4.
		return string.Format("{0}{1}", SpLevelStatusID, nCPuzzle);
	}

	static List<int> LoadSPLevelStatus() {
		List<int> tList = new List<int>();
		int k = 0;
		// Reads keys from index 0 upward and stops at the first missing one, so if index 1 was
		// never set, entries at 2 and later are not returned.
		while(true) {
			string tKey = GetSpLevelKey(k);

			if (!PlayerPrefs.HasKey(tKey))
				break;

			int nCPStage = PlayerPrefs.GetInt(tKey);
			tList.Add(nCPStage);
			k++;
		}
		return tList;
	}
	#endregion

	#region Serialization
	public void OnBeforeSerialize() {}

	/// <summary>
	/// Runs each time Unity deserializes an instance; see the StartupCount setter for how the first
	/// increment behaves.
	/// </summary>
	public void OnAfterDeserialize() 
	{
		//safe current startup value (reduce prefs calls)
		StartupCount++;               
	}
	#endregion
}
