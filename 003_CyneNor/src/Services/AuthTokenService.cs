using CyneNor.Server;
using System;
using System.Net.Http;
using System.Net;
using System.Threading.Tasks;

namespace CyneNor.Services
{
    // Keeps the backend auth token available for API calls.
    public sealed class AuthTokenService
    {
        private const int TokenRequestTimeoutMs = 10000;
        private static readonly AuthTokenService _current = new AuthTokenService();

        private readonly object _sync = new object();
        private string _cachedToken;
        private TaskCompletionSource<string> _pendingTokenTask;
        private bool _isSubscribed;
        private bool _isWaitingForToken;

        private AuthTokenService()
        {
        }

        public static AuthTokenService Current
        {
            get { return _current; }
        }

        public async Task<string> GetTokenAsync(bool forceRefresh = false)
        {
            EnsureSubscribed();

            Task<string> tokenTask;
            lock (_sync)
            {
                if (forceRefresh)
                {
                    _cachedToken = null;
                }

                if (!string.IsNullOrEmpty(_cachedToken))
                {
                    return _cachedToken;
                }

                if (_pendingTokenTask == null)
                {
                    _pendingTokenTask = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                    _isWaitingForToken = true;
                    OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.GetAuthToken });
                }

                tokenTask = _pendingTokenTask.Task;
            }

            string token = await WaitWithTimeoutAsync(tokenTask);
            if (string.IsNullOrEmpty(token))
            {
                throw new InvalidOperationException("Auth token is empty.");
            }

            return token;
        }

        // Performs an authorized GET and transparently retries once when the cached token expired.
        public async Task<HttpResponseMessage> GetAsync(HttpClient client, string url)
        {
            HttpResponseMessage response = await SendAuthorizedGetAsync(client, url, false);
            if (IsInvalidTokenStatus(response.StatusCode))
            {
                response.Dispose();
                response = await SendAuthorizedGetAsync(client, url, true);
            }

            return response;
        }

        private async Task<HttpResponseMessage> SendAuthorizedGetAsync(HttpClient client, string url, bool forceRefresh)
        {
            string token = await GetTokenAsync(forceRefresh);
            client.DefaultRequestHeaders.Remove("Token");
            client.DefaultRequestHeaders.Add("Token", token);
            return await client.GetAsync(url);
        }

        private static bool IsInvalidTokenStatus(HttpStatusCode statusCode)
        {
            return statusCode == HttpStatusCode.Unauthorized || statusCode == HttpStatusCode.NotFound;
        }

        private async Task<string> WaitWithTimeoutAsync(Task<string> tokenTask)
        {
            Task completedTask = await Task.WhenAny(tokenTask, Task.Delay(TokenRequestTimeoutMs));
            if (completedTask == tokenTask)
            {
                return await tokenTask;
            }

            lock (_sync)
            {
                if (ReferenceEquals(_pendingTokenTask?.Task, tokenTask))
                {
                    _pendingTokenTask = null;
                    _isWaitingForToken = false;
                }
            }

            throw new TimeoutException("Timed out while requesting auth token.");
        }

        private void EnsureSubscribed()
        {
            lock (_sync)
            {
                if (_isSubscribed)
                {
                    return;
                }

                OBROZO.Current.OnServerMsg += Current_OnServerMsg;
                _isSubscribed = true;
            }
        }

        private void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
        {
            if (msg.Type != ServerMsgType.AuthToken)
            {
                return;
            }

            TaskCompletionSource<string> pendingTask;
            lock (_sync)
            {
                if (!_isWaitingForToken || _pendingTokenTask == null)
                {
                    return;
                }

                _cachedToken = msg.Text;
                pendingTask = _pendingTokenTask;
                _pendingTokenTask = null;
                _isWaitingForToken = false;
            }

            pendingTask.TrySetResult(_cachedToken);
        }
    }
}
