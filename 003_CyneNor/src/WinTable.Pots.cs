/*
 * Drives the table window's pot, draw-round and chat display. Bets are collected by cloning each
 * non-zero bet control and animating the clone to the pot spot; only the last clone's completion
 * refreshes seat controls, pot amounts, the total and the rake once. Pot results are marshalled
 * onto the dispatcher, may split a pot into one control per winner, highlight winning cards and
 * move each pot control to its winner, whose stack is credited when the pot control raises OnMove.
 * Three lists are shared: _potsUi is indexed by pot index and grows through CreatePot, while
 * _playersUi and _bidsUi are indexed by the seat position that Table.GetPositionFromRank returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Media;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using CustomChromeLibrary;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Formatting = CyneNor.Server.Formatting;
using CyneNor.Common;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.uc;
using WpfAnimatedGif;
using Point = System.Windows.Point;

namespace CyneNor
{
    /// <summary>
    /// Interaction logic for WinTable.xaml
    /// </summary>
    public partial class WinTable : CustomChromeWindow, IWinTable, INotifyPropertyChanged
    {


        /// <summary>
        /// Sets the draw checkbox, each seat's replace-card mode and the round banner for the
        /// status in info. Betting rounds use TextBrush and drawing rounds use RedTextBrush. A
        /// status not listed in the switch leaves all of these untouched, but every player's draw
        /// badge is still refreshed after the switch.
        /// </summary>
        private void UpdateDrawGameStatus(TableInfo info)
        {
            // en mixhilow on utilise le variant du mix (ex: seven card stud) et pas du table (bet limit)
            VariantType2 variant = _mixTableVariant == null ? Table.Variant : _mixTableVariant.Value;

            // Table.Me can be null, for example when watching without a seat, so every visibility
            // test checks it before reading IsPlaying and HasFold.
            Player me = Table.Me;

            switch (info.Status)
            {
                case GameStatus.TripleDrawBettingRound1:
                    // The draw checkbox is offered only to a seated player who is playing and has
                    // not folded, and it is cleared at the first betting round.
                    Util.SetVisible(chkDrawContainer, me != null && me.IsPlaying && !me.HasFold);
                    chkDraw.IsChecked = false;
                    _playersUi.ForEach(ucPlayer =>
                    {
                        // The second argument is true only here and, for one-draw variants, in the
                        // third betting round. Every drawing round passes false.
                        ucPlayer.StartReplaceCards(variant, true);
                    });
                    borderDrawsRemaining.Visibility = Visibility.Visible;
                    txtRoundInfo.Foreground = Application.Current.Resources["TextBrush"] as Brush;
                    txtDrawsRemaining.Text = Dic.Get("StatusFirst").ToUpper();
                    txtRoundType.Text = Dic.Get("StatusBettingRound").ToUpper();
                    break;
                // A drawing round keeps the checkbox value the player set during the previous
                // betting round and only switches the banner to the red drawing style.
                case GameStatus.ReplaceCards1:
                    Util.SetVisible(chkDrawContainer, me != null && me.IsPlaying && !me.HasFold);
                    _playersUi.ForEach(ucPlayer =>
                    {
                        ucPlayer.StartReplaceCards(variant, false);
                    });
                    borderDrawsRemaining.Visibility = Visibility.Visible;
                    txtRoundInfo.Foreground = Application.Current.Resources["RedTextBrush"] as Brush;
                    txtDrawsRemaining.Text = Dic.Get("StatusFirst").ToUpper();
                    txtRoundType.Text = Dic.Get("StatusDrawingRound").ToUpper();
                    break;
                case GameStatus.TripleDrawBettingRound2:
                    // In drama draw variants the checkbox keeps its value into the second betting
                    // round. All other variants clear it.
                    if (!VariantTypeUtil.isDramaDrawGame(variant))
                    {
                        chkDraw.IsChecked = false;
                    }

                    // One-draw variants have no draw left after the first one, so their checkbox
                    // is hidden from here on.
                    Util.SetVisible(chkDrawContainer,
                        me != null && me.IsPlaying && !me.HasFold &&
                        !VariantTypeUtil.IsDrawVariantWithOnly1Draw(variant));

                    // For one-draw variants replace-card mode ends at the second betting round.
                    // The other variants keep it on for the next drawing round.
                    if (VariantTypeUtil.IsDrawVariantWithOnly1Draw(variant))
                    {
                        _playersUi.ForEach(ucPlayer =>
                        {
                            ucPlayer.StopReplaceCards();
                        });
                    }
                    else
                    {
                        _playersUi.ForEach(ucPlayer =>
                        {
                            ucPlayer.StartReplaceCards(variant, false);
                        });
                    }

                    borderDrawsRemaining.Visibility = Visibility.Visible;
                    txtRoundInfo.Foreground = Application.Current.Resources["TextBrush"] as Brush;
                    txtDrawsRemaining.Text = Dic.Get("StatusSecond").ToUpper();
                    txtRoundType.Text = Dic.Get("StatusBettingRound").ToUpper();
                    break;
                case GameStatus.ReplaceCards2:
                    Util.SetVisible(chkDrawContainer, me != null && me.IsPlaying && !me.HasFold);
                    _playersUi.ForEach(ucPlayer =>
                    {
                        ucPlayer.StartReplaceCards(variant, false);
                    });
                    borderDrawsRemaining.Visibility = Visibility.Visible;
                    txtRoundInfo.Foreground = Application.Current.Resources["RedTextBrush"] as Brush;
                    txtDrawsRemaining.Text = Dic.Get("StatusSecond").ToUpper();
                    txtRoundType.Text = Dic.Get("StatusDrawingRound").ToUpper();
                    break;
                case GameStatus.TripleDrawBettingRound3:
                    // Drama draw variants hide the checkbox and stop replace-card mode at the
                    // third betting round. The other variants clear it and restart card
                    // replacement.
                    Util.SetVisible(chkDrawContainer,
                             !VariantTypeUtil.isDramaDrawGame(variant) && me != null && me.IsPlaying && !me.HasFold);

                    if (VariantTypeUtil.isDramaDrawGame(variant))
                    {
                        _playersUi.ForEach(ucPlayer =>
                        {
                            ucPlayer.StopReplaceCards();
                        });
                    }
                    else
                    {
                        chkDraw.IsChecked = false;

                        // The flag is true for one-draw variants, so they get the same call the
                        // first betting round makes.
                        bool isFirstDrawForFiveCardDraw = VariantTypeUtil.IsDrawVariantWithOnly1Draw(variant);
                        _playersUi.ForEach(ucPlayer =>
                        {
                            ucPlayer.StartReplaceCards(variant, isFirstDrawForFiveCardDraw);
                        });
                    }

                    borderDrawsRemaining.Visibility = Visibility.Visible;
                    txtRoundInfo.Foreground = Application.Current.Resources["TextBrush"] as Brush;
                    txtDrawsRemaining.Text = Dic.Get("StatusThird").ToUpper();
                    txtRoundType.Text = Dic.Get("StatusBettingRound").ToUpper();
                    break;
                case GameStatus.ReplaceCards3:
                    Util.SetVisible(chkDrawContainer, me != null && me.IsPlaying && !me.HasFold);
                    _playersUi.ForEach(ucPlayer =>
                    {
                        ucPlayer.StartReplaceCards(variant, false);
                    });
                    borderDrawsRemaining.Visibility = Visibility.Visible;
                    txtRoundInfo.Foreground = Application.Current.Resources["RedTextBrush"] as Brush;
                    txtDrawsRemaining.Text = Dic.Get("StatusLast").ToUpper();
                    txtRoundType.Text = Dic.Get("StatusDrawingRound").ToUpper();
                    break;
                case GameStatus.TripleDrawBettingRound4:
                    // In the fourth betting round no draw remains, so the checkbox is hidden and
                    // cleared and replace-card mode is stopped on every seat.
                    Util.SetVisible(chkDrawContainer, false);
                    chkDraw.IsChecked = false;
                    _playersUi.ForEach(ucPlayer =>
                    {
                        ucPlayer.StopReplaceCards();
                    });
                    borderDrawsRemaining.Visibility = Visibility.Visible;
                    txtRoundInfo.Foreground = Application.Current.Resources["TextBrush"] as Brush;
                    txtDrawsRemaining.Text = Dic.Get("StatusLast").ToUpper();
                    txtRoundType.Text = Dic.Get("StatusBettingRound").ToUpper();
                    break;
            }
            // Runs after any status, including statuses the switch ignores, so badges stay in step
            // with info.Players.
            info.Players.ForEach(p =>
            {
                UpdateDrawStatusBadgeForPlayer(p);
            });
        }

        /// <summary>
        /// Clears the per-hand decorations from the table. Pot controls are Hidden rather than
        /// Collapsed, so they keep their layout slot and can be reused by index in the next hand.
        /// </summary>
        private void RemoveArtifacts()
        {
            Util.SetVisible(imgDealer, false);
            Util.SetVisible(panelTotalPot, false);
            _potsUi.ForEach(p => p.Visibility = Visibility.Hidden);
            for (int i = 0; i < _playersUi.Count; i++)
            {
                _playersUi[i].gridNbReplacedCards.Visibility = Visibility.Hidden;
                _playersUi[i].gridStraddle.Visibility = Visibility.Hidden;
            }
            borderDrawsRemaining.Visibility = Visibility.Hidden;
            lblRake.Text = null;
            // Runs after panelTotalPot was hidden, so the panel reappears if Table.Total, or the
            // total with rake, is still above zero.
            DisplayTotalPotValue();
        }

        /// <summary>
        /// Takes every folded-card image off the canvas, then empties the list so the same images
        /// are not removed twice.
        /// </summary>
        private void RemoveFoldedCards()
        {
            foreach (Image img in _foldedCardOnTable)
            {
                canvasTable.Children.Remove(img);
            }
            _foldedCardOnTable.Clear();
        }

        /// <summary>
        /// Builds a pot control, adds it to the canvas and appends it to _potsUi, so its index in
        /// that list is the next pot index. Only the top is set; the left stays unset (NaN) until
        /// UpdatePotsValue places it, which is why ProcessPotResult substitutes 100 for a NaN left.
        /// </summary>
        private ucAmount CreatePot(string name)
        {
            ucAmount ucPot = new ucAmount();
            // The OnMove handler is what credits a winner's stack once this control carries
            // WinInfo and is moved.
            ucPot.OnMove += ucPot_OnMove;
            ucPot.Name = name;
            ucPot.SetContext(Table, -1);
            ucPot.DisplayTextForPot = true;
            canvasTable.Children.Add(ucPot);
            _potsUi.Add(ucPot);
            Canvas.SetTop(ucPot, _potTop);
            Canvas.SetZIndex(ucPot, 25);
            ucPot.Visibility = Visibility.Visible;
            return ucPot;
        }

        /// <summary>
        /// Shows the table total, optionally with the rake of every pot detail added. For example,
        /// a Total of 1000 with pot rakes 20 and 5 and withRake true displays 1025.
        /// </summary>
        private void DisplayTotalPotValue(bool withRake)
        {
            long total = Table.Total;
            if (withRake)
            {
                total += Table.Info.PotsDetails.Sum(p => p.AmountRake);
            }
            // The panel is visible only for a positive total. When it is hidden, the labels keep
            // their previous text.
            Util.SetVisible(panelTotalPot, total > 0);
            // The flow runs right to left when stacks are shown in big blinds or the currency
            // symbol goes after the amount.
            SymbolFlowDirection = SettingsUser.Current.StacksInBBs || CurrencyInfo.GetCurrencyInfo(Table.CurrencyPlay).SymbolAfter ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            if (total > 0)
            {
                labelPot.Text = Dic.Get("TableTotalPot");
                // In big-blind mode the unit label reads BB and the number is formatted against
                // BlindCurrent.
                lblTotalPotCurrency.Text = SettingsUser.Current.StacksInBBs ? "BB" : CurrencyInfo.GetCurrencyInfo(Table.CurrencyPlay)?.Symbol;
                lblTotalPot.Content = Formatting.FormatNumber(total, Table.CurrencyPlay, FormatingMode.DisplayZero, Table.BlindCurrent, SettingsUser.Current.StacksInBBs);
            }
        }

        /// <summary>
        /// Uses the program-wide setting for whether rake is included in the displayed total.
        /// </summary>
        private void DisplayTotalPotValue()
        {
            DisplayTotalPotValue(SettingsProgram.DisplayPotWithRakeIncluded);
        }

        /// <summary>
        /// Starts the end-of-round chip animation. Pot controls are first created up to the number
        /// of pot details, so every pot index has a control before any amounts are set.
        /// </summary>
        private void MoveBidToPot()
        {
            ucBidding1.HasBetThisRound = false;
            for (int i = 0; i < Table.Info.PotsDetails.Count; i++)
            {
                // Only indexes without a control are created. For example, with 2 controls and 3
                // pot details only pot2 is added.
                if (_potsUi.Count <= i)
                {
                    CreatePot("pot" + i);
                }
            }

            int j = 0;
            // Snapshot of the bids with chips. Its count decides which animation is the last one.
            List<ucAmount> listBids = _bidsUi.Where(u => u.Amount > 0).ToList();
            foreach (ucAmount uc in listBids)
            {
                // A copy with the same position, z-order, flip and amount is what flies to the
                // pot, so the seat's own bid control can be reset immediately.
                ucAmount uc2 = new ucAmount { Flip = uc.Flip };
                canvasTable.Children.Add(uc2);
                Canvas.SetLeft(uc2, Canvas.GetLeft(uc));
                Canvas.SetTop(uc2, Canvas.GetTop(uc));
                Canvas.SetZIndex(uc2, Canvas.GetZIndex(uc));
                uc2.SetContext(Table, -1);
                uc2.SetAmount(uc.Amount, 0, true);

                Player player = Table.GetPlayerAtPosition(uc.SeatIndex);
                if (player != null)
                {
                    // The seat's bid control is set from the player's current MoneyBid, or to zero
                    // when the seat is empty.
                    uc.SetAmount(player.MoneyBid, 0, false);
                }
                else
                {
                    uc.SetAmount(0, 0, false);
                }

                EventHandler animationCompleted = null;
                // Only the last clone gets a completion handler. With 3 bids, only j == 2 triggers
                // the pot refresh, so the refresh and the chip sound happen once. With no bids
                // there is no animation and no refresh from here.
                if (j == listBids.Count - 1)
                {
                    animationCompleted = _timerUpdatePotValue_Elapsed;
                }

                // bet animation
                AnimationUtil.MoveTo(uc2, new Point { X = PotLeft, Y = _potTop }, ucAmount.TimeSpanAnimationMoveChips, true, animationCompleted);
                j++;
            }
        }

        /// <summary>
        /// Animation completion handler. Dispatcher.Invoke at Render priority runs the refresh on
        /// the UI thread: pot amounts and positions first, then the total, then the chip sound.
        /// </summary>
        private void _timerUpdatePotValue_Elapsed(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                this.UpdatePotsValue();
                this.DisplayTotalPotValue();
                SoundPlay.Play(SoundName.MoveChip, this);
            }, System.Windows.Threading.DispatcherPriority.Render);
        }

        /// <summary>
        /// Refreshes all ten seat and bid controls, then sets each pot's amount, z-order and
        /// position and totals the rake shown in lblRake.
        /// </summary>
        private void UpdatePotsValue()
        {
            SetPlayerControl(Table.GetPlayerAtPosition(0), ucPlayer0, ucAmount0);
            SetPlayerControl(Table.GetPlayerAtPosition(1), ucPlayer1, ucAmount1);
            SetPlayerControl(Table.GetPlayerAtPosition(2), ucPlayer2, ucAmount2);
            SetPlayerControl(Table.GetPlayerAtPosition(3), ucPlayer3, ucAmount3);
            SetPlayerControl(Table.GetPlayerAtPosition(4), ucPlayer4, ucAmount4);
            SetPlayerControl(Table.GetPlayerAtPosition(5), ucPlayer5, ucAmount5);
            SetPlayerControl(Table.GetPlayerAtPosition(6), ucPlayer6, ucAmount6);
            SetPlayerControl(Table.GetPlayerAtPosition(7), ucPlayer7, ucAmount7);
            SetPlayerControl(Table.GetPlayerAtPosition(8), ucPlayer8, ucAmount8);
            SetPlayerControl(Table.GetPlayerAtPosition(9), ucPlayer9, ucAmount9);

            // Rake from every pot, summed whatever the display setting is.
            long rakeFullAmount = 0;

            // Positionnement du ou des pots au centre
            int potCount = Table.Info.PotsDetails.Count;
            // The centered start computed here is kept only for zero or one pot; with more than
            // one pot the branch below replaces it. Integer division applies to potCount / 2. For
            // example, 3 pots start at PotLeft / 3 + 1 * DistanceBetweenPots, and 4 pots at
            // PotLeft / 4 - 100 + 2 * DistanceBetweenPots.
            double leftMost = (potCount - 1) * DistanceBetweenPots;
            double left = PotLeft - (leftMost / 2.0);
            if (potCount > 1)
            {
                if (potCount > 3)
                    left = (PotLeft / potCount) - 100 + (potCount / 2) * DistanceBetweenPots;
                else
                    left = (PotLeft / potCount) + (potCount / 2) * DistanceBetweenPots;
            }
            // Permet de superposer les pots à gauche et non à droite.
            int j = potCount + 10;

            // Z-indexes count down from potCount + 10. For 3 pots they are 13, 12 and 11, so each
            // earlier pot lies above the next one. With no pot the loop does nothing and the rake
            // label shows zero.
            for (int i = 0; i < potCount; i++)
            {
                if (_potsUi.Count <= i)
                {
                    // A pot detail without a control gets one with a unique GUID name, so the
                    // _potsUi[i] access below always has a control.
                    CreatePot(string.Format("missingpot{0:N}", Guid.NewGuid()));
                }

                PotDetail pot = Table.Info.PotsDetails[i];
                // The rake-included amount is shown only when the program setting asks for it.
                long potAmount = (SettingsProgram.DisplayPotWithRakeIncluded ? pot.AmountIncludingRake : pot.Amount);

                var uiPot = _potsUi[i];
                Canvas.SetZIndex(uiPot, j--);
                uiPot.SetAmount(potAmount, 0, true);

                // Run-twice pots ignore the row layout and are placed beside the public cards.
                if (pot.IsR2TSerie1 || pot.IsR2TSerie2)
                {
                    // Positionnement du ou des pots R2T
                    double refTop = Canvas.GetTop(publicCards);
                    // valeur pour decaler les pots R2T à droite/gauche (pour circumvent les tables R2T splittées comme x/y)
                    int iRefBetweenPotsR2T = 90;
                    // Continuer à distance les pots R2T du mieux possible (mixité hi/lo, split R2T, stud,...)
                    if (pot.OmahaLow)
                    {
                        // Horizontal offset: 90 by default, 110 for an Omaha low pot and 70 for an
                        // Omaha high pot.
                        iRefBetweenPotsR2T = iRefBetweenPotsR2T + 20;
                    }
                    else if (pot.OmahaHi)
                    {
                        iRefBetweenPotsR2T = iRefBetweenPotsR2T - 20;
                    }
                    // les pots R2T1/R2T2 sont à gauche
                    if (pot.IsR2TSerie1)
                    {
                        // Series 1 sits at the level of the public cards, or 40 above it for pot
                        // indexes above 1.
                        Canvas.SetLeft(uiPot, iRefBetweenPotsR2T);
                        Canvas.SetTop(uiPot, i > 1 ? refTop - 40 : refTop);
                    }
                    else if (pot.IsR2TSerie2)
                    {
                        // Series 2 shares the same left but sits 60 below the public cards, or 100
                        // below for pot indexes above 1.
                        Canvas.SetLeft(uiPot, iRefBetweenPotsR2T);
                        Canvas.SetTop(uiPot, i > 1 ? refTop + 100 : refTop + 60);
                    }
                }
                else
                {
                    // Regular pots form one row at _potTop, spaced DistanceBetweenPots apart from
                    // the computed start.
                    Canvas.SetLeft(uiPot, left + DistanceBetweenPots * i);
                    Canvas.SetTop(uiPot, _potTop);
                }
                rakeFullAmount += pot.AmountRake;
            }
            lblRake.Text = "Rake: " + Formatting.FormatNumber(rakeFullAmount, Table.CurrencyPlay, false);
        }

        /// <summary>
        /// Handles a chat server message for this table only. Each message also updates whether the
        /// emoticon buttons are enabled, then the message is shown either as an emoticon or as chat
        /// text.
        /// </summary>
        private void ProcessChatMessage(ServerMsg msg)
        {
            if (msg.IdTable == Table.Id)
            {
                // The first entry of Values enables the emoticon buttons when positive. A null
                // Values counts as 0, which disables them.
                long emoId = msg.Values != null ? msg.Values[0] : 0;

                // Activation/Désactivation des boutons emoticon si player à SITIN/SITOUT/THINKING...
                Util.SetEnabled(ucEmoImage, emoId > 0);
                Util.SetEnabled(ucEmoText, emoId > 0);
                // The disable reason is shown only to a seated player who is currently playing.
                Util.SetVisible(ucEmoImage.txtDisableReason2, emoId <= 0 && Table.Me != null && Table.Me.IsPlaying);
                Util.SetVisible(ucEmoText.txtDisableReason2, emoId <= 0 && Table.Me != null && Table.Me.IsPlaying);

                if (string.IsNullOrEmpty(msg.Text)) // This is an emoticon
                {
                    Player player = Table.FindPlayer(msg.IdPlayer);
                    if (player != null)
                    {
                        ucPlayer ucPlayer = _playersUi[Table.GetPositionFromRank(player.Rank)];
                        // First needs an emoticon with the server's id in the loaded list; with no
                        // match it throws.
                        CyneNor.Models.Emoticon emoticonCorrespondingToServer = OBROZO.Current.Emoticons.First(x => x.Id == msg.Value);
                        if (emoticonCorrespondingToServer.Type == "text" && !SettingsUser.Current.DontShowTextBubbles)
                        {
                            // A text emoticon replaces the chat bubble for 3 seconds: the emoticon
                            // bubble is shown, the chat bubble's opacity is set to 0, and a
                            // background task restores both. The Dispatch helpers are used so the
                            // delayed calls can run off the UI thread.
                            ucPlayer.txtEmoticonText.Text = emoticonCorrespondingToServer.Text;
                            Util.SetVisibleDispatch(ucPlayer.bubbleEmoticonText, true);
                            Util.SetOpacityDispatch(ucPlayer.bubbleChat, 0);

                            Task.Factory.StartNew(() =>
                            {
                                System.Threading.Thread.Sleep(3000);
                                Util.SetVisibleDispatch(ucPlayer.bubbleEmoticonText, false);
                                Util.SetOpacityDispatch(ucPlayer.bubbleChat, 1);
                            });
                            if (!SettingsUser.Current.MuteTextBubbles)
                            {
                                SoundPlay.PlaySound(emoticonCorrespondingToServer.SoundUrl.GetLocalFilePath(), this);
                            }

                        } else if (emoticonCorrespondingToServer.Type == "gif" && !SettingsUser.Current.DontShowEmoticons)
                        {
                            try
                            {
                                // A gif emoticon is loaded from its local file. An empty local
                                // path ends here without showing anything.
                                BitmapImage image = new BitmapImage();

                                image.BeginInit();
                                if(string.IsNullOrEmpty(emoticonCorrespondingToServer.ImageUrl.GetLocalFilePath()))
                                {
                                    image.EndInit();
                                    image.Freeze();
                                    return;
                                }
                                image.UriSource = new Uri(emoticonCorrespondingToServer.ImageUrl.GetLocalFilePath());

                                image.EndInit();
                                // Freezing makes the bitmap read-only and usable from other
                                // threads.
                                image.Freeze();

                                ImageBehavior.SetAnimatedSource(ucPlayer.imgEmoticonImage, image);
                                var controller = ImageBehavior.GetAnimationController(ucPlayer.imgEmoticonImage);
                                if (controller != null)
                                {
                                    // Restarts the gif from its first frame, so a repeated
                                    // emoticon plays from the beginning.
                                    controller.GotoFrame(0);
                                    controller.Play();
                                }
                                // The gif takes the avatar's place for 3 seconds, after which a
                                // background task brings both avatar images back.
                                Util.SetVisibleDispatch(ucPlayer.imgEmoticonImage, true);
                                Util.SetVisibleDispatch(ucPlayer.imgAvatar, false);
                                Util.SetVisibleDispatch(ucPlayer.DefaultAvatarImage, false);

                                Task.Factory.StartNew(() =>
                                {
                                    System.Threading.Thread.Sleep(3000);
                                    Util.SetVisibleDispatch(ucPlayer.imgEmoticonImage, false);
                                    Util.SetVisibleDispatch(ucPlayer.imgAvatar, true);
                                    Util.SetVisibleDispatch(ucPlayer.DefaultAvatarImage, true);
                                });

                                if (!SettingsUser.Current.MuteEmoticons)
                                {
                                    SoundPlay.PlaySound(emoticonCorrespondingToServer.SoundUrl.GetLocalFilePath(), this);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure while loading or playing the gif is logged and the
                                // message is dropped.
                                Logger.Log("Error playing emoticon gif. Exception: " + ex.Message);
                            }

                        }
                    }
                }
                else // This is a normal chat text
                {
                    // Unread messages are counted only while another tab is selected. Opening the
                    // chat tab when the next message arrives resets the count to zero and hides
                    // the badge.
                    ucChat.AddMessage(msg);

                    // Update the chat count
                    if (tabs.SelectedItem != tabChat)
                    {
                        borderChatCounter.Visibility = Visibility.Visible;
                        _chatCounter++;
                    }
                    else
                    {
                        borderChatCounter.Visibility = Visibility.Hidden;
                        _chatCounter = 0;
                    }
                    tbChatCounter.Text = _chatCounter.ToString();
                }
            }
        }

        #region Pots Winners

        /// <summary>
        /// Queues ProcessPotResult on the window's dispatcher. Awaiting the operation completes
        /// once the action has run.
        /// </summary>
        private async Task ProcessPotResultAsync(Table table, PotResult potResult)
        {
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                this.ProcessPotResult(table, potResult);
            }));
        }

        /// <summary>
        /// Pays out one pot. A result is ignored when its pot index has no control or when it has
        /// no winners.
        /// </summary>
        private void ProcessPotResult(Table table, PotResult potResult)
        {
            if (_potsUi.Count - 1 < potResult.IndexPot)
            {
                return;
            }
            if (potResult.Winners.Count == 0)
            {
                return;
            }

            ucAmount uiPot = _potsUi[potResult.IndexPot];

            // With rake-included display, the pot shows the result amount and the total is redrawn
            // without adding the rake again.
            if (SettingsProgram.DisplayPotWithRakeIncluded)
            {
                uiPot.SetAmount(potResult.Amount, 0, true);
                this.DisplayTotalPotValue(false);
            }
            if (_potsUi.Count > 1)
            {
                Label lblPotInfo = new Label();
                lblPotInfo.Content = string.Format("{0} #{1}", Dic.Get("GlobalPot"), potResult.IndexPot + 1);
            }

            // For Badeucey, Badacey, Dramadugi and CapDramadugi the hand-strength flag turns on
            // once _potResultCounter reaches 2. All other variants keep it false.
            bool isHiLo = this.GetIsHiLo();
            bool isHs2BadeuceyOrBadacey;
            switch (Table.Variant)
            {
                case VariantType2.Badeucey:
                case VariantType2.Badacey:
                case VariantType2.Dramadugi:
                case VariantType2.CapDramadugi:
                    isHs2BadeuceyOrBadacey = _potResultCounter >= 2;
                    break;
                default:
                    isHs2BadeuceyOrBadacey = false;
                    break;
            }

            // A pot won by fold shows no hand strength and no highlighted public cards.
            if (!_isWinnerByFold)
            {
                this.UpdateHandStrengthForAllPlayers(potResult, isHiLo, isHs2BadeuceyOrBadacey);
            }

            List<ucAmount> potsWinnersAmounts = new List<ucAmount> { uiPot };
            // A split gives every winner a control showing the first winner's MoneyWin. For
            // example, 3 winners of 500 each use the original pot plus split1ofpot0 and
            // split2ofpot0, all showing 500 and all at the original pot's left.
            if (potResult.Winners.Count > 1)
            {
                long splitPotAmount = potResult.Winners[0].MoneyWin;
                uiPot.SetAmount(splitPotAmount, 0, false);

                // Création des pots supplementaires
                for (int i = 1; i < potResult.Winners.Count; i++)
                {
                    // The extra controls go through CreatePot, so they are also appended to
                    // _potsUi and hooked to ucPot_OnMove.
                    ucAmount splitUiPot = this.CreatePot(string.Format("split{0}of{1}", i, uiPot.Name));
                    splitUiPot.SetAmount(splitPotAmount, 0, false);
                    double leftPotSplit = Canvas.GetLeft(uiPot);
                    if (double.IsNaN(leftPotSplit))
                    {
                        leftPotSplit = 100;
                    }
                    Canvas.SetLeft(splitUiPot, leftPotSplit);
                    potsWinnersAmounts.Add(splitUiPot);
                }
            }

            int potWinniersIndex = 0;

            foreach (PlayerHand playerHand in potResult.Winners)
            {
                // Winnings of the local player are summed only for pots contested by more than one
                // player. Past 200 big blinds, for example more than 20000 at a blind of 100, the
                // applause plays, and the sum is set to int.MinValue so further wins cannot reach
                // the threshold again.
                if (playerHand.IdPlayer == Table.MyId && potResult.NbPlayer > 1)
                {
                    _amountWonThisRound += playerHand.MoneyWin;
                    if (SettingsUser.Current.MuteApplause == false && this._amountWonThisRound > Table.BlindCurrent * 200)
                    {
                        SoundPlay.Play(SoundName.Congratulation, this);
                        this._amountWonThisRound = int.MinValue;
                    }
                }
                // Winners no longer at the table are skipped. The pot-control index below advances
                // only for found players, so controls go in order to the winners that are present.
                Player player = Table.FindPlayer(playerHand.IdPlayer);
                if (player == null)
                {
                    continue;
                }

                ucPlayer ucPlayer = _playersUi[Table.GetPositionFromRank(player.Rank)];

                // Hole cards and breakers together are the cards highlighted for this winner.
                List<Card> cards = new List<Card>();
                if (playerHand.Cards != null)
                {
                    cards.AddRange(playerHand.Cards);
                }
                if (playerHand.Breakers != null)
                {
                    cards.AddRange(playerHand.Breakers);
                }

                // The result's run-twice flags choose which board series is highlighted; otherwise
                // the community cards are used.
                CardsSeries cardSerie = CardsSeries.Community;
                if (potResult.IsR2TSerie1)
                {
                    cardSerie = CardsSeries.Serie1;
                }
                else if (potResult.IsR2TSerie2)
                {
                    cardSerie = CardsSeries.Serie2;
                    // For SingleDraw and CapSingleDraw, series 2 also marks the player's run-twice
                    // cards on the seat.
                    if (Table.Variant == VariantType2.SingleDraw || Table.Variant == VariantType2.CapSingleDraw)
                    {
                        // collections are different so cannot assign cardSerie to Table.PublicCards
                        ucPlayer.SetWinningCards(player.CardsR2T, false, true); // uniquement in CappedDouble pour LowSplit au visuel des cartes
                    }
                }

                if (!_isWinnerByFold)
                {
                    this.publicCards.SetWinningCards(cards, cardSerie);
                }
                ucPlayer.SetWinningCards(cards, _isWinnerByFold);


                // Tagging the control with the winner before moving it lets ucPot_OnMove credit
                // the right player when the move is reported.
                ucAmount winningPot = potsWinnersAmounts[potWinniersIndex++];
                winningPot.WinInfo = playerHand;

                ucAmount playerBidControl = _bidsUi[Table.GetPositionFromRank(player.Rank)];

                // The pot slides from just left of the winner's bid spot to 80 below the top of
                // the winner's seat.
                winningPot.MoveTo(Canvas.GetLeft(playerBidControl) - 30, Canvas.GetTop(playerBidControl),
                                    Canvas.GetLeft(ucPlayer), Canvas.GetTop(ucPlayer) + 80);

                Player playerWinner = Table.FindPlayer(winningPot.WinInfo.IdPlayer);
                tbWinnerName.Text = playerWinner.Name;
                // With several winners the banner lists every winner's name, comma separated, and
                // it is rebuilt on each iteration.
                if (potResult.Winners.Count > 1)
                {
                    tbWinnerName.Text = Table.FindPlayer(potResult.Winners[0].IdPlayer)?.Name + "";
                    for (int i = 1; i < potResult.Winners.Count; i++)
                    {
                        tbWinnerName.Text += ", " + Table.FindPlayer(potResult.Winners[i].IdPlayer)?.Name;
                    }
                }

                // A HandResult of 0 shows a plain win with no hand name.
                if (winningPot.WinInfo.HandResult == 0)
                {
                    tbWinsWith.Text = "won the pot!";
                    tbWinningHand.Text = string.Empty;
                }
                else
                {
                    tbWinsWith.Text = "won with a";
                    tbWinningHand.Text = ucHandStrength.GetHandStrengthText(Table, playerHand.Cards,
                        playerHand.HandResult, isHiLo, isHs2BadeuceyOrBadacey);
                }

                // The winning animation needs hand logging off, a showdown rather than a fold, and
                // the user setting, falling back to the program default when the user setting is
                // unset.
                if (!HandLogger.EnableHandLogging && !_isWinnerByFold
                                                 && (SettingsUser.Current.ShowWinningAnimation ?? SettingsProgram.ShowWinningAnimation))
                {
                    var sb = (Storyboard)this.Resources["WinningAnimation"];
                    sb.Begin(this.WinningText);
                }
                // The sounds play once per winner, so a split pot plays them several times. The
                // winner sound is skipped for a win by fold.
                if (!(SettingsUser.Current.MuteWinningSound ?? SettingsProgram.MuteWinningSoundDefault))
                {
                    SoundPlay.Play(SoundName.EndOfHand, this);
                    if (!_isWinnerByFold)
                    {
                        SoundPlay.Play(SoundName.WinnerSound, this);
                    }
                }
            }
        }

        /// <summary>
        /// Shows and evaluates the hand-strength control for every winner and then every loser of
        /// the pot. Players not found at the table are skipped.
        /// </summary>
        private void UpdateHandStrengthForAllPlayers(PotResult potResult, bool isHiLo, bool isHs2BadeuceyOrBadacey)
        {
            foreach (PlayerHand playerHand in potResult.Winners)
            {
                Player player = Table.FindPlayer(playerHand.IdPlayer);
                if (player != null)
                {
                    int playerPosition = Table.GetPositionFromRank(player.Rank);
                    _playersUi[playerPosition].ucHandStrength.Visibility = Visibility.Visible;
                    _playersUi[playerPosition].ucHandStrength.EvaluateHand(player, Table, playerHand.Cards,
                                                                           playerHand.HandResult, isHiLo, isHs2BadeuceyOrBadacey);
                }
            }

            foreach (PlayerHand playerHand in potResult.Loosers)
            {
                Player player = Table.FindPlayer(playerHand.IdPlayer);
                if (player != null)
                {
                    int playerPosition = Table.GetPositionFromRank(player.Rank);
                    _playersUi[playerPosition].ucHandStrength.Visibility = Visibility.Visible;
                    _playersUi[playerPosition].ucHandStrength.EvaluateHand(player, Table, playerHand.Cards,
                                                                           playerHand.HandResult, isHiLo, isHs2BadeuceyOrBadacey);
                }
            }
        }

        /// <summary>
        /// Raised by a pot control when it moves. It adds the winner's MoneyWin to the stack shown
        /// on their seat, with animation. Pot controls without WinInfo, or whose player has left,
        /// change nothing.
        /// </summary>
        private void ucPot_OnMove(object sender, EventArgs e)
        {
            PlayerHand ph = (sender as ucAmount).WinInfo;
            if (ph == null)
            {
                return;
            }

            Player player = Table.FindPlayer(ph.IdPlayer);
            if (player == null)
            {
                return;
            }

            ucPlayer ucPlayer = _playersUi[Table.GetPositionFromRank(player.Rank)];
            ucPlayer.SetAmountWithAnimation(ucPlayer.Amount + ph.MoneyWin);
        }

        #endregion
    }
}
