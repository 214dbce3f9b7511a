/*
 * Asks the server for a replay of a hand and shows it in a table window once the reply comes back.
 * View records which window should show the hand, under its hand number, attaches the handler to
 * the connection's custom-message event the first time it runs, and sends a ViewAnyHandNumber
 * request. The handler matches each HandReplayData reply to the recorded entry and removes it. On
 * the lobby dispatcher it then starts the replay in the recorded window, in an open replay window,
 * or in a new one. An error reply shows a message box instead.
 */
using CyneNorServer;        
using CyneNorServer.Models;
using System;
using System.Collections.Concurrent;
using System.Windows;

namespace CyneNor
{
    public static class HandReplayer
    {
        /// <summary>
        /// Pending requests, keyed by hand number. A null value means the window is chosen when the
        /// reply arrives. Asking for the same hand again replaces the earlier window.
        /// </summary>
        static readonly ConcurrentDictionary<Int64, WinTableUI> HandNumberTableToPop = new ConcurrentDictionary<Int64, WinTableUI>();
        static bool _hookToReceivedData = false;
        public static void View(Int64 handNumber, WinTableUI windows = null)
        {
            if (!_hookToReceivedData)
            {
                OBROZO.Current.OnCustomMessage += Current_OnCustomMessage;
                _hookToReceivedData = true;
            }
            // The entry is stored before the request is sent, so the reply always finds its
            // window.
            HandNumberTableToPop[handNumber] = windows;
            ((WebsocketConnection)((OBROZO)OBROZO.Current)).Send(new ClientMsg { Type = ClientMsgType.ViewAnyHandNumber, Value = handNumber });
        }
        static void Current_OnCustomMessage(OBROZO sender, CustomMessageType type, object msg)
        {
            if (CustomMessageType.HandReplayData == type)
            {
                var replayData = msg as HandReplayData;
                if (replayData.Error != Error.NoError)
                {
                    WPFMessageBox.Show(String.Format("You can't open hand number {0}{1}since you were not participating in it.", replayData.HandNumber, Environment.NewLine));
                }
                else
                {
                    WinTableUI window;
                    // TryRemove consumes the entry, so each request opens at most one window. A
                    // reply with no pending entry is ignored.
                    if (HandNumberTableToPop.TryRemove(replayData.HandNumber, out window))
                        WinLobbyUI.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            if (window == null) { 
                                window = GetReplayerWindow();
                            }
                            window.StartReplay(replayData);
                            window.Show();
                        }));
                }
            }
        }
        /// <summary>
        /// Returns the first open WinTableUI whose Table.IsReplay is true, or a new one if none is
        /// open. Replays without a given window therefore reuse a single replay window.
        /// </summary>
        private static WinTableUI GetReplayerWindow()
        {
            foreach (var window in System.Windows.Application.Current.Windows)
            {
                if (window is WinTableUI && ((WinTableUI)window).Table.IsReplay)
                {
                    return (WinTableUI) window;
                }
            }
            return new WinTableUI();
        }
        /// <summary>
        /// Brings the first open replay window to the front and returns true, or returns false when
        /// none is open.
        /// </summary>
        public static bool TryActivateReplayerWindow()
        {
            foreach (var window in System.Windows.Application.Current.Windows)
            {
                if (window is WinTableUI && ((WinTableUI)window).Table.IsReplay)
                {
                    ((WinTableUI)window).Activate();
                    return true;
                } 
            }
            return false;
        }
    }
}
