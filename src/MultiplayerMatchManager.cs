/*
 * Shows the round-by-round detail of one match row and gates its play button. InitMatch stores the
 * row and redraws; MultiplayerGame calls UpdateStatus after each match info reply, which redraws
 * only when the id matches; Show also redraws. OnMatchSelected hands the match data to the play
 * screen only on the player's turn of a match that isn't finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerMatchManager : IScreen
{
    public MultiplayerPlayMatch PlayMatchScreen;
    public Button PlayButton;
    public MatchManager[] MatchInfos;

    public MultiplayerGameStatus CurrentMPGameStatus { get; private set; }


    /// <summary>
    /// Init match with data.
    /// </summary>
    public void InitMatch(MultiplayerGameStatus MPGameStatus)
    {
        CurrentMPGameStatus = MPGameStatus;
        UpdateInfo();
    }

    public override void Return()
    {
        // With no row set, later UpdateStatus calls are ignored.
        CurrentMPGameStatus = null;
        base.Return();
    }

    void UpdateInfo()
    {
        // Without a row there is nothing to draw, so the screen leaves.
        if (CurrentMPGameStatus == null)
        {
            Return();
            return;
        }

        int playedRound = 0;
        for (int i = 0; i < MatchInfos.Length; i++)
        {
            var comp = MatchInfos[i];
            int myTime, enemyTime;
            var round = CurrentMPGameStatus.GameMatchData.GetRoundResult(i, out myTime, out enemyTime);
            // Only won rounds get a running number, others -1; e.g. Won, Lost, Won gives 0, -1, 1.
            if (round == MultiplayerGameStatus.OnlineGameStatus.Won)
            {
                comp.UpdateStatus(myTime, enemyTime, round, playedRound++, CurrentMPGameStatus.IsGameActive);
            }
            else
            {
                comp.UpdateStatus(myTime, enemyTime, round, -1, CurrentMPGameStatus.IsGameActive);
            }
        }

        // Play is allowed only on the player's turn, with the current round unplayed and the game
        // still active.
        PlayButton.interactable = CurrentMPGameStatus.GameMatchData.IsPlayerTurn && !CurrentMPGameStatus.GameMatchData.CurrentRound.IsPlayed && CurrentMPGameStatus.IsGameActive;
    }

    public override void Show()
    {
        base.Show();
        UpdateInfo();
    }

    public void UpdateStatus(int matchId)
    {
        if (CurrentMPGameStatus != null && matchId == CurrentMPGameStatus.GameMatchData.matchId)
        {
            InitMatch(CurrentMPGameStatus);
        }
    }

    public void OnMatchSelected(int roundId)
    {
        if (!CurrentMPGameStatus.GameMatchData.IsPlayerTurn)
        {
            MessageWindowHandler.SetMessage("WAIT FOR OPPONENT TURN!", MessageWindowHandler.MessageType.Hint);
            return;
        }

        if (CurrentMPGameStatus.GameMatchData.IsFinished)
        {
            MessageWindowHandler.SetMessage("Cannot play a finished match", MessageWindowHandler.MessageType.Message);
            return;
        }

        PlayMatchScreen.InitPlayMatch(CurrentMPGameStatus.GameMatchData);
        Game.SetNextScreen(ScreenID.multiplayerPlay);
        Game.PlaySound(SoundType.button);
    }
}
