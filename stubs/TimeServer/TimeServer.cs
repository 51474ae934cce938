// Stand-in for the public network time server that TimeManager asks for the date: an HTTP server on
// 127.0.0.1 that answers any GET, also one sent through it as a proxy, with "0=" and the Unix seconds
// of the moment it is asked. The proxy variable (HTTP_PROXY) points the game's request at it.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class TimeServer
{
    static TcpListener listener;

    /// <summary>Listens on the port (0: a free one) and returns the port.</summary>
    public static int Start(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        _ = Serve(listener);
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    public static void Stop() => listener.Stop();

    static async Task Serve(TcpListener server)
    {
        while (true)
        {
            using TcpClient client = await server.AcceptTcpClientAsync();
            NetworkStream stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
            string body = "0=" + DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: "
                + body.Length + "\r\nConnection: close\r\n\r\n" + body));
        }
    }
}
