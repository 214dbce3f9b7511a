namespace CyneNor.uc
{
  /// <summary>
  /// Interaction logic for ucMuck.xaml
  /// </summary>
  using System;
  using System.ComponentModel;
  using System.Timers;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;
  using System.Windows.Media.Animation;

  using CyneNorServer;

  /// <summary>
  /// Interaction logic for ucMuck.xaml
  /// </summary>
  public partial class ucMuck : UserControl
  {
    private Timer timer = new Timer();

    /// <summary>
    /// Initializes a new instance of the <see cref="ucMuck"/> class.
    /// </summary>
    public ucMuck()
    {
      this.InitializeComponent();
      if (!DesignerProperties.GetIsInDesignMode(this))
      {
        this.Translate();
      }
    }

    /// <summary>
    /// Translates this instance.
    /// </summary>
    private void Translate()
    {
      this.lblMuckTitle.Text = Dic.Get("TableMuckText");
      Util.AppropriateFont(this.lblMuckTitle, 8d, 12d, 310d);
      this.cmdHideCard.Content = Dic.Get("TableMuckMuck");
      this.cmdShowCard.Content = Dic.Get("TableMuckShow");
    }
    
    /// <summary>
    ///     Gets or sets the id table.
    /// </summary>
    /// <value>
    ///     The id table.
    /// </value>
    public int IdTable { get; set; }

    /// <summary>
    /// Gets or sets the hand number.
    /// </summary>
    /// <value>The hand number.</value>
    public long HandNumber { get; set; }

    /// <summary>
    ///     Affichage
    /// </summary>
    /// <param name="msg">The MSG.</param>
    /// <param name="handNumber">The hand number.</param>
    public void Display(ServerMsg msg, long handNumber)
    {
      this.IdTable = msg.IdTable;
      this.HandNumber = handNumber;
      if (SettingsUser.Current.AutoMuck ?? false)
      {
        this.cmdHideCard_Click(null, null);
        return;
      }

      Util.SetVisibleDispatch(this, true);
      var time = Math.Max(5, (int)msg.Value) * 1000;
      this.StartAnimation(time);
      this.timer.AutoReset = false;
      this.timer.Interval = time;
      this.timer.Elapsed -= this.timer_Elapsed;
      this.timer.Elapsed += this.timer_Elapsed;
      this.timer.Start();
    }

    private void timer_Elapsed(object sender, ElapsedEventArgs e)
    {
      Util.SetVisibleDispatch(this, false);
    }

    /// <summary>
    /// Handles the Click event of the cmdShowCard control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void cmdShowCard_Click(object sender, RoutedEventArgs e)
    {
      ((WebsocketConnection)OBROZO.Current).Send(ClientMsg.ShowCard(this.IdTable, this.HandNumber, true));
      Util.SetVisible(this, false);
    }

    /// <summary>
    /// Handles the Click event of the cmdHideCard control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void cmdHideCard_Click(object sender, RoutedEventArgs e)
    {
      ((WebsocketConnection)OBROZO.Current).Send(ClientMsg.ShowCard(this.IdTable, this.HandNumber, false));
      Util.SetVisibleDispatch(this, false);
    }

    /// <summary>
    /// Starts the animation.
    /// </summary>
    /// <param name="timeMs">Le temps.</param>
    private void StartAnimation(int timeMs)
    {
      TimeSpan ts = TimeSpan.FromMilliseconds(timeMs);
      Duration duration = new Duration(ts);

      this.divTimer.Dispatcher.BeginInvoke(
      new Action(
      () =>
        {
        Storyboard storyboard = new Storyboard();

        // Couleur
        ColorAnimationUsingKeyFrames ca = new ColorAnimationUsingKeyFrames();
        ca.Duration = duration;
        ca.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(0, 255, 0), KeyTime.FromPercent(0.00)));
        ca.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(255, 255, 0), KeyTime.FromPercent(0.50)));
        ca.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(255, 0, 0), KeyTime.FromPercent(1.00)));
        Storyboard.SetTargetProperty(ca, new PropertyPath("(Border.Background).(SolidColorBrush.Color)"));
        storyboard.Children.Add(ca);

        // Largeur
        DoubleAnimation da = new DoubleAnimation(300, 0, duration);
        Storyboard.SetTargetProperty(da, new PropertyPath("Width"));
        storyboard.Children.Add(da);

        storyboard.Begin(this.divTimer);
      }));
    }
  }
}
