using CyneNor;
using CyneNor.Server;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucRabbitHuntingOffer.xaml
    /// </summary>
    public partial class ucRabbitHuntingOffer : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes the ucRabbitHuntingOffer control and applies translations if not in design mode.
        /// </summary>
        public ucRabbitHuntingOffer()
        {
            InitializeComponent();

            timer = new Timer();

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Translate();
            }
        }

        /// <summary>
        /// Applies translations to UI text elements.
        /// </summary>
        private void Translate()
        {
            lblRabbitHuntingOfferTitle.Text = Dic.Get("TableRabbitHuntingOffer");
            cmdAcceptRabbitHunting.Content = Dic.Get("TableRabbitHunting");
            lblFree.Text = Dic.Get("GlobalFree");
        }

        private Timer timer; 

        /// <summary>
        /// Gets or sets the ID of the current table.
        /// </summary>
        public int IdTable { get; set; }

        /// <summary>
        /// Gets or sets the current hand number.
        /// </summary>
        public long HandNumber { get; set; }

        /// <summary>
        /// Gets or sets the flow direction for the currency symbol.
        /// </summary>
        public FlowDirection SymbolFlowDirection
        {
            get => symbolFlowDirection;
            set
            {
                if (symbolFlowDirection == value)
                    return;
                symbolFlowDirection = value;
                OnPropertyChanged();
            }
        }

        private FlowDirection symbolFlowDirection;

        /// <summary>
        /// Displays the rabbit hunting offer popup with updated values and animation.
        /// </summary>
        /// <param name="msg">Server message containing relevant info (e.g., duration).</param>
        /// <param name="table">Current table data.</param>
        /// <param name="rabbitHuntingFreeCounter">Remaining free rabbit hunting uses.</param>
        /// <param name="rabbitHuntingPrice">Cost of rabbit hunting in currency.</param>
        /// <param name="rabbitHuntingChargeCurrency">Currency used for the charge.</param>
        public void Display(ServerMsg msg, Table table, int rabbitHuntingFreeCounter, long rabbitHuntingPrice, Currency rabbitHuntingChargeCurrency)
        {
            this.IdTable = msg.IdTable;
            this.HandNumber = table.Info.HandNumber;

            Util.SetVisibleDispatch(this, true);
            Util.SetVisibleDispatch(rhPrice, rabbitHuntingFreeCounter == 0);
            this.SymbolFlowDirection = SettingsUser.Current.StacksInBBs || CurrencyInfo.GetCurrencyInfo(rabbitHuntingChargeCurrency).SymbolAfter
                ? FlowDirection.RightToLeft
                : FlowDirection.LeftToRight;

            lblAmount.Text = Formatting.FormatNumber(
                rabbitHuntingPrice,
                rabbitHuntingChargeCurrency,
                FormatingMode.DoNotDisplayFraction,
                table.BlindCurrent,
                SettingsUser.Current.StacksInBBs);

            lblAmountCurrency.Text = SettingsUser.Current.StacksInBBs
                ? "BB"
                : CurrencyInfo.GetCurrencyInfo(rabbitHuntingChargeCurrency)?.Symbol;

            Util.SetVisibleDispatch(rhFreeCounter, rabbitHuntingFreeCounter > 0);
            lblFreeCount.Text = rabbitHuntingFreeCounter.ToString();

            int time = Math.Max(5, (int)msg.Value) * 1000;

            StartAnimation(time);

            timer.AutoReset = false;
            timer.Interval = time;
            timer.Elapsed -= timer_Elapsed;
            timer.Elapsed += timer_Elapsed;
            timer.Start();
        }

        /// <summary>
        /// Called when the timer elapses. Hides the offer UI.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Util.SetVisibleDispatch(this, false);
        }

        /// <summary>
        /// Handles the acceptance of the rabbit hunting offer.
        /// </summary>
        private void cmdAcceptRabbitHunting_Click(object sender, RoutedEventArgs e)
        {
            OBROZO.Current.Send(ClientMsg.AcceptRabbitHunting(IdTable, HandNumber));
            Util.SetVisible(this, false);
        }

        /// <summary>
        /// Starts the visual timer animation for the given duration.
        /// </summary>
        /// <param name="timeMs">Duration in milliseconds.</param>
        private void StartAnimation(int timeMs)
        {
            var time = TimeSpan.FromMilliseconds(timeMs);
            var duration = new Duration(time);

            divTimer.Dispatcher.BeginInvoke(new Action(() =>
            {
                Storyboard storyboard = new Storyboard();

                var colorAnimation = new ColorAnimationUsingKeyFrames
                {
                    Duration = duration,
                    KeyFrames = new ColorKeyFrameCollection
                    {
                        new EasingColorKeyFrame(Color.FromRgb(0, 255, 0), KeyTime.FromPercent(0.0)),
                        new EasingColorKeyFrame(Color.FromRgb(255, 255, 0), KeyTime.FromPercent(0.5)),
                        new EasingColorKeyFrame(Color.FromRgb(255, 0, 0), KeyTime.FromPercent(1.0))
                    }
                };
                Storyboard.SetTargetProperty(colorAnimation, new System.Windows.PropertyPath("(Border.Background).(SolidColorBrush.Color)"));
                storyboard.Children.Add(colorAnimation);

                var widthAnimation = new DoubleAnimation(300, 0, duration);
                Storyboard.SetTargetProperty(widthAnimation, new System.Windows.PropertyPath("Width"));
                storyboard.Children.Add(widthAnimation);

                storyboard.Begin(divTimer);
            }));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the property that changed.</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
