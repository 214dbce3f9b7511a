/*
 * Sets up a table window: wiring controls to the table, showing or hiding features based on
 * settings and table type, and handling connection and server events. InitContext binds the seat,
 * bet, dealer and rock controls and the context-bound panels to the current Table, then Init sends
 * the first subscription and status requests. Window_Loaded sends further requests and applies
 * visibility settings. Server replies come back through Current_OnCustomMessage, which filters
 * them by table id and stores results in fields such as _tableHudStatistic that OnShowHudForPlayer
 * reads later. Handlers that may run off the UI thread queue their work on the window's Dispatcher
 * before touching controls.
 */
using CustomChromeLibrary;
using Microsoft.Web.WebView2.Core;
using CyneNor.Common;
using CyneNor.Events;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.uc;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace CyneNor
{
    /// <summary>
    /// Interaction logic for WinTable.xaml
    /// </summary>
    public partial class WinTable : CustomChromeWindow, IWinTable, INotifyPropertyChanged
    {
        /// <summary>
        /// Shows or hides the chat, text-bubble and emoticon tabs from the local settings. If the
        /// selected tab has just been hidden, it moves the selection to the first visible tab.
        /// </summary>
        private void UpdateChatTabVisibility()
        {
            // Update the chat tabs
            Util.SetVisible(tabChat, SettingsLocal.Current.IsTableChatVisible);
            Util.SetVisible(tabEmoText, SettingsLocal.Current.IsTableChatTextBubbleVisible);
            Util.SetVisible(tabEmoImage, SettingsLocal.Current.IsTableChatEmoticonsVisible);

            // Switch to a valid tab if needed
            if (tabs.SelectedItem is TabItem item && item?.Visibility != Visibility.Visible)
            {
                // If no tab is visible, FirstOrDefault returns null and the selection is cleared.
                tabs.SelectedItem = tabs.Items.OfType<TabItem>().FirstOrDefault(x => x.Visibility == Visibility.Visible);
            }
        }

        /// <summary>
        /// Queues the refresh on the window's Dispatcher so the tab visibility changes run on the
        /// UI thread, whichever thread raised the setting change.
        /// </summary>
        private void Current_OnSettingChanged()
        {
            Dispatcher.BeginInvoke(new Action(() => UpdateChatTabVisibility()));
        }

        /// <summary>
        /// Prepares the window for a table and asks the server for its initial state.
        /// </summary>
        private void Init(Table table)
        {

            // A null table does nothing at all, so no controls are bound and no requests are sent.
            if (table == null)
            {
                return;
            }

            // Any exception is logged and not rethrown. Because the steps run in order, a failure
            // inside InitContext also skips all three requests below.
            try
            {
                // Binds the controls before any request is sent.
                InitContext();

                // Subscribes this client to live updates for this table id. The call-time and
                // time-bank requests below use the same id.
                OBROZO.Current.Send(new ClientMsg
                {
                    Type = ClientMsgType.SubscribeLiveLobbySelected,
                    IdTable = _table.Id
                });

                OBROZO.Current.Send(new ClientMsg
                {
                    Type = ClientMsgType.CallTimeStatus,
                    IdTable = _table.Id
                });

                OBROZO.Current.Send(new ClientMsg
                {
                    Type = ClientMsgType.TimeBankSettingsGet,
                    IdTable = _table.Id
                });
            }
            catch (Exception ex)
            {
                // The exception is logged, and Init returns normally so the window stays open.
                Logger.Log("Table Init Exception", ex, true);
            }
        }

        /**
         * Update buttons content and style according to a user setting
         */
        private void ModifyTableButtons()
        {
            // Replaces the themed icon style with the application's default Button style, found by
            // type key. Rebuy and reload only get tooltips here, while the lobby button below also
            // gets text content.
            if (SettingsProgram.IsAddChipsTextContent)
            {
                cmdRebuy.Style = Application.Current.FindResource(typeof(Button)) as Style;
                cmdRebuy.ToolTip = Dic.Get("GlobalRebuy");
                cmdReload.Style = Application.Current.FindResource(typeof(Button)) as Style;
                cmdReload.ToolTip = Dic.Get("ButtonReload");
            }

            // This setting is checked separately, so either button group can switch to text
            // without the other.
            if (SettingsProgram.IsGoToLobbyTextContent)
            {
                cmdLobby.Style = Application.Current.FindResource(typeof(Button)) as Style;
                cmdLobby.Content = Dic.Get("TableGoToLobby");
            }
        }
        /**
         * Set the correct visibility for the RunItTwice elements
         */
        private void SetRunItTwice()
        {
            // Run it twice must be enabled at server level
            if (Table.SummaryRing == null || !SettingsProgram.RunItTwice || !Table.SummaryRing.OptionEnableR2T)
            {
                // Leaves the controls as they were when the table is not a ring table, or when
                // either the program setting or the server option disables run-it-twice.
                return;
            }

            // Show or hide run it twice according to SitAndGo / Options on Ring tables
            bool showRunItTwice = Table?.Me != null && !Table.IsTournament && !Table.SummaryRing.OptionR2TAlwaysOn;
            // The two flags differ only on OptionR2TAlwaysOn, so at most one branch below runs. If
            // the player is not seated or the table is a tournament, neither runs and the controls
            // keep their current visibility.
            bool showRunItTwice_AlwaysConstant = Table?.Me != null && !Table.IsTournament && Table.SummaryRing.OptionR2TAlwaysOn;

            // Per-table choice: show the selector and hide the forced label.
            if (showRunItTwice)
            {
                Util.SetVisible(txtRun2TimesForced, false);
                Util.SetVisible(cbRun2Times, true);

                // Reset the selected item without raising events
                cbRun2Times.SelectionChanged -= CbRun2Times_SelectionChanged;
                // The player's stored value is used directly as the index. Indexes 0, 1 and 2
                // match the OFF, ON and Ask items whose tooltips are set below.
                cbRun2Times.SelectedIndex = Table.Me.RunItTwice;
                // Reattaching the handler only after the assignment keeps this programmatic change
                // from running CbRun2Times_SelectionChanged.
                cbRun2Times.SelectionChanged += CbRun2Times_SelectionChanged;
                
                // Set tooltips
                cbRun2Times_Item1.ToolTip = $"{Dic.Get("OptionRunItTwice")} {Dic.Get("OptionAlwaysOFF")} ({Dic.Get("OptionOnThisTable")})";
                cbRun2Times_Item2.ToolTip = $"{Dic.Get("OptionRunItTwice")} {Dic.Get("OptionAlwaysON")} ({Dic.Get("OptionOnThisTable")})";
                cbRun2Times_Item3.ToolTip = $"{Dic.Get("OptionRunItTwice")} {Dic.Get("OptionAlwaysAsk")} ({Dic.Get("OptionOnThisTable")})";

                // Gives the closed combo box the tooltip of the item now selected.
                SetRun2TimesTooltip();
            }

            // The server forces run-it-twice on, so only the fixed label is shown and the player
            // gets no choice.
            if (showRunItTwice_AlwaysConstant)
            {
                Util.SetVisible(txtRun2TimesForced, true);
                Util.SetVisible(cbRun2Times, false);
            }
        }

        /// <summary>
        /// Sets the combo box tooltip from the selected index, using the same texts as the three
        /// items in SetRunItTwice.
        /// </summary>
        private void SetRun2TimesTooltip()
        {
            // Any index other than 0 to 2, including -1 when nothing is selected, leaves the
            // previous tooltip in place.
            switch (cbRun2Times.SelectedIndex)
            {
                case 0:
                    cbRun2Times.ToolTip = $"{Dic.Get("OptionRunItTwice")} {Dic.Get("OptionAlwaysOFF")} ({Dic.Get("OptionOnThisTable")})";
                    break;
                case 1:
                    cbRun2Times.ToolTip = $"{Dic.Get("OptionRunItTwice")} {Dic.Get("OptionAlwaysON")} ({Dic.Get("OptionOnThisTable")})";
                    break;
                case 2:
                    cbRun2Times.ToolTip = $"{Dic.Get("OptionRunItTwice")} {Dic.Get("OptionAlwaysAsk")} ({Dic.Get("OptionOnThisTable")})";
                    break;
            }
        }

        /**
         * Set the correct visibility for MakeDeal element
         */
        private void SetMakeDeal(TableInfo info)
        {
            // Reads the flag from the TableInfo passed in, not from Table.Info, so it reflects
            // whatever info update the caller is processing.
            Util.SetVisible(cbMakeDeal, info.CanMakeDeal);
        }

        /// <summary>
        /// Runs once the window has loaded: plays the open sound, sends more per-table requests,
        /// and applies settings to tabs and buttons.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Any failure is logged, and the steps after it in this block are skipped.
            try
            {
                SoundPlay.Play(SoundName.TableOpen, this);

                // Registers the window with the automatic log-off handling.
                Util.SubscribeWindowToAutoLogoff(this);

                // add the table number and id on the table.
                this.Title = string.Format(Dic.Get("TableTitle"), this.Table.Id, this.Table.Name, OBROZO.Current.Profile.Username);

                // Ask for shop settings.
                OBROZO.Current.Send(new ClientMsg
                {
                    Type = ClientMsgType.ShopSettings
                });
                // The reply to this request is handled in the TableStatistic case of
                // Current_OnCustomMessage, which fills ucPlayerStats only when its TableId
                // matches.
                OBROZO.Current.Send(new ClientMsg
                {
                    Type = ClientMsgType.GetPlayerTableStats,
                    IdTable = Table.Id
                });

                // HUD statistics are requested only when the HUD is enabled. Without them,
                // _tableHudStatistic stays null and OnShowHudForPlayer returns without showing
                // anything.
                if (SettingsLocal.Current.HudEnabled)
                {
                    OBROZO.Current.Send(new ClientMsg
                    {
                        Type = ClientMsgType.GetTableHudStats,
                        IdTable = Table.Id
                    });
                }

                // Calls the source-initialized handler directly with the loaded event's arguments.
                Window_SourceInitialized(sender, e);

                UpdateChatTabVisibility();

                // InitContext may already have hidden this tab for a tournament table, and this
                // line can make it visible again depending on the setting.
                Util.SetVisible(tabStats, SettingsLocal.Current.ShowPlayerTableSessionStats);
                // The casino button needs three things: skin settings must be loaded, the tile
                // lobby must be enabled in the skin, and the local casino setting must be on. A
                // null SkinSettings hides it.
                Util.SetVisible(cmdCasino, OBROZO.Current.SkinSettings != null && OBROZO.Current.SkinSettings.isTileLobbyEnabled && SettingsLocal.Current.IsCasinoEnabled);

                // These handlers are attached here, and not in InitContext, so they are added only
                // once per loaded window.
                ucSetPlayerNote.NoteConfirmed += UcSetPlayerNote_NoteConfirmed;
                ucSetPlayerNote.NoteCancelled += UcSetPlayerNote_NoteCancelled;
                // Applies localized text to the note editor's controls.
                ucSetPlayerNote.Translate();

                var allCards = new List<Card>(52);
                foreach (CardSuit suit in Enum.GetValues(typeof(CardSuit)))
                {
                    for (int i = 2; i <= 14; i++)
                    {
                        allCards.Add(new Card(i, suit, true));
                    }
                }

                var dealerCards = new Queue<Card>(52);
                while (allCards.Count > 0)
                {
                    var index = Util.Rnd.Next(allCards.Count);
                    dealerCards.Enqueue(allCards[index]);
                    allCards.RemoveAt(index);
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Window Loaded Exeption", ex, true);
            }
        }

        /// <summary>
        /// Queued at Render priority. It dims the table and, on every seat control, pauses the
        /// thinking timer and applies the reconnecting effect.
        /// </summary>
        private void Current_OnReconnecting()
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
            {
                grayness.Visibility = Visibility.Visible;
                foreach (var ucp in _playersUi)
                {
                    ucp.PauseThinkingTimer();
                    // Apply visual reconnecting indicator for disturbed players
                    ucp.ApplyReconnectingEffect();
                }
            }));
        }

        /// <summary>
        /// Lifts the dim overlay only when the event comes from the current connection instance and
        /// that instance is connected, authenticated and not forcibly disconnected. Seat
        /// reconnecting effects are left in place; Current_OnTableReconnected removes them.
        /// </summary>
        private void Current_OnConnected(OBROZO sender, MemberProfile profile)
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
            {
                if (sender == OBROZO.Current && sender.IsConnected && sender.IsAuthenticated && !sender.ForceDisconnect)
                {
                    grayness.Visibility = Visibility.Hidden;
                }
            }));
        }

        /// <summary>
        /// Restores this window after its own table has reconnected: it reprocesses the latest
        /// table info, lifts the overlay and clears the seat effects.
        /// </summary>
        private void Current_OnTableReconnected(int tableId)
        {
            // Ensure this correspond to this table, and the client disabled the reconnect UI
            if (Table == null || Table.Id != tableId)
            {
                // Events for other tables are dropped before any dispatcher work is queued.
                return;
            }

            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
            {
                // Checked again because Table may have changed between queuing this work and
                // running it on the UI thread.
                if (Table == null || Table.Id != tableId)
                {
                    return;
                }

                // Reapplies the latest known table info so the seats show the current state.
                if (Table.Info != null)
                {
                    ProcessTableInfo(Table.Info);
                }

                grayness.Visibility = Visibility.Hidden;

                foreach (var ucp in _playersUi)
                {
                    // Remove visual reconnecting indicator for disturbed players
                    ucp.RestoreReconnectingEffect();
                }
            }));
        }

        /// <summary>
        /// Binds all per-seat controls and context-bound panels to the current Table and applies
        /// table-type-specific visibility. Init calls it; it can safely run more than once.
        /// </summary>
        private void InitContext()
        {
            // Shows the variant label and the multiplier panel before anything else is bound.
            DisplayVariant();

            // Removing before adding keeps one subscription per handler, so repeated InitContext
            // calls do not handle each table info or spell event twice.
            Table.OnTableInfo -= Handle_OnTableInfoDispatcher;
            Table.OnTableInfo += Handle_OnTableInfoDispatcher;
            ucMySpells.OnRotateSeatsSpellActivated -= UcMySpells_OnRotateSeatsSpellActivated;
            ucMySpells.OnRotateSeatsSpellActivated += UcMySpells_OnRotateSeatsSpellActivated;

            // players
            if (_playersUi.Count == 0)
            {
                // Filled only on the first call, so a later call reuses the same ten seat
                // controls. The list index is the seat position used with GetPositionFromRank
                // elsewhere in this class.
                _playersUi.Add(ucPlayer0);
                _playersUi.Add(ucPlayer1);
                _playersUi.Add(ucPlayer2);
                _playersUi.Add(ucPlayer3);
                _playersUi.Add(ucPlayer4);
                _playersUi.Add(ucPlayer5);
                _playersUi.Add(ucPlayer6);
                _playersUi.Add(ucPlayer7);
                _playersUi.Add(ucPlayer8);
                _playersUi.Add(ucPlayer9);
            }

            foreach (var b in _playersUi)
            {
                // The Table is reassigned on every call, so the seats follow the current table
                // even when the list is reused.
                b.Table = Table;
            }

            // bets amount
            if (_bidsUi.Count == 0)
            {
                _bidsUi.Add(ucAmount0);
                _bidsUi.Add(ucAmount1);
                _bidsUi.Add(ucAmount2);
                _bidsUi.Add(ucAmount3);
                _bidsUi.Add(ucAmount4);
                _bidsUi.Add(ucAmount5);
                _bidsUi.Add(ucAmount6);
                _bidsUi.Add(ucAmount7);
                _bidsUi.Add(ucAmount8);
                _bidsUi.Add(ucAmount9);
            }

            // Each bet control receives its seat index, 0 to 9, matching its place in _bidsUi.
            var i = 0;
            foreach (var a in _bidsUi)
            {
                a.SetContext(Table, i++);
            }

            // dealer
            if (_dealerUi.Count == 0)
            {
                _dealerUi.Add(imgDealer0);
                _dealerUi.Add(imgDealer1);
                _dealerUi.Add(imgDealer2);
                _dealerUi.Add(imgDealer3);
                _dealerUi.Add(imgDealer4);
                _dealerUi.Add(imgDealer5);
                _dealerUi.Add(imgDealer6);
                _dealerUi.Add(imgDealer7);
                _dealerUi.Add(imgDealer8);
                _dealerUi.Add(imgDealer9);
            }

            // All dealer markers start hidden.
            _dealerUi.ForEach(img => img.Visibility = Visibility.Hidden);

            // rock
            if (_rockUi.Count == 0)
            {
                _rockUi.Add(imgRock0);
                _rockUi.Add(imgRock1);
                _rockUi.Add(imgRock2);
                _rockUi.Add(imgRock3);
                _rockUi.Add(imgRock4);
                _rockUi.Add(imgRock5);
                _rockUi.Add(imgRock6);
                _rockUi.Add(imgRock7);
                _rockUi.Add(imgRock8);
                _rockUi.Add(imgRock9);
            }
            // All rock markers also start hidden.
            _rockUi.ForEach(img => img.Visibility = Visibility.Hidden);

            // Each panel's Context is assigned on every call so it follows the current table.
            ucDealerChat.Context = Table;
            ucChat.Context = Table;
            ucEmoText.Context = Table;
            ucEmoImage.Context = Table;
            divReload.Context = Table;
            ucMessages.Context = Table;
            ucDealerBounty.Context = Table;
            ucBidding1.Context = Table;

            SetBlindText();
            SetBackgroundAndSpecialTheme();
            SetDefaultSeatingPlacement();

            // Starts from the profile's run-it-twice preference. SetRunItTwice later replaces this
            // with the seated player's own value on ring tables.
            cbRun2Times.SelectedIndex = OBROZO.Current.Profile.Preferences.RunItTwice;

            // Records the preferred seat for this seat count and whether the table is a racetrack
            // layout. Both are captured as they were at load time.
            _preferedSeatAtLoading = SettingsUser.Current.GetPreferredSeat(Table.NbSeats);
            _templateRacetrackAtLoading = Table.IsRaceTrack;

            // For mixed-game ring tables, asks for variant details. The MixTablesDetails case in
            // Current_OnCustomMessage builds the view model and shows tabMixTable when the ids
            // match.
            if (_table.SummaryRing != null && _table.SummaryRing.IsMixTable)
            {
                OBROZO.Current.Send(new ClientMsg
                {
                    Type = ClientMsgType.RequestMixedTablesDetails,
                    Value = _table.Id
                });
            }

            // Ring tables show the ring explainer. Tournament tables show the tournament explainer
            // and also get the tournament tabs and panels set up below.
            if (!Table.IsTournament)
            {
                ucBannerExplainerPopup.ShowExplainer(FeatureBannerLocation.RingTableInfo);
                Util.SetVisible(btnShowRingBannerExplainer, ucBannerExplainer.GetIsVisible(FeatureBannerLocation.RingTableInfo));
            }
            else if (Table.IsTournament)
            {
                ucBannerExplainerPopup.ShowExplainer(FeatureBannerLocation.TournamentTableInfo);
                Util.SetVisible(btnShowTourBannerExplainer, ucBannerExplainer.GetIsVisible(FeatureBannerLocation.TournamentTableInfo));
                // Hides the session stats tab for tournaments. Window_Loaded may show it again
                // depending on the setting.
                Util.SetVisible(tabStats, false);

                Tournament tourn = null;

                Util.SetVisible(menuTourInfo, true);
                Util.SetVisible(cmdTournamentLobby, true);
                Util.SetVisible(tabTournament, true);
                Util.SetVisible(tabPrizePool, true);
                
                //desktop prize pool
                ucPrizePool.BindPrizePool(_table.Tour);

                // mobile prize pool
                ucWinMTTDetails1.Init(Table.Tour);

                // Uses the MTT cached for this tournament id if there is one, and otherwise falls
                // back to a tournament looked up from the table's summary.
                tourn = OBROZO.Current.GetMtt(_table.Tour.Id) ?? OBROZO.Current.GetTournament(_table.Tour.Summary);

                ucTournamentInfo.SetMtt(tourn);

                // The Fall Guys panel is shown only when the level id is not -1.
                if (tourn.Summary.IdFallGuysTournamentLevels != -1)
                {
                    ucFallGuys.SetMtt(tourn);
                    ucFallGuys.Visibility = Visibility.Visible;
                }

                if (tourn.Summary.IsMultiDayTournament)
                {
                    ucMultiDayTour.SetMtt(tourn);
                    ucMultiDayTour.Visibility = Visibility.Visible;
                }

                if (tourn.Summary.MultiDayTournamentConfiguration?.MysteryBountyType == MysteryBountyType.MysteryBountyWithBattleShips)
                {
                    btnBattleshipsBoard.Visibility = Visibility.Visible;
                }

                // Shows the no-spell zone when the spell template is set (id not -1) and the
                // number of active players is still below the minimum needed to activate it. For
                // example, a minimum of 10 with 8 active shows the panel and a five-second
                // message; with 12 active nothing is shown.
                if (tourn.Summary.BountySpellConfiguration != null
                    && tourn.Summary.BountySpellConfiguration.IdBountySpellTemplate != -1
                    && tourn.Summary.BountySpellConfiguration.MinPlayersRequredToActivateSpell > Table.Tour.Summary.NbPlayersActive)
                {
                    SoundPlay.Play(SoundName.WaitingOver, true, this);
                    panelNoSpellZone.Visibility = Visibility.Visible;
                    ucMessages.SetMessage($"{Dic.Get("GlobalNoSpellZone")}! {Environment.NewLine}{Dic.Get("TournamentStillIn")}: {string.Format("{0}", Table.Tour.Summary.NbPlayersActive)}", TimeSpan.FromSeconds(5));
                }

                // A tournament that has not started, either because it has time left before
                // starting or because it is a sit-and-go or spin format, plays the buzzer and
                // shows a 30-second pause.
                if (!tourn.Summary.IsRunning() && (tourn.Summary.StartIn > 0 || tourn.Summary.IsSnGOrSpinnG))
                {
                    SoundPlay.Play(SoundName.Buzzer, true, this);
                    ShowPause(30, null, true);
                }
                else if (tourn.Summary.Status2 == TournamentStatus2.Completed)
                {
                    panelTotalPot.Visibility = Visibility.Hidden;
                    txtGameStatus.Text = Dic.Get("LobbyRegistrationCompleted");
                    txtGameStatus.Visibility = Visibility.Visible;
                    divRebuy.Visibility = Visibility.Hidden;
                    divReload.Visibility = Visibility.Hidden;

                    _blinkAnimation.Begin(txtGameStatus);
                }
            }
        }

        /// <summary>
        /// Routes custom server messages on the UI thread. Most cases drop messages meant for other
        /// tables or tournaments by comparing ids. Payloads arrive either as JToken, which is
        /// deserialized here, or as objects already typed.
        /// </summary>
        private void Current_OnCustomMessage(OBROZO sender, CustomMessageType type, object msg)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (type)
                {
                    case CustomMessageType.CallTimeStatus:
                        // Stored with no table id check, then handed to CheckCallTime.
                        _callTimeStatuses = (List<PlayerCallTime>)msg;
                        CheckCallTime(true);
                        break;
                    case CustomMessageType.TableHudStatistic:
                        var hud = ((JToken)msg).ToObject<TableHudStatistic>();
                        // Only a matching table replaces the stored HUD statistics that
                        // OnShowHudForPlayer reads later.
                        if (hud.TableId == Table.Id)
                            _tableHudStatistic = hud;
                        break;
                    case CustomMessageType.TableStatistic:
                        var stats = ((JToken)msg).ToObject<TableStatistic>();
                        if (stats.TableId == Table.Id)
                            ucPlayerStats.Init(Table.CurrencyPlay, OBROZO.Current.MyId, stats.PlayStatistics);
                        break;
                    case CustomMessageType.MixTablesDetails:
                        var details = (MixTableVariantDetails)msg;
                        if (details.IdTable == Table.Id)
                        {
                            MixTableDetailsViewModel = new MixTableDetailsViewModel(details, Table.Currency);
                            tabMixTable.Visibility = Visibility.Visible;
                        }
                        break;
                    case CustomMessageType.MixTableVariantUpdate:
                        var update = (MixTableVariantUpdate)msg;
                        if (update.IdTable == Table.Id)
                        {
                            // Keeps the current variant for later use and shows the hand index
                            // info for it.
                            _mixTableVariant = update.CurrentVariant;
                            ucMixTableHandIndexInfo.ShowHandIndexInfo(update);
                        }
                        break;
                    case CustomMessageType.BountySpellExecuted:
                        var spell = ((JToken)msg).ToObject<BountySpellExecutedModel>();
                        if (Table.IsTournament && spell.IdTournament == Table.Tour.Id)
                        {
                            ucBountySpellExecutedPopup.ExecuteSpell(spell, Table);
                            // Refreshes the spell panel from the seated player's spells. If the
                            // player is not seated, null is passed.
                            ucMySpells.SetSpells(Table.Me?.PlayerSpells);
                        }
                        break;
                    case CustomMessageType.AntiBotQuestion:
                        // A question is shown only to a seated player and is tagged with this
                        // table's id.
                        if (Table.Me != null)
                            ucCaptcha.SetQuestion((AntiBotQuestion)msg, Table.Id);
                        break;
                    case CustomMessageType.AskQuestion:
                        var question = ((JToken)msg).ToObject<AskQuestion>();
                        if (question.IdTable == Table.Id)
                            ucAskQuestion.Display(question);
                        break;
                    case CustomMessageType.HandHistory:
                        // Hand history is used only by replay windows. The list is replaced as a
                        // whole.
                        if (Table.IsReplay)
                        {
                            Hands = new ObservableCollection<HandPlayed>(((HandHistory)msg).Hands);
                            OnPropertyChanged(nameof(Hands));
                            // Picks the hand whose number matches the replay data. It assigns the
                            // backing field directly and then raises the change for SelectedHand
                            // by hand.
                            _selectedHand = Hands.FirstOrDefault(h => h.HandNumber == _replayData.HandNumber);
                            OnPropertyChanged(nameof(SelectedHand));
                        }
                        break;
                }
            }));
        }

        /// <summary>
        /// Marks every other seated player as selectable for the rotate-seats spell, then clears
        /// all markers after ten seconds.
        /// </summary>
        private void UcMySpells_OnRotateSeatsSpellActivated()
        {
            Table.Info.Players.ForEach(p =>
            {
                if (p != null && p.Id != OBROZO.Current.MyId)
                {
                    // GetPositionFromRank turns the player's rank into an index into the ten seat
                    // controls.
                    _playersUi[Table.GetPositionFromRank(p.Rank)].ShowSelectPlayer(true);
                }
            });

            // The wait runs on a pool task so the UI thread is not blocked. The reset is queued
            // back through the Dispatcher because it touches controls.
            Task.Factory.StartNew(new Action(() =>
            {
                // wait 10 seconds
                System.Threading.Thread.Sleep(10000);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Clears the markers on every seated player, not just the ones marked above.
                    // This uses Table.Info as it is after the wait, so players who have left are
                    // skipped.
                    Table.Info.Players.ForEach(p =>
                    {
                        if (p != null)
                        {
                            _playersUi[Table.GetPositionFromRank(p.Rank)].ShowSelectPlayer(false);
                        }
                    });
                }));
            }));
        }

        /// <summary>
        /// Sends the chosen target for the spell request, with the selected player's id in Value2,
        /// and clears every selection marker right away. The delayed reset from the rotate-seats
        /// handler may then have nothing left to clear.
        /// </summary>
        private void OnBountyPlayerSelected(int selectedPlayerId)
        {
            // Send player's selection to the server
            OBROZO.Current.Send(new ClientMsg
            {
                Type = ClientMsgType.UseSpellRequest,
                IdTable = Table.Id,
                Value = 5,
                Value2 = selectedPlayerId
            });

            // reset the select player property
            Table.Info.Players.ForEach(p =>
            {
                // Empty seats appear as null entries in the player list and are skipped.
                if (p != null)
                {
                    _playersUi[Table.GetPositionFromRank(p.Rank)].ShowSelectPlayer(false);
                }
            });
        }

        /// <summary>
        /// Shows the HUD popup for one player. It returns without doing anything if the player is
        /// not at the table, no HUD statistics have arrived, or there is no entry for this player.
        /// </summary>
        private void OnShowHudForPlayer(ShowHudForPlayerPayload payload)
        {
            Player player = Table.FindPlayer(payload.PlayerId);
            if (player == null || _tableHudStatistic == null || _tableHudStatistic.HudStatsPerPlayers == null)
                return;

            PlayerHudStatistic playerHudStatistic = _tableHudStatistic.HudStatsPerPlayers.FirstOrDefault(x => x.PlayerId == payload.PlayerId);
            if (playerHudStatistic == null)
                return;

            ucPlayerHudStatistic.Show(playerHudStatistic, player.Name, payload.AvatarImage);
        }

        /// <summary>
        /// Opens the note editor for a player at this table, prefilled from the note and color
        /// saved in the local profile preferences.
        /// </summary>
        private void OnShowPlayerNote(ShowPlayerNotePayload payload)
        {
            Player player = Table.FindPlayer(payload.PlayerId);
            if (player == null)
                return;

            // The avatar URL is replaced only when the payload carries an image with a loaded
            // source. Otherwise the editor keeps whatever URL it already had.
            ucSetPlayerNote.playerAvatar.PlayerName = payload.PlayerName;
            if (payload.AvatarImage?.Source != null)
            {
                ucSetPlayerNote.playerAvatar.AvatarUrl = payload.AvatarImage.ImageUrl;
            }

            // Only require the player id as the actual note will be handled on the server
            if (OBROZO.Current.Profile?.Preferences != null)
            {
                string playerNoteText = null;
                string playerNoteColor = null;
                
                // When either dictionary is null, the conditional call is skipped and the local
                // variable stays null, which is then treated the same as having no note.
                OBROZO.Current.Profile.Preferences.PlayerNotes?.TryGetValue(payload.PlayerId, out playerNoteText);
                OBROZO.Current.Profile.Preferences.PlayerColor?.TryGetValue(payload.PlayerId, out playerNoteColor);
                
                if (!string.IsNullOrEmpty(playerNoteText))
                {
                    ucSetPlayerNote.NoteText = playerNoteText;
                }
                else
                {
                    ucSetPlayerNote.NoteText = string.Empty;
                }

                if (!string.IsNullOrEmpty(playerNoteColor))
                {
                    try
                    {
                        // The color is stored as a string and parsed with BrushConverter. A value
                        // that cannot be parsed, or that is not a solid brush, falls back to
                        // Reset.
                        ucSetPlayerNote.NoteColor = new BrushConverter().ConvertFromString(playerNoteColor) as SolidColorBrush;
                    }
                    catch
                    {
                        ucSetPlayerNote.Reset();
                    }
                }
                else
                {
                    ucSetPlayerNote.Reset();
                }
            }

            // The player id stored in Tag is read back by UcSetPlayerNote_NoteConfirmed when the
            // note is saved.
            ucSetPlayerNote.Tag = payload.PlayerId;
            ucSetPlayerNote.Visibility = Visibility.Visible;
            ucSetPlayerNote.FocusTextBox();
        }

        /// <summary>
        /// Sends the note text and the color as two separate messages, keyed by the player id kept
        /// in Tag. The editor is hidden in every case.
        /// </summary>
        private void UcSetPlayerNote_NoteConfirmed(object sender, NoteConfirmedEventArgs e)
        {
            int playerId = (int)ucSetPlayerNote.Tag;
            // An id of 0 skips both sends, so nothing is saved, but the editor still closes.
            if (playerId != 0)
            {
                OBROZO.Current.Send(new ClientMsg
                {
                    Type = ClientMsgType.SetPlayerNotes,
                    Value = playerId,
                    Str1 = e.NoteText
                });
                OBROZO.Current.Send(new ClientMsg
                {
                    Type = ClientMsgType.SetPlayerColor,
                    Value = playerId,
                    Str1 = e.NoteColor
                });
            }
            
            ucSetPlayerNote.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Closes the editor without sending anything.
        /// </summary>
        private void UcSetPlayerNote_NoteCancelled(object sender, EventArgs e)
        {
            ucSetPlayerNote.Visibility = Visibility.Hidden;
        }

        private void OnCasinoGameRunningChanged(bool isRunning)
        {
            // Switches between the colored and plain casino icons from the application resources,
            // depending on whether a casino game is running.
            cmdCasino.Content = isRunning ? Application.Current.Resources["imgCasinoColor"] as DrawingImage : Application.Current.Resources["imgCasino"] as DrawingImage;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Unless the setting limits dragging to the title bar, a click anywhere on the window
            // is passed to the header's drag handler.
            if (SettingsProgram.MoveTableWindowOnlyOnTitlebar == false)
            {
                rctHeader_MouseLeftButtonDown(sender, e);
            }

            // Marked handled in both cases, so the click does not go further up the tree.
            e.Handled = true;
        }

        /// <summary>
        /// Sets the variant label and shows the 72 side-game multiplier when it is enabled.
        /// </summary>
        private void DisplayVariant()
        {
            lblTitleVariant.Content = VariantTypeUtil.TypeToString(Table.Variant);
            // A null anywhere in the chain counts as disabled. The multiplier grid is only ever
            // shown here, never hidden.
            if (Table.SummaryRing?.SeventyTwoSideGameSettings?.SeventyTwoSideGameEnabled == true)
            {
                Util.SetVisible(gridMultiplier, true);
                txtMultiplierValue.Text = string.Format(Dic.Get("Game72BonusMultiplier"), Table.SummaryRing?.SeventyTwoSideGameSettings.BigBlindMultiplier);
            }
        }
        /// <summary>
        /// Builds a resource path from a table name. For example, "Green" gives
        /// "/Theme;component/Images/Tables/tableGreen.png".
        /// </summary>
        private string GetTableImageName(string tableName)
        {
            return "/Theme;component/Images/Tables/table" + tableName + ".png";
        }

        /// <summary>
        /// Like GetTableImageName, but the extension comes from the program settings. For example,
        /// "Wood" with format "jpg" gives ".../backgroundWood.jpg".
        /// </summary>
        private string GetTableBackgroundName(string backgroundName)
        {
            return "/Theme;component/Images/Tables/background" + backgroundName + "." + SettingsProgram.TableBgImageFormat;
        }

    }
}
