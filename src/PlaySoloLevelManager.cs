/*
 * Runs one solo puzzle attempt. Show starts a countdown that displays the puzzle shortly before
 * its level timer starts, and LateUpdate then watches the puzzle every frame. While the puzzle
 * runs, the remaining time and the reward tiers still reachable are shown. Once it is completed or
 * its time runs out, the puzzle is hidden and reset and the result screen opens, and the reached
 * stage is saved on success.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlaySoloLevelManager : IScreen {

	public GameObject LevelStartDelayTimer;
	public float CountdownTime = 3f;
	public float preBuildTime = 0.2f;
	public LevelManager SoloPlayLevelManager;
	public SoloResultScreenManager ResultScreenManager;
	public Image[] CurrentAchievementStatusImages;
	public GameObject Timer;
	public Text TimerText;
	public string LevelTextId;
	public Text LevelText;
	private float startCountdownTime;
	/// <summary>
	/// Index of the last tier image hidden; 3 means none is lost yet, as set by ResetCurrentResult.
	/// </summary>
	private int currentResult = 2;
	private int prevResult = -1;
	private bool lastSecondsActive;
	
	public override void Show()
	{
		base.Show ();
		
		enabled = true;
		lastSecondsActive = false;
		ResetCurrentResult();

		StartCoroutine(CountdownStartTimer(SoloPlayLevelManager.CurrentActivePuzzleButton));
		// Level numbers are shown one-based.
		LevelText.text = LevelTextId + (SoloPlayLevelManager.CurrentActivePuzzleButton.Id + 1).ToString();
		MovementHandler.SetMovement(true);
	}
	
	public override void Return()
	{
        if (!gameObject.activeSelf)
            return;

        SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.HidePuzzle();
		LevelStartDelayTimer.SetActive (false);
		// Stops the countdown, so it can neither show the puzzle nor start its timer after
		// leaving.
		StopAllCoroutines ();
		Game.StopSounds ();
		base.Return ();
	}
	
	public override void Close()
	{
		base.Close ();
	}	

	private IEnumerator CountdownStartTimer(GameLevelButton caller) {
		startCountdownTime = Time.realtimeSinceStartup;
		LevelStartDelayTimer.SetActive (true);
		Game.PlaySound (SoundType.countDown);
		bool puzzleShown = false;

		while (true) {
			float currentTime = Time.realtimeSinceStartup - startCountdownTime;
			// Whole seconds left, rounded up: with CountdownTime 3, 0.4 s in shows 3 and 2.9 s in
			// shows 1.
			int countDown = (int)(CountdownTime - currentTime) + 1;
			LevelStartDelayTimer.GetComponentInChildren<Text>().text = countDown.ToString();
			// The puzzle appears preBuildTime early, 2.8 s into a 3 s countdown by default. This
			// branch does not yield, so the loop runs again at once and starts the timer in a
			// later pass.
			if (currentTime >= CountdownTime - preBuildTime && !puzzleShown) {
				SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.ShowPuzzle();
				puzzleShown = true;
			}
			else if(currentTime >= CountdownTime) {
				MovementHandler.SetMovement(true);
				caller.PuzzleRef.StartLevelTimer();
				LevelStartDelayTimer.SetActive (false);
				break;
			}
			else {
				yield return new WaitForEndOfFrame();
			}
		}

		Game.PlaySound (SoundType.timeStart);

		yield return null;
	}

	private void ResetCurrentResult()
	{
		foreach (Image img in CurrentAchievementStatusImages) 
		{
			// Every tier image gets the button's sprite again. The counters are set inside the
			// loop, so an empty array leaves them unchanged.
			img.sprite = SoloPlayLevelManager.CurrentActivePuzzleButton.lSprite;
		    img.gameObject.SetActive(true);    
			prevResult = 3;
			currentResult = 3;
		}
	}
	
	private void LateUpdate()
	{		
		if(SoloPlayLevelManager.CurrentActivePuzzleButton != null) {
			// The warning sound plays once per attempt, when CurrentTime comes within 10 of
			// MaxCompletionTime.
			if( !lastSecondsActive && SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.CurrentTime >= SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.MaxCompletionTime - 10) {
				Game.PlaySound (SoundType.timeRunningOut);
				lastSecondsActive = true;
			}

			if(SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.Completed ||
			   SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.CurrentTime >= SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.MaxCompletionTime)
			{
				Game.StopSounds();
				// caller keeps the finished button even if EnableNextPuzzle moves
				// CurrentActivePuzzleButton, and the achievements receive both.
				GameLevelButton caller = SoloPlayLevelManager.CurrentActivePuzzleButton;
				SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.HidePuzzle();
				if(SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.Completed)
				{
					Game.PlaySound (SoundType.puzzleCompletion);
					// The stage rises as the time drops. With L1 at 20 and L2 at 40, a time of 30
					// gives stage 2, and 15 gives stage 3 because the later check overrides.
					int stage = 1;
										
					if(SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.CompletionTime < SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.L2CompletionRewardTime)
						stage = 2;
					
					if(SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.CompletionTime < SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.L1CompletionRewardTime)
						stage = 3;

					caller.SetCompletionStage(stage);			
					SoloPlayLevelManager.EnableNextPuzzle();
					GameState.SetSinglePlayerStatus(caller.Id, caller.cStage);
					SoloPlayLevelManager.SinglePlayerAchievements.OnPuzzleCompleted(caller, SoloPlayLevelManager.CurrentActivePuzzleButton);

					ResultScreenManager.EnableScreen(true, caller);
                    enabled = false;
				} else {
					Game.StopSounds();
					Game.PlaySound (SoundType.timeout2);
					ResultScreenManager.EnableScreen(false, SoloPlayLevelManager.CurrentActivePuzzleButton);
				}
				if(SoloPlayLevelManager.CurrentActivePuzzleButton != null) {
					SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.ResetPuzzle();
				}
				lastSecondsActive = false;
				MovementHandler.SetMovement(false);
			}
			else
			{				
				// Remaining time with one decimal.
				TimerText.text = (SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.MaxCompletionTime - SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.CurrentTime).ToString("0.0");
				// Tiers are lost as time passes: past L1 gives 2 and past L2 gives 1, while below
				// L1 the value from ResetCurrentResult stays.
				if(SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.CurrentTime > SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.MaxCompletionTime) {
					currentResult = 0;
				} else if(SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.CurrentTime > SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.L2CompletionRewardTime) {
					currentResult = 1;
				} else if(SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.CurrentTime > SoloPlayLevelManager.CurrentActivePuzzleButton.PuzzleRef.L1CompletionRewardTime) {
					currentResult = 2;
				}
				
				// Each change hides the tier image at the new index, so the array needs at least
				// three entries.
				if(currentResult != prevResult)
				{
					CurrentAchievementStatusImages[currentResult].gameObject.SetActive (false);
					prevResult = currentResult;
				}
			}
		}
	}
}
