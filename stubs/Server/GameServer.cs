// Stand-in of the game's server: one route per ServerSharedCode request model that the game posts, state kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ServerSharedCode.Highscores;
using ServerSharedCode.ProgressSaving;
using ServerSharedCode.Tracking;

namespace Server
{
    public sealed class GameServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly string _latestVersion;
        private readonly string _imageUrl;
        private readonly Dictionary<(string Id, string World), int> _highscores = new();
        private readonly Dictionary<string, byte[]> _progress = new();

        public GameServer(string latestVersion, string imageUrl = "")
        {
            _latestVersion = latestVersion;
            _imageUrl = imageUrl ?? "";
        }

        public int Port { get; private set; }
        public string Url => $"http://127.0.0.1:{Port}/";

        /// <summary>Starts listening on 127.0.0.1; port 0 picks a free one.</summary>
        public void Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            if (_listener.IsListening) _listener.Close();
        }

        public void Dispose() => Stop();

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                object response;
                bool known = true;
                lock (_lock)
                {
                    switch (context.Request.Url.AbsolutePath.Trim('/'))
                    {
                        case "Highscores/SetHighscore": response = SetHighscore(Read<SetHighscoreRequestModel>(body)); break;
                        case "Highscores/GetFacebookFriendsHighscores": response = GetFriendsHighscores(Read<GetFacebookFriendsHighscoresRequestModel>(body)); break;
                        case "ProgressSaving/SetGameProgress": response = SetGameProgress(Read<SetGameProgressRequestModel>(body)); break;
                        case "ProgressSaving/GetGameProgress": response = GetGameProgress(Read<GetGameProgressRequestModel>(body)); break;
                        case "Tracking/CheckVersion": response = CheckVersion(Read<CheckVersionRequestModel>(body)); break;
                        default: response = null; known = false; break;
                    }
                }
                context.Response.StatusCode = !known ? 404 : response == null ? 204 : 200;
                if (response != null)
                {
                    var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(response));
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                context.Response.StatusCode = 400;
            }
            context.Response.Close();
        }

        private static T Read<T>(string body) => JsonConvert.DeserializeObject<T>(body) ?? throw new InvalidDataException("empty request");

        // The game keeps one best score for Volcano and Summerland.
        private static string Bucket(string world) => world == "Volcano" ? "Summerland" : world;

        private int StoreHighscore(string id, int highscore, string world)
        {
            var key = (id, Bucket(world));
            _highscores.TryGetValue(key, out var stored);
            return _highscores[key] = Math.Max(stored, highscore);
        }

        private SetHighscoreResponseModel SetHighscore(SetHighscoreRequestModel request) =>
            new() { SetValue = StoreHighscore(request.Id, request.Highscore, request.WorldName), WorldName = request.WorldName };

        private GetFacebookFriendsHighscoresResponseModel GetFriendsHighscores(GetFacebookFriendsHighscoresRequestModel request)
        {
            var player = StoreHighscore(request.Id, request.Highscore, request.WorldName);
            var friends = (request.FriendsIds ?? new List<string>()).Distinct().Where(id => id != request.Id)
                .Where(id => _highscores.ContainsKey((id, Bucket(request.WorldName))))
                .Select(id => new HighscoreTableRecord { Id = id, Highscore = _highscores[(id, Bucket(request.WorldName))] })
                .OrderByDescending(r => r.Highscore).ToList();
            return new()
            {
                FriendsHighscores = friends,
                PlayerHighscore = player,
                PlayerPosition = 1 + friends.Count(r => r.Highscore > player),
                WorldName = request.WorldName
            };
        }

        private SetGameProgressResponseModel SetGameProgress(SetGameProgressRequestModel request)
        {
            var ok = !string.IsNullOrEmpty(request.Id) && request.GameProgress != null;
            if (ok) _progress[request.Id] = request.GameProgress;
            return new() { IsSucceeded = ok };
        }

        private GetGameProgressResponseModel GetGameProgress(GetGameProgressRequestModel request) =>
            new() { IsSucceeded = true, GameProgress = request.Id != null && _progress.TryGetValue(request.Id, out var blob) ? blob : null };

        // Answers only when the version sent is older than the latest one; otherwise 204 (no content).
        private CheckVersionResponseModel CheckVersion(CheckVersionRequestModel request) =>
            IsOlder(request.GameVersion, _latestVersion) ? new CheckVersionResponseModel { ImageURL = _imageUrl } : null;

        private static bool IsOlder(string version, string latest)
        {
            if (Version.TryParse(version, out var a) && Version.TryParse(latest, out var b)) return a < b;
            return string.CompareOrdinal(version, latest) < 0;
        }
    }
}
