/*
 * Runs a timed mode in which the player solves randomly chosen puzzles one after another against a
 * single clock. StartGame resets state and sets startnew. The next LateUpdate launches the
 * StartTimeAttack countdown, which sets started when it ends; LateUpdate then shows the first
 * puzzle, advances the clock each frame and calls GameOver once time runs out. When a puzzle is
 * completed, the component is disabled while OnPuzzleCompletionRoutine scores it, credits bonus
 * time, shows the next puzzle and re-enables the component. Nested achievement types follow
 * points, perfect streaks and puzzle counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TimeAttackManager : IScreen {
	public CardGrid overrideCardGridPrefab;

	public bool addTime;
	public float GameTime;
	/// <summary>
	/// Real-time reference for the clock; set by the countdown and set again when the first puzzle
	/// appears, so countdown time is not charged to the player.
	/// </summary>
	private float startTime;
	private float currentTime;
	/// <summary>
	/// Seconds subtracted from elapsed time: the length of each completion message plus each
	/// puzzle's bonus seconds.
	/// </summary>
	private float bonusTime;

	public GameObject LevelStartDelayTimer;
	public float CountdownTime = 3.0f;
	public GameLevels LevelContainer;

	public Text RemainingTimeText;
	public Text BonusTimeText;
	public Text CompletionMessageText;
	public Text PerfectCompletionMessageText;
	public Text CurrentScoreText;
	
	public Text HighScoreText;

	public GameObject PlayUI;

	public GameObject ResultPage;
	public Text HighScoreResultText;
	public Text LevelResultText;

	public float CompletionMessageTime = 1.5f;

	public float BonusTimeDelay = 1.0f;


	private Coroutine currentShowMessageCoroutine;

	private bool started;
	/// <summary>
	/// Set by StartGame so the next LateUpdate starts the countdown coroutine exactly once.
	/// </summary>
	private bool startnew;
	/// <summary>
	/// True once the running-out sound has played for the current stretch under ten seconds
	/// remaining.
	/// </summary>
	private bool lastSeconds;

	private int currentScore;
	private int highScore;
	
	/// <summary>
	/// Puzzle-count thresholds read from index 1 upward by GetCurrentSolveCount; entry 0 is never
	/// compared.
	/// </summary>
	public List<int> LevelLimits;
	/// <summary>
	/// Indexed by a puzzle's solution tile count minus StartSolveCount, so a puzzle with
	/// StartSolveCount tiles uses entry 0.
	/// </summary>
	public List<int> BonusSeconds;

	public int StartSolveCount = 3;

	/// <summary>
	/// -1 means no puzzle has been shown yet; afterwards it equals the number of puzzles completed
	/// in this run.
	/// </summary>
	private int currentActivePuzzle = -1;

	private Puzzle currentPuzzle;


	public int PerfectionPointMultiplier;
	public int LevelCompletionPoints;
	public float LevelCompletionPointScale;

	public bool DebugCompleted;
	public bool ResetScore;

	//Animation
	private SimpleButtonAnimation scoreAnimation;
	private SimpleButtonAnimation highScoreAnimation;
	private SimpleButtonAnimation timeTextAnimation;

	//Achievements
	public TimeAttackAchievementHandler TimeAttackAchievements;
	public string CompleteMessageLocaId;
	public string BonusTimeLocaId;


	/// <summary>
	/// The three texts must each carry a SimpleButtonAnimation, because these references are used
	/// later without null checks.
	/// </summary>
	void Awake() {
		scoreAnimation = CurrentScoreText.GetComponent<SimpleButtonAnimation>();
		highScoreAnimation = HighScoreText.GetComponent<SimpleButtonAnimation>();
		timeTextAnimation = RemainingTimeText.GetComponent<SimpleButtonAnimation>();
	}

	public override void Show() {
		base.Show();
		TimeAttackAchievements.InitAchievements();
		StartGame();
	}

	/// <summary>
	/// Stops coroutines so a countdown or completion routine from an earlier run cannot keep going.
	/// currentTime is reset to 0 because the countdown loop runs while it is below CountdownTime.
	/// </summary>
	public void StartGame() {
		StopAllCoroutines();

		highScore = GameState.TimeAttackHighScore;
		HighScoreText.text = highScore.ToString();
		PlayUI.SetActive(true);
		ResultPage.SetActive(false);

		currentActivePuzzle = -1;
		currentScore = 0;
		CurrentScoreText.text = currentScore.ToString();

		currentTime = 0.0f;
		bonusTime = 0.0f;

		started = false;
		startnew = true;

	}

	/// <summary>
	/// Re-enables the component because Return may interrupt a completion routine that had disabled
	/// it and would otherwise have enabled it again.
	/// </summary>
	public override void Return() {
		started = false;
		startnew = false;

		if (currentPuzzle != null) {
			currentPuzzle.HidePuzzle();
		}

		currentActivePuzzle = -1;

		StopAllCoroutines();
		
		CompletionMessageText.gameObject.SetActive(false);
		PerfectCompletionMessageText.gameObject.SetActive(false);
		BonusTimeText.gameObject.SetActive(false);

		started = false;
		startnew = false;

		Game.StopSounds();
		enabled = true;

		base.Return();
	}





	/// <summary>
	/// Scans from the last limit down and returns StartSolveCount plus the first index whose limit
	/// is strictly exceeded. Example: limits [0,5,10] and StartSolveCount 3 give 5 after 12
	/// puzzles, 4 after 7, and 3 after exactly 5.
	/// </summary>
	int GetCurrentSolveCount() {
		for (int i = LevelLimits.Count -1 ; i > 0; i--) {
			int l = LevelLimits[i];
			if (currentActivePuzzle > l) {
				return i + StartSolveCount;
			}
		}

		return StartSolveCount;
	}

	/// <summary>
	/// Uses realtimeSinceStartup so the countdown runs independently of time scale.
	/// </summary>
	IEnumerator StartTimeAttack() {
		LevelStartDelayTimer.SetActive(true);
		this.startTime = Time.realtimeSinceStartup;
		Game.PlaySound(SoundType.countDown);
		while (currentTime < CountdownTime) {
			currentTime = Time.realtimeSinceStartup - startTime;
			// Shows whole seconds left, rounded up: with CountdownTime 3, elapsed 0.4 gives
			// (int)2.6+1 = 3, and elapsed 2.5 gives 1.
			int countDown = (int)(CountdownTime - currentTime) + 1;
			LevelStartDelayTimer.GetComponentInChildren<Text>().text = countDown.ToString();
			yield return new WaitForEndOfFrame();
		}
		LevelStartDelayTimer.SetActive(false);


		yield return new WaitForEndOfFrame(); //Just to make sure that every event has worked

		MovementHandler.SetMovement(true);
		lastSeconds = false;

		Game.PlaySound(SoundType.timeStart);
		started = true;
		yield return null;
	}



	/// <summary>
	/// currentPuzzle is set here, because LateUpdate assigns it before it checks the clock. The
	/// result page shows the score and the number of puzzles completed.
	/// </summary>
	void GameOver() {
		started = false;
		lastSeconds = false;

		ResultPage.SetActive(true);

		PlayUI.SetActive(false);

		currentPuzzle.HidePuzzle();
		MovementHandler.SetMovement(false);

		HighScoreResultText.text = currentScore.ToString();
		LevelResultText.text = currentActivePuzzle.ToString();

		Game.PlaySound(SoundType.timeout1);
	}


	/// <summary>
	/// Runs while the component is disabled; Unity keeps coroutines running on a disabled
	/// MonoBehaviour.
	/// </summary>
	IEnumerator OnPuzzleCompletionRoutine() {
		currentPuzzle.HidePuzzle();

		Game.PlaySound(SoundType.puzzleCompletion);

		// The counter is incremented before scoring, so the first puzzle is scored as puzzle 1.
		currentActivePuzzle++;

		CompletionMessageText.gameObject.SetActive(true);


		if (currentPuzzle.PerfectCompletion) {
			// Example: counter 4 and scale 0.5 give 4 + 2 = 6 points, and a perfect completion
			// with multiplier 3 gives 18.
			currentScore += (currentActivePuzzle + (int)(currentActivePuzzle * LevelCompletionPointScale)) * PerfectionPointMultiplier;
			CompletionMessageText.text = string.Format(LocaManager.GetString(CompleteMessageLocaId), currentActivePuzzle);
			PerfectCompletionMessageText.gameObject.SetActive(true);
		} else {
			currentScore += currentActivePuzzle + (int)(currentActivePuzzle * LevelCompletionPointScale);
			CompletionMessageText.text = string.Format(LocaManager.GetString(CompleteMessageLocaId), currentActivePuzzle);
		}

		TimeAttackAchievements.OnPuzzleCompleted(currentPuzzle, currentScore, currentActivePuzzle);

		// Because the test is >=, tying the high score saves it again.
		if (currentScore >= highScore) {
			highScore = currentScore;
			highScoreAnimation.StartButtonAnimation();
			GameState.SetTimeAttackStatus(highScore, currentActivePuzzle, 0);
		}

		int BSeconds = BonusSeconds[currentPuzzle.OriginalSolutionTiles.Length - StartSolveCount];
		BonusTimeText.gameObject.SetActive(true);

		BonusTimeText.text = string.Format(LocaManager.GetString(BonusTimeLocaId), BSeconds);


		// The wait below is measured so that it can be credited back, which means the clock does
		// not run while the message is shown.
		float tBeforeWait = Time.realtimeSinceStartup;
		CurrentScoreText.text = currentScore.ToString();
		HighScoreText.text = highScore.ToString();

		scoreAnimation.StartButtonAnimation();

		Game.PlaySound(SoundType.taPoints);

		yield return new WaitForSeconds(BonusTimeDelay);

		Game.PlaySound(SoundType.timeBonus);

		yield return new WaitForSeconds(CompletionMessageTime - BonusTimeDelay);

		// Example: a 1.5 s message and 10 bonus seconds add 11.5 s to bonusTime.
		bonusTime += (Time.realtimeSinceStartup - tBeforeWait) + (float)BSeconds;

		// Display-only value for this frame, because LateUpdate recomputes currentTime. Example:
		// elapsed 20.3 truncates to 20, which gives 19.01, and with GameTime 60 the text shows 41.
		currentTime = (int)(Time.realtimeSinceStartup - startTime - bonusTime) - 0.99f;
		RemainingTimeText.text = (GameTime - currentTime).ToString("0");
		timeTextAnimation.StartButtonAnimation();

		// The next puzzle's size depends on the updated completion count; enabling resumes
		// LateUpdate.
		currentPuzzle = LevelContainer.GetRandomPuzzle(GetCurrentSolveCount());
		currentPuzzle.ShowPuzzle(overrideCardGridPrefab);
		enabled = true;
		CompletionMessageText.gameObject.SetActive(false);
		PerfectCompletionMessageText.gameObject.SetActive(false);
		BonusTimeText.gameObject.SetActive(false);
		yield return null;
	}

	/// <summary>
	/// Disabling stops LateUpdate, so the completed puzzle is not detected again and the time-out
	/// check pauses until the routine finishes.
	/// </summary>
	void OnCurrentPuzzleCompleted() {
		enabled = false;

		if (currentShowMessageCoroutine != null) {
			StopCoroutine(currentShowMessageCoroutine);
		}

		currentShowMessageCoroutine = StartCoroutine(OnPuzzleCompletionRoutine());
	}

	void LateUpdate() {
		// Pressing Return marks the current puzzle completed.
		if (Input.GetKeyDown(KeyCode.Return) && currentPuzzle != null) {
			currentPuzzle.DebugSetCompleted();
		}


		if (startnew) {
			StartCoroutine(StartTimeAttack());
			startnew = false;
			return;
		}

		// Before the countdown finishes, the full game time is shown.
		if (!started) {
			RemainingTimeText.text = GameTime.ToString("0");
			return;
		}

		//debug set seconds
		if (addTime) {
			addTime = false;
			// Moving startTime forward shrinks elapsed time, which adds five seconds to the time
			// remaining.
			startTime += 5.0f;
		}

		if (!lastSeconds && GameTime - currentTime <= 10.0f) {
			Game.PlaySound(SoundType.timeRunningOut);
			lastSeconds = true;
		}

		// When a bonus lifts the remaining time back to ten seconds or more, the warning sound is
		// stopped and rearmed so that it can play again.
		if((GameTime - currentTime) >= 10.0f) {
			if(lastSeconds) {
				Game.StopSounds();
			}
			lastSeconds = false;
		}

		// First started frame: the first puzzle is shown and the clock restarts from now.
		if (currentActivePuzzle == -1) {
			currentActivePuzzle = 0;
			currentPuzzle = LevelContainer.GetRandomPuzzle(GetCurrentSolveCount());

			currentPuzzle.ShowPuzzle(overrideCardGridPrefab);

			startTime = Time.realtimeSinceStartup;
		}

		currentTime = Time.realtimeSinceStartup - startTime - bonusTime;

		// Strictly greater, so time runs out only after the full GameTime has passed.
		if (currentTime > GameTime) {
			GameOver();
			return;
		}


		if (currentPuzzle.Completed || DebugCompleted) {
			DebugCompleted = false;
			OnCurrentPuzzleCompleted();
			return;
		}

		//debug
		if(ResetScore) {
			ResetScore = false;
			GameState.SetTimeAttackStatus(0, 0, 0);
			highScore = GameState.TimeAttackHighScore;
			HighScoreText.text = highScore.ToString();
		}

		RemainingTimeText.text = (GameTime - currentTime).ToString("0");
	}

	/// <summary>
	/// Groups the mode's three achievement lists and forwards each puzzle completion to all of
	/// them.
	/// </summary>
	[Serializable]
	public class TimeAttackAchievementHandler : AchievementManager.AchievementHandler {
		public List<PointsReachedAchievement> PointsAchieved;
		public List<PerfectStreakAchievement> StreaksAchieved;
		public List<PuzzlesCompleteAchievement> PuzzlesAchieved;

		/// <summary>
		/// Each achievement's stage is its index in its own list. Show calls this every run, which
		/// resets the per-run counters.
		/// </summary>
		public override void InitAchievements() {
			for (int i = 0; i < PointsAchieved.Count; i++) {
				PointsAchieved[i].InitAchievement(i);
			}

			for (int i = 0; i < StreaksAchieved.Count; i++) {
				StreaksAchieved[i].InitAchievement(i);
			}

			for (int i = 0; i < PuzzlesAchieved.Count; i++) {
				PuzzlesAchieved[i].InitAchievement(i);
			}
		}


		/// <summary>
		/// Points achievements come first, then streaks, then puzzle counts.
		/// </summary>
		public override List<AchievementManager.Achievement> GetHandlerAchievements() {
			List<AchievementManager.Achievement> combiendList = new List<AchievementManager.Achievement>();

			combiendList.AddRange(ConvertAchievements(PointsAchieved));
			combiendList.AddRange(ConvertAchievements(StreaksAchieved));
			combiendList.AddRange(ConvertAchievements(PuzzlesAchieved));

			return combiendList;
		}

		/// <summary>
		/// Receives the running score and the number of puzzles completed so far; each completion
		/// is reported once.
		/// </summary>
		public void OnPuzzleCompleted(Puzzle cPuzzle, int pointsReached, int pCompleted) {

			foreach (PointsReachedAchievement pr in PointsAchieved) {
				pr.TryCompletion(pointsReached);
			}

			foreach (PerfectStreakAchievement ps in StreaksAchieved) {
				ps.TryCompletion(cPuzzle);
			}
			foreach(PuzzlesCompleteAchievement pc in PuzzlesAchieved) {
				pc.TryCompletion(pCompleted);
			}
		}


		//ACHIEVEMENTS
		[Serializable]
		public class PointsReachedAchievement : AchievementManager.Achievement {
			public int PointsReachedThreshold;

			public override void InitAchievement(int stage) {
				AID = AchievementManager.AchievementID.TA_PointStageComplete;
				// Appending the threshold gives each stage its own save key.
				SaveID = AID.ToString() + PointsReachedThreshold.ToString();
				base.InitAchievement(stage);
			}

			/// <summary>
			/// Reports the stored high score, not the score of the current run.
			/// </summary>
			public override int GetCurrentValue() {
				return GameState.TimeAttackHighScore;
			}

			public override int GetRange() {
				return PointsReachedThreshold;
			}

			/// <summary>
			/// Only sets Completed and never clears it.
			/// </summary>
			public void TryCompletion(int pointsReached) {
				if (pointsReached >= PointsReachedThreshold) {
					Completed = true;
				}
			}
		}

		[Serializable]
		public class PerfectStreakAchievement : AchievementManager.Achievement {
			public int StreakThreshold;

			private int currentStreak;

			public override void InitAchievement(int stage) {
				AID = AchievementManager.AchievementID.TA_PerfectCompletionStreak;
				SaveID = AID.ToString() + StreakThreshold.ToString();
				currentStreak = 0;
				base.InitAchievement(stage);
			}

			public override int GetCurrentValue() {
				return currentStreak;
			}

			public override int GetRange() {
				return StreakThreshold;
			}

			/// <summary>
			/// Example with threshold 3: perfect, perfect, imperfect leaves the streak at 0; three
			/// perfect completions in a row complete it.
			/// </summary>
			public void TryCompletion(Puzzle cPuzzle) {
				if (cPuzzle.PerfectCompletion) {
					currentStreak++;
				} else {
					currentStreak = 0;
				}

				if (currentStreak >= StreakThreshold) {
					Completed = true;
				}
			}
		}

		[Serializable]
		public class PuzzlesCompleteAchievement : AchievementManager.Achievement {
			public int CompletedThreshold;
			private int currentValue;

			public override void InitAchievement(int stage) {
				AID = AchievementManager.AchievementID.TA_MaxPuzzleCompletion;
				SaveID = AID.ToString() + CompletedThreshold.ToString();
				currentValue = 0;
				base.InitAchievement(stage);
			}

			public override int GetCurrentValue() {
				return currentValue;
			}

			public override int GetRange() {
				return CompletedThreshold;
			}

			/// <summary>
			/// The latest count is recorded even when it is below the threshold.
			/// </summary>
			public void TryCompletion(int cPuzzles) {
				if (cPuzzles >= CompletedThreshold) {
					Completed = true;
				}
				currentValue = cPuzzles;
			}
		}
	}
}
