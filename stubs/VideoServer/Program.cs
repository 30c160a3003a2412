// Stand-in for the video server: the HTTP API, the archive info and the event WebSocket that the driver uses.
//   dotnet VideoServer.dll [DATA_FILE] [--api PORT] [--socket PORT] [--http PORT]
// It listens on 127.0.0.1 and prints what it does. Events typed on stdin go to every WebSocket subscriber
// whose rules match: ATTACH 1 | DETACH 1 | MD_START 2 | VCA_EVENT 1 crossCounter [TEXT] | CAR_LP_RECOGNIZED 1 A123BC 1
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace VideoServer
{
    public class CameraData
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string State { get; set; }
        public bool Enabled { get; set; }
        public string TelemetryId { get; set; }
        public bool Recording { get; set; }
        public string RecordStart { get; set; }
        public string PtzMove { get; set; }
        public int? Preset { get; set; }
    }

    public class Interval
    {
        public string From { get; set; }
        public string To { get; set; }
    }

    public class ServerData
    {
        public int ApiPort { get; set; }
        public int SocketPort { get; set; }
        public int HttpPort { get; set; }
        public Dictionary<string, string> Users { get; set; } = new();
        public List<CameraData> Cameras { get; set; } = new();
        public Dictionary<string, List<Interval>> Intervals { get; set; } = new();
        public List<int> Macros { get; set; } = new();
    }

    /// <summary>A WebSocket client: authorised once its token is checked, then its subscribe rules.</summary>
    public class Subscriber
    {
        public WebSocket Socket { get; init; }
        public List<JsonNode> Rules { get; } = new();
        public SemaphoreSlim SendLock { get; } = new(1, 1);
    }

    public static class Program
    {
        private const string SampleJpeg = "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDAAgGBgcGBQgHBwcJCQgKDBQNDAsLDBkSEw8UHRofHh0aHBwgJC4nICIsIxwcKDcpLDAxNDQ0Hyc5PTgyPC4zNDL/2wBDAQkJCQwLDBgNDRgyIRwhMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjIyMjL/wAARCAAIAAgDASIAAhEBAxEB/8QAHwAAAQUBAQEBAQEAAAAAAAAAAAECAwQFBgcICQoL/8QAtRAAAgEDAwIEAwUFBAQAAAF9AQIDAAQRBRIhMUEGE1FhByJxFDKBkaEII0KxwRVS0fAkM2JyggkKFhcYGRolJicoKSo0NTY3ODk6Q0RFRkdISUpTVFVWV1hZWmNkZWZnaGlqc3R1dnd4eXqDhIWGh4iJipKTlJWWl5iZmqKjpKWmp6ipqrKztLW2t7i5usLDxMXGx8jJytLT1NXW19jZ2uHi4+Tl5ufo6erx8vP09fb3+Pn6/8QAHwEAAwEBAQEBAQEBAQAAAAAAAAECAwQFBgcICQoL/8QAtREAAgECBAQDBAcFBAQAAQJ3AAECAxEEBSExBhJBUQdhcRMiMoEIFEKRobHBCSMzUvAVYnLRChYkNOEl8RcYGRomJygpKjU2Nzg5OkNERUZHSElKU1RVVldYWVpjZGVmZ2hpanN0dXZ3eHl6goOEhYaHiImKkpOUlZaXmJmaoqOkpaanqKmqsrO0tba3uLm6wsPExcbHyMnK0tPU1dbX2Nna4uPk5ebn6Onq8vP09fb3+Pn6/9oADAMBAAIRAxEAPwAooooA/9k=";

        private static ServerData _data;
        private static readonly object Lock = new();
        private static readonly ConcurrentDictionary<string, bool> Tokens = new();
        private static readonly ConcurrentDictionary<Subscriber, bool> Subscribers = new();
        private static readonly Dictionary<int, int> MacroRuns = new();

        public static void Main(string[] args)
        {
            var path = args.FirstOrDefault(a => !a.StartsWith("--")) ?? Path.Combine(AppContext.BaseDirectory, "server.json");
            _data = JsonSerializer.Deserialize<ServerData>(File.ReadAllText(path));
            for (var i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--api") _data.ApiPort = int.Parse(args[i + 1]);
                if (args[i] == "--socket") _data.SocketPort = int.Parse(args[i + 1]);
                if (args[i] == "--http") _data.HttpPort = int.Parse(args[i + 1]);
            }

            var listener = new HttpListener();
            foreach (var port in new[] { _data.ApiPort, _data.SocketPort, _data.HttpPort }.Distinct())
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Print($"listening api={_data.ApiPort} socket={_data.SocketPort} http={_data.HttpPort}");
            Task.Run(() => Accept(listener));

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                if (line.Trim().Length > 0) SendEvent(line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries));
            }
            listener.Stop();
        }

        private static void Print(string text)
        {
            lock (Lock) Console.WriteLine(text);
        }

        private static async Task Accept(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private static async Task Handle(HttpListenerContext context)
        {
            try
            {
                if (context.Request.LocalEndPoint.Port == _data.SocketPort && context.Request.IsWebSocketRequest)
                {
                    await ServeSocket((await context.AcceptWebSocketAsync(null)).WebSocket);
                    return;
                }
                if (!Authorized(context.Request))
                {
                    context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"VideoServer\"");
                    Reply(context, 401, "{\"status\":\"error\"}");
                    return;
                }
                var (status, body, type) = Route(context.Request);
                Reply(context, status, body, type);
            }
            catch (Exception e)
            {
                Print("error " + e.Message);
                try { Reply(context, 500, "{\"status\":\"error\"}"); } catch (Exception) { }
            }
        }

        private static bool Authorized(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ")) return false;
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(':', 2);
            return pair.Length == 2 && _data.Users.TryGetValue(pair[0], out var password) && password == pair[1];
        }

        private static void Reply(HttpListenerContext context, int status, string body, string type = "application/json")
        {
            Reply(context, status, Encoding.UTF8.GetBytes(body), type);
        }

        private static void Reply(HttpListenerContext context, int status, byte[] body, string type)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body);
            context.Response.Close();
        }

        private const string Success = "{\"status\":\"success\"}";
        private static readonly (int, byte[], string) NotFound = (404, Encoding.UTF8.GetBytes("{\"status\":\"error\",\"message\":\"not found\"}"), "application/json");

        private static (int, byte[], string) Json(string body) => (200, Encoding.UTF8.GetBytes(body), "application/json");

        private static (int, byte[], string) Route(HttpListenerRequest request)
        {
            var parts = request.Url.AbsolutePath.Trim('/').Split('/');
            var query = request.QueryString;
            var method = request.HttpMethod;
            if (request.LocalEndPoint.Port == _data.HttpPort && parts[0] == "control" && query["method"] == "get_archive_info")
                return ArchiveInfo(query["id"], query["from"], query["to"]);
            if (parts.Length < 3 || parts[0] != "api") return NotFound;
            var path = string.Join('/', parts.Skip(2));
            lock (Lock)
            {
                if (method == "GET" && path == "persons")
                    return Json(JsonSerializer.Serialize(new { status = "success", data = _data.Users.Keys.Select(u => new { id = u, name = u }) }));
                if (method == "GET" && path == "cameras")
                    return Json(JsonSerializer.Serialize(new
                    {
                        status = "success",
                        data = _data.Cameras.Select(c => new { id = c.Id, name = c.Name, type = "CAM", status = new { state = c.State, enabled = c.Enabled }, settings = new { telemetry_id = c.TelemetryId } })
                    }));
                if (method == "GET" && path == "ws_auth")
                {
                    var token = Guid.NewGuid().ToString("N");
                    Tokens[token] = true;
                    return Json(JsonSerializer.Serialize(new { status = "success", data = new { token } }));
                }
                if (parts[2] == "macros" && parts.Length == 5 && parts[4] == "run" && method == "POST")
                {
                    var number = int.TryParse(parts[3].Split('.').Last(), out var n) ? n : -1;
                    if (!_data.Macros.Contains(number)) return NotFound;
                    MacroRuns[number] = MacroRuns.GetValueOrDefault(number) + 1;
                    Print($"macro {number} run {MacroRuns[number]}");
                    return Json(Success);
                }
                if (parts[2] != "cameras" || parts.Length < 5) return NotFound;
                var camera = _data.Cameras.FirstOrDefault(c => c.Id.ToString() == parts[3]);
                if (camera == null) return NotFound;
                var action = string.Join('/', parts.Skip(4));
                switch (action)
                {
                    case "ptz/move" when method == "POST":
                        camera.PtzMove = $"{query["pan_speed"]},{query["tilt_speed"]},{query["zoom_speed"]}";
                        Print($"camera {camera.Id} ptz move {camera.PtzMove} for {query["duration"]} ms");
                        return Json(Success);
                    case "ptz/presets/recall" when method == "POST":
                        camera.Preset = int.Parse(query["preset"]);
                        Print($"camera {camera.Id} preset {camera.Preset} speed {query["pt_speed"]}");
                        return Json(Success);
                    case "recording/rec" when method == "POST":
                    case "recording/rec_rollback" when method == "POST":
                        camera.Recording = true;
                        camera.RecordStart = query["rollback_time_abs"] ?? DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                        Print($"camera {camera.Id} recording from {camera.RecordStart}");
                        return Json(Success);
                    case "recording/rec_stop" when method == "POST":
                        camera.Recording = false;
                        Print($"camera {camera.Id} recording stopped");
                        return Json(Success);
                }
                if (parts.Length == 6 && parts[4] == "image" && method == "GET")
                {
                    Print($"camera {camera.Id} image {parts[5]}");
                    return (200, Image(camera.Id, parts[5]), "image/jpeg");
                }
                return NotFound;
            }
        }

        /// <summary>The sample frame with a comment segment that names the camera and the time.</summary>
        private static byte[] Image(int camera, string time)
        {
            var jpeg = Convert.FromBase64String(SampleJpeg);
            var comment = Encoding.ASCII.GetBytes($"camera {camera} time {time}");
            var segment = new byte[] { 0xFF, 0xFE, (byte)((comment.Length + 2) >> 8), (byte)(comment.Length + 2) };
            return jpeg.Take(2).Concat(segment).Concat(comment).Concat(jpeg.Skip(2)).ToArray();
        }

        private static (int, byte[], string) ArchiveInfo(string id, string from, string to)
        {
            lock (Lock)
            {
                if (_data.Cameras.All(c => c.Id.ToString() != id)) return NotFound;
                var start = DateTime.ParseExact(from, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                var end = DateTime.ParseExact(to, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                var records = _data.Intervals.GetValueOrDefault(id) ?? new List<Interval>();
                var xml = new StringBuilder("<list>");
                foreach (var r in records.Where(r => DateTime.ParseExact(r.From, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) < end &&
                                                     DateTime.ParseExact(r.To, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) > start))
                    xml.Append($"<archive-info from=\"{r.From}\" to=\"{r.To}\"/>");
                Print($"archive info camera {id} from {from} to {to}");
                return (200, Encoding.UTF8.GetBytes(xml.Append("</list>").ToString()), "text/xml");
            }
        }

        private static async Task ServeSocket(WebSocket socket)
        {
            var subscriber = new Subscriber { Socket = socket };
            var buffer = new byte[65536];
            var authorised = false;
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var received = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (received.MessageType == WebSocketMessageType.Close) break;
                    var message = JsonNode.Parse(Encoding.UTF8.GetString(buffer, 0, received.Count));
                    var type = (string)message?["type"];
                    if (!authorised)
                    {
                        var token = (string)message?["token"];
                        if (type != "auth" || token == null || !Tokens.TryRemove(token, out _))
                        {
                            await Send(subscriber, JsonSerializer.Serialize(new { type = "error", data = new { error = "auth", message = "not authorised" } }));
                            await socket.CloseAsync(WebSocketCloseStatus.PolicyViolation, "not authorised", CancellationToken.None);
                            Print("socket refused");
                            return;
                        }
                        authorised = true;
                        Subscribers[subscriber] = true;
                        Print("socket authorised");
                        continue;
                    }
                    if (type == "subscribe")
                    {
                        lock (subscriber.Rules)
                        {
                            if ((bool?)message["data"]?["clear"] == true) subscriber.Rules.Clear();
                            foreach (var rule in message["data"]?["delete_rules"]?.AsArray() ?? new JsonArray())
                                subscriber.Rules.RemoveAll(r => r.ToJsonString() == rule.ToJsonString());
                            foreach (var rule in message["data"]?["add_rules"]?.AsArray() ?? new JsonArray())
                                subscriber.Rules.Add(rule.DeepClone());
                            Print($"socket subscribed, {subscriber.Rules.Count} rule(s)");
                        }
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                Subscribers.TryRemove(subscriber, out _);
            }
        }

        private static async Task Send(Subscriber subscriber, string text)
        {
            await subscriber.SendLock.WaitAsync();
            try { await subscriber.Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None); }
            finally { subscriber.SendLock.Release(); }
        }

        private static void SendEvent(string[] words)
        {
            var action = words[0];
            var id = words.Length > 1 ? words[1] : "";
            var parameters = new Dictionary<string, string>();
            var source = "CAM";
            lock (Lock)
            {
                var camera = _data.Cameras.FirstOrDefault(c => c.Id.ToString() == id);
                if (camera == null)
                {
                    Print("unknown camera " + id);
                    return;
                }
                switch (action)
                {
                    case "ATTACH":
                        camera.State = "ARMED";
                        break;
                    case "DETACH":
                        camera.State = "DETACHED";
                        break;
                    case "VCA_EVENT":
                        parameters["type"] = words.Length > 2 ? words[2] : "intrusion";
                        parameters["commentText"] = words.Length > 3 ? words[3] : "";
                        break;
                    case "CAR_LP_RECOGNIZED":
                        source = "LPR_CAM";
                        parameters["number"] = words.Length > 2 ? words[2] : "";
                        parameters["direction_id"] = words.Length > 3 ? words[3] : "";
                        parameters["best_view_date_time"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
                        break;
                }
            }
            var now = DateTime.Now;
            var text = JsonSerializer.Serialize(new
            {
                type = "event",
                data = new { action, id, type = source, parameters, time = now.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture), ticks = now.Ticks }
            });
            var sent = 0;
            foreach (var subscriber in Subscribers.Keys)
            {
                bool matches;
                lock (subscriber.Rules)
                    matches = subscriber.Rules.Any(r => (string)r["type"] == source &&
                                                       ((string)r["id"] == null || (string)r["id"] == id) &&
                                                       (r["events"]?.AsArray().Any(e => (string)e == action) ?? false));
                if (!matches) continue;
                Send(subscriber, text).Wait();
                sent++;
            }
            Print($"event {action} {id} sent to {sent} subscriber(s)");
        }
    }
}
