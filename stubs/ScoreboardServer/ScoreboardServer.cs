// Stand-in for the game's scoreboard server: a console program on an HttpListener at the address it is given,
// keeping the posted entries in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public class ScoreboardServer
{
    const int ListSize = 10;

    readonly HttpListener _Listener = new HttpListener();
    readonly List<KeyValuePair<string, Entry>> _Entries = new List<KeyValuePair<string, Entry>>();

    class Entry
    {
        public string Name;
        public int Level;
    }

    public static int Main(string[] args)
    {
        string url = args.Length > 0 ? args[0] : "http://localhost:5080/";
        new ScoreboardServer(url);
        Console.WriteLine("scoreboard: listening on " + url);
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    /// <summary>Listens at the url (ending in '/') on a background thread.</summary>
    public ScoreboardServer(string url)
    {
        _Listener.Prefixes.Add(url);
        _Listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>How many players are on the board.</summary>
    public int Count
    {
        get { lock (_Entries) return _Entries.Count; }
    }

    public void Stop()
    {
        _Listener.Close();
    }

    void Serve()
    {
        while (_Listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = _Listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            var fields = body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
                .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");
            string answer = Post(fields);
            context.Response.StatusCode = answer == null ? 400 : 200;
            byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "bad request");
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    /// <summary>
    /// Checks the checksum of the hashed fields (Id, Level, Key), recovers the level from the mixed value and
    /// its key, keeps the entry by Id, and answers the count, "name|level" lines best first, then
    /// "name|level|rank" for the poster. Null for a bad post.
    /// </summary>
    string Post(Dictionary<string, string> fields)
    {
        string id, name, level, key, hash;
        int mixed, k;
        if (!fields.TryGetValue("Id", out id) || !fields.TryGetValue("Name", out name) || !fields.TryGetValue("Level", out level)
            || !fields.TryGetValue("Key", out key) || !fields.TryGetValue("Hash", out hash)
            || !int.TryParse(level, out mixed) || !int.TryParse(key, out k)
            || hash != Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(id + level + key))))
        {
            return null;
        }
        lock (_Entries)
        {
            _Entries.RemoveAll(e => e.Key == id);
            var entry = new Entry { Name = name, Level = mixed ^ k };
            int at = _Entries.FindIndex(e => e.Value.Level < entry.Level);
            _Entries.Insert(at < 0 ? _Entries.Count : at, new KeyValuePair<string, Entry>(id, entry));
            var sb = new StringBuilder();
            var top = _Entries.Take(ListSize).ToList();
            sb.Append(top.Count).Append('\n');
            foreach (var e in top)
            {
                sb.Append(e.Value.Name).Append('|').Append(e.Value.Level).Append('\n');
            }
            sb.Append(name).Append('|').Append(entry.Level).Append('|').Append(_Entries.FindIndex(e => e.Key == id) + 1).Append('\n');
            return sb.ToString();
        }
    }
}
