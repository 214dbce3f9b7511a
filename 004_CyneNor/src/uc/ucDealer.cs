/*
 * Builds the dealer log for a table. Each server message becomes one horizontal row with an icon
 * or coloured arrow, a localized line of coloured text and optional card images. Some moves also
 * play a sound. Message types with no visible meaning return early and add no row. Rows run on the
 * control's dispatcher, only the newest 250 are kept, and the view follows new rows only if it was
 * already at the bottom.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

using CyneNorServer;

namespace CyneNor.uc
{
    public partial class ucDealer : UserControl
    {
        #region Images

        /// <summary>
        /// Icons are read once, when the type is first used, from application-level resources. A
        /// missing key or a resource of another type gives null, and rows using that icon are then
        /// drawn without one.
        /// </summary>
        private static readonly DrawingImage ImageEnter = Application.Current.Resources["imgEnter"] as DrawingImage;
        private static readonly DrawingImage ImageLeave = Application.Current.Resources["imgLeave"] as DrawingImage;
        private static readonly DrawingImage ImageWait = Application.Current.Resources["imgTime"] as DrawingImage;

        private static readonly DrawingImage ImageChip = Application.Current.Resources["imgChips"] as DrawingImage;
        private static readonly DrawingImage ImageBlind = Application.Current.Resources["imgChip"] as DrawingImage;
        private static readonly DrawingImage ImageCard = Application.Current.Resources["imgCards"] as DrawingImage;
        private static readonly DrawingImage ImageDealer = Application.Current.Resources["imgDealer"] as DrawingImage;
        private static readonly DrawingImage ImageStripDealer = Application.Current.Resources["imgStripDealer"] as DrawingImage;
        private static readonly DrawingImage ImageReturnBack = Application.Current.Resources["imgReload"] as DrawingImage;

        private static readonly DrawingImage ImageWinner = Application.Current.Resources["imgMoney"] as DrawingImage;
        private static readonly DrawingImage ImageSplitWinner = Application.Current.Resources["imgPrize"] as DrawingImage;
        private static readonly DrawingImage ImageAlert = Application.Current.Resources["imgWarning"] as DrawingImage;
        private static readonly DrawingImage ImageTournamenetEndResult = Application.Current.Resources["imgTournament"] as DrawingImage;

        private static readonly DrawingImage ImageRunItTwice = Application.Current.Resources["imgTwo"] as DrawingImage;

        #endregion

        /// <summary>
        /// Upper bound on rows kept in dealerPanel. The oldest rows are removed first.
        /// </summary>
        private const int MaxKeep = 250;
        /// <summary>
        /// Pixel width and height of row icons, also passed as the size of action arrows.
        /// </summary>
        private const int ImageSize = 12;

        public ucDealer()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Must be set before messages arrive. Player lookup, variant, game status, own id and
        /// currencies are all read from it.
        /// </summary>
        public Table Context { private get; set; }

        /// <summary>
        /// Can be called from any thread. All work, including sounds and the early returns, happens
        /// inside the queued dispatcher callback, so this method returns before the row exists.
        /// </summary>
        public void OnTableMsg(ServerMsg msg)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                var sp = new StackPanel();
                sp.Orientation = System.Windows.Controls.Orientation.Horizontal;

                // Prefers player data carried by the message and falls back to a lookup on the
                // table by id.
                var player = msg.PlayerData ?? this.Context.FindPlayer(msg.IdPlayer);

                DrawingImage image = null;
                UIElement element = null;
                string text;
                string playerName = null;
                System.Windows.Controls.TextBlock textBlock;

                // playerName stays null when there is no player and the id is 0. String.Format
                // then inserts an empty string in its place.
                if (player != null)
                {
                    playerName = player.Name;
                }
                else if (msg.IdPlayer != 0)
                {
                    playerName = "Player #" + msg.IdPlayer;
                }

                // Default text colour. Dealer changes use magenta and hand starts use yellow.
                Color color = System.Windows.Media.Colors.Silver;
                switch (msg.Type)
                {
                    #region Tournament

                    case ServerMsgType.CommunityCardsOptionRunItTwice:
                        image = ImageRunItTwice;
                        text = Dic.Get("OptionRunItTwice");
                        break;

                    // Dealt hole cards are logged only for the OMAHAHIGHLOW variant outside
                    // showdown, and only when the cards are the user's own or at least one is face
                    // up. Every other case returns without a row.
                    case ServerMsgType.CardsReceived:
                        if (this.Context.Variant == VariantType.OMAHAHIGHLOW && this.Context.Info.Status != GameStatus.Showdown)
                        {
                            if (msg.Cards != null && (msg.IdPlayer == this.Context.MyId || msg.Cards.Any(c => !c.IsHidden)))
                            {
                                // The user's own cards use the plain "received" text; another
                                // player's cards include their name.
                                text = msg.IdPlayer == this.Context.MyId ? Dic.Get("DealerReceive") : String.Format(Dic.Get("DealerReceiveByPlayer"), playerName);
                                image = ImageCard;
                            }
                            else
                            {
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                        break;

                    case ServerMsgType.TournamentEndResult:

                        // Value2 is formatted as the finishing amount in the table's Currency, and
                        // 0 selects the no-prize text. Value is the finishing place, passed to
                        // Formatting.Order and lowercased.
                        var stackOnFinish = msg.Value2 == 0 ? Dic.Get("DealerFinishNoPrize") : String.Format("[{0}]", Formatting.FormatNumberWithUnit(msg.Value2, this.Context.Currency, FormatingMode.Auto));
                        text = String.Format(Dic.Get("DealerFinish_2"), playerName, Formatting.Order((int)msg.Value).ToLower(), stackOnFinish);
                        image = ImageTournamenetEndResult;
                        break;

                    #endregion

                    #region State changes

                    case ServerMsgType.PlayerLeftTable:
                        text = String.Format(Dic.Get("DealerLeft"), playerName);
                        image = ImageLeave;
                        break;

                    case ServerMsgType.PlayerArrivedToTable:
                        // Value is the seat index; adding 1 shows it one-based, so index 0 is seat
                        // 1.
                        text = String.Format(Dic.Get("DealerTakeSeat"), playerName, msg.Value + 1);
                        image = ImageEnter;
                        break;

                    case ServerMsgType.PlayerChangedState:
                        // Only Waiting and Disconnected get a row; any other status returns
                        // without one.
                        switch ((PlayerStatus)msg.Value)
                        {
                            case PlayerStatus.Waiting:
                                text = String.Format(Dic.Get("DealerSitOut"), playerName);
                                image = ImageWait;
                                break;

                            case PlayerStatus.Disconnected:
                                text = String.Format(Dic.Get("DealerConnectionError"), playerName);
                                image = ImageAlert;
                                break;

                            default:
                                return;
                        }
                        break;

                    #endregion

                    #region Buy

                    case ServerMsgType.PlayerBuyChips:
                        text = String.Format(Dic.Get("DealerBuyChips"), playerName);
                        // Amounts from here on use CurrencyPlay, not the Currency used for
                        // tournament results.
                        text += String.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, this.Context.CurrencyPlay, FormatingMode.Auto));
                        // Value2 marks the purchase kind: 1 appends the rebuy word, 2 the add-on
                        // word, and anything else leaves the plain buy text.
                        if (msg.Value2 == 1) text += " " + Dic.Get("GlobalRebuy");
                        else if (msg.Value2 == 2) text += " " + Dic.Get("GlobalAddon");
                        image = ImageChip;
                        break;

                    case ServerMsgType.PlayerBetSmallBlind:
                        text = String.Format(Dic.Get("DealerBidSmallBlind"), playerName);
                        text += String.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, this.Context.CurrencyPlay, FormatingMode.Auto));
                        image = ImageBlind;
                        // The chip sound is shared by both blinds and the ante.
                        SoundPlay.Play(SoundName.Chip, this);
                        break;

                    case ServerMsgType.PlayerBetBigBlind:
                        text = String.Format(Dic.Get("DealerBidBigBlind"), playerName);
                        text += String.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, this.Context.CurrencyPlay, FormatingMode.Auto));
                        image = ImageBlind;
                        SoundPlay.Play(SoundName.Chip, this);
                        break;

                    case ServerMsgType.PlayerAnte:
                        text = String.Format(Dic.Get("DealerBidAnte"), playerName);
                        text += String.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, this.Context.CurrencyPlay, FormatingMode.Auto));
                        image = ImageBlind;
                        SoundPlay.Play(SoundName.Chip, this);
                        break;

                    #endregion

                    #region Actions

                    case ServerMsgType.PlayerFold:
                        text = String.Format(Dic.Get("DealerFold"), playerName);
                        // A "timeout" text marks a fold the server made on the player's behalf.
                        // Check below uses the same rule.
                        if (msg.Text == "timeout") text += " (" + Dic.Get("DealerTimeout") + ")";
                        // The arrow angle encodes the action: 180 for fold, 90 for check and call,
                        // 45 for bet and raise, 0 for all-in. Each has its own colour and sound.
                        element = new Arrow(ImageSize, 180, ResourceManager.ColorFold);
                        SoundPlay.Play(SoundName.Fold, this);
                        break;

                    case ServerMsgType.PlayerCheck:
                        text = String.Format(Dic.Get("DealerCheck"), playerName);
                        if (msg.Text == "timeout") text += " (" + Dic.Get("DealerTimeout") + ")";
                        element = new Arrow(ImageSize, 90, ResourceManager.ColorCheck);
                        SoundPlay.Play(SoundName.Check, this);
                        break;

                    case ServerMsgType.PlayerBet:
                        text = String.Format(Dic.Get("DealerBet"), playerName);
                        text += String.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, this.Context.CurrencyPlay, FormatingMode.Auto));
                        element = new Arrow(ImageSize, 45, ResourceManager.ColorBet);
                        SoundPlay.Play(SoundName.Bet, this);
                        break;

                    case ServerMsgType.PlayerCall:
                        // A call shows no amount, unlike bet, raise and all-in.
                        text = String.Format(Dic.Get("DealerCall"), playerName);
                        element = new Arrow(ImageSize, 90, ResourceManager.ColorCall);
                        SoundPlay.Play(SoundName.Call, this);
                        break;

                    case ServerMsgType.PlayerRaise:
                        text = String.Format(Dic.Get("DealerRaise"), playerName);
                        text += String.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, this.Context.CurrencyPlay, FormatingMode.Auto));
                        element = new Arrow(ImageSize, 45, ResourceManager.ColorRaise);
                        SoundPlay.Play(SoundName.Raise, this);
                        break;

                    case ServerMsgType.PlayerAllIn:
                        text = String.Format(Dic.Get("DealerAllIn"), playerName);
                        text += String.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, this.Context.CurrencyPlay, FormatingMode.Auto));
                        element = new Arrow(ImageSize, 0, ResourceManager.ColorAllIn);
                        SoundPlay.Play(SoundName.AllIn, this);
                        break;

                    #endregion Actions

                    #region Game progress

                    case ServerMsgType.PlayerIsDealer:
                        color = System.Windows.Media.Colors.Magenta;
                        text = String.Format("{0} {1}", playerName, Dic.Get("DealerStripped"));
                        image = ImageStripDealer;
                        break;

                    case ServerMsgType.DealerReplaced:
                        color = System.Windows.Media.Colors.Magenta;
                        text = String.Format("{0} {1}", playerName, Dic.Get("DealerReplaced"));
                        image = ImageStripDealer;
                        break;

                    case ServerMsgType.HandStart:
                        // Value is put into the localized hand-start text.
                        text = String.Format(Dic.Get("DealerHandStart"), msg.Value);
                        image = ImageCard;
                        color = System.Windows.Media.Colors.Yellow;
                        break;

                    case ServerMsgType.CommunityCardsDealed:
                        // Value holds the street just dealt. A break inside these ifs leaves the
                        // switch, and an unlisted status falls through to the return below.
                        var status = (GameStatus)msg.Value;

                        if (status == GameStatus.Flop)
                        {
                            // In the OMAHAHIGHLOW variant the Flop, Turn and River statuses are
                            // labelled fourth, fifth and seventh street. Sixth street has its own
                            // status below.
                            text = Dic.Get(this.Context.Variant == VariantType.OMAHAHIGHLOW ? "DealerFouthStreet" : "DealerFlop");
                            image = ImageCard;
                            break;
                        }

                        if (status == GameStatus.Turn)
                        {
                            text = Dic.Get(this.Context.Variant == VariantType.OMAHAHIGHLOW ? "DealerFifthStreet" : "DealerTurn");
                            image = ImageCard;
                            break;
                        }

                        if (status == GameStatus.River)
                        {
                            text = Dic.Get(this.Context.Variant == VariantType.OMAHAHIGHLOW ? "DealerSeventhStreet" : "DealerRiver");
                            image = ImageCard;
                            break;
                        }

                        if (status == GameStatus.Sixth)
                        {
                            text = Dic.Get("DealerSixthStreet");
                            image = ImageCard;
                            break;
                        }

                        return;

                    case ServerMsgType.PlayerWonEveryoneFolded:
                        text = String.Format(Dic.Get("DealerWon"), playerName);
                        text += String.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, this.Context.CurrencyPlay, FormatingMode.Auto));
                        // Same text and amount as PlayerWon, with the everyone-folded reason added
                        // in parentheses.
                        text += String.Format(" ({0})", Dic.Get("DealerWonEveryoneFolded"));
                        image = ImageWinner;
                        break;

                    case ServerMsgType.PlayerWon:
                        text = String.Format(Dic.Get("DealerWon"), playerName);
                        text += String.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, this.Context.CurrencyPlay, FormatingMode.Auto));
                        image = ImageWinner;
                        break;

                    case ServerMsgType.PlayerWonSplitPot:
                        text = String.Format(Dic.Get("DealerWon"), playerName);
                        // The trailing space in this format separates the amount from the
                        // split-pot text that follows.
                        text += String.Format(" [{0}] ", Formatting.FormatNumberWithUnit(msg.Value, this.Context.CurrencyPlay, FormatingMode.Auto));
                        text += Dic.Get("DealerWonSplitPot");
                        image = ImageSplitWinner;
                        break;

                    case ServerMsgType.PlayerShowCard:
                        text = String.Format(Dic.Get("DealerShowCard"), playerName);
                        image = ImageCard;
                        break;

                    case ServerMsgType.PlayerReceiveCard:
                        text = String.Format(Dic.Get("DealerReceive"), playerName);
                        image = ImageCard;
                        break;

                    case ServerMsgType.DealerLeftTable:
                        text = String.Format(Dic.Get("DealerDealer"), playerName);
                        image = ImageDealer;
                        break;

                    case ServerMsgType.PlayerReturnMoney:
                        // This template takes the name and the formatted amount together instead
                        // of appending the amount in brackets.
                        text = String.Format(Dic.Get("DealerReturnMoney_2"), playerName, Formatting.FormatNumberWithUnit(msg.Value, this.Context.CurrencyPlay, FormatingMode.Auto));
                        image = ImageReturnBack;
                        break;

                    case ServerMsgType.PlayerMuckShowCard:
                        // Row with empty text. The block after the switch adds the cards and the
                        // labelled board.
                        image = ImageRunItTwice;
                        text = String.Empty;
                        break;

                    #endregion

                    // These message types are handled elsewhere or have nothing to log, so no row
                    // is added.
                    case ServerMsgType.ChangeTableSettings:
                    case ServerMsgType.PlayerInfo:
                    case ServerMsgType.PlayerBalance:
                    case ServerMsgType.Chat:
                    case ServerMsgType.LogMessage:
                    case ServerMsgType.RabbitCards:
                    case ServerMsgType.TableConfigChanges:
                    case ServerMsgType.TableBalance:
                    case ServerMsgType.TableInfoChanges:
                    case ServerMsgType.JackpotWinners:
                    case ServerMsgType.DealerMsgReceived:
                    case ServerMsgType.DealerMsgSend:
                    case ServerMsgType.DealerMsgBadToken:
                    case ServerMsgType.DealerMsgEmpty:
                    case ServerMsgType.DealerMsgWrongBet:
                    case ServerMsgType.DealerMsgTimeout:
                    case ServerMsgType.DealerStart:
                    case ServerMsgType.DealerMsgIllegalMove:
                    case ServerMsgType.TableMaxSeatSizeIncreased:
                    case ServerMsgType.TableCashedOutPlayer:
                    case ServerMsgType.LobbyPlayersRank:
                        return;

                    default:
                        return;
                }

                // An icon takes precedence. The arrow is added only when no icon was chosen, so a
                // row never shows both.
                if (image != null)
                {
                    var img = new Image();
                    RenderOptions.SetBitmapScalingMode(img, BitmapScalingMode.HighQuality);
                    img.Width = ImageSize;
                    img.Height = ImageSize;
                    sp.Children.Add(img);
                    img.Source = image;
                }
                else if (element != null)
                {
                    sp.Children.Add(element);
                }

                textBlock = new System.Windows.Controls.TextBlock();
                textBlock.Margin = new System.Windows.Thickness(5, 1, 5, 0);
                textBlock.Foreground = new SolidColorBrush(color);

                sp.Children.Add(textBlock);

                textBlock.Text = text;

                // Cards attached to any message are drawn after the text, in the order they
                // arrive.
                if (msg.Cards != null)
                {
                    AddCards(sp, msg.Cards);
                }

                if (msg.Type == ServerMsgType.PlayerMuckShowCard)
                {
                    textBlock = new System.Windows.Controls.TextBlock();
                    textBlock.Margin = new System.Windows.Thickness(5, 1, 5, 0);
                    textBlock.Foreground = new SolidColorBrush(color);
                    sp.Children.Add(textBlock);

                    // Labels the board: a non-empty R2T2 list is shown as "2:", otherwise R2T1 is
                    // shown as "1:".
                    if (msg.CommunityCardsR2T2 != null && msg.CommunityCardsR2T2.Count > 0)
                    {
                        textBlock.Text = "2: ";
                        AddCards(sp, msg.CommunityCardsR2T2);
                    }
                    else
                    {
                        textBlock.Text = "1: ";
                        AddCards(sp, msg.CommunityCardsR2T1);
                    }
                }

                this.dealerPanel.Children.Add(sp);

                // Trims from the front. With 251 rows, RemoveRange(0, 1) drops only the oldest.
                if (this.dealerPanel.Children.Count > MaxKeep)
                {
                    this.dealerPanel.Children.RemoveRange(0, this.dealerPanel.Children.Count - MaxKeep);
                }

                // Both values come from the last layout pass, before the new row is measured. A
                // user at the bottom is kept following new rows, and one who scrolled up keeps
                // their position.
                if (this.scroller.VerticalOffset == this.scroller.ScrollableHeight)
                {
                    this.scroller.ScrollToEnd();
                }
            }));
        }

        /// <summary>
        /// Appends one cropped card image per card, each with a 1-pixel left gap, to the end of the
        /// row.
        /// </summary>
        private void AddCards(StackPanel container, System.Collections.Generic.IEnumerable<Card> cards)
        {
            foreach (var c in cards)
            {
                var imgCopy = new Image();
                imgCopy.Source = c.GetImageCropped();
                imgCopy.Margin = new System.Windows.Thickness(1, 0, 0, 0);
                container.Children.Add(imgCopy);
            }
        }
    }
}
