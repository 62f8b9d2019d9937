// Stand-in for Telegram's Bot API server: answers POST /bot{token}/sendMessage with a message built from the request.
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

// Serves loopback requests on the port in the first argument, each on its own task, and prints
// every accepted message as one JSON line on standard output under a lock.
var port = args.Length > 0 ? int.Parse(args[0]) : 18081;
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.Error.WriteLine($"Telegram Bot API stand-in listening on http://127.0.0.1:{port}/");
var messageId = 0;
var outputLock = new object();
var printOptions = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

while (true)
{
    var context = await listener.GetContextAsync();
    _ = Task.Run(() => Handle(context));
}

async Task Handle(HttpListenerContext context)
{
    var (status, answer) = (404, Error(404, "Not Found: method not found"));
    try
    {
        // Path: /bot{token}/{method}; the token is accepted as it is and never printed.
        var parts = context.Request.Url!.AbsolutePath.Trim('/').Split('/');
        if (parts.Length == 2 && parts[0].StartsWith("bot") && parts[1].Equals("sendMessage", StringComparison.OrdinalIgnoreCase))
        {
            using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
            var body = await reader.ReadToEndAsync();
            (status, answer) = SendMessage(JsonNode.Parse(body.Length > 0 ? body : "{}") as JsonObject ?? new JsonObject());
        }
    }
    catch (JsonException) { (status, answer) = (400, Error(400, "Bad Request: can't parse JSON")); }

    var bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
    context.Response.StatusCode = status;
    context.Response.ContentType = "application/json";
    context.Response.ContentLength64 = bytes.Length;
    await context.Response.OutputStream.WriteAsync(bytes);
    context.Response.Close();
}

(int, JsonObject) SendMessage(JsonObject request)
{
    var chat = request["chat_id"]?.ToString();
    var text = request["text"]?.ToString();
    var parseMode = request["parse_mode"]?.ToString();
    if (string.IsNullOrEmpty(chat)) return (400, Error(400, "Bad Request: chat_id is empty"));
    if (string.IsNullOrEmpty(text)) return (400, Error(400, "Bad Request: message text is empty"));

    long chatId;
    // Any @name gets a hashed id here, whereas the real Bot API resolves the username and answers
    // chat not found when it is unknown.
    if (chat.StartsWith('@')) chatId = ChannelId(chat);
    else if (!long.TryParse(chat, out chatId)) return (400, Error(400, "Bad Request: chat not found"));
    var chatObject = new JsonObject { ["id"] = chatId, ["type"] = chatId > 0 ? "private" : chat.StartsWith('@') || chat.StartsWith("-100") ? "channel" : "group" };
    if (chat.StartsWith('@')) chatObject["username"] = chat[1..];
    var message = new JsonObject
    {
        ["message_id"] = Interlocked.Increment(ref messageId),
        ["date"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
        ["chat"] = chatObject,
        ["text"] = text,
    };
    var line = new JsonObject { ["chat_id"] = chat, ["parse_mode"] = parseMode, ["text"] = text };
    lock (outputLock)
    {
        Console.WriteLine(line.ToJsonString(printOptions));
        Console.Out.Flush();
    }
    return (200, new JsonObject { ["ok"] = true, ["result"] = message });
}

// A stable channel id for "@name": -100 followed by a 10-digit FNV-1a hash of the lower-cased name.
static long ChannelId(string name)
{
    uint hash = 2166136261;
    foreach (var c in name.ToLowerInvariant()) hash = (hash ^ c) * 16777619;
    return -(1_000_000_000_000 + hash);
}

static JsonObject Error(int code, string description) =>
    new() { ["ok"] = false, ["error_code"] = code, ["description"] = description };
