/*
 * Menu logic that reads the bridge port from config.txt on start, or creates that file containing
 * 8001 and keeps the asset's port. It then fills Config from the host or join fields and opens the
 * Game scene.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SetConfig : MonoBehaviour
{
    public TMP_InputField input_ip_host;
    public TMP_InputField input_port_host;
    public TMP_InputField input_ip_client;
    public TMP_InputField input_port_client;
    public Config config;

    void Start()
    {
        if (!File.Exists("./config.txt"))
        {
            File.WriteAllText("./config.txt", "8001");
        }
        else
        {
            string txt = File.ReadAllText("./config.txt");
            // int.Parse throws if the file holds anything but an integer.
            config.bridge_port = int.Parse(txt);
        }
    }
    /// <summary>
    /// Hosting makes this player 1 and joining makes it player 2; int.Parse throws on a non-numeric
    /// port field.
    /// </summary>
    public void CreateHost()
    {
        config.IP = input_ip_host.text;
        config.port = int.Parse(input_port_host.text);
        config.playerId = 1;
        SceneManager.LoadScene("Game");
    }
    public void JoinHost()
    {
        config.IP = input_ip_client.text;
        config.port = int.Parse(input_port_client.text);
        config.playerId = 2;
        SceneManager.LoadScene("Game");
    }
}
