// Stand-in for the game's backend server, used to run and test the client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public class GameServer
{
    private const string Root = "/game-services/";

    private readonly int port;
    private readonly JsonObject db;
    private readonly Dictionary<string, JsonNode> tokens = new Dictionary<string, JsonNode>();
    private HttpListener listener;

    // Usage: GameServer PORT [DATA_FILE]; it serves until the process is stopped.
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5123;
        string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data.json");
        new GameServer(port, dataFile).Start();
        Console.WriteLine("GameServer listening on http://localhost:" + port + Root);
        Thread.Sleep(Timeout.Infinite);
    }

    public GameServer(int port, string dataFile)
    {
        this.port = port;
        db = JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
    }

    public void Start()
    {
        listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:" + port + Root);
        listener.Start();
        listener.BeginGetContext(Serve, null);
    }

    public void Stop()
    {
        listener.Close();
    }

    // The next request is taken once this one is answered, so the in-memory data needs no locking.
    private void Serve(IAsyncResult result)
    {
        try
        {
            HttpListenerContext ctx = listener.EndGetContext(result);
            try
            {
                Handle(ctx);
            }
            catch (Exception)
            {
                ctx.Response.Abort();
            }
            listener.BeginGetContext(Serve, null);
        }
        catch (Exception)
        {
            // The listener was stopped.
        }
    }

    private void Handle(HttpListenerContext ctx)
    {
        HttpListenerRequest req = ctx.Request;
        string name = req.Url.AbsolutePath.Replace(Root, "").TrimEnd('/');
        if (req.HttpMethod == "GET" && name == "check-heartbeat")
        {
            Send(ctx, 200, "text/plain", "OK");
            return;
        }
        JsonObject body = ReadBody(req);
        JsonObject reply = req.HttpMethod != "POST" ? null : name switch
        {
            "list-settings" => ListSettings(),
            "get-token-account" => SignIn(Str(body, "code"), "1", "Unknown code"),
            "get-account-by-access-token" => SignIn(Str(body, "token"), "2", "Invalid token"),
            "get-account-by-token" => CheckToken(Str(body, "token")),
            "move-explore" or "camp-explore" or "harvest-explore" => Explore(name, req.Headers["Authorization"], body["data"] as JsonObject ?? new JsonObject()),
            _ => null,
        };
        if (reply == null)
        {
            Send(ctx, 404, "text/plain", "Not found");
            return;
        }
        Send(ctx, 200, "application/json", reply.ToJsonString());
    }

    private JsonObject ListSettings()
    {
        JsonArray list = new JsonArray();
        foreach (KeyValuePair<string, JsonNode> pair in (JsonObject)db["settings"])
        {
            list.Add(new JsonObject { ["key"] = pair.Key, ["value"] = pair.Value?.ToString() });
        }
        return Result("0", "OK", new JsonObject { ["listClientSettings"] = list });
    }

    // A sign-in code and a hub token both name an account entry by its "code".
    private JsonObject SignIn(string code, string unknownCode, string unknownMessage)
    {
        JsonNode entry = Find((JsonArray)db["accounts"], node => code != "" && Str(node, "code") == code);
        if (entry == null)
        {
            return Result(unknownCode, unknownMessage);
        }
        if (entry["blocked"]?.ToString() == "true")
        {
            return Result("2", "Account is blocked");
        }
        if (entry["account"]?["wallet"] == null)
        {
            return Result("3", "Account has no wallet");
        }
        string token = Guid.NewGuid().ToString("N");
        tokens[token] = entry;
        return TokenReply(token, entry);
    }

    private JsonObject CheckToken(string token)
    {
        return tokens.TryGetValue(token, out JsonNode entry) ? TokenReply(token, entry) : Result("2", "Invalid token");
    }

    private static JsonObject TokenReply(string token, JsonNode entry)
    {
        return Result("0", "OK", new JsonObject { ["accessToken"] = token, ["account"] = entry["account"].DeepClone() });
    }

    private JsonObject Explore(string name, string auth, JsonObject data)
    {
        string token = auth != null && auth.StartsWith("Bearer ") ? auth.Substring(7).Trim() : "";
        if (!tokens.TryGetValue(token, out JsonNode entry))
        {
            return Result("2", "Invalid access token");
        }
        JsonObject account = (JsonObject)entry["account"];
        JsonArray sessions = (JsonArray)account["exploreSessions"];
        string id = Str(data, "sessionId");
        JsonNode session = Find(sessions, node => id != "" && Str(node["exploreSession"], "id") == id);
        if (session == null)
        {
            return Result("1", "Explore session not found");
        }
        JsonObject explore = (JsonObject)session["exploreSession"];
        JsonObject map = (JsonObject)explore["cachedData"];
        return name == "move-explore" ? Move(explore, map, Int(data, "x"), Int(data, "y"))
            : name == "camp-explore" ? Camp(account, explore, map) : Harvest(account, sessions, session, map);
    }

    private JsonObject Move(JsonObject explore, JsonObject map, int x, int y)
    {
        if (Int(map, "stamina") <= 0)
        {
            return Result("1", "Not enough stamina");
        }
        if (Int(map, "health") <= 0)
        {
            return Result("1", "Not enough health");
        }
        Add(map, "turn", 1);
        Add(map, "stamina", -1);
        JsonArray nodes = (JsonArray)map["nodes"];
        JsonArray loot = (JsonArray)map["lootData"];
        JsonArray changed = new JsonArray();
        int damage = 0;
        JsonNode tile = Find(nodes, node => Int(node, "xPos") == x && Int(node, "yPos") == y);
        int status = tile == null ? -1 : Int(tile, "status");
        string drop = tile == null ? "" : Str(tile, "dropType");
        if (status == 0)
        {
            tile["status"] = drop == "Shrine" ? 2 : drop == "BossChimera" ? 3 : 1;
            damage = drop == "Trap" ? 2 : 0;
            if (drop == "Item")
            {
                AddItem(loot, Str(tile, "itemName"), Int(tile, "itemQuantity"));
            }
            changed.Add(tile.DeepClone());
        }
        else if (status == 2 && drop == "Shrine")
        {
            tile["status"] = 1;
            map["health"] = Math.Min(Int(map, "health") + 2, Int(map, "totalHealth"));
            map["stamina"] = Math.Min(Int(map, "stamina") + 2, Int(map, "totalStamina"));
            changed.Add(tile.DeepClone());
        }
        else if ((status == 1 || status == 3) && drop == "Chimera")
        {
            damage = 1;
            int axp = Int(db, "axpPerChimera");
            tile["status"] = 1;
            tile["dropType"] = "Item";
            tile["itemName"] = "AXP";
            tile["itemQuantity"] = axp;
            AddItem(loot, "AXP", axp);
            changed.Add(tile.DeepClone());
        }
        else if (status == 3 && drop == "BossChimera")
        {
            damage = 3;
            tile["status"] = 1;
            if (Str(tile, "itemName") != "" && Int(tile, "itemQuantity") > 0)
            {
                tile["dropType"] = "Item";
                AddItem(loot, Str(tile, "itemName"), Int(tile, "itemQuantity"));
            }
            changed.Add(tile.DeepClone());
            foreach (JsonNode node in nodes)
            {
                if (Int(node, "status") == 3 && Str(node, "dropType") == "None")
                {
                    node["status"] = 0;
                    changed.Add(node.DeepClone());
                }
            }
        }
        map["health"] = Math.Max(0, Int(map, "health") - damage);
        return Result("0", "OK", new JsonObject { ["exploreSession"] = explore.DeepClone(), ["nodesExplored"] = changed });
    }

    private JsonObject Camp(JsonObject account, JsonObject explore, JsonObject map)
    {
        int cost = Int(db, "campGemCost");
        if (Int(account["wallet"], "gemAmount") < cost)
        {
            return Result("1", "Not enough gems");
        }
        Add(account["wallet"], "gemAmount", -cost);
        map["stamina"] = Int(map, "totalStamina");
        map["health"] = Int(map, "totalHealth");
        return Result("0", "OK", explore.DeepClone());
    }

    private JsonObject Harvest(JsonObject account, JsonArray sessions, JsonNode session, JsonObject map)
    {
        JsonArray loot = (JsonArray)map["lootData"];
        foreach (JsonNode item in loot)
        {
            if (Str(item, "itemName") == "Gem")
            {
                Add(account["wallet"], "gemAmount", Int(item, "quantity"));
            }
            else
            {
                AddItem((JsonArray)account["items"], Str(item, "itemName"), Int(item, "quantity"));
            }
        }
        sessions.Remove(session);
        return Result("0", "OK", new JsonObject { ["obtainedItems"] = loot.DeepClone() });
    }

    // Merges a quantity into a list of {itemName, quantity} by itemName.
    private static void AddItem(JsonArray list, string itemName, int quantity)
    {
        if (itemName == "")
        {
            return;
        }
        JsonNode item = Find(list, node => Str(node, "itemName") == itemName);
        if (item != null)
        {
            Add(item, "quantity", quantity);
        }
        else
        {
            list.Add(new JsonObject { ["itemName"] = itemName, ["quantity"] = quantity });
        }
    }

    private static void Add(JsonNode node, string key, int amount)
    {
        node[key] = Int(node, key) + amount;
    }

    private static JsonNode Find(JsonArray list, Func<JsonNode, bool> match)
    {
        foreach (JsonNode node in list)
        {
            if (match(node))
            {
                return node;
            }
        }
        return null;
    }

    private static JsonObject Result(string code, string message, JsonNode data = null)
    {
        return new JsonObject { ["resultCode"] = code, ["resultMessage"] = message, ["data"] = data };
    }

    private static string Str(JsonNode node, string key)
    {
        JsonNode value = node is JsonObject ? node[key] : null;
        return value is JsonValue ? value.ToString() : "";
    }

    private static int Int(JsonNode node, string key)
    {
        return int.TryParse(Str(node, key), out int n) ? n : 0;
    }

    private static JsonObject ReadBody(HttpListenerRequest req)
    {
        try
        {
            return JsonNode.Parse(new StreamReader(req.InputStream).ReadToEnd()) as JsonObject ?? new JsonObject();
        }
        catch (Exception)
        {
            return new JsonObject();
        }
    }

    private static void Send(HttpListenerContext ctx, int status, string type, string text)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = type;
        ctx.Response.Close(Encoding.UTF8.GetBytes(text), true);
    }
}
