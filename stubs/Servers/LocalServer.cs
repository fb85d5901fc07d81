// Stand-in for the duel server and the receipt check server: one small HTTP server on 127.0.0.1 that keeps players in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace Servers
{
    public class LocalServer
    {
        public const int StartScore = 1000, DailyLimit = 100, EloK = 32;

        private class Player
        {
            public string Id;
            public JsonObject Build = new JsonObject();
            public int Score = StartScore, Gem, LastRank, PvpLimit = DailyLimit, Winning, Losing, Streak;
            public DateTime LimitDay = DateTime.UtcNow.Date;
            public string RivalId;
        }

        private readonly List<Player> players = new List<Player>();
        private HttpListener listener;
        private Thread thread;

        public string BaseUrl { get; private set; }
        // The duel server root; the game appends "{id}", "{id}/rival" and so on.
        public string DuelUrl { get { return BaseUrl + "v1/duel/"; } }
        // Any POST is taken as a receipt check, so this is just a readable address for it.
        public string ReceiptUrl { get { return BaseUrl + "v3/receipt/validation"; } }
        // Receipt checks answer "true" only while a test has set this.
        public bool ReceiptsValid;
        // The decoded form body of every receipt check received.
        public readonly List<string> Receipts = new List<string>();
        // How many players the leaderboard lists at most.
        public int TopRankers = 10;
        // End of the current season in Unix milliseconds (the leaderboard's resetTimestamp).
        public long SeasonEnd = DateTimeOffset.UtcNow.AddDays(7).ToUnixTimeMilliseconds();

        public string Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
            return BaseUrl;
        }

        public void Stop()
        {
            listener?.Close();
            thread?.Join(1000);
            listener = null;
        }

        // Keeps a player as if its build had been sent with PUT {id}.
        public void AddPlayer(string id, string buildJson)
        {
            lock (players)
            {
                Keep(id, buildJson);
            }
        }

        // Closes the season: each player's rank becomes lastRank with a gem reward to confirm, and scores start over.
        public void EndSeason()
        {
            lock (players)
            {
                var ranked = Ranked();
                for (int i = 0; i < ranked.Count; i++)
                {
                    var p = ranked[i];
                    p.LastRank = i + 1;
                    p.Gem = Math.Max(10, 300 / (i + 1));
                    p.Score = StartScore;
                    p.Winning = p.Losing = p.Streak = 0;
                }
                SeasonEnd = DateTimeOffset.UtcNow.AddDays(7).ToUnixTimeMilliseconds();
            }
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                int status = 200;
                string answer;
                try
                {
                    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    answer = Handle(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, body);
                }
                catch (Exception e)
                {
                    status = 400;
                    answer = e.Message;
                }
                if (answer == null)
                {
                    status = 404;
                    answer = "not found";
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                try
                {
                    ctx.Response.StatusCode = status;
                    ctx.Response.ContentType = answer.StartsWith("{") ? "application/json; charset=UTF-8" : "text/plain";
                    ctx.Response.ContentLength64 = bytes.Length;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
                catch (Exception)
                {
                    // Stop() closed the listener while this answer was being written: it ends quietly.
                }
            }
        }

        private string Handle(string method, string path, string body)
        {
            if (method == "POST")
            {
                lock (Receipts)
                {
                    Receipts.Add(WebUtility.UrlDecode(body));
                }
                return ReceiptsValid ? "true" : "false";
            }
            string[] parts = path.Trim('/').Split('/');
            string action = parts[parts.Length - 1];
            string id = action;
            if (parts.Length > 1 && (action == "rival" || action == "outcome" || action == "confirm" || action == "leaderboard"))
            {
                id = parts[parts.Length - 2];
            }
            else
            {
                action = string.Empty;
            }
            lock (players)
            {
                if (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() >= SeasonEnd)
                {
                    EndSeason();
                }
                Player me = players.Find(p => p.Id == id);
                if (me != null && me.LimitDay != DateTime.UtcNow.Date)
                {
                    me.LimitDay = DateTime.UtcNow.Date;
                    me.PvpLimit = DailyLimit;
                }
                switch (method + " " + action)
                {
                    case "PUT ":
                        return UserJson(Keep(id, body));
                    case "PUT rival":
                        return Rival(Keep(id, body));
                    case "PUT outcome":
                        return me == null ? "{}" : Outcome(me, body);
                    case "PUT confirm":
                        if (me == null)
                        {
                            return "{}";
                        }
                        if (me.Gem == 0)
                        {
                            throw new InvalidOperationException("no reward to confirm");
                        }
                        me.Gem = 0;
                        return UserJson(me);
                    case "GET leaderboard":
                        return me == null ? "{}" : Leaderboard(me);
                }
            }
            return null;
        }

        private Player Keep(string id, string buildJson)
        {
            Player p = players.Find(x => x.Id == id);
            if (p == null)
            {
                p = new Player { Id = id };
                players.Add(p);
            }
            if (!string.IsNullOrEmpty(buildJson))
            {
                p.Build = JsonNode.Parse(buildJson).AsObject();
            }
            return p;
        }

        private static string UserJson(Player p)
        {
            var o = (JsonObject)p.Build.DeepClone();
            o["gem"] = p.Gem;
            o["lastRank"] = p.LastRank.ToString();
            o["score"] = p.Score.ToString();
            o["pvpLimit"] = p.PvpLimit;
            return o.ToJsonString();
        }

        // The rival is the other player whose score is closest; each request uses one try of the daily limit.
        private string Rival(Player me)
        {
            Player rival = players.Where(p => p != me).OrderBy(p => Math.Abs(p.Score - me.Score)).FirstOrDefault();
            if (rival == null || me.PvpLimit <= 0)
            {
                return "{}";
            }
            me.PvpLimit--;
            me.RivalId = rival.Id;
            return UserJson(rival);
        }

        // Elo change against the last rival handed out (an even match when there is none).
        private string Outcome(Player me, string body)
        {
            bool win = body.Split('&').Contains("outcome=1");
            Player rival = players.Find(p => p.Id == me.RivalId);
            double expected = 1.0 / (1.0 + Math.Pow(10.0, ((rival?.Score ?? me.Score) - me.Score) / 400.0));
            me.Score = Math.Max(0, me.Score + (int)Math.Round(EloK * ((win ? 1.0 : 0.0) - expected)));
            me.RivalId = null;
            if (win)
            {
                me.Winning++;
                me.Streak++;
            }
            else
            {
                me.Losing++;
                me.Streak = 0;
            }
            var o = new JsonObject
            {
                ["score"] = me.Score.ToString(),
                ["winningStreak"] = me.Streak,
                ["winning"] = me.Winning,
                ["losing"] = me.Losing,
                ["pvpLimit"] = me.PvpLimit
            };
            return o.ToJsonString();
        }

        private List<Player> Ranked()
        {
            return players.OrderByDescending(p => p.Score).ThenBy(p => players.IndexOf(p)).ToList();
        }

        private string Leaderboard(Player me)
        {
            var ranked = Ranked();
            var top = new JsonArray();
            for (int i = 0; i < ranked.Count && i < TopRankers; i++)
            {
                top.Add(new JsonObject
                {
                    ["rank"] = (i + 1).ToString(),
                    ["name"] = (string)ranked[i].Build["name"] ?? string.Empty,
                    ["score"] = ranked[i].Score.ToString()
                });
            }
            int rank = ranked.IndexOf(me) + 1;
            var o = new JsonObject
            {
                ["topRankers"] = top,
                ["userRank"] = rank.ToString(),
                ["userPercentile"] = (int)Math.Ceiling(rank * 100.0 / ranked.Count) + "%",
                ["userRecord"] = new JsonObject { ["winningStreak"] = me.Streak, ["winning"] = me.Winning, ["losing"] = me.Losing },
                ["resetTimestamp"] = SeasonEnd,
                ["userScore"] = me.Score.ToString()
            };
            return o.ToJsonString();
        }
    }
}
