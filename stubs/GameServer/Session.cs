using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using CyneNor.Models;
using CyneNor.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyneNor.GameServer
{
    /// <summary>One client connection: reads its ClientMsg frames and queues the frames it is sent.</summary>
    public sealed class Session
    {
        private readonly Lobby _lobby;
        private readonly WebSocket _socket;
        private readonly Channel<string> _outbox = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });

        public Session(Lobby lobby, WebSocket socket, string host)
        {
            _lobby = lobby;
            _socket = socket;
            Host = host;
        }

        /// <summary>Serializes what the stand-in sends: the client's models, spells written by their own values.</summary>
        public static JsonSerializer Json { get; } = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new PlayerSpellConverter() } });

        public string Host { get; }

        public Account Account { get; set; }

        public async Task RunAsync()
        {
            var writer = WriteLoopAsync();
            var buffer = new byte[8192];
            try
            {
                while (_socket.State == WebSocketState.Open)
                {
                    using var frame = new MemoryStream();
                    WebSocketReceiveResult result;
                    do
                    {
                        result = await _socket.ReceiveAsync(buffer, CancellationToken.None);
                        frame.Write(buffer, 0, result.Count);
                    } while (!result.EndOfMessage);

                    if (result.MessageType == WebSocketMessageType.Close)
                        break;

                    JObject json;
                    ClientMsg msg;
                    try
                    {
                        json = JObject.Parse(Encoding.UTF8.GetString(frame.ToArray()));
                        msg = json.ToObject<ClientMsg>();
                    }
                    catch (JsonException ex)
                    {
                        _lobby.Log("unreadable frame: " + ex.Message);
                        continue;
                    }
                    _lobby.Handle(this, msg, json);
                }
            }
            catch (Exception ex) when (ex is WebSocketException || ex is OperationCanceledException)
            {
            }
            finally
            {
                _lobby.Disconnected(this);
                _outbox.Writer.TryComplete();
                await writer;
            }
        }

        private async Task WriteLoopAsync()
        {
            try
            {
                await foreach (var frame in _outbox.Reader.ReadAllAsync())
                    await _socket.SendAsync(Encoding.UTF8.GetBytes(frame), WebSocketMessageType.Text, true, CancellationToken.None);

                if (_socket.State == WebSocketState.CloseReceived)
                    await _socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
            }
            catch (WebSocketException)
            {
            }
        }

        public void Send(CustomMessageType type, object payload)
        {
            var name = type.ToString();
            var frame = new JObject
            {
                ["Response"] = name,
                [name] = payload == null ? JValue.CreateNull() : JToken.FromObject(payload, Json)
            };
            _outbox.Writer.TryWrite(frame.ToString(Newtonsoft.Json.Formatting.None));
        }

        public void Send(params ServerMsg[] msgs)
        {
            Send(CustomMessageType.ServerMsg, msgs);
        }
    }

    /// <summary>A spell's display name and description are read from the client's own settings, so only its values are written.</summary>
    public sealed class PlayerSpellConverter : JsonConverter<PlayerSpell>
    {
        public override bool CanRead => false;

        public override void WriteJson(JsonWriter writer, PlayerSpell value, JsonSerializer serializer)
        {
            JObject.FromObject(new { value.SpellVariant, value.Status, value.ShowSpell, value.UseSpellAgainst }).WriteTo(writer);
        }

        public override PlayerSpell ReadJson(JsonReader reader, Type objectType, PlayerSpell existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
