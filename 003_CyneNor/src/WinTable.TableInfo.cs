/*
 * Applies server updates for one table to the poker table window. ProcessTableInfo takes a full
 * table snapshot and pushes seat, chat, reload, pot, board, betting and tournament state into the
 * controls. It hands per-seat work to helpers, which map a player's Rank to a seat slot with
 * Table.GetPositionFromRank and then index _playersUi, _bidsUi, _dealerUi and _rockUi.
 * Current_OnServerMsg and Handle_OnTableInfoDispatcher queue their work on the window's
 * Dispatcher, so controls are only touched on the UI thread. When _mixTableVariant has a value, it
 * replaces Table.Variant in the draw and hi-lo checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using CustomChromeLibrary;
using Newtonsoft.Json;
using CyneNor.Common;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.uc;
using Image = System.Windows.Controls.Image;

namespace CyneNor
{
	public partial class WinTable : CustomChromeWindow, IWinTable, INotifyPropertyChanged
	{
		//Update from server
		private void ProcessTableInfo(TableInfo info)
		{
			// A snapshot for another table is dropped here. A null info also ends here, because
			// info?.Id is then null and never equals Table.Id.
			if (info?.Id != Table.Id)
			{
				return;
			}
			Player me = Table.Me;
			bool isMeSeated = me != null;
			foreach (ucPlayer player in _playersUi)
			{
				player.RaceTrack = IsRaceTrack;
				// Every seat shows a take-seat button while the local player is unseated, and none
				// do once Table.Me exists.
				player.ShowTakeSeatButton(!isMeSeated);
			}

			if (me != null)
			{
				PlayerStatusChange(me.Status);
				// The default placement is applied first, and then the 6-handed placement is
				// adjusted around the local player's rank.
				SetDefaultSeatingPlacement();
				Set6HSeatingPlacement(me.Rank);

				if (SettingsLocal.Current.HudEnabled)
				{
					OBROZO.Current.Send(new ClientMsg
					{
						Type = ClientMsgType.GetTableHudStats,
						IdTable = Table.Id
					});
				}
			}

			// Only ring tables with a summary have a waiting list. UpdateWaitingList itself hides
			// the list for tournaments.
			if (Table.SummaryRing != null) UpdateWaitingList(Table.SummaryRing.WaitingListName);

			RemoveFoldedCards();
			RemoveArtifacts();
			UpdatePotsValue();
			SetBlindText();
			SetJackPotText(info.JackPotPrize);
			UpdateReload();
			CheckChatEnable();
			SetRunItTwice();
			SetMakeDeal(info);
			UpdateDrawGameStatus(info);
			SyncFoldedOverlayForTableInfo(info, me);
			// Null seats in the snapshot are skipped inside UpdateUIForPlayer.
			info.Players.ForEach(p =>
			{
				UpdateUIForPlayer(p);
			});
			// The main board goes in first, then both run-it-twice boards, so all three are
			// restored from the snapshot at once.
			publicCards.SetCards(info.PublicCards, info.CommunityCardsR2T1, info.CommunityCardsR2T2);
			ucMySpells.SetSpells(me?.PlayerSpells);

			// The dealer button is shown only if at least one seat is still in the hand.
			Util.SetVisible(imgDealer, Table.Info.Players.Any(p => p != null && p.IsPlaying));

			#region Betting
			// 16.06.2016 changed to CurrentPlayerTurn as CurrentPlayerIndex == 8 when game is over
			if (!Table.IsReplay && info.CurrentPlayerTurn == OBROZO.Current.MyId)
			{
				ucBidding1.ResetState();
				// A PlayerTurnChange message is built from the snapshot's minimum bid and raise.
				// The bidding control then refreshes through the same path as a live turn change.
				ucBidding1.Refresh(new ServerMsg(ServerMsgType.PlayerTurnChange, OBROZO.Current.MyId, info.MinimunBid, info.MinimunRaise), me);
				SetTimebankToggleStateForNewDecision();

				//RestoreCurrentPlayerTurn after Refresh
				var myPlayerUi = me != null ? _playersUi[Table.GetPositionFromRank(me.Rank)] : null;
				myPlayerUi?.RestoreCurrentPlayerTurn();
			}
			#endregion

			// While waiting for players, the previously shown hand number stays in place.
			if (info.Status != GameStatus.WaitingPlayers)
			{
				SetHandNumberText(info.HandNumber);
			}

			if (Table.SummaryRing?.BountyRing != 0)
			{
				ucDealerBounty.SetBountyPot(Table.Info.BountyPotRing, true); //Display correct information for bounty pot when receiving snapshot!
			}

			bool isTournamentStart = false;
			if (Table.Info.BreakEndIn > 0)
			{
				// A break popup is raised only while the tournament has no end date, which means
				// DateEnded is still DateTime.MinValue.
				if (Table.Tour.Summary.DateEnded == DateTime.MinValue)
				{
					isTournamentStart = ShowPause(Table.Info.BreakEndIn);
				}
			}

			if (Table.IsTournament && Table.Tour.Summary.DateStarting != DateTime.MinValue)
			{
				ucTournamentInfo.SetNextBlindTime(Table.Tour, isTournamentStart);
			}

			// ShowPause returns true only when it added a popup. In that case the blind timers are
			// hidden after the next blind time is set.
			if (isTournamentStart)
			{
				ucTournamentInfo.HideTimers();
			}

			if (Table.IsTournament && Table.Tour.Summary.IsSnGOrSpinnG && Table.Tour.Summary.SpinNGoMultiplier > 0)
			{
				// For example, a multiplier of 5 is shown as "X5".
				txtMultiplierValue.Text = $"X{Table.Tour.Summary.SpinNGoMultiplier}";
				gridMultiplier.Visibility = Visibility.Visible;
			}

			//Fix fill table
			if (Table.IsFillTable)
			{
				// Each loop uses the seat index i directly. Disabled seats are skipped and keep
				// whatever visibility they already had.
				for (int i=0; i<_dealerUi.Count; i++)
				{
					if (Table.IsSeatDisable(i)) //Hide dealer and rock indicators on disable seats (fill table)
					{
						continue; 
					}
					_dealerUi[i].Visibility = Visibility.Visible;
				}
				for (int i = 0; i < _rockUi.Count; i++)
				{
					if (Table.IsSeatDisable(i)) //Hide dealer and rock indicators on disable seats (fill table)
					{
						continue;
					}
					_rockUi[i].Visibility = Visibility.Visible;
				}
			}
		}

		private void SyncFoldedOverlayForTableInfo(TableInfo info, Player me)
		{
			// A CurrentHandNumber of 0 matches any hand. If it is 42 and the snapshot says hand
			// 43, the folded overlay is hidden even if the local player folded.
			bool shouldShow =
					(CurrentHandNumber == 0 || info.HandNumber == CurrentHandNumber) &&
					me != null && me.HasFold &&
					info.Status != GameStatus.WaitingPlayers;
			Util.SetVisible(ucFolded, shouldShow);
		}

		private void UpdateWaitingList(List<string> waitingList)
		{
			if (Table.IsTournament)
			{
				gridWaiting.Visibility = Visibility.Collapsed;
				return;
			}

			// The list appears only for an observer at a full table. With MaxPlayers 6 it shows
			// when 6 seats are non-null and stays hidden when 5 are.
			if (Table.Me != null || // seated
					Table.Info == null ||
					Table.Info.Players.Count(p => p != null) < Table.SummaryRing.MaxPlayers)
			{
				gridWaiting.Visibility = Visibility.Collapsed;
				return;
			}

			gridWaiting.Visibility = Visibility.Visible;

			icWaitingList.ItemsSource = waitingList;

			// A null list counts as "not waiting", so the join button is offered.
			if (waitingList == null || !waitingList.Contains(OBROZO.Current.Profile.Username))
			{
				cmdWaitStop.Visibility = Visibility.Collapsed;
				cmdWait.Visibility = Visibility.Visible;
				cmdWait.IsEnabled = true;
				return;
			}

			cmdWait.Visibility = Visibility.Collapsed;
			cmdWaitStop.Visibility = Visibility.Visible;
			cmdWaitStop.IsEnabled = true;
		}

		private void UpdateReload()
		{
			Player me = Table.Me;
			if (Table.Me != null)
			{
				// The reload dialog opens only when the seated player has nothing left in stack
				// and bets combined, for example Money 0 and MoneyBidTotal 0. Any other amount
				// leaves the dialog as it is.
				if (me.Money + me.MoneyBidTotal == 0)
				{
					divReload.Show(0, _secondsToBuyChips);
				}
			}
			else
			{
				// Observers never see the reload dialog.
				divReload.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Tournaments that are not running always let players chat.
		/// </summary>
		private void CheckChatEnable()
		{
			if (Table.Tour != null && Table.Tour.Summary != null && !Table.Tour.Summary.IsRunning())
			{
				ucChat.SetEnable(true, false);
				ucEmoText.SetEnable(true, false);
				ucEmoImage.SetEnable(true, false);
			}
			else
			{
				// iamSittingOut is true for any seated player while the sit-out chat setting is
				// on, whether or not that player is actually sitting out.
				bool iamPlaying = (Table.Me != null && Table.Me.IsPlaying);
				bool iamSittingOut = (Table.Me != null && SettingsLocal.Current.ChatSitoutPlayerCanChat);
				// This flag is true when the game is not at Showdown and some player still in the
				// hand is all-in. It is passed as the second argument to each control.
				bool isShowdown = Table.Info.Status != GameStatus.Showdown && Table.Info.Players.Any(p => p != null && p.IsPlaying && p.IsAllIn);
				bool canChat = !SettingsLocal.Current.ChatDisabled && (SettingsLocal.Current.ChatObserverCanChat || iamSittingOut || iamPlaying);
				ucChat.SetEnable(canChat, isShowdown);
				// Emote controls depend only on actively playing, not on the chat settings.
				ucEmoText.SetEnable(iamPlaying, isShowdown);
				ucEmoImage.SetEnable(iamPlaying, isShowdown);

			}
		}

		/// <summary>
		/// Returns the seat's current bet, or 0 for an empty seat. It also moves the dealer button
		/// and rock markers when the player carries those flags.
		/// </summary>
		private long SetPlayerControl(Player p, ucPlayer playerDisplay, ucAmount bid)
		{
			bool isBounty = Table.Tour != null && Table.Tour.Summary.IsBounty;
			playerDisplay.SetPlayer(p, isBounty);

			if (p == null) //Vacante place
			{
				bid.SetAmount(0, 0);
				return 0;
			}
			if (p.IsDealer)
			{
				AnimationDealerButton(p.Rank);
			}

			if (p.IsRock)
			{
				AnimationRock(p.Rank);
			}
			bid.SetAmount(p.MoneyBid, 0);
			return p.MoneyBid;
		}

		#region Handling Server messages

		private void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
		{
			try
			{
				// BeginInvoke returns at once, so the try/catch covers only the queuing.
				// Exceptions thrown inside the lambda happen later on the UI thread, outside this
				// handler.
				Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
				{
					switch (msg.Type)
					{
						case ServerMsgType.ShopSettingsResponse:
							{
								_ = msg.Values;
							}
							break;

						case ServerMsgType.PlayerBalance:
							// Value2 carries the currency. The balance shown in the reload dialog
							// is refreshed only when it matches this table's currency and the
							// dialog is visible.
							if (msg.Value2 != (long)Table.Currency || divReload.Visibility != Visibility.Visible)
							{
								break;
							}

							divReload.DisplayAvailableMoney();
							break;

						case ServerMsgType.UseSpellResponse:
							HandleSpellExecutionResponse((BountySpellErrorCodes)msg.Value2);
							break;

						case ServerMsgType.NoSpellZone:
							if (panelNoSpellZone.Visibility == Visibility.Visible)
							{
								// This return only leaves the queued lambda, so it acts like a
								// break. The sound and message play once until the panel is hidden
								// again.
								return; //No Spell Zone panel visible, no need to set it
							}

							SoundPlay.Play(SoundName.WaitingOver, true, this);
							panelNoSpellZone.Visibility = Visibility.Visible;
							ucMessages.SetMessage($"{Dic.Get("GlobalNoSpellZone")}! {Environment.NewLine}{Dic.Get("TournamentStillIn")}: {Table.Tour?.Summary?.NbPlayersActive}", TimeSpan.FromSeconds(5));
							break;

						case ServerMsgType.TimeBankStatus:
							AnimDealer.Stop();

							if (Table != null && Table.Me != null && msg.IdPlayer == Table.Me.Id)
							{
								// Value is the remaining seconds: 1 gives "1 second" and 5 gives
								// "5 seconds". Because the plural is used only above 1, 0 gives "0
								// second".
								lblTimebank.Text = Dic.Get("TableTimebank")
									+ ": "
									+ msg.Value.ToString()
									+ " second"
									+ (msg.Value > 1
										? "s"
										: "");
							}
							UpdateTimebankToggleState();
							break;

						case ServerMsgType.TimeBankSettingsResponse:
							AnimDealer.Stop();

							if (Table != null && Table.Me != null && msg.IdPlayer == Table.Me.Id)
							{
								// Both timebank settings responses store the big-blind threshold
								// from Value2 into the user settings.
								SettingsUser.Current.TimeBankAutoStartThresholdBB = (int)msg.Value2;
							}
							UpdateTimebankToggleState();
							break;

						case ServerMsgType.TimeBankSettingsGetResponse:
							AnimDealer.Stop();

							if (Table != null && Table.Me != null && msg.IdPlayer == Table.Me.Id)
							{
								SettingsUser.Current.TimeBankAutoStartThresholdBB = (int)msg.Value2;
							}
							UpdateTimebankToggleState();
							break;

						case ServerMsgType.StartTimeBankResponse:
							{
								if (msg.IdPlayer == OBROZO.Current.MyId && Table != null && msg.IdTable == Table.Id)
								{
									// A Value of 1 means the start succeeded. Any other value
									// shows nothing.
									if (msg.Value == 1)
									{
										ucMessages.SetMessage(Dic.Get("TableTimeBank") + " " + Dic.Get("Activated"), TimeSpan.FromSeconds(3));
									}

								}
								break;
							}

						case ServerMsgType.SkipTimeBankResponse:
							{
								if (msg.IdPlayer == OBROZO.Current.MyId && Table != null && msg.IdTable == Table.Id)
								{
									// As with the start response, only a Value of 1 produces a
									// message.
									if (msg.Value == 1)
									{
										ucMessages.SetMessage(Dic.Get("TableTimeBank") + " " + Dic.Get("Deactivated"), TimeSpan.FromSeconds(3));
									}

								}
								break;
							}

						// These spell notifications are ignored here. Message types with no case
						// fall through the switch and nothing happens.
						case ServerMsgType.SpellExecuted:
						case ServerMsgType.ActivateSpellRequest:
						case ServerMsgType.SpellRejectedByImmunity:
						case ServerMsgType.SpellWaitingForTables:
							return;
					}
				}));
			}
			catch (Exception ex)
			{
				Logger.Log("Error in processing server msg " + msg?.ToString(), ex);
			}
		}

		/// <summary>
		/// Each listed error code maps to a dictionary key with the same name. Any code not listed
		/// leaves message empty, so no sound or message follows.
		/// </summary>
		private void HandleSpellExecutionResponse(BountySpellErrorCodes errorCode)
		{
			string message = string.Empty;
			switch (errorCode)
			{
				case BountySpellErrorCodes.TableTypeIsNotTournament:
					message = Dic.Get("TableTypeIsNotTournament");
					break;
				case BountySpellErrorCodes.UnknownPlayer:
					message = Dic.Get("UnknownPlayer");
					break;
				case BountySpellErrorCodes.PlayerHasNoSpell:
					message = Dic.Get("PlayerHasNoSpell");
					break;
				case BountySpellErrorCodes.RejectedBuyNumberOfActivePlayers:
					message = Dic.Get("RejectedBuyNumberOfActivePlayers");
					break;
				case BountySpellErrorCodes.RejectedOtherPlayerRequestedFirst:
					message = Dic.Get("RejectedOtherPlayerRequestedFirst");
					break;
				case BountySpellErrorCodes.RotationRejectedPlayerDoesntExist:
					message = Dic.Get("RotationRejectedPlayerDoesntExist");
					break;
				case BountySpellErrorCodes.UnknownSpellVariant:
					message = Dic.Get("UnknownSpellVariant");
					break;
				case BountySpellErrorCodes.UnsupportedSpell:
					message = Dic.Get("UnsupportedSpell");
					break;
				case BountySpellErrorCodes.RejectedByImmunitySpell:
					message = Dic.Get("RejectedByImmunitySpell");
					break;
				case BountySpellErrorCodes.RejectedSameSpellTypeAlreadyActivated:
					message = Dic.Get("RejectedSameSpellTypeAlreadyActivated");
					break;
				case BountySpellErrorCodes.RejectedOtherPlayerActivatedRobAPlayer:
					message = Dic.Get("RejectedOtherPlayerActivatedRobAPlayer");
					break;
				case BountySpellErrorCodes.RejectedOtherPlayerActivatedSuddenDeath:
					message = Dic.Get("RejectedOtherPlayerActivatedSuddenDeath");
					break;
			}
			if (!string.IsNullOrEmpty(message))
			{
				SoundPlay.Play(SoundName.Notification, true, this);
				ucMessages.SetMessage(message, TimeSpan.FromSeconds(3));
			}
		}

		private void Handle_OnTableInfoDispatcher(Table t, ServerMsg msg, Player me)
		{
			// Table-info handling is moved to the UI thread at Normal priority, in queue order
			// with the other dispatched server messages.
			Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
			{
				Handle_OnTableInfo(t, msg, me);
			}));
		}

		/// <summary>
		/// Checks run in order: the mixed-game variant, then the tournament summary, then the ring
		/// summary. A missing summary yields false.
		/// </summary>
		private bool GetIsHiLo()
		{
			// For mixed game, where mixedvariant is available, return as per mixedgame.
			if (_mixTableVariant.HasValue)
				return _mixTableVariant.Value.IsHiLo();

			if (Table.IsTournament)
			{
				return Table.Tour?.Summary?.IsHiLo ?? false;
			}

			return Table.SummaryRing?.IsHiLo ?? false;
		}

		private void UpdateUIForPlayer(Player p, bool isMe = false)
		{
			if (p == null) { return; }
			var playerDisplay = _playersUi[Table.GetPositionFromRank(p.Rank)];

			// Straddle indicators exist only on ring tables that allow straddles. The straddle
			// checkbox is synced only when the call is for the local player.
			if (!Table.IsTournament && Table.SummaryRing != null && Table.SummaryRing.IsStraddle)
			{
				Util.SetVisibleDispatch(playerDisplay.gridStraddle, p.PostedStraddle);

				if (isMe)
				{
					cbSetStraddle.Visibility = Visibility.Visible;
					cbSetStraddle.IsChecked = p.PostedStraddle;
				}
			}

			// The draw count is copied only in draw variants and only when the server sent one. A
			// null count keeps the seat's previous value.
			if ((_mixTableVariant.HasValue
					? _mixTableVariant.Value
					: Table.Variant).IsDrawVariant()
				&& p.CardsReplacedCount != null)
			{
				playerDisplay.CardsReplacedCount = p.CardsReplacedCount;
				playerDisplay.RefreshDrawCardsReplacedCountDisplay();
			}
		}

		private void UpdateDrawStatusBadgeForPlayer(Player p)
		{
			if (p == null) { return; }
			var playerDisplay = _playersUi[Table.GetPositionFromRank(p.Rank)];
			playerDisplay.UpdateDrawStatusBadge(false);
		}

		private void SetR2TCards(ServerMsg msg)
		{
			List<Card> cards = new List<Card>(3);

			// A first run-it-twice board arriving alone with three cards is revealed one card
			// every 100 ms. The shared cards list grows 1, 2, 3 across the callbacks.
			if (msg.CommunityCardsR2T1.Count == 3 && msg.CommunityCardsR2T2 == null)
			{
				Util.ForEachWithDelay(msg.CommunityCardsR2T1, async card =>
				{
					cards.Add(card);

					publicCards.SetCards(cards, null, null);
				}, 100);
			}
			else
			{
				// A three-card second board is animated the same way while the first board stays
				// shown in full. Any other case sets all boards at once.
				if (msg.CommunityCardsR2T2?.Count == 3)
				{
					Util.ForEachWithDelay(msg.CommunityCardsR2T2, async card =>
					{
						cards.Add(card);

						publicCards.SetCards(msg.CommunityCardsR2T1, cards, null);
					}, 100);
					return;
				}

				publicCards.SetCards(msg.Cards, msg.CommunityCardsR2T1, msg.CommunityCardsR2T2);
			}
		}

		private void CheckVisibilityOfRebuy(Player me)
		{
			// A pending rebuy-on-next-hand request is cleared and the tooltip restored whenever
			// visibility is rechecked.
			if (_rebuyOnNextHand)
			{
				_rebuyOnNextHand = false;
				cmdRebuy.ToolTip = Dic.Get("GlobalRebuy");
			}

			Util.SetVisible(cmdReload, me != null && !Table.IsTournament);
			// Rebuy appears only for seated tournament players whose tournament allows at least
			// one rebuy. Reload covers ring tables instead.
			Util.SetVisible(cmdRebuy, me != null && Table.IsTournament &&
							 Table.Tour.Summary.ReBuyNbLimit > 0);
		}

		private void Player_OnCardsSelectionChanged(List<int> selectedCards)
		{
			if (selectedCards == null) return;
			// For example, with 2 cards selected Discard shows and the label reads "Discard 2".
			// Stand Pat then shows only if AlwaysShowStandPat is set. With 0 selected, Stand Pat
			// shows and Discard hides.
			Util.SetVisible(btnStandPat, SettingsUser.Current.AlwaysShowStandPat == true || selectedCards.Count == 0);
			Util.SetVisible(btnDiscard, selectedCards.Count > 0);

			if (selectedCards.Count > 0)
			{
				chkDraw.Content = $"Discard {selectedCards.Count}";
			}
			else
			{
				chkDraw.Content = "Stand Pat";
			}

			txtNbSelectedCards.Text = selectedCards.Count.ToString();
		}
		#endregion

		private void SetNewDealerImage(string imageUrl)
		{
			if (HandLogger.EnableHandLogging)
			{
				return;
			}

			// The Uri constructor requires an absolute URL and throws for a relative one.
			DealerImage = Util.SafeCreateBitmapImage(new Uri(imageUrl, UriKind.Absolute));
		}

		private bool ShowPause(int nbSecond, List<string> waitingOn = null, bool isTournamentStart = false)
		{
			DateTime date = DateTime.Now.AddSeconds(nbSecond);

			// On ring tables a pause popup is raised only when there are players to wait on. A
			// null or empty list returns false.
			if (Table.Type == TableType.Ring)
			{
				if (waitingOn == null || waitingOn.Count == 0)
				{
					return false;
				}
			}

			// Each call creates a new popup and adds it to Popups, and _ucPause then points to the
			// latest one.
			_ucPause = new ucGamePause(isTournamentStart);
			_ucPause.Setup(date, waitingOn, _table.IsTournament && _table.Tour.Summary.IsInBreak, _table, divRebuy);
			Popups.Children.Add(_ucPause);
			return true;
		}

		private void ProcessFoldMessage(Player p)
		{
			if (p.Id == OBROZO.Current.MyId)
			{
				Util.SetVisible(chkDrawContainer, false);
				if ((_mixTableVariant.HasValue ? _mixTableVariant.Value : Table.Variant).IsDrawVariant())
				{
					_playersUi.ForEach(ucP => ucP.StopReplaceCards());
				}
			}
			Util.SetVisibleDispatch(ucHandStrength2, false);

			// Random.Next excludes its upper bound, so each fold animation lasts from
			// DistanceBetweenPots to 499 ms.
			int distance = Util.Rnd.Next(DistanceBetweenPots, 500);
			ucAmount bid = _bidsUi[Table.GetPositionFromRank(p.Rank)];
			Point source = _playersUi[Table.GetPositionFromRank(p.Rank)].GetCardCoordinate(1);
			double targetX = bid.OriginalPosition.X;
			double targetY = bid.OriginalPosition.Y;
			double angle = Math.Atan2(targetY - source.Y, targetX - source.X);
			// Card size depends on seat rank: ranks 0 to 2 give 21, ranks 5 to 7 give 23, and
			// others give 22. Height keeps a 50:70 ratio, so 22 wide gives 30.8 high.
			double width = 22 + (p.Rank == 0 || p.Rank == 1 || p.Rank == 2 ? -1 : (p.Rank == 5 || p.Rank == 6 || p.Rank == 7 ? 1 : 0));
			double height = width * 70 / 50;

			for (int i = 0; i < Table.NbCards; i++)
			{
				Image cardBack = new Image
				{
					Source = CardExt.ImageBack,
					Width = width,
					Height = height
				};

				// Hidden folded cards are still created, animated and tracked, just not displayed.
				if (SettingsUser.Current.HideFoldedCards == true)
				{
					cardBack.Visibility = Visibility.Collapsed;
				}

				RotateTransform rt = new RotateTransform(Util.Rnd.Next(-15, 15), cardBack.Width / 2, cardBack.Height / 2);
				// This replaces the random angle passed to the constructor. The card points along
				// the seat-to-bid direction, in degrees plus 90, with a jitter from -15 to 14.
				rt.Angle = 90 + angle * 180 / Math.PI + Util.Rnd.Next(-15, 15);

				cardBack.RenderTransform = rt;
				cardBack.RenderTransform = rt;

				canvasTable.Children.Add(cardBack);

				// Folded card images are kept in _foldedCardOnTable alongside their place on the
				// canvas.
				_foldedCardOnTable.Add(cardBack);

				Canvas.SetLeft(cardBack, source.X);
				Canvas.SetTop(cardBack, source.Y);
				Panel.SetZIndex(cardBack, 1);
				// Each card lands near the bid spot, offset by 30 and 33 with a jitter from -4 to
				// 3, so the cards don't stack exactly.
				AnimationUtil.MoveTo(cardBack, new Point
				{
					X = targetX + 30 + Util.Rnd.Next(-4, 4),
					Y = targetY + 33 + Util.Rnd.Next(-4, 4)
				}, TimeSpan.FromMilliseconds(distance), false);
			}
		}

		private void AnimationDealerButton(int position)
		{
			// position is a player rank. It is mapped to a seat slot, and the button moves to that
			// slot's placeholder coordinates over 500 ms.
			var dealer = _dealerUi[Table.GetPositionFromRank(position)];
			
			int animationDuration = 500;
			AnimationUtil.MoveTo(imgDealer, new Point() { X = Canvas.GetLeft(dealer), Y = Canvas.GetTop(dealer) }, TimeSpan.FromMilliseconds(animationDuration), false);
		}

		private void AnimationRock(int position)
		{
			// Works like the dealer button, using the rock placeholder for the seat.
			var rock = _rockUi[Table.GetPositionFromRank(position)];

			int animationDuration = 500;
			AnimationUtil.MoveTo(imgRock, new Point() { X = Canvas.GetLeft(rock), Y = Canvas.GetTop(rock) }, TimeSpan.FromMilliseconds(animationDuration), false);
		}

		private void AnimateElementPosition(FrameworkElement element, Point destination)
		{
			int animationDuration = 500;
			AnimationUtil.MoveTo(element, destination, TimeSpan.FromMilliseconds(animationDuration), false);
		}

		private void GameStatusChange(ServerMsg msg, Player me)
		{
			// The board is redrawn from Table.Info.PublicCards rather than msg.Cards. A three-card
			// flop is staggered at 100 ms per card, and any other count is set at once.
			if (msg.Cards != null && msg.Cards.Count > 0)
			{
				AnimDealer.AnimateShort();
				List<Card> cards = new List<Card>(3);
				if (Table.Info.PublicCards.Count == 3)
				{
					Util.ForEachWithDelay(Table.Info.PublicCards, async card =>
					{
						cards.Add(card);
						publicCards.SetCards(cards, null, null);
					}, 100);
				}
				else
				{
					publicCards.SetCards(Table.Info.PublicCards, null, null);
				}
			}

			UpdateDrawGameStatus(Table.Info);

			switch (Table.Info.Status)
			{
				// A new wait clears the board and folded cards. If the local player is seated, the
				// hand is also reported to the replayer and any triple-draw selection is
				// deselected.
				case GameStatus.WaitingPlayers:
					publicCards.SetCards(null, null, null);
					RemoveFoldedCards();
					if (me != null)
					{
						ucReplayer.HandCompleted(Table.Info.HandNumber);
						var myPlayerUi = _playersUi[Table.GetPositionFromRank(me.Rank)];
						myPlayerUi.DeselectTripleDrawCards();
					}
					break;
				case GameStatus.Flop:
				case GameStatus.Turn:
				case GameStatus.River:
					RemoveFoldedCards();
					if (SettingsUser.Current.PlayCardsSound)
					{
						// Card sounds play for the newly dealt cards in msg.Cards, not for the
						// whole board.
						foreach (Card card in msg.Cards)
						{
							SoundPlay.Play(card, this);
						}
					}
					break;

				case GameStatus.Showdown:
					RemoveFoldedCards();
					// The draws-remaining badge is hidden once the hand reaches showdown.
					borderDrawsRemaining.Visibility = Visibility.Collapsed;
					break;
			}
		}
	}
}
