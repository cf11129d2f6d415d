/*
 * Runs the multiplayer lobby, listing ranked or friend matches as rows plus a friend list, all fed
 * by server callbacks through IMultiplayer. Show registers this object with the packet dispatcher
 * and NetworkTools and sets queryMatches, so Update asks for the match list. OnMatchListReceived
 * queues match ids, and Update sends one MatchInfo request per id, waiting each time until
 * waitingForResponse is cleared by the reply. Each match info reply creates or refreshes a
 * MultiplayerGameStatus row keyed by MatchData, asks for unknown opponent profiles and re-sorts
 * the row container. Friend callbacks build MultiplayerFriend rows keyed by user id, whose events
 * lead to confirmation dialogs and further sends.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using uniNetwork;
using uniNetwork.Commands;

public class MultiplayerGame : IScreen, IMultiplayer
{
    [Header("MultiplayerGame")]
    public MultiplayerMatchManager MatchHandler;
    public MultiplayerHighScoreMenu HighScoreHandler;

    public ScrollRect gamesScrollRect;
    public RectTransform rankedGamesParent;
    public RectTransform friendGamesParent;
    public RectTransform friendListParent;
    public Transform FriendListUI;
    public Transform GameUI;
    public Text TotalGemCount;
    public Text RankText;
    public Text Rank;
    /// <summary>
    /// Caps only the ranked rows; StartNewGame compares it with activeRankedMatches.Count before
    /// opening the difficulty screen.
    /// </summary>
    public int MaxActiveGames = 10;

    public MultiplayerGameStatus prefabGameStatus;
    public MultiplayerFriend prefabFriend;
    public List<GameObject> Points;
    public Button buttonNewGame;
    public Button buttonHighScoreList;
    public Text textHeader; // Buttonframe, Multiplayer

    public Button
    NewDuelButton,
    FriendListButton;

    public string FriendHeaderLocaId;
    public string FriendListHeaderLocaId;
    public string RankedHeaderLocaId;
    public string MultiplayHeaderLocaId;
    public string MultiplayRankLocaId;
    public string FriendRequestInputLocaId;
    public string FriendInputFieldDefaultLocaId;
    public string FriendDeleteLocaId;
    public string PlayerNotFoundLocaId;
    public string CreateGameFailedLocaId;
    public string CreateGameFailedAlreadyPresent;
    public string DelMatchConfirmationMsg;
    public string ConfirmButtonLocaId;
    public string CancelButtonLocaId;

    public MatchType CurrentMatchType { get; set; }

    /// <summary>
    /// Set by Show and consumed once by Update, which then asks for the match list as soon as the
    /// update queue is empty.
    /// </summary>
    private bool queryMatches;
    /// <summary>
    /// True while a MatchInfo or friend list request has no reply yet; it holds back the match
    /// update queue and disables the new-game button.
    /// </summary>
    private bool waitingForResponse;
    /// <summary>
    /// Local player's own id, stored positive after OnPlayerInfo delivers it negated.
    /// </summary>
    private int playerId;
    /// <summary>
    /// Match ids still to be asked for with MatchInfo: filled without duplicates by
    /// OnMatchListReceived, and drained one id per reply by Update.
    /// </summary>
    private Queue<int> matchUpdates = new Queue<int>();
    /// <summary>
    /// Rows are keyed by MatchData reference, so lookups by id go through FindMatchData rather than
    /// the dictionary.
    /// </summary>
    private Dictionary<MatchData, MultiplayerGameStatus> activeRankedMatches = new Dictionary<MatchData, MultiplayerGameStatus>();
    private Dictionary<MatchData, MultiplayerGameStatus> activeFriendMatches = new Dictionary<MatchData, MultiplayerGameStatus>();
    private Dictionary<int, MultiplayerFriend> friends = new Dictionary<int, MultiplayerFriend>();
    /// <summary>
    /// Profile cache with one entry per user id, searched linearly by FindProfile and shared by
    /// match rows and friend rows.
    /// </summary>
    private List<ProfileData> playerProfiles = new List<ProfileData>();
    private MultiplayerGameStatus MultiplayerGameToDelete;
    private MultiplayerFriend deleteFriend;

    #region OVERRIDES

    /// <summary>
    /// Nothing runs offline; a queued match update always goes before a pending match list request,
    /// so a new list is only asked for after the queue has been drained.
    /// </summary>
    private void Update()
    {
        if (NetworkTools.IsOnline)
        {
            if (matchUpdates.Count > 0)
            {
                CheckUpdateQueue();
            }
            else if (queryMatches)
            {
                queryMatches = false;
                RequestMatchList();
            }

            buttonNewGame.interactable = !waitingForResponse;
        }
    }

    /// <summary>
    /// Every enable asks for the list again, independent of the queryMatches flag that Show sets.
    /// </summary>
    void OnEnable()
    {
        RequestMatchList();
    }

    public override void Show()
    {
        base.Show();

        // Vector2.up is (0,1), which in a ScrollRect means the top of the content.
        gamesScrollRect.normalizedPosition = Vector2.up;
        FriendListUI.gameObject.SetActive(false); // Hide the friends list
        GameUI.gameObject.SetActive(true); // Show the games list

        // Defers the list request to the next online Update instead of sending it here.
        queryMatches = true;
        var isFriendGame = CurrentMatchType == MatchType.Friend;

        // Hide Elements based on match type
        NewDuelButton.gameObject.SetActive(!isFriendGame);
        FriendListButton.gameObject.SetActive(isFriendGame);
        buttonHighScoreList.gameObject.SetActive(!isFriendGame);
        rankedGamesParent.gameObject.SetActive(!isFriendGame);
        friendGamesParent.gameObject.SetActive(isFriendGame);

        UIUpdate();

        textHeader.text = LocaManager.GetString(MultiplayHeaderLocaId);
        RankText.text = LocaManager.GetString(MultiplayRankLocaId);
        // Server replies are routed to this instance only after these two assignments, so
        // callbacks arriving before Show reach whatever object was registered earlier.
        Singleton<PacketDispatcher>.Instance.MultiplayerGame = this;
        NetworkTools.Multiplayer = this;
    }

    public void UIUpdate()
    {
        TotalGemCount.text = Singleton<UserController>.Instance.TotalGemCount.ToString();
        this.Rank.text = Singleton<UserController>.Instance.Rank.ToString();
    }

    public void SetListsInteractable(bool IsInteractable)
    {
        // Only children of the ranked container are toggled; friend rows keep their state.
        for (int i = 0; i < rankedGamesParent.childCount; i++)
        {
            var game = rankedGamesParent.GetChild(i);
            var BtnChild = game.GetComponent<Button>();
            BtnChild.interactable = IsInteractable;
        }
    }

    public void HighScoreScreen()
    {
        Game.SetNextScreen(ScreenID.multiplayerLadder);
        Game.PlaySound(SoundType.button);
    }

    public void AddFriendPopup()
    {
        MessageWindowHandler.SetInputRequest(LocaManager.GetString(FriendRequestInputLocaId),
                                               LocaManager.GetString(FriendInputFieldDefaultLocaId),
                                               LocaManager.GetString(ConfirmButtonLocaId),
                                               LocaManager.GetString(CancelButtonLocaId),
                                               OnFriendPopupAction);
    }

    void OnFriendPopupAction(bool actionResult)
    {
        if (actionResult)
        {
            RequestFriendship(MessageWindowHandler.LastInputString);
        }
    }

    public void RequestFriendship(string nameRequest)
    {
        var info = new FriendInfo(nameRequest);
        NetworkTools.Send(info);
    }

    public void StartNewGame()
    {
        // With MaxActiveGames at 10 and 10 ranked rows, the failure message shows and the
        // difficulty screen is not opened.
        if (activeRankedMatches.Count >= this.MaxActiveGames)
        {
            MessageWindowHandler.SetMessage(LocaManager.GetString(CreateGameFailedLocaId), MessageWindowHandler.MessageType.Message);
            return;
        }

        Debug.Log("Start new match");
        Game.SetNextScreen(ScreenID.multiplayerDifficulty);
        Game.PlaySound(SoundType.button);
    }

    /// <summary>
    /// Just open friendslist panel
    /// its filled with data from packet
    /// </summary>
    public void OpenFriendList()
    {
        Debug.Log("Request friend list");
        NetworkTools.Send(new FriendList());
        // Blocks the match update queue and the new-game button until OnFriendListReceived clears
        // the flag.
        waitingForResponse = true;
        FriendListUI.gameObject.SetActive(true); // Show the friends list
        GameUI.gameObject.SetActive(false);
    }

    public void RefreshGameList()
    {
        RequestMatchList();
    }

    public override void Return()
    {
        // Back works in two steps: an open friend list panel is closed first, and only from the
        // games list does the screen itself return.
        if (FriendListUI.gameObject.activeInHierarchy)
        {
            FriendListUI.gameObject.SetActive(false);
            GameUI.gameObject.SetActive(true);
            // Stops the pulse that OnFriendInfo starts for a pending approval.
            FriendListButton.GetComponent<PulseButtonAnimation>().Pulse(false);
        }
        else
        {
            // Dropping queued ids and the waiting flag keeps a reply arriving later from stalling
            // the queue on the next visit.
            matchUpdates.Clear();
            waitingForResponse = false;
            // With false, each row gets CloseGame(true) and only those that report true (or are
            // already destroyed) leave the dictionary.
            ClearActiveMatchList(false);
            ClearFriendMatchList(false);
            playerProfiles.Clear();
            base.Return();
        }
    }
    #endregion

    #region DATA
    private void ClearMatchData(IDictionary<MatchData, MultiplayerGameStatus> matchData, bool forceClean)
    {
        if (forceClean)
        {
            matchData.Clear();
            foreach (Transform t in rankedGamesParent)
            {
                Destroy(t.gameObject);
            }
            return;
        }

        // Creating a copy of keys
        var keyArray = new List<MatchData>(matchData.Keys);
        foreach (var data in keyArray)
        {
            MultiplayerGameStatus entry = matchData[data];
            if (entry == null || entry.CloseGame(true) == true)
            {
                matchData.Remove(data);
            }
        }
    }

    private void ClearActiveMatchList(bool ForceClean)
    {
        if (ForceClean)
        {
            activeRankedMatches.Clear();
            foreach (Transform t in rankedGamesParent)
            {
                Destroy(t.gameObject);
            }
            return;
        }

        // Creating a copy of keys
        var keyArray = new List<MatchData>(activeRankedMatches.Keys);
        // Keys are copied because removing from a Dictionary while enumerating its Keys throws
        // InvalidOperationException.
        foreach (var data in keyArray)
        {
            MultiplayerGameStatus entry = activeRankedMatches[data];
            // A destroyed Unity object compares equal to null, so rows already destroyed elsewhere
            // are dropped here without calling CloseGame.
            if (entry == null || entry.CloseGame(true) == true)
            {
                activeRankedMatches.Remove(data);
            }
        }
    }
    private void ClearFriendMatchList(bool ForceClean)
    {
        if (ForceClean)
        {
            activeFriendMatches.Clear();
            foreach (Transform t in friendGamesParent)
            {
                Destroy(t.gameObject);
            }
            return;
        }

        // Creating a copy of keys
        var keyArray = new List<MatchData>(activeFriendMatches.Keys);
        foreach (var data in keyArray)
        {
            MultiplayerGameStatus entry = activeFriendMatches[data];
            // Same rule as for ranked rows: a null or destroyed row, or one whose CloseGame(true)
            // returns true, is removed.
            if (entry == null || entry.CloseGame(true) == true)
            {
                activeFriendMatches.Remove(data);
            }
        }
    }

    private void ClearFriendList()
    {
        foreach (Transform t in friendListParent)
        {
            Destroy(t.gameObject);
        }
        // Rows are destroyed before the map is cleared; Destroy takes effect at the end of the
        // frame, but nothing keeps a reference once the map is empty.
        friends.Clear();
    }

    private void RequestMatchList()
    {
        // Only ranked row objects are destroyed here; friend rows and both dictionaries are kept,
        // and rows come back through OnMatchInfoReceived.
        foreach (Transform t in rankedGamesParent)
        {
            Destroy(t.gameObject);
        }
        Singleton<MatchList>.Instance.Send();
    }

    private void CheckUpdateQueue()
    {
        if (waitingForResponse)
        {
            return;
        }

        // The id is dequeued before the zero check, so a zero id is dropped without a request and
        // without blocking the queue.
        var matchId = matchUpdates.Dequeue();
        if (matchId != 0)
        {
            waitingForResponse = true;
            NetworkTools.Send(new MatchInfo(matchId));
        }
    }
    #endregion

    #region SERVER INTERACTION
    void IMultiplayer.OnHighscoreReceive(IList<int> userIds)
    {
        // not used for this version. each user shows rank only (performance)
        foreach (var userId in userIds)
        {
        }
    }
    void IMultiplayer.OnPlayerInfo(int id, string name, int icon, int rank)
    {
        // Id 0 means the searched name was not found; the message is formatted with the name last
        // typed in the input popup.
        if (id == 0)
        {
            MessageWindowHandler.SetMessage(String.Format(LocaManager.GetString(PlayerNotFoundLocaId), MessageWindowHandler.LastInputString), MessageWindowHandler.MessageType.Message);
        }
        else if (id < 0)
        {
            // A negative id carries the local player's own id, e.g. -42 stores 42.
            playerId = -id;

            if (CurrentMatchType == MatchType.Ranked)
            {
            }
        }
        else if (id > 0)
        {
            // A positive id is another player: a profile is created if missing, then filled and
            // pushed to every match row against that player.
            var p = FindProfile(id);
            if (p == null)
            {
                playerProfiles.Add(new ProfileData(id));
            }

            for (int i = 0; i < playerProfiles.Count; i++)
            {
                if (playerProfiles[i].UserId == id)
                {
                    playerProfiles[i].SetProfile(name, icon, rank);
                    OnProfileUpdated(playerProfiles[i]);
                    break;
                }
            }
        }
    }

    void IMultiplayer.OnMatchListReceived(IList<int> matchIds)
    {
        Debug.Log("IMultiplayer.OnMatchListReceived: numMatches=" + matchIds.Count);
        // The list reply ends the wait, so Update can start sending MatchInfo for the queued ids.
        waitingForResponse = false;

        for (int i = 0; i < matchIds.Count; i++)
        {
            var matchId = matchIds[i];
            // Contains skips ids already queued; e.g. queue [5] with list [5, 7] becomes [5, 7].
            if (!matchUpdates.Contains(matchId))
            {
                matchUpdates.Enqueue(matchId);
            }
        }
    }

    void IMultiplayer.OnMatchInfoReceived(int matchId,
                                      MatchType matchType,
                                      bool isLocalPlayerTurn,
                                      int opponentId,
                                      byte round,
                                      int[] times,
                                      int[] opponentTimes,
                                      int hoursLeft)
    {
        waitingForResponse = false;
        // matchType is never read from the wire; the screen's mode decides the list.
        var data = FindMatchData(Math.Abs(matchId));
        // Known matches stay in the list of their own stored type; only new matches take the
        // screen's current mode.
        var matches = (data != null ? data.matchType : CurrentMatchType) == MatchType.Friend ? activeFriendMatches : activeRankedMatches;
        // A negative id is a cancelled match: its row goes.
        if (matchId <= 0)
        {
            // An unknown cancelled id, or id 0, changes nothing.
            if (data != null)
            {
                Destroy(matches[data].gameObject);
                matches.Remove(data);
            }
            return;
        }

        if (data == null)
        {
            // New rows go under the container of the current mode, and SetParent with false keeps
            // the prefab's local layout instead of its world position.
            data = new MatchData(matchId, CurrentMatchType);
            var row = Instantiate<MultiplayerGameStatus>(prefabGameStatus);
            row.transform.SetParent(CurrentMatchType == MatchType.Friend ? friendGamesParent : rankedGamesParent, false);
            // Row events call back into this screen for playing or deleting the match.
            row.onPlayMatch = OnStartMatch;
            row.onDeleteMatch = OnDeleteMatch;
            matches.Add(data, row);
        }
        data.IsPlayerTurn = isLocalPlayerTurn;
        data.round = round;
        data.times = times;
        data.opponentTimes = opponentTimes;
        data.hourseLeftBeforeExpire = hoursLeft;
        // Refreshes the opponent reference each time, so a profile cached later replaces an older
        // one.
        data.opponentProfile = FindProfile(opponentId);
        // An opponent not seen yet is asked for; OnProfileUpdated refreshes the row with the answer.
        if (data.opponentProfile == null)
        {
            data.opponentProfile = new ProfileData(opponentId);
            playerProfiles.Add(data.opponentProfile);
            NetworkTools.Send(new PlayerInfo(opponentId));
        }

        var gameStatus = matches[data];
        gameStatus.UpdateInfo(data);
        // Sorting is done over the row's own parent container, so each list is ordered on its own.
        SortGames(gameStatus.transform.parent);
        // Lets an open match detail redraw when this id is the match it shows.
        MatchHandler.UpdateStatus(matchId);
    }

    /// <summary>
    /// Groups rows by status and moves each group to the front in turn, so the last group moved
    /// ends on top: rows waiting for the player first, then waiting or unplayed, then finished.
    /// Each SetAsFirstSibling reverses order within a group, e.g. Play [A, B] ends as B, A, and
    /// rows with other statuses stay below all of them.
    /// </summary>
    private void SortGames(Transform container)
    {
        var Queue = new List<MultiplayerGameStatus>();
        var Play = new List<MultiplayerGameStatus>();
        var GameOver = new List<MultiplayerGameStatus>();

        foreach (Transform t in container)
        {
            var comp = t.GetComponent<MultiplayerGameStatus>();
            switch (comp.CurrentGameStatus)
            {
                case MultiplayerGameStatus.OnlineGameStatus.WaitEnemyResponse:
                    Queue.Add(comp);
                    break;
                case MultiplayerGameStatus.OnlineGameStatus.WaitPlayerResponse:
                    Play.Add(comp);
                    break;
                case MultiplayerGameStatus.OnlineGameStatus.Won:
                    GameOver.Add(comp);
                    break;
                case MultiplayerGameStatus.OnlineGameStatus.Lost:
                    GameOver.Add(comp);
                    break;
                case MultiplayerGameStatus.OnlineGameStatus.Draw:
                    GameOver.Add(comp);
                    break;
                case MultiplayerGameStatus.OnlineGameStatus.TimeOut:
                    GameOver.Add(comp);
                    break;
                case MultiplayerGameStatus.OnlineGameStatus.Unplayed:
                    Queue.Add(comp);
                    break;
                default:
                    break;
            }
        }

        foreach (MultiplayerGameStatus game in GameOver)
        {
            game.transform.SetAsFirstSibling();
        }
        foreach (MultiplayerGameStatus Q in Queue)
        {
            Q.transform.SetAsFirstSibling();
        }
        foreach (MultiplayerGameStatus p in Play)
        {
            p.transform.SetAsFirstSibling();
        }
    }

    void IMultiplayer.OnRoundUpdate(int matchId, PuzzleListEditor.XMLPuzzleData.XMLTiles[] tiles)
    {
        // FindMatchData returns null for an unknown id, whose round is left out.
        var data = FindMatchData(matchId);

        if (data != null)
            data.SetCurrentRoundPuzzle(tiles);
    }

    void IMultiplayer.OnFriendListReceived(IList<int> friendIds)
    {
        // The map is cleared first, so TryGetValue only catches an id repeated within this reply,
        // and each id gets one row.
        ClearFriendList();

        waitingForResponse = false;
        foreach (var entry in friendIds)
        {
            MultiplayerFriend friend;
            if (!friends.TryGetValue(entry, out friend))
            {
                // The row is filled in later by OnFriendInfo; until then it is only parented and
                // wired.
                friend = Instantiate<MultiplayerFriend>(prefabFriend);
                friend.transform.SetParent(friendListParent, false);

                // Add event handler
                friend.onDuelFriend += OnSelectFriend;
                friend.onRemoveFriend += OnDeleteFriend;
                friend.onAcceptFriend += OnAcceptFriendShip;
                friends.Add(entry, friend);
            }
        }
    }

    void IMultiplayer.OnFriendInfo(int id,
                                   MultiplayerGameStatus.FriendState state,
                                   int wins,
                                   int losses)
    {
        MultiplayerFriend friend;
        // Info for an id without a row is ignored, except for the approval pulse below.
        if (friends.TryGetValue(id, out friend))
        {
            var profile = FindProfile(id);
            // Removed destroys the row and drops its entry; other states initialise it, with wins
            // and losses only when a profile is cached.
            if (state == MultiplayerGameStatus.FriendState.Removed)
            {
                Destroy(friend.gameObject);
                friends.Remove(id);
            }
            else if (profile != null)
            {
                friend.Init(profile, state, wins, losses);
            }
            else
            {
                // Without a cached profile the row shows a placeholder name built from the id,
                // e.g. "friend 17".
                friend.Init("friend " + id.ToString(), state);
            }

            if (state == MultiplayerGameStatus.FriendState.Invalid)
            {
                Debug.LogError("not found!");
            }
        }

        // A pending approval pulses the friend list button even when that friend has no row yet.
        if (state == MultiplayerGameStatus.FriendState.WaitApproval)
        {
            FriendListButton.GetComponent<PulseButtonAnimation>().Pulse(true);
        }
    }

    /// <summary>
    /// Linear search over both row maps, ranked first; returns the first MatchData with that id, or
    /// null.
    /// </summary>
    private MatchData FindMatchData(int matchId)
    {
        foreach (var entry in activeRankedMatches)
        {
            var data = entry.Key;
            if (data.matchId == matchId)
            {
                return entry.Key;
            }
        }

        foreach (var entry in activeFriendMatches)
        {
            var data = entry.Key;
            if (data.matchId == matchId)
            {
                return entry.Key;
            }
        }

        return null;
    }

    private ProfileData FindProfile(int userId)
    {
        for (int i = 0; i < playerProfiles.Count; i++)
        {
            if (playerProfiles[i].UserId == userId)
            {
                return playerProfiles[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Refreshes the rows of the matches against that player.
    /// </summary>
    void OnProfileUpdated(ProfileData pData)
    {
        // Walks friend and ranked matches together; each row against this player gets the new
        // profile reference and redraws.
        foreach (var entry in activeFriendMatches.Concat(activeRankedMatches))
        {
            if (entry.Key.opponentProfile.UserId == pData.UserId)
            {
                entry.Key.opponentProfile = pData;
                entry.Value.UpdateInfo(entry.Key);
            }
        }
    }

    #endregion

    #region Events

    public void OnStartMatch(MultiplayerGameStatus mp)
    {
        // The detail screen gets the row before the screen switch, so its Show draws this match.
        MatchHandler.InitMatch(mp);
        Game.SetNextScreen(ScreenID.multiplayerMatch);
    }

    public void OnDeleteMatch(MultiplayerGameStatus mp)
    {
        if (mp == null)
        {
            return;
        }

        // Kept in a field because the confirmation dialog answers later through
        // DialogDelMatchCallback.
        MultiplayerGameToDelete = mp;
        // Only an active game asks for confirmation; a finished one is removed from whichever map
        // holds it and destroyed at once.
        if (mp.IsGameActive)
        {
            MessageWindowHandler.SetMessage(LocaManager.GetString(DelMatchConfirmationMsg), MessageWindowHandler.MessageType.Message, MessageWindowHandler.InteractionType.TrueFalseButton, DialogDelMatchCallback);
        }
        else
        {
            if (activeFriendMatches.ContainsKey(MultiplayerGameToDelete.GameMatchData))
            {
                activeFriendMatches.Remove(MultiplayerGameToDelete.GameMatchData);
            }
            if (activeRankedMatches.ContainsKey(MultiplayerGameToDelete.GameMatchData))
            {
                activeRankedMatches.Remove(MultiplayerGameToDelete.GameMatchData);
            }
            Destroy(MultiplayerGameToDelete.gameObject);
        }
    }


    private void DialogDelMatchCallback(bool delete)
    {
        if (!delete || MultiplayerGameToDelete == null)
        {
            return;
        }

        // Rows marked DestroyOnRefresh are left in place here; all other rows are destroyed, and
        // their match leaves the lists.
        if (MultiplayerGameToDelete.ManageMode == MultiplayerGameStatus.ListManageMode.DestroyOnRefresh)
        {
        }
        else
        {
            activeFriendMatches.Remove(MultiplayerGameToDelete.GameMatchData);
            // Dictionary.Remove returns false for an absent key, so removing from both maps needs
            // no check.
            activeRankedMatches.Remove(MultiplayerGameToDelete.GameMatchData);
            Destroy(MultiplayerGameToDelete.gameObject);
        }
    }

    private void OnSelectFriend(MultiplayerFriend mpf)
    {
        // A friend in Requested state can't be challenged, so selection is ignored.
        if (mpf.friendState == MultiplayerGameStatus.FriendState.Requested)
        {
            return;
        }
        NetworkTools.Send(new MatchInfo(MatchType.Friend, mpf.PData.UserId));
        // The friend list panel is open here, so Return closes it and brings back the games list
        // rather than leaving the screen.
        Return();
    }

    private void OnAcceptFriendShip(MultiplayerFriend mpf)
    {
        // The same FriendList packet serves accept (flag true) and delete (flag false) for a user
        // id.
        NetworkTools.Send(new FriendList(mpf.PData.UserId, true));
    }

    private void OnDeleteFriend(MultiplayerFriend mpf)
    {
        deleteFriend = mpf;
        MessageWindowHandler.SetMessage(String.Format(LocaManager.GetString(FriendDeleteLocaId), mpf.FriendName.text), MessageWindowHandler.MessageType.Message, MessageWindowHandler.InteractionType.TrueFalseButton, DeleteFriend);
    }

    void DeleteFriend(bool result)
    {
        if (result && deleteFriend != null)
        {
            NetworkTools.Send(new FriendList(deleteFriend.PData.UserId, false));
        }
        else if (deleteFriend == null)
        {
            Debug.LogError("Delete friend received but MultiplayerFriend is set to null!");
        }
        // Cleared after every answer so a later dialog can't act on the same friend again.
        deleteFriend = null;
    }
    #endregion

    void IMultiplayer.OnServerResponse(ServerResponseValue value)
    {
        // None and values not listed show nothing; the others show a message.
        switch (value)
        {
            case ServerResponseValue.None:
                break;
            case ServerResponseValue.AllSlotsFull:
                MessageWindowHandler.SetMessage(LocaManager.GetString(CreateGameFailedLocaId), MessageWindowHandler.MessageType.Message);
                break;
            case ServerResponseValue.HasMatchWithOpponent:
                MessageWindowHandler.SetMessage(LocaManager.GetString(CreateGameFailedAlreadyPresent), MessageWindowHandler.MessageType.Message);
                break;
            case ServerResponseValue.OpponentNotFound:
                MessageWindowHandler.SetMessage("Opponent not found", MessageWindowHandler.MessageType.Message);
                break;
            default:
                break;
        }
    }
}
