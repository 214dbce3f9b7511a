/*
 * Shows a feature-banner popup that the user can page through. ShowExplainer picks the first
 * banner set in local settings whose location and language match. It shows the popup unless the
 * user has turned that set off for the location, then loads the description, the page dots and the
 * first banner. The Prev and Next buttons move BannerNo, and its setter enables or disables the
 * buttons. Closing records or clears the user's "don't show again" choice for the location and
 * saves the user settings.
 */
using CyneNor.Server;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace CyneNor.uc
{
    public partial class ucBannerExplainer : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Index of the banner on screen within the current Banners list.
        /// </summary>
        private int _bannerNo;
        private int _bannersCount;
        private Models.FeatureBannerExplainer? _featureBanner;
        private Models.FeatureBannerLocation _location;

        public int BannerNo
        {
            get => _bannerNo;
            set
            {
                if (_bannerNo == value) return;
                _bannerNo = value;

                Util.SetEnabled(btnPrev, _bannerNo > 0);
                // For example, with 3 banners the Next button is enabled at indexes 0 and 1 and
                // disabled at 2.
                Util.SetEnabled(btnNext, _bannerNo < _bannersCount - 1);
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ucBannerExplainer()
        {
            InitializeComponent();
            // Bindings in the control's markup resolve against this control's own properties, such
            // as BannerNo.
            DataContext = this;
        }

        public void ShowExplainer(Models.FeatureBannerLocation location, bool forceShow = false)
        {
            _location = location;
            this._featureBanner = SettingsLocal.Current.FeatureBanners?.FirstOrDefault(x => x.Location == location && x.Language == Dic.Lang);
            // Shows the popup if a banner set exists and any of these holds: forceShow is set,
            // there is no suppression map, the location has no entry, or the stored id differs
            // from this set's Id. So if a location was suppressed for id "A" and a set with id "B"
            // is now configured there, it shows again.
            if ((forceShow && _featureBanner != null) ||
                (_featureBanner != null && SettingsUser.Current.DontShowBannerLocations == null) ||
                (_featureBanner != null && (!SettingsUser.Current.DontShowBannerLocations.ContainsKey(_location) ||
                    (SettingsUser.Current.DontShowBannerLocations.ContainsKey(_location) && SettingsUser.Current.DontShowBannerLocations[_location] != _featureBanner.Id))))
                this.Visibility = Visibility.Visible;
            else return;

            // load banners
            txtPopupDescription.Text = this._featureBanner.Description;
            icDots.ItemsSource = _featureBanner.Banners;
            _bannersCount = _featureBanner.Banners.Count();
            // The banner area needs at least one banner, and the navigation needs at least two.
            Util.SetVisible(vbBrowser, _bannersCount > 0);
            Util.SetVisible(panelNavigation, _bannersCount > 1);
            if (_bannersCount > 0)
                Util.SetPopupBanner(popupBrowser, _featureBanner.Banners[0]);
            else
                Logger.Log($"Count of feature banners is zero for location: {location}");
        }

        /// <summary>
        /// True whenever a matching banner set exists, without checking the user's "don't show
        /// again" entries that ShowExplainer applies.
        /// </summary>
        public static bool GetIsVisible(Models.FeatureBannerLocation location)
        {
            var banner = SettingsLocal.Current.FeatureBanners?.FirstOrDefault(x => x.Location == location && x.Language == Dic.Lang);
            return banner != null;
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            if (BannerNo > 0)
            {
                BannerNo--;
                Util.SetPopupBanner(popupBrowser, _featureBanner.Banners[BannerNo]);
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (BannerNo < _bannersCount - 1)
            {
                BannerNo++;
                Util.SetPopupBanner(popupBrowser, _featureBanner.Banners[BannerNo]);
            }
        }

        private void imgPopupclose_Click(object? sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            // Resets the page so BannerNo matches the first banner, which ShowExplainer loads on
            // the next opening.
            BannerNo = 0;

            if (cbDontShowAgain.IsChecked == true)
            {
                if (SettingsUser.Current.DontShowBannerLocations == null)
                    SettingsUser.Current.DontShowBannerLocations = new Dictionary<Models.FeatureBannerLocation, string>();
                // Storing the set's Id rather than a flag lets a differently identified banner for
                // the same location appear again.
                SettingsUser.Current.DontShowBannerLocations[_location] = _featureBanner.Id;
            }
            else
            {
                // Unchecking the box removes the suppression, so the location shows its banner
                // again next time.
                if (SettingsUser.Current.DontShowBannerLocations != null && SettingsUser.Current.DontShowBannerLocations.ContainsKey(_location))
                    SettingsUser.Current.DontShowBannerLocations.Remove(_location);
            }
            // A failed save is only logged. The popup is already hidden, and the in-memory choice
            // still holds for this session.
            try { SettingsUser.Current.Save(); }
            catch (Exception ex) { Logger.Log("ERROR: Cannot save settings for user!", ex); }
        }

        private void Overlay_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource != Overlay) return;
            // Dismissing through the backdrop goes through the same close path, so the checkbox
            // choice is saved here too.
            imgPopupclose_Click(sender, e);
        }
    }
}
