/*
 * Casino lobby control that loads casino categories with their games from the REST API, shows them
 * as sorted, searchable lists, and launches a chosen game in the internal browser. Init must run
 * before anything shows: it subscribes to OBROZO custom messages and queues the category load on
 * the dispatcher. Search text filters both the category view and each category's own games view.
 * Launching stores the game in _casinoGame; if the player's profile is not yet updated, the launch
 * is deferred behind a flag on OBROZO.Current and resumed by Current_OnCustomMessage when a
 * profile message arrives.
 */
using CommonServiceLocator;
using CyneNor.Common;
using CyneNor.Controls;
using CyneNor.Converters;
using CyneNor.Events;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.Services;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace CyneNor.uc
{
	/// <summary>
	/// Логика взаимодействия для UcCasino.xaml
	/// </summary>
	public partial class ucCasino : UserControl, INotifyPropertyChanged
	{
		private IEventAggregator _ea;
		/// <summary>
		/// Guards Init so the message subscription and category load happen only once per control.
		/// </summary>
		private bool _initialized;
		/// <summary>
		/// Assigned in LoadCasinoCategoriesAsync and sent again as the casinoName parameter when
		/// RunCasinoGame requests a launch URL.
		/// </summary>
		private string _casinoName;

		private string _searchGameText;
		/// <summary>
		/// The game picked by RunGameCommandExecute, kept in a field because a launch deferred for
		/// a profile update later reads it through RunCasinoGame.
		/// </summary>
		private CasinoGame _casinoGame;
		private ICollectionView _cateogoriesCollection;
		private RelayCommand scrollLeftCommand;
		private RelayCommand scrollRightCommand;
		private RelayCommand runGameCommand;
		private RelayCommand viewAllGamesCommand;

		ObservableCollection<CasinoCategory> _categories;
		/// <summary>
		/// Like the other collection properties, raises PropertyChanged only when a different
		/// instance is assigned; reassigning the same collection does nothing.
		/// </summary>
		public ObservableCollection<CasinoCategory> Categories
		{
			get { return _categories; }
			set
			{
				if (_categories == value)
					return;
				_categories = value;
				OnPropertyChanged();
			}
		}

		ObservableCollection<CasinoCategory> _pinnedCategories;
		public ObservableCollection<CasinoCategory> PinnedCategories
		{
			get { return _pinnedCategories; }
			set
			{
				if (_pinnedCategories == value)
					return;
				_pinnedCategories = value;
				OnPropertyChanged();
			}
		}

		ObservableCollection<CasinoCategory> _homeTilesCategories;
		public ObservableCollection<CasinoCategory> HomeTilesCategories
		{
			get { return _homeTilesCategories; }
			set
			{
				if(_homeTilesCategories == value)
					return;
				_homeTilesCategories = value;
				OnPropertyChanged();
			}
		}

		ObservableCollection<CasinoCategory> _selectedCategoryGames;
		public ObservableCollection<CasinoCategory> SelectedCategoryGames
		{
			get { return _selectedCategoryGames; }
			set
			{
				if (_selectedCategoryGames == value)
					return;
				_selectedCategoryGames = value;
				OnPropertyChanged();
			}
		}


		public ICommand ScrollLeftCommand
		{
			get
			{
				// Commands are created on first read and cached, so every binding shares one
				// instance; CanExecute receives the ScrollViewer passed as the command parameter.
				return scrollLeftCommand ?? (scrollLeftCommand = new RelayCommand(
					param => ScrollLeftCommandExecute(param),
					param => CanScrollLeftCommandExecute(param)));
			}
		}

		public ICommand ScrollRightCommand
		{
			get
			{
				return scrollRightCommand ?? (scrollRightCommand = new RelayCommand(
					param => ScrollRightCommandExecute(param),
					param => CanScrollRightCommandExecute(param)));
			}
		}

		public ICommand RunGameCommand
		{
			get
			{
				// A parameter that is not a CasinoGame is ignored by RunGameCommandExecute.
				return runGameCommand ?? (runGameCommand = new RelayCommand(
					param => RunGameCommandExecute(param)));
			}
		}

		public ICommand ViewAllGamesCommand
		{
			get
			{
				return viewAllGamesCommand ?? (viewAllGamesCommand = new RelayCommand(
					param => ViewAllGamesForCategoryCommandExecute(param),
					param => CanViewAllGamesForCategoryCommandExecute(param)));
			}
		}

		/// <summary>
		/// Default view over Categories, sorted by OrderInMainMenu and filtered by
		/// GamesCollectionFilter; null until categories have loaded.
		/// </summary>
		public ICollectionView CategoriesCollection
		{
			get
			{
				return _cateogoriesCollection;
			}
			set
			{
				if (_cateogoriesCollection == value)
				{
					return;
				}

				_cateogoriesCollection = value;
				OnPropertyChanged();
			}
		}
		public string SearchGameText
		{
			get
			{
				return _searchGameText;
			}
			set
			{
				_searchGameText = value;
				OnPropertyChanged();
				// The category view is refreshed first so categories with no matching game drop
				// out, then each category's games are narrowed to the matches.
				_cateogoriesCollection?.Refresh();
				ApplyFilterForGames(_searchGameText);
			}
		}
		/// <summary>
		/// Replaces each category's GamesView filter with a case-insensitive substring match on the
		/// game name, e.g. "roul" keeps "European Roulette"; does nothing before categories load.
		/// </summary>
		private void ApplyFilterForGames(string filterText)
		{
			string lowerFilterText = filterText.ToLower();
			if (this.Categories == null)
				return;
			foreach (CasinoCategory category in this.Categories)
			{
				category.GamesView.Filter = obj => (obj as CasinoGame).Name.ToLower().Contains(lowerFilterText);
				category.GamesView.Refresh();
			}
		}

		/// <summary>
		/// Keeps a category if it has no game list, if no search text is set, or if any game name
		/// contains the trimmed search text ignoring case, e.g. " black " keeps a category holding
		/// "Blackjack".
		/// </summary>
		private bool GamesCollectionFilter(object item)
		{
			var category = item as CasinoCategory;

			// Filter by game name if 'SearchGameText' value is set
			return category.Games == null ||
				SearchGameText == null ||
				category.Games.Any(x => x.Name.ToLower().Contains(SearchGameText.Trim().ToLower()));
		}
		public ucCasino()
		{
			InitializeComponent();
			// XAML bindings resolve against this control's own properties.
			this.DataContext = this;
			_ea = ServiceLocator.Current.GetInstance<IEventAggregator>();
		}

		public void Init()
		{
			if(_initialized)
				return;
			_initialized = true;

			// The handler marshals to the UI thread itself, since it is not assumed to be called
			// on it.
			OBROZO.Current.OnCustomMessage += Current_OnCustomMessage;

			// Loading is queued on the dispatcher so Init returns at once.
			this.Dispatcher.InvokeAsync(async () =>
			{
				await LoadCasinoCategoriesAsync();
			});
		}

		private async Task LoadCasinoCategoriesAsync()
		{
			_casinoName = "Hub88";
			// Requests every category with its games for this casino; the same casino name is
			// reused later for launch URLs.
			Dictionary<string, string> apiParams = new Dictionary<string, string>
			{
				{"casinoName", _casinoName},
				{"limit", "0"}
			};

			CasinoCategoriesWithGames response = await RestApiClientService.Current.GetAsyncRaw<CasinoCategoriesWithGames>(
				"v1/casino/games", apiParams, true);
			// A failed or empty response leaves all collections unset, so the lobby stays empty
			// and search has nothing to filter.
			if (response == null || response.CategoriesWithGames == null)
				return;

			await this.Dispatcher.BeginInvoke(new Action(() =>
			{
				// Categories not shown in the main menu are removed first, so pinned and home-tile
				// lists are drawn only from main-menu categories.
				response.CategoriesWithGames.RemoveAll(x => x.ShowInMainMenu == false);
				Categories = new ObservableCollection<CasinoCategory>(response.CategoriesWithGames);
				// Pinned categories are ordered by OrderInTopMenu; home tiles keep the response
				// order.
				PinnedCategories = new ObservableCollection<CasinoCategory>(
					response.CategoriesWithGames.Where(x => x.ShowInTopMenu).ToList().OrderBy(x => x.OrderInTopMenu));
				HomeTilesCategories = new ObservableCollection<CasinoCategory>(
					response.CategoriesWithGames.Where(x => x.ShowInLobby).ToList());

				CategoriesCollection = CollectionViewSource.GetDefaultView(Categories);
				CategoriesCollection.SortDescriptions.Add(new SortDescription("OrderInMainMenu", ListSortDirection.Ascending));
				CategoriesCollection.Filter = GamesCollectionFilter;

				// Initialize game representations for Games Selection list
				foreach (var category in Categories)
				{
					// GamesView must exist before any search, because ApplyFilterForGames sets its
					// filter; it is built in the same dispatcher action that assigns Categories.
					category.GamesView = new ListCollectionView(category.Games);
				}
			}));
		}

		private void Current_OnCustomMessage(OBROZO sender, CustomMessageType type, object msg)
		{
			this.Dispatcher.BeginInvoke((System.Action)(async () =>
			{
				// Resumes a launch deferred by RunGameCommandExecute only when a profile message
				// arrives, the profile is now updated and the flag is still set.
				if (type == CustomMessageType.MemberProfile &&
					OBROZO.Current.Profile.ProfileUpdated &&
					OBROZO.Current.ShouldRunCasinoGameAfterProfileUpdate)
				{
					// The flag is cleared before awaiting so a repeated profile message cannot
					// start the game a second time.
					OBROZO.Current.ShouldRunCasinoGameAfterProfileUpdate = false;
					await RunCasinoGameOrShowUnavailable();
				}
			}));
		}

		private void ScrollLeftCommandExecute(object param)
		{
			(param as ScrollViewer).PageLeft();
		}

		private bool CanScrollLeftCommandExecute(object param)
		{
			var scrollViewer = param as ScrollViewer;
			if (scrollViewer == null)
				return false;
			// Enabled only when the content overflows and the view is not already at the left
			// edge.
			return scrollViewer.ExtentWidth > scrollViewer.ViewportWidth && scrollViewer.HorizontalOffset != 0;
		}

		private void ScrollRightCommandExecute(object param)
		{
			(param as ScrollViewer).PageRight();
		}

		private bool CanScrollRightCommandExecute(object param)
		{
			var scrollViewer = param as ScrollViewer;
			if (scrollViewer == null)
				return false;
			// ScrollableWidth is ExtentWidth minus ViewportWidth; e.g. extent 1000 and viewport
			// 400 give 600, so at offset 600 scrolling right is disabled.
			return scrollViewer.ExtentWidth > scrollViewer.ViewportWidth && scrollViewer.HorizontalOffset != scrollViewer.ScrollableWidth;
		}

		private async void RunGameCommandExecute(object param)
		{
			_casinoGame = param as CasinoGame;
			if (_casinoGame == null)
				return;

			// An un-updated profile defers the launch; the flag is set before the prompt so
			// finishing the update in the registration window resumes this game.
			if (!OBROZO.Current.Profile.ProfileUpdated)
			{
				OBROZO.Current.ShouldRunCasinoGameAfterProfileUpdate = true;
				Window parentWindow = Window.GetWindow(this);
				if (WPFMessageBox.Show(parentWindow, Dic.Get("RunCasinoGameRequiresPlayerUpdate"),
					Dic.Get("CasinoGames"), new string[] { null, null, null, Dic.Get("SkipForNow") },
					MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
				{
					// An already open registration window is brought forward instead of opening a
					// second one.
					if(Util.ActivateWindowIfOpen(typeof(WinRegistrationAccount)))
						return;
					WinRegistrationAccount profileWindow = new WinRegistrationAccount(parentWindow);
					profileWindow.Show();
				}
				else
				{
					// Skipping clears the flag so a later profile update does not launch this
					// game.
					OBROZO.Current.ShouldRunCasinoGameAfterProfileUpdate = false;
				}
				return;
			}

			await RunCasinoGameOrShowUnavailable();
		}

		/// <summary>
		/// Runs the chosen game; a failure is logged and shown as the game being unavailable.
		/// </summary>
		private async Task RunCasinoGameOrShowUnavailable()
		{
			try
			{
				await RunCasinoGame();
			}
			catch (Exception ex)
			{
				// Any exception from fetching or opening the game, including the
				// HttpRequestException raised for a null response, ends here as a log entry and a
				// generic unavailable message.
				Logger.Log("Error launching casino game: " + ex.Message);
				WPFMessageBox.Show(Application.Current.MainWindow,
					"This game is currently unavailable.\n\nPlease try again later.",
					Dic.Get("CasinoGames"), MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		private async Task RunCasinoGame()
		{
			// Obtain casino game URL
			var gameCode = _casinoGame.GameCode;
			var gameName = _casinoGame.Name;
			// The currency comes from the local RealMoney setting and isMobile is always sent as
			// false.
			var apiParams = new Dictionary<string, string>
				{
					{"casinoName", _casinoName},
					{"gameCode", gameCode},
					{"currency", SettingsLocal.Current.RealMoney.ToString()},
					{"isMobile", "false"}
				};
			CasinoGameLaunchUrl casinoGameLaunchUrl = await RestApiClientService.Current.GetAsyncRaw<CasinoGameLaunchUrl>("v1/casino/games/launchUrl", apiParams, true);
			// A null response becomes an exception so RunCasinoGameOrShowUnavailable reports it; a
			// null Url is reported right here with the game name as the title.
			if (casinoGameLaunchUrl == null)
				throw new HttpRequestException("Error fetching casino launch URL.");

			// Verify fetched URL is not null and play game
			if (casinoGameLaunchUrl.Url == null)
			{
				Logger.Log($"Error: Cannot open casino game '{gameName}' because launch URL is null.");
				WPFMessageBox.Show(Application.Current.MainWindow,
					"This game is currently unavailable.\n\nPlease try again later.",
					gameName, MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}

			// Opened in the internal browser at 1100 by 670 over the main window, titled with the
			// game name; the running event is published only after this, never when the URL was
			// null.
			await this.Dispatcher.BeginInvoke(new Action(delegate
			{
				Util.DisplayUrlInInternalBrowser(
					casinoGameLaunchUrl.Url,
					Application.Current.MainWindow,
					true,
					1100,
					670,
					gameName);
			}));

			_ea.GetEvent<IsCasinoGameRunningEvent>().Publish(true);
		}

		public void ViewAllGamesForCategoryCommandExecute(object param)
		{
			// param must be a boxed int category ID; it also arrives from a pinned radio button's
			// Tag through rbCategory_Checked.
			var categoryId = (int)param;
			this.svCategories.Visibility = Visibility.Collapsed;
			// Holds the categories with that ID, normally one, so the single-category view can
			// bind to a list.
			this.SelectedCategoryGames = new ObservableCollection<CasinoCategory>(Categories.Where(x => x.CategoryId == categoryId));

			// Check appropriate category radio button by category ID
			foreach (var item in icPinnedCategories.Items)
			{
				// Containers not yet generated come back null and are skipped, so only realized
				// pinned buttons are synced.
				ContentPresenter presenter = (ContentPresenter)icPinnedCategories.ItemContainerGenerator.ContainerFromItem(item);
				if (presenter != null)
				{
					RadioButton rb = Util.FindVisualChild<RadioButton>(presenter);
					// Tag holds the boxed category ID, so Equals compares the int values.
					if (rb != null && rb.Tag.Equals(categoryId))
					{
						rb.IsChecked = true;
					}
				}
			}
		}

		private bool CanViewAllGamesForCategoryCommandExecute(object param)
		{
			return true;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private void svGames_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// Raises CommandManager.RequerySuggested so the scroll commands' CanExecute is checked
			// again against the new offset.
			CommandManager.InvalidateRequerySuggested();
		}

		private void svGames_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Marked handled so the inner games viewer does not take the wheel; the outer category
			// list scrolls instead, e.g. Delta 120 (wheel up) moves svCategories up by 120.
			e.Handled = true;
			if (svCategories != null)
				svCategories.ScrollToVerticalOffset(svCategories.VerticalOffset - e.Delta);
		}

		private void rbAllCategories_Checked(object sender, RoutedEventArgs e)
		{
			// svCategories may still be null if Checked fires while the XAML is loading.
			if (svCategories == null)
				return;
			svCategories.Visibility = Visibility.Visible;
		}

		private void rbCategory_Checked(object sender, RoutedEventArgs e)
		{
			this.svCategories.Visibility = Visibility.Collapsed;
			RadioButton rb = (RadioButton)sender;
			ViewAllGamesForCategoryCommandExecute(rb.Tag);
		}

		private void svPinnedCategroies_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Scroll buttons appear only when the pinned categories are wider than the visible
			// area.
			Util.SetVisible(spPinnedCategroriesScrollButtons,
				svPinnedCategroies.ExtentWidth > svPinnedCategroies.ViewportWidth);
		}
	}
}
