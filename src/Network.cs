/*
 * Keeps one TCP connection to a local bridge on the configured bridge port, with a background
 * thread reading from it in a loop. On each new connection from that thread it first announces its
 * role, H for player 1 and C otherwise, with the configured IP and port. Incoming text is either
 * OK or FAIL, which set GameCore's ackStatus, or a move, which is decoded and handed to GameCore.
 * Both reconnect paths take the same lock before replacing the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Random = UnityEngine.Random;

public class Network : MonoBehaviour
{

    public HandleInputData handleInputData;
    public GameCore gameCore;
    public Config config;
    Socket client;
    /// <summary>
    /// Guards replacing the socket and sending on it.
    /// </summary>
    readonly object clientLock = new object();
    Thread receiveThread;

    IPAddress ipAddress;
    IPEndPoint remoteEP;

    private string data;

    void Awake()
    {
        ipAddress = IPAddress.Parse("127.0.0.1");
        remoteEP = new IPEndPoint(ipAddress, config.bridge_port);
        client = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        try
        {
            receiveThread = new Thread(new ThreadStart(ReceiveData));
            receiveThread.IsBackground = true;
            receiveThread.Start();
        }
        catch (Exception e)
        {
            print(string.Format("exception : {0}", e.ToString()));
        }
    }
    void ReceiveData()
    {
        // Loops for the thread's lifetime; any error closes the socket, so the next pass sees it
        // disconnected and reconnects.
        while (true)
        {

            try
            {
                lock (clientLock)
                {
                    if (!client.Connected)
                    {
                        client = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                        client.Connect(remoteEP);
                        string role = config.playerId == 1 ? "H" : "C";
                        // SendData takes clientLock again; a C# lock can be re-entered by the
                        // thread that holds it, so this does not block.
                        SendData(string.Format("{0},{1},{2}", role, config.IP, config.port));
                    }
                }

                // Receive runs outside the lock, so the main thread can still send while this
                // thread waits; each message is read in one call of at most 1024 bytes, with
                // trailing null characters trimmed.
                byte[] receivedBytes = new byte[1024];
                client.Receive(receivedBytes);
                data = System.Text.Encoding.UTF8.GetString(receivedBytes).TrimEnd('\0');

                if (data == "OK")
                {
                    gameCore.ackStatus = 1;
                    print("ACK");
                }
                else if (data == "FAIL")
                {
                    gameCore.ackStatus = 0;
                    print("NACK");
                }
                else
                {
                    var (player, x, y) = handleInputData.DecodeData(data);

                    if (player != -1)
                    {
                        gameCore.NetworkInput(player, x, y);
                    }
                    else
                    {
                        // Undecodable text closes the connection and is passed to GameCore, which
                        // ends the game.
                        client.Close();
                        gameCore.BadData(data);
                    }
                    print("Move " + data);
                }
                data = "";
            }
            catch (Exception e)
            {
                client.Close();
                print(e.ToString());
            }
        }
    }

    /// <summary>
    /// Called from both the main thread and the receive thread, which take turns on the socket. It
    /// reconnects if needed; failures are only logged.
    /// </summary>
    public void SendData(string message)
    {
        lock (clientLock)
        {
            try
            {
                if (!client.Connected)
                {
                    client = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    client.Connect(remoteEP);
                }
                byte[] sentBytes = System.Text.Encoding.UTF8.GetBytes(message);
                client.Send(sentBytes);
            }
            catch (Exception e)
            {
                client.Close();
                print(e.ToString());
            }
        }
    }

    void OnApplicationQuit()
    {
        // Tells the bridge this player is leaving, before the receive thread's abort closes the
        // socket.
        byte[] sentBytes = System.Text.Encoding.UTF8.GetBytes("CLOSE");
        client.Send(sentBytes);
        receiveThread.Abort();
        client.Close();
    }
}
