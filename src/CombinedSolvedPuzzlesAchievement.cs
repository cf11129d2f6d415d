/*
 * Counts solved puzzles and completes staged achievements once the count reaches each stage's
 * threshold. InitAchievements seeds a shared static counter from the saved total and initialises
 * every stage. After that, OnPuzzleCompletion, fed from the puzzle-end event, bumps the counter
 * and lets each stage test itself against it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CombinedSolvedPuzzlesAchievement : AchievementManager.AchievementHandler
{
    [System.Serializable]
    public class CombinedSolvedPuzzlesAchievementStage : AchievementManager.Achievement
    {
        public int threshold;

        public override void InitAchievement(int stage)
        {
            AID = AchievementManager.AchievementID.TotalSolvedPuzzle;
            // The threshold is part of the save key, so a stage with threshold 10 saves under
            // TotalSolvedPuzzle10.
            SaveID = AID.ToString() + threshold.ToString();
            base.InitAchievement(stage);
        }

        public override int GetCurrentValue()
        {
            // Progress shown comes from the saved total, not from the static counter kept below.
            return GameState.GameLevelsCompleted;
        }

        public override int GetRange()
        {
            return threshold;
        }

        public void TryCompletion(int nComplete)
        {
            // Once completed, a stage stays completed.
            if (!Completed)
            {
                if (nComplete >= threshold)
                {
                    //completion
                    Completed = true;
                }
            }
        }
    }

    static int tPuzzleCompleted = 0;
    public List<CombinedSolvedPuzzlesAchievementStage> completionStages;

    #region initialisation
    public override void InitAchievements()
    {
        //initial value
        tPuzzleCompleted = GameState.GameLevelsCompleted;

        for (int k = 0; k < completionStages.Count; k++)
        {
            completionStages[k].InitAchievement(k);
        }
    }
    #endregion

    public override List<AchievementManager.Achievement> GetHandlerAchievements()
    {
        return ConvertAchievements(completionStages);
    }

    public void OnPuzzleCompletion(Puzzle pCompleted)
    {
        if (!pCompleted.Completed)
            return;

        tPuzzleCompleted++;

        foreach (var a in completionStages)
        {
            //check threshold
            a.TryCompletion(tPuzzleCompleted);
        }
    }
}
