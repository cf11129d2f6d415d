// Stand-in for the game's socket server (the server side of the Darkstar socket protocol), for running the game's socket multiplayer on this machine.
// It speaks the framing of stubs/DarkstarSharp/SimpleClient.cs on 127.0.0.1, keeps accounts, friends
// and friend duels in memory and answers the command layouts of src/uniNetwork/Commands.
// A duel has five rounds, each with a puzzle of XML_MP_CARDS.txt drawn when the duel is made; the
// players take turns, and the lower time takes a round.
// Usage: SocketServer PORT XML_MP_CARDS.txt   (port 0: a free one). The first line printed is
// "listening 127.0.0.1:PORT". SocketServer.Start(port, puzzlesPath) starts it in another program's
// process (the example host, the tests).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

public static class SocketServer
{
    // frame opcodes
    const byte LOGIN_REQUEST = 1, LOGIN_SUCCESS = 2, LOGIN_FAILURE = 3, SESSION_MESSAGE = 4,
        LOGOUT_REQUEST = 5, LOGOUT_SUCCESS = 6, CHANNEL_JOIN = 7, CHANNEL_MESSAGE = 9;
    // CommandType
    const byte AccountData = 1, PlayerInfo = 2, MatchInfo = 3, RoundUpdate = 4, FriendList = 5, FriendInfo = 6, Highscore = 7, ServerResponse = 8;
    // OperationResult.ID
    const int None = 0, Failed = 2, CreateAccount_Success = 3, CreateAccount_NameTaken = 4, Login_KeyRecovery = 6, Login_Credentials = 7;
    // MultiplayerGameStatus.FriendState
    const int Invalid = 0, Requested = 1, WaitApproval = 2, Approved = 3, Removed = 4;
    // ServerResponseValue
    const int AllSlotsFull = 1, HasMatchWithOpponent = 2, OpponentNotFound = 3;
    const int MatchTypeFriend = 2, MaxMatches = 10, Rounds = 5, HoursToPlay = 72;
    // Every logged-in player is joined to this channel; what one sends on it goes to all.
    const string LobbyName = "lobby";
    const int LobbyId = 1;

    class Account
    {
        public int Id, Icon;
        public string Name, PasswordHash, Key;
        public Dictionary<int, int> Friends = new Dictionary<int, int>(); // friend id -> state as this player sees it
    }

    class Session
    {
        public BinaryWriter Writer;
        public string LoginName;
        public Account Account;     // null for "createAccount" and "recoverAccount" sessions
    }

    class Match
    {
        public int Id;
        public Account A, B;
        public Account Turn;        // who plays next; null once finished
        public int Round;           // Rounds once finished
        public int[] TimesA = new int[Rounds], TimesB = new int[Rounds];
        public int[] Puzzles = new int[Rounds];
    }

    static readonly object locker = new object();
    static readonly List<Account> accounts = new List<Account>();   // in rank order
    static readonly List<Session> players = new List<Session>();
    static readonly List<Match> matches = new List<Match>();
    static int nextMatchId = 1;
    static readonly Random random = new Random(1);
    static List<byte[]> puzzles;    // each puzzle's tiles: id, x, y, layout

    static void Main(string[] args)
    {
        Console.WriteLine("listening 127.0.0.1:" + Start(int.Parse(args[0]), args[1]));
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>
    /// Starts the server on 127.0.0.1 (port 0: a free one) on a background thread of its own and
    /// returns its port. Servers started in one process share the accounts. The duels' puzzles come
    /// from the file that PuzzleListEditor exports.
    /// </summary>
    public static int Start(int port, string puzzlesPath)
    {
        puzzles = XDocument.Load(puzzlesPath).Descendants("TileComposition")
            .Select(c => c.Elements("Tile").SelectMany(t => new[] { (byte)(int)t.Element("TileId"), (byte)(int)t.Element("xPos"), (byte)(int)t.Element("yPos"), (byte)(int)t.Element("LayoutId") }).ToArray())
            .ToList();
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Thread accepting = new Thread(() =>
        {
            while (true)
            {
                TcpClient connection = listener.AcceptTcpClient();
                Thread thread = new Thread(() => Serve(connection));
                thread.IsBackground = true;
                thread.Start();
            }
        });
        accepting.IsBackground = true;
        accepting.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    static void Serve(TcpClient connection)
    {
        Session session = new Session();
        session.Writer = new BinaryWriter(connection.GetStream());
        BinaryReader reader = new BinaryReader(connection.GetStream());
        try
        {
            bool open = true;
            while (open)
            {
                int length = ReadInt(reader);
                byte opcode = reader.ReadByte();
                byte[] payload = reader.ReadBytes(length - 1);
                if (payload.Length < length - 1)
                    break;
                BinaryReader data = new BinaryReader(new MemoryStream(payload));
                lock (locker)
                {
                    if (opcode == LOGIN_REQUEST)
                    {
                        string name = ReadSgsString(data);
                        open = Login(session, name, ReadSgsString(data));
                    }
                    else if (opcode == SESSION_MESSAGE)
                    {
                        HandleCommand(session, data);
                    }
                    else if (opcode == LOGOUT_REQUEST)
                    {
                        Send(session, LOGOUT_SUCCESS, new byte[0]);
                        open = false;
                    }
                    else if (opcode == CHANNEL_MESSAGE && session.Account != null)
                    {
                        foreach (Session player in players)
                            Send(player, CHANNEL_MESSAGE, payload);
                    }
                }
            }
        }
        catch (IOException)
        {
        }
        lock (locker)
            players.Remove(session);
        connection.Close();
        Console.WriteLine("session closed: " + session.LoginName);
    }

    static bool Login(Session session, string name, string password)
    {
        Console.WriteLine("login: " + name);
        session.LoginName = name;
        if (name == "createAccount" || name == "recoverAccount")
        {
            Send(session, LOGIN_SUCCESS, Guid.NewGuid().ToByteArray());
            Reply(session, AccountReply(name == "createAccount" ? None : Login_KeyRecovery, null));
            return true;
        }

        Account account = accounts.Find(a => a.Name == name && a.PasswordHash == password);
        if (account == null)
        {
            Send(session, LOGIN_FAILURE, Payload(w => WriteSgsString(w, "wrong name or password")));
            return false;
        }
        session.Account = account;
        players.Add(session);
        Send(session, LOGIN_SUCCESS, Guid.NewGuid().ToByteArray());
        Send(session, CHANNEL_JOIN, Payload(w => { WriteSgsString(w, LobbyName); WriteInt(w, LobbyId); }));
        return true;
    }

    static void HandleCommand(Session session, BinaryReader data)
    {
        byte type = data.ReadByte();
        Account me = session.Account;
        if (me == null)
        {
            if (type == AccountData)
                AccountCommand(session, data);
            return;
        }

        if (type == PlayerInfo)
        {
            int id = ReadInt(data);
            Account account = id == 0 ? me : accounts.Find(a => a.Id == id);
            Reply(session, Command(PlayerInfo, w => WritePlayer(w, account, me)));
        }
        else if (type == FriendList && data.BaseStream.Length == 1)
        {
            SendFriends(me);
        }
        else if (type == FriendList)
        {
            int id = ReadInt(data);
            Account friend = accounts.Find(a => a.Id == id);
            bool accept = data.ReadByte() == 1;
            if (friend == null || !me.Friends.ContainsKey(friend.Id))
                return;
            if (accept && me.Friends[friend.Id] == WaitApproval)
            {
                me.Friends[friend.Id] = Approved;
                friend.Friends[me.Id] = Approved;
                SendFriendInfo(me, friend);
                SendFriendInfo(friend, me);
            }
            else if (!accept)
            {
                me.Friends[friend.Id] = Removed;
                friend.Friends[me.Id] = Removed;
                SendFriendInfo(me, friend);
                SendFriendInfo(friend, me);
                me.Friends.Remove(friend.Id);
                friend.Friends.Remove(me.Id);
            }
        }
        else if (type == FriendInfo)
        {
            int id = ReadInt(data);
            string name = id == 0 ? ReadString(data) : null;
            Account friend = accounts.Find(a => a != me && (id == 0 ? a.Name == name : a.Id == id));
            if (friend == null)
            {
                Reply(session, Command(FriendInfo, w => { WriteInt(w, 0); WriteInt(w, Invalid); WriteInt(w, 0); WriteInt(w, 0); }));
            }
            else if (id != 0)
            {
                SendFriendInfo(me, friend);
            }
            else
            {
                if (!me.Friends.ContainsKey(friend.Id))
                {
                    me.Friends[friend.Id] = Requested;
                    friend.Friends[me.Id] = WaitApproval;
                }
                SendFriends(me);
                SendFriends(friend);
            }
        }
        else if (type == MatchInfo)
        {
            MatchCommand(session, data);
        }
        else if (type == RoundUpdate)
        {
            RoundCommand(session, data);
        }
        else if (type == Highscore)
        {
            int userId = ReadInt(data);
            int index = accounts.FindIndex(a => a.Id == userId);
            int after = ReadInt(data), before = ReadInt(data);
            int first = index < 0 ? 0 : Math.Max(0, index - Math.Max(0, before));
            int last = Math.Min(accounts.Count - 1, index + after);
            Reply(session, Command(Highscore, w =>
            {
                WriteInt(w, Math.Max(0, last - first + 1));
                for (int i = first; i <= last; i++)
                    WriteInt(w, accounts[i].Id);
            }));
        }
    }

    // The answers to the AccountData requests that Login sent.
    static void AccountCommand(Session session, BinaryReader data)
    {
        int result = ReadInt(data);
        string name = ReadString(data);
        string passwordHash = ReadString(data);
        string key = ReadString(data);
        int icon = ReadInt(data);

        if (session.LoginName == "createAccount" && result == Login_Credentials)
        {
            if (accounts.Exists(a => a.Name == name))
            {
                Reply(session, AccountReply(CreateAccount_NameTaken, null));
                return;
            }
            Account account = new Account();
            account.Id = accounts.Count + 1;
            account.Name = name;
            account.PasswordHash = passwordHash;
            account.Icon = icon;
            account.Key = Guid.NewGuid().ToString("N");
            accounts.Add(account);
            Console.WriteLine("account created: " + name);
            Reply(session, AccountReply(CreateAccount_Success, account));
        }
        else if (session.LoginName == "recoverAccount" && result == Login_KeyRecovery)
        {
            Account account = accounts.Find(a => a.Key == key);
            Reply(session, AccountReply(account == null ? Failed : Login_Credentials, account));
        }
    }

    // MatchInfo: id 0 asks for a new match, a negative id cancels one, a positive id asks for its status.
    static void MatchCommand(Session session, BinaryReader data)
    {
        Account me = session.Account;
        int id = ReadInt(data);
        if (id == 0)
        {
            int matchType = ReadInt(data);
            int opponentId = matchType == MatchTypeFriend ? ReadInt(data) : 0;
            Account opponent = accounts.Find(a => a.Id == opponentId && a != me);
            int response = 0;
            if (opponent == null)
                response = OpponentNotFound;
            else if (matches.Exists(m => (m.A == me && m.B == opponent) || (m.A == opponent && m.B == me)))
                response = HasMatchWithOpponent;
            else if (matches.FindAll(m => m.A == me || m.B == me).Count >= MaxMatches)
                response = AllSlotsFull;
            if (response != 0)
            {
                Reply(session, Command(ServerResponse, w => WriteInt(w, response)));
                return;
            }

            Match match = new Match();
            match.Id = nextMatchId++;
            match.A = me;
            match.B = opponent;
            match.Turn = me;
            for (int i = 0; i < Rounds; i++)
                match.Puzzles[i] = random.Next(puzzles.Count);
            matches.Add(match);
            SendMatch(me, match);
            SendMatch(opponent, match);
            return;
        }

        Match found = matches.Find(m => m.Id == Math.Abs(id) && (m.A == me || m.B == me));
        if (found == null || id < 0)
        {
            matches.Remove(found);
            Reply(session, Command(MatchInfo, w => WriteInt(w, -Math.Abs(id))));
            if (found != null)
                SendTo(found.A == me ? found.B : found.A, Command(MatchInfo, w => WriteInt(w, -Math.Abs(id))));
        }
        else
        {
            SendMatch(me, found);
        }
    }

    // RoundUpdate: time 0 asks for the current round's puzzle; a time is the player's for that round.
    // The turn passes to the other player; when both have played, the next round starts.
    static void RoundCommand(Session session, BinaryReader data)
    {
        Account me = session.Account;
        int id = ReadInt(data), time = ReadInt(data);
        Match match = matches.Find(m => m.Id == id && (m.A == me || m.B == me));
        if (match == null || match.Round >= Rounds)
            return;
        if (time == 0)
        {
            byte[] tiles = puzzles[match.Puzzles[match.Round]];
            Reply(session, Command(RoundUpdate, w => { WriteInt(w, id); w.Write((byte)(tiles.Length / 4)); w.Write(tiles); }));
            return;
        }
        if (match.Turn != me)
            return;
        Times(match, me)[match.Round] = time;
        match.Turn = Other(match, me);
        if (Times(match, match.Turn)[match.Round] != 0)
            match.Round++;
        if (match.Round == Rounds)
            match.Turn = null;
        SendMatch(me, match);
        SendMatch(Other(match, me), match);
    }

    // The match as the player sees it: their turn, the opponent, the round, their times beside the
    // opponent's.
    static void SendMatch(Account player, Match match)
    {
        SendTo(player, Command(MatchInfo, w =>
        {
            WriteInt(w, match.Id);
            w.Write((byte)(player == match.Turn ? 1 : 0));
            WriteInt(w, Other(match, player).Id);
            w.Write((byte)match.Round);
            w.Write((byte)Rounds);
            for (int i = 0; i < Rounds; i++)
            {
                WriteInt(w, Times(match, player)[i]);
                WriteInt(w, Times(match, Other(match, player))[i]);
            }
            WriteInt(w, HoursToPlay);
        }));
    }

    static Account Other(Match match, Account player)
    {
        return player == match.A ? match.B : match.A;
    }

    static int[] Times(Match match, Account player)
    {
        return player == match.A ? match.TimesA : match.TimesB;
    }

    // Rounds won less rounds lost in a match, as the player sees it: the lower time takes a round.
    static int Score(Match match, Account player)
    {
        int score = 0;
        for (int i = 0; i < Rounds; i++)
            score += Math.Sign(Times(match, Other(match, player))[i] - Times(match, player)[i]);
        return score;
    }

    // The whole friend list, then each friend's info, then each of the player's duels.
    static void SendFriends(Account player)
    {
        SendTo(player, Command(FriendList, w =>
        {
            WriteInt(w, player.Friends.Count);
            foreach (int id in player.Friends.Keys)
                WriteInt(w, id);
        }));
        foreach (int id in player.Friends.Keys)
            SendFriendInfo(player, accounts.Find(a => a.Id == id));
        foreach (Match match in matches.FindAll(m => m.A == player || m.B == player))
            SendMatch(player, match);
    }

    // Wins and losses count the finished duels between the two.
    static void SendFriendInfo(Account player, Account friend)
    {
        int state = player.Friends.ContainsKey(friend.Id) ? player.Friends[friend.Id] : Invalid;
        List<Match> finished = matches.FindAll(m => m.Round == Rounds && (m.A == player && m.B == friend || m.A == friend && m.B == player));
        SendTo(player, Command(FriendInfo, w =>
        {
            WritePlayer(w, friend, player);
            WriteInt(w, state);
            if (state != Removed)
            {
                WriteInt(w, finished.Count(m => Score(m, player) > 0));
                WriteInt(w, finished.Count(m => Score(m, player) < 0));
            }
        }));
    }

    // PlayerInfo's layout: the id (the viewer's own negated, 0 = not found), then name, icon, rank.
    static void WritePlayer(BinaryWriter w, Account account, Account viewer)
    {
        if (account == null)
        {
            WriteInt(w, 0);
            return;
        }
        WriteInt(w, account == viewer ? -account.Id : account.Id);
        WriteString(w, account.Name);
        WriteInt(w, account.Icon);
        WriteInt(w, accounts.IndexOf(account) + 1);
    }

    static byte[] AccountReply(int result, Account account)
    {
        return Command(AccountData, w =>
        {
            WriteInt(w, result);
            WriteString(w, account == null ? null : account.Name);
            WriteString(w, account == null ? null : account.PasswordHash);
            WriteString(w, account == null ? null : account.Key);
            WriteInt(w, account == null ? 0 : account.Icon);
        });
    }

    #region wire
    static byte[] Command(byte type, Action<BinaryWriter> write)
    {
        return Payload(w => { w.Write(type); write(w); });
    }

    static byte[] Payload(Action<BinaryWriter> write)
    {
        MemoryStream stream = new MemoryStream();
        write(new BinaryWriter(stream));
        return stream.ToArray();
    }

    static void Reply(Session session, byte[] command)
    {
        Send(session, SESSION_MESSAGE, command);
    }

    static void SendTo(Account player, byte[] command)
    {
        foreach (Session session in players)
        {
            if (session.Account == player)
                Reply(session, command);
        }
    }

    // A session that has gone drops what is sent to it; its own thread closes it.
    static void Send(Session session, byte opcode, byte[] payload)
    {
        try
        {
            WriteInt(session.Writer, payload.Length + 1);
            session.Writer.Write(opcode);
            session.Writer.Write(payload);
            session.Writer.Flush();
        }
        catch (IOException)
        {
        }
    }

    static int ReadInt(BinaryReader r)
    {
        return (r.ReadByte() << 24) | (r.ReadByte() << 16) | (r.ReadByte() << 8) | r.ReadByte();
    }

    static void WriteInt(BinaryWriter w, int value)
    {
        w.Write((byte)(value >> 24));
        w.Write((byte)(value >> 16));
        w.Write((byte)(value >> 8));
        w.Write((byte)value);
    }

    // Frame strings: 2-byte big-endian length, UTF-8.
    static string ReadSgsString(BinaryReader r)
    {
        int length = (r.ReadByte() << 8) | r.ReadByte();
        return Encoding.UTF8.GetString(r.ReadBytes(length));
    }

    static void WriteSgsString(BinaryWriter w, string value)
    {
        byte[] data = Encoding.UTF8.GetBytes(value);
        w.Write((byte)(data.Length >> 8));
        w.Write((byte)data.Length);
        w.Write(data);
    }

    // Command strings (BaseIO): 4-byte big-endian length, -1 = null, UTF-8.
    static string ReadString(BinaryReader r)
    {
        int length = ReadInt(r);
        return length < 0 ? null : Encoding.UTF8.GetString(r.ReadBytes(length));
    }

    static void WriteString(BinaryWriter w, string value)
    {
        if (value == null)
        {
            WriteInt(w, -1);
            return;
        }
        byte[] data = Encoding.UTF8.GetBytes(value);
        WriteInt(w, data.Length);
        w.Write(data);
    }
    #endregion
}
