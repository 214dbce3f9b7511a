/*
 * A WPF control that shows a chip amount as up to four chip stacks plus a formatted text label,
 * and can animate itself across a canvas. SetAmount splits the raw amount into stack counts, then
 * animates the AmountDisplay and AmountDisplayExtra dependency properties. Each change of either
 * property calls SetText, which formats the label. Both paths read Context for currency and blind,
 * so SetContext has to supply a Table before amounts are set. MoveTo slides the control in one or
 * two legs; when it finishes, the control hides, zeroes its amount, raises OnMove and plays a coin
 * sound.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using CyneNor.Server;

namespace CyneNor.uc {
  /// <summary>
  ///   Interaction logic for ucAmount.xaml
  /// </summary>
  public partial class ucAmount : INotifyPropertyChanged {
    /// <summary>
    /// Index 0 holds ucStack4 and index 3 holds ucStack1; both breakdown branches in SetAmount fill
    /// stacks starting from index 0.
    /// </summary>
    private readonly List<ucStack> _stacks = new List<ucStack>();
    private FlowDirection symbolFlowDirection;

    public ucAmount() {
      InitializeComponent();
      DataContext = this;
      _stacks.Add(ucStack4);
      _stacks.Add(ucStack3);
      _stacks.Add(ucStack2);
      _stacks.Add(ucStack1);
      // Loaded removes the handler before adding it, so a control that is unloaded and loaded
      // again stays subscribed exactly once; Unloaded detaches it from the shared settings object.
      SettingsUser.Current.SettingsUserSaving += Current_SettingsUserSaving;
      Loaded += (s, e) => {
        SettingsUser.Current.SettingsUserSaving -= Current_SettingsUserSaving;
        SettingsUser.Current.SettingsUserSaving += Current_SettingsUserSaving;
      };
      Unloaded += (s, e) => SettingsUser.Current.SettingsUserSaving -= Current_SettingsUserSaving;
      // Stays hidden until the first SetText call makes it visible.
      borderPot.Visibility = Visibility.Hidden;
      // Hand-logging mode hides the chip stacks and leaves only a high-contrast text label.
      if (HandLogger.EnableHandLogging) {
        canvasStacks.Visibility = Visibility.Collapsed;
        borderPot.Background = Brushes.Black;
        lblAmount.Foreground = Brushes.Cyan;
        lblAmount.FontSize = 14;
      }
    }

    /// <summary>
    /// Redraws the label from the values currently displayed, so a saved setting such as
    /// StacksInBBs shows without a new amount.
    /// </summary>
    private void Current_SettingsUserSaving(object sender, CancelEventArgs e) {
      SetText(AmountDisplay, AmountDisplayExtra);
    }

    public delegate void OnMoveHandler(object sender, EventArgs e);

    public event OnMoveHandler OnMove;

    /// <summary>
    /// These spans are computed once, when the type is first used, so later changes to
    /// SettingsLocal do not affect them. If TimeWaitWinnerOfPot were 3 seconds, the first move leg
    /// would last 1 s and the second 0.75 s.
    /// </summary>
    public static TimeSpan TimeSpanAnimationMoveChips = TimeSpan.FromSeconds(SettingsLocal.Current.TimeWaitMoveChipsToPot / 2.0);
    public static TimeSpan TimeSpanAnimationMoveChipsToWinner =
      TimeSpan.FromSeconds(SettingsLocal.Current.TimeWaitWinnerOfPot / 3.0);
    public static TimeSpan TimeSpanAnimationMoveChipsToWinner2ndHalf =
      TimeSpan.FromSeconds(SettingsLocal.Current.TimeWaitWinnerOfPot / 4.0);

    /// <summary>
    /// Canvas.GetLeft and GetTop return NaN while no position has been set on the control.
    /// </summary>
    public Point OriginalPosition => new Point(Canvas.GetLeft(this), Canvas.GetTop(this));

    public Server.PlayerHand WinInfo { get; set; }

    public Table Context { get; set; }

    /// <summary>
    /// PropertyChanged is raised only when the value actually changes.
    /// </summary>
    public FlowDirection SymbolFlowDirection {
      get => symbolFlowDirection;
      set {
        if (symbolFlowDirection == value) return;
        symbolFlowDirection = value;
        OnPropertyChanged();
      }
    }

    public void SetContext(Table table, int seatIndex = -1) {
      Context = table;
      SeatIndex = seatIndex;
    }

    public int SeatIndex { get; set; }

    private bool _displayTextForPot;

    [System.ComponentModel.Description("Display the text in white bellow the chipds")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.DefaultValue(false)]
    public bool DisplayTextForPot {
      get { return _displayTextForPot; }
      set {
        _displayTextForPot = value;
        if (value) lblAmount.Visibility = Visibility.Hidden;
      }
    }

    private bool _flip;

    [System.ComponentModel.Description("Display chip in a different angle")]
    [System.ComponentModel.Browsable(true)]
    public bool Flip {
      get => _flip;

      // Mirrors the layout: the pot border and the stacks canvas swap alignment and exchange their
      // left and right margins.
      set {
        if (_flip == value) return;
        _flip = value;

        borderPot.HorizontalAlignment = _flip ? HorizontalAlignment.Right : HorizontalAlignment.Left;
        borderPot.Margin = _flip ? new Thickness(0, 15, 40, 0) : new Thickness(40, 15, 0, 0);

        canvasStacks.HorizontalAlignment = _flip ? HorizontalAlignment.Right : HorizontalAlignment.Left;
        canvasStacks.Margin = _flip ? new Thickness(60, 0, 0, 0) : new Thickness(0, 0, 60, 0);
      }
    }


    /// <summary>
    /// Pack URI base for chip images stored in the chips assembly under Images/Chips.
    /// </summary>
    private static string Pathbase = "pack://application:,,,/" + SettingsProgram.ChipsAssemblyName + ";component/Images/Chips/";

    /// <summary>
    /// In the blind-based breakdown, the position of a count in the reversed GetStack list selects
    /// the image here.
    /// </summary>
    private static readonly System.Windows.Media.Imaging.BitmapImage[] Colors = new[] {
      Util.SafeCreateBitmapImage(new Uri(Pathbase + "white.png")),
      Util.SafeCreateBitmapImage(new Uri(Pathbase + "red.png")),
      Util.SafeCreateBitmapImage(new Uri(Pathbase + "yellow.png")),
      Util.SafeCreateBitmapImage(new Uri(Pathbase + "black.png")),
      Util.SafeCreateBitmapImage(new Uri(Pathbase + "purple.png")),
      Util.SafeCreateBitmapImage(new Uri(Pathbase + "blue.png")),
      Util.SafeCreateBitmapImage(new Uri(Pathbase + "marron.png")),
      Util.SafeCreateBitmapImage(new Uri(Pathbase + "steal.png")),
      Util.SafeCreateBitmapImage(new Uri(Pathbase + "teal.png")),
      Util.SafeCreateBitmapImage(new Uri(Pathbase + "pink.png")),
      Util.SafeCreateBitmapImage(new Uri(Pathbase + "green2.png")),
      Util.SafeCreateBitmapImage(new Uri(Pathbase + "brown.png")),
      Util.SafeCreateBitmapImage(new Uri(Pathbase + "brown2.png")),
      Util.SafeCreateBitmapImage(new Uri(Pathbase + "green.png"))
    };


    /// <summary>
    /// The last target amount passed to SetAmount, not the value currently shown while the count-up
    /// animation runs.
    /// </summary>
    public long Amount { get; set; }

    public void SetAmount(long newAmount, long newExtraAmount = 0, bool instant = false) {
      // Calls from other threads are posted to the UI dispatcher at background priority. There
      // they wait 150 ms and retry with the same arguments.
      if (Dispatcher.Thread != System.Threading.Thread.CurrentThread) {
        Dispatcher.BeginInvoke(new Action(async () => {
          await Task.Delay(150);
          SetAmount(newAmount, newExtraAmount, instant);
        }), DispatcherPriority.Background);
        return;
      }

      // The extra amount is compared with the currently displayed AmountDisplayExtra, not with a
      // stored target; instant forces a full refresh.
      if (newAmount == Amount && newExtraAmount == AmountDisplayExtra && !instant) return;

      // The control is hidden when both the amount and the extra amount are zero.
      Util.SetVisible(this, newAmount != 0 || newExtraAmount != 0);

      var animationTime = TimeSpanCountChips;

      // Stacks are rebuilt only when the main amount changes; a change to the extra amount only
      // animates the text.
      if (newAmount != Amount)
        if (SettingsUser.ChipMode == 2) {
          // ChipMode 2 converts the raw amount to a currency value and breaks it down greedily
          // over FixValueChips, from the last entry to the first. If the denominations met were
          // 100, 25, 5 and 1, a value of 137 gives 1×100, 1×25, 2×5 and 2×1.
          var value = Formatting.RawNumberToDecimalForCurrency(newAmount, Context.CurrencyPlay);
          Formatting.CurrencyConversion(Context.CurrencyPlay, value, out Currency _, out value);

          var compact = new List<DemoninationCount>();
          for (var i = Stacks.FixValueChips.Length - 1; i >= 0; i--) {
            var denomination = Stacks.FixValueChips[i];
            var count = (long)(value / denomination);
            if (count > 0) compact.Add(new DemoninationCount(denomination, (int)count));

            value -= count * denomination;
            // At most four denominations are kept; any value left after the fourth does not appear
            // in the stacks.
            if (compact.Count >= _stacks.Count) break;
          }

          // Centres the used stacks. With 2 denominations the offset is 1, so compact[0] goes to
          // _stacks[1] and compact[1] to _stacks[2], while _stacks[3] and _stacks[0] are zeroed.
          var offset = (_stacks.Count - compact.Count) / 2;
          for (var i = 0; i < _stacks.Count; i++) {
            var index = (i + offset) % _stacks.Count;
            var stack = _stacks[index];

            if (compact.Count <= i) {
              // Unused stacks are always cleared instantly, whatever instant says.
              stack.SetAmount(0, true);
            }
            else {
              var demonination = compact[i];
              // Values below 1 use two invariant decimals (0.25 gives chip0.25.png); other values
              // use their integer part (5 gives chip5.png).
              var colorIndex = demonination.Denomination < 1.0M
                ? demonination.Denomination.ToString("N2", CultureInfo.InvariantCulture)
                : ((int)demonination.Denomination).ToString("D");

              stack.SetChipImage(Util.SafeCreateBitmapImage(new Uri(Pathbase + "chip" + colorIndex + ".png")));
              stack.SetAmount(demonination.Count, instant);
            }
          }
        }
        else {
          // The other mode takes per-colour counts from GetStack for the current blind and
          // reverses them. Each positive count then fills the next free stack.
          List<int> numbers = Stacks.GetStack(newAmount, this.Context.BlindCurrent);
          numbers.Reverse();

          int colorIndex = 0;
          var enumerator = _stacks.GetEnumerator();
          enumerator.MoveNext();
          foreach (var number in numbers) {
            if (number > 0) {
              if (enumerator.Current == null) return;
              enumerator.Current.SetChipImage(Colors[colorIndex]);
              enumerator.Current.SetAmount(number, instant);
              // Once all four stacks are used, the remaining counts are dropped.
              if (!enumerator.MoveNext()) break;
            }

            // The colour index advances for zero counts too, so each colour stays tied to its
            // position in the list rather than to a stack.
            colorIndex++;
            if (colorIndex >= Colors.Length) break;
          }

          // After MoveNext fails, the List enumerator's Current is null, which ends this loop that
          // clears the stacks left over.
          while (enumerator.Current != null) {
            enumerator.Current.SetAmount(0, instant);
            enumerator.MoveNext();
          }
        }

      // The count-up runs only when the amount grows; decreases, zero, instant updates and hand
      // logging jump straight to the new value.
      if (newAmount == 0 || newAmount < Amount || instant || HandLogger.EnableHandLogging)
        animationTime = TimeSpan.Zero;

      // Animates AmountDisplay from its shown value to the target over 100 ms, and each animated
      // step calls SetText through the property callback.
      var sb = new Storyboard();
      Storyboard.SetTarget(sb, this);
      Storyboard.SetTargetProperty(sb, new PropertyPath("AmountDisplay"));
      var animation = new Int64Animation(AmountDisplay, newAmount, new Duration(animationTime));
      sb.Children.Add(animation);
      sb.Begin();

      // Amount is stored only after the animation has started, so the early-return check uses the
      // new target on the next call.
      Amount = newAmount;
      SetAmountExtra(newExtraAmount);
    }

    private class DemoninationCount {
      public decimal Denomination;
      public int Count;

      public DemoninationCount(decimal denomination, int count) {
        Denomination = denomination;
        Count = count;
      }
    }

    /// <summary>
    /// Only a zero target or hand logging makes this jump; unlike the main amount, a decrease still
    /// animates.
    /// </summary>
    public void SetAmountExtra(long newExtraAmount) {
      var animationTime = TimeSpanCountChips;

      if (newExtraAmount == 0 || HandLogger.EnableHandLogging)
        animationTime = TimeSpan.Zero;

      var sb = new Storyboard();
      Storyboard.SetTarget(sb, this);
      Storyboard.SetTargetProperty(sb, new PropertyPath("AmountDisplayExtra"));
      var animation = new Int64Animation(AmountDisplayExtra, newExtraAmount, new Duration(animationTime));
      sb.Children.Add(animation);
      sb.Begin();
    }

    public static readonly DependencyProperty AmountDisplayProperty =
      DependencyProperty.Register("AmountDisplay", typeof(long), typeof(ucAmount),
        new PropertyMetadata(OnAmountDisplayChange));

    public long AmountDisplay {
      get => (long) GetValue(AmountDisplayProperty);

      set => SetValue(AmountDisplayProperty, value);
    }

    /// <summary>
    /// Combines the new main value with the extra value currently displayed.
    /// </summary>
    public static void OnAmountDisplayChange(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var newValue = (long) e.NewValue;
      (d as ucAmount).SetText(newValue, (d as ucAmount).AmountDisplayExtra);
    }

    public static readonly DependencyProperty AmountDisplayExtraProperty =
      DependencyProperty.Register("AmountDisplayExtra", typeof(long), typeof(ucAmount),
        new PropertyMetadata(OnAmountDisplayExtraChange));

    public long AmountDisplayExtra {
      get => (long) GetValue(AmountDisplayExtraProperty);

      set => SetValue(AmountDisplayExtraProperty, value);
    }

    public static void OnAmountDisplayExtraChange(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var newValue = (long) e.NewValue;
      (d as ucAmount).SetText((d as ucAmount).AmountDisplay, newValue);
    }

    private void SetText(long amount, long amountExtra) {
      // Left-to-right only when a currency symbol is shown (not BB) and the currency puts its
      // symbol first; otherwise right-to-left.
      SymbolFlowDirection = !SettingsUser.Current.StacksInBBs && !CurrencyInfo.GetCurrencyInfo(Context.CurrencyPlay).SymbolAfter
        ? FlowDirection.LeftToRight
        : FlowDirection.RightToLeft;

      borderPot.Visibility = Visibility.Visible;

      string formattedAmount;

      var formatMode = FormatingMode.DoNotDisplayFraction;
      // When both amounts are positive, their sum is shown as one number without the
      // skip-zero-decimals mode.
      if (amount > 0 && amountExtra > 0)
        formattedAmount = Formatting.FormatNumber(amount + amountExtra, Context.CurrencyPlay, formatMode,
          Context.BlindCurrent, SettingsUser.Current.StacksInBBs);
      else if (amount > 0) {
        // When the blind is at least one currency unit, whole amounts drop a zero fraction.
        if (Formatting.RawNumberToDecimalForCurrency(Context.BlindCurrent, Context.CurrencyPlay) >= 1.0M)
          formatMode |= FormatingMode.SkipDecimalIfZero;

        formattedAmount =
          Formatting.FormatNumber(amount, Context.CurrencyPlay, formatMode, Context.BlindCurrent,
            SettingsUser.Current.StacksInBBs);
      }
      else {
        // Also reached when both are zero; the text is written, but the panels below are hidden.
        formattedAmount =
          Formatting.FormatNumber(amountExtra, Context.CurrencyPlay, formatMode, Context.BlindCurrent,
            SettingsUser.Current.StacksInBBs);
      }


      if (DisplayTextForPot)
        lblPot.Text = formattedAmount;
      else
        lblAmount.Text = formattedAmount;

      // BB mode shows "BB"; otherwise the currency symbol, or null when no currency info is found.
      lblAmountCurrency.Text = lblPotCurrency.Text =
        SettingsUser.Current.StacksInBBs ? "BB" : CurrencyInfo.GetCurrencyInfo(Context.CurrencyPlay)?.Symbol;

      // Exactly one panel is visible when something is positive, chosen by DisplayTextForPot.
      Util.SetVisible(panelPot, (amount > 0 || amountExtra > 0) && DisplayTextForPot);
      Util.SetVisible(panelAmount, (amount > 0 || amountExtra > 0) && !DisplayTextForPot);
    }

    public void MoveTo(double left, double top, double left2, double top2) {
      // Canvas.Left and Canvas.Top are NaN when unset; they are set to 0 so the move animations
      // start from a number.
      if (double.IsNaN(Canvas.GetLeft(this))) Canvas.SetLeft(this, 0);
      if (double.IsNaN(Canvas.GetTop(this))) Canvas.SetTop(this, 0);

      Visibility = Visibility.Visible;
      var sbMaster = new Storyboard();
      sbMaster.Completed += sbMaster_Completed;


      // The easing power scales with TimeWaitWinnerOfPot: a 3-second wait gives power 6.
      var power = SettingsLocal.Current.TimeWaitWinnerOfPot * 2;
      var sbMove1Left = new Storyboard();
      sbMaster.Children.Add(sbMove1Left);
      Storyboard.SetTargetProperty(sbMove1Left, new PropertyPath("(Canvas.Left)"));
      // FillBehavior.Stop returns the property to its base position once the storyboard ends; by
      // then the completion handler has hidden the control.
      var aniLeft = new DoubleAnimation(left, new Duration(TimeSpanAnimationMoveChipsToWinner),
        FillBehavior.Stop) {
        EasingFunction = new PowerEase {Power = power, EasingMode = EasingMode.EaseOut}
      };
      sbMove1Left.Children.Add(aniLeft);

      var sbMove1Top = new Storyboard();
      sbMaster.Children.Add(sbMove1Top);
      Storyboard.SetTargetProperty(sbMove1Top, new PropertyPath("(Canvas.Top)"));
      var aniTop = new DoubleAnimation(top, new Duration(TimeSpanAnimationMoveChipsToWinner),
        FillBehavior.Stop) {
        EasingFunction = new PowerEase {Power = power, EasingMode = EasingMode.EaseOut}
      };
      sbMove1Top.Children.Add(aniTop);


      // The second leg runs only when both left2 and top2 are nonzero. It starts as the first leg
      // ends and eases in from (left, top) to (left2, top2).
      if (left2 != 0 && top2 != 0) {
        var sbMove2Left = new Storyboard();
        sbMaster.Children.Add(sbMove2Left);
        Storyboard.SetTargetProperty(sbMove2Left, new PropertyPath("(Canvas.Left)"));
        sbMove2Left.BeginTime = TimeSpanAnimationMoveChipsToWinner;
        var aniLeft2 = new DoubleAnimation(left, left2,
          new Duration(TimeSpanAnimationMoveChipsToWinner2ndHalf),
          FillBehavior.Stop) {
          EasingFunction = new PowerEase {Power = power, EasingMode = EasingMode.EaseIn}
        };
        sbMove2Left.Children.Add(aniLeft2);

        var sbMove2Top = new Storyboard();
        sbMaster.Children.Add(sbMove2Top);
        Storyboard.SetTargetProperty(sbMove2Top, new PropertyPath("(Canvas.Top)"));

        sbMove2Top.BeginTime = TimeSpanAnimationMoveChipsToWinner;
        var aniTop2 = new DoubleAnimation(top, top2,
          new Duration(TimeSpanAnimationMoveChipsToWinner2ndHalf),
          FillBehavior.Stop) {
          EasingFunction = new PowerEase {Power = power, EasingMode = EasingMode.EaseIn}
        };
        sbMove2Top.Children.Add(aniTop2);
      }


      // Begin(this) makes this control the target of the child storyboards, which set no explicit
      // target.
      sbMaster.Begin(this);
    }

    private static readonly TimeSpan TimeSpanCountChips = TimeSpan.FromSeconds(0.1);

    /// <summary>
    /// Hides the control before zeroing it; SetAmount(0) then clears the stacks and text without
    /// animation, because a zero target jumps.
    /// </summary>
    private void sbMaster_Completed(object sender, EventArgs e) {
      Visibility = Visibility.Hidden;
      SetAmount(0, 0, false);

      OnMove?.Invoke(this, e);

      SoundPlay.Play(SoundName.Coins, this);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the name of the calling property, so setters call this with no
    /// argument.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string propertyName = null) {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
