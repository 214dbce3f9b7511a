/*
 * Shows the player's transaction history and balances in the real-money currency. The constructor
 * translates the labels, sets the money converter's currency and fills three balance labels. When
 * the window loads, it loads the Balance list. Each tab radio button's name maps to a type string,
 * which also toggles the balance column. PopulateDataGridAsync then reloads the grid from the REST
 * endpoint, showing a loading animation meanwhile and a no-items label when the list comes back
 * empty.
 */
using CyneNor.Converters;
using CyneNor.Models;
using CyneNor.Server;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace CyneNor.Win
{
    public partial class WinTransactionHistory : Window
    {
        /// <summary>
        /// Read once when the window is built and used for the converter and the three labels; the
        /// transaction query reads SettingsLocal.Current.RealMoney itself.
        /// </summary>
        private Currency _currency = SettingsLocal.Current.RealMoney;

        /// <summary>
        /// Values sent as the "type" query parameter; GetTransactionTypeForTab maps each tab name
        /// to one of them.
        /// </summary>
        public static class TransactionTypes
        {
            public const string Balance = "Balance";
            public const string Deposits = "Deposits";
            public const string Withdrawals = "Withdrawals";
            public const string CashGames = "CashGames";
            public const string Tournaments = "Tournaments";
            public const string Casino = "Casino";
            public const string Extra = "Extra";
        }

        public WinTransactionHistory()
        {
            InitializeComponent();
            // Makes XAML bindings resolve against this window's own members.
            this.DataContext = this;
            Translate();

            (this.FindResource("MoneyConverter") as MoneyConverter).Currency = _currency;
            lblBalance.Text = Formatting.FormatNumberWithUnit(OBROZO.Current
                .GetMoneyBalance(_currency, AccountType.CashAvailable), _currency, FormatingMode.DisplayZero);
            lblMoneyOnTables.Text = Formatting.FormatNumberWithUnit(OBROZO.Current
                .GetMoneyBalance(_currency, AccountType.CashOnTable), _currency, FormatingMode.DisplayZero);
            // Available is CashAvailable minus CashOnTable, for example 100 available and 30 on
            // tables shows 70, while lblBalance shows CashAvailable alone.
            lblMoneyAvailable.Text = Formatting.FormatNumberWithUnit(OBROZO.Current
                .GetMoneyBalance(_currency, AccountType.CashAvailable) -
                OBROZO.Current.GetMoneyBalance(_currency, AccountType.CashOnTable), _currency, FormatingMode.DisplayZero);
            this.Loaded += WinTransactionHistory_Loaded;
        }

        private void WinTransactionHistory_Loaded(object sender, RoutedEventArgs e)
        {
            Util.SubscribeWindowToAutoLogoff(this);
            // The first load is queued on the dispatcher with the Balance type directly, so it
            // skips GetTransactionTypeForTab and leaves colBalance as the XAML sets it.
            Dispatcher.InvokeAsync(async () => await PopulateDataGridAsync(TransactionTypes.Balance));
        }

        private void Translate()
        {
            this.Title = Dic.Get("TransactionHistory");

            colDate.Header = Dic.Get("GlobalDate");
            colType.Header = Dic.Get("GlobalType");
            colAmount.Header = Dic.Get("GlobalAmount");
            colBalance.Header = Dic.Get("Balance");

            lblBalanceTitle.Text = Dic.Get("Balance").ToUpper();
            lblMoneyOnTableTitle.Text = Dic.Get("LobbyOnTable");
            lblMoneyAvailableTitle.Text = Dic.Get("GlobalAvailable");
        }

        /// <summary>
        /// Requests up to 1000 entries from offset 0 and binds them as the grid source; the finally
        /// block hides the animation even when the request throws, and the exception still reaches
        /// the caller.
        /// </summary>
        private async Task PopulateDataGridAsync(string transactionType)
        {
            Util.SetVisible(tablesLoadingAnimation, true);
            Util.SetVisible(txtNoItems, false);
            try
            {
                var query = new Dictionary<string, string>
                {
                    { "type", transactionType },
                    { "currency", SettingsLocal.Current.RealMoney.ToString() },
                    { "offset", "0" },
                    { "limit", "1000" }
                };
                var response = await Services.RestApiClientService.Current.GetAsyncRaw<TransactionResponse>("v1/player/transactions/get", query, true);
                var transactions = response?.Transactions;
                dgTransactions.ItemsSource = transactions;
                // The no-items label shows only for a non-null empty list; a null response leaves
                // the grid empty with no message.
                Util.SetVisible(txtNoItems, transactions != null && transactions.Count() == 0);
            }
            finally
            {
                Util.SetVisible(tablesLoadingAnimation, false);
            }
        }

        private async void tabButton_Checked(object sender, RoutedEventArgs e)
        {
            // Checked is routed, so e.Source is used to find which radio button fired; any other
            // source or an unknown name loads nothing.
            var radioButton = e.Source as RadioButton;
            if (radioButton is RadioButton)
            {
                string transactionType = GetTransactionTypeForTab(radioButton.Name);
                if (transactionType != null)
                {
                    await PopulateDataGridAsync(transactionType);
                }
            }
        }

        private string GetTransactionTypeForTab(string tabName)
        {
            // Runs before the mapping, so colBalance is hidden for every name except tabBalance,
            // unknown names included.
            var showBalance = tabName == "tabBalance";
            Util.SetVisible(colBalance, showBalance);

            switch (tabName)
            {
                case "tabBalance":
                    return TransactionTypes.Balance;
                case "tabDeposits":
                    return TransactionTypes.Deposits;
                case "tabWithdrawals":
                    return TransactionTypes.Withdrawals;
                case "tabCashGames":
                    return TransactionTypes.CashGames;
                case "tabTournaments":
                    return TransactionTypes.Tournaments;
                case "tabCasino":
                    return TransactionTypes.Casino;
                case "tabExtra":
                    return TransactionTypes.Extra;
                default:
                    return null;
            }
        }
    }
}
