/*
 * Options window that loads the user's table, card, sound, gameplay, auto-rebuy and time-bank
 * preferences into its controls, lets the user change them, and writes them back to
 * SettingsUser.Current and to the server. The constructor fills each control from saved user
 * settings, falling back to program or skin defaults, while _isBinding stays true so the Checked
 * and SelectionChanged handlers ignore the events those assignments raise. After construction the
 * handlers keep the auto-rebuy working fields, the mute panel and the card preview in step with
 * the user's clicks. TryApplySettings checks the table and background selection, copies the
 * controls back into the settings, sends the server-side options as ClientMsg messages and saves.
 * OK closes only when that succeeds, and Cancel just closes.
 */
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.uc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace CyneNor
{
    /// <summary>
    /// Interaction logic for WinOptions.xaml
    /// </summary>
    public partial class WinOptions : Window, INotifyPropertyChanged
    {   
        /// <summary>
        /// Working copy of the ring-game auto-rebuy trigger; the checkbox, radio and combo handlers
        /// change it and TryApplySettings stores it, so it can differ from the saved setting until
        /// apply.
        /// </summary>
        AutoRebuyTrigger? autoRebuyTriggerChoice;
        /// <summary>
        /// Working copy of the amount auto-rebuy tops up to, changed by rbAddChipsTo_Checked and
        /// stored by TryApplySettings.
        /// </summary>
        AutoRebuyAddChipsTo? autoRebuyAddChipsChoice;
        private TableImageSource selectedBackground;
        private TableImageSource selectedTable;
        /// <summary>
        /// Preview images of each table, in the same order as the names in _tableImages, so one
        /// index picks both the image and the name to save.
        /// </summary>
        public ObservableCollection<TableImageSource> TableImages { get; } = new ObservableCollection<TableImageSource>();
        /// <summary>
        /// Preview images of each background, index-aligned with the names in _tableBackgrounds.
        /// </summary>
        public ObservableCollection<TableImageSource> BackgroundImages { get; } = new ObservableCollection<TableImageSource>();
        /// <summary>
        /// Raises PropertyChanged only when a different object is assigned, so reassigning the
        /// current item notifies nothing.
        /// </summary>
        public TableImageSource SelectedBackground
        {
            get => selectedBackground;
            set
            {
                if (selectedBackground == value)
                {
                    return;
                }

                selectedBackground = value;
                OnPropertyChanged(nameof(SelectedBackground));
            }
        }
        /// <summary>
        /// Same notify-on-change pattern as SelectedBackground, for the chosen table image.
        /// </summary>
        public TableImageSource SelectedTable
        {
            get => selectedTable;
            set
            {
                if (selectedTable == value)
                {
                    return;
                }

                selectedTable = value;
                OnPropertyChanged(nameof(SelectedTable));
            }
        }

        /// <summary>
        /// Background name suffixes from SettingsProgram; the name at the selected index is what
        /// TableBackground stores.
        /// </summary>
        private readonly List<string> _tableBackgrounds = new List<string>();
        /// <summary>
        /// Table name suffixes from SettingsProgram; the name at the selected index is what
        /// TableImage stores.
        /// </summary>
        private readonly List<string> _tableImages = new List<string>();
        /// <summary>
        /// True for the whole constructor and false afterwards; each change handler returns at once
        /// while it is true, so loading controls from saved values does not run the handlers'
        /// logic.
        /// </summary>
        private readonly bool _isBinding = true;
        public WinOptions()
        {
            this.InitializeComponent();

            // Makes this window the binding source for its own properties, such as the image
            // collections, the selected items and IsRacetrackSelected.
            DataContext = this;

            // Called before SettingsUser.Current is read or subscribed to in the rest of the
            // constructor.
            Util.InitSettingsUser();
            Translate();
            // Re-runs SetTheme each time user settings are saved, so the theme-dependent panels
            // follow a theme change; UcOptions_Unloaded removes this handler.
            SettingsUser.Current.SettingsUserSaving += new SettingsSavingEventHandler(Current_SettingsUserSaving);
            Loaded += WinOptions_Loaded;
            Unloaded += UcOptions_Unloaded;
            
            // Fills the card and table lists first; the card selections further down search the
            // items added here.
            InitAppearance();
            SetTheme();
            // Each appearance section is shown only when the program configuration allows changing
            // that item.
            Util.SetVisible(spTableShape, SettingsProgram.CanChangeTableShape);
            Util.SetVisible(spTableBackground, SettingsProgram.CanChangeTableBackground);
            Util.SetVisible(spCardsTheme, SettingsProgram.CanChangeCardTheme);
            Util.SetVisible(spCardsBack, SettingsProgram.CanChangeCardBack);
            
            Util.SetVisible(spRun2Times, SettingsProgram.RunItTwice);
            Util.SetVisible(chkShowHandStrength, SettingsProgram.ShowHandStrenght);
            // The hotkey checkbox is shown only when the program setting DisableBiddingHotkeys is
            // false.
            Util.SetVisible(chkDisableBiddingHotkeys, !SettingsProgram.DisableBiddingHotkeys);
            if (OBROZO.Current.SkinSettings != null)
            {
                // Each chat group is shown only when the skin leaves that feature enabled; the
                // expander below is shown only when the skin disables both.
                Util.SetVisible(groupEmoticons, OBROZO.Current.SkinSettings != null && !OBROZO.Current.SkinSettings.chatEmoticonsDisabled);
                Util.SetVisible(groupTextBubbles, OBROZO.Current.SkinSettings != null && !OBROZO.Current.SkinSettings.chatTextBubbleDisabled);
                Util.SetVisible(expEmoticons, OBROZO.Current.SkinSettings != null && OBROZO.Current.SkinSettings.chatEmoticonsDisabled && OBROZO.Current.SkinSettings.chatTextBubbleDisabled);
            }

            // Copies the saved choices into the working fields that the handlers change from here
            // on.
            autoRebuyTriggerChoice = SettingsUser.Current.AutoRebuyTriggerChoice;
            autoRebuyAddChipsChoice = SettingsUser.Current.AutoRebuyAddChipsToChoice;
            // Checked for any trigger except Off, a null trigger included.
            chkAutoRebuyRing.IsChecked = SettingsUser.Current.AutoRebuyTriggerChoice != AutoRebuyTrigger.Off;
            // With auto-rebuy off, the radio buttons show the trigger saved before it was switched
            // off, so turning it back on starts from that earlier choice.
            if (SettingsUser.Current.AutoRebuyTriggerChoice == AutoRebuyTrigger.Off)
            {
                if ((SettingsUser.Current.AutoRebuyTriggerChoiceOld == null) ||
                   (SettingsUser.Current.AutoRebuyTriggerChoiceOld == AutoRebuyTrigger.OutOfChips))
                {
                    rbIfIAmOutOfChips.IsChecked = true;
                }
                else
                {
                    rbIfIFallUnder.IsChecked = true;
                    // The combo lists triggers starting at enum value 2, so index = value - 2; a
                    // trigger of value 3 selects index 1. The handlers use the inverse, index + 2.
                    cbIfIFallUnder.SelectedIndex = ((int)SettingsUser.Current.AutoRebuyTriggerChoiceOld.Value) - 2;
                }
            }
            else
            {
                // A null trigger is shown the same way as OutOfChips.
                if (SettingsUser.Current.AutoRebuyTriggerChoice == null ||
                    SettingsUser.Current.AutoRebuyTriggerChoice == AutoRebuyTrigger.OutOfChips)
                {
                    rbIfIAmOutOfChips.IsChecked = true;
                }
                else
                {
                    rbIfIFallUnder.IsChecked = true;
                    cbIfIFallUnder.SelectedIndex = ((int)SettingsUser.Current.AutoRebuyTriggerChoice.Value) - 2;
                }
            }

            // If the saved value matches none of the three, no add-chips button is checked.
            if (SettingsUser.Current.AutoRebuyAddChipsToChoice == AutoRebuyAddChipsTo.TableMinimum)
            {
                rbTableMinimum.IsChecked = true;
            }
            else if (SettingsUser.Current.AutoRebuyAddChipsToChoice == AutoRebuyAddChipsTo.TableDefault)
            {
                rbTableDefault.IsChecked = true;
            }
            else if (SettingsUser.Current.AutoRebuyAddChipsToChoice == AutoRebuyAddChipsTo.TableMaximum)
            {
                rbTableMaximum.IsChecked = true;
            }
            // Enables the add-chips buttons allowed for the loaded trigger and may move the
            // checked one; the Checked events this raises are ignored while binding.
            RefreshRadioButtonsAddChipsTo();
            
            if (OBROZO.Current.SkinSettings != null)
            {
                // A saved user choice wins; otherwise the skin's cardSortType is shifted by one
                // into SortCards, so skin value 0 becomes SortCards value 1. A value matching none
                // of the four leaves every sort button unchecked.
                SortCards? s = SettingsUser.Current.SortCards != null ? SettingsUser.Current.SortCards : (SortCards?)(OBROZO.Current.SkinSettings.cardSortType+1);
                if (s == SortCards.Default)
                {
                    rbSortDefault.IsChecked = true;
                }
                else if (s == SortCards.Ascending)
                {
                    rbSortAscending.IsChecked = true;
                }
                else if (s == SortCards.Descending)
                {
                    rbSortDescending.IsChecked = true;
                }
                else if (s == SortCards.ByColorDescending)
                {
                    rbSortByColor.IsChecked = true;   
                }
            }
            // Take-focus, auto-muck and run-it-twice come from the server profile rather than
            // local settings, and the controls keep their initial state when no preferences are
            // loaded.
            if (OBROZO.Current.Profile?.Preferences != null)
            {
                chkTakeFocus.IsChecked = OBROZO.Current.Profile.Preferences.JumpToTable;
                chkAutoMuck.IsChecked = OBROZO.Current.Profile.Preferences.AutoMuck;
                cbRun2Times.SelectedIndex = OBROZO.Current.Profile.Preferences.RunItTwice;
            }
            // A null user setting falls back to false or to the program default, as each ?? shows.
            chkNeverRabbitHunt.IsChecked = SettingsUser.Current.NeverRabbitHunt ?? false;
            chkAlwaysBringIn.IsChecked = SettingsUser.Current.AlwaysBringIn ?? false;
            chkAlwaysShowStandPat.IsChecked = SettingsUser.Current.AlwaysShowStandPat ?? SettingsProgram.AlwaysShowStandPat;


            chkStacksInBBs.IsChecked = SettingsUser.Current.StacksInBBs;
            chkAutoRebuyTour.IsChecked = SettingsUser.Current.AutoRebuyTournament;
            chkAutoRebuy2XTour.IsChecked = SettingsUser.Current.AutoRebuy2XTournament;
            chkAutoAddOn.IsChecked = SettingsUser.Current.AutoAddOnTournament;

            chkHideFoldedCards.IsChecked = SettingsUser.Current.HideFoldedCards ?? SettingsProgram.HideFoldedCardsDefault;
            chkDisableBiddingHotkeys.IsChecked = SettingsUser.Current.DisableBiddingHotkeys ?? SettingsProgram.DisableBiddingHotkeys;
            chkShowWinningAnimation.IsChecked = SettingsUser.Current.ShowWinningAnimation ?? SettingsProgram.ShowWinningAnimation;
            chkShowHandStrength.IsChecked = SettingsUser.Current.ShowHandStrength ?? SettingsProgram.ShowHandStrenght;
            chkAskConfirmtionBeforeAllIn.IsChecked = SettingsUser.Current.AskConfirmationBeforeAllIn ?? SettingsProgram.AskConfirmationBeforeAllIn;
            chkAskConfirmtionBeforeTableClosing.IsChecked = SettingsUser.Current.AskConfirmationBeforeTableClosing ?? SettingsProgram.AskConfirmationBeforeTableClosing;
            chkAskConfirmtionBeforeAppClosing.IsChecked = SettingsUser.Current.AskConfirmationBeforeAppClosing ?? SettingsProgram.AskConfirmationBeforeAppClosing;

            chkMute.IsChecked = SettingsUser.Current.Mute ?? SettingsProgram.MuteAllSounds;
            // The per-sound mute options are disabled while master mute is on; chkMute_Checked
            // keeps this in step afterwards.
            spMuteCertain.IsEnabled = !chkMute.IsChecked.Value;    
            // The checkbox means mute while the setting stores whether to play, so the value is
            // inverted here and again on apply.
            chkMuteCardsSounds.IsChecked = !(SettingsUser.Current.PlayCardsSound);
            chkMuteApplause.IsChecked = SettingsUser.Current.MuteApplause ?? SettingsProgram.MuteApplauseSoundDefault;
            chkMuteYourTurnAlert.IsChecked = SettingsUser.Current.MuteYourTurnAlert;
            chkMuteWinningSound.IsChecked = SettingsUser.Current.MuteWinningSound ?? SettingsProgram.MuteWinningSoundDefault;
            chkMuteBiddingVoice.IsChecked = SettingsUser.Current.MuteBiddingVoice ?? SettingsProgram.MuteBiddingVoiceSoundDefault;

            chkDontShowEmoticons.IsChecked = SettingsUser.Current.DontShowEmoticons;
            chkDontShowTextBubbles.IsChecked = SettingsUser.Current.DontShowTextBubbles;
            chkMuteEmoticons.IsChecked = SettingsUser.Current.MuteEmoticons;
            chkMuteTextBubbles.IsChecked = SettingsUser.Current.MuteTextBubbles;

            // Selects the list item whose Theme or Back equals the saved value; with no match the
            // selection is null.
            listBoxCardsTheme.SelectedItem = FindCardInfoByTheme(SettingsUser.Current.CardsTheme);
            listBoxCardsTheme.ScrollIntoView(listBoxCardsTheme.SelectedItem);
            listBoxCardsBack.SelectedItem = FindCardInfoByBack(SettingsUser.Current.CardsBack);
            listBoxCardsBack.ScrollIntoView(listBoxCardsBack.SelectedItem);
            chkHandHistorySimplifiedCards.IsChecked = SettingsUser.Current.HandHistorySimplifiedCards ?? false;

            rbRacetrack.IsChecked = SettingsUser.Current.IsRacetrackTable ?? false;
            rbOval.IsChecked = !SettingsUser.Current.IsRacetrackTable ?? false;
            // Mirrors the saved table shape for bindings; null reads as oval.
            IsRacetrackSelected = SettingsUser.Current.IsRacetrackTable ?? false;

            // The boolean checks exactly one of the two bet-size buttons.
            rbAdjustBetSizeBB.IsChecked = SettingsUser.Current.AdjustBetSizeWithBB;
            rbAdjustBetSizeSB.IsChecked = !SettingsUser.Current.AdjustBetSizeWithBB;

            InitTimeBankAutoStartOptions();

            // A null configuration leaves the shortcut-button control in its initial state.
            if (SettingsUser.Current.SliderShortcutButtonsConfig != null)
            {
                ucSliderShortcutButtonsOptions.SetSliderShortcutButtonsConfiguration(SettingsUser.Current.SliderShortcutButtonsConfig);
            }

            // From here on the change handlers react to user edits.
            _isBinding = false;
        }


        private bool isRacetrackSelected;
        public bool IsRacetrackSelected
        {
            get => isRacetrackSelected;
            set
            {
                if (isRacetrackSelected == value)
                {
                    return;
                }

                isRacetrackSelected = value;
                OnPropertyChanged(nameof(IsRacetrackSelected));
            }
        }

        /// <summary>
        /// Scans the list items and returns the first CardInfo whose Theme equals theme, or null
        /// when none does; a null theme matches an item whose Theme is null.
        /// </summary>
        private CardInfo FindCardInfoByTheme(int? theme)
        {
            foreach (var item in listBoxCardsTheme.Items)
            {
                if (item is CardInfo cardInfo && cardInfo.Theme == theme)
                    return cardInfo;
            }
            return null;
        }

        /// <summary>
        /// Same scan as FindCardInfoByTheme, matching on Back in the card-back list.
        /// </summary>
        private CardInfo FindCardInfoByBack(int? back)
        {
            foreach (var item in listBoxCardsBack.Items)
            {
                if (item is CardInfo cardInfo && cardInfo.Back == back)
                    return cardInfo;
            }
            return null;
        }

        private void WinOptions_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers the window with the auto-logoff handling once it has loaded.
            Util.SubscribeWindowToAutoLogoff(this);
        }

        private void UcOptions_Unloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in the constructor.
            SettingsUser.Current.SettingsUserSaving -= new SettingsSavingEventHandler(Current_SettingsUserSaving);
        }

        /// <summary>
        /// Runs when user settings are about to be saved, so the panels follow the theme name
        /// stored at that moment.
        /// </summary>
        private void Current_SettingsUserSaving(object sender, CancelEventArgs e)
        {
            SetTheme();
        }

        /// <summary>
        /// The Christmas, StarWars and Ice themes hide the card-back list and the background and
        /// table section; any other name, null included, shows both.
        /// </summary>
        private void SetTheme()
        {
            if ("Christmas".Equals(SettingsUser.Current.ThemeName) || 
                "StarWars".Equals(SettingsUser.Current.ThemeName) || 
                "Ice".Equals(SettingsUser.Current.ThemeName))
            {
                Util.SetVisible(spCardsBack, false);
                Util.SetVisible(spBackgroundsAndTables, false);
            }
            else
            {
                Util.SetVisible(spCardsBack, true);
                Util.SetVisible(spBackgroundsAndTables, true);
            }
        }

        /// <summary>
        /// Sets titles, headers and captions from Dic; labels that precede a field get a trailing
        /// colon appended.
        /// </summary>
        private void Translate()
        {
            Title = Dic.Get("TableOptions");
            headerAppearance.Text = Dic.Get("OptionsAppearance");
            headerSound.Text = Dic.Get("OptionsSound");
            headerGameplay.Text = Dic.Get("OptionsGameplay");
            headerTimebank.Text = Dic.Get("TableTimebank");
            headerAutoRebuy.Text = Dic.Get("OptionsAutoRebuy");
            headerEmoticons.Text = Dic.Get("GlobalEmoticon");
            chkAutoMuck.Content = Dic.Get("OptionAlwaysAutoMuck");
            chkNeverRabbitHunt.Content = Dic.Get("OptionNeverRabbitHunt");
            chkAlwaysBringIn.Content = Dic.Get("OptionAlwaysBringIn");
            chkAlwaysShowStandPat.Content = Dic.Get("AlwaysShowStandPat");
            chkAutoRebuyRing.Content = Dic.Get("OptionAutoRebuy");
            chkAutoRebuyTour.Content = Dic.Get("OptionAutoRebuy");
            chkAutoRebuy2XTour.Content = Dic.Get("OptionAutoRebuy2X");
            chkDisableBiddingHotkeys.Content = Dic.Get("OptionsTurnOffBiddingKeys");
            chkAutoAddOn.Content = Dic.Get("OptionAutoAddOn");
            chkMute.Content = Dic.Get("OptionMuteSound");
            chkMuteBiddingVoice.Content = Dic.Get("OptionsMuteBiddingVoice");
            chkMuteCardsSounds.Content = Dic.Get("OptionsMuteCardsSounds");
            chkMuteWinningSound.Content = Dic.Get("OptionsMuteWinningSound");
            chkMuteYourTurnAlert.Content = Dic.Get("OptionsMuteYourTurnAlert");
            chkMuteApplause.Content = Dic.Get("OptionMuteSoundApplause");
            chkHideFoldedCards.Content = Dic.Get("OptionHideFoldedCards");
            chkStacksInBBs.Content = Dic.Get("OptionsStacksInBBs");
            txtAskByDefault.Text = Dic.Get("OptionAskByDefault");
            txtOffByDefault.Text = Dic.Get("OptionOffByDefault");
            txtOnByDefault.Text = Dic.Get("OptionOnByDefault");
            txtSortCards.Text = Dic.Get("OptionsSortCards");
            rbSortDefault.Content = Dic.Get("OptionsSortDefault");
            rbSortAscending.Content = Dic.Get("OptionsSortAscending");
            rbSortDescending.Content = Dic.Get("OptionsSortDescending");
            rbSortByColor.Content = Dic.Get("OptionsSortByColor");
            gbRingGames.Header = Dic.Get("LobbyRingGame");
            lblIf.Content = Dic.Get("GlobalIf") + ":";
            lblThen.Content = Dic.Get("GlobalThen") + ":";
            rbIfIAmOutOfChips.Content = Dic.Get("GlobalIfIAmOutOfChips");
            cbiIfIFallUnderTableMin.Content = Dic.Get("GlobalIfIFallUnderTableMax");
            cbiIfIFallUnderTableDef.Content = Dic.Get("GlobalIfIFallUnderTableDefault");
            cbiIfIFallUnderTableMax.Content = Dic.Get("GlobalIfIFallUnderTableMin");
            lblAutoAddChipsTo.Content = Dic.Get("GlobalAutoAddChipsTo") + ":";
            rbTableMinimum.Content = Dic.Get("GlobalTableMinimum");
            rbTableDefault.Content = Dic.Get("GlobalTableDefault");
            rbTableMaximum.Content = Dic.Get("GlobalTableMaximum");
            gbTournament.Header = Dic.Get("GlobalTournament");
            expEmoticons.Header = Dic.Get("OptionsEmoticons");
            groupEmoticons.Header = Dic.Get("OptionsEmoticons");
            chkDontShowEmoticons.Content = Dic.Get("OptionsDontShow");
            chkMuteEmoticons.Content = Dic.Get("OptionsMute");
            groupTextBubbles.Header = Dic.Get("OptionsTextBubbles");
            chkDontShowTextBubbles.Content = Dic.Get("OptionsDontShow");
            chkMuteTextBubbles.Content = Dic.Get("OptionsMute");

            chkDisableBiddingHotkeys.Content = Dic.Get("OptionDisableBiddingHotkeys");
            chkShowWinningAnimation.Content = Dic.Get("OptionShowWinningAnimation");
            chkShowHandStrength.Content = Dic.Get("OptionShowHandStrength");
            chkAskConfirmtionBeforeAllIn.Content = Dic.Get("OptionConfirmationBeforeAllIn");
            chkAskConfirmtionBeforeTableClosing.Content = Dic.Get("OptionConfirmationBeforeTableClosing");
            chkAskConfirmtionBeforeAppClosing.Content = Dic.Get("OptionConfirmationBeforeAppClosing");
            gbCards.Header = Dic.Get("OptionCards");
            lblCards.Text = Dic.Get("OptionFace") + ":";
            lblCardBacks.Text = Dic.Get("OptionBack") + ":";
            lblHandHistorySimplifiedCards.Text = Dic.Get("OptionHandHistorySimplifiedCards");
            gbBackgroundsAndTables.Header = Dic.Get("OptionBackgroundsAndTables");
            rbRacetrack.Content = Dic.Get("OptionRacetrack");
            rbOval.Content = Dic.Get("OptionOval");
            rbAdjustBetSizeBB.Content = Dic.Get("AdjustBetSizeWithBB");
            rbAdjustBetSizeSB.Content = Dic.Get("AdjustBetSizeWithSB");
            gbBetSliderIncrementalAdjustment.Header = Dic.Get("BetSliderIncementalAdjustment");
            lblBG.Text = Dic.Get("OptionBackground") + ":";
            lblTable.Text = Dic.Get("OptionTable") + ":";
            gbPreview.Header = Dic.Get("GlobalPreview");
            // Shows the run-it-twice text followed by the global-option text in parentheses.
            lblRun2Times.Content = string.Format("{0} ({1})", Dic.Get("OptionRunItTwice"), Dic.Get("OptionGlobal"));
            lblRun2Times.ToolTip = Dic.Get("OptionRunItTwiceTooltip");
            chkTakeFocus.Content = Dic.Get("OptionPopWindowOnYourTurn");
            cmdApply.Content = Dic.Get("GlobalApply");
            cmdOK.Content = Dic.Get("GlobalOK");
            cmdCancel.Content = Dic.Get("GlobalCancel");
        }

        /// <summary>
        /// Builds one card item per theme folder and one per card back, then one TableImageSource
        /// per configured background and table, restores the saved background and table, and draws
        /// the preview.
        /// </summary>
        private void InitAppearance()
        {
            foreach (var theme in CardExt.GetCardThemeFolders().Keys)
            {
                // Every theme shows the same sample card, a 5 of clubs, drawn in that theme.
                CardInfo cardItem = new CardInfo
                {
                    ImgSource = CardExt.GetImage(new Server.Card(5, CardSuit.Club, true), theme, false),
                    Theme = theme
                };
                listBoxCardsTheme.Items.Add(cardItem);
            }

            foreach (var back in CardExt.GetCardBackNames().Keys)
            {
                CardInfo cardItem = new CardInfo
                {
                    ImgSource = CardExt.GetCardBack(back),
                    Back = back
                };
                listBoxCardsBack.Items.Add(cardItem);
            }

            foreach (string background in SettingsProgram.TableBackgroundsFileName)
            {
                // Paths are "background" + name + "RT." or "Oval." + format; a name X with format
                // jpg loads .../backgroundXRT.jpg.
                ImageSource bgRT = Util.LoadEmbededImage("/Theme;component/Images/Tables/background" + background + "RT." + SettingsProgram.TableBgImageFormat);
                // When SameBackgroundForRTAndOval is set, the racetrack image also serves as the
                // oval one and only one image is loaded.
                BackgroundImages.Add(new TableImageSource
                {
                    ImgSourceRT = bgRT,
                    ImgSourceOval = SettingsProgram.SameBackgroundForRTAndOval ? bgRT : Util.LoadEmbededImage("/Theme;component/Images/Tables/background" + background + "Oval." + SettingsProgram.TableBgImageFormat)
                });
                // Added right after its image, so the names and BackgroundImages share indexes.
                _tableBackgrounds.Add(background);
            }

            foreach (string table in SettingsProgram.TableImagesFileName)
            {
                // Table images are always loaded as PNG, while background formats come from
                // SettingsProgram.TableBgImageFormat.
                TableImageSource ti = new TableImageSource
                {
                    ImgSourceRT = Util.LoadEmbededImage("/Theme;component/Images/Tables/table" + table + "RT.png"),
                    ImgSourceOval = Util.LoadEmbededImage("/Theme;component/Images/Tables/table" + table + "Oval.png")
                };

                TableImages.Add(ti);
                _tableImages.Add(table);
            }

            // IndexOf gives -1 for an unknown or null saved name, which falls back to the first
            // background, or null if there are none.
            int bgIndex = _tableBackgrounds.IndexOf(SettingsUser.Current.TableBackground);
            SelectedBackground = bgIndex >= 0 && bgIndex < BackgroundImages.Count
                ? BackgroundImages[bgIndex]
                : BackgroundImages.FirstOrDefault();
            if (SelectedBackground != null)
            {
                listBoxBackgrounds.ScrollIntoView(SelectedBackground);
            }

            // Same fallback as for backgrounds: an unknown saved table selects the first, or null
            // when the list is empty.
            int tblIndex = _tableImages.IndexOf(SettingsUser.Current.TableImage);
            if (tblIndex >= 0 && tblIndex < TableImages.Count)
            {
                SelectedTable = TableImages[tblIndex];
            }
            else
            {
                SelectedTable = TableImages.FirstOrDefault();
            }

            // The first preview uses the saved theme and back, not the list selections.
            SetPreviewCards(SettingsUser.Current.CardsTheme, SettingsUser.Current.CardsBack);
        }

        private void SetPreviewCards(int? cardsTheme, int? cardBack)
        {
            // King, Heart, Face Up
            cardFlop1.SetCard(new Card { Number = 13, Suit = CardSuit.Heart, IsHidden = false }, false);
            // 3, Spade, Face Up
            cardFlop2.SetCard(new Card { Number = 3, Suit = CardSuit.Spade, IsHidden = false }, false);
            // Ace, Club, Face Up
            cardFlop3.SetCard(new Card { Number = 14, Suit = CardSuit.Club, IsHidden = false }, false);
            // Ace, Club, Face Down
            cardFlop4.SetCard(new Card { Number = 14, Suit = CardSuit.Club, IsHidden = true }, false);
            // Ace, Club, Face Down
            cardFlop5.SetCard(new Card { Number = 14, Suit = CardSuit.Club, IsHidden = true }, false);
            // Face images are set directly after SetCard: the face-up cards are drawn with
            // cardsTheme and the hidden ones with the back image; cardBack must hold a value
            // because .Value is read.
            cardFlop1.imageFace.Source = CardExt.GetImage(cardFlop1.CurrentCard, cardsTheme, false);
            cardFlop2.imageFace.Source = CardExt.GetImage(cardFlop2.CurrentCard, cardsTheme, false);
            cardFlop3.imageFace.Source = CardExt.GetImage(cardFlop3.CurrentCard, cardsTheme, false);
            cardFlop4.imageFace.Source = CardExt.GetCardBack(cardBack.Value);
            cardFlop5.imageFace.Source = CardExt.GetCardBack(cardBack.Value);
        }

        /// <summary>
        /// Maps the saved threshold in big blinds to a radio button: -1 never, 0 always, 1, 2, 5
        /// and 10 at least that many. A null setting reads as 0, and any other number also selects
        /// Always.
        /// </summary>
        void InitTimeBankAutoStartOptions()
        {
            var bb = SettingsUser.Current.TimeBankAutoStartThresholdBB.GetValueOrDefault();
            switch (bb) 
            {
                case -1:
                    this.rbNever.IsChecked = true;
                    break;
                case 0:
                    this.rbAlways.IsChecked = true;
                    break;
                case 1:
                    this.rbAtLeast1BB.IsChecked = true;
                    break;
                case 2:
                    this.rbAtLeast2BB.IsChecked = true;
                    break;
                case 5:
                    this.rbAtLeast5BB.IsChecked = true;
                    break;
                case 10:
                    this.rbAtLeast10BB.IsChecked = true;
                    break;
                default:
                    this.rbAlways.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Inverse of InitTimeBankAutoStartOptions: tests the buttons in order and returns the
        /// first checked one's value, or 0 (Always) when none is checked.
        /// </summary>
        int GetSelectedTimeBankThreshold()
        {
            if (this.rbNever.IsChecked.GetValueOrDefault())
                return -1;
            if (this.rbAlways.IsChecked.GetValueOrDefault())
                return 0;
            if (this.rbAtLeast1BB.IsChecked.GetValueOrDefault())
                return 1;
            if (this.rbAtLeast2BB.IsChecked.GetValueOrDefault())
                return 2;
            if (this.rbAtLeast5BB.IsChecked.GetValueOrDefault())
                return 5;
            if (this.rbAtLeast10BB.IsChecked.GetValueOrDefault())
                return 10;
            return 0;
        }

        /// <summary>
        /// Stores the threshold in user settings and sends it to the server as Value2 of a
        /// TimeBankSettings message; it reaches disk only when SaveSettings runs.
        /// </summary>
        void SaveTimeBankAutoStartOptions()
        {
            var value = this.GetSelectedTimeBankThreshold();
            SettingsUser.Current.TimeBankAutoStartThresholdBB = value;
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.TimeBankSettings, Value2 = value });
        }

        /// <summary>
        /// A save failure is logged and not rethrown, so the caller carries on and still reports
        /// success.
        /// </summary>
        void SaveSettings()
        {
            try
            {
                SettingsUser.Current.Save();
            }
            catch (Exception ex)
            {
                Logger.Log("ERROR: Cannot save settings for user!", ex);
            }
        }

        /// <summary>
        /// After loading, keeps the per-sound mute panel enabled only while master mute is off.
        /// </summary>
        private void chkMute_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding)
            {
                return;
            }

            spMuteCertain.IsEnabled = !chkMute.IsChecked.Value;
        }

        /// <summary>
        /// Checking rebuilds the trigger from the radio and combo state; unchecking writes the
        /// current trigger to AutoRebuyTriggerChoiceOld on SettingsUser.Current straight away, not
        /// on apply, and then sets Off. Either way the add-chips buttons are refreshed.
        /// </summary>
        private void chkAutoRebuyRing_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding)
            {
                return;
            }

            if (chkAutoRebuyRing.IsChecked.GetValueOrDefault())
                autoRebuyTriggerChoice = rbIfIAmOutOfChips.IsChecked.GetValueOrDefault()
                    ? AutoRebuyTrigger.OutOfChips
                    : (AutoRebuyTrigger)(cbIfIFallUnder.SelectedIndex + 2);
            else
            {
                SettingsUser.Current.AutoRebuyTriggerChoiceOld = autoRebuyTriggerChoice;
                autoRebuyTriggerChoice = AutoRebuyTrigger.Off;
            }

            RefreshRadioButtonsAddChipsTo();
        }

        private void rbIfIAmOutOfChips_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding)
            {
                return;
            }

            // One handler serves both trigger radio buttons; the sender's Name tells them apart.
            System.Windows.Controls.RadioButton rb = sender as System.Windows.Controls.RadioButton;
            if (rb.Name == rbIfIAmOutOfChips.Name)
            {
                autoRebuyTriggerChoice = AutoRebuyTrigger.OutOfChips;
                // Running out of chips allows topping up to any of the three amounts.
                rbTableMinimum.IsEnabled = true;
                rbTableDefault.IsEnabled = true;
                rbTableMaximum.IsEnabled = true;
            }
            else
            {
                // rbIfIFallUnder is checked: the trigger comes from the combo box selection
                autoRebuyTriggerChoice = (AutoRebuyTrigger)(cbIfIFallUnder.SelectedIndex + 2);
                RefreshRadioButtonsAddChipsTo();
            }
        }

        /// <summary>
        /// One handler serves the three add-chips radio buttons and sets the working field from the
        /// sender's Name.
        /// </summary>
        private void rbAddChipsTo_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding)
            {
                return;
            }

            System.Windows.Controls.RadioButton rb = sender as System.Windows.Controls.RadioButton;
            if (rb.Name == rbTableDefault.Name)
            {
                autoRebuyAddChipsChoice = AutoRebuyAddChipsTo.TableDefault;
            }
            else if(rb.Name == rbTableMaximum.Name)
            {
                autoRebuyAddChipsChoice = AutoRebuyAddChipsTo.TableMaximum;
            }
            else if(rb.Name == rbTableMinimum.Name)
            {
                autoRebuyAddChipsChoice = AutoRebuyAddChipsTo.TableMinimum;
            }
        }

        private void cbIfIFallUnder_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (_isBinding)
            {
                return;
            }

            // Same mapping as the constructor: index 0 becomes trigger value 2.
            autoRebuyTriggerChoice = (AutoRebuyTrigger)(cbIfIFallUnder.SelectedIndex + 2);
            RefreshRadioButtonsAddChipsTo();
        }

        /// <summary>
        /// Enables the add-chips buttons allowed for the working trigger and, if the checked one
        /// gets disabled, checks an enabled one instead. A null trigger returns at once; Off,
        /// OutOfChips and other values fall to default and leave the buttons as they are.
        /// </summary>
        private void RefreshRadioButtonsAddChipsTo()
        {
            if (!autoRebuyTriggerChoice.HasValue)
            {
                return;
            }

            switch (autoRebuyTriggerChoice.Value)
            {
                // Every target stays selectable.
                case AutoRebuyTrigger.UnderTableMax:
                    rbTableMinimum.IsEnabled = true;
                    rbTableDefault.IsEnabled = true;
                    rbTableMaximum.IsEnabled = true;
                    break;

                // With Minimum checked, this trigger disables Minimum and checks Default; setting
                // IsChecked raises that button's Checked event.
                case AutoRebuyTrigger.UnderTableDefault:
                    rbTableMinimum.IsEnabled = false;
                    rbTableDefault.IsEnabled = true;
                    rbTableMaximum.IsEnabled = true;

                    if (rbTableMinimum.IsChecked.GetValueOrDefault())
                    {
                        rbTableDefault.IsChecked = true;
                    }
                    break;

                // Only Maximum stays selectable, and a Minimum or Default choice moves to Maximum.
                case AutoRebuyTrigger.UnderTableMin:
                    rbTableMinimum.IsEnabled = false;
                    rbTableDefault.IsEnabled = false;
                    rbTableMaximum.IsEnabled = true;

                    if (rbTableMinimum.IsChecked.GetValueOrDefault() || rbTableDefault.IsChecked.GetValueOrDefault())
                    {
                        rbTableMaximum.IsChecked = true;
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Redraws the preview from both list selections; it does nothing unless both lists have
        /// one, which is not the case once CmdOK_Click has cleared them.
        /// </summary>
        private void listBoxCards_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (_isBinding || listBoxCardsTheme.SelectedItem == null || listBoxCardsBack.SelectedItem == null)
            {
                return;
            }

            SetPreviewCards(
                ((CardInfo)listBoxCardsTheme.SelectedItem).Theme,
                ((CardInfo)listBoxCardsBack.SelectedItem).Back);
        }

        /// <summary>
        /// Same as listBoxCards_SelectionChanged, for a change of card back.
        /// </summary>
        private void listBoxCardBacks_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (_isBinding || listBoxCardsTheme.SelectedItem == null || listBoxCardsBack.SelectedItem == null)
            {
                return;
            }

            SetPreviewCards(
                ((CardInfo)listBoxCardsTheme.SelectedItem).Theme,
                ((CardInfo)listBoxCardsBack.SelectedItem).Back);
        }

        private void CmdApply_Click(object sender, RoutedEventArgs e)
        {
            TryApplySettings();
        }

        /// <summary>
        /// Checks the selection first: both list indexes must be within the name list and the image
        /// collection, or it logs, shows an error and returns false before writing any setting.
        /// Otherwise it copies each control to SettingsUser.Current, sends the server-side options,
        /// saves and returns true.
        /// </summary>
        private bool TryApplySettings()
        {
            // The list indexes are used as indexes into the name lists, which relies on the lists
            // showing TableImages and BackgroundImages in their own order.
            int tblIdx = listBoxTables.SelectedIndex;
            var bgIdx = listBoxBackgrounds.SelectedIndex;
            if (tblIdx < 0 || tblIdx >= _tableImages.Count || tblIdx >= TableImages.Count ||
                bgIdx < 0 || bgIdx >= _tableBackgrounds.Count || bgIdx >= BackgroundImages.Count)
            {
                Logger.Log($"ERROR: Cannot apply options with invalid appearance selection. Table index: {tblIdx}, background index: {bgIdx}.");
                WPFMessageBox.Show(this, Dic.Get("OptionBackgroundsAndTables") + ": " + Dic.Get("GlobalError"), Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            SettingsUser.Current.StacksInBBs = chkStacksInBBs.IsChecked.GetValueOrDefault();
            SettingsUser.Current.NeverRabbitHunt = chkNeverRabbitHunt.IsChecked.GetValueOrDefault();
            SettingsUser.Current.AlwaysBringIn = chkAlwaysBringIn.IsChecked.GetValueOrDefault();
            SettingsUser.Current.AlwaysShowStandPat = chkAlwaysShowStandPat.IsChecked.GetValueOrDefault();
            SettingsUser.Current.HideFoldedCards = chkHideFoldedCards.IsChecked.GetValueOrDefault();
            SettingsUser.Current.AutoMuck = chkAutoMuck.IsChecked.GetValueOrDefault();
            // Auto-muck is stored locally and also sent to the server as 1 or 0.
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.SetAutoMuck, Value = Util.BoolToInt(chkAutoMuck.IsChecked.GetValueOrDefault()) });
            SettingsUser.Current.IsRacetrackTable = rbRacetrack.IsChecked.GetValueOrDefault(); // false if Oval is checked
            SettingsUser.Current.AdjustBetSizeWithBB = rbAdjustBetSizeBB.IsChecked.GetValueOrDefault();

            // The run-it-twice combo index is sent unchanged as the message value.
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.SetRunItTwice, Value = cbRun2Times.SelectedIndex });

            SettingsUser.Current.AskConfirmationBeforeAppClosing = chkAskConfirmtionBeforeAppClosing.IsChecked.GetValueOrDefault();
            SettingsUser.Current.AskConfirmationBeforeTableClosing = chkAskConfirmtionBeforeTableClosing.IsChecked.GetValueOrDefault();
            SettingsUser.Current.AskConfirmationBeforeAllIn = chkAskConfirmtionBeforeAllIn.IsChecked.GetValueOrDefault();
            SettingsUser.Current.DisableBiddingHotkeys = chkDisableBiddingHotkeys.IsChecked.GetValueOrDefault();
            SettingsUser.Current.ShowWinningAnimation = chkShowWinningAnimation.IsChecked.GetValueOrDefault();
            SettingsUser.Current.ShowHandStrength = chkShowHandStrength.IsChecked.GetValueOrDefault();
            // Take-focus is only sent to the server and is not stored in SettingsUser.
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.SetJumpToTable, Value = Util.BoolToInt(chkTakeFocus.IsChecked.GetValueOrDefault()) });

            // Both indexes were range-checked above.
            SettingsUser.Current.TableImage = _tableImages[tblIdx];
            SettingsUser.Current.TableBackground = _tableBackgrounds[bgIdx];
            CardInfo selectedCardTheme = listBoxCardsTheme.SelectedItem as CardInfo;
            CardInfo selectedCardBack = listBoxCardsBack.SelectedItem as CardInfo;

            // A list with no selection leaves the saved theme or back unchanged.
            if (selectedCardTheme != null)
            {
                SettingsUser.Current.CardsTheme = selectedCardTheme.Theme;
            }

            if (selectedCardBack != null)
            {
                SettingsUser.Current.CardsBack = selectedCardBack.Back;
            }
            
            SettingsUser.Current.HandHistorySimplifiedCards = chkHandHistorySimplifiedCards.IsChecked.GetValueOrDefault();
            // Clears the CardExt cache once the new theme and back are stored.
            CardExt.ClearCache();

            SettingsUser.Current.AutoAddOnTournament = chkAutoAddOn.IsChecked.GetValueOrDefault();
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.SetMTTAutoAddOn, Value = SettingsUser.Current.AutoAddOnTournament ? 1 : 0 });
            SettingsUser.Current.AutoRebuy2XTournament = chkAutoRebuy2XTour.IsChecked.GetValueOrDefault();
            OBROZO.Current.SendTournamentAutoRebuyToServer();
            SettingsUser.Current.AutoRebuyTournament = chkAutoRebuyTour.IsChecked.GetValueOrDefault();
            OBROZO.Current.SendTournamentAutoRebuyToServer();

            // Trigger and top-up target come from the working fields kept by the handlers, not
            // from the controls, and are set before UpdateAutoReloadOption runs.
            SettingsUser.Current.AutoRebuyTriggerChoice = autoRebuyTriggerChoice;

            SettingsUser.Current.AutoRebuyAddChipsToChoice = autoRebuyAddChipsChoice;
            OBROZO.Current.UpdateAutoReloadOption();

            
            // If no sort button is checked, the saved SortCards value stays as it was.
            if (rbSortDefault.IsChecked.GetValueOrDefault())
            {
                SettingsUser.Current.SortCards = SortCards.Default;
            }
            else if (rbSortAscending.IsChecked.GetValueOrDefault())
            {
                SettingsUser.Current.SortCards = SortCards.Ascending;
            }
            else if (rbSortDescending.IsChecked.GetValueOrDefault())
            {
                SettingsUser.Current.SortCards = SortCards.Descending;
            }
            else if (rbSortByColor.IsChecked.GetValueOrDefault())
            {
                SettingsUser.Current.SortCards = SortCards.ByColorDescending;
            }

            // emoticons and text bubbles
            SettingsUser.Current.MuteTextBubbles = chkMuteTextBubbles.IsChecked.GetValueOrDefault();
            SettingsUser.Current.DontShowTextBubbles = chkDontShowTextBubbles.IsChecked.GetValueOrDefault();
            SettingsUser.Current.MuteEmoticons = chkMuteEmoticons.IsChecked.GetValueOrDefault();
            SettingsUser.Current.DontShowEmoticons = chkDontShowEmoticons.IsChecked.GetValueOrDefault();

            SettingsUser.Current.MuteBiddingVoice = chkMuteBiddingVoice.IsChecked.GetValueOrDefault();
            SettingsUser.Current.MuteWinningSound = chkMuteWinningSound.IsChecked.GetValueOrDefault();
            SettingsUser.Current.MuteYourTurnAlert = chkMuteYourTurnAlert.IsChecked.GetValueOrDefault();

            // Inverted back: a checked mute box stores PlayCardsSound as false.
            SettingsUser.Current.PlayCardsSound = !(chkMuteCardsSounds.IsChecked.GetValueOrDefault());
            SettingsUser.Current.MuteApplause = chkMuteApplause.IsChecked.GetValueOrDefault();
            SettingsUser.Current.Mute = chkMute.IsChecked.GetValueOrDefault();

            SettingsUser.Current.SliderShortcutButtonsConfig =  ucSliderShortcutButtonsOptions.GetSliderShortcutButtonsConfiguration();
            // Runs before SaveSettings, so the saved file holds the new threshold.
            SaveTimeBankAutoStartOptions();
            SaveSettings();

            return true;
        }

        private void CmdOK_Click(object sender, RoutedEventArgs e)
        {
            // On an invalid selection the window stays open with the user's edits; the card lists
            // are emptied only on the success path.
            if (!TryApplySettings())
            {
                return;
            }
            listBoxCardsTheme.Items.Clear();
            listBoxCardsBack.Items.Clear();
            Close();
        }

        private void CmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without copying control values into the settings.
            Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the caller's name when none is passed; the setters here pass
        /// nameof explicitly.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
