// Does the engine's part for the scripts in src/: builds the Menu and Game scenes as the editor
// would wire them, turns typed lines into the menu's buttons and clicks on the board, and runs
// the frames on the stand-in engine (stubs/UnityEngine).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        RegisterScenes();
        SceneManager.LoadScene("Menu");
        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        Thread reader = new Thread(() =>
        {
            string typed;
            while ((typed = Console.ReadLine()) != null)
            {
                lines.Enqueue(typed);
            }
            lines.Enqueue("quit");
        });
        reader.IsBackground = true;
        reader.Start();
        string screen = null;
        while (true)
        {
            while (lines.TryDequeue(out string line))
            {
                if (!Command(line))
                {
                    SceneManager.SendToAll("OnApplicationQuit");
                    return;
                }
            }
            SceneManager.SendToAll("Update");
            if (Screen() != screen)
            {
                screen = Screen();
                Console.WriteLine(screen);
            }
            Thread.Sleep(20);
        }
    }

    /// <summary>
    /// The two scenes, sharing one Config asset.
    /// </summary>
    public static void RegisterScenes()
    {
        Config config = ScriptableObject.CreateInstance<Config>();
        config.bridge_port = 8001;
        SceneManager.scenes["Menu"] = () =>
        {
            GameObject canvas = new GameObject("Canvas");
            SetConfig setConfig = canvas.AddComponent<SetConfig>();
            ValidateInpt validateInpt = canvas.AddComponent<ValidateInpt>();
            setConfig.config = config;
            setConfig.input_ip_host = canvas.AddComponent<TMP_InputField>();
            setConfig.input_port_host = canvas.AddComponent<TMP_InputField>();
            setConfig.input_ip_client = canvas.AddComponent<TMP_InputField>();
            setConfig.input_port_client = canvas.AddComponent<TMP_InputField>();
            foreach (TMP_InputField port in new[] { setConfig.input_port_host, setConfig.input_port_client })
            {
                port.onValueChanged += text => validateInpt.Number(port);
            }
        };
        SceneManager.scenes["Game"] = () =>
        {
            GameObject camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            GameCore gameCore = camera.AddComponent<GameCore>();
            GameObject networkObject = new GameObject("Network");
            Network network = networkObject.AddComponent<Network>();
            network.handleInputData = networkObject.AddComponent<HandleInputData>();
            network.gameCore = gameCore;
            network.config = config;
            gameCore.network = network;
            gameCore.config = config;
            gameCore.X_obj = Prefab("X", new Color { r = 1, a = 1 });
            gameCore.O_obj = Prefab("O", new Color { b = 1, a = 1 });
            gameCore.places = new List<Place>();
            for (int i = 0; i < 9; i++)
            {
                GameObject cell = new GameObject("Place " + i);
                cell.transform.position = new Vector3 { x = i % 3 * 6.5f - 6.5f, y = 6.5f - i / 3 * 6.5f };
                gameCore.places.Add(cell.AddComponent<Place>());
            }
            gameCore.panel_winner = new GameObject("Panel Winner");
            gameCore.winner_text = gameCore.panel_winner.AddComponent<TMP_Text>();
            gameCore.bug_image = new GameObject("Bug Image");
            gameCore.bug_image.AddComponent<Image>();
            gameCore.bug_Text = gameCore.bug_image.AddComponent<TMP_Text>();
            gameCore.bug_images = new List<Sprite> { new Sprite { name = "Bug 1" }, new Sprite { name = "Bug 2" } };
            gameCore.panel_winner.SetActive(false);
            gameCore.bug_image.SetActive(false);
            gameCore.turn_image = new GameObject("Turn Image").AddComponent<Image>();
            gameCore.turn_image.sprite = gameCore.X_obj.GetComponent<SpriteRenderer>().sprite;
        };
    }

    /// <summary>
    /// A piece's prefab, kept out of the scene, with a blank placeholder sprite of that name.
    /// </summary>
    static GameObject Prefab(string name, Color color)
    {
        GameObject prefab = new GameObject(name);
        SceneManager.objects.Remove(prefab);
        SpriteRenderer spriteRenderer = prefab.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = new Sprite { name = name };
        spriteRenderer.sharedMaterial = new Material { color = color };
        return prefab;
    }

    /// <summary>
    /// Does what a typed line says, as the menu's buttons or a click on a cell; false means quit.
    /// An exception from the call is printed, and the program goes on.
    /// </summary>
    public static bool Command(string line)
    {
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        SetConfig setConfig = Find<SetConfig>();
        GameCore gameCore = Find<GameCore>();
        try
        {
            if (setConfig != null && words.Length == 3 && (words[0] == "host" || words[0] == "join"))
            {
                bool host = words[0] == "host";
                Type(host ? setConfig.input_ip_host : setConfig.input_ip_client, words[1]);
                Type(host ? setConfig.input_port_host : setConfig.input_port_client, words[2]);
                if (host)
                {
                    setConfig.CreateHost();
                }
                else
                {
                    setConfig.JoinHost();
                }
            }
            else if (gameCore != null && int.TryParse(line, out int cell) && cell >= 0 && cell < 9)
            {
                gameCore.places[cell].gameObject.SendMessage("OnMouseDown");
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
        return line.Trim() != "quit";
    }

    /// <summary>
    /// Empties the field, then types the text into it one character at a time.
    /// </summary>
    static void Type(TMP_InputField field, string text)
    {
        field.text = "";
        foreach (char c in text)
        {
            field.text += c;
        }
    }

    /// <summary>
    /// The component of that type in the loaded scene, or null.
    /// </summary>
    public static T Find<T>() where T : class
    {
        return SceneManager.objects.Select(obj => obj.GetComponent<T>()).FirstOrDefault(component => component != null);
    }

    /// <summary>
    /// The menu's prompt, or the board drawn from the pieces that stand on each cell, whose turn
    /// it is and the panel that is up.
    /// </summary>
    public static string Screen()
    {
        GameCore gameCore = Find<GameCore>();
        if (gameCore == null)
        {
            return "Menu: host IP PORT | join IP PORT | quit";
        }
        string screen = "";
        for (int i = 0; i < 9; i++)
        {
            Vector3 position = gameCore.places[i].transform.position;
            SpriteRenderer piece = SceneManager.objects.Select(obj => obj.GetComponent<SpriteRenderer>()).FirstOrDefault(renderer => renderer != null && renderer.transform.position.Equals(position));
            screen += (piece == null ? "." : piece.sprite.name) + (i % 3 == 2 ? "\n" : " ");
        }
        screen += "Turn: " + gameCore.turn_image.sprite.name;
        if (gameCore.panel_winner.activeSelf)
        {
            screen += "\n" + gameCore.winner_text.text;
        }
        if (gameCore.bug_image.activeSelf)
        {
            screen += "\n" + gameCore.bug_image.GetComponent<Image>().sprite.name + ": " + gameCore.bug_Text.text;
        }
        return screen + "\nCell 0-8 | quit";
    }
}
