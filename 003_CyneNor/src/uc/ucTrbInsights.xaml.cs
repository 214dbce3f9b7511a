/*
 * Exposes a player's TRB insights as four properties with change notification through
 * INotifyPropertyChanged. Each time the control is loaded, it fetches the insights from the REST
 * endpoint and copies the values into the properties. The total TRB is formatted as a string with
 * its currency unit. Setters raise PropertyChanged only when a value actually changes. Any failure
 * during the fetch is logged and leaves the current values in place.
 */
using CyneNor.Server;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Net.Http;
using CyneNor.Models;
using CyneNor.Services;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucTrbInsights.xaml
    /// </summary>
    public partial class ucTrbInsights : UserControl, INotifyPropertyChanged
    {
        private int _totalHands;
        private int _averageVpipPercent;
        private int _avgRakebackPercent;
        private string _totalTrb;

        public ucTrbInsights()
        {
            InitializeComponent();
            // WPF can raise Loaded again when the control re-enters the visual tree, so each load
            // triggers a new fetch.
            Loaded += ucTrbInsights_Loaded;
        }



        private void ucTrbInsights_Loaded(object sender, RoutedEventArgs e)
        {
            // The async initialization is scheduled on the control's dispatcher, so code after the
            // await resumes on the UI thread and the setters update the properties there.
            Dispatcher.InvokeAsync(async () => await InitAsync());
        }

        public int TotalHands
        {
            get => _totalHands;
            set
            {
                // Equal values return early so listeners are not notified for unchanged data; the
                // other three setters follow the same pattern.
                if (_totalHands == value) return;
                _totalHands = value;
                OnPropertyChanged();
            }
        }

        public int AverageVpipPercent
        {
            get => _averageVpipPercent;
            set
            {
                if (_averageVpipPercent == value) return;
                _averageVpipPercent = value;
                OnPropertyChanged();
            }
        }

        public int AvgRakebackPercent
        {
            get => _avgRakebackPercent;
            set
            {
                if (_avgRakebackPercent == value) return;
                _avgRakebackPercent = value;
                OnPropertyChanged();
            }
        }

        public string TotalTrb
        {
            get => _totalTrb;
            set
            {
                if (_totalTrb == value) return;
                _totalTrb = value;
                OnPropertyChanged();
            }
        }

        private async System.Threading.Tasks.Task InitAsync()
        {
            try
            {
                var result = await CyneNor.Services.RestApiClientService.Current.GetAsync<TrbInsights>("v1/player/trb/insights/get", null, true, "TRB insights");
                // A null response leaves all four properties at their previous values.
                if (result == null) return;

                AverageVpipPercent = result.AverageVpipPercent;
                // The numeric currency from the response is cast to the Currency enum to pick the
                // unit shown with the formatted total.
                TotalTrb = Formatting.FormatNumberWithUnit(result.TotalTrb, (Currency)result.Currency, FormatingMode.DisplayZero);
                AvgRakebackPercent = result.AvgRakebackPercent;
                TotalHands = result.TotalHands;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the properties keep whatever values
                // they already had.
                Logger.Log("Error initializing TrbInsights: " + ex.Message, null, false);
            }
        }



        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name, so the setters can
        /// call this without arguments.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
