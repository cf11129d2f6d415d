// Stand-in for the game's HTTP game server (login, matches, rewards, ranks), for running the game's multiplayer screens without it.
// Usage: GameServer PORT XML_MP_CARDS.txt (port 0 = a free one), or GameServer.Start in-process.
// Users and matches live in memory, one set per started server.
// Each packet comes as GET /path?packet=JSON, escaped (the shapes of NWSProtocol.cs); the reply is the
// JSON answer, or "lock" while the same known session (its session cookie) has a request in hand.
// Opponent: every match is against a stand-in who takes 15 + 15 * level seconds; the player wins when
// faster. A forced completion is a defeat with no time of the player's.
// The puzzles are drawn with a fixed seed, so a run repeats.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Xml.Linq;

class Req { public string name; public string uuid; public int imageID; public int level; public bool forcedDefeat; public int matchID; public int page; }
class AuthRes { public int key = 4; public int userID; public string userName; public int totalGemCount; public int rank; public bool result; }
class MatchInformation { public int id; public int xpos; public int ypos; public int lId; }
class NewGameRes { public int key = 4; public int tileCount; public int matchID; public List<MatchInformation> matchInformations = new List<MatchInformation>(); public bool result; }
class MatchListItem { public int id; public int level; public int winnerID; public float myTime; public int myImageID; public float opponentTime; public string opponentName; public int opponentImageID; }
class MatchListRes { public int key = 6; public List<MatchListItem> matches = new List<MatchListItem>(); public bool result; }
class MatchCompleteRes { public int key = 8; public bool result; }
class MatchRewardRes { public int key = 10; public int totalGemCount; public float time; public int rank; public bool result; }
class RankListItem { public int rank; public string name; public int score; }
class RankRes { public int key = 12; public List<RankListItem> ranks = new List<RankListItem>(); public int currentPageTopRanker; public bool result; }

class User { public string sid = Guid.NewGuid().ToString("N"); public int id; public string uuid; public string name; public int image; public int gems; }
class Match { public int id; public User user; public int level; public List<MatchInformation> tiles; public DateTime start; public bool done; public float myTime; public float opponentTime; public int winnerID; public bool rewarded; }

public class GameServer
{
    const int OpponentId = -1;
    static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };
    readonly object sync = new object();
    readonly List<User> users = new List<User>();
    readonly List<Match> matches = new List<Match>();
    readonly HashSet<string> busy = new HashSet<string>();
    readonly Random random = new Random(1);
    List<List<MatchInformation>> puzzles;

    static void Main(string[] args)
    {
        Console.WriteLine("listening " + Start(int.Parse(args[0]), args[1]));
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>
    /// Starts a server on 127.0.0.1 (port 0: a free one) with the puzzles of that file, answering on
    /// threads of its own; returns its address, with no slash at the end.
    /// </summary>
    public static string Start(int port, string puzzlesPath)
    {
        GameServer server = new GameServer();
        // The exported puzzles (PuzzleListEditor.ExportXMLNew), easiest (fewest tiles) first.
        server.puzzles = XDocument.Load(puzzlesPath).Descendants("TileComposition")
            .Select(c => c.Elements("Tile").Select(t => new MatchInformation { id = (int)t.Element("TileId"), xpos = (int)t.Element("xPos"), ypos = (int)t.Element("yPos"), lId = (int)t.Element("LayoutId") }).ToList())
            .OrderBy(p => p.Count).ToList();
        if (port == 0)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Thread loop = new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => server.Handle(context));
            }
        });
        loop.IsBackground = true;
        loop.Start();
        return "http://127.0.0.1:" + port;
    }

    void Handle(HttpListenerContext context)
    {
        // The session cookie names the account that a login or join has found for the device.
        Cookie cookie = context.Request.Cookies["sid"];
        string sid = cookie == null ? "" : cookie.Value;
        string body = null;
        bool known;
        lock (sync)
        {
            // Requests of no known session (no login yet) are never held back.
            known = users.Exists(u => u.sid == sid);
            if (known && !busy.Add(sid))
                body = "lock";
        }
        if (body == null)
        {
            try
            {
                // The client puts the JSON in the query escaped.
                string raw = context.Request.RawUrl;
                int at = raw.IndexOf("packet=");
                string packet = at < 0 ? "{}" : Uri.UnescapeDataString(raw.Substring(at + 7));
                Req req = JsonSerializer.Deserialize<Req>(packet, json);
                string path = context.Request.Url.AbsolutePath;
                lock (sync)
                {
                    body = JsonSerializer.Serialize(Answer(path, req, users.Find(u => u.sid == sid)), json);
                    User device = users.Find(u => u.uuid == req.uuid && req.uuid != null);
                    if (device != null && (path == "/login" || path == "/join"))
                        context.Response.AppendCookie(new Cookie("sid", device.sid, "/"));
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                context.Response.StatusCode = 400;
                body = e.Message;
            }
            finally
            {
                if (known)
                    lock (sync)
                        busy.Remove(sid);
            }
        }
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    object Answer(string path, Req req, User me)
    {
        switch (path)
        {
            case "/login":
            {
                // result is false for an existing account; a device without one gets userID 0.
                me = users.Find(u => u.uuid == req.uuid);
                return me == null ? new AuthRes { result = true } : Auth(me, false);
            }
            case "/namecheck":
                return new AuthRes { userName = req.name, result = !string.IsNullOrEmpty(req.name) && FindByName(req.name) == null };
            case "/join":
            {
                me = users.Find(u => u.uuid == req.uuid);
                if (me == null)
                {
                    // A name that is empty or taken is an error: result true with userID 0.
                    if (string.IsNullOrEmpty(req.name) || FindByName(req.name) != null)
                        return new AuthRes { result = true };
                    me = new User { id = users.Count + 1, uuid = req.uuid, name = req.name, image = req.imageID };
                    users.Add(me);
                    return Auth(me, true);
                }
                return Auth(me, false);
            }
            case "/newgame":
            {
                if (me == null || req.level < 1 || req.level > 5)
                    return new NewGameRes();
                // Five bands of the puzzles, one per level; a random one of the level's band.
                int from = (req.level - 1) * puzzles.Count / 5;
                int to = Math.Max(req.level * puzzles.Count / 5, from + 1);
                Match match = new Match { id = matches.Count + 1, user = me, level = req.level, tiles = puzzles[random.Next(from, to)], start = DateTime.UtcNow, opponentTime = 15 + 15 * req.level };
                matches.Add(match);
                return new NewGameRes { tileCount = match.tiles.Count, matchID = match.id, matchInformations = match.tiles, result = true };
            }
            case "/matchlist":
            {
                MatchListRes res = new MatchListRes { result = me != null };
                foreach (Match m in matches.Where(m => m.user == me && me != null && !m.rewarded).OrderByDescending(m => m.id))
                    res.matches.Add(new MatchListItem { id = m.id, level = m.level, winnerID = m.winnerID, myTime = m.myTime, myImageID = me.image, opponentTime = m.done ? m.opponentTime : 0, opponentName = "Opponent", opponentImageID = 0 });
                return res;
            }
            case "/matchcomplete":
            {
                Match m = matches.Find(x => x.id == req.matchID && x.user == me && me != null && !x.done);
                if (m == null)
                    return new MatchCompleteRes();
                m.done = true;
                m.myTime = req.forcedDefeat ? 0 : (float)(DateTime.UtcNow - m.start).TotalSeconds;
                m.winnerID = !req.forcedDefeat && m.myTime < m.opponentTime ? me.id : OpponentId;
                return new MatchCompleteRes { result = true };
            }
            case "/matchreward":
            {
                // Once per finished match: a win gives one gem per level. time is the seconds between
                // the two times (the stand-in's whole time after a forced defeat).
                Match m = matches.Find(x => x.id == req.matchID && x.user == me && me != null && x.done && !x.rewarded);
                if (m == null)
                    return new MatchRewardRes();
                m.rewarded = true;
                if (m.winnerID == me.id)
                    me.gems += m.level;
                return new MatchRewardRes { totalGemCount = me.gems, time = Math.Abs(m.opponentTime - m.myTime), rank = RankOf(me), result = true };
            }
            case "/rank":
            {
                // Pages of ten from 1; a page outside the ladder gives the nearest one.
                List<User> ladder = Ladder();
                int page = Math.Min(Math.Max(req.page, 1), Math.Max(1, (ladder.Count + 9) / 10));
                RankRes res = new RankRes { currentPageTopRanker = (page - 1) * 10 + 1, result = true };
                for (int i = (page - 1) * 10; i < Math.Min(page * 10, ladder.Count); i++)
                    res.ranks.Add(new RankListItem { rank = i + 1, name = ladder[i].name, score = ladder[i].gems });
                return res;
            }
        }
        return new MatchCompleteRes();
    }

    AuthRes Auth(User u, bool created)
    {
        return new AuthRes { userID = u.id, userName = u.name, totalGemCount = u.gems, rank = RankOf(u), result = created };
    }

    User FindByName(string name)
    {
        return users.Find(u => string.Equals(u.name, name, StringComparison.OrdinalIgnoreCase));
    }

    // Most gems first; an older account first on a tie.
    List<User> Ladder()
    {
        return users.OrderByDescending(u => u.gems).ThenBy(u => u.id).ToList();
    }

    int RankOf(User u)
    {
        return Ladder().IndexOf(u) + 1;
    }
}
