// A plain stand-in for the bridge program that the game talks to on 127.0.0.1 at bridge_port,
// which is not part of this project: it pairs a hosting game with the one that joins it and
// hands each move on to the partner, answering OK or FAIL.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class Bridge
{
    static readonly object gate = new object();
    static readonly Dictionary<string, Bridge> hosts = new Dictionary<string, Bridge>();
    Socket socket;
    string hostsAt;
    Bridge partner;

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8001;
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("Bridge on 127.0.0.1:" + port);
        while (true)
        {
            Bridge game = new Bridge { socket = listener.AcceptSocket() };
            new Thread(game.Serve).Start();
        }
    }

    /// <summary>
    /// Reads this game's messages until it closes the connection; each Receive is one message.
    /// </summary>
    void Serve()
    {
        EndPoint sender = socket.RemoteEndPoint;
        byte[] buffer = new byte[1024];
        try
        {
            int count;
            while ((count = socket.Receive(buffer)) > 0)
            {
                string message = Encoding.UTF8.GetString(buffer, 0, count).Trim();
                Console.WriteLine("{0}: {1}", sender, message);
                string[] fields = message.Split(',');
                lock (gate)
                {
                    if (message == "CLOSE" || fields.Length == 3 && (fields[0] == "H" || fields[0] == "C"))
                    {
                        Leave();
                    }
                    if (fields.Length == 3 && fields[0] == "H")
                    {
                        hostsAt = fields[1] + "," + fields[2];
                        hosts[hostsAt] = this;
                    }
                    else if (fields.Length == 3 && fields[0] == "C")
                    {
                        if (hosts.TryGetValue(fields[1] + "," + fields[2], out partner))
                        {
                            partner.partner?.Leave();
                            partner.partner = this;
                        }
                    }
                    else if (message != "CLOSE")
                    {
                        Send(socket, partner != null && Send(partner.socket, message) ? "OK" : "FAIL");
                    }
                }
            }
        }
        catch (SocketException e)
        {
            Console.WriteLine("{0}: {1}", sender, e.Message);
        }
        lock (gate)
        {
            Leave();
        }
        socket.Close();
    }

    static bool Send(Socket to, string message)
    {
        try
        {
            to.Send(Encoding.UTF8.GetBytes(message));
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    /// <summary>
    /// This game is nobody's host or partner any more.
    /// </summary>
    void Leave()
    {
        if (hostsAt != null && hosts.TryGetValue(hostsAt, out Bridge host) && host == this)
        {
            hosts.Remove(hostsAt);
        }
        hostsAt = null;
        if (partner != null)
        {
            partner.partner = null;
            partner = null;
        }
    }
}
