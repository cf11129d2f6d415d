/*
 * Shows the state of one online match: each side's time, a status gem per side, an outcome text
 * and two notification pulses. UpdateStatus is the single entry point. It writes both times
 * through SetTime, picks gem sprites and localized text from the game status, optionally starts
 * the player's gem animation, and then decides which side pulses. The pulse field is reset on
 * every call and only carries the choice made in the switch to the pulse step at the end.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MatchManager : MonoBehaviour {

    public Text PlayerTime;
    public Text OpponentTime;
    public Image PlayerStatusGem;
    public Image OpponentStatusGem;
    public Text MatchOutcome;

    public Sprite WinSprite;
    public Sprite LooseSprite;
    public Sprite UnplayedSprite;
    public Sprite DrawSprite;

    public PulseButtonAnimation PlayerNotification;
    public PulseButtonAnimation OpponentNotification;

    public string TimeLocaId;
    public string UnplayedLocaId;
    public string WonLocaId;
    public string LostLocaId;
    public string DrawLocaId;
    public string WaitEnemyLocaId;
    public string WaitPlayerLocaId;
    public string ForfeitLocaId;

    private int pulse;

    /// <summary>
    /// iWin below zero skips the gem animation; if isAlive is false, both notification pulses stop.
    /// </summary>
    public void UpdateStatus( int pTime, int oTime, MultiplayerGameStatus.OnlineGameStatus gStatus, int iWin, bool isAlive) {
        SetTime(PlayerTime, pTime);
        SetTime(OpponentTime, oTime);


        // Statuses other than the two waiting ones leave pulse at 0, so both notifications stop. A
        // status with no case leaves the previous sprites and text in place.
        pulse = 0;
        switch (gStatus) {
            case MultiplayerGameStatus.OnlineGameStatus.Unplayed:
                PlayerStatusGem.sprite = UnplayedSprite;
                OpponentStatusGem.sprite = UnplayedSprite;
                MatchOutcome.text = LocaManager.GetString(UnplayedLocaId);
                break;


            case MultiplayerGameStatus.OnlineGameStatus.WaitEnemyResponse:
                PlayerStatusGem.sprite = UnplayedSprite;
                OpponentStatusGem.sprite = UnplayedSprite;
                // When the match is not alive, a waiting state shows the unplayed text instead,
                // and the pulse step below also switches both pulses off.
                if (isAlive) {
                    MatchOutcome.text = LocaManager.GetString(WaitEnemyLocaId);
				} else {
					MatchOutcome.text = LocaManager.GetString(UnplayedLocaId);
                }
                // pulse 1 means the opponent's side pulses and -1 the player's; 0 means neither.
                pulse = 1;
                break;


            case MultiplayerGameStatus.OnlineGameStatus.WaitPlayerResponse:
                PlayerStatusGem.sprite = UnplayedSprite;
                OpponentStatusGem.sprite = UnplayedSprite;

                if (isAlive) {
                    MatchOutcome.text = LocaManager.GetString(WaitPlayerLocaId);
                } else {
                    MatchOutcome.text = LocaManager.GetString(UnplayedLocaId);
                }
            
                pulse = -1;
                break;


            // Won and Lost mirror each other, so the winning side always shows WinSprite and the
            // other side shows LooseSprite.
            case MultiplayerGameStatus.OnlineGameStatus.Won:
                PlayerStatusGem.sprite = WinSprite;
                OpponentStatusGem.sprite = LooseSprite;
                MatchOutcome.text = LocaManager.GetString(WonLocaId);
                break;


            case MultiplayerGameStatus.OnlineGameStatus.Lost:
                PlayerStatusGem.sprite = LooseSprite;
                OpponentStatusGem.sprite = WinSprite;
                MatchOutcome.text = LocaManager.GetString(LostLocaId);
                break;

            case MultiplayerGameStatus.OnlineGameStatus.Draw:
                PlayerStatusGem.sprite = DrawSprite;
                OpponentStatusGem.sprite = DrawSprite;
                MatchOutcome.text = LocaManager.GetString(DrawLocaId);
                break;
            // A timeout shows the same gems and text as a draw.
            case MultiplayerGameStatus.OnlineGameStatus.TimeOut:
                PlayerStatusGem.sprite = DrawSprite;
                OpponentStatusGem.sprite = DrawSprite;
                MatchOutcome.text = LocaManager.GetString(DrawLocaId);
                break;
        }

        if (iWin >= 0) {
			// Example: iWin 2 passes 0.25 + 2 * 0.8 = 1.85 to StartAnimation. This needs an
			// MpGemAnimation on the player's gem object.
			PlayerStatusGem.GetComponent<MpGemAnimation>().StartAnimation(0.25f + iWin * 0.8f);
        }
        
        

        // A match that is not alive overrides the pulse chosen in the switch.
        if (pulse == 0 || ( !isAlive )){
            PlayerNotification.Pulse(false);
            OpponentNotification.Pulse(false);
        } else if (pulse == 1){
             PlayerNotification.Pulse(false);
            OpponentNotification.Pulse(true);
        } else if (pulse == -1) {
			PlayerNotification.Pulse(true);
            OpponentNotification.Pulse(false);
        }
    }




    /// <summary>
    /// The separator is a literal comma, so the text looks the same under every culture.
    /// </summary>
    private void SetTime(Text text, int timeInMs) {

        // A time of 1000000 ms or more shows the forfeit text instead of a number.
        if (timeInMs >= 1000000) {
            text.text = LocaManager.GetString(ForfeitLocaId);
            return;
        }

        // The milliseconds argument lets TimeSpan split the value into minutes, seconds and a
        // remainder of 0 to 999, which the format below recombines.
        TimeSpan TimeObject = new TimeSpan(0, 0, 0, 0, timeInMs);
        // Example: 83456 ms becomes "83,456s"; the hours are left out of the seconds.
        text.text = string.Format("{0},{1}s", TimeObject.Seconds + TimeObject.Minutes*60, TimeObject.Milliseconds.ToString("000"));
    }

}
