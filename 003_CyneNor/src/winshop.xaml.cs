/*
 * Runs a shop window where the player buys emotiken packages, emoticons, tickets and packages of
 * the real-money currency, all through request and response messages on the shared OBROZO.Current
 * connection. The constructor sends five requests, and Current_OnServerMsg fills the item lists as
 * the answers arrive, keeping a loading overlay up until three of them have come in. Each buy
 * button opens a confirmation popup whose DataContext holds the chosen item; the matching confirm
 * handler reads it back and sends the purchase. Purchase responses feed new balances into
 * UpdateBalances and SetBalanceWithAnimation, which animate the bound balance properties. Shop
 * settings from the server decide which of the four tabs are shown and which one opens first.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using WpfAnimatedGif;
using System.Collections.Generic;
using CyneNor.Server;
using CyneNor.Converters;
using System.Threading;
using System.Net.Http;

namespace CyneNor
{
    public partial class WinShop : Window
    {
        /// <summary>
        /// Registered so XAML can bind to them and Storyboards can animate them by name; the names
        /// must match the strings passed to SetBalanceWithAnimation.
        /// </summary>
        public static readonly DependencyProperty EmotikensBalanceProperty = DependencyProperty.Register("EmotikensBalance", typeof(long), typeof(WinShop));
        public static readonly DependencyProperty RingChipsBalanceProperty = DependencyProperty.Register("RingChipsBalance", typeof(long), typeof(WinShop));
        public static readonly DependencyProperty ShopCurrencyImageProperty = DependencyProperty.Register("ShopCurrencyImage", typeof(ImageSource), typeof(WinShop));

        /// <summary>
        /// Taken from the window resources so its Currency can be set to the local real-money
        /// currency before values are shown.
        /// </summary>
        private MoneyConverter _moneyConverter;
        /// <summary>
        /// The "as" cast leaves this null if the resource is missing or not a Storyboard.
        /// </summary>
        private Storyboard _blinkAnimation = Application.Current.Resources["BlinkAnimationLong"] as Storyboard;
        /// <summary>
        /// Counts the list responses (real-money packages, tickets, emotiken packages); once it
        /// exceeds 2 the loading overlay is hidden and the count restarts at 0.
        /// </summary>
        private int _responseWaiter;
        /// <summary>
        /// The quantity text of the last ticket whose buy popup was opened, blinked once that
        /// ticket's purchase is confirmed.
        /// </summary>
        private TextBlock _txtPurchaseQty;
        /// <summary>
        /// Last real-money balance given to UpdateBalances; the emotiken buy popup checks package
        /// costs against it.
        /// </summary>
        private long _playerRealMoneyBalance;
        /// <summary>
        /// Server values indexed by position: [0] picks the coin or diamond imagery, and [1] to [4]
        /// are 1 when the emotiken, emoticon, ticket and real-money package tabs are enabled; stays
        /// null until the settings response arrives.
        /// </summary>
        private List<long> _shopSettings;

        public long EmotikensBalance
        {
            get { return (long)GetValue(EmotikensBalanceProperty); }
            set { SetValue(EmotikensBalanceProperty, value); }
        }

        public long RingChipsBalance
        {
            get { return (long)GetValue(RingChipsBalanceProperty); }
            set { SetValue(RingChipsBalanceProperty, value); }
        }

        public ImageSource ShopCurrencyImage
        {
            get { return (ImageSource)GetValue(ShopCurrencyImageProperty); }
            set { SetValue(ShopCurrencyImageProperty, value); }
        }

        public WinShop()
        {
            InitializeComponent();
            Translate();

            // Shown at once and hidden by Current_OnServerMsg after the third list response.
            Loading.Visibility = Visibility.Visible;

            _moneyConverter = (MoneyConverter)this.Resources["MoneyConverter"];
            _moneyConverter.Currency = SettingsLocal.Current.RealMoney;

            this.DataContext = this;
            this.Loaded += UC_Loaded;

            // OBROZO.Current outlives this window, so both handlers are removed on Closed;
            // otherwise the shared connection would keep calling into a closed window.
            OBROZO.Current.OnServerMsg += Current_OnServerMsg;
            OBROZO.Current.OnCustomMessage += Current_OnCustomMessage;
            this.Closed += (s, e) =>
            {
                OBROZO.Current.OnServerMsg -= Current_OnServerMsg;
                OBROZO.Current.OnCustomMessage -= Current_OnCustomMessage;
            };

            // Seeds the displays from cached balances before any server answer; the emotiken count
            // only shows here if it is nonzero (see UpdateBalances).
            UpdateBalances(OBROZO.Current.GetMoneyBalance(Currency.Emotiken, AccountType.CashAvailable),
                OBROZO.Current.GetMoneyBalance(SettingsLocal.Current.RealMoney, AccountType.CashAvailable),
                SettingsLocal.Current.RealMoney);
            // The real-money package tab's balance shows the real-money cash balance, converted by
            // UpdateRingChipsBalance.
            UpdateRingChipsBalance(OBROZO.Current.GetMoneyBalance(SettingsLocal.Current.RealMoney, AccountType.CashAvailable));

            // Three of these answers raise _responseWaiter; shop settings and the emoticon list,
            // which comes back as a custom message, do not.
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.ShopSettings });
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.EmoticonsGetList });
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.EmotikensGetPackages, Currency = SettingsLocal.Current.RealMoney });
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.CurrencyGetPackages, Currency = Currency.Emotiken });
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.GetTickets, Value = (int)SettingsLocal.Current.RealMoney });
        }

        /// <summary>
        /// Fills button and label texts from the localized dictionary and the emotiken currency's
        /// display name.
        /// </summary>
        private void Translate()
        {
            txtEmotikenDisplayName.Text = CurrencyInfo.GetCurrencyInfo(Currency.Emotiken).Name + ":";
            txtEmotikenTabDisplayName.Text = Dic.Get("GlobalBuy") + " " + CurrencyInfo.GetCurrencyInfo(Currency.Emotiken).Name;
            txtAllEmoticons.Text = Dic.Get("GlobalAllEmoticons").ToUpper();
            txtMyEmoticons.Text = Dic.Get("GlobalMyEmoticons").ToUpper();
            btnConfirmBuyEmotikens.Content = Dic.Get("GlobalConfirm");
            btnConfirmBuyEmoticon.Content = Dic.Get("GlobalConfirm");
            btnCencelBuyEmotikens.Content = Dic.Get("GlobalCancel");
            btnCencelBuyEmoticon.Content = Dic.Get("GlobalCancel");
        }

        private void UC_Loaded(object sender, RoutedEventArgs e)
        {
            Util.SubscribeWindowToAutoLogoff(this);
            // The external link panel is shown only when the program's referral setting equals one
            // fixed value.
            Util.SetVisible(spExternalLinks, SettingsProgram.Referral == "dorrara");
        }

        /// <summary>
        /// Central dispatcher for server messages: fills lists, applies new balances and plays
        /// feedback for completed purchases.
        /// </summary>
        private void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
        {
            // Server events may arrive off the UI thread, so all control access is queued on the
            // window's Dispatcher.
            Dispatcher.BeginInvoke(() =>
            {
                switch (msg.Type)
                {
                    case ServerMsgType.ShopSettingsResponse:
                        // Stored before any radio button is checked below, because the Checked
                        // handlers read _shopSettings and would hide their grid while it is still
                        // null.
                        _shopSettings = msg.Values;
                        // Index 0 selects the imagery: 0 gives the diamond icons, any other value
                        // the coin icons. The list needs at least five values for the lookups
                        // below.
                        EmotikensCountToImageConverter.ShopCurrency = _shopSettings[0];

                        ShopCurrencyImage = _shopSettings[0] == 0 ? Util.LoadEmbededImage("/SharedTheme;component/Images/Shop/shop_icon_diamonds.png") : Util.LoadEmbededImage("/SharedTheme;component/Images/Shop/coin_ballance.png");
                        imgEmotikenTabDisplayImage.Source = _shopSettings[0] == 0 ? Application.Current.Resources["imgDiamond"] as ImageSource : Application.Current.Resources["imgCoins"] as ImageSource;

                        // Each tab's radio button is visible only when its flag is exactly 1.
                        Util.SetVisible(rbEmotikens, _shopSettings[1] == 1);
                        Util.SetVisible(rbEmoticons, _shopSettings[2] == 1);
                        Util.SetVisible(rbTickets, _shopSettings[3] == 1);
                        Util.SetVisible(rbRingChips, _shopSettings[4] == 1);

                        // Opens the first enabled tab in the order emotikens, emoticons, tickets,
                        // real-money packages; if none is enabled, no tab is checked and every
                        // grid stays hidden.
                        if (_shopSettings[1] == 1)
                        {
                            rbEmotikens.IsChecked = true;
                        }
                        else if (_shopSettings[2] == 1)
                        {
                            rbEmoticons.IsChecked = true;
                        }
                        else if (_shopSettings[3] == 1)
                        {
                            rbTickets.IsChecked = true;
                        }
                        else if (_shopSettings[4] == 1)
                        {
                            rbRingChips.IsChecked = true;
                        }
                        break;
                    case ServerMsgType.CurrencyPackagesResponse:
                        // SharedTheme winshop takes only packages with CurrencyToBuy of REAL MONEY for now
                        List<CyneNor.Model.CurrencyPackage> ringChipsPackages = msg.CurrencyPackages.FindAll(x => x.CurrencyToBuy == SettingsLocal.Current.RealMoney);
                        // Names are trimmed so padded server names display without extra spaces.
                        ringChipsPackages.ForEach(x => x.Name = x.Name.Trim());

                        ItemsControlBuyRingChips.ItemsSource = ringChipsPackages;
                        // With no matching packages both the balance panel and the tab are hidden.
                        if (ringChipsPackages.Count == 0)
                        {
                            spRingChipsBalance.Visibility = Visibility.Collapsed;
                            rbRingChips.Visibility = Visibility.Collapsed;
                        }

                        // Counts toward the three responses that end the loading state.
                        _responseWaiter++;
                        break;
                    case ServerMsgType.GetTicketsResponse:
                        ItemsControlBuyTickets.ItemsSource = msg.Tickets;
                        _responseWaiter++;
                        break;
                    case ServerMsgType.EmotikensPackages:
                        // Packages priced in the local real-money currency come first, followed by
                        // those with Currency.Invalid, which are bought through a link or directly
                        // with no real-money cost check.
                        List<CyneNor.Models.EmotikensPackageClient> emoticensPackages = msg.EmoticensPackages.FindAll(x => x.Currency == SettingsLocal.Current.RealMoney);
                        List<CyneNor.Models.EmotikensPackageClient> emoticensPackagesUniversal = msg.EmoticensPackages.FindAll(x => x.Currency == Currency.Invalid);
                        emoticensPackages.AddRange(emoticensPackagesUniversal);

                        ItemsControlBuyEmotikens.ItemsSource = emoticensPackages;
                        _responseWaiter++;
                        break;
                    case ServerMsgType.CurrencyBuyPackageResponse:
                        // Values layout: [0] emotiken count, [1] raw real-money package balance,
                        // [2] real-money currency code, [3] real-money cash balance.
                        var emotikensCount = (int)msg.Values[0];
                        long ringChipsBalance = msg.Values[1];
                        Currency realMoney = (Currency)msg.Values[2];
                        long realMoneyBalance = msg.Values[3];

                        // A 0 emotiken argument makes UpdateBalances skip emotikens, so the new
                        // count is applied by its own call, which also lets a true zero be shown.
                        UpdateBalances(0, realMoneyBalance, realMoney);
                        UpdateEmotikensBalance(emotikensCount);
                        UpdateRingChipsBalance(ringChipsBalance);

                        SoundPlay.Play(SoundName.Bonus);
                        break;
                    case ServerMsgType.EmotikensBuyPackageResponse:
                        // Value is the emotiken balance, Value2 the real-money balance and Value3
                        // the currency code; an emotiken value of 0 leaves the emotiken display
                        // unchanged.
                        UpdateBalances(msg.Value, msg.Value2, (Currency)(int)msg.Value3);
                        SoundPlay.Play(SoundName.Bonus);
                        break;
                    case ServerMsgType.EmoticonUnlockResponse:
                        UpdateEmotikensBalance(msg.Value);
                        imgAnimatedStars.Visibility = Visibility.Visible;
                        // Restarts the stars GIF from frame 0 for up to ten loops, then hides it
                        // after 1.5 seconds.
                        ImageBehavior.SetRepeatBehavior(imgAnimatedStars, new RepeatBehavior(10.0));
                        ImageAnimationController imgCtrl = ImageBehavior.GetAnimationController(imgAnimatedStars);
                        imgCtrl.GotoFrame(0);
                        imgCtrl.Play();
                        SoundPlay.Play(SoundName.Bonus);
                        // The continuation runs off the UI thread, so hiding goes through the
                        // dispatching helper.
                        Task.Delay(1500).ContinueWith(t => Util.SetVisibleDispatch(imgAnimatedStars, false));
                        break;
                    case ServerMsgType.BuyTicketResponse:
                        // Re-requests the ticket list so owned quantities refresh; that response
                        // raises _responseWaiter again, which starts a new count.
                        OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.GetTickets, Value = (int)SettingsLocal.Current.RealMoney });
                        SoundPlay.Play(SoundName.Bonus);
                        break;
                    case ServerMsgType.PlayerBalance:
                        // Only PlayerBalance messages whose Value2 equals 255 touch the emotiken
                        // balance here; the rest are ignored by this window.
                        if (msg.Value2 == 255)
                        {
                            UpdateEmotikensBalance(msg.Value);
                        }
                        break;
                }

                // More than 2 means three counted responses, for example emotiken packages,
                // tickets and real-money packages in any order.
                if (_responseWaiter > 2)
                {
                    _responseWaiter = 0;
                    Loading.Visibility = Visibility.Collapsed;
                }
            });
        }

        /// <summary>
        /// Handles the emoticon list that follows an EmoticonsGetList request, both at startup and
        /// after each unlock.
        /// </summary>
        private void Current_OnCustomMessage(OBROZO sender, CustomMessageType type, object msg)
        {
            if (type == CustomMessageType.EmoticonsInfo)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    var emoticons = msg as List<CyneNor.Models.Emoticon>;

                    // SharedTheme winshop takes only .GIF type of emoticons
                    var emoticonsUpdate = emoticons.FindAll(x => x.Type == "gif");
                    // Emoticons with IsLocked equal to 0 go to the "my emoticons" list; the "all"
                    // list keeps every GIF emoticon.
                    var emoticonLocked = emoticonsUpdate.FindAll(x => x.IsLocked == 0);
                    ItemsControlMyEmoticons.ItemsSource = emoticonLocked;

                    ItemsControlAllEmoticons.ItemsSource = emoticonsUpdate;
                });
            }
        }

        /// <summary>
        /// Records the real-money balance for cost checks and writes it, formatted with zero shown,
        /// into both balance labels; an emotiken value of 0 is read as "no change".
        /// </summary>
        private void UpdateBalances(long emotikensBalance, long realMoney, Currency currency)
        {
            _playerRealMoneyBalance = realMoney;

            if (emotikensBalance != 0)
            {
                UpdateEmotikensBalance(emotikensBalance);
            }

            string balance = Formatting.FormatNumberWithUnit(realMoney, currency, FormatingMode.DisplayZero);
            txtPlayerMoneyBalance.Text = txtPlayerBalance2.Text = Dic.Get("Balance") + ": " + balance;
        }

        private void UpdateEmotikensBalance(long emotikensBalance)
        {
            SetBalanceWithAnimation(emotikensBalance, "EmotikensBalance");
        }

        /// <summary>
        /// Converts the raw amount to a decimal in the local real-money currency, then casts to
        /// long, dropping any fractional part, before animating.
        /// </summary>
        private void UpdateRingChipsBalance(long ringChipsBalance)
        {
            SetBalanceWithAnimation((long)Formatting.RawNumberToDecimalForCurrency(ringChipsBalance, SettingsLocal.Current.RealMoney), "RingChipsBalance");
        }

        /// <summary>
        /// Opens the emotiken purchase popup for the package stored in the clicked button's Tag.
        /// </summary>
        private void BtnBuyEmotikens_Click(object sender, RoutedEventArgs e)
        {
            CyneNor.Models.EmotikensPackageClient emotikens = (sender as Button).Tag as CyneNor.Models.EmotikensPackageClient;
            // The real-money balance line matters only for packages priced in real money, so it is
            // hidden for Currency.Invalid packages.
            Util.SetVisibleOrHidden(txtPlayerBalance2, emotikens.Currency != Currency.Invalid);

            popupBuyEmotikensConfirmation.Visibility = Visibility.Visible;
            popupBuyEmotikensConfirmation.DataContext = emotikens;
            // Enabled when the stored real-money balance covers the cost, e.g. balance 500 and
            // cost 499 enables it; Currency.Invalid packages are always enabled.
            btnConfirmBuyEmotikens.IsEnabled = _playerRealMoneyBalance >= emotikens.Cost || emotikens.Currency == Currency.Invalid;
        }

        private void BtnCencelBuyEmotikens_Click(object sender, RoutedEventArgs e)
        {
            popupBuyEmotikensConfirmation.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Packages without a BuyUrl are bought through the server; packages with one open an
        /// external page and send nothing to the server.
        /// </summary>
        private void BtnConfirmBuyEmotikens_Click(object sender, RoutedEventArgs e)
        {
            popupBuyEmotikensConfirmation.Visibility = Visibility.Collapsed;
            var emotikensPackage = popupBuyEmotikensConfirmation.DataContext as CyneNor.Models.EmotikensPackageClient;

            if (string.IsNullOrEmpty(emotikensPackage.BuyUrl))
            {
                OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.EmotikensBuyPackage, Value = emotikensPackage.Id });
            }
            else
            {
                Uri buyUri;
                // Only absolute http or https addresses are opened; anything else is logged and
                // the click has no effect.
                if (Uri.TryCreate(emotikensPackage.BuyUrl, UriKind.Absolute, out buyUri)
                    && (buyUri.Scheme == Uri.UriSchemeHttp || buyUri.Scheme == Uri.UriSchemeHttps))
                {
                    Util.OpenUrl(buyUri.AbsoluteUri);
                }
                else
                {
                    Logger.Log("Invalid buy url for emotikens package " + emotikensPackage.Id);
                }
            }
        }

        /// <summary>
        /// Shows the emoticon's image in the popup and enables confirm only when the animated
        /// emotiken balance covers its cost.
        /// </summary>
        private void BtnBuyEmoticon_Click(object sender, RoutedEventArgs e)
        {
            CyneNor.Models.Emoticon emoticon = (sender as Button).Tag as CyneNor.Models.Emoticon;
            popupBuyEmoticonConfirmation.Visibility = Visibility.Visible;
            popupBuyEmoticonConfirmation.DataContext = emoticon;
            SetEmoticonImage(imgBuyEmoticon, emoticon);

            btnConfirmBuyEmoticon.IsEnabled = EmotikensBalance >= emoticon.Cost;
        }

        private void BtnConfirmBuyEmoticon_Click(object sender, RoutedEventArgs e)
        {
            popupBuyEmoticonConfirmation.Visibility = Visibility.Collapsed;
            var emoticon = popupBuyEmoticonConfirmation.DataContext as CyneNor.Models.Emoticon;
            // The unlock is sent first and the list request after it, so the refreshed list can
            // reflect the unlock.
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.EmoticonUnlock, Value = emoticon.Id });
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.EmoticonsGetList });
        }

        private void BtnCencelBuyEmoticon_Click(object sender, RoutedEventArgs e)
        {
            popupBuyEmoticonConfirmation.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Real-money packages are paid in emotikens, so the confirm button compares CostAmount
        /// against the emotiken balance.
        /// </summary>
        private void BtnBuyPackage_Click(object sender, RoutedEventArgs e)
        {
            imgPackageToBuy.Source = Util.LoadEmbededImage("/SharedTheme;component/Images/Shop/shop_icon_chips.png");
            CyneNor.Model.CurrencyPackage ringChipsPackage = (sender as Button).Tag as CyneNor.Model.CurrencyPackage;

            popupBuyPackageConfirmation.Visibility = Visibility.Visible;
            popupBuyPackageConfirmation.DataContext = ringChipsPackage;
            btnConfirmBuyPackage.IsEnabled = EmotikensBalance >= ringChipsPackage.CostAmount;
        }

        private void BtnConfirmBuyPackage_Click(object sender, RoutedEventArgs e)
        {
            popupBuyPackageConfirmation.Visibility = Visibility.Collapsed;
            var ringChipsPackage = popupBuyPackageConfirmation.DataContext as CyneNor.Model.CurrencyPackage;
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.CurrencyBuyPackage, Value = ringChipsPackage.Id });
        }

        private void BtnCencelBuyPackage_Click(object sender, RoutedEventArgs e)
        {
            popupBuyPackageConfirmation.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Tickets cost emotikens; the popup keeps the ticket in its DataContext for the confirm
        /// handler.
        /// </summary>
        private void BtnBuyTicket_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            CyneNor.Server.Models.TicketInfo ticket = button.Tag as CyneNor.Server.Models.TicketInfo;
            popupBuyTicketConfirmation.Visibility = Visibility.Visible;
            popupBuyTicketConfirmation.DataContext = ticket;

            btnConfirmBuyTicket.IsEnabled = EmotikensBalance >= ticket.EmotikenValue;
            // Needs the button's Content to be an Image whose Tag holds the quantity TextBlock; it
            // is stored for the blink after confirming.
            _txtPurchaseQty = (button.Content as Image).Tag as TextBlock;
        }

        private void BtnConfirmBuyTicket_Click(object sender, RoutedEventArgs e)
        {
            popupBuyTicketConfirmation.Visibility = Visibility.Collapsed;
            var ticket = popupBuyTicketConfirmation.DataContext as CyneNor.Server.Models.TicketInfo;
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.BuyTicket, Value = ticket.Id });
            // Blinks the quantity stored by the last BtnBuyTicket_Click while the purchase is
            // sent.
            _blinkAnimation.Begin(_txtPurchaseQty);
        }

        private void BtnCencelBuyTicket_Click(object sender, RoutedEventArgs e)
        {
            popupBuyTicketConfirmation.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Animates the named dependency property on this window from its current value to amount
        /// over one second. The finished animation holds its end value above any local value, so
        /// these balances are set only through this method.
        /// </summary>
        private void SetBalanceWithAnimation(long amount, string propertyName)
        {
            Storyboard storyboard = new Storyboard();
            Storyboard.SetTargetProperty(storyboard, new PropertyPath(propertyName));

            Int64Animation animation = new Int64Animation(amount, new Duration(TimeSpan.FromSeconds(1)));
            storyboard.Children.Add(animation);
            storyboard.Begin(this);
        }

        /// <summary>
        /// The button's Content must be an Image and its DataContext an Emoticon; the source is
        /// reloaded first so playback starts from fresh frames.
        /// </summary>
        private void BtnPlayEmoticon_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            SetEmoticonImage((Image)button.Content, (CyneNor.Models.Emoticon)button.DataContext);
            PlayEmoticon((Image)button.Content, (CyneNor.Models.Emoticon)button.DataContext);
        }

        private void SetEmoticonImage(Image ctrlImage, CyneNor.Models.Emoticon emoticon)
        {
            BitmapImage emoticonImage = GetEmoticonImage(emoticon);
            ImageBehavior.SetAnimatedSource(ctrlImage, emoticonImage);
        }

        /// <summary>
        /// Plays the GIF from frame 0 with its sound, then after five seconds replaces the
        /// animation with a static image. Nothing happens when the control has no animation
        /// controller.
        /// </summary>
        private void PlayEmoticon(Image ctrlImage, CyneNor.Models.Emoticon emoticon)
        {
            ImageAnimationController emoticonImgController = ImageBehavior.GetAnimationController(ctrlImage);
            if (emoticonImgController != null)
            {
                emoticonImgController.GotoFrame(0);
                emoticonImgController.Play();
                SoundPlay.PlaySound(Util.GetLocalFilePath(emoticon.SoundUrl), this);

                // Waits on a pool thread so the UI stays responsive, then returns to the
                // Dispatcher to touch the Image control.
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(5000);
                    Dispatcher.BeginInvoke(() =>
                    {
                        emoticonImgController.Dispose();
                        ImageBehavior.SetAnimatedSource(ctrlImage, null);
                        ctrlImage.Source = GetEmoticonImage(emoticon);
                    });
                });
            }
        }

        /// <summary>
        /// Builds a frozen bitmap from the emoticon's local image file; returns null and logs when
        /// it cannot be created.
        /// </summary>
        private BitmapImage GetEmoticonImage(CyneNor.Models.Emoticon emoticon)
        {
            try
            {
                BitmapImage emoticonImage = new BitmapImage();
                emoticonImage.BeginInit();
                // When the local path is empty no source is set, so EndInit throws and the catch
                // returns null.
                if (!string.IsNullOrEmpty(Util.GetLocalFilePath(emoticon.ImageUrl)))
                {
                    emoticonImage.UriSource = new Uri(Util.GetLocalFilePath(emoticon.ImageUrl));
                }
                emoticonImage.EndInit();
                // Freezing makes the bitmap read-only and usable from any thread.
                emoticonImage.Freeze();

                return emoticonImage;
            }
            catch (Exception)
            {
                Logger.Log("Faild to create emoticon image for emoticon " + emoticon.Title);
                return null;
            }
        }

        /// <summary>
        /// Each tab handler hides the other three grids and shows its own only when settings are
        /// loaded, its flag is 1 and its button is checked.
        /// </summary>
        private void RbEmotikens_Checked(object sender, RoutedEventArgs e)
        {
            Util.SetVisible(gridEmotikens, _shopSettings != null && _shopSettings[1] == 1 && rbEmotikens.IsChecked.GetValueOrDefault());
            Util.SetVisible(gridEmoticonShop, false);
            Util.SetVisible(gridTickets, false);
            Util.SetVisible(gridRingChips, false);
        }

        private void RbEmoticons_Checked(object sender, RoutedEventArgs e)
        {
            Util.SetVisible(gridEmotikens, false);
            Util.SetVisible(gridEmoticonShop, _shopSettings != null && _shopSettings[2] == 1 && rbEmoticons.IsChecked.GetValueOrDefault());
            Util.SetVisible(gridTickets, false);
            Util.SetVisible(gridRingChips, false);
        }

        private void RbTickets_Checked(object sender, RoutedEventArgs e)
        {
            Util.SetVisible(gridEmotikens, false);
            Util.SetVisible(gridEmoticonShop, false);
            Util.SetVisible(gridTickets, _shopSettings != null && _shopSettings[3] == 1 && rbTickets.IsChecked.GetValueOrDefault());
            Util.SetVisible(gridRingChips, false);
        }

        private void RbRingChips_Checked(object sender, RoutedEventArgs e)
        {
            Util.SetVisible(gridEmotikens, false);
            Util.SetVisible(gridEmoticonShop, false);
            Util.SetVisible(gridTickets, false);
            Util.SetVisible(gridRingChips, _shopSettings != null && _shopSettings[4] == 1 && rbRingChips.IsChecked.GetValueOrDefault());
        }

        /// <summary>
        /// Both link buttons open fixed external addresses; their panel is shown only for the
        /// referral checked in UC_Loaded.
        /// </summary>
        private void BtnLink1_Click(object sender, RoutedEventArgs e)
        {
            Util.OpenUrl("https://partner-shop.example/shotori/");
        }

        private void BtnLink2_Click(object sender, RoutedEventArgs e)
        {
            Util.OpenUrl("https://partner-shop.example/kessai/");
        }
    }
}
