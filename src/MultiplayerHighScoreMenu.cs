/*
 * Shows a paged rank list. Show registers the screen with the packet dispatcher, resets paging to
 * page 0 and sends a Rank request; RankListUpdate moves one page, remembers the previous one and
 * locks both arrows until a reply arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerHighScoreMenu : IScreen
{
    public Text PlayerRank;
    public string MultiplayHeaderLocaId;
    public string MultiplaySubjectLocaId;
    public RectTransform Ranks;
    public GameObject prefabMultiplayerRankItem;
    public Button UpButton;
    public Button DownButton;

    public int Page { get; set; }
    public int BeforePage { get; set; }
    public int CurrentPageTopRanker { get; set; }

    public override void Show()
    {
        base.Show();
        Singleton<PacketDispatcher>.Instance.MultiplayerHighScoreMenu = this;
        Page = 0;
        BeforePage = 0;
        CurrentPageTopRanker = 0;

        Singleton<Rank>.Instance.Send(Page);
        PlayerRank.text = LocaManager.GetString(MultiplaySubjectLocaId);
    }

    public void UpdateInfo()
    {
    }

    public void RankListUpdate(bool isUp)
    {
        BeforePage = Page;

        // Up lowers the page number, e.g. page 2 becomes 1, and down raises it.
        if (isUp) Page--;
        else Page++;

        //This button should be setted to interactable again, when received packet
        UpButton.interactable = false;
        DownButton.interactable = false;

        Singleton<Rank>.Instance.Send(Page);

        Game.PlaySound(SoundType.button);
    }
}
