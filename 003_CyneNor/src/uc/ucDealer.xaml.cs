/*
 * Turns table messages into a scrolling dealer log, one horizontal row per message. Each ServerMsg
 * is handled on the UI thread: it picks an icon or arrow, a text color and a localized text, then
 * appends any cards and adds the row to dealerPanel. Player names, the game variant, currencies
 * and the local player's id are all read from Context, so Context must be set before messages
 * arrive. Message types and sub-cases without a row return early and add nothing. Rows above
 * MaxKeep are dropped from the top, and the view follows new rows only while it is scrolled to the
 * bottom.
 */
using CyneNor.Server;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace CyneNor.uc
{
    public partial class ucDealer : UserControl
    {
        #region Private fields
        /// <summary>
        /// Icons are shared by all instances and looked up once, when the type is first used; `as`
        /// yields null for a missing or non-DrawingImage resource, and a null icon leaves di null,
        /// so such rows start with no icon at all.
        /// </summary>
        private static readonly DrawingImage ImageEnter = Application.Current.Resources["imgEnter"] as DrawingImage;
        private static readonly DrawingImage ImageLeave = Application.Current.Resources["imgLeave"] as DrawingImage;
        private static readonly DrawingImage ImageWait = Application.Current.Resources["imgTime"] as DrawingImage;
        private static readonly DrawingImage ImageChip = Application.Current.Resources["imgChips"] as DrawingImage;
        private static readonly DrawingImage ImageBlind = Application.Current.Resources["imgChip"] as DrawingImage;
        private static readonly DrawingImage ImageCard = Application.Current.Resources["imgCards"] as DrawingImage;
        private static readonly DrawingImage ImageDealer = Application.Current.Resources["imgDealer"] as DrawingImage;
        private static readonly DrawingImage ImageStripDealer = Application.Current.Resources["imgStripDealer"] as DrawingImage;
        private static readonly DrawingImage ImageRabbit = Application.Current.Resources["imgRabbit"] as DrawingImage;
        private static readonly DrawingImage ImageReturnBack = Application.Current.Resources["imgReload"] as DrawingImage;
        private static readonly DrawingImage ImageWinner = Application.Current.Resources["imgMoney"] as DrawingImage;
        private static readonly DrawingImage ImageSplitWinner = Application.Current.Resources["imgPrize"] as DrawingImage;
        private static readonly DrawingImage ImageAlert = Application.Current.Resources["imgWarning"] as DrawingImage;
        private static readonly DrawingImage ImageTournamenetEndResult = Application.Current.Resources["imgTournament"] as DrawingImage;
        private static readonly DrawingImage ImageRunItTwice = Application.Current.Resources["imgTwo"] as DrawingImage;

        #region Consts
        /// <summary>
        /// Upper bound on rows kept in dealerPanel; adding the 251st row removes the oldest one.
        /// </summary>
        private const int MaxKeep = 250;
        /// <summary>
        /// Pixel width and height used for both icon images and action arrows.
        /// </summary>
        private const int ImageSize = 12;
        #endregion
        #endregion

        #region Constructor
        public ucDealer()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Only the setter is public; the getter is read inside the dispatched callback, so the
        /// value in place when the callback runs is used, not the one set when OnTableMsg was
        /// called.
        /// </summary>
        public Table Context
        {
            private get;
            set;
        }
        #endregion

        #region public methods
        /// <summary>
        /// May be called from any thread: BeginInvoke queues the work on the control's dispatcher
        /// and returns at once, so rows appear in the order the dispatcher runs the queued calls.
        /// </summary>
        public void OnTableMsg(ServerMsg msg)
        {
            Dispatcher.BeginInvoke(() =>
                {
                    StackPanel panelLineText = new StackPanel();
                    panelLineText.Orientation = Orientation.Horizontal;

                    // Player data carried in the message wins over a lookup by id in the table
                    // context.
                    Player player = msg.PlayerData ?? Context.FindPlayer(msg.IdPlayer);
                    string playerName = null;

                    DrawingImage di = null;
                    UIElement el = null;

                    string text = string.Empty;

                    // Name resolution: a known player gives its name; an unknown nonzero id gives
                    // a numbered fallback name and logs an error; id 0 leaves playerName null,
                    // which String.Format renders as an empty string.
                    if (player != null)
                    {
                        playerName = player.Name;
                    }
                    else if (msg.IdPlayer != 0)
                    {
                        playerName = "Player #" + msg.IdPlayer;

                        var tableInfo = Context.Info;
                        HandLogger.LogError($"Missing player '{msg.PlayerData?.Name ?? "???"}' #{msg.IdPlayer}",
                            tableInfo
                        );
                    }

                    // Default color for every case that does not set its own; only hand start,
                    // rabbit hunting and tip responses change it.
                    var textColor = Colors.Silver;

                    switch (msg.Type)
                    {
                        #region Hand start/end
                        case ServerMsgType.HandStart:
                            text = String.Format(Dic.Get("DealerHandStart"), msg.Value);
                            di = ImageCard;
                            textColor = Colors.Yellow;
                            break;
                        #endregion

                        #region Game status changed
                        case ServerMsgType.GameStatusChanged:
                            // Value carries the new GameStatus; only the four statuses below make
                            // a row, and for SevenStud the street texts replace the flop, turn and
                            // river texts.
                            var gameStatus = (GameStatus)msg.Value;

                            if (gameStatus == GameStatus.Flop)
                            {
                                text = Dic.Get(Context.Variant == VariantType2.SevenStud
                                    ? "DealerFouthStreet"
                                    : "DealerFlop");

                                di = ImageCard;
                                break;
                            }

                            if (gameStatus == GameStatus.Turn)
                            {
                                text = Dic.Get(Context.Variant == VariantType2.SevenStud
                                    ? "DealerFifthStreet"
                                    : "DealerTurn");

                                di = ImageCard;
                                break;
                            }

                            if (gameStatus == GameStatus.River)
                            {
                                text = Dic.Get(Context.Variant == VariantType2.SevenStud
                                    ? "DealerSeventhStreet"
                                    : "DealerRiver");

                                di = ImageCard;
                                break;
                            }

                            if (gameStatus == GameStatus.SeventhStreet)
                            {
                                text = Dic.Get("DealerSixthStreet");
                                di = ImageCard;
                                break;
                            }

                            // Every other status change, including waiting for players, leaves the
                            // log unchanged.
                            return;
                        #endregion

                        #region Player won
                        // In the three win cases Value is the amount won, formatted in the table's
                        // play currency and shown in brackets after the localized text.
                        case ServerMsgType.WinnerByFold:
                            text = String.Format(Dic.Get("DealerWon"), playerName);
                            text += string.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, Context.CurrencyPlay));
                            text += string.Format(" ({0})", Dic.Get("DealerWonEveryoneFolded"));
                            di = ImageWinner;
                            break;

                        case ServerMsgType.WinnerByStrongestHand:
                            text = String.Format(Dic.Get("DealerWon"), playerName);
                            text += string.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, Context.CurrencyPlay));
                            di = ImageWinner;
                            break;

                        case ServerMsgType.WinnerSplit:
                            text = String.Format(Dic.Get("DealerWon"), playerName);
                            text += string.Format(" [{0}] ", Formatting.FormatNumberWithUnit(msg.Value, Context.CurrencyPlay));
                            text += Dic.Get("DealerWonSplitPot");
                            di = ImageSplitWinner;
                            break;
                        #endregion

                        #region Player show card
                        case ServerMsgType.RevealCard:
                            text = String.Format(Dic.Get("DealerShowCard"), playerName);
                            di = ImageCard;
                            break;
                        #endregion

                        #region Player took seat
                        case ServerMsgType.PlayerTakeSeat:
                            // The seat index is shown one-based: Value 0 is written as seat 1.
                            text = string.Format(Dic.Get("DealerTakeSeat"), playerName, msg.Value + 1);
                            di = ImageEnter;
                            break;
                        #endregion

                        #region Hand dealer
                        case ServerMsgType.Dealer:
                            text = string.Format(Dic.Get("DealerDealer"), playerName);
                            di = ImageDealer;
                            break;
                        #endregion

                        #region Player left
                        case ServerMsgType.PlayerLeave:
                            text = string.Format(Dic.Get("DealerLeft"), playerName);
                            di = ImageLeave;
                            break;
                        #endregion

                        #region Send card
                        case ServerMsgType.SendCardHidden:
                            // A hidden-card deal is logged only in SevenStud, once the table is
                            // past PreFlop, and only when the message carries cards.
                            if (Context.Variant == VariantType2.SevenStud
                                && Context.Info.Status != GameStatus.PreFlop
                                && msg.Cards != null)
                            {
                                // Cards sent to the local player are always shown; for another
                                // player the row appears only if at least one card is face up, so
                                // an all-hidden deal to an opponent makes no row.
                                bool showCards = msg.IdPlayer == Context.MyId || msg.Cards.Any(c => !c.IsHidden);
                                if (showCards)
                                {
                                    // The local player's own receipt uses a text without a name;
                                    // for others the player's name fills the template.
                                    text = msg.IdPlayer == Context.MyId
                                        ? Dic.Get("DealerReceive")
                                        : string.Format(Dic.Get("DealerReceiveByPlayer"), playerName);

                                    di = ImageCard;
                                    break;
                                }
                            }

                            // Reached by every hidden-card deal that failed the checks above, so
                            // nothing is logged.
                            return;
                        #endregion

                        #region Player status
                        case ServerMsgType.PlayerStatus:
                            // Value carries the PlayerStatus; only sitting out and disconnecting
                            // make a row, every other status returns without one.
                            var playerStatus = (PlayerStatus)msg.Value;

                            switch (playerStatus)
                            {
                                case PlayerStatus.Sitout:
                                    text = string.Format(Dic.Get("DealerSitOut"), playerName);
                                    di = ImageWait;
                                    break;

                                case PlayerStatus.Disconnected:
                                    text = string.Format(Dic.Get("DealerConnectionError"), playerName);
                                    di = ImageAlert;
                                    break;

                                default:
                                    return;
                            }
                            break;
                        #endregion

                        #region Player bought chips
                        case ServerMsgType.PlayerBuyChips:
                            text = string.Format(Dic.Get("DealerBuyChips"), playerName);
                            text += string.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, Context.CurrencyPlay));
                            // Value2 tells how the chips were bought; any value other than 1 or 2
                            // adds no suffix to the text.
                            if (msg.Value2 == 1) // rebuy was done
                            {
                                text += " " + Dic.Get("GlobalRebuy");
                            }
                            else if (msg.Value2 == 2) // addon was done
                            {
                                text += " " + Dic.Get("GlobalAddon");
                            }
                            di = ImageChip;
                            break;
                        #endregion

                        #region Player put blind
                        case ServerMsgType.BidSmallBlind:
                            text = string.Format(Dic.Get("DealerBidSmallBlind"), playerName);
                            text += string.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, Context.CurrencyPlay));
                            di = ImageBlind;
                            break;

                        case ServerMsgType.BidBigBlind:
                            text = string.Format(Dic.Get("DealerBidBigBlind"), playerName);
                            text += string.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, Context.CurrencyPlay));
                            di = ImageBlind;
                            break;

                        case ServerMsgType.BidStraddle:
                            text = string.Format(Dic.Get("DealerBidStraddle"), playerName);
                            text += string.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, Context.CurrencyPlay));
                            di = ImageBlind;
                            break;

                        // A rock bid uses the big-blind text and the blind icon, with Value as the
                        // amount.
                        case ServerMsgType.BidRock:
                            text = string.Format(Dic.Get("DealerBidBigBlind"), playerName);
                            text += string.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, Context.CurrencyPlay));
                            di = ImageBlind;
                            break;

                        case ServerMsgType.BidAnte:
                            text = string.Format(Dic.Get("DealerBidAnte"), playerName);
                            text += string.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, Context.CurrencyPlay));
                            di = ImageBlind;
                            break;
                        #endregion

                        #region Player fold, bet, call and raise
                        case ServerMsgType.Fold:
                            text = string.Format(Dic.Get("DealerFold"), playerName);
                            // A fold carrying the text "timeout" gets a timeout suffix; the same
                            // check is made for a check below.
                            if (msg.Text == "timeout")
                            {
                                text += " (" + Dic.Get("DealerTimeout") + ")";
                            }

                            // Betting actions show a colored Arrow instead of an icon and play a
                            // sound; the angle marks the action: fold 180, check and call 90, bet
                            // and raise 45, all-in 0.
                            el = new Arrow(ImageSize, 180, ResourceManager.ColorFold);
                            SoundPlay.Play(SoundName.Fold, this);
                            break;

                        case ServerMsgType.BidCheck:
                            text = string.Format(Dic.Get("DealerCheck"), playerName);
                            if (msg.Text == "timeout")
                            {
                                text += " (" + Dic.Get("DealerTimeout") + ")";
                            }

                            el = new Arrow(ImageSize, 90, ResourceManager.ColorCheck);
                            SoundPlay.Play(SoundName.Check, this);
                            break;

                        case ServerMsgType.BidBet:
                            text = string.Format(Dic.Get("DealerBet"), playerName);
                            text += string.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, Context.CurrencyPlay));
                            el = new Arrow(ImageSize, 45, ResourceManager.ColorBet);
                            SoundPlay.Play(SoundName.Bet, this);
                            break;

                        // Unlike bet, raise and all-in, a call shows no amount.
                        case ServerMsgType.BidCall:
                            text = string.Format(Dic.Get("DealerCall"), playerName);

                            el = new Arrow(ImageSize, 90, ResourceManager.ColorCall);
                            SoundPlay.Play(SoundName.Call, this);
                            break;

                        case ServerMsgType.BidRaise:
                            text = string.Format(Dic.Get("DealerRaise"), playerName);
                            text += string.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, Context.CurrencyPlay));

                            el = new Arrow(ImageSize, 45, ResourceManager.ColorRaise);
                            SoundPlay.Play(SoundName.Raise, this);
                            break;

                        case ServerMsgType.BidAllIn:
                            text = string.Format(Dic.Get("DealerAllIn"), playerName);
                            text += string.Format(" [{0}]", Formatting.FormatNumberWithUnit(msg.Value, Context.CurrencyPlay));

                            el = new Arrow(ImageSize, 0, ResourceManager.ColorAllIn);
                            SoundPlay.Play(SoundName.AllIn, this);
                            break;
                        #endregion

                        #region Other bidding messages
                        case ServerMsgType.ReplaceCardsPeriodOver:
                            // Value is the number of cards replaced: 0 means the player stood pat;
                            // 3, for example, gives the discard text followed by " 3 " and the
                            // localized word for cards.
                            if (msg.Value == 0)
                            {
                                text = string.Format(Dic.Get("DealerStandPat"), playerName);
                            }
                            else
                            {
                                text = string.Format(Dic.Get("DealerDiscarded"), playerName);
                                text += string.Format(" {0} {1}", msg.Value, Dic.Get("OptionCards"));
                            }
                            di = ImageCard;
                            break;
                        #endregion

                        #region Game finish results
                        case ServerMsgType.TournamentEndResult:
                            // Value2 is the prize in the tournament currency, not the play
                            // currency; 0 selects the no-prize text instead of a bracketed amount.
                            var position = msg.Value2 == 0
                                ? Dic.Get("DealerFinishNoPrize")
                                : "[" + Formatting.FormatNumberWithUnit(msg.Value2, Context.Currency) + "]";

                            // Value is the finishing place, passed through Formatting.Order and
                            // lowercased before it fills the template with the name and prize.
                            text = string.Format(Dic.Get("DealerFinish_2"), playerName, Formatting.Order((int)msg.Value).ToLower(), position);
                            di = ImageTournamenetEndResult;
                            break;
                        #endregion

                        #region Player hasn't enough chips
                        case ServerMsgType.ReturnBackMoney:
                            // Value is the amount handed back, formatted in the play currency and
                            // passed as the second argument of the template.
                            text = String.Format(Dic.Get("DealerReturnMoney_2"), playerName, Formatting.FormatNumberWithUnit(msg.Value, Context.CurrencyPlay));
                            di = ImageReturnBack;
                            break;
                        #endregion

                        #region Rabbit hunting
                        case ServerMsgType.StartedRabbitHunting:
                            text = playerName + " " + Dic.Get("DealerRabbitHuntingRequested");
                            di = ImageRabbit;
                            textColor = Colors.White;
                            break;
                        #endregion

                        #region Tip message
                        case ServerMsgType.TipUpgradeResponse:
                            textColor = Colors.Magenta;
                            // Both tip responses take their amount from Value2, not Value, and are
                            // shown in magenta with the strip-dealer icon.
                            text = playerName + " " + Dic.Get("DealerStrippedFor") + " " + Formatting.FormatNumberWithUnit(msg.Value2, Context.CurrencyPlay);
                            di = ImageStripDealer;
                            break;

                        case ServerMsgType.TipChangeResponse:
                            textColor = Colors.Magenta;
                            text = playerName + " " + Dic.Get("DealerReplacedFor") + " " + Formatting.FormatNumberWithUnit(msg.Value2, Context.CurrencyPlay);
                            di = ImageStripDealer;
                            break;
                        #endregion

                        #region Bounty
                        case ServerMsgType.BountyRingCollect:
                            // Bounty messages take their amount from Value, placed after the name
                            // and the localized text.
                            text = playerName + " " + Dic.Get("DealerPaidTheBounty") + " " + Formatting.FormatNumberWithUnit(msg.Value, Context.CurrencyPlay);
                            di = ImageChip;
                            break;

                        case ServerMsgType.BountyRingAward:
                            text = playerName + " " + Dic.Get("DealerWonTheBounty") + " " + Formatting.FormatNumberWithUnit(msg.Value, Context.CurrencyPlay);
                            di = ImageWinner;
                            break;
                        #endregion

                        #region Run It Twice
                        case ServerMsgType.RunningTwice:
                            di = ImageRunItTwice;
                            text = Dic.Get("OptionRunItTwice");
                            break;
                        #endregion

                        #region Community cards (double board)
                        // The text stays empty here; the board cards and their run label are added
                        // after the main text further down.
                        case ServerMsgType.CommunityCards:
                            di = ImageRunItTwice;
                            text = string.Empty;
                            break;
                        #endregion

                        // not displayed
                        default:
                            // Any message type not handled above adds no row.
                            return;
                    }

                    // An icon takes precedence over an arrow; if neither is set the row begins
                    // directly with the text.
                    if (di != null)
                    {
                        Image img = new Image();
                        // High-quality scaling keeps the vector icons sharp when drawn at the
                        // small ImageSize.
                        RenderOptions.SetBitmapScalingMode(img, BitmapScalingMode.HighQuality);
                        img.Width = ImageSize;
                        img.Height = ImageSize;
                        panelLineText.Children.Add(img);

                        img.Source = di;
                    }
                    else if (el != null)
                    {
                        panelLineText.Children.Add(el);
                    }

                    // The text block is added to every row, even when text is empty, so cards
                    // always follow the same left margin.
                    TextBlock txt = new TextBlock();
                    txt.Margin = new Thickness(5, 1, 5, 0);
                    txt.Foreground = new SolidColorBrush(textColor);
                    panelLineText.Children.Add(txt);
                    txt.Text = text;

                    // Cards carried by any message type are appended after the text, not only for
                    // deal messages.
                    if (msg.Cards != null)
                    {
                        panelLineText.AddCards(msg.Cards);
                    }

                    // For community cards a second label marks which run the board belongs to: the
                    // second-run board when its list has cards, otherwise "1: " with the first-run
                    // board.
                    if (msg.Type == ServerMsgType.CommunityCards)
                    {
                        txt = new TextBlock();
                        txt.Margin = new Thickness(5, 1, 5, 0);
                        txt.Foreground = new SolidColorBrush(textColor);
                        panelLineText.Children.Add(txt);

                        if (msg.CommunityCardsR2T2 != null && msg.CommunityCardsR2T2.Count > 0)
                        {
                            txt.Text = "2: ";
                            panelLineText.AddCards(msg.CommunityCardsR2T2);
                        }
                        else
                        {
                            txt.Text = "1: ";
                            panelLineText.AddCards(msg.CommunityCardsR2T1);
                        }
                    }

                    // The row is added at the bottom, so the newest message is always the last
                    // child.
                    this.dealerPanel.Children.Add(panelLineText);

                    // Trimming keeps exactly MaxKeep rows: with 251 children, RemoveRange(0, 1)
                    // drops the single oldest row.
                    if (dealerPanel.Children.Count > MaxKeep)
                    {
                        dealerPanel.Children.RemoveRange(0, dealerPanel.Children.Count - (MaxKeep));
                    }

                    // Scrolls to the end only if the view is at the bottom when the row is added;
                    // a user who has scrolled up to read older rows is left where they are.
                    if (scroller.VerticalOffset == scroller.ScrollableHeight)
                    {
                        scroller.ScrollToEnd();
                    }
                });
        }
        #endregion
    }
}
