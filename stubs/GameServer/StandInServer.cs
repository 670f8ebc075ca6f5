// Game server stand-in: answers every page of the game's online client (Online/MPConsts.cs) on 127.0.0.1, in the exact
// reply formats its parsers read (Online/Parser), keeping players, challenges, tournaments, results, amounts, receipts
// and transfers in memory. What no request creates (challenge types, open tournaments, info message) comes from seed.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace GameServer
{
    public class StandInServer
    {
        const string Sep = "#", Line = "|";
        const int ChallengeMinutes = 1440;

        class Player
        {
            public string Id, PassCode, Name, DeviceType = "", DataTransfer;
            public int Gold, Points;
            public bool HasAmounts;
            public Dictionary<string, string> GoldChanges = new Dictionary<string, string>(), PointsChanges = new Dictionary<string, string>();
            public List<string> PendingCam = new List<string>();
            public Entry LastResult;
        }

        // One player's place in a challenge or tournament.
        class Entry
        {
            public string Id, PlayerId, VehicleCode = "", VehicleData = "", TuningName = "", TuningData = "";
            public DateTime JoinTime;
            public bool HasResult;
            public long Result;
        }

        class Challenge
        {
            public string Id, RaceType, StageCode, PriceType, WinnerEntryId = "";
            public int GoldPrice, GoldWinner, PointsPrice, PointsWinner, LimitSecs;
            public DateTime Expire, StatusTime;
            public bool Closed, IsExpired, IsDraw;
            public List<Entry> Players = new List<Entry>();
        }

        class Tournament
        {
            public string Id, RaceType, StageCode, AllowedClass, PriceType;
            public int AllowedLevel, GoldPrice, PointsPrice, LimitSecs;
            public DateTime Expire, StatusTime;
            public bool Closed;
            public List<int[]> Prizes = new List<int[]>();
            public List<Entry> Players = new List<Entry>();
        }

        readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        readonly List<Challenge> challenges = new List<Challenge>();
        readonly List<Tournament> tournaments = new List<Tournament>();
        readonly List<string> challengeTypes = new List<string>(), receipts = new List<string>(), received = new List<string>();
        readonly Dictionary<string, string> dataTransfers = new Dictionary<string, string>();
        int infoNum, nextId = 1000;
        string infoText = "";
        HttpListener listener;

        public string Url { get; private set; }

        public void Start(int port)
        {
            LoadSeed(Path.Combine(Path.GetDirectoryName(typeof(StandInServer).Assembly.Location), "seed.txt"));
            Url = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
            Console.WriteLine("Game server stand-in listening on " + Url);
        }

        public void Stop()
        {
            listener.Close();
        }

        // Seed lines: "CHT <priceType> <price> <winner>", "IMSG <num> <text>", "DTT <deviceId> <code> [B]",
        // "TMT <id> <raceType> <stageCode> <class> <level> <priceType> <goldPrice> <pointsPrice> <limitSecs> <expireHours> <gold>/<points>...".
        void LoadSeed(string path)
        {
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                var f = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (f[0] == "CHT")
                    challengeTypes.Add(J(f[1], f[2], f[3]));
                else if (f[0] == "IMSG")
                {
                    infoNum = int.Parse(f[1]);
                    infoText = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries)[2];
                }
                else if (f[0] == "DTT")
                    dataTransfers[f[1]] = string.Join(Sep, f.Skip(2));
                else if (f[0] == "TMT")
                {
                    var t = new Tournament { Id = f[1], RaceType = f[2], StageCode = f[3], AllowedClass = f[4], AllowedLevel = int.Parse(f[5]), PriceType = f[6],
                        GoldPrice = int.Parse(f[7]), PointsPrice = int.Parse(f[8]), LimitSecs = int.Parse(f[9]), StatusTime = DateTime.UtcNow,
                        Expire = DateTime.UtcNow.AddHours(double.Parse(f[10], System.Globalization.CultureInfo.InvariantCulture)) };
                    foreach (var prize in f.Skip(11))
                        t.Prizes.Add(prize.Split('/').Select(int.Parse).ToArray());
                    tournaments.Add(t);
                }
            }
        }

        /// <summary>The requests received so far, each as "page a=1&amp;b=2..." with its decoded parameters.</summary>
        public string[] Received()
        {
            lock (received)
                return received.ToArray();
        }

        void Loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch { return; }
                try { Serve(ctx); }
                catch (Exception ex)
                {
                    Console.WriteLine("error: " + ex.Message);
                    try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch { }
                }
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var p = new Dictionary<string, string>();
            int q = req.RawUrl.IndexOf('?');
            if (q >= 0)
                Parse(req.RawUrl.Substring(q + 1), p);
            if (req.HasEntityBody)
                using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
                    Parse(reader.ReadToEnd(), p);
            string page = req.Url.Segments.Last();
            lock (received)
                received.Add(page + " " + string.Join("&", p.Select(x => x.Key + "=" + x.Value)));
            string reply = Handle(page, p);
            Console.WriteLine(req.HttpMethod + " " + page + " u=" + Get(p, "u") + " -> " + (reply == null ? "404" : reply.Length > 80 ? reply.Substring(0, 80) + "..." : reply));

            var res = ctx.Response;
            if (reply == null)
                res.StatusCode = 404;
            else
            {
                var bytes = Encoding.UTF8.GetBytes(reply);    // the whole body, no trailing newline
                res.ContentType = "text/plain; charset=utf-8";
                res.ContentLength64 = bytes.Length;
                res.OutputStream.Write(bytes, 0, bytes.Length);
            }
            res.Close();
        }

        // Every parameter name is one letter; the client's bodies are not always URL-encoded, so a value runs up to the
        // next "&<letter>=" and only %-escapes are decoded.
        static void Parse(string s, Dictionary<string, string> p)
        {
            foreach (var part in Regex.Split(s, "&(?=[a-z]=)"))
            {
                int i = part.IndexOf('=');
                if (i > 0)
                    p[part.Substring(0, i).TrimStart('&')] = Uri.UnescapeDataString(part.Substring(i + 1));
            }
        }

        string Handle(string page, Dictionary<string, string> p)
        {
            CloseExpired();
            string u = Get(p, "u");
            Player me;
            players.TryGetValue(u, out me);
            if (me != null && Get(p, "x") != "")
                me.DeviceType = p["x"];

            switch (page)
            {
                case "player_create.php":
                {
                    string n = Get(p, "n");
                    if (n == "") return "999";
                    if (NameTaken(n, null)) return "8";
                    var pl = new Player { Id = NewId(), PassCode = NewPass(), Name = n, DeviceType = Get(p, "x") };
                    players[pl.Id] = pl;
                    return pl.Id;
                }
                case "player_login.php":
                    return Login(u, me, p);
                case "player_update.php":
                {
                    string n = Get(p, "n");
                    if (me == null) return "9";
                    if (n == "") return "999";
                    if (NameTaken(n, me)) return "8";
                    me.Name = n;
                    return n;
                }
                case "infomessages.php":
                    return infoNum > Int(p, "m") ? J(infoNum, infoText) : "5";
                case "player_store_amounts.php":
                    if (me == null) return "999";
                    if (p.ContainsKey("c")) me.Gold = Int(p, "c");
                    if (p.ContainsKey("d")) me.Points = Int(p, "d");
                    StoreChanges(Get(p, "a"), me.GoldChanges);
                    StoreChanges(Get(p, "b"), me.PointsChanges);
                    me.HasAmounts = true;
                    return "1";
                case "player_store_data_transfer.php":
                    if (me == null) return "999";
                    me.DataTransfer = Get(p, "a");
                    return "1";
                case "iap_submit_receipt.php":
                    receipts.Add(J(u, Get(p, "a"), Get(p, "b"), Get(p, "c"), Get(p, "d")));
                    return "1";
                case "player_details.php":
                {
                    var pl = players.Values.FirstOrDefault(x => string.Equals(x.Name, Get(p, "a"), StringComparison.OrdinalIgnoreCase));
                    if (pl == null) return "5";
                    var r = pl.LastResult;
                    return r == null ? J(pl.Name, pl.Points, pl.DeviceType) : J(pl.Name, pl.Points, pl.DeviceType, r.VehicleCode, r.VehicleData, r.TuningName);
                }
                case "ladder_list_players.php":
                    return me == null ? "5" : Ladder(me);

                case "challenges_create.php":
                {
                    string a = Get(p, "a");
                    if (me == null || (a != "sp" && a != "ac") || Get(p, "b") == "") return "999";
                    var now = DateTime.UtcNow;
                    var c = new Challenge { Id = NewId(), RaceType = a, StageCode = Get(p, "b"), PriceType = Get(p, "c"), GoldPrice = Int(p, "d"), GoldWinner = Int(p, "e"),
                        PointsPrice = Int(p, "f"), PointsWinner = Int(p, "g"), LimitSecs = Int(p, "h"), StatusTime = now, Expire = now.AddMinutes(ChallengeMinutes) };
                    var e = NewEntry(u);
                    c.Players.Add(e);
                    challenges.Add(c);
                    return J(c.Id, e.Id, ChallengeMinutes);
                }
                case "challenges_list_open.php":
                    return Rows(challenges.Where(c => !c.Closed && c.Players.Count == 1 && c.Players[0].PlayerId != u)
                        .Select(c => J(c.Id, c.RaceType, c.StageCode, c.PriceType, c.GoldPrice, c.GoldWinner, c.PointsPrice, c.PointsWinner, c.LimitSecs)));
                case "challenges_join.php":
                {
                    var c = challenges.FirstOrDefault(x => x.Id == Get(p, "a"));
                    if (me == null) return "999";
                    if (c == null || c.Closed || c.Players.Count > 1 || c.Players[0].PlayerId == u) return "8";
                    var e = NewEntry(u);
                    c.Players.Add(e);
                    c.StatusTime = e.JoinTime;
                    return J(c.Id, e.Id, (int)(c.Expire - e.JoinTime).TotalMinutes);
                }
                case "challenges_submit_result.php":
                {
                    var c = challenges.FirstOrDefault(x => x.Id == Get(p, "a"));
                    var e = c == null ? null : c.Players.FirstOrDefault(x => x.Id == Get(p, "b") && x.PlayerId == u);
                    if (e == null) return "999";
                    if (c.Closed || e.HasResult) return "8";
                    StoreResult(me, e, p);
                    if (c.Players.Count < 2 || c.Players.Any(x => !x.HasResult)) return "7";
                    CloseChallenge(c);
                    return "6";
                }
                case "challenges_list_history.php":
                {
                    var rows = new List<string>();
                    foreach (var c in challenges.Where(x => x.Players.Any(e => e.PlayerId == u)).Reverse())
                    {
                        bool won = c.WinnerEntryId != "";
                        rows.Add(J("och", c.Id, Utc(c.StatusTime), c.RaceType, c.StageCode, c.PriceType, c.GoldPrice, c.PointsPrice, B(c.IsDraw), B(c.IsExpired),
                            c.WinnerEntryId, won ? c.GoldWinner : 0, won ? c.PointsWinner : 0));
                        foreach (var e in c.Players)
                        {
                            var pl = players[e.PlayerId];
                            rows.Add(J("ocpl", B(e.PlayerId == u), c.Id, e.Id, Utc(e.JoinTime), B(e.HasResult), e.Result, e.VehicleCode, pl.Name, pl.Points, pl.DeviceType));
                        }
                    }
                    return Rows(rows);
                }
                case "challenges_dtl_history.php":
                    return Detail(challenges.SelectMany(c => c.Players), Get(p, "a"), u);

                case "tournaments_list_open.php":
                {
                    var rows = new List<string>();
                    foreach (var t in tournaments.Where(x => !x.Closed))
                    {
                        rows.Add(J("TMT", t.Id, t.RaceType, t.StageCode, t.AllowedClass, t.AllowedLevel, t.PriceType, t.GoldPrice, t.PointsPrice, t.LimitSecs, Utc(t.Expire)));
                        for (int i = 0; i < t.Prizes.Count; i++)
                            rows.Add(J("TWIN", t.Id, i + 1, t.Prizes[i][0], t.Prizes[i][1]));
                    }
                    return Rows(rows);
                }
                case "tournaments_join.php":
                {
                    var t = tournaments.FirstOrDefault(x => x.Id == Get(p, "a"));
                    if (me == null) return "999";
                    if (t == null || t.Closed) return "8";
                    var e = t.Players.FirstOrDefault(x => x.PlayerId == u);
                    if (e == null)
                    {
                        if (tournaments.Any(x => !x.Closed && x.Players.Any(y => y.PlayerId == u))) return "7";
                        t.Players.Add(e = NewEntry(u));
                    }
                    return J(t.Id, e.Id);
                }
                case "tournaments_submit_result.php":
                {
                    var t = tournaments.FirstOrDefault(x => x.Id == Get(p, "a"));
                    var e = t == null ? null : t.Players.FirstOrDefault(x => x.Id == Get(p, "b") && x.PlayerId == u);
                    if (e == null) return "999";
                    if (t.Closed) return "8";
                    if (e.HasResult && !Better(t.RaceType, Long(p, "c"), e.Result)) return "6";
                    StoreResult(me, e, p);
                    return "7";
                }
                case "tournaments_list_history.php":
                {
                    var rows = new List<string>();
                    foreach (var t in tournaments.Where(x => x.Players.Any(e => e.PlayerId == u)))
                    {
                        var ranked = Ranked(t).Take(t.Prizes.Count).ToList();
                        rows.Add(J("TMT", t.Id, Utc(t.StatusTime), t.RaceType, t.StageCode, t.AllowedClass, t.AllowedLevel, t.PriceType, t.GoldPrice, t.PointsPrice, B(t.Closed && ranked.Count > 0)));
                        for (int i = 0; i < ranked.Count; i++)
                        {
                            var e = ranked[i];
                            var pl = players[e.PlayerId];
                            rows.Add(J("TWIN", B(e.PlayerId == u), t.Id, t.Id + "-" + (i + 1), e.Id, i + 1, t.Prizes[i][0], t.Prizes[i][1], 1, e.Result, e.VehicleCode, pl.Name, pl.Points, pl.DeviceType));
                        }
                    }
                    return Rows(rows);
                }
                case "tournaments_dtl_history.php":
                    return Detail(tournaments.SelectMany(t => t.Players), Get(p, "a"), u);
            }
            return null;
        }

        string Login(string u, Player me, Dictionary<string, string> p)
        {
            if (u == "") return "999";
            if (me == null)     // an id this run has not seen (the stand-in forgets on restart): kept, and its amounts asked again
                players[u] = me = new Player { Id = u, PassCode = NewPass(), Name = "Player" + u, DeviceType = Get(p, "x") };

            var rows = new List<string> { J(me.Id, me.PassCode, me.Name, B(!me.HasAmounts), 0) };
            var c = challenges.FirstOrDefault(x => !x.Closed && x.Players.Any(e => e.PlayerId == u && !e.HasResult));
            if (c != null)
                rows.Add(J("OCH", c.Id, c.RaceType, c.StageCode, c.PriceType, c.GoldPrice, c.GoldWinner, c.PointsPrice, c.PointsWinner, c.LimitSecs,
                    c.Players.First(e => e.PlayerId == u).Id, (int)(c.Expire - DateTime.UtcNow).TotalSeconds));
            var t = tournaments.FirstOrDefault(x => !x.Closed && x.Players.Any(e => e.PlayerId == u));
            if (t != null)
            {
                var e = t.Players.First(x => x.PlayerId == u);
                rows.Add(J("OTM", t.Id, t.RaceType, t.StageCode, t.AllowedClass, t.AllowedLevel, t.PriceType, t.GoldPrice, t.PointsPrice, t.LimitSecs, Utc(t.Expire),
                    e.Id, B(e.HasResult), e.Result));
            }
            rows.AddRange(me.PendingCam);
            me.PendingCam.Clear();
            if (challengeTypes.Count > 0)
                rows.Add("CHT" + Sep + string.Join(Sep, challengeTypes));
            if (infoNum > Int(p, "c"))
                rows.Add(J("IMSG", infoNum, infoText));
            if (dataTransfers.ContainsKey(Get(p, "z")))
                rows.Add(J("DTT", dataTransfers[p["z"]]));
            return string.Join(Line, rows);
        }

        string Ladder(Player me)
        {
            var ranked = players.Values.OrderByDescending(x => x.Points).ThenBy(x => x.Name).ToList();
            Func<Player, string> row = x =>
            {
                var mine = challenges.Where(c => c.Closed && c.Players.Any(e => e.PlayerId == x.Id)).ToList();
                int expired = mine.Count(c => c.IsExpired), draw = mine.Count(c => c.IsDraw);
                int won = mine.Count(c => c.Players.Any(e => e.Id == c.WinnerEntryId && e.PlayerId == x.Id));
                int played = mine.Count - expired;
                return J(ranked.IndexOf(x) + 1, x.Name, x.DeviceType, x.Points, played, won, played - won - draw, draw, expired);
            };
            return string.Join(Line, new[] { row(me) }.Concat(ranked.Take(100).Select(row)));
        }

        string Detail(IEnumerable<Entry> entries, string entryId, string u)
        {
            var e = entries.FirstOrDefault(x => x.Id == entryId);
            if (e == null || !e.HasResult) return "5";
            var pl = players[e.PlayerId];
            return J(B(e.PlayerId == u), e.VehicleCode, e.VehicleData, e.TuningName, pl.Name, pl.Points, pl.DeviceType);
        }

        // The second result closes a challenge: the better one wins the prize (speed "sp": lower time; acrobatic: higher
        // score), paid as a CAM record at the winner's next login. Equal results are a draw: no winner, no prize.
        void CloseChallenge(Challenge c)
        {
            c.Closed = true;
            c.StatusTime = DateTime.UtcNow;
            Entry a = c.Players[0], b = c.Players[1];
            if (a.Result == b.Result)
            {
                c.IsDraw = true;
                return;
            }
            var w = Better(c.RaceType, a.Result, b.Result) ? a : b;
            c.WinnerEntryId = w.Id;
            Pay(w.PlayerId, "chw", c.Id, c.GoldWinner, c.PointsWinner);
        }

        // An open challenge past its expiry closes with no winner. A tournament past its expiry closes and pays its
        // prizes in order to the best results (prize 1 to the best); equal results keep the order of joining.
        void CloseExpired()
        {
            var now = DateTime.UtcNow;
            foreach (var c in challenges.Where(x => !x.Closed && now > x.Expire))
            {
                c.Closed = c.IsExpired = true;
                c.StatusTime = c.Expire;
            }
            foreach (var t in tournaments.Where(x => !x.Closed && now > x.Expire))
            {
                t.Closed = true;
                t.StatusTime = t.Expire;
                var ranked = Ranked(t).Take(t.Prizes.Count).ToList();
                for (int i = 0; i < ranked.Count; i++)
                    Pay(ranked[i].PlayerId, "tmw", t.Id, t.Prizes[i][0], t.Prizes[i][1]);
            }
        }

        IEnumerable<Entry> Ranked(Tournament t)
        {
            var done = t.Players.Where(e => e.HasResult);
            return t.RaceType == "sp" ? done.OrderBy(e => e.Result) : done.OrderByDescending(e => e.Result);
        }

        static bool Better(string raceType, long result, long other)
        {
            return raceType == "sp" ? result < other : result > other;
        }

        void Pay(string playerId, string reason, string refId, int gold, int points)
        {
            players[playerId].PendingCam.Add(J("CAM", reason, refId, gold, points, 0));
        }

        void StoreResult(Player me, Entry e, Dictionary<string, string> p)
        {
            e.HasResult = true;
            e.Result = Long(p, "c");
            e.VehicleCode = Get(p, "d");
            e.VehicleData = Get(p, "e");
            e.TuningName = Get(p, "f");
            e.TuningData = Get(p, "g");
            me.LastResult = e;
        }

        // Amount records "changeId#time#reason#ref#amount#online" joined by "|"; a record sent again replaces the one with its id.
        static void StoreChanges(string list, Dictionary<string, string> store)
        {
            foreach (var record in list.Split(new[] { Line }, StringSplitOptions.RemoveEmptyEntries))
                store[record.Split('#')[0]] = record;
        }

        bool NameTaken(string name, Player self)
        {
            return players.Values.Any(x => x != self && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        Entry NewEntry(string playerId)
        {
            return new Entry { Id = NewId(), PlayerId = playerId, JoinTime = DateTime.UtcNow };
        }

        string NewId() { return (nextId++).ToString(); }
        static string NewPass() { return Guid.NewGuid().ToString("N").Substring(0, 8); }
        static string Rows(IEnumerable<string> rows) { var s = string.Join(Line, rows); return s == "" ? "5" : s; }
        static string J(params object[] fields) { return string.Join(Sep, fields); }
        static string B(bool b) { return b ? "1" : "0"; }
        static string Utc(DateTime d) { return d.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture); }
        static string Get(Dictionary<string, string> p, string k) { string v; return p.TryGetValue(k, out v) ? v : ""; }
        static int Int(Dictionary<string, string> p, string k) { int v; int.TryParse(Get(p, k), out v); return v; }
        static long Long(Dictionary<string, string> p, string k) { long v; long.TryParse(Get(p, k), out v); return v; }
    }
}
