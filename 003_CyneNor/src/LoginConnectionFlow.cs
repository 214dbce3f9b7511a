/*
 * Handles the connection side of a login. It replaces a force-disconnected OBROZO with a fresh
 * current one, then connects or retries to the configured server. It also runs a cancellable
 * timeout for each attempt. Read CurrentObrozo after PrepareObrozoForLoginAsync, since the
 * instance may have been swapped.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyneNor
{
	public sealed class LoginConnectionFlow : IDisposable
	{
		private readonly int _loginTimeoutSeconds;
		private OBROZO _obrozo;
		private CancellationTokenSource _loginAttemptTimeoutCts;
		/// <summary>
		/// Increased on each new attempt so a watcher from an older attempt can tell it is stale.
		/// </summary>
		private int _loginAttemptVersion;

		public LoginConnectionFlow(OBROZO obrozo, int loginTimeoutSeconds = 20)
		{
			_obrozo = obrozo ?? throw new ArgumentNullException(nameof(obrozo));
			_loginTimeoutSeconds = loginTimeoutSeconds;
		}

		public OBROZO CurrentObrozo => _obrozo;

		public async Task PrepareObrozoForLoginAsync()
		{
			if (!_obrozo.ForceDisconnect)
				return;

			await _obrozo.DisconnectAsync(null, false);
			_obrozo = new OBROZO(true);
			OBROZO.ChangeCurrent(_obrozo);
		}

		public async Task<bool> EnsureServerConnectionAsync()
		{
			if (_obrozo.IsConnected)
				return true;

			await _obrozo.ConnectAsync(SettingsProgram.ServerIP, SettingsProgram.Port, true);
			if (_obrozo.IsConnected)
				return true;

			// Used only after the single direct connect fails; its result is returned as is.
			return await _obrozo.RetryReconnectAsync(250, 1500, 8, CancellationToken.None);
		}

		public void StartLoginAttemptTimeout(Action onTimeout)
		{
			if (onTimeout == null)
				throw new ArgumentNullException(nameof(onTimeout));

			CancelLoginAttemptTimeout();

			var cts = new CancellationTokenSource();
			_loginAttemptTimeoutCts = cts;
			// A second call makes this 2, so the first watcher sees 1 != 2 and skips its callback.
			int attemptVersion = ++_loginAttemptVersion;

			_ = WatchLoginAttemptTimeoutAsync(attemptVersion, cts.Token, onTimeout);
		}

		public void CancelLoginAttemptTimeout()
		{
			if (_loginAttemptTimeoutCts == null)
				return;

			try
			{
				// Exceptions from registered cancellation callbacks are swallowed so the source is
				// still disposed.
				_loginAttemptTimeoutCts.Cancel();
			}
			catch
			{
			}

			_loginAttemptTimeoutCts.Dispose();
			_loginAttemptTimeoutCts = null;
		}

		private async Task WatchLoginAttemptTimeoutAsync(int attemptVersion, CancellationToken token, Action onTimeout)
		{
			try
			{
				await Task.Delay(TimeSpan.FromSeconds(_loginTimeoutSeconds), token);
			}
			catch (TaskCanceledException)
			{
				return;
			}

			if (token.IsCancellationRequested || attemptVersion != _loginAttemptVersion)
				return;

			onTimeout();
		}

		public void Dispose()
		{
			CancelLoginAttemptTimeout();
		}
	}
}
