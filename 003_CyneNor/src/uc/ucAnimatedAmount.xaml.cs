/*
 * Shows a hand result as a colored, signed amount. Show writes the currency symbol (or "BB" when
 * stacks are shown in big blinds), the unsigned formatted value and a separate sign, then plays a
 * win or loss sound. SymbolFlowDirection is raised through INotifyPropertyChanged so the layout
 * can follow it. It is RightToLeft in BB mode or when the currency puts its symbol after the
 * amount.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using static CyneNor.Server.Formatting;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucAnimatedAmount.xaml
    /// </summary>
    public partial class ucAnimatedAmount : UserControl, INotifyPropertyChanged
    {
        public ucAnimatedAmount()
        {
            InitializeComponent();
             
            // Making the control its own DataContext lets bindings with no explicit source resolve
            // against its properties, such as SymbolFlowDirection.
            this.DataContext = this;
        }
        private FlowDirection _symbolFlowDirection;

        public FlowDirection SymbolFlowDirection
        {
            get => _symbolFlowDirection;
            set
            {
                // Skips the notification when the value is unchanged, so a repeated Show with the
                // same direction raises no PropertyChanged.
                if (_symbolFlowDirection == value) return;
                _symbolFlowDirection = value;
                OnPropertyChanged(nameof(SymbolFlowDirection));
            }
        }

        public void Show(long amount, Table context)
        {
            this.Visibility = Visibility.Visible;

            var mode = CyneNor.Server.FormatingMode.DoNotDisplayFraction;

            SymbolFlowDirection = SettingsUser.Current.StacksInBBs
                ? FlowDirection.RightToLeft
                : CyneNor.Server.CurrencyInfo.GetCurrencyInfo(context.CurrencyPlay).SymbolAfter
                    ? FlowDirection.RightToLeft
                    : FlowDirection.LeftToRight;

            this.txtCurrency.Text = SettingsUser.Current.StacksInBBs ? "BB" : CyneNor.Server.CurrencyInfo.GetCurrencyInfo(context.CurrencyPlay)?.Symbol;
            // The value is formatted from its absolute size because the sign lives in txtSign. For
            // -1500 the text is built from 1500 and the sign is "-".
            this.txtValue.Text = CyneNor.Server.Formatting.FormatNumber(Math.Abs(amount), context.CurrencyPlay, mode, context.BlindCurrent, SettingsUser.Current.StacksInBBs);

            // Only a strictly positive amount counts as a win. Zero falls to the red "-" branch
            // and plays the loss sound.
            if (amount > 0)
            {
                SoundPlay.Play(SoundName.ChipsWon);

                this.txtCurrency.Foreground = Brushes.Lime;
                this.txtValue.Foreground = Brushes.Lime;
                this.txtSign.Foreground = Brushes.Lime;

                this.txtSign.Text = "+";
            }
            else
            {
                SoundPlay.Play(SoundName.ChipsLost);

                this.txtCurrency.Foreground = Brushes.Red;
                this.txtValue.Foreground = Brushes.Red;
                this.txtSign.Foreground = Brushes.Red;

                this.txtSign.Text = "-";
            }

        }



        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
