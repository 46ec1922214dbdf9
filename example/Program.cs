/*
 * Console host for the game. It sets the application settings, then either runs the battle example
 * or registers the Login and Lobby scenes and loads Login. A background thread moves stdin lines
 * into a blocking collection. The main loop runs one engine frame, takes at most one command if no
 * wait is pending, and sleeps 15 ms. "wait" delays later commands by game time, and end of input
 * becomes "quit".
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host: sets the player settings, registers the scenes, loads Login and runs the frame loop,
/// handling one typed command a frame. `battle TYPE...` runs the battle example instead.
/// </summary>
public class Program
{
    public static void Main(string[] args)
    {
        Application.version = "1";
        Application.runInBackground = true;

        // Every argument after "battle" is passed as an event word. The list may be empty.
        if (args.Length > 0 && args[0].Equals("battle"))
        {
            BattleExample.Run(args[1..]);
            return;
        }

        SceneManager.RegisterScene("Login", LoginScene.Build);
        SceneManager.RegisterScene("Lobby", LobbyScene.Build);
        SceneManager.LoadScene("Login");

        BlockingCollection<string> commands = new BlockingCollection<string>();
        // The background thread blocks on ReadLine so frames keep running. IsBackground keeps it
        // from holding the process open.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            // End of input queues "quit", so piped scripts stop the loop.
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        float waitUntil = 0;
        while (true)
        {
            EngineLoop.RunFrame();
            // While a wait is pending, commands stay queued but frames still run. For example,
            // "wait 2" taken at 3.0 s holds the next command until Time.time reaches 5.0.
            if (Time.time >= waitUntil && commands.TryTake(out string command))
            {
                // Splits into at most two parts, the command and the rest. For example, "click
                // LoginButton 1" gives "click" and "LoginButton 1".
                string[] words = command.Trim().Split(' ', 2);
                if (words[0].Equals("quit"))
                {
                    return;
                }
                if (words[0].Equals("wait"))
                {
                    // words[1] must be present and parse as a float.
                    waitUntil = Time.time + float.Parse(words[1]);
                }
                else
                {
                    Run(words[0], words.Length > 1 ? words[1] : "");
                }
            }
            Thread.Sleep(15);
        }
    }

    public static void Run(string command, string argument)
    {
        if (command.Equals("click"))
        {
            string[] words = argument.Split(' ');
            // Without an index, the first active match is clicked.
            Click(words[0], words.Length > 1 ? int.Parse(words[1]) : 0);
        }
        else if (command.Equals("deeplink"))
        {
            Application.ActivateDeepLink(argument);
        }
        else if (command.Equals("screen"))
        {
            // Only root objects start a print; Print descends into children itself.
            foreach (GameObject gameObject in EngineLoop.gameObjects)
            {
                if (gameObject.transform.parent == null)
                {
                    Print(gameObject, 0);
                }
            }
            Console.WriteLine("Clipboard: " + GUIUtility.systemCopyBuffer);
        }
        else if (command.Length > 0)
        {
            Console.WriteLine("Commands: click NAME [N], deeplink URL, wait SECONDS, screen, quit");
        }
    }

    public static void Click(string name, int index)
    {
        // Matches exact names among objects active in the hierarchy, in EngineLoop.gameObjects
        // order. The index picks among duplicates.
        List<GameObject> found = EngineLoop.gameObjects.FindAll(gameObject => gameObject.name.Equals(name) && gameObject.activeInHierarchy);
        // An index past the matches, or a match without a Button, gives null and the "No active
        // button" message.
        Button button = index < found.Count ? found[index].GetComponent<Button>() : null;
        if (button == null)
        {
            Console.WriteLine("No active button " + name + " " + index);
        }
        else if (!button.IsInteractable())
        {
            Console.WriteLine(name + " is off");
        }
        else
        {
            button.onClick.Invoke();
        }
    }

    private static void Print(GameObject gameObject, int depth)
    {
        // Returning here skips an inactive object and its whole subtree.
        if (!gameObject.activeSelf)
        {
            return;
        }
        string line = new string(' ', depth * 2) + gameObject.name;
        TextMeshProUGUI text = gameObject.GetComponent<TextMeshProUGUI>();
        TMP_InputField input = gameObject.GetComponent<TMP_InputField>();
        Image image = gameObject.GetComponent<Image>();
        Button button = gameObject.GetComponent<Button>();
        line += text != null ? " \"" + text.text + "\"" : "";
        line += input != null ? " [input: " + input.text + "]" : "";
        // A missing sprite prints an empty name.
        line += image != null ? " [sprite: " + image.sprite?.name + "]" : "";
        line += button != null ? (button.IsInteractable() ? " [on]" : " [off]") : "";
        Console.WriteLine(line);
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            Print(gameObject.transform.GetChild(i).gameObject, depth + 1);
        }
    }
}
