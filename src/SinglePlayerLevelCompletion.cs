/*
 * Defines the single-player achievements for finishing all levels, finishing each stage and
 * getting perfect scores, with progress counted from the level manager's buttons. InitAchievements
 * stores the level manager in a shared static field that every achievement's range and value
 * methods use, so it must run first. OnPuzzleCompleted passes each finished button and the one
 * after it to every achievement to decide completion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;






[Serializable]
public class SinglePlayerLevelCompletion : AchievementManager.AchievementHandler {
	
	[Serializable]
	public class TotalLevelCompletion : AchievementManager.Achievement {
		
		public LevelManager lManager;

		
		public override void InitAchievement(int stage) {
			
			AID = AchievementManager.AchievementID.SP_LevelsComplete;
			SaveID = AID.ToString() + "0";
			base.InitAchievement(stage);
			
		}
		
		public override int GetRange () {
			
			// The range sums stages 0 to 2 only; levels with any other reward type are not
			// counted.
			int nLevels = lMgr.GetRangeOfLevelStage(0);
			nLevels += lMgr.GetRangeOfLevelStage(1);
			nLevels += lMgr.GetRangeOfLevelStage(2);
			return nLevels;
			
		}
		
		public override int GetCurrentValue () {
			

			int nComplete = lMgr.GetNumberOfLevelsCompleted(0);
			nComplete += lMgr.GetNumberOfLevelsCompleted(1);
			nComplete += lMgr.GetNumberOfLevelsCompleted(2);

			return nComplete;
		}
		
		public void TryCompletion( GameLevelButton GLComplete, GameLevelButton GLNext ) {
			
			// Completion is set when the finished level has no successor, without checking the
			// other levels.
			if (GLNext == null) {
				Completed = true;
			}
			
			
		}
		
	}
	
	
	
	[Serializable]
	public class TotalStageLevelCompletion : AchievementManager.Achievement {

		public int stage;
		
		public override void InitAchievement(int stage) {
			
			AID = AchievementManager.AchievementID.SP_LevelsStageComplete;
			this.stage = stage;
			// SaveID joins the achievement id with the stage index, keeping each stage's saved
			// state apart.
			SaveID = AID.ToString() + stage.ToString();
			base.InitAchievement(stage);
		}
		
		public override int GetRange () {
			
			int nLevels = lMgr.GetRangeOfLevelStage(stage);
			return nLevels;
			
		}
		
		public override int GetCurrentValue () {
			

			int nComplete = lMgr.GetNumberOfLevelsCompleted(stage);

			return nComplete;
		}
		
		public void TryCompletion(  GameLevelButton GLComplete, GameLevelButton GLNext) {
			
			// Only completions in this achievement's stage matter; the stage counts as done when
			// the next level is missing or has a different reward type. For example, finishing the
			// last stage-1 button when the next one is stage 2 completes stage 1.
			if (GLComplete.PuzzleRef.GemRewardType != stage) {
				return;
			} else {
				
				if (GLNext == null) {
					Completed = true;
				} else if (GLComplete.PuzzleRef.GemRewardType != GLNext.PuzzleRef.GemRewardType ){
					Completed = true;
				}
			}
		}
		
		
	}
	
	[Serializable]
	public class TotalPerfectStageLevelCompletion : AchievementManager.Achievement {
		
		public override void InitAchievement(int stage) {
			
			AID = AchievementManager.AchievementID.SP_LevelsPerfectStageComplete;
			SaveID = AID.ToString() + "0";
			base.InitAchievement(stage);
		}
		
		public override int GetRange () {
			
			int nLevels = lMgr.GetRangeOfLevelStage(0);
			nLevels += lMgr.GetRangeOfLevelStage(1);
			nLevels += lMgr.GetRangeOfLevelStage(2);
			return nLevels;
			
		}
		
		public override int GetCurrentValue () {
			

			int nComplete = lMgr.GetNumberOfPerfectLevels(0);
			nComplete += lMgr.GetNumberOfPerfectLevels(1);
			nComplete += lMgr.GetNumberOfPerfectLevels(2);

			return nComplete;
		}
		
		public void TryCompletion( GameLevelButton GLComplete, GameLevelButton GLNext ) {
			
			// Scans every sibling under the finished button's parent and completes only if all
			// have cStage 3; the first non-perfect one stops the scan.
			Transform parent = GLComplete.transform.parent;
			bool complete = true;

			foreach(Transform child in parent) {	
				GameLevelButton GL = child.GetComponent<GameLevelButton>();
				
				if (GL.cStage != 3) {
					complete = false;
					break;
				}
			}
			
			// Assigned directly, so this can also set Completed back to false.
			Completed = complete;
		}
		
	}
	
	
	private const int ACH_OFFSET = 2;					// The Offset from the enum to the first achievement
	
	public LevelManager LManager;						// The level manager
	
	public TotalLevelCompletion AllLevelsCompleteAchievement;
	public TotalPerfectStageLevelCompletion AllLevelsPerfectCompleteAchievement;
	public List<TotalStageLevelCompletion> AllStageLevelsCompleteAchievement;
	
	/// <summary>
	/// Static so the nested achievement classes can reach it; it is shared across all handler
	/// instances.
	/// </summary>
	protected static LevelManager lMgr;
	
	public override void InitAchievements () {
		lMgr = LManager;

		// Stage -1 is passed to the achievements that span all stages, while list entries receive
		// their index as their stage.
		AllLevelsCompleteAchievement.InitAchievement(-1);
		AllLevelsPerfectCompleteAchievement.InitAchievement(-1);
		for (int i = 0; i < AllStageLevelsCompleteAchievement.Count; i++) {
			TotalStageLevelCompletion TotalLevel = AllStageLevelsCompleteAchievement[i];
			TotalLevel.InitAchievement(i);
		} 
		
		
	}
	
	public override  List<AchievementManager.Achievement> GetHandlerAchievements () {
		List<AchievementManager.Achievement> AchievementCollection = new List<AchievementManager.Achievement>(); 
		AchievementCollection.Add(AllLevelsCompleteAchievement);
		AchievementCollection.Add(AllLevelsPerfectCompleteAchievement);
		AchievementCollection.AddRange(ConvertAchievements(AllStageLevelsCompleteAchievement));
		return AchievementCollection;
	}
	
	public void OnPuzzleCompleted(  GameLevelButton GLComplete, GameLevelButton GLNext) {
		
		AllLevelsCompleteAchievement.TryCompletion( GLComplete, GLNext);
		AllLevelsPerfectCompleteAchievement.TryCompletion( GLComplete, GLNext);
		
		foreach (TotalStageLevelCompletion Stage in AllStageLevelsCompleteAchievement) {
			Stage.TryCompletion( GLComplete, GLNext);
		}
		
	}
	
}
