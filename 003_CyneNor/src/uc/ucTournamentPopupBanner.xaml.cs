/*
 * Shows a lobby popup banner driven by values in SettingsLocal.Current. SetPopup hides the banner
 * when the title is blank or the expiration has passed. Otherwise it fills the title, description
 * and browser banner once per distinct title. When a tournament id is set, the register button
 * carries that id in its Tag and the tournament table list is refreshed. Clicking that button
 * requests the tournament summary and opens its lobby if a cached summary is found.
 * CheckVisibility later hides an expired banner, and the close button or a click on the bare
 * overlay also hides it.
 */
using CyneNor.Server;
using static CyneNor.Server.ClientMsg;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyneNor.uc
{
	/// <summary>
	/// Interaction logic for ucTournamentPopupBanner.xaml
	/// </summary>
	public partial class ucTournamentPopupBanner : UserControl
	{
        private string _lastPopupText;

		public ucTournamentPopupBanner()
		{
			InitializeComponent();

			cmdRegisterNow.Content = Dic.Get("LobbyPopupButton");
		}

		public void SetPopup()
		{
			if (string.IsNullOrWhiteSpace(SettingsLocal.Current.PopupTitle) || SettingsLocal.Current.PopupExpiration < DateTime.UtcNow)
			{
				Visibility = Visibility.Collapsed;
				return;
			}

			// Content is rebuilt only when a banner URL is set and the title differs from the last
			// one shown, so repeated calls with unchanged settings leave the banner as it is, even
			// after the user has closed it.
			if (!string.IsNullOrWhiteSpace(SettingsLocal.Current.PopupBannerUrl) && _lastPopupText != SettingsLocal.Current.PopupTitle)
			{
				txtPopupTitle.Text = SettingsLocal.Current.PopupTitle;
				txtPopupDescription.Text = SettingsLocal.Current.PopupDescription;

				Util.SetPopupBanner(popupBrowser, SettingsLocal.Current.PopupBannerUrl);

                // An id of 0 means no tournament, so the button is hidden and its Tag stays unset;
                // the click handler casts Tag to int, which only works once the other branch has
                // stored the id.
                if (SettingsLocal.Current.PopupIdTournament == 0)
                {
                    cmdRegisterNow.Visibility = Visibility.Collapsed;
                }
                else
                {
                    cmdRegisterNow.Tag = SettingsLocal.Current.PopupIdTournament;
                    cmdRegisterNow.Visibility = Visibility.Visible;

                    OBROZO.Current.RefreshTables(SettingsLocal.Current.RealMoney, new TableFilters { TableType = TableType.Tournament});
                }

                Visibility = Visibility.Visible;

				_lastPopupText = SettingsLocal.Current.PopupTitle;
			}
		}

		public void CheckVisibility()
		{
			if (SettingsLocal.Current.PopupExpiration < DateTime.UtcNow && Visibility == Visibility.Visible)
			{
				// Queued through the dispatcher so the collapse runs on the UI thread, whichever
				// thread calls this.
				Dispatcher.BeginInvoke(new Action(() => Visibility = Visibility.Collapsed));
			}
		}

		private void cmdPopupOpenLobby_Click(object sender, RoutedEventArgs e)
		{
            int idTournament = (int)cmdRegisterNow.Tag;
            if(idTournament != 0)
            {
                OBROZO.Current.Send(ClientMsg.GetTournamentSummary(idTournament));
                TournamentSummary summary = OBROZO.Current.TournamentsSummaries.FirstOrDefault(t => t.Id == idTournament);
                if (summary != null)
                {
					CyneNor.Util.ShowTournamentLobby(summary, false, false);
				}
            }
			

			Visibility = Visibility.Collapsed;
		}

		private void btnPopupclose_Click(object sender, RoutedEventArgs e)
		{
			Visibility = Visibility.Collapsed;
		}

		private void Overlay_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			// Only clicks on the overlay itself close the banner; clicks that start on the
			// banner's own elements are ignored here.
			if (e.OriginalSource != Overlay)
			{
				return;
            }

            btnPopupclose_Click(sender, e);
        }
	}
}
