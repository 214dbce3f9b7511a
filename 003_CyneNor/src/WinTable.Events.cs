/*
 * Drives a poker table window's reactions to user clicks, player status changes, saved settings
 * and window lifecycle events, sending table requests to the server through OBROZO.Current. Player
 * status changes set which seat controls are visible. A time-bank toggle takes a default for each
 * decision from a big-blind threshold setting. Closing runs through Window_Closing, which may
 * cancel the close and show a dialog, then through HandleConfirmedClose, which calls Close again
 * with _closeConfirmed set so the second pass goes straight through. The fields _isClose,
 * _closeConfirmed, _forceClose, _isClosingMessageBoxShown and _updatingTimeBankToggle carry state
 * between these handlers, and call-time rules from CheckCallTime can block leaving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Timers;
using System.Windows.Threading;
using Newtonsoft.Json;
using Formatting = CyneNor.Server.Formatting;
using CyneNor.Common;
using CyneNor.Models;
using CyneNor.Services;
using CyneNor.Server;
using CyneNor.uc;
using Action = System.Action;

namespace CyneNor
{
    /// <summary>
    ///     Logique d'interaction pour WinTable.xaml
    /// </summary>
    public partial class WinTable : CustomChromeLibrary.CustomChromeWindow, IWinTable
    {
        #region Aces (or Break or bounty) box animation 

        /// <summary>
        /// Credits a bounty pot to the winner's seat display with an animated amount change. The
        /// seat control is found by mapping the player's rank to a table position and indexing
        /// _playersUi. If the player id no longer matches anyone at the table, nothing is credited.
        /// </summary>
        private void ucBountyPot_OnMove(object sender, EventArgs e)
        {
            ucDealerBountyPot sentPot = sender as ucDealerBountyPot;
            Player winningPlayer = Table.FindPlayer(sentPot.IdPlayer);

            if (winningPlayer == null)
            {
                return;
            }

            ucPlayer playerUi = _playersUi[Table.GetPositionFromRank(winningPlayer.Rank)];
            playerUi.SetAmountWithAnimation(playerUi.Amount + sentPot.AmountAwarded);
        }

        #endregion

        /// <summary>
        /// The size is stored only in the Normal state, so maximized or minimized dimensions never
        /// replace the saved table size; settings are saved on every qualifying resize event.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (WindowState == WindowState.Normal)
            {
                SettingsLocal.Current.TableWidth = (int)Width;
                SettingsLocal.Current.TableHeight = (int)Height;
                SettingsLocal.Current.Save();
            }
        }

        #region Events

        /// <summary>
        /// On a mixed-game table, _mixTableVariant, when set, decides the variant instead of
        /// Table.Variant. Statuses with no case here only reach CheckChatEnable at the end.
        /// </summary>
        private void PlayerStatusChange(PlayerStatus status)
        {
            var variant = _mixTableVariant != null ? _mixTableVariant.Value : Table.Variant;
            switch (status)
            {
                case PlayerStatus.Ready:
                    Util.SetVisible(cmdImBack, false);
                    Util.SetVisible(divReload, false);                  
                    Util.SetVisible(cmdLeaveSeat, true);
                    // Sit out next hand appears when the program setting forces it or more than
                    // one player is in the hand.
                    Util.SetVisible(cbSitOutNextHand, SettingsProgram.AlwaysShowSitOutNextHand || Table.NbPlayerPlayingTheHand > 1);
                    // Sit out next big blind needs a non-stud variant, a non-tournament table,
                    // more than two players in the hand and a game that is not waiting for
                    // players. For example, two players in the hand hide it.
                    Util.SetVisible(cbSitOutNextBB, !variant.IsSevenStudVariant() && !Table.IsTournament && Table.NbPlayerPlayingTheHand > 2 && Table.Info.Status != GameStatus.WaitingPlayers);
                    Util.SetVisible(btnTip2Strip, SettingsProgram.IsTip2StripAvailable && !Table.IsTournament && Table.SummaryRing.CanTip);
                    cbSitOutNextHand.IsChecked = false;  // update checkbox
                    SetAofState(); //to restore property
                    break;
                // A Cashier status only refreshes the reload controls and leaves every other
                // control as it was.
                case PlayerStatus.Cashier:
                    UpdateReload();
                    break;
                case PlayerStatus.Disconnected:
                    Util.SetVisible(cmdLeaveSeat, false);
                    Util.SetVisible(cbRun2Times, false);
                    Util.SetVisible(txtRun2TimesForced, false);
                    Util.SetVisible(cbSitOutNextBB, false);
                    Util.SetVisible(cbSitOutNextHand, false);
                    Util.SetVisible(cbSetStraddle, false);
                    Util.SetVisible(borderHandStrength, false);
                    Util.SetVisible(btnTip2Strip, false);
                    break;
                case PlayerStatus.SitoutNextHand:  // an hand
                    Util.SetVisible(btnTip2Strip, false);
                    Util.SetVisible(cbSitOutNextBB, false);
                    break;
                case PlayerStatus.SitoutNextBB:
                    Util.SetVisible(btnTip2Strip, false);
                    Util.SetVisible(cbSitOutNextHand, false);
                    break;
                case PlayerStatus.Sitout:
                    Util.SetVisible(cmdLeaveSeat, false);
                    Util.SetVisible(cbRun2Times, false);
                    Util.SetVisible(txtRun2TimesForced, false);
                    Util.SetVisible(cbSitOutNextBB, false);
                    Util.SetVisible(cbSitOutNextHand, false);
                    Util.SetVisible(cbSetStraddle, false);
                    Util.SetVisible(borderHandStrength, false);
                    Util.SetVisible(btnTip2Strip, false);

                    // II make visible cmdImBack
                    Util.SetVisible(cmdImBack, true);

                    // III: make invisible others checkboxes
                    Util.SetVisible(cbAoF, false);

                    if (SettingsProgram.IsBlinkingImBackButton)
                    {
                        _blinkAnimation.Begin(cmdImBack);
                    }
                    
                    cbSitOutNextHand.IsChecked = false;
                    cbSitOutNextBB.IsChecked = false;
                    break;
                case PlayerStatus.LeaveSeat:
                    Util.SetVisible(cmdLeaveSeat, false);
                    Util.SetVisible(cbRun2Times, false);
                    Util.SetVisible(txtRun2TimesForced, false);
                    Util.SetVisible(cbSitOutNextBB, false);
                    Util.SetVisible(cbSitOutNextHand, false);
                    Util.SetVisible(borderHandStrength, false);
                    Util.SetVisible(cbSetStraddle, false);
                    Util.SetVisible(btnTip2Strip, false);

                    // II make visible cmdImBack
                    Util.SetVisible(cmdImBack, true);

                    // III: make invisible others checkboxes
                    Util.SetVisible(cbAoF, false);

                    if (SettingsProgram.IsBlinkingImBackButton)
                    {
                        _blinkAnimation.Begin(cmdImBack);
                    }

                    break;
            }

            CheckChatEnable();
        }

        private void cmdWait_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled before sending so a second click cannot send the request
            // again; nothing in this handler turns it back on. Value2 of 1 asks to join waiting,
            // and 0 asks to stop.
            cmdWait.IsEnabled = false;
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.TableSetWaiting, IdTable = Table.Id, Value2 = 1 });
        }

        private void cmdWaitStop_Click(object sender, RoutedEventArgs e)
        {
            cmdWaitStop.IsEnabled = false;
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.TableSetWaiting, IdTable = Table.Id, Value2 = 0 });
        }

        private void Current_SettingUserSaving(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // BeginInvoke queues the refresh on the window's UI thread to run after this handler
            // returns, so the saving event is never cancelled or delayed by it.
            Dispatcher.BeginInvoke(() =>
            {
                UpdateTimebankToggleState();

                DisplayTotalPotValue(SettingsProgram.DisplayPotWithRakeIncluded);

                // Background, theme and seat placement are reapplied only when a table background
                // name is set.
                if (!string.IsNullOrWhiteSpace(SettingsUser.Current.TableBackground))
                {
                    SetBackgroundAndSpecialTheme();
                    SetDefaultSeatingPlacement();

                    if (Table.Me != null)
                    {
                        Set6HSeatingPlacement(Table.Me.Rank);
                    }
                }

                bool hide = SettingsUser.Current.HideFoldedCards.GetValueOrDefault();
                foreach (Image i in _foldedCardOnTable)
                {
                    Util.SetVisible(i, !hide);
                }

                // Table info is reprocessed only when the preferred seat for this table size
                // differs from the one recorded at loading, and the recorded value is updated
                // first.
                if (_preferedSeatAtLoading != SettingsUser.Current.GetPreferredSeat(Table.NbSeats))
                {
                    _preferedSeatAtLoading = SettingsUser.Current.GetPreferredSeat(Table.NbSeats);
                    ProcessTableInfo(Table.Info);
                }

                // The racetrack layout is reprocessed when Table.IsRaceTrack no longer matches the
                // value recorded at loading.
                if(_templateRacetrackAtLoading != Table.IsRaceTrack)
                {
                    ProcessTableInfo(Table.Info);
                    _templateRacetrackAtLoading = Table.IsRaceTrack;
                }
                
                // Hand strength stays visible only while this player is Ready, a hand is in play
                // and _isHsVisible is set.
                bool isHsVisible = Table.Me != null && Table.Me.Status == PlayerStatus.Ready && Table.IsHandCurrentlyPlaying && _isHsVisible;
                Util.SetVisible(ucHandStrength, isHsVisible);
            });
        }

        private void btnTimebank_Checked(object sender, RoutedEventArgs e)
        {
            // _updatingTimeBankToggle is set while SetTimebankToggleStateForNewDecision changes
            // IsChecked, so programmatic changes send nothing to the server.
            if (_updatingTimeBankToggle)
            {
                return;
            }

            // The start request goes out only on this player's own turn. At other times the check
            // only changes the tooltip and the stored toggle state.
            if (Table != null && Table.Me != null && Table.Info != null && Table.Info.CurrentPlayerTurn == Table.Me.Id)
            {
                OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.StartTimeBank, Value = Table.Me.Id, IdTable = Table.Id });
            }
            UpdateTimebankToggleState();
        }

        private void btnTimebank_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_updatingTimeBankToggle)
            {
                return;
            }

            if (Table != null && Table.Me != null && Table.Info != null && Table.Info.CurrentPlayerTurn == Table.Me.Id)
            {
                OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.SkipTimeBank, Value = Table.Me.Id, IdTable = Table.Id });
            }
            UpdateTimebankToggleState();
        }

        private int GetTimeBankThreshold()
        {
            // A missing setting counts as 0, which means the time bank always starts.
            return SettingsUser.Current.TimeBankAutoStartThresholdBB ?? 0;
        }

        /// <summary>
        /// A threshold of -1 means never and 0 means always. Any other value means start only when
        /// the total committed this hand is at least that many big blinds. Big blind is
        /// BlindCurrent times two. For example, BlindCurrent 50 gives 100, and threshold 5 needs
        /// 500; with MoneyBidTotal 300, MoneyBid 100 and HighestBet 250, the total is 300 + 250 =
        /// 550, so the result is true. No seated player, or a big blind of zero or less, gives
        /// false.
        /// </summary>
        private bool GetTimebankDefaultStateForCurrentDecision()
        {
            var threshold = GetTimeBankThreshold();
            if (threshold == -1)
            {
                return false;
            }
            if (threshold == 0)
            {
                return true;
            }
            if (Table?.Me == null)
            {
                return false;
            }

            long bigBlind = Table.BlindCurrent * 2;
            if (bigBlind <= 0)
            {
                return false;
            }

            long currentTotalCommitment = Table.Me.MoneyBid;
            if (Table.Info != null)
            {
                // A live action packet can know the current bet before the player model is updated.
                // Use the larger value so the setting follows the facing bet/raise.
                currentTotalCommitment = Math.Max(currentTotalCommitment, Table.Info.HighestBet);
            }

            long totalCommitment = Table.Me.MoneyBidTotal + currentTotalCommitment;
            long requiredAmount = bigBlind * threshold;
            return totalCommitment >= requiredAmount;
        }

        /// <summary>
        /// Setting IsChecked raises the Checked or Unchecked handler, and the flag makes that
        /// handler return at once. The finally clears the flag even if the assignment throws, so
        /// later user clicks still reach the server.
        /// </summary>
        private void SetTimebankToggleStateForNewDecision()
        {
            if (btnTimebank == null)
            {
                return;
            }

            _updatingTimeBankToggle = true;
            try
            {
                btnTimebank.IsChecked = GetTimebankDefaultStateForCurrentDecision();
            }
            finally
            {
                _updatingTimeBankToggle = false;
            }

            UpdateTimebankToggleState();
        }

        /// <summary>
        /// Only -1, 0, 1, 2, 5 and 10 have their own text. Any other threshold shows the Always
        /// text, even though the default check still compares against that many big blinds.
        /// </summary>
        private string GetTimeBankThresholdText(int threshold)
        {
            switch (threshold)
            {
                case -1: return Dic.Get("TimebankNever", null);
                case 0: return Dic.Get("TimebankAlways", null);
                case 1: return Dic.Get("TimebankAtLeast1BB", null);
                case 2: return Dic.Get("TimebankAtLeast2BB", null);
                case 5: return Dic.Get("TimebankAtLeast5BB", null);
                case 10: return Dic.Get("TimebankAtLeast10BB", null);
                default: return Dic.Get("TimebankAlways", null);
            }
        }

        private void UpdateTimebankToggleState()
        {
            if (btnTimebank == null)
            {
                return;
            }

            var threshold = GetTimeBankThreshold();
            string thresholdText = GetTimeBankThresholdText(threshold);
            string activationState = btnTimebank.IsChecked.GetValueOrDefault()
                ? Dic.Get("Activated", null)
                : Dic.Get("Deactivated", null);
            // The tooltip shows the activation state in brackets, then the threshold text on the
            // next line.
            btnTimebank.ToolTip = $"[ {activationState} ]{Environment.NewLine}{thresholdText}";
        }

        /// <summary>
        /// Close runs Window_Closing synchronously. _isClose becomes true there only on the path
        /// with no dialog. When a dialog is shown, the close is cancelled and this returns the
        /// earlier value of _isClose.
        /// </summary>
        public bool RequestClose()
        {
            Close();
            return _isClose;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Replays, or a window with no table, close with no prompt and no status change.
            if (Table == null || Table.IsReplay)
            {
                return;
            }

            // A second pass comes from HandleConfirmedClose after the user or call-time check has
            // already allowed leaving.
            if (_closeConfirmed)
            {
                return;
            }

            // Because && binds tighter than ||, this forces the close when table info exists and
            // every seat is empty, or when a tournament no longer includes this player.
            if (Table.Info != null &&
                Table.Info.Players.All(p => p == null) ||
                (Table.IsTournament && !Table.Tour.IsPlayerPlaying(OBROZO.Current.MyId)))
            {
                _forceClose = true;
            }

            // The user's setting, when not null, overrides the program default for asking. A
            // forced close never asks.
            var ask = !_forceClose && (SettingsUser.Current.AskConfirmationBeforeTableClosing ?? SettingsProgram.AskConfirmationBeforeTableClosing);
            var me = Table.Me;
            if (!ask)
            {
                // With no prompt, call time alone decides. If call time blocks leaving, the close
                // is cancelled and CheckCallTime has already shown the call-time timer.
                if (CheckCallTime())
                {
                    OBROZO.Current.ChangeStatus(Table.Id, PlayerStatus.LeftNextHand);
                    if (!Table.IsTournament)
                    {
                        Table.SummaryRing.ImSitOnTheTable = false;
                    }
                    _isClose = true;
                }
                else
                {
                    e.Cancel = true;
                }
                return;
            }

            // Every prompting path cancels this close, and the dialog callback closes again later.
            // _isClosingMessageBoxShown stops repeated close attempts from stacking dialogs until
            // one is answered.
            e.Cancel = true;
            if (_isClosingMessageBoxShown)
            {
                return;
            }

            _isClosingMessageBoxShown = true;
            // The tournament message is checked first, then the message for leaving during a hand
            // this player is in while connected, then the general one.
            if (Table.IsTournament && Table.Tour.IsPlayerPlaying(OBROZO.Current.MyId))
            {
                WPFMessageBox.Show(w => w.Owner = this,
                    Dic.Get("TableLeaveDuringTournament", null), Dic.Get("TableLeaveTitle", null),
                    MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.No, MessageBoxOptions.None,
                    new string[] { null, null, Dic.Get("ButtonLeaveTable", null), null }, result =>
                    {
                        _isClosingMessageBoxShown = false;
                        if (result == MessageBoxResult.OK)
                        {
                            HandleConfirmedClose();
                        }
                    });
            }
            else if (me != null && me.Status == PlayerStatus.Ready && Table.IsHandCurrentlyPlaying && OBROZO.Current.IsConnected)
            {
                WPFMessageBox.Show(w => w.Owner = this,
                    Dic.Get("TableLeaveDuringHand", null), Dic.Get("TableLeaveTitle", null),
                    MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.No, MessageBoxOptions.None,
                    new string[] { null, null, Dic.Get("ButtonLeaveTable", null), null }, result =>
                    {
                        _isClosingMessageBoxShown = false;
                        if (result == MessageBoxResult.OK)
                        {
                            HandleConfirmedClose();
                        }
                    });
            }
            else
            {
                WPFMessageBox.Show(w => w.Owner = this,
                    Dic.Get("TableLeaveMsg", null), Dic.Get("TableLeaveTitle", null),
                    MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.No, MessageBoxOptions.None,
                    new string[] { null, null, Dic.Get("ButtonLeaveTable", null), null }, result =>
                    {
                        _isClosingMessageBoxShown = false;
                        if (result == MessageBoxResult.OK)
                        {
                            // On ring tables the general dialog sends the leave message and marks
                            // this player as leaving before closing, so later close attempts see
                            // the new status.
                            if (Table.Type == TableType.Ring)
                            {
                                OBROZO.Current.Send(ClientMsg.LeaveTable(Table.Id));
                                Table.SummaryRing.ImSitOnTheTable = false;
                                // Optimistic UI update to stop prompting immediately
                                if (Table.Me != null) Table.Me.Status = PlayerStatus.LeftNextHand;
                            }
                            HandleConfirmedClose();                            
                        }
                    });
            }
        }

        /// <summary>
        /// When call time allows leaving, this sets the status, records the close as confirmed and
        /// calls Close again, which returns at once through _closeConfirmed. When call time blocks,
        /// the window stays open with the call-time timer shown.
        /// </summary>
        private void HandleConfirmedClose()
        {
            if (CheckCallTime())
            {
                OBROZO.Current.ChangeStatus(Table.Id, PlayerStatus.LeftNextHand);
                if (!Table.IsTournament)
                {
                    Table.SummaryRing.ImSitOnTheTable = false;
                }
                _isClose = true;
                _closeConfirmed = true;
                Close();
            }
        }
        
        private void cmdMissions_Click(object sender, RoutedEventArgs e)
        {
            MissionsService.Current.ShowWindow();
        }

        /// <summary>
        /// Sends a leave message for every closed non-replay table, including one where the general
        /// dialog already sent one.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (Table == null || Table.IsReplay)
            {
                return;
            }

            Table.OnTableInfo -= Handle_OnTableInfoDispatcher;
            OBROZO.Current.Send(ClientMsg.LeaveTable(Table.Id));
        }

        /// <summary>
        /// Unsubscribes from table updates and clears _table before closing. Window_Closing and
        /// Window_Closed both return early whenever Table is null, and that skips any leave
        /// message.
        /// </summary>
        public void CloseWithoutLeavingSeat()
        {
            if (Table != null)
            {
                Table.OnTableInfo -= Handle_OnTableInfoDispatcher;
                _table = null;
            }
            Close();
        }
        
        /// <summary>
        /// Returns true when leaving is allowed. It is always true when there is no seated player,
        /// no ring summary, no call-time configuration or call time is off. Otherwise it first
        /// refreshes call-time indicators on each seated player's UI from _callTimeStatuses,
        /// matched by player id and table id.
        /// </summary>
        private bool CheckCallTime(bool isBroadcast = false)
        {
            if (Table.Me == null || Table.SummaryRing == null ||
                Table.SummaryRing.CallTimeConfiguration == null || !Table.SummaryRing.CallTimeConfiguration.IsCallTime)
            {
                return true;
            }

            foreach (var player in Table.Info.Players.Where(p => p != null))
            {
                var callTimePlayerStatus = _callTimeStatuses?.FirstOrDefault(x => x.IdPlayer == player.Id && x.IdTable == Table.Id);
                ucPlayer playerUi = _playersUi[Table.GetPositionFromRank(player.Rank)];

                if(callTimePlayerStatus != null)
                {
                    // Active means leaving is still blocked and the timer started at a real time.
                    // Not active means blocked and never activated. Expired comes from the server
                    // flag alone.
                    var isPlayerCallTimeActive = !callTimePlayerStatus.CanLeaveTable && callTimePlayerStatus.IsActivated && callTimePlayerStatus.ActivatedAt != DateTime.MinValue;
                    var isPlayerCallTimeNotActive = !callTimePlayerStatus.CanLeaveTable && !callTimePlayerStatus.IsActivated;
                    var isPlayerCallTimeExpired = callTimePlayerStatus.CallTimeExpired;

                    Util.SetVisible(playerUi.gridCallTimer, isPlayerCallTimeActive || isPlayerCallTimeNotActive || isPlayerCallTimeExpired);
                    Util.SetVisible(playerUi.imgCallTimeExpired, isPlayerCallTimeExpired);
                    Util.SetVisible(playerUi.imgCallTimeNotActivated, isPlayerCallTimeNotActive);
                    if (callTimePlayerStatus.IsActivated)
                    {
                        // The countdown is set only for players whose call time is activated.
                        playerUi.SetTimer(Table.Id, callTimePlayerStatus);
                    }
                }
            }

            var playerCallTimeStatus = _callTimeStatuses?.FirstOrDefault(x => x.IdPlayer == Table.Me.Id && x.IdTable == Table.Id);
            // If this player's call time exists but was never activated (ActivatedAt is
            // DateTime.MinValue), the panel is hidden but its timer data is still set.
            if (playerCallTimeStatus != null && playerCallTimeStatus.ActivatedAt == DateTime.MinValue)
            {
                Util.SetVisible(ucCallTime, false);
                ucCallTime.SetTimer(Table.Id, playerCallTimeStatus);
            }

            // With isBroadcast true, the method only refreshes the display and returns true.
            // Otherwise a status that forbids leaving shows the panel and blocks the close.
            if (!isBroadcast && playerCallTimeStatus is { CanLeaveTable: false })
            {
                Util.SetVisible(ucCallTime, true);
                ucCallTime.SetTimer(Table.Id, playerCallTimeStatus);
                return false;
            }

            return true;
        }

        #endregion

        #region Functions

        #region Load , Unload

        /// <summary>
        /// Detaches from OBROZO.Current, SettingsUser.Current and child controls so they no longer
        /// call into this window. It also stops the replay timer and removes the window hook.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            _hwndSource?.RemoveHook(WindowProc);
            ucEmoImage.Dispose();
            SettingsUser.Current.SettingsUserSaving -= Current_SettingUserSaving;
            OBROZO.Current.OnSettingChanged -= Current_OnSettingChanged;
            OBROZO.Current.OnServerMsg -= Current_OnServerMsg;
            OBROZO.Current.OnCustomMessage -= Current_OnCustomMessage;
            OBROZO.Current.OnReconnecting -= Current_OnReconnecting;
            OBROZO.Current.OnConnected -= Current_OnConnected;
            OBROZO.Current.OnTableReconnected -= Current_OnTableReconnected;
            ucMySpells.OnRotateSeatsSpellActivated -= UcMySpells_OnRotateSeatsSpellActivated;
            ucSetPlayerNote.NoteConfirmed -= UcSetPlayerNote_NoteConfirmed;
            ucSetPlayerNote.NoteCancelled -= UcSetPlayerNote_NoteCancelled;
            
            if (_timerReplayer != null)
            {
                _timerReplayer.Tick -= _timerReplayerHandler;
                _timerReplayer.Stop();
                _timerReplayer = null;
            }

            if (Table != null)
            {
                Table.OnTableInfo -= Handle_OnTableInfoDispatcher;
            }
        }

        #endregion

        #region Card animation

        /// <summary>
        /// Unset canvas coordinates come in as NaN and are moved to 0 so the card starts at the
        /// canvas corner. A 50 by 70 card back is placed above the table with z-index
        /// DistanceBetweenPots. When the move ends, the target seat is told which card index
        /// arrived.
        /// </summary>
        private void SendCard(double fromX, double fromY, Point to, int timeSendCardMs, CardMovingData destination)
        {
            if (double.IsNaN(fromX))
            {
                fromX = 0;
            }

            if (double.IsNaN(fromY))
            {
                fromY = 0;
            }

            var img = new Image
            {
                Source = CardExt.ImageBack,
                Stretch = Stretch.Uniform,
                Height = 70,
                Width = 50,
                Tag = destination
            };

            canvasTable.Children.Add(img);
            Canvas.SetLeft(img, fromX);
            Canvas.SetTop(img, fromY);
            Panel.SetZIndex(img, DistanceBetweenPots);

            // do the animation
            AnimationUtil.MoveTo(img, to, TimeSpan.FromMilliseconds(timeSendCardMs), true,
                (a, b) =>
                {
                    destination.UcPlayer.ReportAnimationComplete(destination.CardIndex);
                });
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Activating the window stops its taskbar flashing.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            Util.FlashWindowStop(this);
        }


        /// <summary>
        /// A repeated hand number changes nothing. The old current number becomes the previous one,
        /// and a previous-hand button appears only once that previous number is not zero. For
        /// example, 0 then 1001 shows no button, and then 1002 shows 1001.
        /// </summary>
        private void SetHandNumberText(long handNumber)
        {
            if (handNumber == CurrentHandNumber) // do not update if it is the same
            {
                return;
            }

            // In previous-hand-button-only mode the current number label is left unchanged, and
            // btnPreviousHand2 is used instead of btnPreviousHand.
            if (!SettingsProgram.OnlyPreviousHandButtonOnTable)
            {
                lblHandNumber.Visibility = Visibility.Visible;
                lblHandNumber.Content = handNumber;
            }

            PreviousHandNumber = CurrentHandNumber; // update previous hand number
            CurrentHandNumber = handNumber; // set new hand number

            // set previous hand number button
            if (PreviousHandNumber != 0)
            {
                // set previous hand number text
                txtPrevHand.Content = PreviousHandNumber;

                if (SettingsProgram.OnlyPreviousHandButtonOnTable)
                {
                    btnPreviousHand2.Visibility = Visibility.Visible;
                }
                else
                {
                    btnPreviousHand.Visibility = Visibility.Visible;
                }
            }
        }

        private void SetJackPotText(long amount)
        {
            string jackpotValue = Formatting.FormatNumberWithUnit(amount, Table.CurrencyPlay, FormatingMode.None);
            // If formatting gives an empty string, the label is cleared instead of showing a bare
            // prefix.
            lblJackPot.Text = string.IsNullOrEmpty(jackpotValue) ? null : "JackPot: " + jackpotValue;
        }


        private void SetBlindText()
        {
            string blindTxt = string.Format(Dic.Get("TableBlinds_0", null), Table.BlindStr);
            lblBlinds.Text = blindTxt;
            lblBlinds.Visibility = Visibility.Visible;

            // The blind level appears only for tournaments with a summary, numbered from one:
            // BlindLevel 0 shows #1.
            if (Table.Tour?.Summary != null)
            {
                lblBlindLevel.Text = $"{Dic.Get("TableBlindLevel", null)}: #{Table.Tour.Summary.BlindLevel + 1}";
                lblBlindLevel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Only hides the waiting-list panel; no request is sent.
        /// </summary>
        private void btnCloseWaitingList_Click(object sender, RoutedEventArgs e)
        {
            gridWaiting.Visibility = Visibility.Collapsed;
        }

        private void cmdPayBB_Click(object sender, RoutedEventArgs e)
        {
            // Hides the post-big-blind prompt and asks to pay the big blind on the next hand.
            gridPostBB.Visibility = Visibility.Collapsed;
            OBROZO.Current.Send(ClientMsg.PayBBOnNextHand(Table.Id, true));
        }

        #region Table Management

        /// <summary>
        /// The checkbox is toggled only when the click lands on the container itself. A click
        /// bubbled up from the checkbox, which already toggled itself, is ignored.
        /// </summary>
        private void chkDrawContainer_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == sender)
            {
                chkDraw.IsChecked = !chkDraw.IsChecked.Value;
            }
        }

        /// <summary>
        /// Standing pat sends an empty discard list for the current hand after closing the draw
        /// panel and stopping card selection on this player's seat.
        /// </summary>
        private void btnStandPat_Click(object sender, RoutedEventArgs e)
        {
            if (Table.Me == null)
            {
                return;
            }

            chkDraw.IsChecked = false;
            gridBiddingTripleDraw.Visibility = Visibility.Collapsed;

            _playersUi[Table.GetPositionFromRank(Table.Me.Rank)].StopReplaceCards();
            SoundPlay.Play(SoundName.Change, this);

            OBROZO.Current.ReturnCards(Table.Id, CurrentHandNumber, string.Empty);
        }

        /// <summary>
        /// Removes the selected cards from the local hand and sends their original indices,
        /// separated by commas. For example, selected 1 and 3 remove index 1, then index 2, which
        /// held the old card 3, and send "1,3".
        /// </summary>
        private void btnDiscard_Click(object sender, RoutedEventArgs e)
        {
            if (Table.Me == null)
            {
                return;
            }

            chkDraw.IsChecked = false;
            gridBiddingTripleDraw.Visibility = Visibility.Collapsed;

            if (Table.Me?.SelectedCards == null)
            {
                return;
            }

            // The string starts as null, and C# concatenation treats null as empty. With no
            // selected cards it stays null and is sent as null.
            string cardsToDiscard = null;
            for (int i = 0; i < Table.Me.SelectedCards.Count; i++)
            {
                // The selected indices rise, and each card removed before shifts the rest down by one.
                if (Table.Me.Cards.Count > Table.Me.SelectedCards[i] - i)
                {
                    Table.Me.Cards.RemoveAt(Table.Me.SelectedCards[i] - i);
                }

                if (i == Table.Me.SelectedCards.Count - 1)
                {
                    cardsToDiscard += Table.Me.SelectedCards[i];
                }
                else
                {
                    cardsToDiscard += Table.Me.SelectedCards[i] + ",";
                }
            }

            _playersUi[Table.GetPositionFromRank(Table.Me.Rank)].StopReplaceCards();
            SoundPlay.Play(SoundName.Change, this);

            OBROZO.Current.ReturnCards(Table.Id, CurrentHandNumber, cardsToDiscard);
        }

        #endregion
#endregion
#endregion
    }
}
