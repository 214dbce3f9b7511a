/*
 * A WPF chip-reload panel that shows a player's balances, suggests a buy-in amount and checks the
 * typed amount before sending a BuyChips request for the table in Context. Display runs on the UI
 * dispatcher: it refreshes balances and labels, derives the ring buy-in limits from the big blind,
 * then writes a clamped amount into txtAmount. UpdateOkButtonStatus re-validates that amount
 * whenever it changes and controls the OK button. Context must be assigned before Display or any
 * click handler runs, because nearly every member dereferences it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CyneNorServer;
using CyneNor.wins;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucReload.xaml
    /// </summary>
    public partial class ucReload : UserControl
    {
        public ucReload()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Refills every caption from the Dic lookup. It is called on each Display, so labels
        /// follow the current language.
        /// </summary>
        private void Translate()
        {
            lblTitle.Text = Dic.Get("ReloadGetChips");
            lblTextAvailableMoney.Content = Dic.Get("GlobalAvailable");
            lblCurrentChipsText.Content = Dic.Get("ReloadCurrentChips");
            lblOtherTableText.Content = Dic.Get("ReloadOnOtherTables");
            lblTextEnterCredit.Content = Dic.Get("ReloadEnterCredit");
            lblTotalText.Content = Dic.Get("GlobalTotal");
            cmdCancel.Content = Dic.Get("GlobalCancel");
            cmdOk.Content = Dic.Get("GlobalOk");
            lblNotEnoughtCredit.Text = Dic.Get("ReloadNotEnoughCredit");
            cmdOpenCashier.Content = string.Format("{0}...", Dic.Get("ReloadOpenCashier"));
        }

        /// <summary>
        /// Only the setter is public; the panel reads its table, player, currency and summaries
        /// from here.
        /// </summary>
        public Table Context
        {
            private get;
            set;
        }
        
        /// <summary>
        /// The limits are total stack sizes that include chips already on the table, not amounts to
        /// buy. Display sets them as multiples of the big blind.
        /// </summary>
        public long BuyInMin
        {
            get;
            set;
        }
        public long BuyInMax
        {
            get;
            set;
        }
        public long BuyInDefault
        {
            get;
            set;
        }
        /// <summary>
        /// An amountProposed of 0 means the default buy-in and -1 means the maximum; any other
        /// value is a target stack total. The work is queued with BeginInvoke, so it runs on the UI
        /// thread after this method has returned.
        /// </summary>
        public void Display(long amountProposed)
        {
            Dispatcher.BeginInvoke((Action)(() =>
                                            {
                                                cmdOpenCashier.Visibility = Visibility.Collapsed;
                                                Translate();
                                                // A tournament that is not running hides the panel
                                                // and skips all amount computation.
                                                if(this.Context.IsTournament && !this.Context.Tour.Summary.IsRunning())
                                                {
                                                    Visibility = Visibility.Hidden;
                                                    return;
                                                }
                                                // client compute
                                                long moneyBalance = this.DisplayAvailableMoney();
                                                long currentChips = 0;
                                                Player me = Context.Me;
                                                if(me != null)
                                                {
                                                    currentChips = me.Money;
                                                }
                                                // Example: BB 20 with TakeSeatMin 50 gives a
                                                // BuyInMin of 1000 chips.
                                                this.BuyInMin = this.Context.SummaryRing.BB*this.Context.SummaryRing.TakeSeatMin;
                                                this.BuyInMax = this.Context.SummaryRing.BB*this.Context.SummaryRing.TakeSeatMax;
                                                this.BuyInDefault = this.Context.SummaryRing.BB*this.Context.SummaryRing.TakeSeatDefault;
                                                lblMin.Text = string.Format("{1}: {0}",
                                                                            Formatting.FormatNumberWithUnit(
                                                                                this.BuyInMin, this.Context.Currency,
                                                                                FormatingMode.WithoutCurrency),
                                                                            Dic.Get("GlobalMin"));
                                                lblMax.Text = string.Format("{1}: {0}",
                                                                            Formatting.FormatNumberWithUnit(
                                                                                this.BuyInMax, this.Context.Currency,
                                                                                FormatingMode.WithoutCurrency),
                                                                            Dic.Get("GlobalMax"));
                                                if(amountProposed == 0)
                                                {
                                                    amountProposed = BuyInDefault;
                                                }
                                                else if(amountProposed == -1)
                                                {
                                                    amountProposed = BuyInMax;
                                                }
                                                // The stack cannot exceed the cash balance plus the
                                                // chips held. Example: default 2000, balance 500,
                                                // chips 800 gives min(1300, 2000) = 1300.
                                                amountProposed = Math.Min(moneyBalance + currentChips, amountProposed);
                                                Util.SetVisible(divCurrentChips, currentChips > 0);
                                                Util.SetVisible(divTotal, currentChips > 0);
                                                if(currentChips > 0)
                                                {
                                                    // The target stack becomes an amount to buy by
                                                    // subtracting chips held, floored at 0. In the
                                                    // example, 1300 - 800 = 500.
                                                    amountProposed -= currentChips;
                                                    if(amountProposed < 0)
                                                    {
                                                        amountProposed = 0;
                                                    }
                                                    lblCurrentChips.Content =
                                                        Formatting.FormatNumber(currentChips, Context.Currency,
                                                                                       FormatingMode.VeryVeryCompact);
                                                }
                                                // Rounds down to a whole multiple of Context.Blind.
                                                // For example, 530 with Blind 20 becomes 520.
                                                if(amountProposed%Context.Blind != 0)
                                                {
                                                    amountProposed = amountProposed - (amountProposed%Context.Blind);
                                                }
                                                // set amount
                                                SetAmount(amountProposed);
                                                // The panel is shown only after the amount is
                                                // written, so the first validation sees the proposed
                                                // value.
                                                Visibility = Visibility.Visible;
                                                this.UpdateOkButtonStatus();
                                            }));
        }

        /// <summary>
        /// Returns the cash balance and also fills the "available" and "on other tables" labels.
        /// </summary>
        public long DisplayAvailableMoney()
        {
            long moneyBalance = OBROZO.Current.GetMoneyBalance(Context.Currency, AccountType.Money);
            lblAvailable.Content = Formatting.FormatNumberWithUnit(moneyBalance, Context.Currency,
                                                                          FormatingMode.VeryVeryCompact);
            long onOtherTable = OBROZO.Current.GetMoneyBalance(Context.Currency, AccountType.OnTables);
            if(Context.Me != null)
            {
                // The OnTables balance includes this table's stack, so it is subtracted to show
                // only the other tables.
                onOtherTable -= Context.Me.Money;
            }
            lblOtherTableValue.Content = Formatting.FormatNumberWithUnit(onOtherTable, Context.Currency,
                                                                                FormatingMode.VeryVeryCompact);
            Util.SetVisible(divOnTables, onOtherTable > 0);
            // A disabled OK button means the current text is invalid, so it is replaced with
            // BuyInDefault before validating again.
            if(!cmdOk.IsEnabled)
            {
                this.SetAmount(BuyInDefault);
            }
            this.UpdateOkButtonStatus();
            
            return moneyBalance;
        }

        /// <summary>
        /// Re-validates on each edit of the amount, so the button and the limit colors follow what
        /// is typed.
        /// </summary>
        private void txtAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateOkButtonStatus();
        }
        private long ParseNumber()
        {
            // The same parse feeds both the validation and the amount sent by cmdOk_Click, so the
            // checked value is the value sent.
            return Formatting.ParseNumber(this.txtAmount.Text, this.Context.Currency);
        }
        /// <summary>
        /// Sets the total label, colours the balance red when the amount exceeds the cash, and
        /// enables OK only for a valid amount.
        /// </summary>
        private void UpdateOkButtonStatus()
        {
            long me = 0;
            Player player = Context.Me;
            if (player != null)
            {
                me = player.Money;
            }
            // At a ring table with no seated player there is nothing to reload, so the panel
            // collapses.
            if(player == null && Context.Type == TableType.Ring)
            {
                Visibility = Visibility.Collapsed;
                return;
            }
            long chipsToBuy = ParseNumber();
            lblTotal.Content = Formatting.FormatNumberWithUnit(me + chipsToBuy, Context.Currency, FormatingMode.Default);
            long moneyBalance = OBROZO.Current.GetMoneyBalance(Context.Currency, AccountType.Money);
            
            lblAvailable.Foreground = (moneyBalance < chipsToBuy) ? Brushes.Red : Brushes.White;

            // For ring tables the stack after buying must lie within [BuyInMin, BuyInMax], the
            // cost must fit the balance and must be positive. Example: chips 800, limits 1000 and
            // 4000, typed 500 gives 1300, which is valid if the balance is at least 500.
            if (Context.Type == TableType.Ring)
            {
                bool condMin = (chipsToBuy + me >= this.BuyInMin);
                lblMin.Foreground = condMin ? Brushes.White : Brushes.Red;
                bool condMax = (chipsToBuy + me <= this.BuyInMax);
                lblMax.Foreground = condMax ? Brushes.White : Brushes.Red;
                
                cmdOk.IsEnabled = (moneyBalance >= chipsToBuy && condMin && condMax && chipsToBuy > 0);
                // The warning shows when the balance cannot reach the minimum stack. With the
                // numbers above it shows when the balance is below 1000 - 800 = 200.
                Util.SetVisible(divNotEnoughMoney, moneyBalance < (this.BuyInMin - me));
            }
            else
            {
                // Other table types need exactly the entry fee including the house fee, and that
                // fee must be covered by the balance.
                this.cmdOk.IsEnabled = ((moneyBalance >= chipsToBuy) && chipsToBuy == this.Context.Tour.Summary.EntryFeeWithHouseFee);
            }
        }
        
        private void cmdOk_Click(object sender, RoutedEventArgs e)
        {
            // Repeats the unseated ring-table guard from UpdateOkButtonStatus, so no request goes
            // out without a seated player.
            if((Context.Me == null) && (Context.Type == TableType.Ring))
            {
                return;
            }
            // The panel hides before the request is sent.
            Visibility = Visibility.Collapsed;
            OBROZO.Current.BuyChips(Context.Id, ParseNumber());
        }
        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling with an empty stack also sends NotSeat for this player; a player who
            // still has chips stays seated.
            if(Context.Me != null && Context.Me.Money == 0)
            {
                OBROZO.Current.ChangeStatus(Context.Id, PlayerStatus.NotSeat);
            }
            Visibility = Visibility.Collapsed;
        }

        private void cmdOpenCashier_Click(object sender, RoutedEventArgs e)
        {
            WinCashier.ShowCashier(Context.Currency, true, false);
        }
        private void lblMin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.SetAmount(this.BuyInMin);
        }
        private void lblMax_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Sets the amount that tops the stack up to exactly BuyInMax. The min label, by
            // contrast, sets BuyInMin without subtracting the chips held.
            this.SetAmount(this.BuyInMax - (this.Context.Me != null ? this.Context.Me.Money : 0));
        }
        private void SetAmount(long amt)
        {
            // Writes the amount without a currency symbol, so ParseNumber can read it back from
            // txtAmount.
            txtAmount.Text = Formatting.FormatNumber(amt, Context.Currency, FormatingMode.WithoutCurrency);
        }
    }
}
