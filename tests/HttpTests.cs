/*
 * Tests that drive the game through a Host with command strings ("click", "type", "wait", "set",
 * "screen") and check the text the screen command prints. The online tests start one GameServer
 * per test, because xUnit makes a new instance of the class for each test, and put its address in
 * GAME_SERVER_HOST before any host is made. Replies arrive on other threads, so Until keeps
 * polling the screen while it advances game time. The last tests build rows, matches and round
 * views directly and check their fields without a server. One test swaps the server for its own
 * HttpListener.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Ranked online play over HTTP against the game server's stand-in, each test with a server of its
/// own on 127.0.0.1; then the rules that the jobs rest on.
/// </summary>
public class HttpTests
{
    /// <summary>
    /// The address GameServer.Start returned. It stays null until the first NewHost call, so every
    /// host made later in the same test talks to the same server and sees the accounts made before
    /// it.
    /// </summary>
    string server;
    /// <summary>
    /// Counts the /matchlist replies seen by the handler that Ranked adds. It is never reset, and
    /// each test calls Ranked at most once.
    /// </summary>
    int lists;

    // A server on a free port, which the scene's Dev points HttpRequest at.
    Host NewHost()
    {
        // The variable must be set before TestGame.NewHost, because the new host reads it. Port 0
        // lets Start choose the port, and the returned string is used as the base URL, as in the
        // joins the ladder test sends.
        if (server == null)
            Environment.SetEnvironmentVariable("GAME_SERVER_HOST", server = GameServer.Start(0, EngineHost.DataPath + "/XML_MP_CARDS.txt"));
        return TestGame.NewHost();
    }

    // The replies come on the network's threads: frames run until the condition holds, at most ten
    // seconds.
    static void Until(Host host, Func<bool> done)
    {
        // The condition is checked before each step. Thread.Sleep gives the network threads real
        // time, and "wait 0.1" lets the game handle what has arrived. On a timeout the assertion
        // message carries the screen and the last five log lines; with fewer lines the negative
        // Skip count skips nothing.
        Stopwatch clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 10)
        {
            Thread.Sleep(10);
            host.Execute("wait 0.1");
        }
        Assert.True(done(), host.Execute("screen") + string.Join("\n", EngineHost.LogLines.Skip(EngineHost.LogLines.Count - 5)));
    }

    /// <summary>
    /// Returns the same screen snapshot that matched, captured inside the lambda, so callers can
    /// assert on exactly the text that satisfied the wait.
    /// </summary>
    static string Until(Host host, string text)
    {
        string screen = null;
        Until(host, () => (screen = host.Execute("screen")).Contains(text));
        return screen;
    }

    /// <summary>
    /// A fresh host needs the extra Close click. After LoadScene on the same host it is left out.
    /// </summary>
    static void OpenMultiplayer(Host host, bool firstStart)
    {
        TestGame.Run(host, "click TapToStart", "wait 1");
        if (firstStart)
            TestGame.Run(host, "click Close", "wait 1");
        TestGame.Run(host, "click Multiplayer", "wait 1");
    }

    // A new device makes its account and opens ranked mode.
    Host Ranked(string name)
    {
        Host host = NewHost();
        OpenMultiplayer(host, true);
        TestGame.Run(host, "type UserName/Text " + name, "click CreateAccount");
        Until(host, "screen: multiplayerChooseMode");
        // Registered after the account exists and before the Ranked click, so the first list reply
        // is counted.
        HttpRequest.Instance.AddResponseHandler("/matchlist", delegate { lists++; }, 9);
        TestGame.Run(host, "click Ranked");
        Until(host, () => lists > 0);
        return host;
    }

    static void NewDuel(Host host)
    {
        TestGame.Run(host, "click NewGame", "wait 1", "click Level1");
        // "table:" is part of the play screen, as the duel test checks.
        Until(host, "table:");
    }

    // What the user does by moving the tiles into place.
    static void Solve()
    {
        // Reads the private match field by reflection from the one MultiplayerPlayMatch in the
        // scene and marks its puzzle done, skipping the tile moves.
        MatchData match = (MatchData)Host.FindField(typeof(MultiplayerPlayMatch), "playMatchData").GetValue(UnityEngine.Object.FindObjectOfType<MultiplayerPlayMatch>());
        match.CurrentRound.RoundPuzzle.DebugSetCompleted();
    }

    [Fact]
    public void OpeningTheMultiplayerScreenLogsTheDeviceIn()
    {
        Host host = NewHost();
        OpenMultiplayer(host, true);
        bool answered = false;
        HttpRequest.Instance.AddResponseHandler("/login", delegate { answered = true; }, 9);
        // A device with no account stays on the plain multiplayer screen after the login reply.
        // Once the account exists, reloading the scene on the same host goes straight to choosing
        // a mode under the saved name.
        Until(host, () => answered);
        Assert.Contains("screen: multiplayer\n", host.Execute("screen"));

        TestGame.Run(host, "type UserName/Text ann", "click CreateAccount");
        Until(host, "screen: multiplayerChooseMode");
        host.LoadScene("game");
        OpenMultiplayer(host, false);
        Until(host, "screen: multiplayerChooseMode");
        Assert.Equal("ann", UserController.Instance.UserName);
    }

    [Fact]
    public void JoinChecksTheNamePicksTheImageAndMakesTheAccount()
    {
        Host host = NewHost();
        OpenMultiplayer(host, true);
        TestGame.Run(host, "type UserName/Text ann");
        Until(host, "UserNameCheckResultText: \"This name is free.\"");
        TestGame.Run(host, "click ProfileImage/Next", "click ProfileImage/Next");
        // Two Next clicks are expected to land on image id 2.
        Assert.Equal(2, UnityEngine.Object.FindObjectOfType<MultiplayerMenu>().ProfileImageMgr.ProfileImageId);
        TestGame.Run(host, "click CreateAccount");
        Until(host, "screen: multiplayerChooseMode");

        // A second host acts as a second device. "ANN" differs from "ann" only in case and is
        // still reported as taken, and the create button stays disabled.
        host = NewHost();
        OpenMultiplayer(host, true);
        TestGame.Run(host, "type UserName/Text ANN");
        string screen = Until(host, "UserNameCheckResultText: \"This name is already taken.\"");
        Assert.Contains("[CreateAccount] \"Create account\" (not interactable)", screen);
    }

    [Fact]
    public void RankedModeShowsGemsRankAndTheMatches()
    {
        // Plays three duels: a win, a loss by leaving through Return and Yes, and one abandoned by
        // reloading the scene.
        Host host = Ranked("ann");
        NewDuel(host);
        Solve();
        Until(host, "Won");
        NewDuel(host);
        TestGame.Run(host, "click ReturnButton", "click YesButton");
        Until(host, "Lost");
        NewDuel(host);
        // The game ends in the middle of a match: its completion never reaches the server.
        host.LoadScene("game");
        OpenMultiplayer(host, false);
        Until(host, "screen: multiplayerChooseMode");
        TestGame.Run(host, "click Ranked");
        string screen = Until(host, "Waiting for an opponent.");
        // The gem count is 0 because the win's reward is not claimed here; claiming it gives 1, as
        // AFinishedRowClaimsItsReward shows.
        Assert.Contains("TotalGemCount: \"0\"", screen);
        Assert.Contains("Rank: \"1\"", screen);
        // Splitting on the row name gives the text before the first row plus one part per row, so
        // 4 means three rows. Newest comes first: the abandoned match with no opponent yet, then
        // the loss, then the win.
        string[] rows = screen.Split("[GameStatus(Clone)]");
        Assert.Equal(4, rows.Length);
        Assert.DoesNotContain("Opponent", rows[1]);
        Assert.Contains("(MatchLostResultIcon) (OpponentIcon) \"Opponent\" \"30.00\" (UserIcon) \"ann\" \"X\" \"Lost\"", rows[2]);
        Assert.Matches("\\(OpponentIcon\\) \"Opponent\" \"30.00\" \\(UserIcon\\) \"ann\" \"\\d+\\.\\d\\d\" \"Won\" \\(pulsing\\)", rows[3]);
        Assert.Contains("(Level1)", rows[3]);
        Assert.DoesNotContain("(Level2)", rows[3]);
        // Half a second later the waiting text shows a second dot.
        Assert.Contains("Waiting for an opponent..", TestGame.Run(host, "wait 0.5", "screen"));
    }

    [Fact]
    public void ADuelPlaysThePuzzleAgainstTheClockAndSendsTheCompletion()
    {
        Host host = Ranked("ann");
        NewDuel(host);
        string screen = TestGame.Run(host, "wait 2", "screen");
        Assert.Contains("screen: multiplayerPlay", screen);
        // The pattern accepts 90.0 to 99.9 s two seconds into the duel.
        Assert.Matches("ElapsedTimeText: \"9\\d.\\d s\"", screen);
        Assert.Contains("table:", screen);
        Solve();
        Until(host, "Won");

        NewDuel(host);
        screen = TestGame.Run(host, "click ReturnButton", "screen");
        Assert.Contains("Leave the match? The round counts as lost.", screen);
        TestGame.Run(host, "click NoButton", "wait 1");
        Assert.Contains("screen: multiplayerPlay", host.Execute("screen"));
        TestGame.Run(host, "click ReturnButton", "click YesButton");
        Until(host, "Lost");

        // The server keeps the time, in real time: on the stand-in's fast clock a timeout is a win.
        NewDuel(host);
        // Five seconds allowed and six waited in game time. The check only waits until three rows
        // are listed again.
        TestGame.Run(host, "set MultiplayerPlay MaxCompletionTime 5", "wait 6");
        Until(host, () => host.Execute("screen").Split("[GameStatus(Clone)]").Length == 4);
    }

    [Fact]
    public void AFinishedRowClaimsItsReward()
    {
        Host host = Ranked("ann");
        NewDuel(host);
        Solve();
        Until(host, "Won");
        // Clicking a finished row claims it. The gain is shown with a comma decimal ("+N,NN sec"),
        // and two seconds later the row and the Point1 icon are gone and the gem count is 1.
        TestGame.Run(host, "click GameStatus(Clone)");
        string screen = Until(host, " sec\"");
        Assert.Matches("\"\\+\\d+,\\d\\d sec\"", screen);
        Assert.Contains("(Point1)", screen);
        screen = TestGame.Run(host, "wait 2", "screen");
        Assert.DoesNotContain("GameStatus", screen);
        Assert.Contains("TotalGemCount: \"1\"", screen);
        Assert.DoesNotContain("(Point1)", screen);
    }

    [Fact]
    public void TheLadderShowsPagesOfTen()
    {
        Host host = Ranked("ann");
        using (HttpClient client = new HttpClient())
        {
            // Eleven more accounts, p0 to p10, give twelve players, all with score 0.
            // HttpClient.Send is the synchronous call, so all of them exist before the ladder
            // opens.
            for (int i = 0; i < 11; i++)
                client.Send(new HttpRequestMessage(HttpMethod.Get, server + "/join?packet={\"name\":\"p" + i + "\",\"uuid\":\"d" + i + "\"}"));
        }
        TestGame.Run(host, "click HighScore");
        // Page 1 holds ranks 1 to 10, with ann first and p8 tenth. Down shows ranks 11 and 12 (p9
        // and p10), and Up brings back page 1.
        string screen = Until(host, "Rank: \"10\"\n  Name: \"p8\"\n  Score: \"0\"");
        Assert.Contains("Rank: \"1\"\n  Name: \"ann\"", screen);
        Assert.DoesNotContain("Rank: \"11\"", screen);
        TestGame.Run(host, "click Down");
        screen = Until(host, "Rank: \"12\"\n  Name: \"p10\"");
        Assert.Contains("Rank: \"11\"\n  Name: \"p9\"", screen);
        Assert.DoesNotContain("ann", screen);
        TestGame.Run(host, "click Up");
        Until(host, "Name: \"ann\"");
        Assert.Equal(1, UnityEngine.Object.FindObjectOfType<MultiplayerHighScoreMenu>().Page);
    }

    [Fact]
    public void RefreshReloadsTheList()
    {
        Host host = Ranked("ann");
        // The same device starts a match elsewhere.
        using (HttpClient client = new HttpClient())
        {
            // Joining with the stored DeviceId acts as the same device. The newgame request
            // follows it on the same client, after it.
            client.Send(new HttpRequestMessage(HttpMethod.Get, server + "/join?packet={\"uuid\":\"" + PlayerPrefs.GetString("DeviceId") + "\"}"));
            client.Send(new HttpRequestMessage(HttpMethod.Get, server + "/newgame?packet={\"level\":1}"));
        }
        // The new match does not show up without being asked for. Only the Refresh click reloads
        // the list.
        Assert.DoesNotContain("GameStatus", TestGame.Run(host, "wait 1", "screen"));
        TestGame.Run(host, "click Refresh");
        Until(host, "Waiting for an opponent");
    }

    [Fact]
    public void HttpRequestCallsTheListenersByPriorityAndRetriesOnLock()
    {
        // A server that is busy the first time it is asked.
        HttpListener listener = new HttpListener();
        // The listener answers "lock" to the first request and "answer" plus the request count to
        // each later one, and gives /fail a 500 status.
        string url = "http://127.0.0.1:" + FreePort();
        listener.Prefixes.Add(url + "/");
        listener.Start();
        List<string> asked = new List<string>();
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                asked.Add(Uri.UnescapeDataString(context.Request.RawUrl));
                if (context.Request.Url.AbsolutePath == "/fail")
                    context.Response.StatusCode = 500;
                byte[] body = System.Text.Encoding.UTF8.GetBytes(asked.Count == 1 ? "lock" : "answer" + asked.Count);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_HOST", url);
        Host host = TestGame.NewHost();

        List<string> calls = new List<string>();
        HttpRequest.ResponseCallback late = delegate(string data) { calls.Add("late " + data); };
        HttpRequest.ResponseCallback early = delegate(string data) { calls.Add("early " + data); };
        HttpRequest.Instance.AddResponseHandler("/x", late, 1);
        HttpRequest.Instance.AddResponseHandler("/x", early, 5);
        // The same delegate added a second time, at another priority, is still called only once.
        HttpRequest.Instance.AddResponseHandler("/x", early, 0);
        HttpRequest.Instance.Send("/x", "GET", delegate(string data) { calls.Add("own " + data); }, "{\"a\":\"1 & 2+3#4\"}");
        Until(host, () => calls.Count == 3);
        // The own callback runs first, then the listeners, early before late. The lock reply
        // causes one resend of the same query. Once unescaped, the query holds the packet exactly,
        // so '&', '+' and '#' stay inside the value.
        Assert.Equal(new[] { "own answer2", "early answer2", "late answer2" }, calls);
        Assert.Equal(new[] { "/x?packet={\"a\":\"1 & 2+3#4\"}", "/x?packet={\"a\":\"1 & 2+3#4\"}" }, asked);

        HttpRequest.Instance.RemoveResponseHandler("/x", early);
        // Even with no own callback the listeners are called. After early is removed only late
        // remains, with the third reply.
        HttpRequest.Instance.Send("/x", "GET", null, "{}");
        Until(host, () => calls.Count == 4);
        Assert.Equal("late answer3", calls[3]);

        // A failed request still answers its callback, with an empty packet.
        HttpRequest.Instance.Send("/fail", "GET", delegate(string data) { calls.Add("failed " + data); }, "{}");
        Until(host, () => calls.Count == 5);
        // The server sent a 500 status with "answer4" as its body, yet the callback gets "{}".
        Assert.Equal("failed {}", calls[4]);
    }

    static int FreePort()
    {
        // Binding port 0 makes the system assign a free port, which is read and released for the
        // HttpListener to take.
        System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    [Fact]
    public void GameStatusRowsShowWonLostAndWaiting()
    {
        TestGame.NewHost();
        // The row compares winnerID with this user id: 7 shows Won, another id shows Lost, and 0
        // shows a match still waiting.
        UserController.Instance.UserID = 7;
        UserController.Instance.UserName = "ann";
        MultiplayerGame games = Find<MultiplayerGame>();

        MultiplayerGameStatus won = Row(games, new MatchListItem { winnerID = 7, level = 2, myTime = 12.5f, opponentTime = 45, opponentName = "bob", opponentImageID = 1 });
        Assert.Equal("Won", won.MatchResultText.text);
        Assert.Equal("12.50", won.MyTimeText.text);
        Assert.Equal("45.00", won.OpponentTimeText.text);
        Assert.Equal("bob", won.OpponentNameText.text);
        Assert.Equal("profile1", won.OpponentIcon.sprite.name);
        // level 2 lights LevelIndicator[1], the indicator one below the level number. Times are
        // shown with two decimals, so 12.5 becomes "12.50".
        Assert.True(won.LevelIndicator[1].activeSelf);
        Assert.False(won.LevelIndicator[2].activeSelf);
        Assert.True(won.PulseAnimator.IsPulsing);

        MultiplayerGameStatus lost = Row(games, new MatchListItem { winnerID = 3, level = 2, opponentTime = 45 });
        Assert.Equal("Lost", lost.MatchResultText.text);
        Assert.Equal("X", lost.MyTimeText.text);
        Assert.True(lost.MatchLostResultIcon.activeSelf);
        Assert.False(lost.LevelIndicator[0].activeSelf);
        Assert.False(lost.PulseAnimator.IsPulsing);

        MultiplayerGameStatus waiting = Row(games, new MatchListItem { winnerID = 0, level = 1 });
        Assert.False(waiting.OpponentInfo.activeSelf);
        Assert.False(waiting.MyTimeText.gameObject.activeSelf);
        Assert.False(waiting.MatchResultText.gameObject.activeSelf);
        Assert.Equal(180, waiting.GetComponent<LayoutElement>().preferredHeight);
        Assert.Equal("Waiting for an opponent.", waiting.MyNameText.text);
        // After 0.55 s the text has two dots, and by 1.55 s it is back to one.
        EngineHost.Run(0.55f);
        Assert.Equal("Waiting for an opponent..", waiting.MyNameText.text);
        EngineHost.Run(1f);
        Assert.Equal("Waiting for an opponent.", waiting.MyNameText.text);
        // A waiting row has no reward to claim.
        waiting.DoMatchReward();
        Assert.Null(PacketDispatcher.Instance.MultiplayerGameStatus);
    }

    // The scene's component, shown or not.
    static T Find<T>() where T : Component
    {
        // Searches every GameObject, inactive ones included. First throws if no object has a T.
        return EngineHost.AllGameObjects.Select(go => go.GetComponent<T>()).First(c => c != null);
    }

    static MultiplayerGameStatus Row(MultiplayerGame games, MatchListItem item)
    {
        MultiplayerGameStatus row = UnityEngine.Object.Instantiate<MultiplayerGameStatus>(games.prefabGameStatus);
        row.UpdateInfo(item);
        return row;
    }

    [Fact]
    public void RoundResultsComeFromTheTimesAndTheTurn()
    {
        MatchData match = new MatchData(1, MatchType.Friend);
        match.round = 3;
        match.times = new[] { 10, 40, 20 };
        match.opponentTimes = new[] { 30, 30, 20 };
        int time, opponentTime;
        // Lower time wins: 10 against 30 is Won, 40 against 30 is Lost, and 20 against 20 is a
        // Draw. Round 3, the current one, waits on whoever's turn it is and reports times 0 and 0,
        // while later rounds are Unplayed.
        Assert.Equal(MultiplayerGameStatus.OnlineGameStatus.Won, match.GetRoundResult(0, out time, out opponentTime));
        Assert.Equal((10, 30), (time, opponentTime));
        Assert.Equal(MultiplayerGameStatus.OnlineGameStatus.Lost, match.GetRoundResult(1));
        Assert.Equal(MultiplayerGameStatus.OnlineGameStatus.Draw, match.GetRoundResult(2));
        Assert.Equal(MultiplayerGameStatus.OnlineGameStatus.WaitEnemyResponse, match.GetRoundResult(3, out time, out opponentTime));
        Assert.Equal((0, 0), (time, opponentTime));
        match.IsPlayerTurn = true;
        Assert.Equal(MultiplayerGameStatus.OnlineGameStatus.WaitPlayerResponse, match.GetRoundResult(3));
        Assert.Equal(MultiplayerGameStatus.OnlineGameStatus.Unplayed, match.GetRoundResult(4));
        Assert.Equal(MultiplayerGameStatus.OnlineGameStatus.Unplayed, match.GetRoundResult(5, out time, out opponentTime));
        Assert.True(match.IsFinished);
    }

    [Fact]
    public void MatchManagerShowsSecondsAndMillisecondsOrTheForfeit()
    {
        TestGame.NewHost();
        MatchManager round = Find<MatchManager>();
        // Times are milliseconds shown as seconds with a comma and three decimals, so 83456
        // becomes "83,456s". An opponent time of 1000000 shows the forfeit text, while 999999 is
        // still shown as a time.
        round.UpdateStatus(83456, 1000000, MultiplayerGameStatus.OnlineGameStatus.Won, -1, true);
        Assert.Equal("83,456s", round.PlayerTime.text);
        Assert.Equal(LocaManager.GetString(round.ForfeitLocaId), round.OpponentTime.text);
        round.UpdateStatus(999999, 5, MultiplayerGameStatus.OnlineGameStatus.Lost, -1, true);
        Assert.Equal("999,999s", round.PlayerTime.text);
        Assert.Equal("0,005s", round.OpponentTime.text);
    }

    [Fact]
    public void PlayIsOnlyForTheUnplayedRoundOfAnActiveGameOnThePlayersTurn()
    {
        TestGame.NewHost();
        MultiplayerMatchManager screen = Find<MultiplayerMatchManager>();
        MultiplayerGameStatus status = Row(Find<MultiplayerGame>(), new MatchListItem());
        MatchData match = new MatchData(1, MatchType.Friend);
        // GameMatchData and IsGameActive are set by reflection. The play closure sets the turn and
        // the active flag, rebuilds the screen and reads the button.
        typeof(MultiplayerGameStatus).GetProperty("GameMatchData").SetValue(status, match);
        Func<bool, bool, bool> play = (turn, active) =>
        {
            match.IsPlayerTurn = turn;
            typeof(MultiplayerGameStatus).GetProperty("IsGameActive").SetValue(status, active);
            screen.InitMatch(status);
            return screen.PlayButton.interactable;
        };
        Assert.True(play(true, true));
        Assert.False(play(false, true));
        Assert.False(play(true, false));
        // Once the current round has been played, Play stays disabled even on the player's turn in
        // an active game.
        match.CurrentRound.PlayRound();
        Assert.False(play(true, true));
    }
}
