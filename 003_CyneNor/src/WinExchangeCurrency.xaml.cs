/*
 * Moves money between the rupee and TDS balances through a preview-then-commit exchange with the
 * server. The constructor shows the current balances and listens for server messages, and Loaded
 * asks for a first preview. The two transfer buttons pick a direction and request a new preview,
 * and Apply sends the real transfer in the direction last chosen. Responses are marshalled to the
 * UI thread: a preview updates the text boxes, while a transfer response either closes the window
 * or shows an error. Closing the window removes the message subscription.
 */
using CyneNor.Server;
using System.Windows;
using System.Windows.Controls;

namespace CyneNor
{
    /// <summary>
    /// Logique d'interaction pour WinExchangeCurrency.xaml
    /// </summary>
    public partial class WinExchangeCurrency : Window
    {

        private const Currency Currency = Currency.IndianRupee;

        /// <summary>
        /// True means rupees to TDS. Until a button sets it, Apply sends the TDS-to-rupees request
        /// with Value 1.
        /// </summary>
        private bool _isMovingToTds = false;

        /// <summary>
        /// True only until a transfer button is clicked. In the preview handler it decides whether
        /// a response fills the info fields (tbInValue, tbTaxValue) or the projected balances.
        /// </summary>
        private bool _isInit;
        /// <summary>
        /// The rupee balance read when moving to TDS; it is sent negated in both the preview and
        /// the transfer.
        /// </summary>
        private long _amountTransfer;


        public WinExchangeCurrency()
        {
            InitializeComponent();

            Loaded += WinExchangeCurrency_Loaded;

            Title = Dic.Get("ExchangeCurrency");

            tbRupees.Text = Formatting.FormatNumberWithUnit(TdsTransfer.GetBalanceRupees(), Currency.IndianRupee, FormatingMode.DisplayZero);

            // The TDS balance is formatted with the rupee unit, like the rupee balance.
            tbRupeesTDS.Text = Formatting.FormatNumberWithUnit(TdsTransfer.GetBalanceTDS(), Currency.IndianRupee, FormatingMode.DisplayZero);

            // Removed in Window_Closed; without that, the closed window would keep receiving
            // server messages.
            OBROZO.Current.OnServerMsg += Current_OnServerMsg;

            _isInit = true;

        }

        private void WinExchangeCurrency_Loaded(object sender, RoutedEventArgs e)
        {

            Util.SubscribeWindowToAutoLogoff(this);

            // This is the same Value 1 request the to-rupees button sends. Because _isInit is
            // still true, its response fills the info fields rather than the balances.
            OBROZO.Current.Send(new ClientMsg { Type = CyneNor.Server.ClientMsgType.TDSTransferPreview, Value = 1 });
        }

        private void btnTransferToRupees_Click(object sender, RoutedEventArgs e)
        {
            // Clearing _isInit makes the next preview response update the projected balances
            // instead of the info fields.
            _isInit = false;
            _isMovingToTds = false;

            tbRupees.Text = null;

            OBROZO.Current.Send(new ClientMsg { Type = CyneNor.Server.ClientMsgType.TDSTransferPreview, Value = 1 });

            btnTransferToRupees.IsEnabled = false;

            // Only this button enables Apply; the to-TDS button leaves Apply as it was.
            btnApply.IsEnabled = true;
        }

        private void btnTransferToTDS_Click(object sender, RoutedEventArgs e)
        {

           _isInit = false;
            _isMovingToTds = true;
            _amountTransfer = TdsTransfer.GetBalanceRupees();

            tbRupeesTDS.Text = null;

            // A negative value requests a rupees-to-TDS preview for the whole rupee balance read
            // above.
            OBROZO.Current.Send(new ClientMsg { Type = CyneNor.Server.ClientMsgType.TDSTransferPreview, Value = -_amountTransfer});

           
        }

        private void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
        {
            // Handled through the dispatcher because the event can arrive off the UI thread.
            // BeginInvoke queues the work, so this handler returns before the controls change.
            // Message types other than the two below are ignored.
            this.Dispatcher.BeginInvoke(() =>
            {
                if (msg.Type == ServerMsgType.TDSTransferResponse)
                {
                    System.Console.Write ("Real Transfer result: ");
                    if(msg.ErrorCode != Error.NoError)
                    {
                        DisplayErrorPopup(msg.ErrorCode);
                    }
                    else
                    {
                        System.Console.WriteLine ("Success. Balances updated will follow...");
                        this.Close();
                    }
                }

                else if (msg.Type == ServerMsgType.TDSTransferPreviewResponse)
                {
                    System.Console.Write ("Previous Transfer result: ");
                    if(msg.ErrorCode != Error.NoError)
                    {

                        DisplayErrorPopup(msg.ErrorCode);
                    }
                    else
                    {


                        // In a preview response, Value3 carries the final balance and Value2 the
                        // tax.
                        long finalBalance = msg.Value3;
                        long tax = msg.Value2;

                        if (_isMovingToTds)
                        {
                            tbRupees.Text = Formatting.FormatNumberWithUnit(0, Currency.IndianRupee, FormatingMode.DisplayZero);

                            // Projected TDS equals the current TDS plus the moved rupees minus
                            // tax. Example: TDS 1000, amount 500, tax 50 gives 1450.
                            tbRupeesTDS.Text = Formatting.FormatNumberWithUnit(TdsTransfer.GetBalanceTDS() + _amountTransfer - tax, Currency.IndianRupee, FormatingMode.DisplayZero);

                        }
                        else
                        {
                            if (_isInit)
                            {
                                tbInValue.Text = Formatting.FormatNumberWithUnit(finalBalance, Currency.IndianRupee, FormatingMode.DisplayZero);

                                // Tax is shown only when the TDS balance exceeds finalBalance by
                                // more than 9999. Example: a TDS balance of 50000 with a final
                                // balance of 40000 shows the tax, while a final balance of 40001
                                // shows "0".
                                if (TdsTransfer.GetBalanceTDS() > finalBalance + 9999)
                                {
                                    tbTaxValue.Text = Formatting.FormatNumberWithUnit(tax, Currency.IndianRupee, FormatingMode.DisplayZero);

                                }
                                else
                                {
                                    tbTaxValue.Text = "0";

                                }
                            }
                            else
                            {
                                // Projects the whole TDS balance moved into rupees minus tax,
                                // leaving TDS at 0.
                                tbRupees.Text = Formatting.FormatNumberWithUnit(TdsTransfer.GetBalanceRupees() + TdsTransfer.GetBalanceTDS() - tax, Currency.IndianRupee, FormatingMode.DisplayZero);

                                tbRupeesTDS.Text = Formatting.FormatNumberWithUnit(0, Currency.IndianRupee, FormatingMode.DisplayZero);

                            }
                        }
                       
                    }
                }
            }, null);

        }

        private void DisplayErrorPopup(Error errorCode)
        {
            System.Console.WriteLine (" error: " + errorCode.ToString());
            var errorCodeStr = errorCode.ToString();
            // Only this error gets a localized message; any other code is shown by its enum name.
            if (errorCode == Error.TdsWithdrawalRejectedBecauseMoneyInPlay)
            {
                errorCodeStr = Dic.Get("TdsWithdrawalRejectedBecauseMoneyInPlay");
            }
            WPFMessageBox.Show(this, errorCodeStr, Dic.Get("TdsTransferErrorTitle"));

        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // The commit repeats the direction and amount of the last preview. Updated balances
            // come from the server separately, and a successful response closes the window.
            if (_isMovingToTds)
            {
                OBROZO.Current.Send(new ClientMsg { Type = CyneNor.Server.ClientMsgType.TDSTransfer, Value = -_amountTransfer });
            }
            else
            {
                OBROZO.Current.Send(new ClientMsg { Type = CyneNor.Server.ClientMsgType.TDSTransfer, Value = 1 });
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            OBROZO.Current.OnServerMsg -= Current_OnServerMsg;
        }
    }
}
