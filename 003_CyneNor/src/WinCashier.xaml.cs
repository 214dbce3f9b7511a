/*
 * WPF cashier window that lists the deposit or withdrawal gateways allowed for one currency and
 * for the player's trust level and verification status, builds input fields for the chosen gateway
 * from its field descriptions, and sends the request through OBROZO. ShowCashier sets the static
 * Deposit mode and clears the static Gateway before it constructs the window; construction fills
 * the gateway list and, when only one gateway qualifies, selects it at once, so a gateway with a
 * SubmitUrl opens in the web browser and the window is never shown. Selecting a gateway loads the
 * amount limits, rebuilds the fields and, for withdrawals, refills cached bank details from
 * SettingsUser. The send button is enabled only while the amount parses within the limits and the
 * required text fields are filled. The server's answer comes back through OBROZO events that are
 * queued onto the window's Dispatcher, where it closes the window and opens a payment page, or
 * shows the error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Newtonsoft.Json;
using Formatting = CyneNor.Server.Formatting;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.Server.Models;

namespace CyneNor
{
    /// <summary>
    /// Interaction logic for WinCashier.xaml
    /// </summary>
    public partial class WinCashier
    {
        /// <summary>
        /// Used for the balance display and to match gateways by CurrencyId; the request itself
        /// goes out in _gatewayCurrency.
        /// </summary>
        private readonly Currency _currency; // cashier currency
        /// <summary>
        /// Currency in which amounts are parsed, limits are looked up and the request is sent, kept
        /// apart from _currency.
        /// </summary>
        private Currency _gatewayCurrency = SettingsLocal.Current.RealMoney; // default currency is RealMoney
        /// <summary>
        /// Matched against the LangId of gateway descriptions and field hints; when no entry
        /// matches, the description or label gets null.
        /// </summary>
        private string _langId = Dic.LangOverided;
        private CurrencyInfo _currencyInfo;
        /// <summary>
        /// Set by SetMoneyConfiguration from the CurrencyInfo lookup; when it is false, _min and
        /// _max keep their previous values, which start at 0.
        /// </summary>
        private bool _serverHasDefinedMoneyConfiguration;
        /// <summary>
        /// Amount limits for the current mode; 0 in either one means no bound when the send button
        /// is checked.
        /// </summary>
        private decimal _min;
        private decimal _max;

        /// <summary>
        /// Text boxes built for the current gateway, used for required checks, caching and
        /// withdrawal details; null until CreateFields first runs, and drop-down fields are not
        /// held here.
        /// </summary>
        private List<TextBox> _textFields;
        /// <summary>
        /// Last field flagged IsAmountField, either a TextBox or a ComboBox, or null when the
        /// gateway has none; it is only set after _textFields is assigned, so code past a non-null
        /// check can iterate _textFields.
        /// </summary>
        private Control _amountField;

        /// <summary>
        /// Gateway selected in the open cashier; it is static so ShowCashier can read what the
        /// constructor's auto-selection chose, and the response handlers can still read it after
        /// Close.
        /// </summary>
        public static GatewayResponse Gateway { get; set; }

        /// <summary>
        /// Mode of the current cashier, true for deposit; ShowCashier sets it before construction
        /// so InitCashier and every later handler read the right mode.
        /// </summary>
        private static bool Deposit { get; set; }

        /// <summary>
        /// Deposit and Gateway must be set before the window is constructed, because the
        /// constructor builds the gateway list and may select the only gateway, which sets Gateway.
        /// </summary>
        public static void ShowCashier(Currency currency, bool deposit)
        {
            Deposit = deposit;
            Gateway = null; // a gateway chosen in an earlier cashier is not this one's
            var winCashier = new WinCashier(currency);
            // A non-empty SubmitUrl means the auto-selected single gateway is handled on an
            // external page, so the window is dropped without being shown.
            if (!string.IsNullOrEmpty(Gateway?.SubmitUrl))
            {
                OBROZO.Current.OnServerMsg -= winCashier.Current_OnServerMsg; // never shown, so never unloaded
                OBROZO.Current.OnCustomMessage -= winCashier.Current_OnCustomMessage;
                OpenWebPage(Gateway?.SubmitUrl);
                return;
            }

            winCashier.Owner = Application.Current.MainWindow;
            winCashier.Show();
        }

        private static void OpenWebPage(string url)
        {
            // Only absolute http or https addresses are opened; any other string, including null
            // or a relative path, is written to the log instead.
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Util.OpenUrl(uri.AbsoluteUri);
                return;
            }

            Logger.Log($"Payment page address is not a web address: {url}");
        }


        /// <summary>
        /// Handlers are added to OBROZO here and removed in Window_Unloaded, or by ShowCashier when
        /// the window is never shown.
        /// </summary>
        private WinCashier(Currency money)
        {
            InitializeComponent();
            DataContext = this;
            _currency = money;
            
            OBROZO.Current.OnServerMsg += Current_OnServerMsg;
            OBROZO.Current.OnCustomMessage += Current_OnCustomMessage;

            // Translate reads live balances and dictionary texts, so it is skipped when the window
            // is hosted by the designer.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                Translate();
                
            }

            // Runs after Translate so that the withdrawal texts set in InitCashier replace the
            // deposit texts; it may also select a gateway, which runs cbGateways_SelectionChanged
            // inside this constructor.
            InitCashier();

            Loaded += WinCashier_Loaded;

           
        }

        /// <summary>
        /// Fills the deposit-mode texts and the available cash balance in _currency; for
        /// withdrawals InitCashier later replaces the title and the button text.
        /// </summary>
        private void Translate()
        {
            Title = Dic.Get("CashierTitle");
            tbCurrency.Text = Formatting.FormatCurrency(_currency);
            tbBalanceValue.Text = Formatting.FormatNumberWithUnit(OBROZO.Current.GetMoneyBalance(_currency, AccountType.CashAvailable), _currency, FormatingMode.DisplayZero);
            cmdSendRequest.Content = Dic.Get("LobbyDeposit");
        }

        /// <summary>
        /// Adds to cbGateways each gateway whose CurrencyId is -1 or equals _currency, whose
        /// TrustLevel is -1 or equals the player's, and which is either not OnlyVerified or the
        /// profile is Verified, with -1 standing for any. A rejected gateway is logged only for the
        /// trust or verification reason; a currency mismatch is skipped without a log.
        /// </summary>
        private void InitCashier()
        {
            if (Deposit)
            {
                lblGeteways.Content = Dic.Get("GlobalDepositMethod");

                if (OBROZO.Current.Gateways?.DepositResponse != null)
                {
                    // For XML Gateways List, it creates the combobox based on features allowed in it. From Admin Services -> Gateways list.
                    if (OBROZO.Current.Gateways?.DepositResponse.DepositGateways.Count > 0)
                    {
                        // The panel is hidden by the count of the unfiltered list, so a single
                        // listed gateway hides it whether or not it passes the checks below.
                        if (OBROZO.Current.Gateways.DepositResponse.DepositGateways.Count == 1)
                            spGateways.Visibility = Visibility.Collapsed;
                        foreach (var gatewaye in OBROZO.Current.Gateways.DepositResponse.DepositGateways)
                        {
                            // Example: a gateway with CurrencyId -1, TrustLevel 2 and OnlyVerified
                            // false is added for a player at trust level 2 in any currency, and is
                            // rejected and logged for a player at level 1.
                            if ((gatewaye.CurrencyId == -1 ||
                                 gatewaye.CurrencyId == (int) _currency) &&
                                (gatewaye.TrustLevel == -1 ||
                                 gatewaye.TrustLevel == SettingsLocal.Current.PlayerTrustLevel) &&
                                (!gatewaye.OnlyVerified || OBROZO.Current.Profile.Status == MemberStatus.Verified))
                            {
                                // Add the item to the combobox
                                cbGateways.Items.Add(gatewaye);
                                continue;
                            }

                            // Trust level is checked first, so a gateway that fails both the trust
                            // and the verification rule logs only the trust message.
                            if (gatewaye.TrustLevel != -1 &&
                                gatewaye.TrustLevel != SettingsLocal.Current.PlayerTrustLevel)
                            {
                                // TrustLevel requirements not met.
                                Logger.Log(
                                    $"Gateway trust level is not met. \nPlayer TrustLevel: {SettingsLocal.Current.PlayerTrustLevel}, Required: {gatewaye.TrustLevel} ");
                            }
                            else if (gatewaye.OnlyVerified && OBROZO.Current.Profile.Status != MemberStatus.Verified)
                            {
                                // Verified requirements not met.
                                Logger.Log(
                                    $"Gateway Verified is not met. \nPlayer Varified Status: {OBROZO.Current.Profile.Status} ");
                            }
                        }
                    }
                }
            }
            else 
            {
                // Same filtering as the deposit branch, applied to the withdrawal gateway list.
                lblGeteways.Content = Dic.Get("GlobalWithdrawalMethod");

                if (OBROZO.Current.Gateways?.WithdrawResponse != null)
                {
                    // For XML Gateways List, it creates the combobox based on features allowed in it. From Admin Services -> Gateways list.
                    if (OBROZO.Current.Gateways?.WithdrawResponse.WithdrawGateways.Count > 0)
                    {
                        if (OBROZO.Current.Gateways.WithdrawResponse.WithdrawGateways.Count == 1)
                            spGateways.Visibility = Visibility.Collapsed;
                        foreach (var gatewaye in OBROZO.Current.Gateways.WithdrawResponse.WithdrawGateways)
                        {
                            if ((gatewaye.CurrencyId == -1 ||
                                 gatewaye.CurrencyId == (int)_currency) &&
                                (gatewaye.TrustLevel == -1 ||
                                 gatewaye.TrustLevel == SettingsLocal.Current.PlayerTrustLevel) &&
                                (!gatewaye.OnlyVerified || OBROZO.Current.Profile.Status == MemberStatus.Verified))
                            {
                                // Add the item to the combobox
                                cbGateways.Items.Add(gatewaye);
                                continue;
                            }

                            if (gatewaye.TrustLevel != -1 &&
                                gatewaye.TrustLevel != SettingsLocal.Current.PlayerTrustLevel)
                            {
                                // TrustLevel requirements not met.
                                Logger.Log(
                                    $"Gateway trust level is not met. \nPlayer TrustLevel: {SettingsLocal.Current.PlayerTrustLevel}, Required: {gatewaye.TrustLevel} ");
                            }
                            else if (gatewaye.OnlyVerified && OBROZO.Current.Profile.Status != MemberStatus.Verified)
                            {
                                // Verified requirements not met.
                                Logger.Log(
                                    $"Gateway Verified is not met. \nPlayer Varified Status: {OBROZO.Current.Profile.Status} ");
                            }
                        }
                    }
                }


                // These withdrawal texts replace what Translate set, and this label text replaces
                // the one set at the start of this branch.
                Title = $"{Dic.Get("LobbyCashier")} - {Dic.Get("TransactionWithdrawal")}";
                lblGeteways.Content = Dic.Get("CashierWithdrawalMethod");
                cmdSendRequest.Content = Dic.Get("LobbyWithdrawal");
            }

            // Exactly one qualifying gateway is selected at once, which builds its fields during
            // construction and lets ShowCashier check its SubmitUrl; the label is hidden and the
            // box gets the NoAppearanceComboBox style.
            if (cbGateways.Items.Count == 1)
            {
                cbGateways.SelectedIndex = 0;
                lblGeteways.Visibility = Visibility.Collapsed;
                cbGateways.Style = (Style)Application.Current.Resources["NoAppearanceComboBox"];
            }
        }

        /// <summary>
        /// Registers the window with the automatic logoff; for withdrawals it refills cached fields
        /// again, and when no gateway has been selected yet _textFields is null and nothing is
        /// restored.
        /// </summary>
        private void WinCashier_Loaded(object sender, RoutedEventArgs e)
        {
            Util.SubscribeWindowToAutoLogoff(this);

            if (!Deposit)
            {
                RestoreCachedFields();
            }
        }

        /// <summary>
        /// Copies saved values from SettingsUser.Current into text boxes marked ShouldCacheIt,
        /// matched by the box Name, which is the gateway's FieldName; names not listed below are
        /// left alone. Every box in _textFields carries the Tags object set in CreateFields, so the
        /// cast holds.
        /// </summary>
        private void RestoreCachedFields()
        {
            if (_textFields == null)
                return;
            foreach (var tb in _textFields)
            {
                if (!((Tags)tb.Tag).ShouldCacheIt)
                    continue;
                // These case names must stay in step with the switch in cmdSendRequest_Click,
                // which writes the same SettingsUser properties.
                switch (tb.Name)
                {
                    case "BankAccountHolderFullName":
                        tb.Text = SettingsUser.Current.BankAccountHolderFullName;
                        break;
                    case "BankAccountHolderNameFirst":
                        tb.Text = SettingsUser.Current.BankAccountHolderNameFirst;
                        break;
                    case "BankAccountHolderNameLast":
                        tb.Text = SettingsUser.Current.BankAccountHolderNameLast;
                        break;
                    case "BankAccountNumber":
                        tb.Text = SettingsUser.Current.BankAccountNumber;
                        break;
                    case "BankAccountType":
                        tb.Text = SettingsUser.Current.BankAccountType;
                        break;
                    case "BankAddress":
                        tb.Text = SettingsUser.Current.BankAddress;
                        break;
                    case "BankCardNumber":
                        tb.Text = SettingsUser.Current.BankCardNumber;
                        break;
                    case "BankName":
                        tb.Text = SettingsUser.Current.BankName;
                        break;
                    case "BitCoinAddress":
                        tb.Text = SettingsUser.Current.BitCoinAddress;
                        break;
                    case "CPF":
                        tb.Text = SettingsUser.Current.CPF;
                        break;
                    case "IFSCCode":
                        tb.Text = SettingsUser.Current.IFSCCode;
                        break;
                    case "ShebaNumber":
                        tb.Text = SettingsUser.Current.ShebaNumber;
                        break;
                    case "ShetabNumber":
                        tb.Text = SettingsUser.Current.ShetabNumber;
                        break;
                }
                
            }
        }

        /// <summary>
        /// The limits and the button check run before Gateway and the fields are replaced, so they
        /// still see the previous amount field; the limits depend only on _gatewayCurrency and the
        /// mode, and CreateFields runs the button check again for the new fields.
        /// </summary>
        private void cbGateways_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetMoneyConfiguration();
            SetIsEnabledSendRequestButton();
            // A selection that is not a GatewayResponse leaves Gateway null, and the rest of the
            // handler is skipped.
            Gateway = cbGateways.SelectedItem as GatewayResponse;
            if (Gateway != null)
            {
                // Picks the description in the window's language; with no match, the rich text box
                // is given null.
                var description = Gateway.Description.FirstOrDefault(lang => lang.LangId == _langId)?.Value;
                Util.PopulateRichTextBoxWithLinks(tbDescription, description);

                //CURRENT Fields that we use to collect Information from/to Server
                CreateFields();

                //Restore Cached Fields, but only for Withdrawal
                if (!Deposit)
                {
                    RestoreCachedFields();
                }


                //Clear the picked amount
                if (_amountField is TextBox)
                {
                    (_amountField as TextBox).Text = "";
                }

                // Clearing the amount raises TextChanged, and the empty string fails to parse, so
                // the send button is left disabled; the button is then shown only when the gateway
                // sets ShowSubmit.
                Util.SetVisible(cmdSendRequest, Gateway.ShowSubmit);
            }
        }

        /// <summary>
        /// Rebuilds the field area from Gateway.Fields: each field gets a label from its hint in
        /// _langId and, for TypeOfView "text" or "dropdown", an input named after FieldName with a
        /// Tags object holding Required, ShouldCacheIt and IsAmountField; other view types get only
        /// the label. Any exception while building, such as a FieldName that WPF rejects as an
        /// element Name, is logged and shown, and the fields built so far stay.
        /// </summary>
        private void CreateFields()
        {
            try
            {
                // Clear children elements
                spFields.Children.Clear();
                // A fresh list and a null amount field drop the references to the previous
                // gateway's controls.
                _textFields = new List<TextBox>();
                _amountField = null;

                //Render fields for Deposit and Withdrawal
                foreach (var field in Gateway.Fields)
                {
                    var spFieldContainer = new StackPanel() {HorizontalAlignment = HorizontalAlignment.Left};


                    //Label
                    var label = new Label()
                    {
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Content = field.Hint.FirstOrDefault(x => x.LangId == _langId)?.Value,
                    };
                    spFieldContainer.Children.Add(label);

                    //TextBox
                    if (field.TypeOfView == "text")
                    {
                        // The Name is the trimmed FieldName, which must match a case in
                        // RestoreCachedFields and cmdSendRequest_Click for the value to be cached
                        // or sent.
                        var txtBox = new TextBox()
                        {
                            Name = field.FieldName.Trim(),
                            Tag = new Tags
                            {
                                Required = field.Required,
                                ShouldCacheIt = field.ShouldCacheIt,
                                IsAmountField = field.IsAmountField
                            },
                            Width = 250,
                            MinHeight = 33,
                            Margin = new Thickness(0, 4, 40, 10),
                            MaxLength = 200,
                        };

                        txtBox.TextChanged += txtGeneric_TextChanged;

                        // For number inputs, typed and pasted text is limited to digits, dots and
                        // hyphens.
                        if (field.InputType == "number") //exclude non digit characters
                        {
                            txtBox.TextAlignment = TextAlignment.Right;
                            txtBox.PreviewTextInput += TextBox_PreviewTextInput;
                            DataObject.AddPastingHandler(txtBox, TextBoxPasting);
                        }


                        // When several fields are flagged IsAmountField, the last one built
                        // becomes _amountField.
                        if (field.IsAmountField)
                        {
                            //Big letters for the Amount field
                            txtBox.FontSize = 22;
                            txtBox.Foreground = Brushes.White;
                            txtBox.Background = new BrushConverter().ConvertFrom("#FF001A47") as Brush;
                            _amountField = txtBox;
                        }

                        spFieldContainer.Children.Add(txtBox);
                        _textFields.Add(txtBox);
                    }

                    //Combobox
                    else if (field.TypeOfView == "dropdown")
                    {
                        // Drop-downs are not added to _textFields, so Required is not checked on
                        // them and their values are not put into the withdrawal details; their
                        // Name is not trimmed.
                        var combo = new ComboBox()
                        {
                            Name = field.FieldName,
                            Tag = new Tags {Required = field.Required, ShouldCacheIt = field.ShouldCacheIt, IsAmountField = field.IsAmountField},
                            Width = 250,
                            MinHeight = 33,
                            Margin = new Thickness(0, 4, 40, 10),
                        };

                        combo.SelectionChanged += ComboBox_SelectionChanged;
                        combo.ItemsSource = field.Values;
                        // Selecting the first value raises ComboBox_SelectionChanged before
                        // _amountField is assigned below, so that check sees the earlier state;
                        // the check runs again at the end of CreateFields.
                        combo.SelectedIndex = 0;

                        if (field.IsAmountField)
                        {
                            //Big letters for the Amount field
                            combo.FontSize = 22;
                            combo.Foreground = Brushes.White;
                            combo.Background = new BrushConverter().ConvertFrom("#FF473B00") as Brush;
                            _amountField = combo;
                        }

                        spFieldContainer.Children.Add(combo);
                    }

                    spFields.Children.Add(spFieldContainer);
                }

                SetIsEnabledSendRequestButton();

            }
            catch (Exception e)
            {
                // The error is reported here, and the fields that were built before the exception
                // stay on screen.
                string msg = $"Failed to create fields. Reason: {e.Message}";
                Logger.Log(msg);
                WPFMessageBox.Show(Application.Current.MainWindow, msg, "Cashier Error", MessageBoxButton.OK,   MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Input that contains any character other than a digit, dot or hyphen is marked handled,
        /// so it is discarded.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// Example: "12.50" passes and "12,50" fails on the comma. Only single characters are
        /// checked, so "1.2.3" or "--" pass here and are rejected later by the parse in
        /// SetIsEnabledSendRequestButton.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            // Digits, dots and hyphens
            return !_regex.IsMatch(text);
        }

        /// <summary>
        /// Matches any run of characters outside 0-9, '.' and '-'.
        /// </summary>
        private readonly static Regex _regex = new Regex("[^0-9.-]+");

        /// <summary>
        /// A paste with no string data is cancelled, and a string paste is cancelled whole if any
        /// character fails IsTextAllowed.
        /// </summary>
        private void TextBoxPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof (String)))
            {
                var text = (String) e.DataObject.GetData(typeof (String));
                if (!IsTextAllowed(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void cmdSendRequest_Click(object sender, RoutedEventArgs e)
        {
            // The amount is parsed by Formatting.ParseNumber in _gatewayCurrency into a long; with
            // no amount field it stays 0.
            long amount = 0;
            if(_amountField is TextBox)
            {
                amount = Formatting.ParseNumber(((TextBox)_amountField).Text, _gatewayCurrency);
            }
            else if(_amountField is ComboBox)
            {
                amount = Formatting.ParseNumber(((ComboBox)_amountField).SelectedItem.ToString(), _gatewayCurrency);
            }

            if (Deposit)
            {                
                var receiverBitcoinAddress = string.Empty;
                // The deposit message carries the gateway name in Str2, the amount in Value2 and
                // the currency as an int in Value3; the reply arrives as DepositInitiateResponse
                // through Current_OnServerMsg.
                OBROZO.Current.Send(new ClientMsg
                {
                    Type = ClientMsgType.DepositInitiate,
                    Str2 = Gateway.Name,
                    Value2 = amount,
                    Value3 = (int)_gatewayCurrency,
                    Str1 = receiverBitcoinAddress
                });
            }
            else
            {

                // Withdrawal details are collected from the text boxes by their Name; names not
                // listed in the switch below, and drop-down values, are not sent.
                var details = new WithdrawalDetails();

                // Cache fields but only if they are in use
                if (_textFields == null)
                    return;
                            foreach (var tb in _textFields)
                            {
                                // Each listed value goes into both the details and the chosen
                                // settings object in one assignment, trimmed.
                                var cache = ((Tags)tb.Tag).ShouldCacheIt ? SettingsUser.Current : new SettingsUser(); // a field not marked to cache is sent but not saved
                                switch (tb.Name)
                                {
                                    case "BankAccountHolderFullName":
                                        details.BankAccountHolderFullName = cache.BankAccountHolderFullName = tb.Text.Trim();
                                        break;
                                    case "BankAccountHolderNameFirst":
                                        details.BankAccountHolderNameFirst = cache.BankAccountHolderNameFirst = tb.Text.Trim();
                                        break;
                                    case "BankAccountHolderNameLast":
                                        details.BankAccountHolderNameLast = cache.BankAccountHolderNameLast = tb.Text.Trim();
                                        break;
                                    case "BankAccountNumber":
                                        details.BankAccountNumber = cache.BankAccountNumber = tb.Text.Trim();
                                        break;
                                    case "BankAccountType":
                                        details.BankAccountType = cache.BankAccountType = tb.Text.Trim();
                                        break;
                                    case "BankAddress":
                                        details.BankAddress = cache.BankAddress = tb.Text.Trim();
                                        break;
                                    case "BankCardNumber":
                                        details.BankCardNumber = cache.BankCardNumber = tb.Text.Trim();
                                        break;
                                    case "BankName":
                                        details.BankName = cache.BankName = tb.Text.Trim();
                                        break;
                                    case "BitCoinAddress":
                                        details.BitCoinAddress = cache.BitCoinAddress = tb.Text.Trim();
                                        break;
                                    case "CPF":
                                        details.CPF = cache.CPF = tb.Text.Trim();
                                        break;
                                    case "IFSCCode":
                                        details.IFSCCode = cache.IFSCCode = tb.Text.Trim();
                                        break;
                                    case "ShebaNumber":
                                        details.ShebaNumber = cache.ShebaNumber = tb.Text.Trim();
                                        break;
                                    case "ShetabNumber":
                                        details.ShetabNumber = cache.ShetabNumber = tb.Text.Trim();
                                        break;
                                }
                            }

                // Only SettingsUser.Current is saved; the throwaway objects used for fields not
                // marked to cache are discarded.
                SettingsUser.Current.Save(); // Save

                // The details travel as JSON in Str1; properties with no matching box keep
                // whatever WithdrawalDetails starts with.
                string detailsJson = JsonConvert.SerializeObject(details);

                // Unlike the deposit message, the currency goes in the Currency property; the
                // reply arrives as RequestWithdrawalResponse.
                OBROZO.Current.Send(new ClientMsg
                {
                    Type = ClientMsgType.WithdrawalRequest,
                    Str2 = Gateway.Name,
                    Value2 = amount,
                    Currency = _gatewayCurrency,
                    Str1 = detailsJson
                });



            }
        }

        /// <summary>
        /// Handles the reply to DepositInitiate. A profile-update error sets
        /// ShouldShowCashierAfterProfileUpdate and opens the registration dialog modally;
        /// Current_OnCustomMessage reopens the cashier once the updated profile arrives.
        /// </summary>
        private void DepositResquestResponse(ServerMsg msg)
        {
            switch (msg.ErrorCode)
            {
                case Error.DepositRequiresProfileUpdate:
                    WPFMessageBox.Show(this, Dic.Get("GlobalCashierRequiresPlayerUpdate"), Dic.Get("LobbyDeposit"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    OBROZO.Current.ShouldShowCashierAfterProfileUpdate = true;
                    var regWin = new WinRegistrationAccount(null) { Owner = this, };
                    regWin.ShowDialog();
                    break;

                case Error.DepositRequestAmountTooSmall:
                    WPFMessageBox.Show(this, Dic.Get("DepositRequestAmountTooSmall"), Dic.Get("LobbyDeposit"), MessageBoxButton.OK, MessageBoxImage.Error);
                    break;

                case Error.DepositRequestAmountTooBig:
                    WPFMessageBox.Show(this, Dic.Get("DepositRequestAmountTooBig"), Dic.Get("LobbyDeposit"), MessageBoxButton.OK, MessageBoxImage.Error);
                    break;

                default:
                    // Any other non-zero code is shown as its raw value; zero means success, and
                    // msg.Text holds the payment page address.
                    if (msg.ErrorCode != 0)
                    {
                        WPFMessageBox.Show(this, msg.ErrorCode.ToString(), Dic.Get("LobbyDeposit"));
                        break;
                    }

                    // The window closes first; Gateway is static, so it can still be read below.
                    Close();

                    // With OpenInBrowser the address goes through OpenWebPage, which opens only
                    // http or https; otherwise it opens in an 800 by 700 internal browser titled
                    // with the gateway name.
                    if (Gateway.OpenInBrowser)
                    {
                        OpenWebPage(msg.Text);

                    }
                    else
                    {
                        Util.DisplayUrlInInternalBrowser(msg.Text, Application.Current.MainWindow, false, 800, 700, Gateway.Name);
                    }
                    
                    break;
            }

        }

        /// <summary>
        /// On success, a Value2 of 1 means Text holds a page address, opened like a deposit page
        /// but at 800 by 600 with Owner as parent; any other success shows a confirmation and
        /// closes.
        /// </summary>
        private void WithdrawalRequestResponse(ServerMsg msg)
        {
            if (msg.ErrorCode == 0)
            {
                if (msg.Value2 == 1) // 1 for bitcoin
                {
                    Close();
                    if (Gateway.OpenInBrowser)
                    {
                        OpenWebPage(msg.Text);
                    }
                    else
                    {
                        Util.DisplayUrlInInternalBrowser(msg.Text, Owner, false, 800, 600);
                    }
                }
                else
                {
                    WPFMessageBox.Show(this, "Withdrawal successfully requested! \nYou will get more info on your email address.", "Cashier", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    Close();
                }
               
            }
            else
            {
                // On failure the server text is shown, replaced by a fixed explanation for
                // WithdrawalInProgress; only that error closes the window, and other errors leave
                // it open with the entered values.
                string message = msg.Text;

                if (msg.ErrorCode == Error.WithdrawalInProgress)
                    message = "You already have a pending withdrawal. \n" +
                              "Please wait for it to be processed, or cancel it from Cashier History, and make a new one";

                WPFMessageBox.Show(this, message, "Withdrawal request failed",MessageBoxButton.OK, MessageBoxImage.Error);


                if (msg.ErrorCode == Error.WithdrawalInProgress)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Work is queued on the window's Dispatcher, so the UI calls run on its thread whatever
        /// thread raised the event; only the two cashier response types are acted on, in every open
        /// cashier window that is subscribed.
        /// </summary>
        private void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
        {
            Dispatcher.BeginInvoke(() =>
            {
                switch (msg.Type)
                {
                    case ServerMsgType.DepositInitiateResponse:
                        DepositResquestResponse(msg);
                        break;
                    case ServerMsgType.RequestWithdrawalResponse:
                        WithdrawalRequestResponse(msg);
                        break;
                }
            });
        }

        /// <summary>
        /// Reopens the cashier after the profile update asked for in DepositResquestResponse: a
        /// MemberProfile message with ProfileUpdated, while the flag is set, clears the flag so
        /// this runs once, closes this window and calls ShowCashier with the same currency and
        /// mode.
        /// </summary>
        private void Current_OnCustomMessage(OBROZO sender, CustomMessageType type, object msg)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (type == CustomMessageType.MemberProfile &&
                    OBROZO.Current.Profile.ProfileUpdated &&
                    OBROZO.Current.ShouldShowCashierAfterProfileUpdate)
                {
                    OBROZO.Current.ShouldShowCashierAfterProfileUpdate = false;
                    Close();
                    ShowCashier(_currency, Deposit);
                }
            });
        }

        /// <summary>
        /// Loads the limits for _gatewayCurrency and the current mode and writes them into the
        /// amount field's tooltip. Example: min 10 and max 500 give the min-max text with 10, 500
        /// and the ISO code; min 20 with max 0 gives the greater-than text with 20; min 0 with max
        /// 0 leaves the tooltip as it was.
        /// </summary>
        private void SetMoneyConfiguration()
        {
            _serverHasDefinedMoneyConfiguration = OBROZO.Current.CurrencyInfo.TryGetValue(_gatewayCurrency, out _currencyInfo);
            if (_serverHasDefinedMoneyConfiguration)
            {
                if (Deposit)
                {
                    _min = _currencyInfo.DepositMin;
                    _max = _currencyInfo.DepositMax;
                }
                else
                {
                    _min = _currencyInfo.WithdrawMin;
                    _max = _currencyInfo.WithdrawMax;
                }

                if (_amountField != null)
                {
                    // The current tooltip is kept so the last branch can put it back unchanged.
                    var defaultText = _amountField.ToolTip;
                    if (_min < _max)
                    {
                        _amountField.ToolTip = string.Format("{0} {1} {2} {3} {4}",
                            Dic.Get("CashierAmountMinMax"), _min, Dic.Get("GlobalAnd"), _max, Formatting.CurrencyIsoCode(_gatewayCurrency));
                    }
                    else
                    {
                        if (_min != 0)
                        {
                            _amountField.ToolTip = string.Format("{0} {1} {2}", Dic.Get("CashierAmountMustBeGreaterThan"), _min, Formatting.CurrencyIsoCode(_gatewayCurrency));
                        }
                        else
                        {
                            _amountField.ToolTip = defaultText;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Removes the handlers added in the constructor, so a closed window no longer reacts to
        /// server or custom messages.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            OBROZO.Current.OnServerMsg -= Current_OnServerMsg;
            OBROZO.Current.OnCustomMessage -= Current_OnCustomMessage;
        }

        private void txtGeneric_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetIsEnabledSendRequestButton();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetIsEnabledSendRequestButton();
        }


        /// <summary>
        /// Decides whether the send button is enabled. It returns early while the button does not
        /// exist yet; for a withdrawal with no amount field it leaves the state unchanged, and for
        /// a deposit with no amount field it enables the button.
        /// </summary>
        private void SetIsEnabledSendRequestButton()
        {
            if (cmdSendRequest == null || (_amountField == null && !Deposit))
                return;
            if (_amountField == null && Deposit)
            {
                cmdSendRequest.IsEnabled = true;
                return;
            }

            // Disabled first, so every early return below leaves the button off.
            cmdSendRequest.IsEnabled = false;
            decimal amount;
            string amountString = string.Empty;
            if (_amountField is TextBox)
            {
                amountString =  ((TextBox)_amountField).Text;
            }
            else if (_amountField is ComboBox)
            {
                amountString = ((ComboBox)_amountField).SelectedItem.ToString();
            }
        

            // Only digits and one decimal point are accepted, in the invariant culture: "25.5"
            // parses, while "-5", "1,000" and an empty string fail and keep the button disabled.
            if (!Decimal.TryParse(amountString,
                NumberStyles.AllowDecimalPoint,
                CultureInfo.InvariantCulture,
                out amount))
                return;
            // A zero limit means no bound. With _min 10 and _max 500, the amounts 5 and 600 are
            // rejected and 100 passes on to the field check.
            if ((_min != 0 &&
                 amount < _min) ||
                (_max != 0 &&
                 amount > _max))
                return;

            // Only text boxes are checked; a required box that is empty or only whitespace keeps
            // the button disabled.
            var allGood = true;
            foreach (var tb in _textFields)
            {
                if (((Tags)tb.Tag).Required && string.IsNullOrEmpty(tb.Text.Trim()))
                {
                    allGood = false;
                    break;
                }
            }
            // An amount of 0 keeps the button disabled even when no minimum is set.
            cmdSendRequest.IsEnabled = (amount > 0) & allGood;
        }
    }
}
