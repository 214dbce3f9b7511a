/*
 * Handles the table window's keyboard hotkeys and button and checkbox clicks, drives a
 * step-by-step hand replayer, and keeps the window's width-to-height ratio while it is resized.
 * StartReplay swaps the live table for a new replay Table, hides the live-play panels and calls
 * ReplayMoveToNextAction. That method walks _replayData.Events from _replayerIterator until it
 * reaches an event that visibly changes the table. The play, pause, next, stop and restart buttons
 * and a DispatcherTimer all re-enter it, sharing _replayerIterator, _timerReplayer and
 * _timerReplayerHandler. Seat-status, straddle, deal, all-in-or-fold and run-it-twice controls
 * send ClientMsg requests through OBROZO.Current, and the all-in-or-fold choice is also stored per
 * user and table in SettingsLocal. A Win32 hook installed in Window_SourceInitialized rewrites
 * WINDOWPOSCHANGING sizes to keep the start-up ratio, and the title-bar mouse handlers provide
 * drag, double-click state switching and restore-on-drag from maximized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.Eventing;
using System.Diagnostics.Tracing;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using CustomChromeLibrary;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using CyneNor.Common;
using CyneNor.Converters;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.Server.Models;
using CyneNor.uc;
using Border = System.Windows.Controls.Border;
using Button = System.Windows.Controls.Button;
using ContextMenu = System.Windows.Controls.ContextMenu;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using ListBox = System.Windows.Controls.ListBox;
using MenuItem = System.Windows.Controls.MenuItem;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Path = System.IO.Path;
using Rectangle = System.Drawing.Rectangle;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace CyneNor
{
    /// <summary>
    /// Interaction logic for WinTable.xaml
    /// </summary>
    public partial class WinTable : CustomChromeWindow, IWinTable, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// F1 to F5 map to fold, check, call, raise and all-in. Each key clicks its button when
        /// that button is visible, and otherwise flips the matching pre-selection checkbox, so one
        /// key acts now when a decision is due and pre-selects otherwise. F4 falls back to
        /// chkCallAny, not to a raise checkbox. Escape is handled before the hotkey guard, so it
        /// closes the panels even when hotkeys are disabled.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // escape key pressed, close any divs (= pages appearing in window, like rebuy and reload)
            if (e.Key == Key.Escape)
            {
                divReload.Visibility = Visibility.Collapsed;
                divRebuy.Visibility = Visibility.Collapsed;
                divStripDealer.Visibility = Visibility.Collapsed;
            }


            // F1 - F5 execute the bidding action shown, or toggle its pre-selection checkbox
            if (!SettingsProgram.DisableBiddingHotkeys && ucBidding1.Visibility == Visibility.Visible && SettingsUser.Current.DisableBiddingHotkeys != true)
            {
                if (e.Key == Key.F1)
                {
                    if (ucBidding1.cmdFold.Visibility == Visibility.Visible)
                    {
                        // Raising ClickEvent runs the same Click handlers a mouse click would,
                        // without the button needing focus.
                        ucBidding1.cmdFold.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    else if(ucBidding1.chkFold.Visibility == Visibility.Visible)
                    {
                        // IsChecked is a bool?, and negating null gives null, so a checkbox in the
                        // indeterminate state stays indeterminate.
                        ucBidding1.chkFold.IsChecked = !ucBidding1.chkFold.IsChecked;
                    }
                }

                if (e.Key == Key.F2)
                { 
                    if (ucBidding1.cmdCheck.Visibility == Visibility.Visible)
                    {
                        ucBidding1.cmdCheck.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    else if (ucBidding1.chkCheck.Visibility == Visibility.Visible)
                    {
                        ucBidding1.chkCheck.IsChecked = !ucBidding1.chkCheck.IsChecked;
                    }
                }

                if (e.Key == Key.F3)
                {
                    if (ucBidding1.cmdCall.Visibility == Visibility.Visible)
                    {
                        ucBidding1.cmdCall.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    else if (ucBidding1.chkCall.Visibility == Visibility.Visible)
                    {
                        ucBidding1.chkCall.IsChecked = !ucBidding1.chkCall.IsChecked;
                    }
                }

                if (e.Key == Key.F4)
                {
                    if (ucBidding1.cmdRaise.Visibility == Visibility.Visible)
                    {
                        ucBidding1.cmdRaise.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    else if (ucBidding1.chkCallAny.Visibility == Visibility.Visible)
                    {
                        ucBidding1.chkCallAny.IsChecked = !ucBidding1.chkCallAny.IsChecked;
                    }

                }

                if (e.Key == Key.F5)
                {
                    if (ucBidding1.cmdAllIn.Visibility == Visibility.Visible)
                    {
                        ucBidding1.cmdAllIn.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                    }
                    else if(ucBidding1.chkAllIn.Visibility == Visibility.Visible)
                    {
                        ucBidding1.chkAllIn.IsChecked = !ucBidding1.chkAllIn.IsChecked;
                    }
                }
            }
        }

        /// <summary>
        /// Only entering the chat tab resets the unread counter and hides its badge; selecting any
        /// other tab leaves the counter running.
        /// </summary>
        private void tabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // clear number of new chat messages
            if (tabs.SelectedItem == tabChat)
            {
                borderChatCounter.Visibility = Visibility.Collapsed;
                _chatCounter = 0;
                tbChatCounter.Text = _chatCounter.ToString();
            }
        }

        /// <summary>
        /// The bullets panel is made visible together with the board itself.
        /// </summary>
        private void btnBattleshipsBoard_Click(object sender, RoutedEventArgs e)
        {
            ucBattleshipsBoard.spBullets.Visibility = Visibility.Visible;
            ucBattleshipsBoard.Visibility = Visibility.Visible;
        }
        private void btnShowRingBannerExplainer_Click(object sender, RoutedEventArgs e)
        {
            // Ring tables and tournament tables use separate banner locations; both buttons pass
            // true as the second argument.
            ucBannerExplainerPopup.ShowExplainer(FeatureBannerLocation.RingTableInfo, true);
        }
        
        private void btnShowTourBannerExplainer_Click(object sender, RoutedEventArgs e)
        {
            ucBannerExplainerPopup.ShowExplainer(FeatureBannerLocation.TournamentTableInfo, true);
        }

        /// <summary>
        /// Turns this window into a replayer for one hand, in this order. The live table's
        /// OnTableInfo handler is detached before _table is replaced, so updates from the old table
        /// stop reaching the window. A placeholder Table is built, the live-play panels are hidden
        /// and the replay panels shown, the first step is played, and a HandHistory request with
        /// the hand number is sent.
        /// </summary>
        public void StartReplay(HandReplayData data)
        {
            txtHandNumber.Text = data.HandNumber.ToString();
            _replayData = data;
            _replayerIterator = 0;

            if(_table != null)
                _table.OnTableInfo -= Handle_OnTableInfoDispatcher;

            // The blind comes from the first positive small-blind or big-blind event, whichever
            // appears first. Example: a BidBigBlind of 200 before any small blind gives 100, and
            // 201 also gives 100 by integer division. With neither event, blind stays 0.
            long blind = 0;
            foreach (var item in data.Events)
            {
                if ((item.Type == ServerMsgType.BidSmallBlind) && (item.Value > 0))
                {
                    blind = item.Value;
                    break;
                }
                if ((item.Type == ServerMsgType.BidBigBlind) && (item.Value > 0))
                {
                    blind = item.Value / 2; // big bid holds double the blind
                    break;
                }
            }

            // Id -1 and the Ring type are only starting values; replayed InfoTable, InfoTournament
            // and HandStart events later overwrite the currency, variant, name and ids.
            _table = new Table(new TableSummary
            {
                Id = -1,
                Type = TableType.Ring,
                Blind = blind
            }, OBROZO.Current);
            borderHandStrength.Visibility = Visibility.Collapsed;
            ucBidding1.Visibility = Visibility.Collapsed;
            gridBottom.Visibility = Visibility.Collapsed;
            tabs.Visibility = Visibility.Collapsed;
            spSmallButtons.Visibility = Visibility.Collapsed;
            spSitouts.Visibility = Visibility.Collapsed;
            cmdLeaveSeat.Visibility = Visibility.Collapsed;
            borderDark.Visibility = Visibility.Collapsed;
            titleHandReplayer.Visibility = Visibility.Visible;
            gridHandReplayerBottom.Visibility = Visibility.Visible;
            gridHandReplayerSide.Visibility = Visibility.Visible;
            ReplayMoveToNextAction();

            OBROZO.Current.Send(new ClientMsg
            {
                Type = ClientMsgType.HandHistory,
                Value = data.HandNumber,
            });
        }

        /// <summary>
        /// Advances the replay by one visible step. It consumes events from _replayerIterator
        /// onward and updates _table and the UI for each one, so a single call may process several
        /// events (player info, hand start, blinds, calls) before anything visibly changes. It
        /// stops after the first event that sets shouldWeUpdateCardsNow, at EndOfHand, or when the
        /// events run out. Cases that end in break still fall through to the shared processing
        /// below the switch; only continue and return skip it.
        /// </summary>
        private void ReplayMoveToNextAction()
        {
            bool shouldWeUpdateCardsNow = false;
            bool popNow = false;
            while (!popNow)
            {
                // Running off the end without an EndOfHand simply stops: the buttons stay enabled
                // and every later call returns at once.
                if (_replayerIterator >= _replayData.Events.Count)
                {
                    break;
                }
                // The post-increment leaves the iterator on the next unread event, which is where
                // the next call resumes.
                var msg = _replayData.Events[_replayerIterator++];
                Player playerFinder;
                switch (msg.Type)
                {
                    case ServerMsgType.InfoCurrency:
                        // Once InfoTournament has set Currency.Tournament, a later InfoCurrency
                        // does not overwrite it and only refreshes the converter. The
                        // MoneyConverter resource is updated either way, so amounts bound through
                        // it use the table's currency.
                        if (_table.SummaryRing.Currency != Currency.Tournament)
                        {
                            // for tournament the currency is already set - ServerMsgType.InfoTournament
                            // must do this, because the value is the currency.
                            _table.SummaryRing.Currency = (Currency)msg.Value;
                        }
                        ((MoneyConverter)Resources["MoneyConverter"]).Currency = _table.SummaryRing.Currency;
                        break;

                    case ServerMsgType.InfoTable:
                        // Value3 holds the variant, and Text becomes the table name that HandStart
                        // later copies into the window title.
                        _table.SummaryRing.Variant2 = (VariantType2)msg.Value3;
                        // Replayer always has real money - pokerrace not supported
                        _table.SummaryRing.Currency = SettingsLocal.Current.RealMoney;
                        _table.SummaryRing.Name = msg.Text;
                        break;

                    case ServerMsgType.InfoTournament:
                        _table.SummaryRing.Currency = Currency.Tournament;
                        _table.SummaryRing.Variant2 = (VariantType2)msg.Value3;
                        _table.SummaryRing.Name = msg.Text;
                        break;

                    case ServerMsgType.InfoPlayer:
                        if (_table.Info == null)
                        {
                            _table.Info = new TableInfo();
                            _table.Info.FixMe();
                        }
                        // Each player is stored at the index given by its Rank, so a Rank outside
                        // the bounds of Players would throw here.
                        _table.Info.Players[msg.PlayerData.Rank] = msg.PlayerData.Clone();
                        break;

                    case ServerMsgType.HandStart:
                        // HandStart needs _table.Info to exist already, for example from an
                        // earlier InfoPlayer event. The hand number and table id are then copied
                        // into Table, SummaryRing and Info.
                        _table.IsReplay = true;
                        _table.Info.HandNumber = msg.Value;
                        _table.Id = _table.SummaryRing.Id = _table.Info.Id = msg.IdTable;

                        Title = tbTableName.Text = _table.SummaryRing.Name;
                        lblTitleVariant.Content = _table.SummaryRing.Variant2.ToString();

                        if (_table.SummaryRing.MaxPlayers == 0)
                            _table.SummaryRing.MaxPlayers = 10; //can happen in old replays
                        break;

                    case ServerMsgType.HandStartPlayerBalances:
                        // InitContext runs before ProcessTableInfo, so the seats are drawn from
                        // the players collected up to this point.
                        InitContext();
                        ProcessTableInfo(_table.Info);
                        break;

                    case ServerMsgType.Dealer:
                        // Dealer and rock flags are set directly on the player, and an unknown
                        // player id (FindPlayer returning null) is ignored. Both cases still reach
                        // the shared processing below.
                        playerFinder = _table.FindPlayer(msg.IdPlayer);
                        if (playerFinder != null)
                            playerFinder.IsDealer = true;
                        break;

                    case ServerMsgType.Rock:
                        playerFinder = _table.FindPlayer(msg.IdPlayer);
                        if (playerFinder != null)
                            playerFinder.IsRock = true;
                        break;

                    case ServerMsgType.BidSmallBlind:
                        // A small blind sets the table blind directly. ucBidding1 gets the Table
                        // context and the blind label is refreshed before the seats are redrawn,
                        // so the small blind and ante appear.
                        _table.SummaryRing.Blind = msg.Value;
                        ucBidding1.Context = Table;
                        SetBlindText();
                        ProcessTableInfo(_table.Info); // so sb and ante is shown
                        break;

                    case ServerMsgType.BidBigBlind:
                        // blind is set to half, since message is big bid
                        _table.SummaryRing.Blind = msg.Value / 2;
                        ucBidding1.Context = Table;
                        SetBlindText();
                        ProcessTableInfo(_table.Info);
                        break;

                    case ServerMsgType.BidAnte:
                    // These bids refresh the bidding context and redraw the seats. They never end
                    // a step themselves, so they pile up until a card-changing event arrives.
                    case ServerMsgType.BidCheck:
                    case ServerMsgType.BidCall:
                    case ServerMsgType.BidRaise:
                        ucBidding1.Context = Table;
                        ProcessTableInfo(_table.Info);
                        break;

                    case ServerMsgType.PotResult:
                        // During auto play a pot result swaps the running timer for one with a
                        // 6-second interval, in place of the 2 seconds set by btnPlay_Click. The
                        // old timer is stopped first, so only one timer ticks. The 6-second
                        // interval remains for later steps unless btnPlay_Click builds a new
                        // timer, which btnNextAction_Click does while play is checked.
                        if (btnPlay.IsChecked == true)
                        {
                            _timerReplayer?.Stop();
                            _timerReplayer = new()
                            {
                                Interval = TimeSpan.FromSeconds(6),
                            };
                            _timerReplayerHandler = (s, args) =>
                            {
                                ReplayMoveToNextAction();
                            };
                            _timerReplayer.Tick += _timerReplayerHandler;
                            _timerReplayer.Start();
                        }
                        break;

                    case ServerMsgType.EndOfHand:
                        // EndOfHand stops the timer and disables play, pause and next. It returns
                        // before the shared processing, so this event never reaches
                        // ProcessMessage. RestartReplay, reached through restart, stop or the
                        // previous/next hand buttons, is what enables the buttons again.
                        _timerReplayer?.Stop();
                        btnPlay.IsChecked = false;
                        btnPlay.IsEnabled = false;

                        btnPause.IsChecked = false;
                        btnPause.IsEnabled = false;
                        
                        btnNextAction.IsEnabled = false;
                        return;

                    case ServerMsgType.PlayerBuyChips:
                    case ServerMsgType.PlayerStatus:
                    case ServerMsgType.PlayerTakeSeat:
                    case ServerMsgType.AskPlayerRebuy:
                    case ServerMsgType.AskPlayerReEntry:
                        // These events are skipped with continue: they never reach ProcessMessage
                        // and cannot end a step.
                        continue;
                }

                // Events whose IdTable differs from Table.Id are not processed, except MuckCard,
                // which is processed whatever its table id.
                if (msg.IdTable == Table.Id || msg.Type == ServerMsgType.MuckCard)
                {
                    _table.ProcessMessage(msg, OBROZO.Current);
                    // A step ends after rock or straddle bids, game status changes, folds, pot
                    // splits, pot results and community cards. Example: BidCall, BidRaise, Fold
                    // are shown as one step that ends at the Fold.
                    shouldWeUpdateCardsNow = (msg.Type == ServerMsgType.BidRock
                        || msg.Type == ServerMsgType.BidStraddle || msg.Type == ServerMsgType.GameStatusChanged
                        || msg.Type == ServerMsgType.Fold || msg.Type == ServerMsgType.PotSplitted
                        || msg.Type == ServerMsgType.PotResult
                        || msg.Type == ServerMsgType.CommunityCards);

                    // A change to Showdown status is excluded, so the replay runs straight on to
                    // the events that follow it.
                    if (msg.Type == ServerMsgType.GameStatusChanged && msg.Value == (int)GameStatus.Showdown)
                    {
                        shouldWeUpdateCardsNow = false;
                    }
                }
                popNow = shouldWeUpdateCardsNow;
            }
        }

        /// <summary>
        /// Rewinds the current _replayData to its first event. It stops the timer, unchecks the
        /// play and pause toggles and enables all three controls, removes the pot controls from the
        /// canvas (detaching OnMove first), clears each seat's cards, empties the player slots,
        /// redraws and then plays the first step. _table and its summary are reused, so values set
        /// by earlier events stay until replayed events overwrite them.
        /// </summary>
        private void RestartReplay()
        {
            _timerReplayer?.Stop();
            btnPause.IsChecked = false;
            btnPlay.IsChecked = false;
            btnPlay.IsEnabled = true;
            btnPause.IsEnabled = true;
            btnNextAction.IsEnabled = true;
            _replayerIterator = 0;
            foreach (ucAmount pot in _potsUi)
            {
                pot.OnMove -= ucPot_OnMove;
                canvasTable.Children.Remove(pot);
            }
            _potsUi.Clear();

            foreach (ucPlayer ucPlayer in _playersUi)
            {
                ucPlayer.ClearAllCardsR2T();
            }
            //clear players
            for (int i = 0; i < _table.Info.Players.Count; i++)
            {
                // Slots are set to null rather than removed, so Players keeps its count and
                // InfoPlayer can store players by Rank again.
                _table.Info.Players[i] = null;
            }
            ProcessTableInfo(_table.Info);
            ReplayMoveToNextAction();
        }

        private void btnRestart_Click(object sender, RoutedEventArgs e)
        {
            RestartReplay();
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            // Starts auto play at one step every 2 seconds. Any running timer is stopped and
            // replaced, and the new handler is kept in _timerReplayerHandler.
            _timerReplayer?.Stop();
            _timerReplayer = new()
            {
                Interval = TimeSpan.FromSeconds(2),
            };
            _timerReplayerHandler = (s, args) =>
            {
                ReplayMoveToNextAction();
            };
            _timerReplayer.Tick += _timerReplayerHandler;
            _timerReplayer.Start();
        }

        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            // Pausing only stops the timer. _replayerIterator is kept, so play or next resumes
            // from the same event.
            _timerReplayer?.Stop();
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            // Unchecks both toggles and then rewinds through the restart handler.
            btnPause.IsChecked = false;
            btnPlay.IsChecked = false;

            btnRestart_Click(sender, e);
        }

        private void btnNextAction_Click(object sender, RoutedEventArgs e)
        {
            // The timer is stopped first so a tick cannot advance the replay during the manual
            // step. If play is still checked, auto play restarts at 2 seconds, which also replaces
            // a 6-second pot-result interval.
            _timerReplayer?.Stop();
            ReplayMoveToNextAction();
            if (btnPlay.IsChecked == true)
                btnPlay_Click(sender, e);
        }

        private void btnPrevReplay_Click(object sender, RoutedEventArgs e)
        {
            // The previous-hand button raises SelectedIndex while it is below the last index and
            // the next-hand button lowers it while it is above zero. At either end only the rewind
            // happens.
            if (listBoxHandHistory.SelectedIndex < listBoxHandHistory.Items.Count - 1)
            {
                listBoxHandHistory.SelectedIndex++;
            }
            RestartReplay();
        }

        private void btnNextReplay_Click(object sender, RoutedEventArgs e)
        {
            if (listBoxHandHistory.SelectedIndex > 0)
            {
                listBoxHandHistory.SelectedIndex--;
            }
            RestartReplay();
        }

        private void cmdImBack_Click(object sender, RoutedEventArgs e)
        {
            // Asks for Ready status and shows the sit-out-next-hand box only when seated (Table.Me
            // not null). It then hides this button, stops its blinking when that setting is on and
            // clears both sit-out checkboxes.
            OBROZO.Current.ChangeStatus(Table.Id, PlayerStatus.Ready);
            cbSitOutNextHand.SetVisible(Table.Me != null);
            cmdImBack.SetVisible(false);
            if (SettingsProgram.IsBlinkingImBackButton)
                _blinkAnimation.Stop(cmdImBack);
            cbSitOutNextHand.IsChecked = false;
            cbSitOutNextBB.IsChecked = false;
        }

        private void cbSitOutNextBB_Checked(object sender, RoutedEventArgs e)
        {
            // Nothing happens when not seated. The status is sent only if it differs, so checking
            // a box that already matches the current status sends nothing. When
            // CheckCallTime(false) fails, the box is unchecked again.
            if (this.Table ?.Me == null)
            {
                return;
            }

            if (this.Table.Me ?.Status != PlayerStatus.SitoutNextBB)
            {
                if (CheckCallTime(false))
                {
                    OBROZO.Current.ChangeStatus(Table.Id, PlayerStatus.SitoutNextBB);
                }
                else
                {
                    cbSitOutNextBB.IsChecked = false;
                }
            }
        }

        private void cbSitOutNextHand_Checked(object sender, RoutedEventArgs e)
        {
            if (this.Table ?.Me == null)
            {
                return;
            }

            if (this.Table.Me ?.Status != PlayerStatus.SitoutNextHand)
            {
                if (CheckCallTime(false))
                {
                    OBROZO.Current.ChangeStatus(Table.Id, PlayerStatus.SitoutNextHand);
                }
                else
                {
                    cbSitOutNextHand.IsChecked = false;
                }
            }
        }

        private void cbSitOut_Unchecked(object sender, RoutedEventArgs e)
        {
            // Ready is sent from any status except Ready and Sitout. Table must be non-null here;
            // when Table.Me is null both comparisons are true and Ready is still sent.
            if (this.Table.Me ?.Status != PlayerStatus.Ready)
            {
                if (this.Table.Me ?.Status != PlayerStatus.Sitout)
                {
                    OBROZO.Current.ChangeStatus(Table.Id, PlayerStatus.Ready);
                }
            }
        }

        private void cbSetStraddle_Checked(object sender, RoutedEventArgs e)
        {
            // The straddle flag is sent as Value 1 or 0 for this table id. The make-deal handlers
            // below send the same 1/0 values keyed by Table.Info.IdTournament instead.
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.SetStraddle, IdTable = Table.Id, Value = 1 });
        }

        private void cbSetStraddle_Unchecked(object sender, RoutedEventArgs e)
        {
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.SetStraddle, IdTable = Table.Id, Value = 0 });
        }

        private void cbMakeDeal_Checked(object sender, RoutedEventArgs e)
        {
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.SetMakeDeal, IdTournament = Table.Info.IdTournament, Value = 1 });
        }

        private void cbMakeDeal_Unchecked(object sender, RoutedEventArgs e)
        {
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.SetMakeDeal, IdTournament = Table.Info.IdTournament, Value = 0 });
        }

        private void cbAof_Checked(object sender, RoutedEventArgs e)
        {
            // The all-in-or-fold choice is sent to the server and stored, so SetAofState can
            // restore it for this user and table.
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.AllInOrFoldResetToDefault, IdTable = Table.Id, Value = 1 });
            SaveAofState(true);
        }

        private void cbAof_Unchecked(object sender, RoutedEventArgs e)
        {
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.AllInOrFoldResetToDefault, IdTable = Table.Id, Value = 0 });
            SaveAofState(false);
        }

        /// <summary>
        /// Keeps a nested map from MyId to table Id to flag in SettingsLocal. The outer dictionary
        /// and the user's inner one are created on first use, and settings are saved on every
        /// change. Example: user 7 unchecking at table 12 stores [7][12] = false, replacing any
        /// earlier value.
        /// </summary>
        private void SaveAofState(bool state)
        {
            var dict = SettingsLocal.Current.AofPerPlayerAndTable;
            if (dict == null)
            {
                dict = new Dictionary<int, Dictionary<int, bool>>();
                SettingsLocal.Current.AofPerPlayerAndTable = dict;
            }

            if (!dict.ContainsKey(OBROZO.Current.MyId))
            {
                dict[OBROZO.Current.MyId] = new();
            }
            
            dict[OBROZO.Current.MyId][Table.Id] = state;
            SettingsLocal.Current.Save();
        }

        /// <summary>
        /// Applies only when the table summary has OptionAllInOrFold set to true. It shows the
        /// checkbox and restores the saved flag, which defaults to true when this user or this
        /// table has no entry. The resulting state is then sent to the server.
        /// </summary>
        private void SetAofState()
        {
            if (Table?.SummaryRing?.OptionAllInOrFold != true)
            {
                return;
            }

            cbAoF.SetVisible(true);
            bool state = true;

            var dict = SettingsLocal.Current.AofPerPlayerAndTable;
            if (dict != null)
            {
                if (dict.TryGetValue(OBROZO.Current.MyId, out var aof))
                {
                    if (aof.TryGetValue(Table.Id, out var aofTable))
                    {
                        state = aofTable;
                    }
                }
            }

            // sets checkbox
            cbAoF.IsChecked = state;
            // send to server, since aof is turned on as default there, thus we should turn off
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.AllInOrFoldResetToDefault, IdTable = Table.Id, Value = state ? 1 : 0 });
        }
        
        /// <summary>
        /// An open window whose Tag equals "casino" is preferred. Otherwise the first lobby window
        /// is activated and asked to show the casino lobby, and when neither exists nothing
        /// happens.
        /// </summary>
        private void cmdCasino_Click(object sender, RoutedEventArgs e)
        {
            // activate window with casino tag
            foreach (Window window in Application.Current.Windows)
            {
                if (window.Tag != null && window.Tag.Equals("casino"))
                {
                    Util.ActivateWindow(window);
                    return;
                }
            }

            // else activate lobby and show casino
            foreach (Window window in Application.Current.Windows)
            {
                if (window is IWinLobby lobbyWindow)
                {
                    Util.ActivateWindow(window);
                    lobbyWindow.ShowCasinoLobby();
                    return;
                }
            }
        }
        
        private void cmdTournamentLobby_Click(object sender, RoutedEventArgs e)
        {
            // Needs Table.Tour to be set, since its Summary is handed to the tournament lobby.
            Util.ShowTournamentLobby(this.Table.Tour.Summary);
        }

        /// <summary>
        /// Activates the first open window implementing IWinLobby; when none is open nothing
        /// happens.
        /// </summary>
        private void cmdLobby_Click(object sender, RoutedEventArgs e)
        {
            // activate lobby window
            foreach (Window window in Application.Current.Windows)
            {
                if (window is IWinLobby lobbyWindow)
                {
                    Util.ActivateWindow(window);
                    return;
                }
            }
        }

        private void cmdLeaveSeat_Click(object sender, RoutedEventArgs e)
        {
            // A leave-seat request is sent only when CheckCallTime(false) returns true.
            if (CheckCallTime(false))
            {
                OBROZO.Current.ChangeStatus(Table.Id, PlayerStatus.LeaveSeat);
            }
        }

        private void cmdLeaveTable_Click(object sender, RoutedEventArgs e)
        {
            RequestClose();
        }
        
        private void cmdReload_Click(object sender, RoutedEventArgs e)
        {
            // Reloading needs a seat; without one a message box is shown and the reload panel is
            // not opened.
            if (Table.Me == null)
            {
                WPFMessageBox.Show(this, "You must be sit at the table!", Dic.Get("ButtonReload"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            divReload.Show(-1, _secondsToBuyChips);
        }

        private void cmdRebuy_Click(object sender, RoutedEventArgs e)
        {
            // All three panels are collapsed first, so only the rebuy panel is open afterwards.
            // btnTip2Strip_Click does the same for the strip-dealer panel.
            divRebuy.Visibility = Visibility.Collapsed;
            divReload.Visibility = Visibility.Collapsed;
            divStripDealer.Visibility = Visibility.Collapsed;
            divRebuy.ShowRebuy(Table);
        }
        
        private void cmdOptions_Click(object sender, RoutedEventArgs e)
        {
            Util.OpenWindow(typeof(WinOptions), false);
        }

        #region Chat

        private void btnExpandChat_Click(object sender, RoutedEventArgs e)
        {            
            // Expanding gives row 3 all of the star space shared with row 1. Collapsing sets rows
            // 1 and 3 back to a 10:1 ratio (1* and 0.1*).
            gridChat.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Star);
            gridChat.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Star);
        }

        private void btnCollapseChat_Click(object sender, RoutedEventArgs e)
        {
            gridChat.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
            gridChat.RowDefinitions[3].Height = new GridLength(0.1, GridUnitType.Star);
        }
      
        #endregion

        private void btnPreviousHand_Click(object sender, RoutedEventArgs e)
        {
            // Opens the replay of PreviousHandNumber through HandReplayer.
            HandReplayer.ViewReplay(PreviousHandNumber);
        }

        private void btnTip2Strip_Click(object sender, RoutedEventArgs e)
        {
            divRebuy.Visibility = Visibility.Collapsed;
            divReload.Visibility = Visibility.Collapsed;
            divStripDealer.Visibility = Visibility.Collapsed;
            divStripDealer.Display(Table);
        }

        private void CbRun2Times_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No message is sent while _isBinding is true. Otherwise the selected index itself is
            // sent as the run-it-twice value.
            if (_isBinding)
                return;
            SetRun2TimesTooltip();
            OBROZO.Current.Send(new ClientMsg
            {
                Type = ClientMsgType.SetRunItTwice,
                Value = cbRun2Times.SelectedIndex,
                IdTable = Table.Id
            });
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in propertyName with the calling member, so setters can call
        /// OnPropertyChanged() with no arguments. The null check skips raising when there are no
        /// subscribers.
        /// </summary>
        private void OnPropertyChanged(
           [System.Runtime.CompilerServices.CallerMemberName]
         string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender: this,
                    e: new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #region Window size logic

        private void Window_StateChanged(object sender, EventArgs e)
        {            
            // Minimized and changes made while _isBinding is true are ignored and not saved.
            // Maximized widens tableGrid to match the screen ratio at its current height, Normal
            // restores _tableGridOriginalWidth, and the maximized flag is saved on each handled
            // change.
            if(_isBinding || WindowState == WindowState.Minimized)
                return;
            if (WindowState == WindowState.Maximized)
            {
                tableGrid.Width = GetTableGridWidthFromCurrentScreen();
            }
            else if(WindowState == WindowState.Normal)
            {
                tableGrid.Width = _tableGridOriginalWidth;
            }
            SettingsLocal.Current.IsMaximized = WindowState == WindowState.Maximized;
            SettingsLocal.Current.Save();
        }

        private double GetTableGridWidthFromCurrentScreen()
        {
            // Uses the working area of the monitor holding this window. Example: a 1920 by 1040
            // area gives a ratio of about 1.846, so a 700-high grid becomes about 1292 wide.
            Rectangle screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle).WorkingArea;
            double screenWidth = screen.Width;
            double screenHeight = screen.Height;
            double ratio = screenWidth / screenHeight;
            return tableGrid.Height * ratio;
        }

        private void Window_SourceInitialized(object sender, EventArgs ea)
        {
            // hook event handler to the window
            _hwndSource = (HwndSource)PresentationSource.FromVisual((Window)sender);
            // WindowProc is installed on the HWND, then the ratio is taken from the size at this
            // point, before any saved size is applied, so the ratio enforced later comes from this
            // initial size and not from the stored one.
            _hwndSource.AddHook(WindowProc);

            // aspect ratio
            _aspectRatio = Width / Height;

            // Saved sizes are applied only when they are larger than DistanceBetweenPots. The
            // maximized state is applied last.
            if (SettingsLocal.Current.TableHeight > DistanceBetweenPots)
            {
                Height = SettingsLocal.Current.TableHeight;
            }
            if (SettingsLocal.Current.TableWidth > DistanceBetweenPots)
            {
                Width = SettingsLocal.Current.TableWidth;
            }
            if (SettingsLocal.Current.IsMaximized)
            {
                WindowState = WindowState.Maximized;
            }
        }

        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // All three handled messages return IntPtr.Zero, and only WINDOWPOSCHANGING sets
            // handled.
            switch ((Util.WM)msg)
            {
                case Util.WM.WINDOWPOSCHANGING:
                    {
                        var pos = (Util.WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(Util.WINDOWPOS));

                        if ((pos.flags & (int)Util.SWP.NOSIZE) != 0)
                        {
                            // allow window to be moved freely, 
                            // don't recalc size during the move (for better performance)
                            return IntPtr.Zero;
                        }

                        // The root visual is cast to Window; a null window skips the adjustment.
                        Visual element = HwndSource.FromHwnd(hwnd).RootVisual;
                        Window window = (Window)element;

                        if (window == null)
                        {
                            return IntPtr.Zero;
                        }

                        /* 
                            We need to re-calculate width and height of the window 
                            as per our desired aspect ratio. Which of the w/h needs 
                            to be adjusted depends on which edge of the window user 
                            is dragging.

                            This is last place in message "chain" where we can modify 
                            any values related to window size, because later, WPF will 
                            send sizing related messages of its own. So, any calculations 
                            we do need to be backed up here. 

                            Also, don't try to use any WPF code if you need to be able to 
                            move the window, because WPF will contaminate it with its own 
                            messages (for example, it always snaps to corners).

                        */

                        if (!_adjustingHeight.HasValue)
                        {
                            // figure out if we're changing width or height    
                            var pt = Util.GetMousePosition();
                            // Decided once per drag: dX is the cursor's distance to the nearer
                            // left or right edge and dY its distance to the nearer top or bottom
                            // edge. Example: 3 px from the right edge and 200 px from top and
                            // bottom gives dX=3 and dY=200, so _adjustingHeight is true and the
                            // height follows the width.
                            var dX = Math.Min(Math.Abs(pt.X - pos.x), Math.Abs(pt.X - pos.x - pos.cx));
                            var dY = Math.Min(Math.Abs(pt.Y - pos.y), Math.Abs(pt.Y - pos.y - pos.cy));
                            _adjustingHeight = new bool?(dY > dX);
                        }

                        // With a ratio of 1.6, a width of 1280 gives a height of 800. When the top
                        // or bottom edge is dragged, a height of 900 gives a width of 1440, unless
                        // the width already equals the working-area width, in which case it is
                        // kept.
                        if (_adjustingHeight.Value)
                        {
                            // height
                            pos.cy = (int)(pos.cx / _aspectRatio);
                        }
                        else 
                        {
                            // width
                            if (pos.cx != System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle).WorkingArea.Width)
                            { 
                                pos.cx = (int)(pos.cy * _aspectRatio);
                            }
                        }
                        
                        // Writing the struct back into lParam is what makes Windows use the
                        // adjusted size. handled tells HwndSource that this message has been dealt
                        // with.
                        Marshal.StructureToPtr(pos, lParam, true);
                        handled = true;
                    }
                    break;

                case Util.WM.EXITSIZEMOVE:
                {
                    // Clearing the edge choice makes the next drag decide again which side to
                    // adjust.
                    _adjustingHeight = null;
                    
                    // Disable minimize animation during resizing - window flickers on end of window moving
                    // windows with win+arrow keys
                    if (Environment.OSVersion.Version.Major >= 6)
                    {
                        int animation = 1;
                        Util.DwmSetWindowAttribute(hwnd, Util.DWMWA_TRANSITIONS_FORCEDISABLED, ref animation, Marshal.SizeOf(animation));
                    }
                    break;
                }

                case Util.WM.GETMINMAXINFO:
                    // These two cases toggle DWMWA_TRANSITIONS_FORCEDISABLED: it is set to 1 when
                    // a move or resize ends and back to 0 on GETMINMAXINFO. The major-version
                    // check limits the call to Windows versions 6 and later, which provide
                    // DwmSetWindowAttribute.
                    Util.WmGetMinMaxInfo(hwnd, lParam);

                    // Enable minimize animation when double clicking to maximize window
                    if (Environment.OSVersion.Version.Major >= 6)
                    {
                        int animation = 0;
                        Util.DwmSetWindowAttribute(hwnd, Util.DWMWA_TRANSITIONS_FORCEDISABLED, ref animation, Marshal.SizeOf(animation));
                    }
                    break;
            }

            return IntPtr.Zero;
        }
        #endregion Window size logic

        private void rctHeader_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click switches the window state only when the window is resizable, and
            // otherwise does nothing. A single press on a maximized window sets _mRestoreIfMove so
            // the next mouse move restores and drags it.
            if (e.ClickCount == 2) // handle double click on custom title bar
            {
                if (ResizeMode == ResizeMode.CanResize || ResizeMode == ResizeMode.CanResizeWithGrip)
                {
                    // window can be resized - switch window state...
                    Util.SwitchWindowState(this);
                    return;
                }
            }
            else if (WindowState == WindowState.Maximized)
            {
                // window is maximized - restore it once it gets moved
                _mRestoreIfMove = true;
            }
        }
        /// <summary>
        /// Releasing the button without moving clears the flag, so a plain click on a maximized
        /// title bar does not restore the window.
        /// </summary>
        private void rctHeader_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // on click - disable moving window
            _mRestoreIfMove = false;
        }

        /// <summary>
        /// The flag is cleared first so this runs once per press. The window is restored with the
        /// cursor at the same relative spot it held on the maximized window. Example: pressing 25%
        /// across, with a restore width of 1000, puts the window's left edge 250 px left of the
        /// cursor.
        /// </summary>
        private void rctHeader_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // move window
            if (_mRestoreIfMove)
            {
                // disable moving window
                _mRestoreIfMove = false;

                // The percentages use ActualWidth and ActualHeight read before WindowState
                // changes, so they refer to the maximized size.
                double percentHorizontal = e.GetPosition(this).X / ActualWidth;
                double targetHorizontal = RestoreBounds.Width * percentHorizontal;

                double percentVertical = e.GetPosition(this).Y / ActualHeight;
                double targetVertical = RestoreBounds.Height * percentVertical;

                WindowState = WindowState.Normal;

                Util.POINT lMousePosition;
                Util.GetCursorPos(out lMousePosition);

                Left = lMousePosition.X - targetHorizontal;
                Top = lMousePosition.Y - targetVertical;

                DragMove();
            }
        }
        /// <summary>
        /// DragMove throws InvalidOperationException when the left button is no longer pressed. The
        /// catch swallows any exception, so such a click just leaves the window where it is.
        /// </summary>
        private void rctHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // move window
            try
            {
                DragMove();
                e.Handled = true;
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
