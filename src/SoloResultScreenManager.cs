/*
 * Runs the solo result screen. EnableScreen records the outcome and the finished level and
 * requests this screen, and Show then turns on either the win panel or the lost panel. The win
 * panel shows the level number, animates the completion time and reveals up to three gems one
 * after another. Next loads the level manager's current puzzle, unless it is still the completed
 * one or there is none, in which case it returns to the level list. Retry reloads the completed
 * puzzle.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoloResultScreenManager : IScreen
{

    public GameObject LostGameScreen;

    public GameObject WinGameScreen;

    public LevelManager SoloPlayLevelManager;

    public TimeAttackManager TimePlayManager;

    public GemResultAnimator[] WinScreenGems;

    public TimeTextAnimator WinScreenCompletionTimeText;

    public Text WinScreenLevelInfo;
    public Text LostScreenLevelInfo;

    public GameObject WinParticles;

    public string LevelInfoLocaId;
    public string TimeInfoLocaId;

    private GameLevelButton CompletedPuzzleButton;
    private bool result;

    private string levelInfoFormat;
    private string timeLocaString;

    public void OnNextClicked()
    {
        GameLevelButton next = SoloPlayLevelManager.CurrentActivePuzzleButton;
        if (next == CompletedPuzzleButton || next == null)
        {
            OnReturnClicked();
            return;
        }
        SoloPlayLevelManager.LoadPuzzle(next);
    }

    public void OnRetryClicked()
    {
        SoloPlayLevelManager.LoadPuzzle(CompletedPuzzleButton);
    }

    public void OnReturnClicked()
    {
        Game.SetNextScreen(ScreenID.SoloGameLevels);
    }

    public override void Show()
    {
        base.Show();

        levelInfoFormat = LocaManager.GetString(LevelInfoLocaId);

        if (result)
        {
            EnableWinScreen();
        }
        else
        {
            EnableLostScreen();
        }
    }

    public override void Close()
    {
        base.Close();
    }

    /// <summary>
    /// Show reads result and CompletedPuzzleButton, which are set here, so this has to run before
    /// the screen is shown.
    /// </summary>
    public void EnableScreen(bool res, GameLevelButton Level)
    {
        Game.SetNextScreen(ScreenID.SoloResultScreen);
        result = res;
        CompletedPuzzleButton = Level;
    }

    public override void OnClick(string _id)
    {
        Game.PlaySound(SoundType.button);
    }

    #region private methods

    void EnableLostScreen()
    {
        Game.SetNextScreen(ScreenID.SoloResultScreen);
        WinGameScreen.SetActive(false);
        LostGameScreen.SetActive(true);
        // The Id is shown plus one, so Id 4 is formatted as 5.
        LostScreenLevelInfo.text = string.Format(levelInfoFormat, CompletedPuzzleButton.Id + 1);
    }

    void EnableWinScreen()
    {
        WinGameScreen.SetActive(true);
        LostGameScreen.SetActive(false);
        WinScreenLevelInfo.text = string.Format(levelInfoFormat, CompletedPuzzleButton.Id + 1);
        WinScreenCompletionTimeText.StartAnimation(CompletedPuzzleButton.PuzzleRef.CompletionTime);
        for (int i = 0; i < 3; i++)
        {
            // Only gems below LastStage are shown. With LastStage 2, gems 0 and 1 appear and gem 2
            // is hidden.
            if (i >= CompletedPuzzleButton.LastStage)
            {
                WinScreenGems[i].gameObject.SetActive(false);
                continue;
            }
            // Gems start after the time text animation, 0.25 s apart. With an AnimationTime of 1,
            // the delays are 1, 1.25 and 1.5.
            WinScreenGems[i].Delay = (i / 4.0f + WinScreenCompletionTimeText.AnimationTime);
            WinScreenGems[i].GetComponent<Image>().sprite = CompletedPuzzleButton.lSprite;
            WinScreenGems[i].gameObject.SetActive(true);
            WinScreenGems[i].StartAnimation();
        }
    }

    #endregion

}
