/*
 * Applies server messages to a poker table window. Each handler reads a ServerMsg, updates the
 * shared Table model, and then changes the UI through the Dispatcher. Board cards are revealed one
 * card at a time, and chip and 72 amounts are animated after fixed delays. OnConnectedAsync
 * carries the most state: it reloads the table, decides whether the local player stays seated,
 * sits out or is eliminated, and resets turn, timer and raise-amount state. The tournament
 * handlers look up the current tournament and refresh the Custom flag, the blinds level and the
 * labels.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using MahApps.Metro.Controls;
using Prism.Regions;
using SharedTheme;
using Prism.Mvvm;
using Prism.Commands;
using PokerTournament.Logic;
using PokerTournament.Common;
using Velocity.Logic;
using PokerTournament.TournamentFactory;
using CasaShared;
using System.Windows.Input;
using PokerBLL.Core;
using PokerClient;
using CSharp;
using System.Media;
using System.Windows.Threading;
using PokerModels;
using System.Threading;
using PokerBLL;
using CyneNor.Common;
using CyneNor.Models;
using CyneNor.Server;
using System.Threading.Tasks;
using Prism.Events;
using CyneNor.Events;
using Velocity.Themes;
using Velocity;
using CustomChromeLibrary;

namespace CyneNor
{
    public partial class WinTable : CustomChromeWindow, IWinTable, INotifyPropertyChanged
    {
        async void SeventyTwoo(ServerMsg msg)
        {
            // Losers are the 72 entries in the message's muck whose player is listed in
            // msg.Players. Winners come from Table.Winners. Both lists are built now, before the
            // delays, so later changes to Table do not alter them.
            var loosers72 = msg.WreckedMuck._72.Where(t => msg.Players.Any(x => t.IdPlayer == x.Id)).ToList();
            var winners72 = Table.Winners.SelectMany(x => x._72).ToList();

            // Losers' amounts appear about 3 seconds after this call and winners' about 4 seconds
            // after. The two background timers run on their own, and the method returns at once.
            Task.Run(() =>
            {
                Thread.Sleep(3000);
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                {
                    // By the time the delay ends the window may be closed or hidden, so the
                    // animation is skipped.
                    if (!IsLoaded || !IsVisible)
                        return;
                    foreach (var l in loosers72)
                        _playersUi[Table.GetPositionFromRank(Table.FindPlayer(l.IdPlayer).Rank)].Show72AnimatedAmount(l.SeventyTwoAmount, Table);
                }));
            });

            Task.Run(() =>
            {
                Thread.Sleep(4000);
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                {
                    if (!IsLoaded || !IsVisible)
                        return;
                    foreach (var l in winners72)
                        _playersUi[Table.GetPositionFromRank(Table.FindPlayer(l.IdPlayer).Rank)].Show72AnimatedAmount(l.SeventyTwoAmount, Table);
                }));
            });
        }

        async void OnCommunityCardsDealtPhase2(ServerMsg msg)
        {
            var cards = new List<Card>();
            // Parses the R2T1 board and adds its cards to the second slot of publicCards one at a
            // time. The first and third slots stay as msg.Cards and msg.CommunityCardsR2T2.
            var cardsm = CommunityCards.Parse(msg.CommunityCardsR2T1);
            // Each iteration awaits its task before the next card is added. This keeps the reveal
            // in order and means only one task touches the list at a time.
            foreach (var c in cardsm.LayCards)
                await Task.Run(() =>
                {
                    cards.Add(c);
                    Dispatcher.Invoke(() =>
                    {
                        publicCards.SetCards(msg.Cards, cards, msg.CommunityCardsR2T2);
                    });
                });
        }

        async void OnCommunityCardsDealtPhase1(ServerMsg msg)
        {
            var cards = new List<Card>();
            // Parses the R2T2 board and grows the third slot of publicCards card by card. The
            // first two slots stay as given in the message.
            var cardsm = CommunityCards.Parse(msg.CommunityCardsR2T2);
            foreach (var c in cardsm.LayCards)
                await Task.Run(() =>
                {
                    cards.Add(c);
                    Dispatcher.Invoke(() =>
                    {
                        publicCards.SetCards(msg.Cards, msg.CommunityCardsR2T1, cards);
                    });
                });
        }

        async void OnCommunityCardsDealtPreflop(ServerMsg msg)
        {
            var cards = new List<Card>();
            // Reveals msg.Cards in the first slot card by card, with both other slots empty.
            var cardsm = CommunityCards.Parse(msg.Cards);
            foreach (var c in cardsm.LayCards)
                await Task.Run(() =>
                {
                    cards.Add(c);
                    Dispatcher.Invoke(() =>
                    {
                        publicCards.SetCards(cards, null, null);
                    });
                });
        }

        async Task OnConnectedAsync(ServerMsg msg)
        {
            // Messages for another table are ignored.
            if (Table.Id != msg.IdTable)
                return;
            var me = Table.FindPlayer(Table.IdPlayer);
            // The HideAll visual state gets one second to play before the dialog is closed.
            if (Dlg != null)
            {
                VisualStateManager.GoToState(this, "HideAll", true);
                await Task.Delay(1000);
            }
            Dlg?.Close();

            // Elimination is checked before Table.Load replaces the table state from the message.
            bool imEliminated = Table.Player != null && Table.Player.IsEliminated(Table);
            if ((Table.Player != null) && !msg.Leave)
            {
                ResetHands();
                Table.Load(msg, null);
                if (Table.Player != null && Table.Tournament != null)
                    UpdateYourPlace();
                Dispatcher.Invoke(() =>
                {
                    var ctrBtn = ChipsButton.GetVisualAncestorOrSelf<ContentControl>();
                    Func<bool> isVisible = delegate { return ctrBtn.IsVisible && IsVisible; };
                    if (!isVisible())
                    {
                        // If the chips button or the window is not visible yet, the chip animation
                        // is retried once after 300 ms. It runs only if a player is still seated
                        // and both are visible by then.
                        ctrBtn.RunDelayed(delegate
                        {
                            if (Table.Player != null && isVisible())
                                AnimateChips(Table.Player, 0);
                        }, TimeSpan.FromMilliseconds(300));
                    }
                    else
                        AnimateChips(Table.Player, 0);
                });
            }
            else
            {
                if (imEliminated)
                {
                    // Setting IdPlayer to -1 detaches the local player. The close callback
                    // navigates away only if the window was visible when the message was queued.
                    Table.IdPlayer = -1;
                    Dispatcher.BeginInvoke(new Action(delegate
                    {
                        CSharp.Msg.Show("You have been eliminated", OnClose: this.IsVisible ? NavigateToTableOrTournaments : null);
                    }));
                }
                else
                    if (Table.Tables.Count(x => x.Id == Table.Id) == 1)
                    Table.Tables.RemoveAll(x => x.Id == Table.Id);
                else
                    Table.Player = null;
            }

            var tour = Tables.FirstOrDefault(x => x.Id == msg.IdTable);
            if (tour != null)
            {
                Table.Tournament = tour.Tournament;
                // A custom tournament is shown as Custom only to someone who is not seated and was
                // not just eliminated.
                Table.Custom = tour.Tournament != null && tour.Tournament.Custom == true && Table.Player == null && !imEliminated;
                Table.BlindsLevel = tour.BlindsLevel;
                RaisePropertyChanged(nameof(TournamentLabel));
            }
            else
            {
                Table.Tournament = null;
                Table.Custom = false;
            }

            if (Table.Player != null)
                TablesProvider.OnTableUpdated(Table);

            msg.FoldedPlayerIds.ForEach(t => Table.FindPlayer(t).Fold());

            if (Table.Player != null && msg.Players.Any(x => x.Id == Table.Player.Id && !x.InSittingOutNext))
            {
                Table.IdPlayer = Table.Player.Id;
                Table.PlayerCardsTitlePosition = Table.GetPositionFromRank(Table.Rank);
                // Builds one card string: msg.Cards, then ",R2T1" and ",R2T2" for each board that
                // is not null. For example, with only R2T1 present the result is Cards + "," +
                // R2T1.
                Table.PlayerCards.Parse($"{msg.Cards}{(msg.CommunityCardsR2T1 != null ? $",{msg.CommunityCardsR2T1}" : "")}{(msg.CommunityCardsR2T2 != null ? $",{msg.CommunityCardsR2T2}" : "")}");
                publicCards.SetCards(msg.Cards, msg.CommunityCardsR2T1, msg.CommunityCardsR2T2);
            }
            else
                SitOut();

            // UpdateTimer drops the stored timeout so that SetLastTimeout below starts from the
            // message.
            if (msg.UpdateTimer) Table.LastTimeout = null;

            Dispatcher.Invoke(delegate
            {
                Table.Player?.SetLastTimeout(msg, this.Table);
                bool myTurnChanged = IsMyTurn != msg.IsMyTurn;
                // The timer, the sound and the dismissal run only when the turn flag changes. A
                // repeated message for the same turn does not restart them.
                if (myTurnChanged)
                {
                    IsMyTurn = msg.IsMyTurn;
                    if (IsMyTurn)
                    {
                        TimerBar bar = GetPlayerUi(IdPlayer)?.TimerBar;
                        bar?.SetTimer(msg.ExtraSeconds, msg.CurrentTimeMs);
                        // A failure to play the sound is swallowed so it cannot stop the rest of
                        // the update.
                        try
                        {
                            PCSoundPlayer.Play(_yourTurn);
                        }
                        catch { }

                        NavigationCommands.DismissCommand.Execute(null, this);
                    }
                }

                RaisePropertyChanged(nameof(TimerTooltip));
                RaisePropertyChanged(nameof(JoinTooltip));
                UpdatePlayersElse();

                publicCards.BestHand = msg.BestHand;

                RaisePropertyChanged(nameof(Table));
                RaisePropertyChanged(nameof(Tournament));
                RaisePropertyChanged(nameof(Tables));

                if (Table.Player != null)
                {
                    Table.Tournament = Tournament;
                    Table.Player.Custom = Table.Custom;

                    // The raise amount is first capped at the stack and then raised to at least
                    // the big blind. For example, with 500 chips and a big blind of 100, an amount
                    // of 800 becomes 500 and an amount of 50 becomes 100.
                    if (AmountOfRaiseChips > Table.Player.ChipAmount)
                        AmountOfRaiseChips = (int)(Table.Player?.ChipAmount ?? 0);
                    if (AmountOfRaiseChips == null || AmountOfRaiseChips < Table.BigBlind)
                        AmountOfRaiseChips = Table.BigBlind;
                }

                RaisePropertyChanged(nameof(AmountOfRaiseChips));
                RaisePropertyChanged(nameof(BetButtonName));

                // Stack amounts are animated from smallest to largest, and zero amounts are
                // skipped. Background priority queues the animation after the bindings raised
                // above.
                if (msg.Stack != null)
                    Dispatcher.BeginInvoke(new Action(delegate
                    {
                        var stack = msg.Stack.OrderBy(t => t.ChipAmount).ToList();
                        foreach (var item in stack)
                            if (item.ChipAmount > 0)
                                _playersUi[Table.GetPositionFromRank(Table.GetRank(item.IdPosition))].AnimateChips(item.ChipAmount);
                    }), DispatcherPriority.Background, null);
            });
            ShowActionLabel(msg);
        }

        void OnGo(ServerMsg msg)
        {
            // No game-start changes are made while a dialog is open.
            if (Dlg != null)
                return;
            var tour = Tournaments.FirstOrDefault(x => x.Id == msg.IdTable);
            if (tour != null)
            {
                Table.Tournament = tour.Tournament;
                Table.Custom = tour.Tournament != null && tour.Tournament.Custom == true && Table.Player == null;
            }
            else
            {
                Table.Tournament = null;
                Table.Custom = false;
            }
            NavigationCommands.DismissCommand.Execute(null, this);
            // A watcher who is not seated only gets a leave notice; the wording depends on whether
            // the table is a custom tournament. Nothing else in this handler runs for them.
            if (Table.Player == null)
            {
                Dispatcher.Invoke(() =>
                {
                    if (Table.Custom)
                        LeaveCustomButton.ShowPopup(null, "In 2 Seconds, you'll leave this tournament of friends!");
                    else
                        LeaveButton.ShowPopup(null, "In 2 Seconds, you'll exit the game.");
                });
                return;
            }
            var MaxSeatPriority = Varia.GetMaxIntegerValues(Table.PositionsConnected);
            // The search prefers the next seat flagged in MaxSeatPriority. If that search returns
            // 0, it falls back to any seat other than the player's own.
            var n = Table.GetNextSeat(Table.Player.Seat, x => x != Table.Player.Seat && MaxSeatPriority[x]);
            if (n == 0) n = Table.GetNextSeat(Table.Player.Seat, x => x != Table.Player.Seat);
            // Every player without a hand is labelled "Pause", and a Pause title animation starts
            // on the board.
            foreach (var player in Table.Players)
                if (player.Hand == null)
                {
                    var p = _playersUi[Table.GetPositionFromRank(Table.GetRank(player.Seat))];
                    p.TextBlockActionText.Text = "Pause";
                }
            var _ = new TitleAnimation(publicCards.TitleAnimation, "Pause", -1);
            PlaySounds(msg);
        }

        async void OnTournamentMultiplierce(ServerMsg msg)
        {
            // The banner is updated from inside the task after a 32-second sleep on a worker
            // thread.
            await Task.Factory.StartNew(() =>
            {
                Thread.Sleep(32000);
                Dispatcher.BeginInvoke(new Action(delegate
                {
                    txtMultiplierValue.Text = $"X{msg.Value}";
                    gridMultiplier.Visibility = Visibility.Visible;
                    (Application.Current.Resources["BlinkAnimationShort"] as Storyboard).Begin(gridMultiplier);
                }));
            });
            // Once that wait ends, the same update is queued again. Both blocks set the same text
            // and restart the blink storyboard.
            Dispatcher.BeginInvoke(new Action(delegate
            {
                txtMultiplierValue.Text = $"X{msg.Value}";
                gridMultiplier.Visibility = Visibility.Visible;
                (Application.Current.Resources["BlinkAnimationShort"] as Storyboard).Begin(gridMultiplier);
            }));
        }

        void OnTournamentSaveOne(ServerMsg msg)
        {
            // Here msg.Value holds the tournament id. Unlike OnGo, Custom here does not depend on
            // whether a player is seated.
            var tour = Tournaments.FirstOrDefault(x => x.Id == msg.Value);
            if (tour != null)
            {
                Table.Tournament = tour.Tournament;
                Table.Custom = tour.Tournament != null && tour.Tournament.Custom;
                RaisePropertyChanged(nameof(TournamentLabel));
            }
            else
            {
                Table.Tournament = null;
                Table.Custom = false;
            }
            // The blinds level is kept as it is when no tournament matches. UpdateYourPlace runs
            // in both cases.
            if (tour != null)
                Table.BlindsLevel = tour.BlindsLevel;
            UpdateYourPlace();
        }

        void OnTournamentStart(ServerMsg msg)
        {
            // Looks up the tournament by msg.Value, as OnTournamentSaveOne does. It also raises
            // the Table change so that all bindings to the table refresh.
            var tour = Tournaments.FirstOrDefault(x => x.Id == msg.Value);
            if (tour != null)
            {
                Table.Tournament = tour.Tournament;
                Table.Custom = tour.Tournament != null && tour.Tournament.Custom;
                RaisePropertyChanged(nameof(Table));
                RaisePropertyChanged(nameof(TournamentLabel));
            }
            else
            {
                Table.Tournament = null;
                Table.Custom = false;
            }
        }

        void OnGameConnected(ServerMsg msg)
        {
        }
    }
}
