/*
 * Lets the user send an amount in one of the configured currencies to another player by name. The
 * constructor fills the currency list in the same order as SettingsLocal.Current.Currencies, so
 * the selected index maps straight back to a currency, and offers recently used names. A click
 * validates the input, remembers the currency, disables the button and sends a TransferMoney
 * message. Server messages are received only between Loaded and Unloaded. A successful response
 * moves the name to the front of a three-entry recent list, saves it and closes the window, while
 * a failed one shows the server's text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CyneNor.Server;

namespace CyneNor
{
    public partial class WinTransfer : Window
    {
        /// <summary>
        /// Set on each transfer click and read when formatting limit amounts from an error reply,
        /// so it always holds the currency of the latest request.
        /// </summary>
        private Currency _currency;

        public WinTransfer()
        {
            InitializeComponent();
            lstError.Text = string.Empty;

            foreach (Currency c in SettingsLocal.Current.Currencies)
            {
                lstCurrency.Items.Add(CyneNor.Server.Formatting.FormatCurrency(c));
            }

            // cmdTransfer_Click indexes the currency settings with this index, so the list order
            // must match them.
            lstCurrency.SelectedIndex = 0;
            txtName.Focus();

            List<string> playerNames = SettingsUser.Current.TransferNames;
            if (playerNames != null)
            {
                foreach (string name in playerNames)
                {
                    lstPlayerName.Items.Add(name);
                }
            }
            else
            {
                lstPlayerName.Visibility = Visibility.Collapsed;
            }

            // Localized string.
            cmdTransfer.Content = Title = Dic.Get("CashierTransfer", null);
            lblTitle.Text = Dic.Get("CashierTransferToAnotherPlayer", null);
            lblPlayerName.Text = Dic.Get("LobbyPlayerName", null);
            lblAmount.Text = Dic.Get("CashierAmount", null);
            lstNoteTitle.Content = Dic.Get("CashierTransferNote", null);
        }

        private void cmdTransfer_Click(object sender, RoutedEventArgs e)
        {
            lstError.Text = string.Empty;

            // Trimmed so surrounding spaces are neither sent nor saved in the recent list.
            string playerName = txtName.Text.Trim();
            if (string.IsNullOrWhiteSpace(playerName))
            {
                lstError.Text = "Name of the player to send to money is missing.";
                return;
            }

            string amount = txtAmount.Text;
            if (string.IsNullOrWhiteSpace(amount))
            {
                lstError.Text = "Amount of money to be transfer is missing.";
                return;
            }

            _currency = SettingsLocal.Current.Currencies[lstCurrency.SelectedIndex];
            long n = CyneNor.Server.Formatting.ParseNumber(amount, _currency);
            if (n <= 0)
            {
                lstError.Text = "Amount of money must be positive";
                return;
            }

            // Stays disabled until a TransferMoneyResponse arrives, so a second request cannot go
            // out while one is pending.
            cmdTransfer.IsEnabled = false;
            // Value carries the parsed amount, Value2 the currency as its numeric enum value, Str1
            // the recipient and Str2 the optional note.
            OBROZO.Current.Send(new ClientMsg
            {
                Type = ClientMsgType.TransferMoney,
                Value = n,
                Value2 = (long)_currency,
                Str1 = playerName,
                Str2 = txtNote.Text.Trim()
            });
        }

        private void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
        {
            if (msg.Type == ServerMsgType.Error)
            {
                // Value carries the error code; only the two P2P transfer errors are handled here,
                // and other codes pass through untouched.
                switch ((Error)(int)msg.Value)
                {
                    case Error.TransferP2PDisabled:
                        msg.Handled();
                        WPFMessageBox.Show(this, Dic.Get("TransferP2PDisabled", null),
                            Dic.Get("CashierTransferToAnotherPlayer", null), MessageBoxButton.OK, MessageBoxImage.Stop);
                        break;
                    case Error.TransferP2PLimitExceeding:
                        // Value2 and Value3 fill the two placeholders of the localized limit text,
                        // formatted in the last requested currency, and the second drops zero
                        // decimals.
                        WPFMessageBox.Show(this, string.Format(Dic.Get("TransferP2PLimit", null),
                            CyneNor.Server.Formatting.FormatNumberWithUnit(msg.Value2, _currency, FormatingMode.None),
                            CyneNor.Server.Formatting.FormatNumberWithUnit(msg.Value3, _currency, FormatingMode.SkipDecimalIfZero)),
                            Dic.Get("CashierTransferToAnotherPlayer", null), MessageBoxButton.OK, MessageBoxImage.Stop);
                        msg.Handled();
                        break;
                }
            }

            if (msg.Type == ServerMsgType.TransferMoneyResponse)
            {
                // The response handling touches controls, so it is queued onto the window's
                // dispatcher.
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        cmdTransfer.IsEnabled = true;
                        if (msg.Value == (long)Error.NoError)
                        {
                            // Save name in MRU list.
                            List<string> playerNames = SettingsUser.Current.TransferNames;
                            if (playerNames == null)
                            {
                                playerNames = new List<string>();
                            }

                            string playerName = txtName.Text.Trim();
                            // Removing before inserting keeps each name once, so a repeat moves to
                            // the front, e.g. [B, A, C] after a transfer to A becomes [A, B, C].
                            playerNames.Remove(playerName);
                            playerNames.Insert(0, playerName);

                            // Only one name is added per success, so removing index 3 caps the
                            // list at three by dropping the oldest, e.g. [D, A, B, C] loses C.
                            if (playerNames.Count > 3)
                            {
                                playerNames.RemoveAt(3);
                            }

                            SettingsUser.Current.TransferNames = playerNames;
                            SettingsUser.Current.Save();

                            Close();
                        }
                        else
                        {
                            lstError.Text = msg.Text;
                        }
                    }));
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Pairing this with the removal on Unloaded stops the shared client from delivering
            // messages to the window, or holding a reference to it, after it closes.
            OBROZO.Current.OnServerMsg += Current_OnServerMsg;
        }

        private void Window_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            OBROZO.Current.OnServerMsg -= Current_OnServerMsg;
        }

        private void lstPlayerName_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Copies the chosen recent name into the box that the transfer click reads.
            txtName.Text = ((ComboBox)sender).SelectedItem.ToString();
        }
    }
}
