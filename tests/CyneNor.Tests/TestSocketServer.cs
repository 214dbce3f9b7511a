using System;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CyneNor.Tests
{
    /// <summary>A one-client WebSocket server on localhost that sends the frames a test gives it.</summary>
    public sealed class TestSocketServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Task<WebSocket> _accepted;

        public TestSocketServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://localhost:{Port}/");
            _listener.Start();
            _accepted = AcceptAsync();
        }

        public int Port { get; }

        private async Task<WebSocket> AcceptAsync()
        {
            var context = await _listener.GetContextAsync();
            return (await context.AcceptWebSocketAsync(null)).WebSocket;
        }

        public async Task SendAsync(string text)
        {
            var socket = await _accepted;
            await socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
