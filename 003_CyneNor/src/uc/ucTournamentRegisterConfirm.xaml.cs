/*
 * Shows a confirmation popup before registering for a tournament. Show fills it from a
 * TournamentSummary, the user's real-money balance and their ticket state, and it keeps the
 * summary and request source. Register hides the popup, records a pending request with that source
 * and sends the registration. Cancel, or a click on the bare overlay, only hides the popup. Show
 * must run before Register, because Register reads the stored summary.
 */
using CyneNor.Converters;
using CyneNor.Server;
using CyneNor.Server.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Application = System.Windows.Application;

namespace CyneNor.uc
{
    public partial class ucTournamentRegisterConfirm : UserControl
    {
        private TournamentSummary _tournamentSummary;
        private TournamentRegistrationRequestSource _requestSource;

        public ucTournamentRegisterConfirm()
        {
            this.InitializeComponent();
            // Captions are set once from Dic.Get lookups; Show fills in only the values.
            txtConfirmationPopupTitle.Text = Dic.Get("TornamentRegisterConfirm");
            lblStartTime.Content = Dic.Get("GlobalStartTime") + ":";
            lblBalance.Content = Dic.Get("CashierYourAvailableBalance") + ":";
            lblBuyIn.Content = Dic.Get("GlobalBuyIn") + ":";
            cmdRegister.Content = Dic.Get("LobbyRegister");
            cmdCancel.Content = Dic.Get("GlobalCancel");
        }

        public void Show(TournamentSummary tournamentSummary, TournamentRegistrationRequestSource requestSource)
        {
            Visibility = Visibility.Visible;
            _tournamentSummary = tournamentSummary;
            _requestSource = requestSource;
            txtTournamentTitle.Text = tournamentSummary.Name;
            var converter = new NumberToTableBrushConverter();
            // The converter is called directly, not through a binding, to turn the summary's Color
            // number into the title brush.
            var brush = converter.Convert(tournamentSummary.Color, null, null, null) as Brush;
            txtTournamentTitle.Foreground = brush;
            if (tournamentSummary.Type == TableType.Tournament)
            {
                Util.SetVisible(lblStartTime, true);
                Util.SetVisible(txtStartTime, true);
                var localTime = tournamentSummary.DateStarting.ToLocalTime();
                // A DateStarting of MinValue leaves the time blank. Otherwise it is shown in local
                // time as the month name and day, then the long time.
                txtStartTime.Text = tournamentSummary.DateStarting == DateTime.MinValue ? "" : $"{localTime:MMMM d} {localTime.ToLongTimeString()}";
            }
            else
            {
                Util.SetVisible(lblStartTime, false);
                Util.SetVisible(txtStartTime, false);
                txtStartTime.Text = "";
            }
            txtBuyIn.Text = tournamentSummary.EntryFeeStr;
            var currency = SettingsLocal.Current.RealMoney;
            txtBalance.Text = Formatting.FormatNumberWithUnit(OBROZO.Current.GetMoneyBalance(currency, AccountType.CashAvailable), currency);
            var haveTicket = OBROZO.Current.Tickets.Exists(x => x.Id == tournamentSummary.Ticket);
            // The register button and ticket visuals are reset first, because the same popup is
            // reused and an earlier Show may have disabled or shown them.
            cmdRegister.IsEnabled = true;
            lblTicketInfo.Visibility = Visibility.Hidden;
            imgTickets.Visibility = Visibility.Hidden;
            // Tickets matter only for tournaments that are not freerolls. An owned ticket is
            // announced. A required ticket that is missing blocks registration. Any other
            // combination shows no ticket line.
            if ((tournamentSummary.OptionOnlyTicket || tournamentSummary.Ticket != 0) && haveTicket && !tournamentSummary.Freeroll)
            {
                imgTickets.Visibility = Visibility.Visible;
                lblTicketInfo.Visibility = Visibility.Visible;
                lblTicketInfo.Foreground = Application.Current.Resources["RealMetalBrush"] as Brush;
                lblTicketInfo.Content = Dic.Get("TournamentYouHaveTicket");
                (Application.Current.Resources["BlinkAnimationShort"] as System.Windows.Media.Animation.Storyboard).Begin(imgTickets);
            }
            else if (tournamentSummary.OptionOnlyTicket && !haveTicket && !tournamentSummary.Freeroll)
            {
                imgTickets.Visibility = Visibility.Hidden;
                lblTicketInfo.Visibility = Visibility.Visible;
                lblTicketInfo.Foreground = Brushes.Red;
                lblTicketInfo.Content = Dic.Get("TournamentYouDontHaveTicket");
                cmdRegister.IsEnabled = false;
                (Application.Current.Resources["BlinkAnimationShort"] as System.Windows.Media.Animation.Storyboard).Begin(lblTicketInfo);
            }
        }

        private void cmdRegister_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
            // The pending entry, keyed by tournament id with its source, is recorded before the
            // registration request is sent.
            TournamentRegistrationRequestTracker.SetPending(_tournamentSummary.Id, _requestSource);
            OBROZO.TournamentRegister(_tournamentSummary.Id, true);
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
        }

        private void Overlay_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // This preview handler also sees mouse-ups aimed at elements inside the overlay; only
            // those whose source is the overlay itself cancel the popup.
            if (e.OriginalSource != Overlay)
            {
                return;
            }

            cmdCancel_Click(sender, e);
        }
    }
}
