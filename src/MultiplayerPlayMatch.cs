using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using uniNetwork;
using uniNetwork.Commands;
using uniNetwork.NetworkPackets.RequestPackets;
using uniNetwork.NetworkPackets;

public class MultiplayerPlayMatch : IScreen 
{	
	MatchData playMatchData;
    
	public Text HeaderText;
    public Text ElapsedTimeText;
	public float MaxCompletionTime = 100f;
	public Image WaitImage;
	public Text WaitText;
    public float WaitImageRotationMultiplier = 25;

    public string ExitMessageLocaId;
    public string RoundLocaId;

    bool isClosing = false;
    // Set for a match that InitPlayMatch handed in: its rounds go to the socket server.
    bool isSocketMatch = false;

    public void InitPlayMatch(MatchData mData)
    {
        playMatchData = mData;
    }


    /// <summary>
    /// A match handed in asks the server for its round's puzzle; otherwise a ranked match is built
    /// from MatchController's current id and tiles. Spins the wait icon every frame until the round
    /// is playable, then starts the round and timer.
    /// </summary>
    IEnumerator WaitForPlayableMatch()
    {
        if (isSocketMatch)
        {
            NetworkTools.Send(new RoundUpdate(playMatchData.matchId));
            HeaderText.text = string.Format(LocaManager.GetString(RoundLocaId), playMatchData.round + 1);
        }
        else
        {
            playMatchData = new MatchData(Singleton<MatchController>.Instance.MatchID, MatchType.Ranked);
            playMatchData.SetCurrentRoundPuzzle(Singleton<MatchController>.Instance.xmlTiles);
        }
        
        WaitText.gameObject.SetActive(true);
        WaitImage.gameObject.SetActive(true);

        while ( ! playMatchData.CurrentRound.IsInit)
		{
            WaitImage.rectTransform.Rotate(0,0, Time.deltaTime * WaitImageRotationMultiplier);
            yield return new WaitForEndOfFrame();
		}

		
        WaitText.gameObject.SetActive(false);
        WaitImage.gameObject.SetActive(false);

		playMatchData.PlayRound();
		playMatchData.CurrentRound.RoundPuzzle.StartLevelTimer();
        // OnPuzzleCompleted removes this handler, so it reports at most once per round.
        playMatchData.CurrentRound.RoundPuzzle.OnEndPuzzle += OnPuzzleCompleted;

        Game.PlaySound(SoundType.timeStart);
        MovementHandler.SetMovement(true);

        yield return null;

    }

	public override void Show ()
    {
        base.Show();

        isClosing = false;
        isSocketMatch = playMatchData != null;
		ElapsedTimeText.text = string.Format("{0} s", MaxCompletionTime);
		HeaderText.text = string.Empty;

        StartCoroutine(WaitForPlayableMatch());
    }

    void OnPuzzleCompleted( Puzzle pCompleted )
    {
        playMatchData.CurrentRound.RoundPuzzle.OnEndPuzzle -= OnPuzzleCompleted;
        // Only a solved puzzle is sent here. A timeout is sent from Update instead.
        // A ranked match leaves on the server's reply, a socket round at once.
        if (pCompleted.Completed)
        {
            SendCompletion((int)(pCompleted.CompletionTime * 1000), false);
            if (isSocketMatch)
                base.Return();
        }
    }

    /// <summary>
    /// A ranked match reports its completion; a socket round sends its time, with its puzzle hidden
    /// first: the reply may move the match on to its next round.
    /// </summary>
    void SendCompletion(int timeInMs, bool force)
    {
        if (!isSocketMatch)
        {
            Singleton<MatchComplete>.Instance.Send(force);
            return;
        }
        playMatchData.CurrentRound.HideRound();
        NetworkTools.Send(new RoundUpdate(playMatchData.matchId, timeInMs));
    }

    public override void Close()
    {
        StopAllCoroutines();

        // Past a socket match's last round there is no current round left to hide.
        if (playMatchData.CurrentRound != null)
            playMatchData.CurrentRound.HideRound();
        playMatchData = null;

        MessageWindowHandler.CloseMessage();

        base.Close();
    }

	public override void Return ()
    {
        MovementHandler.SetMovement(false);
		MessageWindowHandler.SetMessage( LocaManager.GetString(ExitMessageLocaId), MessageWindowHandler.MessageType.Message,
		                                 MessageWindowHandler.InteractionType.TrueFalseButton, OnReturn);
    }

	public void OnReturn(bool retVal)
	{
		MovementHandler.SetMovement(true);
		if(!retVal)
			return;
		MovementHandler.SetMovement(false);

		// Sent with force before leaving, so confirming the exit still reports the match; a socket
		// round gets the forfeit time.
		SendCompletion(1000000, true);
		base.Return();
	}
    
    /// <summary>
    /// Pausing the app counts as a confirmed exit.
    /// </summary>
    void OnApplicationPause(bool val)
    {
        if(val)
            OnReturn(true);
    }

    void OnApplicationQuit()
    {
        Debug.Log("sending max value before closing" + NetworkTools.IsOnline);
    }

    void Update()
    {
        // Nothing is updated until the match is playable and has a round puzzle.
        if (playMatchData == null || ! playMatchData.IsPlayable || playMatchData.CurrentRound == null || playMatchData.CurrentRound.RoundPuzzle == null)
            return;
            
        if (! playMatchData.CurrentRound.RoundPuzzle.Completed && playMatchData.CurrentRound.RoundPuzzle.CurrentTime < MaxCompletionTime)
        {
            // Shows the remaining time. For example, with a max of 100 and 37.25 elapsed it shows
            // "62.8 s".
            ElapsedTimeText.text = string.Format("{0} s", (MaxCompletionTime - playMatchData.CurrentRound.RoundPuzzle.CurrentTime).ToString("0.0"));
        }

        // isClosing makes the timeout send and leave only once. Show resets it.
        if (!isClosing && playMatchData.CurrentRound.RoundPuzzle.CurrentTime >= MaxCompletionTime)
        {
            isClosing = true;
            SendCompletion((int)(playMatchData.CurrentRound.RoundPuzzle.CurrentTime * 1000), false);
            MovementHandler.SetMovement(false);
            base.Return();
        }
    }

    //For Debug Tests, should be deactivated just for the Debug Button
    public void DebugFinishRound()
    {
        playMatchData.CurrentRound.RoundPuzzle.OnEndPuzzle -= OnPuzzleCompleted;
        base.Return();
    }
}
