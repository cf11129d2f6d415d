/*
 * Tracks one online match of up to five rounds: both players' per-round times, which round is
 * current and whose turn it is. SetCurrentRoundPuzzle loads the current round's puzzle and makes
 * the match playable, and PlayRound shows it. The puzzle's end event then calls FinalizeRound,
 * which unsubscribes and hides the round. GetRoundResult turns the stored times into a per-round
 * outcome, where the lower time wins.
 */
using UnityEngine;

public class MatchData {
	public readonly int matchId;
	public readonly MatchType matchType;
	public ProfileData opponentProfile;
	public int round;
	public int[] times;
	public int[] opponentTimes;
	public int hourseLeftBeforeExpire;
	public bool IsPlayerTurn;
	/// <summary>
	/// All five slots are filled in the constructor and never replaced, so indexes below five
	/// always reach a RoundData.
	/// </summary>
	RoundData[] Rounds = new RoundData[5];


	public MatchData(int matchId, MatchType matchType) {
		this.matchId = matchId;
		this.matchType = matchType;
		for (int i = 0; i < Rounds.Length; i++) {
			Rounds[i] = new RoundData();	
		}
		IsPlayable = false;
	}

	/// <summary>
	/// Yields null once round reaches five, past the last slot.
	/// </summary>
	public RoundData CurrentRound {
		get {
			if (round >= Rounds.Length) {
				return null;
			}
			return Rounds[round];
		}
	}
	
	public bool IsPlayable {get; private set; }

	/// <summary>
	/// Finished once round has advanced to the number of stored times; false while times is null.
	/// </summary>
	public bool IsFinished {
		get {
			return times != null && round == times.Length;
		}
	}

	public void SetCurrentRoundPuzzle(PuzzleListEditor.XMLPuzzleData.XMLTiles[] tiles) {
		Debug.Log(System.String.Format("Initializing match: {0} ({1}) round {2}", matchId, matchType, round));	
		Rounds[round].Init(tiles);
		IsPlayable = true;
	}

	/// <summary>
	/// Returns false until SetCurrentRoundPuzzle has run. The OnEndPuzzle subscription made here is
	/// removed by StopRound, which must see the same round value.
	/// </summary>
	public bool PlayRound() {
		if (!IsPlayable) {
			return false;
		}
		Rounds[round].PlayRound();
		Rounds[round].RoundPuzzle.OnEndPuzzle += FinalizeRound;
		return true;
	}

	public void StopRound() {
		Rounds[round].RoundPuzzle.OnEndPuzzle -= FinalizeRound;
		Rounds[round].HideRound();
	}

	void FinalizeRound(Puzzle pCompleted) {
		StopRound();
	}

	/// <summary>
	/// Rounds before round are played and compared, round itself waits on whoever has the turn, and
	/// later rounds stay unplayed.
	/// </summary>
	public MultiplayerGameStatus.OnlineGameStatus GetRoundResult(int index) {
		MultiplayerGameStatus.OnlineGameStatus status = MultiplayerGameStatus.OnlineGameStatus.Unplayed;
		if (index < round) {
			// played
			int result = opponentTimes[index] - times[index];
			if (result > 0) {
				status = MultiplayerGameStatus.OnlineGameStatus.Won;
			}
			else if (result < 0) {
				status = MultiplayerGameStatus.OnlineGameStatus.Lost;
			}
			else {
				status = MultiplayerGameStatus.OnlineGameStatus.Draw;
			}
		}
		else if (index == round) {
			// you are on the turn when it's your turn...
			if (IsPlayerTurn) {
				status = MultiplayerGameStatus.OnlineGameStatus.WaitPlayerResponse;
			}
			else {
				status = MultiplayerGameStatus.OnlineGameStatus.WaitEnemyResponse;
			}
		}
		return status;
	}

	/// <summary>
	/// Gives the same outcome as the form above and also hands back both times for played rounds,
	/// or zeros otherwise.
	/// </summary>
	public MultiplayerGameStatus.OnlineGameStatus GetRoundResult(int index, out int time, out int opponentTime) {
		time = 0;
		opponentTime = 0;
		// Indexes of five and above return unplayed with zero times before any array is read.
		if (index >= 5) {
			return MultiplayerGameStatus.OnlineGameStatus.Unplayed;
		}
		MultiplayerGameStatus.OnlineGameStatus status = MultiplayerGameStatus.OnlineGameStatus.Unplayed;
		if (index < round) {
			// played
			int result = opponentTimes[index] - times[index];
			if (result > 0) {
				status = MultiplayerGameStatus.OnlineGameStatus.Won;
			}
			else if (result < 0) {
				status = MultiplayerGameStatus.OnlineGameStatus.Lost;
			}
			else {
				status = MultiplayerGameStatus.OnlineGameStatus.Draw;
			}
			time = times[index];
			opponentTime = opponentTimes[index];
		}
		else if (index == round) {
			// you are on the turn when it's your turn...
			if (IsPlayerTurn) {
				status = MultiplayerGameStatus.OnlineGameStatus.WaitPlayerResponse;
			}
			else {
				status = MultiplayerGameStatus.OnlineGameStatus.WaitEnemyResponse;
			}
		}
		return status;
	}
}
