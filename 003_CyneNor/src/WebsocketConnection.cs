/*
 * Keeps one client WebSocket open to a server that exchanges JSON text, raises each incoming
 * object as a typed event, serializes outgoing objects, and recovers the link after drops.
 * ConnectAsync replaces any earlier socket and starts a background receive loop and a pong
 * watchdog. The loop decodes text into a shared buffer from which complete JSON objects are cut
 * and dispatched through OnDataReceive. Liveness comes from ping and pong times that callers
 * report, and from OS network-change events, which either abort a stale socket or wake a waiting
 * reconnect loop. HandleDisconnect runs RetryReconnectAsync with growing backoff until it
 * reconnects or ForceDisconnect is set.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CyneNor.Server;
using System;
using System.Net.Http;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CyneNor
{
    public class WebsocketConnection
    {
        /// <summary>
        /// Replaced on every ConnectAsync, so code that runs later (receive loop cleanup, sends)
        /// compares against or reads the current instance rather than the one it started with.
        /// </summary>
        protected ClientWebSocket _socket;
        /// <summary>
        /// Shared by connect, receive and send; cancelling it ends the pending ReceiveAsync and any
        /// in-flight send of the current connection.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// ClientWebSocket allows only one outstanding send at a time, so SendAsync takes this
        /// one-slot semaphore around each send.
        /// </summary>
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Persists across WebSocket messages, so a JSON object split over several frames or
        /// messages is joined here before ProcessBufferedMessages cuts it out.
        /// </summary>
        private readonly StringBuilder _receiveBuffer = new StringBuilder();

        public delegate void OnDataTransferHandler(CustomMessageType type, JToken data);
        public delegate void OnDataSentHandler(object sender, ClientMsgType type, int size);

        public event OnDataTransferHandler OnDataReceive;
        public event OnDataSentHandler OnDataSent;

        public event Action OnDisconnect;
        public event Action OnConnectionEstablished;
        public event Action OnConnectionRecovered;
        public bool ForceDisconnect { get; set; } = false;
        public string DumpLog { get; set; } = null;

        public string LastError { get; set; }

        /// <summary>
        /// Endpoint of the last ConnectAsync call, reused by ReconnectAsync and by the TCP
        /// reachability probes.
        /// </summary>
        private string _lastIp = null;
        private int _lastPort = 0;
        private bool _lastSecure = false;
        private bool _isReceiveLoopRunning = false;
        private bool _networkEventSubscribed = false;
        /// <summary>
        /// Set with Interlocked.CompareExchange so a burst of address-change events starts at most
        /// one health check or restore check at a time; each check resets its own flag in finally.
        /// </summary>
        private int _connectionHealthCheckFlag = 0;
        private int _networkRestoreCheckFlag = 0;
        private System.Threading.Timer _pongWatchdog;
        private const int PongWatchdogIntervalSec = 1;
        private const int PongTimeoutSec = 2;

        // Single-shot guard so only one disconnect handler runs per real disconnect.
        private int _handlingDisconnectFlag = 0;

        protected readonly SemaphoreSlim _reconnectLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Cancelled to cut short a backoff wait in WaitForRetryAsync; it is swapped for a fresh
        /// source before cancelling, so later waits link to a source that is not yet cancelled.
        /// </summary>
        private CancellationTokenSource _reconnectWakeCts = new CancellationTokenSource();

        /// <summary>
        /// DateTime.MinValue means no ping has been sent on this connection yet; both values are
        /// reset when a connection opens.
        /// </summary>
        private DateTime _lastPingSentTime = DateTime.MinValue;
        private DateTime _lastPongReceivedTime = DateTime.MinValue;

        public bool IsConnected => _socket?.State == WebSocketState.Open;

        public void NotifyPingSent() => _lastPingSentTime = DateTime.UtcNow;
        public void NotifyPongReceived() => _lastPongReceivedTime = DateTime.UtcNow;

        private void StartPongWatchdog()
        {
            _pongWatchdog?.Dispose();
            _pongWatchdog = new System.Threading.Timer(OnPongWatchdog, null, TimeSpan.FromSeconds(PongWatchdogIntervalSec), TimeSpan.FromSeconds(PongWatchdogIntervalSec));
        }

        private void StopPongWatchdog()
        {
            _pongWatchdog?.Dispose();
            _pongWatchdog = null;
        }

        /// <summary>
        /// Runs on a timer thread every second. It aborts only when a ping is outstanding (pong
        /// older than ping) for at least PongTimeoutSec: with a ping at t=0 and no pong, the tick
        /// at about t=1 sees 1 s and returns, and the tick at about t=2 aborts.
        /// </summary>
        private void OnPongWatchdog(object state)
        {
            // Skips while a reconnect is in progress or the user has disconnected, so the watchdog
            // never aborts a socket being replaced.
            if (!IsConnected || ForceDisconnect || _handlingDisconnectFlag != 0) return;
            if (_lastPingSentTime == DateTime.MinValue) return;
            if (_lastPongReceivedTime >= _lastPingSentTime) return;

            var elapsed = (DateTime.UtcNow - _lastPingSentTime).TotalSeconds;
            if (elapsed < PongTimeoutSec) return;

            Logger.DebugLog($"[PongWatchdog] No pong received {elapsed:F0}s after ping — aborting socket.");
            // Abort makes the receive loop's pending ReceiveAsync fail, so the loop's cleanup
            // raises OnDisconnect.
            _socket?.Abort();
        }

        /// <summary>
        /// Failures are caught and stored in LastError rather than thrown, so callers such as
        /// RetryReconnectAsync must check IsConnected afterwards to learn whether the socket
        /// opened.
        /// </summary>
        public async Task ConnectAsync(string ip, int port, bool secureIfPossible)
        {
            try
            {
                StoreConnectionInfo(ip, port, secureIfPossible);
                SubscribeToNetworkEvents();

                // Reset CTS so prior cancellation doesn't poison a fresh connection.
                _cts.Cancel();
                _cts.Dispose();
                _cts = new CancellationTokenSource();

                // Make sure the previous socket is fully released before we create a new one.
                if (_socket != null)
                {
                    // Close errors are ignored because the old socket may already be aborted; it
                    // is disposed either way.
                    try { await _socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Reconnecting", CancellationToken.None); }
                    catch { }
                    _socket.Dispose();
                    _socket = null;
                }

                _socket = new ClientWebSocket();
                _socket.Options.KeepAliveInterval = TimeSpan.FromSeconds(3);

                // localhost always uses plain ws even when a secure connection is requested.
                var scheme = (secureIfPossible && ip != "localhost") ? "wss" : "ws";
                var uri = new Uri($"{scheme}://{ip}:{port}");

                await _socket.ConnectAsync(uri, _cts.Token);
                if (_socket.State == WebSocketState.Open)
                {
                    // Clearing ping/pong times and leftover buffered text keeps state from the
                    // previous connection from triggering the watchdog or corrupting the first
                    // message.
                    _lastPingSentTime = DateTime.MinValue;
                    _lastPongReceivedTime = DateTime.MinValue;
                    _receiveBuffer.Clear();
                    StartPongWatchdog();
                    // Started without awaiting; the loop is handed this exact socket so its
                    // cleanup can tell whether it still owns the current connection.
                    _ = ReceiveLoopAsync(_socket, _cts.Token);
                    OnConnectionEstablished?.Invoke();
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                Logger.Log("WebSocket error: " + ex.Message + " " + ex.InnerException?.Message);
            }
        }

        public void StoreConnectionInfo(string ip, int port, bool secure)
        {
            _lastIp = ip;
            _lastPort = port;
            _lastSecure = secure;
        }

        /// <summary>
        /// Throws only when no endpoint was ever stored; connection failures are swallowed by
        /// ConnectAsync.
        /// </summary>
        public Task ReconnectAsync()
        {
            if (string.IsNullOrEmpty(_lastIp))
                throw new InvalidOperationException("Reconnect info not set.");

            return ConnectAsync(_lastIp, _lastPort, _lastSecure);
        }

        /// <summary>
        /// Subscribes at most once per instance, however many times ConnectAsync runs.
        /// </summary>
        private void SubscribeToNetworkEvents()
        {
            if (_networkEventSubscribed)
                return;

            _networkEventSubscribed = true;
            System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
            System.Net.NetworkInformation.NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
        }

        private void OnNetworkAvailabilityChanged(object sender, System.Net.NetworkInformation.NetworkAvailabilityEventArgs e)
        {
            // Starts recovery only when the network came back, no socket is open, no recovery is
            // running and the user did not ask to disconnect.
            if (e.IsAvailable && !IsConnected && _handlingDisconnectFlag == 0 && !ForceDisconnect)
            {
                Logger.DebugLog("[Network] Connection restored - attempting reconnect immediately");
                _ = HandleDisconnect();
            }
        }

        private void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            if (ForceDisconnect || string.IsNullOrEmpty(_lastIp))
                return;

            // When connected, a change may have left the socket silently dead, so its health is
            // probed; when disconnected, the probe instead looks for a chance to reconnect sooner.
            if (IsConnected)
            {
                if (Interlocked.CompareExchange(ref _connectionHealthCheckFlag, 1, 0) != 0)
                    return;

                _ = CheckConnectionHealthAsync();
                return;
            }

            if (Interlocked.CompareExchange(ref _networkRestoreCheckFlag, 1, 0) != 0)
                return;

            _ = CheckNetworkRestoredAsync();
        }

        /// <summary>
        /// Waits 400 ms before probing so the probe runs after the change has taken effect. If the
        /// server port accepts a TCP connection, cancelling the old wake source ends the current
        /// backoff wait early.
        /// </summary>
        private async Task CheckNetworkRestoredAsync()
        {
            try
            {
                await Task.Delay(400);
                if (IsConnected || ForceDisconnect)
                    return;

                if (CanConnect(_lastIp, _lastPort, 300))
                {
                    Logger.DebugLog("[NetworkRestored] Server reachable — waking up reconnect loop.");
                    var oldCts = _reconnectWakeCts;
                    _reconnectWakeCts = new CancellationTokenSource();
                    oldCts.Cancel();
                }
            }
            finally
            {
                Interlocked.Exchange(ref _networkRestoreCheckFlag, 0);
            }
        }

        /// <summary>
        /// Probes the server port 400 ms after an address change; if it cannot be reached within
        /// 300 ms the socket is aborted so the receive loop ends and disconnect handling can begin.
        /// </summary>
        private async Task CheckConnectionHealthAsync()
        {
            try
            {
                await Task.Delay(400);
                if (!IsConnected || ForceDisconnect || _handlingDisconnectFlag != 0)
                    return;

                if (!CanConnect(_lastIp, _lastPort, 300))
                {
                    Logger.DebugLog("[NetworkAddressChanged] Server unreachable after network change — aborting socket.");
                    _socket?.Abort();
                }
            }
            finally
            {
                Interlocked.Exchange(ref _connectionHealthCheckFlag, 0);
            }
        }

        /// <summary>
        /// Reports only whether any network interface is up, not whether the server is reachable;
        /// an exception counts as unavailable.
        /// </summary>
        private bool IsInternetAvailable()
        {
            try
            {
                return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Blocks the calling thread for up to timeoutMs. It returns false on timeout, refused
        /// connection or any exception (Task.Wait wraps failures in AggregateException), and the
        /// using block closes the probe connection.
        /// </summary>
        private bool CanConnect(string host, int port, int timeoutMs = 500)
        {
            try
            {
                using (var tcp = new System.Net.Sockets.TcpClient())
                {
                    var task = tcp.ConnectAsync(host, port);
                    return task.Wait(timeoutMs) && tcp.Connected;
                }
            }
            catch
            {
                return false;
            }
        }

        // Waits for either the local backoff delay to elapse OR for _reconnectWakeCts
        // to be canceled (via NetworkChange \u2192 OnNetworkAddressChanged). Returns true
        // if the wait was cut short by a wake event.
        private async Task<bool> WaitForRetryAsync(int delayMs, CancellationToken token)
        {
            // A zero delay returns at once without waiting, which is how the first retry in
            // HandleDisconnect runs immediately.
            if (delayMs <= 0)
                return false;

            using (var linked = CancellationTokenSource.CreateLinkedTokenSource(token, _reconnectWakeCts.Token))
            {
                try
                {
                    await Task.Delay(delayMs, linked.Token);
                    return false;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation from the caller's token is rethrown; only a wake from
                    // _reconnectWakeCts is reported as true.
                    if (token.IsCancellationRequested)
                        throw;
                    return true;
                }
            }
        }

        /// <summary>
        /// Returns true once connected, false on caller cancellation, ForceDisconnect, or after
        /// maxAttempts tries (a negative value means no limit). The delay grows by 500 ms only
        /// after a full wait: from 0 it goes to 500, 1000, 1500 and so on up to maxDelayMs. A wait
        /// cut short by a network wake leaves the delay unchanged.
        /// </summary>
        public async Task<bool> RetryReconnectAsync(int initialDelayMs = 0, int maxDelayMs = 30000, int maxAttempts = -1, CancellationToken token = default)
        {
            int delay = initialDelayMs;
            int attempt = 0;

            while (maxAttempts < 0 || attempt < maxAttempts)
            {
                if (IsConnected)
                    return true;

                if (token.IsCancellationRequested || ForceDisconnect)
                    return false;

                attempt++;
                Logger.DebugLog($"[RetryReconnect] Attempt #{attempt}...");

                // With no network the wait is capped at 1 s, so a returning interface is noticed
                // quickly even when the backoff has grown large.
                if (!IsInternetAvailable())
                {
                    Logger.DebugLog($"[RetryReconnect] No network available.");
                    if (!await WaitForRetryAsync(Math.Min(delay, 1000), token))
                        delay = Math.Min(delay + 500, maxDelayMs);
                    continue;
                }

                // A cheap TCP probe comes before the full WebSocket handshake, so an unreachable
                // server costs at most 500 ms per attempt.
                bool serverReachable = CanConnect(_lastIp, _lastPort, 500);

                if (!serverReachable)
                {
                    Logger.DebugLog($"[RetryReconnect] TCP port not connectable.");
                    if (!await WaitForRetryAsync(delay, token))
                        delay = Math.Min(delay + 500, maxDelayMs);
                    continue;
                }

                try
                {
                    await ReconnectAsync();

                    if (IsConnected)
                    {
                        Logger.DebugLog("[RetryReconnect] Reconnected successfully.");
                        return true;
                    }
                    else
                    {
                        LastError = "ReconnectAsync did not open WebSocket.";
                    }
                }
                catch (Exception ex)
                {
                    LastError = "ReconnectAsync failed: " + ex.Message;
                }

                Logger.DebugLog($"[RetryReconnect] {LastError}");
                if (!await WaitForRetryAsync(delay, token))
                    delay = Math.Min(delay + 500, maxDelayMs);
            }

            // Reached only when maxAttempts is non-negative and used up.
            LastError = $"Failed to reconnect after {attempt} attempts.";
            Logger.DebugLog($"[RetryReconnect] {LastError}");
            return false;
        }


        /// <summary>
        /// Reads frames into a fixed 4096-byte buffer. The Decoder keeps state between reads, so a
        /// multi-byte UTF-8 character split across two reads is still decoded correctly.
        /// </summary>
        private async Task ReceiveLoopAsync(ClientWebSocket socket, CancellationToken token)
        {
            var buffer = new byte[4096];
            var decoder = Encoding.UTF8.GetDecoder();
            var chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
            _isReceiveLoopRunning = true;
            try
            {
                // Ends when the socket leaves Open, the token is cancelled, a close frame arrives
                // or the socket faults; all of these lead to the finally block.
                while (socket.State == WebSocketState.Open && !token.IsCancellationRequested)
                {
                    try
                    {
                        WebSocketReceiveResult result;
                        do
                        {
                            result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), token);
                            int charCount = decoder.GetChars(buffer, 0, result.Count, chars, 0);
                            _receiveBuffer.Append(chars, 0, charCount);
                        } while (!result.EndOfMessage);

                        if (result.MessageType == WebSocketMessageType.Close)
                        {
                            await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Closed by client", token);
                            return;
                        }

                        // Parsing runs after each complete WebSocket message, but the buffer may
                        // still hold part of an object, which waits for later messages.
                        ProcessBufferedMessages();
                    }
                    catch (WebSocketException)
                    {
                        return;
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                Logger.Log("Unexpected WebSocket receive error: " + ex.Message);
            }
            finally
            {
                // A loop whose socket has been replaced by a newer ConnectAsync skips cleanup, so
                // it cannot stop the new watchdog or report a false disconnect.
                if (socket == _socket)
                {
                    _isReceiveLoopRunning = false;
                    StopPongWatchdog();
                    OnDisconnect?.Invoke();
                }
            }
        }

        /// <summary>
        /// Two guards keep recovery single: the flag rejects concurrent callers at once, and the
        /// semaphore is tried without waiting. Both are released in finally, even on early returns.
        /// </summary>
        private async Task HandleDisconnect()
        {
            if (ForceDisconnect)
                return;

            if (Interlocked.CompareExchange(ref _handlingDisconnectFlag, 1, 0) != 0)
                return;

            bool lockAcquired = false;
            try
            {
                if (!await _reconnectLock.WaitAsync(0))
                    return;

                lockAcquired = true;

                // Waits for the old receive loop to finish its cleanup (watchdog stop,
                // OnDisconnect) before a new connection is made.
                while (_isReceiveLoopRunning)
                    await Task.Delay(10);

                if (IsConnected)
                    return;

                // maxAttempts<0 → retry until success or ForceDisconnect. Backoff is
                // capped at 30 s.
                bool success = await RetryReconnectAsync(
                    initialDelayMs: 0,
                    maxDelayMs: 30000,
                    maxAttempts: -1
                );

                if (success)
                    OnConnectionRecovered?.Invoke();
            }
            finally
            {
                if (lockAcquired)
                    _reconnectLock.Release();

                Interlocked.Exchange(ref _handlingDisconnectFlag, 0);
            }
        }

        /// <summary>
        /// Cuts complete top-level JSON objects out of the buffer by counting braces, ignoring
        /// braces inside string literals and escaped quotes. Example: for the text x{"a":"}"}{"b",
        /// the scan starts at index 1, skips the quoted }, reaches depth 0 at index 9, and passes
        /// {"a":"}"} on. It removes the first 10 characters, including the stray x, and leaves {"b"
        /// buffered because it has no closing brace.
        /// </summary>
        private void ProcessBufferedMessages()
        {
            while (true)
            {
                var text = _receiveBuffer.ToString();
                int start = text.IndexOf('{');
                if (start == -1) return;

                int depth = 0, end = -1;
                bool inString = false, escaped = false;
                for (int i = start; i < text.Length; i++)
                {
                    char c = text[i];
                    if (inString)
                    {
                        if (escaped) escaped = false;
                        else if (c == '\\') escaped = true;
                        else if (c == '"') inString = false;
                        continue;
                    }
                    if (c == '"') inString = true;
                    else if (c == '{') depth++;
                    else if (c == '}') depth--;
                    if (depth == 0) { end = i; break; }
                }

                if (end == -1) return; // incomplete JSON, wait for more

                try
                {
                    string jsonCandidate = text.Substring(start, end - start + 1);
                    // Removal happens before dispatch, so the consumed text is gone even if
                    // processing throws.
                    _receiveBuffer.Remove(0, end + 1); // remove only once
                    ProcessReceivedMessage(jsonCandidate);
                }
                catch (JsonReaderException jex)
                {
                    Logger.DebugLog("[WebSocket] Malformed JSON discarded: " + jex.Message);
                    if (_receiveBuffer.Length > 0)
                        _receiveBuffer.Remove(0, 1);
                }
                catch (Exception ex)
                {
                    Logger.Log("[WebSocket] Unexpected error processing message: " + ex.Message);
                    // On any other error the whole buffer is dropped, losing any partial object
                    // that followed.
                    _receiveBuffer.Clear();
                }
            }
        }

        /// <summary>
        /// The Response property gives both the message type name and the key of its payload:
        /// {"Response":"X","X":{...}} raises type X with the value of X. A missing or blank
        /// Response is ignored, and an unknown name fails Enum.Parse and is only logged.
        /// </summary>
        private void ProcessReceivedMessage(string jsonData)
        {
            try
            {
                JToken json = JObject.Parse(jsonData);
                var responseToken = json["Response"]?.ToString();

                if (string.IsNullOrWhiteSpace(responseToken))
                    return;

                var type = (CustomMessageType)Enum.Parse(typeof(CustomMessageType), responseToken);
                json = json[responseToken];

                OnDataReceive?.Invoke(type, json);
            }
            catch (Exception ex)
            {
                Logger.Log("Error processing message: " + jsonData + ", Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Fire-and-forget; send errors are logged by SendAsync and never reach the caller.
        /// </summary>
        public void Send(ClientMsg msg)
        {
            if (msg == null) throw new ArgumentNullException(nameof(msg));
            _ = SendAsync(msg, msg.Type);
        }

        /// <summary>
        /// Messages are dropped silently when not connected, after a user disconnect, or when data
        /// is null.
        /// </summary>
        public async Task SendAsync<T>(T data, ClientMsgType msgType)
        {
            if (!IsConnected || ForceDisconnect || data == null)
                return;

            string jsonString = JObject.FromObject(data).ToString(Newtonsoft.Json.Formatting.None);
            var encoded = Encoding.UTF8.GetBytes(jsonString);

            try
            {
                await _sendLock.WaitAsync();

                // The state is checked again after taking the lock, because the socket may have
                // closed while this send waited for another.
                if (_socket.State != WebSocketState.Open)
                    return;

                await _socket.SendAsync(new ArraySegment<byte>(encoded), WebSocketMessageType.Text, true, _cts.Token);
                // Reports the UTF-8 byte count actually sent, not the character count.
                OnDataSent?.Invoke(this, msgType, encoded.Length);
            }
            catch (Exception ex)
            {
                Logger.Log("Send error: " + ex.Message);
            }
            finally
            {
                _sendLock.Release();
            }
        }

        /// <summary>
        /// With allowReconnect false, ForceDisconnect blocks the watchdog, network handlers and
        /// retry loop; passing true closes the socket but leaves recovery enabled.
        /// </summary>
        public async Task DisconnectAsync(string reason = null, bool allowReconnect = false)
        {
            ForceDisconnect = !allowReconnect;

            StopPongWatchdog();

            // Captured before closing: a running loop raises OnDisconnect from its own cleanup, so
            // this method raises it only when no loop is running, and the event fires once.
            bool loopRunning = _isReceiveLoopRunning;
            if (_socket?.State == WebSocketState.Open)
            {
                try
                {
                    // Sends the close frame without waiting for the server's reply; cancelling the
                    // token next then ends the receive loop.
                    await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, reason, _cts.Token);
                }
                catch (Exception ex)
                {
                    Logger.Log("Closing socket error: " + ex.Message);
                }
            }
            _cts.Cancel();

            if (!loopRunning)
                OnDisconnect?.Invoke();
        }

        /// <summary>
        /// Cancels the current connection's token, which ends the receive loop and any pending
        /// send, without setting ForceDisconnect.
        /// </summary>
        public void CancelPendingOperations()
        {
            _cts.Cancel();
        }

    }
}
