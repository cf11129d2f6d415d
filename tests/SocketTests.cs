/*
 * Runs the socket multiplayer end to end against a local server from SocketServer.Start, with one
 * or more Host "phones" driven by the same text commands as the game-scene tests. It then checks
 * the command byte layouts, CommandHandler parsing, NetworkTools storage and Client state
 * directly. Phone writes DARKSTAR_PORT before loading the scene, and each phone gets its own
 * PlayerPrefs file unless one is passed in, which is how a test reopens the same phone with stored
 * credentials. The server answers on other threads while frames are simulated, so Until polls with
 * short real sleeps. The server starts once and its port is kept in a static field for all tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using DarkstarSharp;
using uniNetwork;
using uniNetwork.Commands;
using UnityEngine;
using Xunit;

/// <summary>
/// The socket multiplayer (scene "socket", the older login form) against the socket server's
/// stand-in on 127.0.0.1, then the rules of the socket commands, NetworkTools and Client.
/// </summary>
public class SocketTests
{
	/// <summary>
	/// Null until the first server start. It is kept as a string because it is only ever written to
	/// the environment variable.
	/// </summary>
	static string port;

	/// <summary>
	/// A phone at the main menu of the socket scene: PlayerPrefs of its own (the given file again for
	/// the same phone), the server's stand-in on a free port, started once for all tests.
	/// </summary>
	static Host Phone(string prefs = null, string scene = "socket")
	{
		// Port 0 lets the OS pick a free port, and Start returns the one it got. The server is
		// given the cards file from DataPath.
		if (port == null)
			port = SocketServer.Start(0, EngineHost.DataPath + "/XML_MP_CARDS.txt").ToString();
		// Set on every call, because the timeout test points the variable at a closed port and the
		// next phone must reach the live server again.
		Environment.SetEnvironmentVariable("DARKSTAR_PORT", port);
		EngineHost.LogToConsole = false;
		// Without a prefs path, a new random file gives the phone empty PlayerPrefs and no stored
		// account.
		Host phone = new Host(null, prefs ?? Path.Combine(Path.GetTempPath(), "socket-tests-" + Path.GetRandomFileName()));
		phone.LoadScene(scene);
		// The tests give the server its time in Until, with the frames running ahead of the clock.
		if (scene == "socket")
			UnityEngine.Object.DestroyImmediate(GameObject.Find("RealTimeFrames"));
		// A phone on first start shows the tutorial, which is closed here, so every phone comes
		// back at the main menu.
		if (TestGame.Run(phone, "click TapToStart", "wait 1", "screen").Contains("screen: Tutorial"))
			TestGame.Run(phone, "click Close", "wait 1");
		return phone;
	}

	/// <summary>
	/// Runs frames until the screen shows the text (or no longer shows it), with short sleeps that give
	/// the server time to answer. A new screen is given a second to fade in.
	/// </summary>
	static string Until(Host phone, string text, bool shown = true)
	{
		string screen = "";
		// 150 tries of 0.1 simulated seconds with 20 ms real sleeps. That allows at most 15
		// simulated seconds and about 3 real seconds of sleep before giving up.
		for (int i = 0; i < 150; i++)
		{
			screen = phone.Execute("screen");
			// Comparing Contains against shown lets one loop wait either for the text to appear or
			// for it to go.
			if (screen.Contains(text) == shown)
				return text.StartsWith("screen: ") ? screen + phone.Execute("wait 1") : screen;
			phone.Execute("wait 0.1");
			Thread.Sleep(20);
		}
		// The last screen is added to the message so a failure shows what was on display.
		throw new Exception((shown ? "never shown: " : "still shown: ") + text + "\n" + screen);
	}

	/// <summary>
	/// Creates the account through the form and goes on to the mode choice; returns the key shown.
	/// </summary>
	static string CreateAccount(Host phone, string name, string password)
	{
		TestGame.Run(phone, "click Multiplayer", "wait 1", "type UserName/Text " + name, "type Password/Text " + password,
			"type RePassword/Text " + password, "click Send");
		// Group 1 holds the word characters between the quotes after "Key:". If there is no match,
		// it is an empty string rather than an exception.
		string key = Regex.Match(Until(phone, "screen: multiplayerAccountKey"), "Key: <\"(\\w*)\">").Groups[1].Value;
		// Done leads to the first-start screen and Continue leads to the mode choice.
		TestGame.Run(phone, "click Done", "wait 1", "click Continue");
		Until(phone, "screen: multiplayerChooseMode");
		return key;
	}

	[Fact]
	public void CreatingAnAccountChecksTheFormShowsTheKeyThenTheFirstStartAndATakenNameItsMessage()
	{
		Host phone = Phone();
		TestGame.Run(phone, "click Multiplayer", "wait 1", "type UserName/Text carol", "type Password/Text pass1", "type RePassword/Text pass2");
		// Passwords that do not match leave Send not interactable.
		Assert.Contains("[Send] \"Create account\" (not interactable)", phone.Execute("screen"));
		TestGame.Run(phone, "type RePassword/Text pass1", "click ProfileImage/Next", "click Send");
		string screen = Until(phone, "screen: multiplayerAccountKey");
		// The key is 32 lowercase hex characters.
		Assert.Matches("Key: <\"[0-9a-f]{32}\">", screen);
		Assert.Contains("screen: multiplayerFirstStart", TestGame.Run(phone, "click Done", "wait 1", "screen"));
		Assert.Contains("screen: multiplayerChooseMode", TestGame.Run(phone, "click Continue", "wait 1", "screen"));
		Assert.Equal(1, PlayerPrefs.GetInt("icon"));

		// A second phone with fresh prefs tries the same name and gets the taken message.
		Host other = Phone();
		TestGame.Run(other, "click Multiplayer", "wait 1", "type UserName/Text carol", "type Password/Text pass3", "type RePassword/Text pass3", "click Send");
		Until(other, "This name is already taken.");
	}

	[Fact]
	public void StoredCredentialsLogInWrongOnesShowTheMessageAndTheServerGoneTheTimeout()
	{
		// One prefs file is shared by both phone instances, so the second finds the stored
		// credentials and logs in with one click.
		string prefs = Path.Combine(Path.GetTempPath(), "socket-tests-" + Path.GetRandomFileName());
		CreateAccount(Phone(prefs), "dave", "davepass");
		Host phone = Phone(prefs);
		phone.Execute("click Multiplayer");
		Until(phone, "screen: multiplayerChooseMode");

		Host other = Phone();
		// The second phone enters a wrong password for an existing name and gets the message.
		// SingleButton closes the message, and the right password then reaches the mode choice.
		TestGame.Run(other, "click Multiplayer", "wait 1", "click CreateAccount", "type UserName/Text dave", "type Password/Text wrong", "click Send");
		Until(other, "Wrong name or password.");
		TestGame.Run(other, "click SingleButton", "type Password/Text davepass", "click Send");
		Until(other, "screen: multiplayerChooseMode");

		// No server on the port: the login waits out its time on the stand-in's clock.
		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		string deadPort = ((IPEndPoint)closed.LocalEndpoint).Port.ToString();
		closed.Stop();
		phone = Phone(prefs);
		// Set after Phone, because Phone writes the live port. It is set back at the end for later
		// tests.
		Environment.SetEnvironmentVariable("DARKSTAR_PORT", deadPort);
		Assert.Contains("NetMessage: \"Connecting...\"", TestGame.Run(phone, "click Multiplayer", "wait 1", "screen"));
		// Ten simulated seconds are enough for the login to fail, since the failure is timed on
		// the game clock.
		Assert.Contains("The connection failed.", TestGame.Run(phone, "wait 10", "screen"));
		Environment.SetEnvironmentVariable("DARKSTAR_PORT", port);
	}

	[Fact]
	public void AnAccountIsRecoveredWithItsKeyAndAWrongKeyShowsItsMessage()
	{
		string key = CreateAccount(Phone(), "erin", "erinpass");
		Host phone = Phone();
		// Dropping the first character leaves 31 characters, so Recover stays not interactable. 32
		// zeros pass the form but are refused by the server.
		TestGame.Run(phone, "click Multiplayer", "wait 1", "click Recover", "wait 1", "type KeyInput " + key.Substring(1));
		Assert.Contains("[Recover] \"Recover\" (not interactable)", phone.Execute("screen"));
		TestGame.Run(phone, "type KeyInput " + new string('0', 32), "click Recover");
		Until(phone, "The request failed.");
		TestGame.Run(phone, "click SingleButton", "type KeyInput " + key, "click Recover");
		Until(phone, "screen: multiplayerChooseMode");
		// A successful recovery stores the account name in PlayerPrefs "username".
		Assert.Equal("erin", PlayerPrefs.GetString("username"));
	}

	[Fact]
	public void MultiplayerMenusSendButtonLogsInWithTheStoredCredentials()
	{
		string prefs = Path.Combine(Path.GetTempPath(), "socket-tests-" + Path.GetRandomFileName());
		CreateAccount(Phone(prefs), "frank", "frankpass");
		// Loads the "game" scene instead of "socket". There, typing the name and clicking
		// NextLogin logs in with the credentials stored by the first phone.
		Host phone = Phone(prefs, "game");
		TestGame.Run(phone, "click Multiplayer", "wait 1", "type UserName/Text frank", "click NextLogin");
		Until(phone, "screen: multiplayerChooseMode");
	}

	[Fact]
	public void FriendsAreRequestedByNameAcceptedDuelledAndRemoved()
	{
		string ginaPrefs = Path.Combine(Path.GetTempPath(), "socket-tests-" + Path.GetRandomFileName());
		CreateAccount(Phone(ginaPrefs), "gina", "ginapass");
		Host hank = Phone();
		CreateAccount(hank, "hank", "hankpass");
		// An unknown name gets the not-found message, which SingleButton closes. A known name
		// appears in the list as FriendName.
		TestGame.Run(hank, "click Friends", "wait 1", "click FriendListButton", "wait 1", "click AddFriend", "type Input nobody", "click YesButton");
		Until(hank, "Player nobody not found.");
		TestGame.Run(hank, "click SingleButton", "click AddFriend", "type Input gina", "click YesButton");
		Until(hank, "FriendName: \"gina\"");

		// The invited phone logs in again and finds the request, which offers Accept.
		Host gina = FriendList(ginaPrefs);
		Assert.Contains("[Accept]", Until(gina, "FriendName: \"hank\""));
		gina.Execute("click Accept");
		Until(gina, "[Duel]");
		// The first duel is made; the second finds it there. The list is made anew each time it opens.
		TestGame.Run(gina, "click Duel", "click FriendListButton");
		// Real sleeps give the server time to create the first duel and send back the rebuilt list
		// before the next Duel click.
		Thread.Sleep(300);
		TestGame.Run(gina, "wait 0.1", "click Duel");
		Until(gina, "You already have a game with this player.");
		TestGame.Run(gina, "click SingleButton", "click FriendListButton");
		Thread.Sleep(300);
		// Remove asks for confirmation, and after YesButton the test waits for the row to
		// disappear.
		TestGame.Run(gina, "wait 0.1", "click Remove");
		Assert.Contains("Remove hank from your friends?", gina.Execute("screen"));
		gina.Execute("click YesButton");
		Until(gina, "FriendName: \"hank\"", false);
	}

	// The phone logs in with its stored credentials and opens the friend list.
	static Host FriendList(string prefs)
	{
		Host phone = Phone(prefs);
		phone.Execute("click Multiplayer");
		Until(phone, "screen: multiplayerChooseMode");
		TestGame.Run(phone, "click Friends", "wait 1", "click FriendListButton");
		return phone;
	}

	[Fact]
	public void AFriendDuelShowsOnBothPhonesAndARoundPassesTheTurn()
	{
		string ottoPrefs = Path.Combine(Path.GetTempPath(), "socket-tests-" + Path.GetRandomFileName());
		Host otto = Phone(ottoPrefs);
		CreateAccount(otto, "otto", "ottopass");
		string noraPrefs = Path.Combine(Path.GetTempPath(), "socket-tests-" + Path.GetRandomFileName());
		Host nora = Phone(noraPrefs);
		CreateAccount(nora, "nora", "norapass");
		TestGame.Run(nora, "click Friends", "wait 1", "click FriendListButton", "wait 1", "click AddFriend", "type Input otto", "click YesButton");
		Until(nora, "FriendName: \"otto\"");

		otto = FriendList(ottoPrefs);
		Until(otto, "[Accept]");
		otto.Execute("click Accept");
		Until(otto, "[Duel]");
		otto.Execute("click Duel");
		// A row lists the opponent's name, then the times ("X" where a round is unplayed), the
		// icon, the status and "(pulsing)" on the waiting side.
		Until(otto, "\"nora\" \"X\" (UserIcon) \"X\" \"Your turn\" (pulsing)");
		otto.Execute("click GameStatus(Clone)");
		Assert.Contains("MatchOutcome: \"Your turn\"", Until(otto, "screen: multiplayerMatch"));
		otto.Execute("click Play");
		Assert.Contains("HeaderText: \"Round 1\"", Until(otto, "table:"));
		// With the round limit set to 5 seconds, waiting 6 runs the round out. Its time is
		// recorded as 5.00 and the turn passes to the opponent.
		TestGame.Run(otto, "set MultiplayerPlay MaxCompletionTime 5", "wait 6");
		Until(otto, "(UserIcon) \"5.00\" \"Opponent's turn\"");

		// The other phone, offline meanwhile, gets the duel after its friend list.
		nora = FriendList(noraPrefs);
		Until(nora, "FriendName: \"otto\"");
		nora.Execute("click ReturnButton");
		// After ReturnButton the other phone shows the first player's 5.00 and its own turn.
		Until(nora, "\"otto\" \"5.00\" (UserIcon) \"X\" \"Your turn\" (pulsing)");
		nora.Execute("click GameStatus(Clone)");
		string match = Until(nora, "screen: multiplayerMatch");
		// The newline right after "Play" shows the button is listed without the "(not
		// interactable)" suffix.
		Assert.Contains("[Play] \"Play\"\n", match);
		Assert.Contains("MatchOutcome: \"Your turn\"", match);
	}

	[Fact]
	public void LeavingTheModeChoiceDisconnects()
	{
		Host phone = Phone();
		CreateAccount(phone, "jack", "jackpass");
		EngineHost.LogLines.Clear();
		Assert.Contains("screen: mainmenu", TestGame.Run(phone, "click ReturnButton", "wait 1", "screen"));
		// Polls for up to 100 frames plus sleeps until the "_CLIENT" object is destroyed.
		for (int i = 0; i < 100 && GameObject.Find("_CLIENT") != null; i++)
		{
			phone.Execute("wait 0.1");
			Thread.Sleep(20);
		}
		Assert.Null(GameObject.Find("_CLIENT"));
		Assert.Contains("Client: disconnected, message = logged out", EngineHost.LogLines);
	}

	[Fact]
	public void TheLobbyChannelReachesTheBoundReceiverAndItsSenderSendsOnIt()
	{
		Host phone = Phone();
		CreateAccount(phone, "ivan", "ivanpass");
		// Sends "hello" on the lobby channel. The bound receiver shows it as a "lobby:" label.
		phone.Execute("set LobbyChannel message hello");
		Until(phone, "gui: lobby: hello");
	}

	#region rules

	/// <summary>
	/// A message's bytes: ints big-endian, bytes as they are, strings with an int length.
	/// </summary>
	static byte[] Bytes(params object[] values)
	{
		// Strings are written with their UTF-8 byte count, not their char count: Bytes((byte)6, 0,
		// "bob") is 1 + 4 + 4 + 3 = 12 bytes. Any type other than byte or int is cast to string.
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		foreach (object value in values)
		{
			// A byte must be passed with a cast; a bare literal is an int and is written as four
			// bytes.
			if (value is byte)
				writer.Write((byte)value);
			else if (value is int)
				MessageFilter.WriteInt(writer, (int)value);
			else
			{
				MessageFilter.WriteInt(writer, Encoding.UTF8.GetByteCount((string)value));
				writer.Write(Encoding.UTF8.GetBytes((string)value));
			}
		}
		return stream.ToArray();
	}

	static byte[] Written(Base command)
	{
		byte[] sent = null;
		// Commit hands the encoded bytes to the callback, which keeps them. If Commit never calls
		// it, the result is null.
		command.Commit((data, immediate) => sent = data, false);
		return sent;
	}

	[Fact]
	public void EachCommandWritesItsLayout()
	{
		// The type byte comes first. A new friend match writes 0, 2 and the opponent; a new ranked
		// match writes 0 and 1. An id with true is written negated, -7, and a plain id as it is.
		Assert.Equal(Bytes((byte)3, 0, 2, 5), Written(new MatchInfo(MatchType.Friend, 5)));
		Assert.Equal(Bytes((byte)3, 0, 1), Written(new MatchInfo(MatchType.Ranked)));
		Assert.Equal(Bytes((byte)3, -7), Written(new MatchInfo(7, true)));
		Assert.Equal(Bytes((byte)3, 7), Written(new MatchInfo(7)));
		// A friend by name writes 0 and then the string; by id it writes just the id. An empty
		// FriendList is only its type byte, and a Highscore with no third argument writes -1.
		Assert.Equal(Bytes((byte)6, 0, "bob"), Written(new FriendInfo("bob")));
		Assert.Equal(Bytes((byte)6, 4), Written(new FriendInfo(4)));
		Assert.Equal(Bytes((byte)5), Written(new FriendList()));
		Assert.Equal(Bytes((byte)5, 4, (byte)1), Written(new FriendList(4, true)));
		Assert.Equal(Bytes((byte)2, 4), Written(new PlayerInfo(4)));
		Assert.Equal(Bytes((byte)4, 9, 1500), Written(new RoundUpdate(9, 1500)));
		Assert.Equal(Bytes((byte)7, 42, 5, -1), Written(new Highscore(42, 5)));
		Assert.Equal(Bytes((byte)7, 42, 5, 3), Written(new Highscore(42, 5, 3)));
	}

	/// <summary>
	/// Turns each callback into one line, so the order and arguments of all calls can be compared
	/// as a list. Match lists are not recorded.
	/// </summary>
	class Recorder : IMultiplayer
	{
		public List<string> Calls = new List<string>();
		public void OnPlayerInfo(int id, string name, int icon, int rank) { Calls.Add("player " + id + " " + name + " " + icon + " " + rank); }
		public void OnMatchListReceived(IList<int> matchIds) { }
		public void OnMatchInfoReceived(int matchId, MatchType matchType, bool isLocalPlayerTurn, int opponentId, byte round, int[] times, int[] opponentTimes, int hoursLeft)
		{
			// Null times print "-", as for a cancelled match.
			Calls.Add("match " + matchId + " " + isLocalPlayerTurn + " " + opponentId + " " + round + " " + (times == null ? "-" : string.Join(",", times) + "/" + string.Join(",", opponentTimes)) + " " + hoursLeft);
		}
		public void OnRoundUpdate(int matchId, PuzzleListEditor.XMLPuzzleData.XMLTiles[] tiles)
		{
			Calls.Add("round " + matchId + string.Concat(Array.ConvertAll(tiles, t => " " + t.id + "@" + t.xpos + "," + t.ypos + ":" + t.lId)));
		}
		public void OnFriendListReceived(IList<int> friendIds) { Calls.Add("friends " + string.Join(",", friendIds)); }
		public void OnFriendInfo(int id, MultiplayerGameStatus.FriendState state, int wins, int losses) { Calls.Add("friend " + id + " " + state + " " + wins + " " + losses); }
		public void OnHighscoreReceive(IList<int> userIds) { Calls.Add("highscore " + string.Join(",", userIds)); }
		public void OnServerResponse(ServerResponseValue value) { Calls.Add("response " + value); }
	}

	/// <summary>
	/// The calls that each message makes once the handler has parsed it and processed its queue.
	/// </summary>
	static List<string> Received(params byte[][] messages)
	{
		Recorder recorder = new Recorder();
		// The handler dispatches through the static NetworkTools.Multiplayer. It is cleared in
		// finally so no later test gets these calls.
		NetworkTools.Multiplayer = recorder;
		try
		{
			CommandHandler handler = new CommandHandler();
			foreach (byte[] message in messages)
				handler.OnMessageReceived(message);
			// OnMessageReceived only parses and queues. The callbacks run in ProcessQueue, on the
			// test thread.
			handler.ProcessQueue();
			return recorder.Calls;
		}
		finally
		{
			NetworkTools.Multiplayer = null;
		}
	}

	[Fact]
	public void TheHandlerReadsEachLayoutAndEachCommandOfAMessage()
	{
		EngineHost.Reset();
		// In the first message, match 7 has turn byte 1, which gives True, then opponent 3, round
		// byte 2 and a count byte of 2. The times then come in pairs, 10,20 and 11,21, which split
		// into own times 10,11 and opponent times 20,21, and 48 hours last. Friend state 4 is
		// Removed and has no counts, while state 3 (Approved) is followed by wins 3 and losses 1.
		// Each tile is four bytes: id, x, y and lId.
		Assert.Equal(new[] {
				"match 7 True 3 2 10,11/20,21 48", "match -7 False 0 0 - 0", "match 0 False 0 0 - 0",
				"player 5 bob 2 4", "friend 5 Removed 0 0", "player 6 amy 1 9", "friend 6 Approved 3 1",
				"round 9 1@2,3:0 4@5,6:1", "highscore 8,3", "player 0  0 0", "response AllSlotsFull" },
			Received(
				Bytes((byte)3, 7, (byte)1, 3, (byte)2, (byte)2, 10, 20, 11, 21, 48),
				Bytes((byte)3, -7),
				Bytes((byte)3, 0),
				Bytes((byte)6, 5, "bob", 2, 4, 4),
				Bytes((byte)6, 6, "amy", 1, 9, 3, 3, 1),
				Bytes((byte)4, 9, (byte)2, (byte)1, (byte)2, (byte)3, (byte)0, (byte)4, (byte)5, (byte)6, (byte)1),
				Bytes((byte)7, 2, 8, 3),
				Bytes((byte)2, 0),
				Bytes((byte)8, 1)));

		// Several commands in one message: parsed back to back (the removed form has no counts),
		// and each one processed. An unknown type is logged.
		Assert.Equal(new[] { "player 5 bob 2 4", "friend 5 Removed 0 0", "response HasMatchWithOpponent" }, Received(Bytes((byte)6, 5, "bob", 2, 4, 4, (byte)8, 2)));
		// Type 99 makes no call, and its warning is logged instead.
		Assert.Empty(Received(Bytes((byte)99)));
		Assert.Contains("Warning: No registered command instance for type = 99", EngineHost.LogLines);
	}

	/// <summary>
	/// A duel's row as its MatchInfo arrives: status and round states from the times and the turn, the
	/// finished match's result, an expired one, and a cancelled one's row gone.
	/// </summary>
	[Fact]
	public void DuelRowsFollowTheirMatchInfo()
	{
		TestGame.NewHost();
		// The duel list screen is found by its id among the game's screens, and the callbacks are
		// called through IMultiplayer as the handler would call them.
		MultiplayerGame games = (MultiplayerGame)Game.instance.screens.Find(s => s.id == ScreenID.multiplayerGame);
		games.CurrentMatchType = MatchType.Friend;
		IMultiplayer callbacks = games;
		callbacks.OnPlayerInfo(3, "bob", 1, 5);
		// The lower time wins a round: 3000 against 5000 is won, 9000 against 4000 is lost, and
		// zeros are unplayed. The totals, 12000 and 9000 ms, show as "12.00" and "9.00". It is
		// this side's turn, so the status is WaitPlayerResponse.
		callbacks.OnMatchInfoReceived(7, MatchType.Invalid, true, 3, 2, new[] { 3000, 9000, 0, 0, 0 }, new[] { 5000, 4000, 0, 0, 0 }, 72);
		MultiplayerGameStatus row = games.friendGamesParent.GetChild(0).GetComponent<MultiplayerGameStatus>();
		Assert.Equal(MultiplayerGameStatus.OnlineGameStatus.WaitPlayerResponse, row.CurrentGameStatus);
		Assert.Equal("Your turn", row.MatchResultText.text);
		Assert.Equal(new[] { row.WinSprite, row.LostSprite, row.UnplayedSprite, row.UnplayedSprite, row.UnplayedSprite }, Array.ConvertAll(row.RoundsStates, image => image.sprite));
		Assert.Equal(("bob", "12.00", "9.00"), (row.OpponentNameText.text, row.MyTimeText.text, row.OpponentTimeText.text));
		Assert.True(row.IsGameActive);

		// Finished: more rounds won wins; a forfeited round (1000000 ms) of the opponent's is a win by
		// forfeit. The same match keeps its row.
		callbacks.OnMatchInfoReceived(7, MatchType.Invalid, false, 3, 5, new[] { 3000, 9000, 2000, 1000, 5000 }, new[] { 5000, 4000, 6000, 1000000, 1000 }, 72);
		Assert.Equal(1, games.friendGamesParent.childCount);
		Assert.Equal("Won (opponent gave up)", row.MatchResultText.text);
		Assert.False(row.IsGameActive);
		// Changing rounds 3 and 4 to 7000 against 6000 (lost) and 1000 against 2000 (won) gives
		// won, lost, lost, won, lost, that is 2 to 3. The lost icon is shown.
		callbacks.OnMatchInfoReceived(7, MatchType.Invalid, false, 3, 5, new[] { 3000, 9000, 7000, 1000, 5000 }, new[] { 5000, 4000, 6000, 2000, 1000 }, 72);
		Assert.Equal(MultiplayerGameStatus.OnlineGameStatus.Lost, row.CurrentGameStatus);
		Assert.True(row.MatchLostResultIcon.activeSelf);

		// Match 8 with round 0, zero times and 0 hours left is shown as expired and inactive.
		callbacks.OnMatchInfoReceived(8, MatchType.Invalid, true, 3, 0, new int[5], new int[5], 0);
		// Finished rows are sorted together, the newer first.
		MultiplayerGameStatus expired = games.friendGamesParent.GetChild(0).GetComponent<MultiplayerGameStatus>();
		Assert.Equal("Expired", expired.MatchResultText.text);
		Assert.False(expired.IsGameActive);

		// A negative id cancels match 7. The row is destroyed at the next frame, and Unity's ==
		// then reports it as null, leaving only the expired row.
		callbacks.OnMatchInfoReceived(-7, MatchType.Invalid, false, 0, 0, null, null, 0);
		EngineHost.Frame(EngineHost.FrameTime);
		Assert.True(row == null);
		Assert.Equal(1, games.friendGamesParent.childCount);
		// A round of the gone match changes nothing.
		callbacks.OnRoundUpdate(7, new PuzzleListEditor.XMLPuzzleData.XMLTiles[0]);
	}

	[Fact]
	public void NegativeCountsAreRefused()
	{
		EngineHost.Reset();
		// The negative counts are refused with a log line, and the callbacks get empty lists. The
		// 4 that follows each count is not read.
		Assert.Equal(new[] { "friends ", "highscore " }, Received(Bytes((byte)5, -1, 4), Bytes((byte)7, -2, 4)));
		Assert.Contains(EngineHost.LogLines, line => line.Contains("Invalid friend count: -1"));
		Assert.Contains(EngineHost.LogLines, line => line.Contains("Invalid highscore entry count: -2"));
	}

	[Fact]
	public void NetworkToolsKeepTheCredentialsAndConsumeEachResultOnce()
	{
		// A fresh prefs file means no credentials are stored when the test starts.
		EngineHost.PlayerPrefsPath = Path.Combine(Path.GetTempPath(), "socket-tests-" + Path.GetRandomFileName());
		string name, password;
		int icon;
		NetworkTools.StoreUserCredentials("kim", 3);
		// With only a name and icon stored, Load returns false, the password is empty and the icon
		// is 3. Storing a hash makes Load return true.
		Assert.False(NetworkTools.LoadUserCredentials(out name, out password, out icon));
		Assert.Equal(new object[] { "kim", "", 3 }, new object[] { name, password, icon });
		NetworkTools.StoreUserCredentials("kim", "hash", 2);
		Assert.True(NetworkTools.LoadUserCredentials(out name, out password));
		Assert.Equal("hash", password);

		NetworkTools.SetUserCredentialsValid(true, "key");
		// Clearing removes the password but keeps icon 2, and the valid flag and key survive it.
		// Setting the flag to false with a null key then clears the key.
		NetworkTools.ClearUserCredentials();
		Assert.False(NetworkTools.LoadUserCredentials(out name, out password, out icon));
		Assert.Equal(2, icon);
		Assert.True(NetworkTools.AreUserCredentialsValid());
		Assert.Equal("key", NetworkTools.GetUserKey());
		NetworkTools.SetUserCredentialsValid(false, null);
		Assert.Null(NetworkTools.GetUserKey());

		NetworkTools.LastOpResult = OperationResult.ID.CreateAccount_Success;
		// LastOpResult can be read only once: the first read returns the stored value and the
		// second returns None.
		Assert.Equal(OperationResult.ID.CreateAccount_Success, NetworkTools.LastOpResult);
		Assert.Equal(OperationResult.ID.None, NetworkTools.LastOpResult);
	}

	[Fact]
	public void ThePasswordHashIsSaltedFromTheName()
	{
		byte[] hash = Convert.FromBase64String(NetworkTools.HashPassword("a", "secret"));
		// 36 bytes: a 16-byte salt followed by 20 more.
		Assert.Equal(36, hash.Length);
		// "a" repeated to 16 bytes, each byte XORed with its mirror in turn: the first half turns 0.
		byte[] salt = new byte[16];
		// Bytes below 8 meet an equal mirror byte and turn 0. Bytes from 8 on meet a mirror that
		// is already 0, so they stay 'a'.
		for (int i = 8; i < 16; i++)
			salt[i] = (byte)'a';
		Assert.Equal(salt, hash[..16]);
		// The same name and password always give the same hash, and another name changes the part
		// after the salt.
		Assert.Equal(NetworkTools.HashPassword("a", "secret"), NetworkTools.HashPassword("a", "secret"));
		Assert.NotEqual(hash[16..], Convert.FromBase64String(NetworkTools.HashPassword("b", "secret"))[16..]);
	}

	[Fact]
	public void TheClientsStateFollowsTheSession()
	{
		// Starts the server here if no earlier test has, sharing the same static port.
		if (port == null)
			port = SocketServer.Start(0, EngineHost.DataPath + "/XML_MP_CARDS.txt").ToString();
		Environment.SetEnvironmentVariable("DARKSTAR_PORT", port);
		EngineHost.Reset();
		List<Client.State> states = new List<Client.State>();
		Client client = new GameObject("_CLIENT").AddComponent<Client>();
		// State changes can arrive on the network thread, so the list is locked, and the loops
		// below wait with real sleeps.
		client.OnStateChange += state => { lock (states) states.Add(state); };

		// A refused login fails once and is not tried again.
		client.Login("nobody", "nothing");
		for (int i = 0; i < 200 && !states.Contains(Client.State.Failed); i++)
			Thread.Sleep(10);
		// One more simulated second with no "Recover connection" log line shows the failed login
		// is not retried.
		EngineHost.Run(1f);
		Assert.DoesNotContain("Recover connection", EngineHost.LogLines);
		// After a failure, Disconnect(true) destroys the object at once, and the last state
		// reported is None.
		client.Disconnect(true);
		Assert.True(client == null);
		Assert.Equal(new[] { Client.State.Connecting, Client.State.Failed, Client.State.None }, states);

		// A session: online, then logged out on request, and the object goes.
		states.Clear();
		client = new GameObject("_CLIENT").AddComponent<Client>();
		client.OnStateChange += state => { lock (states) states.Add(state); };
		client.Login("createAccount", "x");
		for (int i = 0; i < 200 && !states.Contains(Client.State.Online); i++)
			Thread.Sleep(10);
		client.Disconnect(true);
		for (int i = 0; i < 200 && !states.Contains(Client.State.Offline); i++)
			Thread.Sleep(10);
		// After a real session the object is gone only after one more frame.
		EngineHost.Frame(EngineHost.FrameTime);
		Assert.True(client == null);
		Assert.Equal(new[] { Client.State.Connecting, Client.State.Online, Client.State.Disconnecting, Client.State.Offline, Client.State.None }, states);

		// Repeated reports change nothing; a disconnect when not logged in is ignored.
		states.Clear();
		client = new GameObject("_CLIENT").AddComponent<Client>();
		// No lock is needed here, because the listener calls below are made on the test thread.
		client.OnStateChange += state => states.Add(state);
		SimpleClientListener listener = client;
		// The second LoggedIn and the second Disconnected add no states, so only Online and
		// Offline are recorded.
		listener.LoggedIn(new byte[0]);
		listener.LoggedIn(new byte[0]);
		listener.Disconnected(true, "gone");
		listener.Disconnected(true, "gone");
		Assert.Equal(new[] { Client.State.Online, Client.State.Offline }, states);

		// A pause before any login has nothing to log out of.
		EngineHost.Pause(true);
		Assert.DoesNotContain(EngineHost.LogLines, line => line.Contains("NullReferenceException"));
	}

	#endregion
}
