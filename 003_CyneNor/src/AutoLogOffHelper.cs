/*
 * Logs an idle user off in two timed stages. A warning timer fires 30 seconds before the
 * configured timeout and raises the warning event, then a 30-second timer raises the auto-logoff
 * event. ResetLogoffTimer cancels the second stage and restarts the first. All state is static:
 * StartAutoLogoffOption must run first, and after any logoff the helper stays inactive until it is
 * called again. Both timers are Windows Forms timers, so their ticks run on the UI message loop.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using CyneNor.Server;

namespace CyneNor
{
    internal class AutoLogOffHelper
    {
        private const int WarningSeconds = 30;

        private static Timer _warningTimer;
        private static Timer _logoutTimer;
        /// <summary>
        /// Blocks repeated logoffs, and only StartAutoLogoffOption clears it.
        /// </summary>
        private static bool _isLoggingOff;
        private static bool _isActive;
        /// <summary>
        /// Milliseconds from the last reset until the warning fires.
        /// </summary>
        private static int _warningInterval;

        public static event AutoLogOff AutoLogOffEvent;
        public static event ManualLogOff ManualLogOffEvent;
        public static event AutoLogOffWarning AutoLogOffWarningEvent;

        public delegate void AutoLogOff();
        public delegate void ManualLogOff();
        public delegate void AutoLogOffWarning(int secondsUntilLogout);

        public AutoLogOffHelper()
        {
        }

        public static void StartAutoLogoffOption(int logOffMinutes)
        {
            _isActive = false;
            StopWarningTimer();
            StopLogoutTimer();

            // Warning is shown 30s before logout. Keep logoff timeout above that and Timer.Interval range.
            long warningIntervalMs = logOffMinutes * 60L * 1000L - WarningSeconds * 1000L;
            // For example, 5 minutes gives 300000 - 30000 = 270000 ms. Timeouts of zero minutes or
            // fewer give a value at or below 0, and very large ones exceed the int range of
            // Timer.Interval. Both are rejected, and the helper stays inactive.
            if (warningIntervalMs <= 0 || warningIntervalMs > int.MaxValue)
            {
                Logger.Log($"Cannot start auto-logoff: invalid inactivity timeout ({logOffMinutes} minutes).", null, false);
                return;
            }

            _warningInterval = (int)warningIntervalMs;
            _isLoggingOff = false;
            _isActive = true;
            StartWarningTimer();
        }

        private static void _warningTimer_Tick(object sender, EventArgs e)
        {
            if (!_isActive || _warningTimer == null)
            {
                return;
            }

            // The warning timer is stopped before the logout timer starts, so the warning fires
            // once per idle period.
            _warningTimer.Enabled = false;
            StartLogoutTimer();
            AutoLogOffWarningEvent?.Invoke(WarningSeconds);
        }

        private static void _logoutTimer_Tick(object sender, EventArgs e)
        {
            if (!_isActive || _logoutTimer == null)
            {
                return;
            }

            LogoffNow(true);
        }

        public static void ResetLogoffTimer()
        {
            if (!_isActive)
            {
                return;
            }

            StopLogoutTimer();
            StartWarningTimer();
        }

        public static void LogoffNow()
        {
            LogoffNow(false);
        }

        public static void LogoffNow(bool isAutoLogoff)
        {
            if (_isLoggingOff)
            {
                return;
            }

            _isLoggingOff = true;
            // Clearing _isActive makes any later tick return without acting.
            _isActive = false;
            StopWarningTimer();
            StopLogoutTimer();

            if (isAutoLogoff)
            {
                AutoLogOffEvent?.Invoke();
            }
            else
            {
                ManualLogOffEvent?.Invoke();
            }
        }

        private static void StartWarningTimer()
        {
            if (!_isActive)
            {
                return;
            }

            if (_warningTimer == null)
            {
                _warningTimer = new Timer();
                _warningTimer.Tick += _warningTimer_Tick;
            }

            _warningTimer.Interval = _warningInterval;
            // Turning Enabled off and then on restarts the countdown from the full interval.
            _warningTimer.Enabled = false;
            _warningTimer.Enabled = true;
        }

        private static void StartLogoutTimer()
        {
            if (_logoutTimer == null)
            {
                _logoutTimer = new Timer();
                _logoutTimer.Tick += _logoutTimer_Tick;
            }

            _logoutTimer.Interval = WarningSeconds * 1000;
            _logoutTimer.Enabled = false;
            _logoutTimer.Enabled = true;
        }

        private static void StopWarningTimer()
        {
            if (_warningTimer != null)
            {
                _warningTimer.Enabled = false;
            }
        }

        private static void StopLogoutTimer()
        {
            if (_logoutTimer != null)
            {
                _logoutTimer.Enabled = false;
            }
        }
    }
}
