/*
 * Applies each server message about a table to this poker table window, updating seat controls,
 * bet and pot displays, animations, sounds and popups, and sending follow-up requests back through
 * OBROZO.Current. Every message first reaches the dealer chat and folded-cards controls, and the
 * message panel as well when the user is seated. The rest runs only for messages addressed to this
 * table or to id 0. Own-leave handling and a seated-only switch run before a general switch on
 * msg.Type, so some types act in both switches, the seated one first. Per-hand fields such as
 * _playerIndex and _potResultCounter are reset at HandStart and advanced by later messages of the
 * same hand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using CustomChromeLibrary;
using CyneNor.Common;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.uc;

namespace CyneNor
{
    public partial class WinTable : CustomChromeWindow, INotifyPropertyChanged, IWinTable
    {
        /// <summary>
        /// The user's own seat on this table, read fresh on each access; it is null while the user
        /// is not seated.
        /// </summary>
        private Player Me => Table.Me;

        /// <summary>
        /// Handles one server message for this table. It is async void, so whoever raises it does
        /// not wait for the awaited pot processing or delay to finish. The me argument is used for
        /// the PlayerStatus, rebuy and draw-turn checks, while Me is read from Table elsewhere.
        /// </summary>
        private async void Handle_OnTableInfo(Table t, ServerMsg msg, Player me)
        {
            // The dealer chat and folded-cards controls get every message, even ones for another
            // table, before the table id filter below.
            ucDealerChat.OnTableMsg(msg);
            // The current seat is passed along, so the folded-cards control also runs when the
            // user is only watching.
            ucFolded.OnTableMsg(msg, Me);
            // The message panel gets messages only while the user holds a seat.
            if (Me != null)
            {
                ucMessages.OnTableMsg(msg);
            }

            // Id 0 is let through as well as this table's id, so handlers that need an exact
            // match, such as PotResult, check it again.
            if (msg.IdTable == Table.Id || msg.IdTable == 0)
            {
                #region Action on other player's message
                // When any player leaves, the chat enable state is recomputed, because it may
                // depend on who is still seated.
                if (msg.Type == ServerMsgType.PlayerLeave)
                {
                    CheckChatEnable();
                    // The rest of this block resets the window only when the user is the one who
                    // left.
                    if (msg.IdPlayer == OBROZO.Current.MyId)
                    {
                        // Seat placement goes back to its default layout once the user no longer
                        // has a seat to centre on.
                        SetDefaultSeatingPlacement();

                        if (SettingsProgram.IsBlinkingImBackButton)
                        {
                            _blinkAnimation.Stop(cmdImBack);
                        }
                        Util.SetVisible(gridPostBB, false);
                        Util.SetVisible(cmdImBack, false);
                        Util.SetVisible(cbSitOutNextHand, false);
                        Util.SetVisible(lblHandNumber, false);
                        // Both sit-out checkboxes are cleared so that a later seat does not
                        // inherit a pending sit-out request.
                        cbSitOutNextBB.IsChecked = false;
                        cbSitOutNextHand.IsChecked = false;

                        // Tournament tables have no ring summary, so only ring tables update the
                        // lobby's seated flag.
                        if (!Table.IsTournament && OBROZO.Current.RingTablesSummaries != null)
                        {
                            // ToList takes a copy of the summaries, so the lookup runs on a
                            // snapshot rather than the live collection.
                            TableSummary table = OBROZO.Current.RingTablesSummaries.ToList().FirstOrDefault(x => x.Id == msg.IdTable);
                            if (table != null)
                            {
                                table.ImSitOnTheTable = false;
                            }
                        }
                        // A nonzero _preferedSeatAtLoading means a preferred seat was recorded at
                        // load time, so the table info is processed again to lay the seats out
                        // without the user.
                        if (_preferedSeatAtLoading != 0)
                        {
                            ProcessTableInfo(Table.Info);
                        }
                    }
                }
                #endregion
                #region Action on current game (player seated)
                // A mixed table may override the table's variant for the current game, and that
                // value drives the draw and Badugi branches below.
                VariantType2 variant = _mixTableVariant.HasValue ? _mixTableVariant.Value : Table.Variant;

                // Everything in this block runs only while the user is seated, on every message
                // that passes the table filter.
                if (Me != null)
                {
                    // The lobby summary flag is set to true on each message while the user is
                    // seated, mirroring the reset done on leave.
                    if (!Table.IsTournament && OBROZO.Current.RingTablesSummaries != null)
                    {
                        TableSummary seatedTable = OBROZO.Current.RingTablesSummaries.ToList().FirstOrDefault(x => x.Id == msg.IdTable);
                        if (seatedTable != null)
                        {
                            seatedTable.ImSitOnTheTable = true;
                        }
                    }

                    #region Select cards during card change
                    // In draw variants the user's own seat control must raise card-selection
                    // events so that discards can be chosen.
                    if (VariantTypeUtil.IsDrawVariant(variant))
                    {
                        ucPlayer ucP = _playersUi[Table.GetPositionFromRank(Me.Rank)];
                        // Removing the handler before adding it keeps exactly one subscription,
                        // even though this block runs on every message.
                        ucP.OnCardsSelectionChanged -= Player_OnCardsSelectionChanged;
                        ucP.OnCardsSelectionChanged += Player_OnCardsSelectionChanged;
                        // Replace-card mode is stopped only the first time, and the flag stops
                        // later messages from interrupting a selection the user has started.
                        if (!_replaceCardsInitialized)
                        {
                            ucP.StopReplaceCards();
                        }
                        _replaceCardsInitialized = true;
                    }
                    else
                    {
                        // In other variants the handler is removed. Removing a handler that was
                        // never added has no effect on a C# event.
                        _playersUi[Table.GetPositionFromRank(Me.Rank)].OnCardsSelectionChanged -= new CyneNor.uc.ucPlayer.OnTripleDrawCardsSelectionHandler(this.Player_OnCardsSelectionChanged);
                    }

                    #endregion

                    #region Action on messages
                    // Reactions that apply only while seated. The types listed with a bare break
                    // have their handling in the general switch below.
                    switch (msg.Type)
                    {
                        case ServerMsgType.HandStart:
                        case ServerMsgType.PlayerTurnChange:
                        case ServerMsgType.MoveToPot:
                        case ServerMsgType.PlayerSetRunItTwice:
                        case ServerMsgType.PlayerPlayStatistic:
                            break;
                        case ServerMsgType.PlayerTakeSeat:
                            // determine time to buy chips
                            this._secondsToBuyChips = (int)msg.Value2;
                            this.SetRunItTwice();
                            this.SetAofState();
                            // msg.Value is the seat the user took, and it is used to place that
                            // seat on screen.
                            if (msg.IdPlayer == Table.MyId)
                            {
                                Set6HSeatingPlacement(msg.Value);
                            }
                            // A layout request with Value 1 is sent after every seat taken at this
                            // table. HandStart sends the same request.
                            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.NewGameLayout, IdTable = Table.Id, Value = 1 });

                            // HUD stats are requested only when the HUD is enabled locally, here
                            // and at HandStart and in the general PlayerTakeSeat case.
                            if (SettingsLocal.Current.HudEnabled)
                            {
                                OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.GetTableHudStats, IdTable = this.Table.Id });
                            }
                            break;
                        case ServerMsgType.TournamentAddChipsResult:
                            // The rebuy is flagged for the next hand, and the tooltip text says
                            // so.
                            _rebuyOnNextHand = true;
                            cmdRebuy.ToolTip = Dic.Get("GlobalRebuy") + " " + Dic.Get("GlobalNextHand");
                            break;
                        case ServerMsgType.PlayerBuyChips:
                            if (msg.IdPlayer == Table.MyId)
                            {
                                // Rebuy visibility is checked again only after the user's own chip
                                // purchase, not after another player's.
                                CheckVisibilityOfRebuy(Me);
                            }
                            break;
                        // Info and TournamentEndResult both reset the dealer animation, rebuy
                        // button, the user's seat view and the blind label. The general switch
                        // then acts on each of them as well.
                        case ServerMsgType.Info:
                        case ServerMsgType.TournamentEndResult:
                            AnimDealer.Stop();
                            CheckVisibilityOfRebuy(Me);
                            UpdateUIForPlayer(Me, true);
                            SetBlindText();
                            break;
                        case ServerMsgType.CallTimeCallTimeInProgress:
                        case ServerMsgType.CallTimeNoActivated:
                            CheckCallTime();
                            break;
                    }
                }
                #endregion

                #endregion

                // The player object sent with the message is preferred. Otherwise the player is
                // looked up by id on the table, and the result can be null when neither gives a
                // player.
                Player player = msg.PlayerData ?? Table.FindPlayer(msg.IdPlayer);

                // Action according the type of server message
                switch (msg.Type)
                {
                    // HandStart resets all per-hand state. Values is read by index: 3 is the
                    // straddle flag, 4 the bounty pot and 5 the jackpot, each guarded by a count
                    // check.
                    case ServerMsgType.HandStart:
                        _potResultCounter = 0;
                        _isWinnerByFold = false;
                        // The bidding panel refreshes first, so its controls reflect the new hand
                        // before the rest of the reset runs.
                        ucBidding1.Refresh(msg, Me);
                        SoundPlay.Play(SoundName.ShufflingCards, this);
                        ucHandStrength.LabelText = "Hand strength:";
                        Util.SetVisible(ucHandStrength, true);
                        Util.SetVisible(ucHandStrength2, false);
                        // The hand-strength border shows only for a seated user who has left it
                        // switched on.
                        Util.SetVisible(borderHandStrength, Me != null && _isHsVisible);
                        // Example: Values of [a, b, c, 1] has a count of 4, so the straddle
                        // checkbox shows. With three or fewer values it stays hidden.
                        Util.SetVisible(cbSetStraddle, msg.Values.Count > 3 && msg.Values[3] == 1);
                        Util.SetVisible(cbSitOutNextHand, Me != null);
                        Util.SetVisible(ucDealerBounty, Table.SummaryRing != null && Table.SummaryRing.BountyRing != 0);
                        // When SummaryRing is null, the null-conditional comparison with 0 is
                        // true, so in that case only the count check decides.
                        if (Table.SummaryRing?.BountyRing != 0 && msg.Values.Count > 4)
                        {
                            ucDealerBounty.Currency = Table.CurrencyPlay;
                            ucDealerBounty.SetBountyPot(msg.Values[4], true);
                        }
                        // Each seat's hand-strength badge is hidden. On cap tables each seated
                        // player's CAPMoney is reset to the table's cap.
                        _playersUi.ForEach(x =>
                            {
                                x.ucHandStrength.Visibility = Visibility.Hidden;
                                var p = x.CurrentPlayer;
                                if (p != null && Table.IsCap)
                                {
                                    p.CAPMoney = Table.SummaryRing.Ext.Cap;
                                }

                            });
                        ucBidding1.HasBetThisRound = false;
                        publicCards.SetCards(null);
                        // Every bet display is set back to zero for the new hand.
                        _bidsUi.ForEach(c => c.SetAmount(0, 0));
                        if (msg.Values.Count > 5)
                        {
                            SetJackPotText(msg.Values[5]);
                        }
                        // msg.Value is the hand number shown on the table.
                        SetHandNumberText((int)msg.Value);
                        RemoveArtifacts();
                        RemoveFoldedCards();
                        ucFolded.Visibility = Visibility.Hidden;
                        // _playerIndex counts dealt players in order. It is advanced in
                        // SendCardHidden, so it has to restart at zero for each hand.
                        _playerIndex = 0;
                        _amountWonThisRound = 0;
                        // The per-hand lists of card destinations are cleared, so animations from
                        // the last hand do not carry over.
                        _cardsDestinationFirstCard.Clear();
                        _cardsDestinationSecondCard.Clear();
                        Util.SetVisibleOrHidden(_ucPause, false);

                        if (Me != null)
                        {
                            // The user's current status is applied again, so sit-out and ready
                            // controls match the new hand.
                            PlayerStatusChange(Me.Status);
                        }
                        CheckChatEnable();
                        OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.NewGameLayout, IdTable = Table.Id, Value = 1 });
                        // Per-hand table stats are requested on every hand start, and HUD stats
                        // only when the HUD is enabled.
                        OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.GetPlayerTableStats, IdTable = Table.Id });
                        if (SettingsLocal.Current.HudEnabled)
                        {
                            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.GetTableHudStats, IdTable = this.Table.Id });
                        }
                        break;
                    case ServerMsgType.GameStatusChanged:
                        // The draw panel is hidden before the status change is applied, so a new
                        // street does not start with the discard buttons showing.
                        gridBiddingTripleDraw.Visibility = Visibility.Hidden;
                        GameStatusChange(msg, Me);
                        ucBidding1.Refresh(msg, Me);
                        break;
                    // A fold removes the player's cards and also updates their CAPMoney from
                    // Value3.
                    case ServerMsgType.Fold:
                        if (player != null)
                        {
                            ProcessFoldMessage(player);
                            player.CAPMoney = msg.Value3;
                        }
                        break;
                    // All bet kinds share one path. Value is the amount shown at the player's seat
                    // and Value3 is their CAPMoney.
                    case ServerMsgType.BidAnte:
                    case ServerMsgType.BidSmallBlind:
                    case ServerMsgType.BidBigBlind:
                    case ServerMsgType.BidCheck:
                    case ServerMsgType.BidBet:
                    case ServerMsgType.BidCall:
                    case ServerMsgType.BidRaise:
                    case ServerMsgType.BidAllIn:
                    case ServerMsgType.BidRock:
                    case ServerMsgType.BidStraddle:
                        // Going all-in can change whether chat is allowed, so only that bet kind
                        // checks it again.
                        if (msg.Type == ServerMsgType.BidAllIn)
                        {
                            CheckChatEnable();
                        }
                        AnimDealer.Stop();

                        if (player != null)
                        {
                            player.CAPMoney = msg.Value3;
                            // The bet display is indexed by the on-screen position worked out from
                            // the player's rank, not by the rank itself.
                            _bidsUi[Table.GetPositionFromRank(player.Rank)].SetAmount(msg.Value);
                            DisplayTotalPotValue();
                        }
                        else
                        {
                            // With no player found, the bet is not drawn. An error is logged with
                            // the name from PlayerData, or "???" when that is missing too.
                            string name = msg.PlayerData?.Name ?? "???";
                            HandLogger.LogError($"Missing player '{name}' #{msg.IdPlayer}", Table.Info);
                        }
                        break;
                    case ServerMsgType.ReturnBackMoney:
                        // The player's current MoneyBid is shown at their seat after money is
                        // returned.
                        _bidsUi[Table.GetPositionFromRank(player.Rank)].SetAmount(player.MoneyBid);
                        break;
                    case ServerMsgType.PlayerTakeSeat:
                        // Only ring tables have a waiting list to refresh.
                        if (!Table.IsTournament)
                        {
                            UpdateWaitingList(Table.SummaryRing.WaitingListName);
                        }
                        CheckChatEnable();
                        // Table info is processed again after the user's own seat is taken, but
                        // only when a preferred seat is stored for this table size.
                        if (msg.IdPlayer == OBROZO.Current.MyId)
                        {
                            if (SettingsUser.Current.GetPreferredSeat(Table.NbSeats) != null)
                            {
                                ProcessTableInfo(Table.Info);
                            }
                        }
                        if (msg.IdPlayer == OBROZO.Current.MyId)
                        {
                            // The reload option is updated only for the user's own seat.
                            UpdateReload();
                        }

                        if (SettingsLocal.Current.HudEnabled)
                        {
                            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.GetTableHudStats, IdTable = this.Table.Id });
                        }

                        break;
                    case ServerMsgType.PlayerBuyChips:
                        // Value is the player's new stack and Value3 their CAPMoney.
                        player.Money = msg.Value;
                        player.CAPMoney = msg.Value3;
                        // After the user's own purchase, the reload panel and the pause screen's
                        // add-on option are removed. For any other player, their name is taken off
                        // the pause screen's waiting list.
                        if (player.Id == Table.MyId)
                        {
                            Util.SetVisible(divReload, false);
                            _ucPause?.RemoveAddOnOption();
                        }
                        else
                        {
                            _ucPause?.RemoveWaitingName(player.Name);
                        }
                        break;
                    case ServerMsgType.PlayerDoNotRebuy:

                        // The player and the pause screen are each checked for null before the
                        // name is removed.
                        if (_ucPause != null && player != null)
                        {
                            _ucPause.RemoveWaitingName(player.Name);
                        }
                        break;
                    case ServerMsgType.DealerTipStatus:
                        // Text names the dealer image. Value2 and Value3 are the strip and replace
                        // tip prices, exposed through the TipToStripPrice and TipToReplacePrice
                        // properties.
                        SetNewDealerImage(msg.Text);
                        _tipToStripPrice = msg.Value2;
                        _tipToReplacePrice = msg.Value3;
                        OnPropertyChanged("TipToStripPrice");
                        OnPropertyChanged("TipToReplacePrice");
                        // Commands bound to these prices are asked to re-evaluate whether they can
                        // run, as the prices just changed.
                        CommandManager.InvalidateRequerySuggested();
                        break;
                    case ServerMsgType.TipUpgradeResponse:
                        {
                            // Tip responses are ignored entirely when the Tip 2 Strip feature is
                            // switched off.
                            if (!SettingsProgram.IsTip2StripAvailable)
                                break;

                            // Value 1 means success. For the tipping user, Value3 is their new
                            // stack after paying.
                            if (msg.Value == 1)
                            {
                                if (player.Id == Table.MyId)
                                {
                                    player.Money = msg.Value3;
                                }

                                // The name comes from the table's own player entry, found again by
                                // the player's id.
                                string name = Table.FindPlayer(player.Id).Name;
                                txtTipMessage.Text = name + " " + Dic.Get("DealerStripped");
                                ((Storyboard)Resources["Tip2StripMessageAnimation"]).Begin(TipMessageHolder);
                            }
                            else
                            {
                                WPFMessageBox.Show(this, "There was an error. Try again later.", "Tip 2 Strip", MessageBoxButton.OK, MessageBoxImage.Error);
                            }

                            break;
                        }
                    case ServerMsgType.TipChangeResponse:
                        {
                            // Same flow as the strip response, but the success text is the one for
                            // a replaced dealer.
                            if (!SettingsProgram.IsTip2StripAvailable)
                                break;

                            if (msg.Value == 1)
                            {
                                if (player.Id == Table.MyId)
                                {
                                    player.Money = msg.Value3;
                                }

                                string name = Table.FindPlayer(player.Id).Name;
                                txtTipMessage.Text = name + " " + Dic.Get("DealerReplaced");
                                ((Storyboard)Resources["Tip2StripMessageAnimation"]).Begin(TipMessageHolder);
                            }
                            else
                            {
                                WPFMessageBox.Show(this, "There was an error. Try again later.", "Tip 2 Strip", MessageBoxButton.OK, MessageBoxImage.Error);
                            }

                            break;
                        }
                    case ServerMsgType.JackPotWon:
                        // A new jackpot control shows the winners and is placed in the shared
                        // animation host, replacing whatever it held.
                        ucJackPot jackPot = new ucJackPot();
                        jackPot.Show(msg.JackPotWinnersTable, Table.SummaryRing);
                        ccAnimation.Content = jackPot;
                        ccAnimation.Visibility = Visibility.Visible;
                        break;
                    case ServerMsgType.BountyRingCollect:
                        // Value3 is the new bounty pot, shown without the effect that HandStart
                        // passes as true.
                        Util.SetVisible(ucDealerBounty, true);
                        ucDealerBounty.SetBountyPot(msg.Value3, false);
                        break;
                    case ServerMsgType.BountyRingAward:
                        {
                            // A new bounty chip control starts at fixed canvas coordinates (335,
                            // 175), drawn above the table at z-index 25, and moves to a point 80
                            // units below the winner's seat.
                            long amount = msg.Value;
                            Util.SetVisible(ucDealerBounty, false);

                            // The winner is found again by id. Their rank gives the on-screen
                            // position of the seat control that the award moves toward.
                            ucPlayer ucPlayer = _playersUi[Table.GetPositionFromRank(Table.FindPlayer(msg.IdPlayer).Rank)];
                            ucDealerBountyPot ucBountyPot = new ucDealerBountyPot();
                            // The chip control is added to the table canvas. ucBountyPot_OnMove
                            // handles its move event.
                            ucBountyPot.OnMove += ucBountyPot_OnMove;
                            ucBountyPot.Currency = Table.Currency;
                            ucBountyPot.Context = Table;
                            ucBountyPot.IdPlayer = msg.IdPlayer;
                            ucBountyPot.AmountAwarded = amount;
                            ucBountyPot.SetBountyPot(amount, true);
                            canvasTable.Children.Add(ucBountyPot);
                            Canvas.SetLeft(ucBountyPot, 335);
                            Canvas.SetTop(ucBountyPot, 175);
                            Panel.SetZIndex(ucBountyPot, 25);
                            ucBountyPot.Visibility = Visibility.Visible;
                            ucBountyPot.Blink();
                            ucBountyPot.MoveTo(Canvas.GetLeft(ucPlayer), Canvas.GetTop(ucPlayer) + 80);
                            SoundPlay.Play(SoundName.Bonus, this);
                            ucDealerBounty.Blink();
                            break;
                        }
                    case ServerMsgType.PlayerStatus:
                        // Status changes are applied only for the user's own id, and only when the
                        // passed-in player is present. Value is cast to PlayerStatus.
                        if (msg.IdPlayer == OBROZO.Current.MyId && me != null)
                        {
                            PlayerStatusChange((PlayerStatus)msg.Value);
                        }
                        break;

                    case ServerMsgType.MutedPlayers:
                        // All three mute message types carry the complete muted list in Values,
                        // and it replaces the table's list outright.
                        Table.MutedPlayers = msg.Values;
                        break;
                    case ServerMsgType.MutePlayerResponse:
                        Table.MutedPlayers = msg.Values;
                        break;
                    case ServerMsgType.UnmutePlayerResponse:
                        Table.MutedPlayers = msg.Values;
                        break;
                    case ServerMsgType.CommunityCards:
                        // Community cards are passed on whole to SetR2TCards.
                        SetR2TCards(msg);
                        break;
                    case ServerMsgType.EmoticonCount:
                        // Value is the remaining emoticon count. Zero or less disables both
                        // emoticon pickers.
                        long value = msg.Value;
                        Util.SetEnabled(ucEmoImage, value > 0);
                        Util.SetEnabled(ucEmoText, value > 0);
                        // The reason text appears only when emoticons are used up and the user is
                        // seated and playing.
                        Util.SetVisible(ucEmoImage.txtDisableReason2, value <= 0 && Table.Me != null && Table.Me.IsPlaying);
                        Util.SetVisible(ucEmoText.txtDisableReason2, value <= 0 && Table.Me != null && Table.Me.IsPlaying);
                        break;
                    case ServerMsgType.GameStart:
                        SoundPlay.Play(SoundName.WaitingOver, true, this);
                        break;
                    case ServerMsgType.TournamentGameStart:
                        // The turn sound plays only when Value3 is zero or negative.
                        if (msg.Value3 <= 0)
                        {
                            SoundPlay.Play(SoundName.Turn, true, this);
                        }

                        break;
                    case ServerMsgType.GameEnd:
                        // At game end the board is cleared, the completed status blinks, and the
                        // rebuy, reload and multiplier panels are hidden.
                        publicCards.SetCards(null);
                        txtGameStatus.Text = Dic.Get("LobbyRegistrationCompleted");
                        txtGameStatus.Visibility = Visibility.Visible;
                        _blinkAnimation.Begin(txtGameStatus);
                        divRebuy.Visibility = Visibility.Hidden;
                        divReload.Visibility = Visibility.Hidden;
                        gridMultiplier.Visibility = Visibility.Hidden;
                        AnimDealer.Stop();
                        ucTournamentInfo.HideTimers();
                        break;
                    case ServerMsgType.GamePause:
                        AnimDealer.Stop();
                        // Value3 is passed to the pause screen as its duration.
                        ShowPause((int)msg.Value3);
                        ucTournamentInfo.HideTimers();
                        break;
                    case ServerMsgType.SkipNextHand:
                        // Both the post-big-blind area and its sit-out checkbox are shown.
                        Util.SetVisible(gridPostBB, true);
                        Util.SetVisible(cbSitOutNextBB, true);
                        break;
                    case ServerMsgType.WinnerByFold:
                        // This flag is reset at HandStart and read when the pot result is shown.
                        _isWinnerByFold = true;
                        break;

                    case ServerMsgType.RunningTwice:
                        AnimDealer.Stop();
                        // The run-it-twice notice stays on screen for two seconds.
                        ucMessages.SetMessage(Dic.Get("OptionRunItTwice"), TimeSpan.FromSeconds(2));
                        break;
                    case ServerMsgType.AskPlayerRebuy:
                        // Every seat's hand-strength badge is hidden while rebuys are offered.
                        for (int i = 0; i < _playersUi.Count; i++)
                        {
                            _playersUi[i].ucHandStrength.Visibility = Visibility.Hidden;
                        }

                        // Values lists the ids of the players asked to rebuy. When the user is
                        // among them, Value2 is the seconds allowed.
                        if (me != null && msg.Values != null && msg.Values.Contains(me.Id))
                        {
                            if (Table.IsTournament)
                            {
                                // Tournament rebuys get an absolute deadline, for example now in
                                // UTC plus 30 seconds when Value2 is 30. Ring tables show the
                                // reload panel with the seconds instead.
                                divRebuy.ShowRebuy(Table, DateTime.UtcNow.AddSeconds(msg.Value2));
                            }
                            else
                            {
                                divReload.Show(0, (int)msg.Value2);
                                // On ring tables, cancelling the reload does not sit the user out.
                                divReload.SitoutOnCancel = false;
                            }
                        }
                        else if (msg.Values != null)
                        {
                            // Other players see a pause listing the names of the players deciding,
                            // mapped from their ids, for Value2 seconds.
                            ShowPause((int)msg.Value2, msg.Values.Select(Util.GetNameFromPlayerId).ToList(), false);
                        }
                        break;
                    case ServerMsgType.AskPlayerReEntry:
                        // Value is passed to the re-entry panel as a whole number.
                        divRebuy.ShowReEntry(Table, (int)msg.Value);
                        break;
                    case ServerMsgType.AskPlayerAddOn:
                        _ucPause.CanBuyAddOn();
                        break;
                    case ServerMsgType.AskMakeDeal:
                        // The make-deal checkbox follows the table info's CanMakeDeal flag.
                        Util.SetVisible(cbMakeDeal, Table.Info.CanMakeDeal);
                        break;
                    case ServerMsgType.BlindLevel:
                        // The increase message shows only when the current blind differs from the
                        // table blind and the tournament is not completed.
                        if (Table.BlindCurrent != Table.Blind && Table.Tour.Summary.Status2 != TournamentStatus2.Completed)
                        {
                            ucMessages.SetMessage(string.Format(Dic.Get("TableBlindIncrease"), Table.BlindStr), TimeSpan.FromSeconds(3));
                        }

                        SetBlindText();

                        // Replays skip rebinding the bidding panel and the next-blind timer.
                        if (!Table.IsReplay)
                        {
                            ucBidding1.Context = Table;
                            ucTournamentInfo.SetNextBlindTime(Table.Tour);
                        }
                        break;
                    case ServerMsgType.Info:
                        ProcessTableInfo(msg.Info);
                        break;
                    case ServerMsgType.HandType:
                        {
                            // The hand type arrives as Value and is evaluated against the cards
                            // sent with it. Plain hands pass false for the Badugi board.
                            bool isHiLo = GetIsHiLo();
                            ucHandStrength.EvaluateHand(Me, Table, msg.Cards, (HandType)msg.Value, isHiLo, false);
                            ucHandStrength.LabelText = "Hand strength:";
                            break;
                        }
                    case ServerMsgType.SecondBoardHandType:
                        {
                            bool isHiLo = GetIsHiLo();
                            // These four variants pair a triple-draw hand with a Badugi hand, so
                            // the labels below name each board.
                            bool isBadugiBoard = variant == VariantType2.Badeucey
                                || variant == VariantType2.Badacey
                                || variant == VariantType2.Dramadugi
                                || variant == VariantType2.CapDramadugi;
                            ucHandStrength2.EvaluateHand(Me, Table, msg.Cards, (HandType)msg.Value, isHiLo, isBadugiBoard);
                            ucHandStrength.LabelText = "Hand strength 1:";
                            if (isBadugiBoard)
                            {
                                // Badacey prefixes its first label with "A5 ", giving "A5 Triple
                                // Draw:". The other three show "Triple Draw:".
                                string prefix = variant == VariantType2.Badacey ? "A5 " : "";
                                ucHandStrength.LabelText = prefix + "Triple Draw:";
                                ucHandStrength2.LabelText = "Badugi:";
                            }
                            else
                            {
                                ucHandStrength.LabelText = "Hand strength 1:";
                                ucHandStrength2.LabelText = "Hand strength 2:";
                            }
                            // The second strength control is shown only once a second-board hand
                            // type arrives. HandStart hides it again.
                            Util.SetVisible(ucHandStrength2, true);
                            break;
                        }
                    case ServerMsgType.TournamentEndResult:
                        AnimDealer.Stop();
                        if (msg.IdPlayer == Table.MyId)
                        {
                            // For the user, Value is the finishing place and Value2 the prize. For
                            // example, Value2 of 0 picks the no-prize text, and Value 3 gives an
                            // ordinal in lower case.
                            string awardTxt = (msg.Value2 == 0) ? Dic.Get("DealerFinishNoPrize") : String.Format(Dic.Get("DealerFinishPrize"), Formatting.FormatNumberWithUnit(msg.Value2, this.Table.Currency, FormatingMode.None));
                            ucMessages.SetMessage(String.Format(Dic.Get("DealerFinishYou_2"), null, Formatting.Order((int)msg.Value).ToLower(), awardTxt));
                            ucTournamentEndPopup.Show(Table, msg);
                        }

                        // Value 1 hides the tournament timers, whether or not the message is about
                        // the user.
                        if (msg.Value == 1)
                        {
                            ucTournamentInfo.HideTimers();
                        }

                        break;
                    case ServerMsgType.MTTTableAssigned:
                        // When the user is moved to another table, _forceClose is set before
                        // Close, so the close goes ahead for this window.
                        if (msg.IdPlayer == Table.MyId)
                        {
                            this._forceClose = true;
                            Close();
                        }
                        else if (Table.Info != null && (Table.Info.Players.Count(pl => pl != null) == 0))
                        {
                            // When no seats hold a player, a collapse message says the table is
                            // closing.
                            ucMessages.SetMessage(Dic.Get("TournamentCollapse"), Dic.Get("TableLeaveTitle"), MessageType.Collapse);
                        }
                        break;
                    case ServerMsgType.SpinNGoMultiplier:
                        // The multiplier spin uses Values and Value and takes over the shared
                        // animation host.
                        var multiplierUc = new ucSpinNGo();
                        multiplierUc.Spin(msg.Values, msg.Value);
                        ccAnimation.Content = multiplierUc;
                        ccAnimation.Visibility = Visibility.Visible;
                        // The sleep runs through Task.Factory.StartNew, so the UI thread is not
                        // blocked while this handler waits three seconds.
                        await Task.Factory.StartNew(() => Thread.Sleep(TimeSpan.FromSeconds(3)));
                        break;
                    case ServerMsgType.PotSplitted:
                        SoundPlay.Play(SoundName.MoveChip, this);
                        // The first pot is placed 50 units right of the pot anchor and every later
                        // pot 50 units left. For example, with PotLeft 300 the pots sit at 350 and
                        // 250.
                        double potLeft = PotLeft;

                        for (int i = 0; i < msg.Pots.Count; i++)
                        {
                            double factor = (i == 0) ? 1 : -1;

                            ucAmount ucWin;
                            // Existing pot controls are reused by index, and a new one named "pot"
                            // plus the index is created only when none exists yet.
                            if (_potsUi.Count >= (i + 1))
                            {
                                ucWin = _potsUi[i];
                                Canvas.SetLeft(ucWin, potLeft + ((factor * 100) / 2));
                                ucWin.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                ucWin = CreatePot("pot" + i);
                                Canvas.SetLeft(ucWin, potLeft + ((factor * 100) / 2));
                            }

                            PotDetail result = msg.Pots[i];
                            // A setting chooses whether the shown amount includes rake.
                            long amountToDisplay = SettingsProgram.DisplayPotWithRakeIncluded ? result.AmountIncludingRake : result.Amount;
                            ucWin.SetAmount(amountToDisplay);
                        }
                        break;
                    case ServerMsgType.PotResult:
                        // The outer filter also admits id 0, so a pot result is checked again
                        // against this exact table and logged when it does not match.
                        if (msg.IdTable != this.Table.Id)
                        {
                            string logMessage =
                                $"[PotResult ignored] msg.IdTable={msg.IdTable}, this.Table.Id={this.Table.Id}, Hand={this.Table.Info?.HandNumber}, Winners={msg.Pot?.Winners?.Count ?? 0}";
                            Logger.DebugLog(logMessage);
                            break;
                        }
                        AnimDealer.Stop();
                        borderDrawsRemaining.Visibility = Visibility.Hidden;
                        // The counter starts at zero on each HandStart and rises by one for each
                        // pot result in the hand.
                        _potResultCounter = _potResultCounter + 1;
                        // Pot processing is awaited, so the call-time status request goes out only
                        // after it finishes.
                        await this.ProcessPotResultAsync(this.Table, msg.Pot);

                        OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.CallTimeStatus, IdTable = this.Table.Id });
                        break;
                    case ServerMsgType.MoveToPot:
                        AnimDealer.Stop();
                        MoveBidToPot();
                        ucBidding1.Refresh(msg, Me);
                        break;
                    case ServerMsgType.Dealer:
                        // The dealer is found again by id on the table, ignoring any PlayerData,
                        // and nothing happens when no player is found.
                        player = Table.FindPlayer(msg.IdPlayer);
                        if (player == null)
                        {
                            break;
                        }

                        Util.SetVisible(imgDealer, true);
                        AnimationDealerButton(player.Rank);
                        break;
                    case ServerMsgType.Rock:
                        {
                            // The rock marker is moved the same way as the dealer button, to the
                            // player's rank.
                            var rockPlayer = Table.FindPlayer(msg.IdPlayer);
                            if (rockPlayer == null)
                                break;

                            Util.SetVisible(imgRock, true);
                            AnimationRock(rockPlayer.Rank);
                        }
                        break;
                    case ServerMsgType.PlayerTurnCardsReturnChange:
                        // Any draw turn hides both bidding panels. Only the user's own turn
                        // continues past the check below.
                        ucBidding1.Visibility = Visibility.Hidden;
                        gridBiddingTripleDraw.Visibility = Visibility.Hidden;
                        if (msg.IdPlayer != Table.MyId)
                            break;

                        Util.SetVisible(chkDrawContainer, false);
                        gridBiddingTripleDraw.Visibility = Visibility.Visible;
                        // With auto-draw checked, the turn is played at once: any selected cards
                        // are discarded, otherwise the user stands pat.
                        if (chkDraw.IsChecked == true)
                        {
                            if (Table.Me?.SelectedCards?.Count > 0)
                                btnDiscard_Click(null, null);
                            else
                                btnStandPat_Click(null, null);
                        }

                        // The beep plays only when the window is not focused and the user has not
                        // muted turn alerts.
                        if (!IsFocused && !SettingsUser.Current.MuteYourTurnAlert)
                        {
                            SoundPlay.Play(SoundName.Beep, true, this);
                        }

                        // The window is brought to the front only when the user's status is Ready.
                        if (me.Status != PlayerStatus.Ready)
                            break;

                        Util.ActivateWindow(this);
                        break;
                    case ServerMsgType.PlayerTurnChange:
                        this.gridBiddingTripleDraw.Visibility = Visibility.Hidden;
                        AnimDealer.Stop();
                        // The timebank toggle is set up for a new decision only on the user's own
                        // turn.
                        if (msg.IdPlayer == this.Table.MyId)
                        {
                            SetTimebankToggleStateForNewDecision();
                        }

                        ucBidding1.Refresh(msg, Me);
                        break;
                    case ServerMsgType.SendCardHidden:
                        // Each hidden card starts the dealer animation. The pause screen is hidden
                        // for anyone not playing.
                        AnimDealer.Animate();
                        if (Me == null || !Me.IsPlaying)
                        {
                            Util.SetVisible(_ucPause, false);
                        }

                        if (msg.AllCards != null)
                        {
                            // The deal sound is skipped while hand logging is on, just as the deal
                            // delay is set to zero below.
                            if (!HandLogger.EnableHandLogging)
                            {
                                SoundPlay.Play(SoundName.DealCard, this);
                            }

                            // REPLAY START
                            if (Me?.Cards != null && !Table.IsReplay)
                            {
                                ucReplayer.AddHand(Table.Info.HandNumber, Me.Cards);
                                Util.SetVisible(gridPostBB, false);
                            }

                            // REPLAY END

                            ucPlayer ucPlayer = _playersUi[Table.GetPositionFromRank(player.Rank)];

                            // Each player receives the next deal index in the order their cards
                            // arrive.
                            player.Index = _playerIndex++;
                            // The newest card is the last in AllCards. For example, three cards
                            // give index 2, which picks the slot the animation flies to.
                            int cardIndex = msg.AllCards.Count - 1;

                            // Cards fly from the fixed point (400, 100) with a 200 ms delay, or
                            // none while hand logging is on.
                            Point from = new Point(400, 100);
                            CardMovingData data = new CardMovingData { UcPlayer = ucPlayer, CardIndex = cardIndex };

                            int delay = 200;
                            if (HandLogger.EnableHandLogging)
                            {
                                delay = 0;
                            }

                            SendCard(from.X, from.Y, ucPlayer.GetCardCoordinate(cardIndex), delay, data);
                        }
                        break;
                    case ServerMsgType.Chat:
                        ProcessChatMessage(msg);
                        break;
                    case ServerMsgType.AskShowCard:
                        Util.SetVisible(borderHandStrength, false);
                        // The muck prompt is shown only when the control, message, table and table
                        // info are all present, and it is given the current hand number.
                        if (ucMuckCtrl != null && msg != null && Table != null && Table.Info != null)
                        {
                            ucMuckCtrl.Display(msg, Table.Info.HandNumber);
                        }
                        break;
                    case ServerMsgType.FreeRabbitHunting:
                        // These values are kept in fields and passed along when a rabbit hunt is
                        // later offered.
                        _rabbitHuntingFreeCounter = (int)msg.Value;
                        break;
                    case ServerMsgType.RabbitHuntingPrice:
                        _rabbitHuntingPrice = msg.Value;
                        // Value2 is cast through int to get the currency for the price.
                        _rabbitHuntingChargeCurrency = (Currency)(int)msg.Value2;
                        break;
                    case ServerMsgType.OfferRabbitHunting:
                        // When NeverRabbitHunt has no value it counts as false, so the offer is
                        // still shown.
                        if (ucRabbitHunting != null && !(SettingsUser.Current.NeverRabbitHunt ?? false) && msg != null && Table != null && Table.Info != null)
                        {
                            ucRabbitHunting.Display(msg, Table, _rabbitHuntingFreeCounter, _rabbitHuntingPrice, _rabbitHuntingChargeCurrency);
                        }
                        break;

                    case ServerMsgType.StartedRabbitHunting:
                        // The requester's name goes into the winner banner, with an empty hand
                        // line and the requested-hunt text.
                        Player otherPlayer = Table.FindPlayer(msg.IdPlayer);
                        tbWinnerName.Text = otherPlayer.Name;
                        tbWinsWith.Text = Dic.Get("DealerRabbitHuntingRequested");
                        tbWinningHand.Text = string.Empty;
                        ((Storyboard)Resources["WinningAnimation"]).Begin(WinningText);
                        SoundPlay.Play(SoundName.Showdown, this);
                        break;
                    case ServerMsgType.HideRabbitHuntingButton:
                        if (ucRabbitHunting == null)
                            break;

                        Util.SetVisible(ucRabbitHunting, false);
                        break;
                    case ServerMsgType.SeventyTwoInfo:

                        // Positive amounts are winners and negative amounts are losers. Entries of
                        // exactly zero appear in neither list.
                        List<SeventyTwoInfo> winners72 = msg.SeventyTwoInfo.FindAll(x => x.SeventyTwoAmount > 0);
                        List<SeventyTwoInfo> loosers72 = msg.SeventyTwoInfo.FindAll(x => x.SeventyTwoAmount < 0);

                        // Only winners get the winner highlight.
                        foreach (var win in winners72)
                        {
                            _playersUi[Table.GetPositionFromRank(Table.FindPlayer(win.IdPlayer).Rank)].ShowAs72Winner();
                        }

                        // Animated amounts play for winners first and then losers.
                        foreach (var info72 in winners72.Concat(loosers72))
                        {
                            _playersUi[Table.GetPositionFromRank(Table.FindPlayer(info72.IdPlayer).Rank)].Show72AnimatedAmount(info72.SeventyTwoAmount, Table);
                        }
                        break;
                    case ServerMsgType.PlayerWaiting:
                        // The waiting list is refreshed from the ring summary on every
                        // PlayerWaiting message.
                        UpdateWaitingList(Table.SummaryRing.WaitingListName);
                        CheckChatEnable();
                        // Only Value 0 with Value2 1 for the user's own id brings the window
                        // forward and plays the waiting-over sound.
                        if (msg.Value == 0 && msg.Value2 == 1 && msg.IdPlayer == OBROZO.Current.MyId)
                        {
                            Activate();
                            SoundPlay.Play(SoundName.WaitingOver, true, this);
                        }
                        break;
                    case ServerMsgType.FinalTableWaiting:
                        ucMessages.SetMessage(Dic.Get("WaitingForFinalTable"), TimeSpan.FromSeconds(30));
                        break;
                    case ServerMsgType.AskPlayerRegisterToNextSNG:
                        // The offer is shown only when the tournament, table and player ids all
                        // match this window and the user.
                        if (Table.IsTournament && Table.Tour.Id == msg.IdTournament && Table.Id == msg.IdTable && OBROZO.Current.MyId == msg.IdPlayer)
                        {
                            long value2 = msg.Value;
                            // When Value3 is positive it is formatted and added to Value2 with " +
                            // ". The user's available cash balance is shown beside it.
                            string value3 = Formatting.FormatNumberWithUnit(msg.Value2, this.Table.Currency, FormatingMode.DisplayZero);
                            if (msg.Value3 > 0)
                            {
                                value3 += " + " + Formatting.FormatNumberWithUnit(msg.Value3, this.Table.Currency, FormatingMode.DisplayZero);
                            }

                            string value4 = Formatting.FormatNumberWithUnit(OBROZO.Current.GetMoneyBalance(this.Table.Currency, AccountType.CashAvailable), this.Table.Currency, FormatingMode.DisplayZero);
                            ucAskPlayerRegisterToNextTour.Show(value2, value3, value4);
                        }
                        break;
                    case ServerMsgType.RegisterToNextSNGResponse:
                        // Any value from 0 up opens the lobby of the tournament with that id. A
                        // value of -1 or less shows a registration error.
                        if (msg.Value > -1)
                        {
                            Util.ShowTournamentLobby(CyneNor.OBROZO.Current.TournamentsSummaries.FirstOrDefault(t => t.Id == msg.Value), false);
                        }
                        else
                        {
                            var originalMessage = Dic.Get("TournamentRegisterError");
                            WPFMessageBox.Show(this, originalMessage, Dic.Get("GlobalTournament") + " " + Dic.Get("LobbyRegister"), MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                        break;
                    case ServerMsgType.BattleShipAskPlayerToHit:
                        // Battleship prompts act only for this table, this user and this
                        // tournament.
                        if (msg.IdTable == this.Table.Id && msg.IdPlayer == OBROZO.Current.MyId && msg.IdTournament == this.Table.Tour.Id)
                        {
                            ucBattleshipsBoard.Visibility = Visibility.Visible;
                            // Value is passed to the board as the hit prompt.
                            ucBattleshipsBoard.AskPlayerToHit((int)msg.Value);
                        }
                        break;
                    case ServerMsgType.BattleShipAutoHit:
                        if (msg.IdTable == this.Table.Id && msg.IdPlayer == OBROZO.Current.MyId && msg.IdTournament == this.Table.Tour.Id)
                        {
                            ucBattleshipsBoard.Visibility = Visibility.Visible;
                            ucBattleshipsBoard.ShowAutoHitActivated();
                        }
                        break;
                    case ServerMsgType.RevealCard:
                        // Each revealed card triggers a new call-time status request, as after a
                        // pot result.
                        OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.CallTimeStatus, IdTable = this.Table.Id });
                        break;
                    case ServerMsgType.EndOfHand:
                        // End of hand clears the same table artifacts and folded cards as
                        // HandStart.
                        RemoveArtifacts();
                        RemoveFoldedCards();
                        ucFolded.Visibility = Visibility.Hidden;
                        break;
                    case ServerMsgType.Error:
                        // The error code in Value is given to the shared error handler, and the
                        // message is marked handled only when it reports success.
                        if (TableErrorMessageHandler.TryHandle((Error)msg.Value, ucMessages, msg.Text))
                        {
                            msg.Handled();
                        }
                        break;
                }
            }
        }
    }
}
