// Stand-in for the game's score server: answers the game's highscore.php request on 127.0.0.1 at
// the port given as the argument, also in proxy form. It keeps each player's best score per modus
// and level in memory (a score of 0 only asks) and replies with a page of rows around the player
// and the top ten.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class ScoreServer {
    const int PageSize = 10, TopSize = 10;

    class Entry {
        public string name, playedWhen;
        public int score, gamesPlayed;
    }

    static readonly Dictionary<string, List<Entry>> lists = new Dictionary<string, List<Entry>>();

    public static void Main(string[] args) {
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("ScoreServer: listening on 127.0.0.1:" + args[0]);
        while(true) {
            TcpClient client = listener.AcceptTcpClient();
            Task.Run(() => Serve(client));
        }
    }

    static void Serve(TcpClient client) {
        using(client) {
            NetworkStream stream = client.GetStream();
            var reader = new StreamReader(stream);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while(!string.IsNullOrEmpty(reader.ReadLine())) {}
            string status = "404 Not Found", body = "";
            if(request.Length == 3 && request[0] == "GET") {
                // proxy form: http://host/path?query; origin form: /path?query
                string target = request[1];
                if(!target.StartsWith("/") && target.Contains("//")) target = target.Substring(Math.Max(0, target.IndexOf('/', target.IndexOf("//") + 2)));
                string[] pathAndQuery = target.Split(new[] { '?' }, 2);
                if(pathAndQuery[0] == "/highscore.php") {
                    try {
                        lock(lists) body = Answer(Query(pathAndQuery.Length > 1 ? pathAndQuery[1] : ""));
                        status = "200 OK";
                    } catch(Exception e) {
                        status = "400 Bad Request";
                        body = e.Message;
                    }
                }
            }
            Console.WriteLine("ScoreServer: " + string.Join(" ", request) + " -> " + status);
            byte[] data = Encoding.UTF8.GetBytes(body);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: "
                                                  + data.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(data, 0, data.Length);
        }
    }

    static Dictionary<string, string> Query(string query) {
        var values = new Dictionary<string, string>();
        foreach(string pair in query.Split('&')) {
            string[] kv = pair.Split(new[] { '=' }, 2);
            if(kv.Length == 2) values[kv[0]] = Uri.UnescapeDataString(kv[1].Replace('+', ' '));
        }
        return values;
    }

    static string Answer(Dictionary<string, string> q) {
        string key = q["modus"] + (q.ContainsKey("level") ? "/" + q["level"] : "");
        List<Entry> list;
        if(!lists.TryGetValue(key, out list)) lists[key] = list = new List<Entry>();
        string name = q["name"];
        int score = int.Parse(q["score"]);
        Entry player = list.Find(e => e.name == name);
        if(score > 0) {
            if(player == null) list.Add(player = new Entry { name = name });
            if(score > player.score) {
                player.score = score;
                player.playedWhen = DateTime.Now.ToString("yyMMddHHmmss");
            }
            int.TryParse(q.ContainsKey("gamesplayed") ? q["gamesplayed"] : "", out player.gamesPlayed);
        }
        list.Sort((a, b) => b.score.CompareTo(a.score));
        int rank = player == null ? -1 : list.IndexOf(player);
        int start = rank < 0 ? 0 : Math.Max(0, Math.Min(rank - PageSize / 2, list.Count - PageSize));
        return "<lists><scorelist baserank=\"" + (start + 1) + "\" playerrank=\"" + (rank < 0 ? -1 : rank + 1) + "\">"
             + Rows(list.Skip(start).Take(PageSize))
             + "</scorelist><topscore baserank=\"1\" playerrank=\"" + (rank >= 0 && rank < TopSize ? rank + 1 : -1) + "\">"
             + Rows(list.Take(TopSize)) + "</topscore></lists>";
    }

    static string Rows(IEnumerable<Entry> rows) {
        var sb = new StringBuilder();
        foreach(Entry e in rows)
            sb.Append("<player name=\"" + e.name + "\" score=\"" + e.score + "\" gamesplayed=\"" + e.gamesPlayed + "\" playedwhen=\"" + e.playedWhen + "\"/>");
        return sb.ToString();
    }
}
