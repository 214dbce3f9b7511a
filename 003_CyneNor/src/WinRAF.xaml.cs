/*
 * Shows a refer-a-friend window for one currency, listing referral bonuses and the player's
 * referral link. Bonuses come from OBROZO.Current, kept when their currency matches or is All,
 * then merged with referrer gifts of the same currency. The link is built from the registration
 * URL and the player's username. The window binds to itself and raises PropertyChanged so bindings
 * refresh. It subscribes to three OBROZO.Current events in the constructor, rebuilds bonuses or
 * the link when they fire, and unsubscribes in OnClosed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyneNor.Converters;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.uc;

namespace CyneNor
{
    /// <summary>
    /// Interaction logic for WinRAF.xaml
    /// </summary>
    public partial class WinRAF : Window, INotifyPropertyChanged
    {
        private readonly Currency _currency;
        private ObservableCollection<RAFBonus> _rafBonuses;
        private string _referralLink;

        public WinRAF(Currency currency)
        {
            _currency = currency;
            // Must run before the named controls and the Resources lookup below are touched,
            // because they exist only after XAML loading.
            InitializeComponent();
            Title = lblReferralLink.Text = Dic.Get("GlobalRAF");
            btnCopyReferralLink.Content = Dic.Get("RAFCopyReferralLink");
            ((MoneyConverter)Resources["MoneyConverter"]).Currency = _currency;
            // The window is its own binding source, so RAFBonuses, ReferralLinkDisplay and
            // CanCopyReferralLink are read directly from this instance.
            DataContext = this;
            OBROZO.Current.OnRAFBonusesChanged += OnRAFBonusesChanged;
            OBROZO.Current.OnGiftsChanged += OnGiftsChanged;
            OBROZO.Current.OnSettingChanged += Current_OnSettingChanged;
            SetRAFBonuses();
            RefreshReferralLink();
        }

        public ObservableCollection<RAFBonus> RAFBonuses
        {
            get => _rafBonuses;
            private set
            {
                // This compares references, so a notification is raised only when a different
                // collection is assigned, which SetRAFBonuses always does.
                if (_rafBonuses == value) return;
                _rafBonuses = value;
                OnPropertyChanged();
            }
        }

        public string ReferralLink
        {
            get => _referralLink;
            private set
            {
                if (_referralLink == value) return;
                _referralLink = value;
                OnPropertyChanged();
                // The two computed properties depend on ReferralLink, so they are announced here
                // too; without this their bindings would keep showing stale values.
                OnPropertyChanged(nameof(CanCopyReferralLink));
                OnPropertyChanged(nameof(ReferralLinkDisplay));
            }
        }

        public bool CanCopyReferralLink => !string.IsNullOrEmpty(ReferralLink);

        public string ReferralLinkDisplay => CanCopyReferralLink ? ReferralLink :
            Dic.Get("RAFReferralLinkUnavailable");

        private void SetRAFBonuses()
        {
            // A fresh collection is built on each call rather than editing the current one, and
            // the whole list is swapped in at the end.
            var rafBonuses = new ObservableCollection<RAFBonus>(
                OBROZO.Current.RAFBonuses.Where(x => x.Currency == _currency || x.Currency == Currency.All));

            // Only referral gifts in this window's exact currency are merged; gifts tagged
            // Currency.All are not matched here, unlike bonuses.
            var referrerGifts = OBROZO.Current.Gifts
                .Where(x => x.Currency == _currency && (x.Type == GiftType.ReferAFriendReferrer ||
                                                         x.Type == GiftType.ReferAFriendRegister));

            foreach (var gift in referrerGifts)
            {
                // A bonus whose referrer gift has the same Id just gets the newer gift object;
                // bonuses with a null ReferrerGift never match.
                var rafBonus = rafBonuses.FirstOrDefault(x =>
                    x.ReferrerGift != null && x.ReferrerGift.Id == gift.Id);

                if (rafBonus == null)
                {
                    // With no matching bonus, one is made from the gift, and it counts as unlocked
                    // only when Progress is exactly 100.
                    rafBonuses.Add(new RAFBonus
                    {
                        IdMember = gift.IdMember,
                        Currency = gift.Currency,
                        ExpectedAmount = gift.AmountTotal,
                        Progress = gift.Progress,
                        Unlocked = gift.Progress == 100,
                        ReferrerGift = gift
                    });
                }
                else
                {
                    rafBonus.ReferrerGift = gift;
                }
            }

            RAFBonuses = rafBonuses;
        }

        private void RefreshReferralLink()
        {
            var username = OBROZO.Current.Profile?.Username;
            // A link is built only with a non-blank username and an absolute http or https
            // registration URL; any other case falls through to clear the link.
            if (!string.IsNullOrWhiteSpace(username) &&
                Uri.TryCreate(SettingsLocal.Current.RegistrationUrl, UriKind.Absolute, out var uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                var uriBuilder = new UriBuilder(uri);
                // The leading '?' is stripped so the referral parameter is appended cleanly: query
                // "?a=1" becomes "a=1&referral=...", and an empty query gives just "referral=...".
                var queryPrefix = uriBuilder.Query.TrimStart('?');
                // The username is escaped, so a name like "j doe" is written as "j%20doe".
                uriBuilder.Query = (queryPrefix.Length == 0 ? string.Empty : queryPrefix + "&") +
                    "referral=" + Uri.EscapeDataString(username);

                ReferralLink = uriBuilder.Uri.AbsoluteUri;
                return;
            }

            Logger.Log("Cannot create RAF referral link: registration URL or player username is unavailable or invalid.");
            // Setting null makes CanCopyReferralLink false and ReferralLinkDisplay shows the
            // localized unavailable text.
            ReferralLink = null;
        }

        private void OnRAFBonusesChanged(List<RAFBonus> bonuses)
        {
            SetRAFBonuses();
        }

        private void OnGiftsChanged(List<Gift> gifts)
        {
            SetRAFBonuses();
        }

        /// <summary>
        /// Called when a setting value changed
        /// </summary>
        private void Current_OnSettingChanged()
        {
            // Work is queued on the window's dispatcher so the link and button visibility are
            // updated on the thread that owns these controls.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                RefreshReferralLink();
                Util.SetVisible(btnShowRafBannerExplainer, ucBannerExplainer.GetIsVisible(FeatureBannerLocation.RAFBonusInfo));
            }));
        }

        protected override void OnClosed(EventArgs e)
        {
            // Detaching the handlers stops OBROZO.Current from holding the closed window and
            // calling into it.
            OBROZO.Current.OnRAFBonusesChanged -= OnRAFBonusesChanged;
            OBROZO.Current.OnGiftsChanged -= OnGiftsChanged;
            OBROZO.Current.OnSettingChanged -= Current_OnSettingChanged;

            base.OnClosed(e);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ucBannerExplainerRAF.ShowExplainer(FeatureBannerLocation.RAFBonusInfo);
            Util.SetVisible(btnShowRafBannerExplainer, ucBannerExplainer.GetIsVisible(FeatureBannerLocation.RAFBonusInfo));
        }

        private void BtnUnlockRAFBonus_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // Each unlock button carries its bound RAFBonus in Tag; the unlock message sends that
            // bonus's referrer gift Id.
            var rafBonus = btn.Tag as RAFBonus;
            var id = rafBonus.ReferrerGift.Id;
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.GiftUnlock, Value = id });
        }

        private void btnCopyReferralLink_Click(object sender, RoutedEventArgs e)
        {
            // Clipboard access can fail with an ExternalException when the clipboard cannot be
            // opened; that case is logged and shown to the user.
            try
            {
                Clipboard.SetText(ReferralLink);
            }
            catch (ExternalException ex)
            {
                Logger.Log("Cannot copy RAF referral link to clipboard.", ex);
                WPFMessageBox.Show(this,
                    Dic.Get("RAFReferralLinkCopyFailed"),
                    Dic.Get("GlobalError"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void btnShowRafBannerExplainer_Click(object sender, RoutedEventArgs e)
        {
            ucBannerExplainerRAF.ShowExplainer(FeatureBannerLocation.RAFBonusInfo, true);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window, which also runs the unsubscribing in OnClosed.
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        #region INotifyPropertyChanged Members

        // Create the OnPropertyChanged method to raise the event
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With CallerMemberName, a call from a property setter passes that property's name
            // automatically.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
