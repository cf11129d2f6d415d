using UnityEngine;
using uniNetwork.NetworkPackets;

/// <summary>
/// Takes the game server's replies on, one handler per path, and hands them to UserController,
/// MatchController and the multiplayer screens. The screens register themselves here.
/// </summary>
public class PacketDispatcher : Singleton<PacketDispatcher>
{
    public MultiplayerGame MultiplayerGame { get; set; }
    public MultiplayerGameStatus MultiplayerGameStatus { get; set; }
    public MultiplayerHighScoreMenu MultiplayerHighScoreMenu { get; set; }

    /// <summary>
    /// Safe to call again: a handler already registered for a path is not added twice.
    /// </summary>
    public void Init()
    {
        int priority = (int)ResponsePriority.Priority1st;
        HttpRequest.Instance.AddResponseHandler(PacketPath.GameLogin, OnLogin, priority);
        HttpRequest.Instance.AddResponseHandler(PacketPath.GameJoin, OnLogin, priority);
        HttpRequest.Instance.AddResponseHandler(PacketPath.NewGame, OnNewGame, priority);
        HttpRequest.Instance.AddResponseHandler(PacketPath.MatchList, OnMatchList, priority);
        HttpRequest.Instance.AddResponseHandler(PacketPath.MatchComplete, OnMatchComplete, priority);
        HttpRequest.Instance.AddResponseHandler(PacketPath.MatchReward, OnMatchReward, priority);
        HttpRequest.Instance.AddResponseHandler(PacketPath.Rank, OnRank, priority);
    }

    /// <summary>
    /// Login and join answer alike. userID 0 means no account: a new device stays on the join form.
    /// </summary>
    void OnLogin(string responseData)
    {
        PacketKeyAuthRes res = JsonUtility.FromJson<PacketKeyAuthRes>(responseData);
        if (res.userID == 0)
            return;

        UserController user = Singleton<UserController>.Instance;
        user.UserID = res.userID;
        user.UserName = res.userName;
        user.TotalGemCount = res.totalGemCount;
        user.Rank = res.rank;
        Game.SetNextScreen(ScreenID.multiplayerChooseMode);
    }

    void OnNewGame(string responseData)
    {
        NewGameRes res = JsonUtility.FromJson<NewGameRes>(responseData);
        if (!res.result)
        {
            MessageWindowHandler.SetMessage(LocaManager.GetString(MultiplayerGame.CreateGameFailedLocaId), MessageWindowHandler.MessageType.Message);
            return;
        }

        MatchController match = Singleton<MatchController>.Instance;
        match.MatchID = res.matchID;
        match.xmlTiles = new PuzzleListEditor.XMLPuzzleData.XMLTiles[res.matchInformations.Count];
        for (int i = 0; i < res.matchInformations.Count; i++)
        {
            MatchInformation info = res.matchInformations[i];
            match.xmlTiles[i] = new PuzzleListEditor.XMLPuzzleData.XMLTiles() { id = info.id, xpos = info.xpos, ypos = info.ypos, lId = info.lId };
        }
        Game.SetNextScreen(ScreenID.multiplayerPlay);
    }

    /// <summary>
    /// Rebuilds the ranked list; rows left from an earlier reply go, so that only the latest list
    /// shows.
    /// </summary>
    void OnMatchList(string responseData)
    {
        if (MultiplayerGame == null)
            return;

        MatchListRes res = JsonUtility.FromJson<MatchListRes>(responseData);
        RectTransform parent = MultiplayerGame.rankedGamesParent;
        foreach (Transform t in parent)
        {
            Destroy(t.gameObject);
        }
        foreach (MatchListItem item in res.matches)
        {
            MultiplayerGameStatus row = Instantiate<MultiplayerGameStatus>(MultiplayerGame.prefabGameStatus);
            row.transform.SetParent(parent, false);
            row.ListParent = parent;
            row.UpdateInfo(item);
        }
    }

    /// <summary>
    /// After a solve the play screen is still up with no change pending, so it goes back to the
    /// list. A timeout or a forced exit has already left it; the list is asked again for the result.
    /// </summary>
    void OnMatchComplete(string responseData)
    {
        if (Game.actScreen is MultiplayerPlayMatch && Game.nextScreen == Game.actScreen)
            Game.SetNextScreen(Game.actScreen.ReturnId);
        else if (MultiplayerGame != null && MultiplayerGame.isActiveAndEnabled)
            MultiplayerGame.RefreshGameList();
    }

    void OnMatchReward(string responseData)
    {
        MatchRewardRes res = JsonUtility.FromJson<MatchRewardRes>(responseData);
        if (!res.result)
        {
            MultiplayerGame.SetListsInteractable(true);
            return;
        }

        Singleton<UserController>.Instance.TotalGemCount = res.totalGemCount;
        Singleton<UserController>.Instance.Rank = res.rank;
        MultiplayerGameStatus.DoReward(MultiplayerGame, res.time);
    }

    /// <summary>
    /// The server answers the nearest page it has, so the menu's Page follows the page shown
    /// (ten ranks a page, counted from 1).
    /// </summary>
    void OnRank(string responseData)
    {
        RankRes res = JsonUtility.FromJson<RankRes>(responseData);
        MultiplayerHighScoreMenu menu = MultiplayerHighScoreMenu;
        foreach (Transform t in menu.Ranks)
        {
            Destroy(t.gameObject);
        }
        foreach (RankListItem item in res.ranks)
        {
            GameObject row = Instantiate<GameObject>(menu.prefabMultiplayerRankItem);
            row.transform.SetParent(menu.Ranks, false);
            RankItem rankItem = row.GetComponent<RankItem>();
            rankItem.Rank.text = item.rank.ToString();
            rankItem.Name.text = item.name;
            rankItem.Score.text = item.score.ToString();
        }
        menu.CurrentPageTopRanker = res.currentPageTopRanker;
        menu.Page = (res.currentPageTopRanker + 9) / 10;
        menu.UpButton.interactable = true;
        menu.DownButton.interactable = true;
    }
}
