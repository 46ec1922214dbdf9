/*
 * Base for all tests. Its constructor wipes the state a previous test left behind and loads Login.
 * Serve starts a GameServer on a port chosen once per process, and the game's API address is
 * pointed at that port through GAME_API_URL. The helpers find active objects by name, click them
 * and run engine frames until a condition holds. Console output is captured in output until
 * Dispose restores the real console.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

// Starts each test from a clean game: no objects, fresh prefs, the Login scene loaded.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// One port serves every test in the process, so each server must be stopped in Dispose before
    /// the next test's Serve listens on it again.
    /// </summary>
    private static readonly int port = SSOUtil.GetRandomUnusedPort();
    /// <summary>
    /// The real console is saved once, so that Dispose restores it rather than a previous test's
    /// writer.
    /// </summary>
    private static readonly TextWriter console = Console.Out;
    protected readonly StringWriter output = new StringWriter();
    protected GameServer server;

    static GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_API_URL", "http://localhost:" + port + "/game-services/");
    }

    protected GameTest()
    {
        // A copy is iterated, so destroying objects cannot disturb the enumeration.
        foreach (GameObject o in EngineLoop.gameObjects.ToArray())
        {
            UnityEngine.Object.Destroy(o);
        }
        APIHelper.instance = null;
        // Dequeues until null, so no battle event carries over into the next test.
        while (BattleEventHelper.DequeueEvent() != null)
        {
        }
        // A new temporary folder per test makes PlayerPrefs reload, since it reloads whenever the
        // path changes, so every test starts with empty prefs and its own copy of the server data.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        GUIUtility.systemCopyBuffer = "";
        Application.version = "1";
        Application.runInBackground = true;
        // Output is redirected before Login loads, so anything the scene prints lands in output.
        Console.SetOut(output);
        SceneManager.RegisterScene("Login", LoginScene.Build);
        SceneManager.RegisterScene("Lobby", LobbyScene.Build);
        Load("Login");
    }

    public void Dispose()
    {
        server?.Stop();
        Console.SetOut(console);
    }

    /// <summary>
    /// Copies data.json into this test's folder, replacing every occurrence of from with to, so one
    /// test can vary the server data. A test that never calls Serve has no server listening.
    /// </summary>
    protected void Serve(string from = null, string to = null)
    {
        string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"));
        string file = Path.Combine(Application.persistentDataPath, "data.json");
        File.WriteAllText(file, from == null ? json : json.Replace(from, to));
        server = new GameServer(port, file);
        server.Start();
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        EngineLoop.RunFrame();
    }

    protected static bool RunUntil(Func<bool> condition)
    {
        // Runs at most 1000 frames with a 10 ms pause between them, and returns the final check,
        // so callers can assert on it rather than wait forever.
        for (int i = 0; i < 1000 && !condition(); i++)
        {
            EngineLoop.RunFrame();
            Thread.Sleep(10);
        }
        return condition();
    }

    protected static GameObject Find(string name, int index = 0)
    {
        // Only objects active in the hierarchy count, and index picks among those with the same
        // name, giving null when there are too few.
        return EngineLoop.gameObjects.Where(o => o.name == name && o.activeInHierarchy).ElementAtOrDefault(index);
    }

    protected static int Count(string name)
    {
        return EngineLoop.gameObjects.Count(o => o.name == name && o.activeInHierarchy);
    }

    protected static string Text(string name, int index = 0)
    {
        return Find(name, index)?.GetComponent<TextMeshProUGUI>().text;
    }

    protected static void Click(string name, int index = 0)
    {
        Program.Click(name, index);
        EngineLoop.RunFrame();
    }

    // A browser's call to a localhost listener, answered while the test runs frames.
    protected static string Get(string url)
    {
        // The request runs on a worker task while this thread keeps running frames. If RunUntil
        // gives up first, Result blocks until the task ends.
        Task<string> page = Task.Run(() => new HttpClient().GetStringAsync(url));
        RunUntil(() => page.IsCompleted);
        return page.Result;
    }

    protected static SSOController Sso => Find("LoginController").GetComponent<SSOController>();

    protected void SignIn(string query = "code=player&state={0}")
    {
        Click("LoginButton");
        // Waits for the login controller to set its state, then passes it through {0} in the deep
        // link. A query without {0} sends no state.
        RunUntil(() => !string.IsNullOrEmpty(Sso._state));
        Application.ActivateDeepLink("axiequest://auth/callback?" + string.Format(query, Sso._state));
    }

    protected static bool InLobby()
    {
        // True once an active LandExploreNode appears within RunUntil's frame limit.
        return RunUntil(() => Find("LandExploreNode") != null);
    }
}
