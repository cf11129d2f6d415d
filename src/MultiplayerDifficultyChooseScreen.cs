/*
 * Screen for picking a multiplayer difficulty, showing localised labels with the user's gem total
 * and rank.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerDifficultyChooseScreen : IScreen {
	public MultiplayerGame MpGameManager;
	public Text Subject;
	public string SubjectLocaId;

	public Text totalGemCount;
	public Text RankText;
	public Text Rank;
	public string MultiplayRankLocaId;

    public override void Show()
    {
        base.Show();

        Subject.text = LocaManager.GetString(SubjectLocaId);
        // Counts are read from the UserController singleton on every show, so they refresh each
        // time the screen opens.
        totalGemCount.text = Singleton<UserController>.Instance.TotalGemCount.ToString();
        RankText.text = LocaManager.GetString(MultiplayRankLocaId);
        this.Rank.text = Singleton<UserController>.Instance.Rank.ToString();
    }

    public override void Return()
    {
        base.Return();
    }

    public void OnModeCLick(int Level)
    {	
        // Sends the chosen level as a new-game request through the NewGame singleton.
        Singleton<NewGame>.Instance.Send(Level);
        Game.PlaySound(SoundType.button);
    }

	public void GoRank()
	{
		Game.SetNextScreen(ScreenID.multiplayerLadder);
		Game.PlaySound(SoundType.button);
	}
}
