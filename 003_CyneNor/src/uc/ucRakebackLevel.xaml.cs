/*
 * Presents the player's rakeback level for one currency as a bindable popup. The control is its
 * own DataContext and raises PropertyChanged for the values it shows. Setting MainCurrency, or
 * receiving a PlayerLevelStatus message for this player and that currency, calls BindPlayerLevel.
 * BindPlayerLevel reads the cached status from OBROZO.Current.PlayerLevelStatusByCurrency and
 * copies it into the properties. Raw rakeback amounts are kept as long fields and formatted when
 * the bindings read them, either in MainCurrency or, after conversion, in USD.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using CyneNor.Server;
using CyneNor.Server.Models;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucRakebackLevel.xaml
    /// </summary>
    public partial class ucRakebackLevel : Menu, INotifyPropertyChanged
    {
        private decimal _rewardPercentage;
        private decimal _rewardPercentageNextLevel;
        /// <summary>
        /// Raw paid and earned amounts in MainCurrency units. They are written only by
        /// BindPlayerLevel and formatted on read by the rakeback display properties.
        /// </summary>
        private long _amountRakebackPaid;
        private long _totalRakebackEarned;
        private int _playerRankLevel;
        private string _playerRankName;
        private string _playerNextRankName;
        private int _playerRankProgress;
        private string _playerRankNextLevelAmount;
        private string _playerRankCurrentLevelAmount;
        private CyneNor.Server.Currency _mainCurrency;

        public ucRakebackLevel()
        {
            InitializeComponent();
            DataContext = this;
            OBROZO.Current.OnCustomMessage += Client_OnCustomMessage;
        }

        /// <summary>
        /// The setter rebinds on every assignment, including the same currency again, so each set
        /// reloads the shown values.
        /// </summary>
        public CyneNor.Server.Currency MainCurrency
        {
            get => _mainCurrency;
            set
            {
                _mainCurrency = value;
                BindPlayerLevel();
            }
        }
        /// <summary>
        /// Plain auto-property with no change notification; BindPlayerLevel raises IsMaxLevel
        /// itself after setting it.
        /// </summary>
        public bool IsMaxLevel { get; set; }

        public int PlayerRankLevel
        {
            get => _playerRankLevel;
            set
            {
                // Also raises PlayerRankNextLevel, because that value is derived from this one and
                // has no setter of its own.
                if (_playerRankLevel != value)
                {
                    _playerRankLevel = value;
                    OnPropertyChanged("PlayerRankLevel");
                    OnPropertyChanged("PlayerRankNextLevel");
                }
            }
        }
        public int PlayerRankNextLevel => _playerRankLevel + 1;

        public string PlayerRankName
        {
            get => _playerRankName;
            set
            {
                if (_playerRankName == value) return;
                _playerRankName = value;
                OnPropertyChanged("PlayerRankName");
            }
        }

        public string PlayerNextRankName
        {
            get => _playerNextRankName;
            set
            {
                if (_playerNextRankName == value) return;
                _playerNextRankName = value;
                OnPropertyChanged("PlayerNextRankName");
            }
        }

        public int PlayerRankProgress
        {
            get => _playerRankProgress;
            set
            {
                if (_playerRankProgress != value)
                {
                    _playerRankProgress = value;
                    OnPropertyChanged("PlayerRankProgress");
                }
            }
        }

        public decimal RewardPercentage
        {
            get => _rewardPercentage;
            set
            {
                if (_rewardPercentage == value) return;
                _rewardPercentage = value;
                OnPropertyChanged("RewardPercentage");
            }
        }

        public decimal RewardPercentageNextLevel
        {
            get => _rewardPercentageNextLevel;
            set
            {
                if (_rewardPercentageNextLevel == value) return;
                _rewardPercentageNextLevel = value;
                OnPropertyChanged("RewardPercentageNextLevel");
            }
        }

        public string PlayerRankCurrentLevelAmount
        {
            get => _playerRankCurrentLevelAmount;
            set
            {
                if (_playerRankCurrentLevelAmount != value)
                {
                    _playerRankCurrentLevelAmount = value;
                    OnPropertyChanged("PlayerRankCurrentLevelAmount");
                }
            }

        }
        public string PlayerRankNextLevelAmount
        {
            get => _playerRankNextLevelAmount;
            set
            {
                if (_playerRankNextLevelAmount != value)
                {
                    _playerRankNextLevelAmount = value;
                    OnPropertyChanged("PlayerRankNextLevelAmount");
                }
            }

        }
        /// <summary>
        /// Auto-property like PlayerNextRankInAmount below. Both rely on the explicit notifications
        /// at the end of BindPlayerLevel.
        /// </summary>
        public double PlayerRakeRequiredProgress { get; set; }

        /// <summary>
        /// Computed on each read from the raw field, so bindings refresh only when BindPlayerLevel
        /// raises this name.
        /// </summary>
        public string PlayerAmountRakebackPaid => CyneNor.Server.Formatting.FormatNumberWithUnit(_amountRakebackPaid, MainCurrency, FormatingMode.DisplayZero);

        /// <summary>
        /// Converted to USD before formatting. Unlike the other amounts, it uses FormatingMode.None
        /// rather than DisplayZero.
        /// </summary>
        public string PlayerAmountRakebackPaidInFiatCurrency =>
            CyneNor.Server.Formatting.FormatNumberWithUnit(OBROZO.Current.ConvertToUsd(MainCurrency, _amountRakebackPaid), Currency.USD, FormatingMode.None);

        public string PlayerNextRankInAmount { get; set; }

        public string PlayerTotalRakebackEarned => CyneNor.Server.Formatting.FormatNumberWithUnit(_totalRakebackEarned, MainCurrency, FormatingMode.DisplayZero);

        public string PlayerTotalRakebackEarnedInFiatCurrency =>
            CyneNor.Server.Formatting.FormatNumberWithUnit(OBROZO.Current.ConvertToUsd(MainCurrency, _totalRakebackEarned), Currency.USD, FormatingMode.DisplayZero);
        private void Client_OnCustomMessage(OBROZO sender, CustomMessageType type, object obj)
        {
            if (type == CustomMessageType.PlayerLevelStatus)
            {
                // The payload is used only to filter. The shown values come from the cached
                // dictionary read in BindPlayerLevel.
                var stat = (PlayerLevelStatus)obj;
                if (stat.IdPlayer == OBROZO.Current.MyId && stat.Currency == MainCurrency)
                {
                    // Queued through the Dispatcher so the property updates and the link change
                    // happen on the UI thread, whatever thread raised the message.
                    this.Dispatcher.BeginInvoke(BindPlayerLevel);
                }
            }
        }
        

        private void BindPlayerLevel()
        {
            // Uses the rake-specific page when WebSiteRake is set, and falls back to WebSite when
            // it is null or empty.
            linkHowItWorks.NavigateUri = string.IsNullOrEmpty(SettingsProgram.WebSiteRake) ? new Uri(SettingsProgram.WebSite) : new Uri(SettingsProgram.WebSiteRake);
            if (OBROZO.Current.PlayerLevelStatusByCurrency.TryGetValue(MainCurrency, out var stat))
            {
                PlayerRankLevel = stat.Level;
                // Names are looked up in the level structure for MainCurrency by level and by
                // level + 1. A null structure list, a null level list or a missing level gives a
                // null name.
                PlayerRankName = SettingsLocal.Current.RakebackLevelStructures?[MainCurrency].Levels?.FirstOrDefault(x => x.Level == stat.Level)?.Name;
                PlayerNextRankName = SettingsLocal.Current.RakebackLevelStructures?[MainCurrency].Levels?.FirstOrDefault(x => x.Level == stat.Level + 1)?.Name;
                PlayerRankProgress = stat.Progress;
                RewardPercentage = stat.RewardPercentage;
                RewardPercentageNextLevel = stat.RewardPercentageNextLevel;
                PlayerRankCurrentLevelAmount = CyneNor.Server.Formatting.FormatNumberWithUnit(stat.AmountCurrentLevel, MainCurrency, FormatingMode.DisplayZero);
                PlayerRankNextLevelAmount = CyneNor.Server.Formatting.FormatNumberWithUnit(stat.AmountNextLevel, MainCurrency, FormatingMode.DisplayZero);
                _amountRakebackPaid = stat.AmountRakebackPaid;
                _totalRakebackEarned = stat.TotalRakebackEarned;
                // The cast makes this a floating-point division: 250 over 1000 gives 25. A zero
                // AmountNextLevel yields infinity or NaN rather than an exception.
                PlayerRakeRequiredProgress = ((double)stat.AmountCurrentLevel / stat.AmountNextLevel) * 100;
                // Remaining amount to the next level. For example, a next-level amount of 1000
                // minus 300 paid shows 700.
                PlayerNextRankInAmount = CyneNor.Server.Formatting.FormatNumberWithUnit(stat.AmountNextLevel - _amountRakebackPaid, MainCurrency, FormatingMode.DisplayZero);
                // Level 5 is treated as the top level.
                IsMaxLevel = PlayerRankLevel == 5;


                // These properties have no notifying setters, so without these calls the bindings
                // would keep their old values.
                OnPropertyChanged("IsMaxLevel");
                OnPropertyChanged("PlayerRakeRequiredProgress");

                OnPropertyChanged("PlayerNextRankInAmount");
                OnPropertyChanged("PlayerAmountRakebackPaid");
                OnPropertyChanged("PlayerAmountRakebackPaidInFiatCurrency");
                OnPropertyChanged("PlayerTotalRakebackEarned");
                OnPropertyChanged("PlayerTotalRakebackEarnedInFiatCurrency");
            }
            else
            {
                // With no cached status, only the level, the progress and the two level amounts
                // are cleared. Names, percentages and rakeback totals keep their previous values.
                PlayerRankLevel = PlayerRankProgress = 0;
                PlayerRankCurrentLevelAmount = PlayerRankNextLevelAmount = null;
            }
        }


        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Handled is set so the event goes no further after Util.OpenUrl has opened the
            // address.
            Util.OpenUrl(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        private void imgPopupclose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Closing only hides the control; its state and its message subscription remain.
            Util.SetVisible(this, false);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The property name is passed as a string, so each name must match a property exactly for
        /// bindings to update.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
