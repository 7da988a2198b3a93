/*
 * Drives the game the way Program does, through its scene builders, typed commands and Update
 * frames, while a nested TCP listener stands in for the bridge at the port it writes to
 * config.txt. Each test builds the Menu scene with Start; the network tests then host or join, and
 * Answer plays the bridge's side of each move. Tests run one at a time because they share the
 * static scene list, config.txt and the console.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    [Fact]
    public void MenuWritesConfigFirstThenTakesTheBridgePortFromIt()
    {
        // With config.txt gone, loading the Menu is expected to write the default 8001 that
        // RegisterScenes sets, and after 8123 is written a fresh Start must read it back.
        File.Delete("config.txt");
        Start();
        Assert.Equal("8001", File.ReadAllText("config.txt"));
        File.WriteAllText("config.txt", "8123");
        Start();
        Assert.Equal(8123, Program.Find<SetConfig>().config.bridge_port);
    }

    [Fact]
    public void QuitTellsTheBridgeThePlayerLeaves()
    {
        // The Bridge constructor writes its own port to config.txt, so the hosting game connects
        // to this listener.
        using (Bridge bridge = new Bridge())
        {
            Host(bridge);
            SceneManager.SendToAll("OnApplicationQuit");
            Assert.Equal("CLOSE", bridge.Receive());
        }
    }

    [Fact]
    public void PortTypedAsZeroIsLeftEmptyAndTheMenuStays()
    {
        // Command prints any exception with its stack trace, so capturing the console shows
        // whether CreateHost threw; the finally restores the console for later tests.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Start();
            Program.Command("host 127.0.0.1 0");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal("", Program.Find<SetConfig>().input_port_host.text);
        Assert.Contains("SetConfig.CreateHost", output.ToString());
        Assert.StartsWith("Menu", Program.Screen());
    }

    [Fact]
    public void ConfirmedMovesUntilThreeInARowWin()
    {
        using (Bridge bridge = new Bridge())
        {
            GameCore gameCore = Host(bridge);
            // A move is sent as player,row,column: cell 0 gives "1,0,0", and the opponent's
            // "2,1,0" lands on cell 1×3+0 = 3.
            Program.Command("0");
            Answer(bridge, gameCore, "1,0,0", "OK");
            // The game is expected to echo the opponent's move to the bridge and wait for its
            // answer, just as it does for its own moves.
            bridge.Send("2,1,0");
            Answer(bridge, gameCore, "2,1,0", "OK");
            Program.Command("1");
            Answer(bridge, gameCore, "1,0,1", "OK");
            bridge.Send("2,1,1");
            Answer(bridge, gameCore, "2,1,1", "OK");
            Program.Command("2");
            Answer(bridge, gameCore, "1,0,2", "OK");
            Assert.StartsWith("X X X\nO O .\n. . .\nTurn: O\nPlayer X Winner", Program.Screen());
            SceneManager.SendToAll("OnApplicationQuit");
        }
    }

    [Fact]
    public void RejectedMoveIsTakenBack()
    {
        using (Bridge bridge = new Bridge())
        {
            GameCore gameCore = Host(bridge);
            Program.Command("4");
            Answer(bridge, gameCore, "1,1,1", "FAIL");
            // Value 0 marks an empty cell, so after FAIL the cell is empty again and it is still
            // X's turn.
            Assert.Equal(0, gameCore.places[4].value);
            Assert.StartsWith(". . .\n. . .\n. . .\nTurn: X\n", Program.Screen());
            SceneManager.SendToAll("OnApplicationQuit");
        }
    }

    [Fact]
    public void JoinerPlacesTheHostsMoveThenShowsBadData()
    {
        using (Bridge bridge = new Bridge())
        {
            Start();
            // Joining sends a C message in place of the H that Host checks for; "1,1,2" then lands
            // on cell 1×3+2 = 5.
            Program.Command("join 127.0.0.1 9000");
            Assert.Equal("C,127.0.0.1,9000", bridge.Receive());
            GameCore gameCore = Program.Find<GameCore>();
            bridge.Send("1,1,2");
            Answer(bridge, gameCore, "1,1,2", "OK");
            Assert.Equal(1, gameCore.places[5].value);
            bridge.Send("not a move");
            Assert.True(Until(() => gameCore.finished));
            Assert.EndsWith(": not a move\nCell 0-8 | quit", Program.Screen());
            SceneManager.SendToAll("OnApplicationQuit");
        }
    }

    /// <summary>
    /// RegisterScenes makes a new Config on each call, so every test starts with a Config of its
    /// own.
    /// </summary>
    static void Start()
    {
        Program.RegisterScenes();
        SceneManager.LoadScene("Menu");
    }

    static GameCore Host(Bridge bridge)
    {
        Start();
        // The port field drops the letter, as in "90a0" becoming "900", so the H message carries
        // 9000.
        Program.Command("host 127.0.0.1 90a00");
        Assert.Equal("H,127.0.0.1,9000", bridge.Receive());
        return Program.Find<GameCore>();
    }

    /// <summary>
    /// Runs frames until the game sends the move, then answers it and runs frames until the
    /// game has taken the answer.
    /// </summary>
    static void Answer(Bridge bridge, GameCore gameCore, string move, string answer)
    {
        Assert.True(Until(() => gameCore.waitForAck));
        Assert.Equal(move, bridge.Receive());
        bridge.Send(answer);
        Assert.True(Until(() => !gameCore.waitForAck));
    }

    /// <summary>
    /// Sends Update frames until the condition holds, for five seconds at most.
    /// </summary>
    static bool Until(Func<bool> condition)
    {
        // 250 frames of 20 ms give the five seconds, and the condition is checked once more after
        // the loop.
        for (int frame = 0; frame < 250 && !condition(); frame++)
        {
            SceneManager.SendToAll("Update");
            Thread.Sleep(20);
        }
        return condition();
    }

    /// <summary>
    /// Plays the bridge for one game, on a free loopback port that it writes to config.txt.
    /// </summary>
    sealed class Bridge : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free port.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        Socket socket;

        public Bridge()
        {
            listener.Start();
            File.WriteAllText("config.txt", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
        }

        public string Receive()
        {
            // The game connects only after host or join, so the connection is accepted on the
            // first Receive, waiting at most five seconds.
            if (socket == null)
            {
                Task<Socket> accept = listener.AcceptSocketAsync();
                Assert.True(accept.Wait(5000));
                socket = accept.Result;
                // A missing message then throws after five seconds instead of hanging the test.
                socket.ReceiveTimeout = 5000;
            }
            byte[] buffer = new byte[1024];
            // Like the bridge stub, each Receive is taken as one whole message.
            return Encoding.UTF8.GetString(buffer, 0, socket.Receive(buffer));
        }

        public void Send(string message)
        {
            socket.Send(Encoding.UTF8.GetBytes(message));
        }

        public void Dispose()
        {
            socket?.Close();
            listener.Stop();
        }
    }
}
