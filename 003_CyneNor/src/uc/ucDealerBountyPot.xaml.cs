/*
 * Shows the dealer bounty amount on a table, written either in the table currency or in big
 * blinds, and animates the amount and the control's position. SetBountyPot animates the
 * AmountDisplay dependency property. Each value the animation produces goes through its change
 * callback into SetText, which formats the number and symbol. MoveTo slides the control across its
 * Canvas. When the move finishes, the control hides itself, resets the amount to zero and raises
 * OnMove. Saving user settings reformats the current amount, so switching to or from big-blind
 * mode takes effect at once.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using CyneNor.Server;
using CyneNor.Services;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucDealerBountyPot.xaml
    /// </summary>
    public partial class ucDealerBountyPot : UserControl, INotifyPropertyChanged
    {
        public ucDealerBountyPot()
        {
            InitializeComponent();
            Translate();
            DataContext = this;
            // Subscribing in the constructor and again on Loaded (after first removing) keeps
            // exactly one subscription even when the control is unloaded and loaded again.
            SettingsUser.Current.SettingsUserSaving += Current_SettingsUserSaving;
            Loaded += (s, e) =>
            {
                SettingsUser.Current.SettingsUserSaving -= Current_SettingsUserSaving;
                SettingsUser.Current.SettingsUserSaving += Current_SettingsUserSaving;
            };
            Unloaded += (s, e) => SettingsUser.Current.SettingsUserSaving -= Current_SettingsUserSaving;
        }

        void Current_SettingsUserSaving(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SetText(AmountDisplay);
        }

        void Translate()
        {
            txtDealerBounty.Text = Dic.Get("TableDealerBounty") + ":";
        }

        public delegate void OnMoveHandler(object sender, EventArgs e);
        public event OnMoveHandler OnMove;

        // Data

        public int IdPlayer
        {
            get;
            set;
        }

        public long AmountAwarded
        {
            get;
            set;
        }

        public long AmountDisplay
        {
            get { return (long)GetValue(AmountDisplayProperty); }
            set { SetValue(AmountDisplayProperty, value); }
        }

        /// <summary>
        /// The change callback runs for every animated frame value, not only for final values, so
        /// the text follows the count-up.
        /// </summary>
        public static readonly DependencyProperty AmountDisplayProperty = DependencyProperty.Register("AmountDisplay", typeof(long), typeof(uc.ucDealerBountyPot), new PropertyMetadata(new PropertyChangedCallback(OnAmountDisplayChange)));

        public static void OnAmountDisplayChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            long newAmount = (long)e.NewValue;

            (d as uc.ucDealerBountyPot).SetText(newAmount);
        }

        public Currency Currency
        {
            get;
            set;
        }

        public Table Context
        {
            get;
            set;
        }

        /// <summary>
        /// Raises PropertyChanged only on a real change, so SetText can assign it on every frame
        /// without flooding listeners.
        /// </summary>
        private FlowDirection symbolFlowDirection = FlowDirection.LeftToRight;

        public FlowDirection SymbolFlowDirection
        {
            get
            {
                return symbolFlowDirection;
            }

            set
            {
                if (symbolFlowDirection == value)
                    return;
                symbolFlowDirection = value;
                OnPropertyChanged("SymbolFlowDirection");
            }
        }

        void SetText(long amount)
        {
            FlowDirection flowDirection = FlowDirection.LeftToRight;
            // Right-to-left ordering is used when the symbol should follow the number: always in
            // big-blind mode, or when the currency places its symbol after the amount.
            if (SettingsUser.Current.StacksInBBs || CurrencyInfo.GetCurrencyInfo(Currency).SymbolAfter)
            {
                flowDirection = FlowDirection.RightToLeft;
            }
            SymbolFlowDirection = flowDirection;
            // Reads Context.Blind, so Context must be set before any amount is shown or settings
            // are saved; Context is needed even when not in big-blind mode.
            string numberStr = Formatting.FormatNumber(amount, Currency, FormatingMode.DisplayZero, Context.Blind, SettingsUser.Current.StacksInBBs);
            // In big-blind mode the symbol is the literal "BB " (with a trailing space) instead of
            // the currency symbol.
            string symbol = SettingsUser.Current.StacksInBBs ? "BB " : CurrencyInfo.GetCurrencyInfo(Currency)?.Symbol;
            txtDealerBountyValue.Text = numberStr;
            txtBountyCurrency.Text = symbol;
        }

        public void SetBountyPot(long newAmount, bool instant = true)
        {
            // With instant the duration is zero, so the value jumps straight to newAmount;
            // otherwise it counts from the current AmountDisplay, e.g. 100 to 500 over one second.
            int animSeconds = 1;
            if (instant == true)
                animSeconds = 0;

            Storyboard sbChipsAmount = new Storyboard();
            Storyboard.SetTargetProperty(sbChipsAmount, new PropertyPath("AmountDisplay"));

            Int64Animation animation = new Int64Animation(AmountDisplay, newAmount, new Duration(TimeSpan.FromSeconds(animSeconds)));

            sbChipsAmount.Children.Add(animation);
            sbChipsAmount.Begin(this);
        }

        // Animation

        public static TimeSpan TimeSpanAnimationMovePotToWinner = TimeSpan.FromSeconds(SettingsLocal.Current.TimeWaitWinnerOfPot / 9.0);

        public void MoveTo(double left, double top)
        {
            // An unset Canvas position reads as NaN, and an animation cannot start from NaN, so an
            // explicit 0 is set first.
            if (double.IsNaN(Canvas.GetLeft(this)))
                Canvas.SetLeft(this, 0);
            if (double.IsNaN(Canvas.GetTop(this)))
                Canvas.SetTop(this, 0);

            Storyboard sbMaster = new Storyboard();
            sbMaster.Completed += sbMaster_Completed;

            // Both target values are absolute Canvas coordinates, not offsets. If both are 0, the
            // master storyboard is empty, completes almost at once and only runs the
            // hide-and-reset step.
            if (left != 0 || top != 0)
            {
                Storyboard sbLeft = new Storyboard();
                sbMaster.Children.Add(sbLeft);
                Storyboard.SetTargetProperty(sbLeft, new PropertyPath("(Canvas.Left)"));
                // Each axis waits one move duration before starting and then runs for one more, so
                // the whole move takes twice TimeSpanAnimationMovePotToWinner.
                sbLeft.BeginTime = TimeSpanAnimationMovePotToWinner;

                // FillBehavior.Stop drops the animated value at the end, so the control returns to
                // its old Canvas position; it is hidden in sbMaster_Completed at that moment.
                DoubleAnimation animLeft = new DoubleAnimation(left, new Duration(TimeSpanAnimationMovePotToWinner), FillBehavior.Stop);
                animLeft.EasingFunction = new CircleEase { EasingMode = EasingMode.EaseInOut };
                sbLeft.Children.Add(animLeft);

                Storyboard sbTop = new Storyboard();
                sbMaster.Children.Add(sbTop);
                Storyboard.SetTargetProperty(sbTop, new PropertyPath("(Canvas.Top)"));
                sbTop.BeginTime = TimeSpanAnimationMovePotToWinner;

                DoubleAnimation animTop = new DoubleAnimation(top, new Duration(TimeSpanAnimationMovePotToWinner), FillBehavior.Stop);
                // The horizontal axis eases in and out while the vertical one only eases in, so
                // the control follows a curved path instead of a straight line.
                animTop.EasingFunction = new CircleEase { EasingMode = EasingMode.EaseIn };
                sbTop.Children.Add(animTop);
            }

            sbMaster.Begin(this);
        }

        /// <summary>
        /// Read from application resources once per instance at construction, so
        /// BlinkAnimationShort must already be registered then.
        /// </summary>
        private readonly Storyboard blinkAnimation = Application.Current.Resources["BlinkAnimationShort"] as Storyboard;

        public void Blink()
        {
            blinkAnimation.Begin(root);
        }

        void sbMaster_Completed(object sender, EventArgs e)
        {
            Visibility = Visibility.Collapsed;
            // Resets the amount instantly so the control is empty when it is shown again; OnMove
            // is raised only after this reset.
            SetBountyPot(0, true);

            OnMove?.Invoke(this, e);
        }

        #region
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

    }
}
