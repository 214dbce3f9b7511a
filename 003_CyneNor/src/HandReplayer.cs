/*
 * Requests hand replays from the server and shows each reply in a table window. ViewReplay
 * subscribes once to custom messages on OBROZO.Current, records which window asked for the hand,
 * and sends a HandReplay2 request. When HandReplayData arrives, the handler removes that record.
 * It then starts the replay on the WPF dispatcher thread, in the requesting window or else an
 * existing or new replay window.
 */
using CyneNor.Common;
using CyneNor.Server;
using CyneNor.Server.Models;
using System;
using System.Collections.Concurrent;
using System.Windows;


namespace CyneNor
{
    public static class HandReplayer
    {
        /// <summary>
        /// Weak references let a requesting window be garbage collected while its reply is pending.
        /// A null window is stored as a reference with no target.
        /// </summary>
        private static readonly ConcurrentDictionary<long, WeakReference<IWinTable>> HandNumberTableToShow = new ConcurrentDictionary<long, WeakReference<IWinTable>>();
        // To use a custom replayer, I need to pass the type of my replayer to the dll
        public static Type winTableType { get; set; }

        /// <summary>
        /// Guards the one-time subscription, which is bound to whichever OBROZO was current at the
        /// first call.
        /// </summary>
        private static bool _hookToReceivedData = false;

        public static void ViewReplay(long handNumber, IWinTable winTable = null)
        {
            if (!_hookToReceivedData)
            {
                OBROZO.Current.OnCustomMessage += Current_OnCustomMessage;
                _hookToReceivedData = true;
            }

            // A second request for the same hand replaces the window stored for the first.
            HandNumberTableToShow[handNumber] = new WeakReference<IWinTable>(winTable);

            OBROZO.Current.Send(new ClientMsg
            {
                Type = ClientMsgType.HandReplay2,
                Value = handNumber
            });
        }


        private static void Current_OnCustomMessage(OBROZO sender, CustomMessageType type, object msg)
        {
            if (type == CustomMessageType.HandReplayData)
            {
                var replayData = msg as HandReplayData;

                // On an error reply the pending entry is left in the dictionary.
                if (replayData != null && replayData.Error != Error.NoError)
                {
                    WPFMessageBox.Show($"{Dic.Get("ReplayerYouCantOpenHand")} {replayData.HandNumber}" +
                        $"{Environment.NewLine}{Dic.Get("ReplayerYouWereNotParticipatingInHand")}");

                    return;
                }

                if (HandNumberTableToShow.TryRemove(replayData.HandNumber, out WeakReference<IWinTable> winTableWR))
                {
                    IWinTable winTable = null;
                    winTableWR?.TryGetTarget(out winTable);

                    // Invoke marshals to the UI thread, where WPF windows must be created and
                    // shown.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (winTable == null)
                            winTable = GetReplayerWindow();

                        winTable.StartReplay(replayData);
                        ((Window)winTable).Show();
                    });
                }
            }
        }

        private static IWinTable GetReplayerWindow()
        {
            // Reuses an open replay window; a new one is created only when none exists.
            foreach (var w in Application.Current.Windows)
            {
                if ((w as IWinTable)?.Table.IsReplay ?? false)
                    return (IWinTable)w;
            }

            if (winTableType != null)
            {
                // winTableType needs a public parameterless constructor and must derive from
                // Window for the cast in the handler. Without such a constructor this returns
                // null.
                return (IWinTable)winTableType.GetConstructor(Type.EmptyTypes)?.Invoke(null);
            }
            else
                return new WinTable();
        }

        // brings the winTable in front
        public static bool TryActivateReplayerWindow()
        {
            // Reads Application.Current.Windows, so call it on the UI thread.
            foreach (var w in Application.Current.Windows)
            {
                if (w is IWinTable && ((IWinTable)w).Table.IsReplay)
                {
                    ((Window)w).Activate();
                    return true;
                }
            }

            return false;
        }
    }
}
