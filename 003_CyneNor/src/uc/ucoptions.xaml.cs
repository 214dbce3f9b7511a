/*
 * Binds the options panel to SettingsUser.Current, the profile preferences of OBROZO.Current and
 * several server messages. The constructor translates captions, fills the table lists and applies
 * SettingsProgram visibility flags. It then copies each stored value into its control while
 * _isBinding is true. Every change handler returns early until that flag is cleared at the end of
 * the constructor, so loading never writes back. After that, each handler writes one setting and
 * saves it, sends it to the server, or both; the auto-rebuy trigger and add-chips-to choices are
 * coupled through RefreshRadioButtonsAddChipsTo, and the expanders act as an accordion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using CyneNor.Server;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucOptions.xaml
    /// </summary>
    public partial class ucOptions
    {
        /// <summary>
        /// Background file names, filled in the same order as the descriptions in cbBackgrounds, so
        /// a combo index is also an index here; _tableImages pairs with cbTables the same way.
        /// </summary>
        private readonly List<string> _tableBackgrounds = new List<string>();
        private readonly List<string> _tableImages = new List<string>();
        /// <summary>
        /// Starts true so the Checked, Unchecked and SelectionChanged events raised while the
        /// constructor sets control values are ignored. It is cleared only at the end of the
        /// non-design-mode block, so in the designer it stays true and no handler ever writes
        /// settings.
        /// </summary>
        private readonly bool _isBinding = true; // True if the class is still binding and not ready to r/w settings

        public ucOptions()
        {
            // Must run first, because the named controls used below are only assigned by
            // InitializeComponent.
            this.InitializeComponent();

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Translate();
                FillBackgroundsAndTables();
                // Subscribed once here and removed in UcOptions_Unloaded; each save re-applies
                // SetTheme so the theme-dependent pickers follow a theme change.
                SettingsUser.Current.SettingsUserSaving += Current_SettingsSaving;
                this.Unloaded += UcOptions_Unloaded;
                // Program-level flags decide which pickers are shown at all; the hotkey checkbox
                // is shown only when SettingsProgram.DisableBiddingHotkeys is false.
                Util.SetVisible(spTableShape, SettingsProgram.CanChangeTableShape);
                Util.SetVisible(spTableBackground, SettingsProgram.CanChangeTableBackground);
                Util.SetVisible(spCardsTheme, SettingsProgram.CanChangeCardTheme);
                Util.SetVisible(spCardsBack, SettingsProgram.CanChangeCardBack);
                Util.SetVisible(chkRunItTwice, SettingsProgram.RunItTwice);
                Util.SetVisible(chkDisableBiddingHotkeys, !SettingsProgram.DisableBiddingHotkeys);
                // Runs after the SetVisible calls above, so for spCardsBack the visibility chosen
                // by SetTheme is the one left in place.
                SetTheme();
            }

            if (!Util.IsDesignMode())
            {
                // read settings
                chkAutoBlind.IsChecked = SettingsUser.Current.AutoBlind;

                // auto rebuy trigger
                if (SettingsUser.Current.AutoRebuyTriggerChoice == null)
                {
                    // A null trigger means none is stored yet, so the program default is written
                    // into SettingsUser.Current; SaveSettings is not called here.
                    SettingsUser.Current.AutoRebuyTriggerChoice = (AutoRebuyTrigger)SettingsProgram.DefaultAutoRebuyTrigger;
                }
                // Ring auto rebuy counts as on for any trigger other than Off; the Checked event
                // this raises is ignored while _isBinding is true.
                chkAutoRebuyRing.IsChecked = SettingsUser.Current.AutoRebuyTriggerChoice != AutoRebuyTrigger.Off;

                // add chips to
                if (SettingsUser.Current.AutoRebuyAddChipsToChoice == null)
                {
                    SettingsUser.Current.AutoRebuyAddChipsToChoice = (AutoRebuyAddChipsTo)SettingsProgram.DefaultAddChipsTo;
                }
                // trigger
                if (SettingsUser.Current.AutoRebuyTriggerChoice == AutoRebuyTrigger.Off)
                {
                    // set to some default
                    if (SettingsUser.Current.AutoRebuyTriggerChoiceOld != null && SettingsUser.Current.AutoRebuyTriggerChoiceOld != AutoRebuyTrigger.OutOfChips)
                    {
                        rbIfIFallUnder.IsChecked = true;
                        // Trigger values sit two above the combo index: a stored value of 3 gives
                        // index 1, the "Table default" item, and a value of 4 gives index 2,
                        // "Table maximum".
                        cbIfIFallUnder.SelectedIndex = (int)SettingsUser.Current.AutoRebuyTriggerChoiceOld - 2;
                    }
                    else
                    {
                        rbIfIAmOutOfChips.IsChecked = true;
                    }
                }
                else
                {
                    // set old values
                    if (SettingsUser.Current.AutoRebuyTriggerChoice == AutoRebuyTrigger.OutOfChips)
                    {
                        rbIfIAmOutOfChips.IsChecked = true;
                    }
                    else
                    {
                        rbIfIFallUnder.IsChecked = true;
                        cbIfIFallUnder.SelectedIndex = (int)SettingsUser.Current.AutoRebuyTriggerChoice - 2;
                    }
                }

                // add chips to
                if (SettingsUser.Current.AutoRebuyAddChipsToChoice == AutoRebuyAddChipsTo.TableMinimum)
                {
                    rbTableMinimum.IsChecked = true;
                }
                else
                {
                    if (SettingsUser.Current.AutoRebuyAddChipsToChoice == AutoRebuyAddChipsTo.TableDefault)
                    {
                        rbTableDefault.IsChecked = true;
                    }
                    else
                    {
                        if (SettingsUser.Current.AutoRebuyAddChipsToChoice == AutoRebuyAddChipsTo.TableMaximum)
                        {
                            rbTableMaximum.IsChecked = true;
                        }
                    }
                }

                // refresh 
                RefreshRadioButtonsAddChipsTo();

                // tournament auto rebuy
                chkAutoRebuyTour.IsChecked = SettingsUser.Current.AutoRebuyTournament;
                chkAutoRebuy2XTour.IsChecked = SettingsUser.Current.AutoRebuy2XTournament;

                // auto add-on
                chkAutoAddOn.IsChecked = SettingsUser.Current.AutoAddOnTournament;

                // gameplay
                chkHideFoldedCards.IsChecked = SettingsUser.Current.HideFoldedCards ?? SettingsProgram.HideFoldedCardsDefault;
                chkDisableBiddingHotkeys.IsChecked = SettingsUser.Current.DisableBiddingHotkeys ?? SettingsProgram.DisableBiddingHotkeys;
                chkShowWinningAnimation.IsChecked = SettingsUser.Current.ShowWinningAnimation ?? SettingsProgram.ShowWinningAnimation;
                // Auto muck, jump-to-table and run-it-twice come from the server profile, not from
                // local settings; without Preferences these boxes keep their unchecked default.
                if (OBROZO.Current.Profile?.Preferences != null)
                {
                    chkTakeFocus.IsChecked = OBROZO.Current.Profile.Preferences.JumpToTable;
                    chkAutoMuck.IsChecked = OBROZO.Current.Profile.Preferences.AutoMuck;
                    chkRunItTwice.IsChecked = OBROZO.Current.Profile.Preferences.RunItTwice != 0;
                }

                // popups
                chkAskConfirmtionBeforeAllIn.IsChecked = SettingsUser.Current.AskConfirmationBeforeAllIn ?? SettingsProgram.AskConfirmationBeforeAllIn;
                chkAskConfirmtionBeforeTableClosing.IsChecked = SettingsUser.Current.AskConfirmationBeforeTableClosing ?? SettingsProgram.AskConfirmationBeforeTableClosing;
                chkAskConfirmtionBeforeAppClosing.IsChecked = SettingsUser.Current.AskConfirmationBeforeAppClosing ?? SettingsProgram.AskConfirmationBeforeAppClosing;

                // sound
                chkMute.IsChecked = SettingsUser.Current.Mute ?? SettingsProgram.MuteAllSounds;
                // While everything is muted, the per-sound mute boxes are disabled rather than
                // cleared, so their own values survive.
                spMuteCertain.IsEnabled = !chkMute.IsChecked.Value;

                // The stored setting is the positive PlayCardsSound, so the checkbox shows its
                // negation.
                chkMuteCardsSounds.IsChecked = !SettingsUser.Current.PlayCardsSound;
                chkMuteApplause.IsChecked = SettingsUser.Current.MuteApplause ?? SettingsProgram.MuteApplauseSoundDefault;
                chkMuteYourTurnAlert.IsChecked = SettingsUser.Current.MuteYourTurnAlert;
                chkMuteWinningSound.IsChecked = SettingsUser.Current.MuteWinningSound ?? SettingsProgram.MuteWinningSoundDefault;
                chkMuteBiddingVoice.IsChecked = SettingsUser.Current.MuteBiddingVoice ?? SettingsProgram.MuteBiddingVoiceSoundDefault;


                // appearance
                if (SettingsUser.Current.CardsTheme == null)
                {
                    // As with the trigger, these program defaults are written into
                    // SettingsUser.Current so the index arithmetic below never casts a null.
                    SettingsUser.Current.CardsTheme = SettingsProgram.DefaultCardTheme;
                }
                if (SettingsUser.Current.CardsBack == null)
                {
                    SettingsUser.Current.CardsBack = SettingsProgram.DefaultCardBack;
                }
                if (SettingsUser.Current.IsRacetrackTable == null)
                {
                    SettingsUser.Current.IsRacetrackTable = SettingsProgram.IsRacetrackTableDefault;
                }
                // Enum values sit one above the combo index: CardsTheme 3 selects index 2, the
                // third item added in Translate, so the item order there must match the enum.
                cbCardsTheme.SelectedIndex = (int)SettingsUser.Current.CardsTheme - 1;
                cbCardsBack.SelectedIndex = (int)SettingsUser.Current.CardsBack - 1;
                rbRacetrack.IsChecked = SettingsUser.Current.IsRacetrackTable;
                // The two shape radio buttons always get opposite states.
                rbOval.IsChecked = SettingsUser.Current.IsRacetrackTable == null ? null : !SettingsUser.Current.IsRacetrackTable;
                // Cleared last, after every control has its value, so from here on user changes
                // reach the handlers.
                _isBinding = false;
            }
        }

        private void UcOptions_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches the save hook. The constructor is the only place it is attached, so a
            // control that is loaded again after unloading gets no further SetTheme calls from
            // saves.
            SettingsUser.Current.SettingsUserSaving -= Current_SettingsSaving;
        }

        private void Current_SettingsSaving(object sender, CancelEventArgs e)
        {
            // Re-evaluated on every save, because ThemeName may have changed since the control was
            // constructed.
            SetTheme();
        }

        private void SetTheme()
        {
            // For the three named themes, the card-back picker and the background and table
            // pickers are hidden; any other theme shows the background and table pickers again,
            // and the card-back picker when the program allows it.
            if ("Christmas".Equals(SettingsUser.Current.ThemeName) || "StarWars".Equals(SettingsUser.Current.ThemeName) || "Ice".Equals(SettingsUser.Current.ThemeName))
            {
                // hide some noise
                Util.SetVisible(spCardsBack, false);
                Util.SetVisible(spBackgroundsAndTables, false);
            }
            else
            {
                // restore
                Util.SetVisible(spCardsBack, SettingsProgram.CanChangeCardBack);
                Util.SetVisible(spBackgroundsAndTables, true);
            }
        }

        /// <summary>
        /// Fills every caption from Dic by key. The combo lists are cleared before adding, so a
        /// repeat call does not duplicate entries. Their order fixes the enum mapping (index plus
        /// one) used by the constructor and the selection handlers.
        /// </summary>
        private void Translate()
        {
            // title
            tbPopupTitle.Text = Dic.Get("TableOptions");

            // headers
            expAppearance.Header = Dic.Get("OptionsAppearance");
            expGameplay.Header = Dic.Get("OptionsGameplay");
            expAutoRebuy.Header = Dic.Get("OptionsAutoRebuy");
            expSound.Header = Dic.Get("OptionsSound");

            // Cash & SNG
            chkAutoBlind.Content = Dic.Get("OptionAutoBlind");
            chkAutoMuck.Content = Dic.Get("OptionAutoMuck");

            // Cash only
            chkAutoRebuyRing.Content = Dic.Get("OptionAutoRebuy");

            // MTT
            chkAutoRebuyTour.Content = Dic.Get("OptionAutoRebuy");
            chkAutoRebuy2XTour.Content = Dic.Get("OptionAutoRebuy2X");
            chkDisableBiddingHotkeys.Content = Dic.Get("OptionsTurnOffBiddingKeys");
            chkAutoAddOn.Content = Dic.Get("OptionAutoAddOn");

            // sound
            chkMute.Content = Dic.Get("OptionMuteSound");
            chkMuteBiddingVoice.Content = Dic.Get("OptionsMuteBiddingVoice");
            chkMuteCardsSounds.Content = Dic.Get("OptionsMuteCardsSounds");
            chkMuteWinningSound.Content = Dic.Get("OptionsMuteWinningSound");
            chkMuteYourTurnAlert.Content = Dic.Get("OptionsMuteYourTurnAlert");
            chkMuteApplause.Content = Dic.Get("OptionMuteSoundApplause");

            // Gameplay
            chkHideFoldedCards.Content = Dic.Get("OptionHideFoldedCards");
            // This replaces the caption given to the same checkbox under the MTT group above.
            chkDisableBiddingHotkeys.Content = Dic.Get("OptionDisableBiddingHotkeys");
            chkShowWinningAnimation.Content = Dic.Get("OptionShowWinningAnimation");
            chkAskConfirmtionBeforeAllIn.Content = Dic.Get("OptionConfirmationBeforeAllIn");
            chkAskConfirmtionBeforeTableClosing.Content = Dic.Get("OptionConfirmationBeforeTableClosing");
            chkAskConfirmtionBeforeAppClosing.Content = Dic.Get("OptionConfirmationBeforeAppClosing");

            // Appearance
            gbCards.Header = Dic.Get("OptionCards");
            lblCards.Text = Dic.Get("OptionFace") + ":";
            lblCardBacks.Text = Dic.Get("OptionBack") + ":";
            gbBackgroundsAndTables.Header = Dic.Get("OptionBackgroundsAndTables");
            rbRacetrack.Content = Dic.Get("OptionRacetrack");
            rbOval.Content = Dic.Get("OptionOval");
            lblBG.Text = Dic.Get("OptionBackground") + ":";
            lblTable.Text = Dic.Get("OptionTable") + ":";
            cbCardsTheme.Items.Clear();
            cbCardsTheme.Items.Add(Dic.Get("OptionClassicBoldCards"));
            cbCardsTheme.Items.Add(Dic.Get("OptionBigCards"));
            cbCardsTheme.Items.Add(Dic.Get("Option4ColorCardsDark"));
            cbCardsTheme.Items.Add(Dic.Get("Option4ColorCardsLight"));
            cbCardsTheme.Items.Add(Dic.Get("OptionModernCards"));
            cbCardsTheme.Items.Add(Dic.Get("OptionClassicCards"));
            cbCardsTheme.Items.Add(Dic.Get("OptionSlickCards"));
            cbCardsTheme.Items.Add(Dic.Get("OptionOldSchoolCards"));
            cbCardsTheme.Items.Add(Dic.Get("OptionBlackRed"));
            cbCardsBack.Items.Clear();
            // Card back captions are fixed text; only their position matters, since index plus one
            // becomes the CardBack value.
            cbCardsBack.Items.Add("Card Back 1");
            cbCardsBack.Items.Add("Card Back 2");
            cbCardsBack.Items.Add("Card Back 3");
            cbCardsBack.Items.Add("Card Back 4");
            cbCardsBack.Items.Add("Card Back 5");
            cbCardsBack.Items.Add("Card Back 6");
            cbCardsBack.Items.Add("Card Back 7");
            // Produces the run-it-twice text followed by the global text in parentheses.
            chkRunItTwice.Content = string.Format("{0} ({1})", Dic.Get("OptionRunItTwice"), Dic.Get("OptionGlobal"));
            chkRunItTwice.ToolTip = Dic.Get("OptionRunItTwiceTooltip");
            chkTakeFocus.Content = Dic.Get("OptionPopWindowOnYourTurn");
        }

        /// <summary>
        /// Descriptions go to the combo boxes and file names to the private lists in the same
        /// order, so SettingsProgram must supply matching sequences. This runs while _isBinding is
        /// true, so setting SelectedIndex here writes nothing.
        /// </summary>
        private void FillBackgroundsAndTables()
        {
            foreach (var bgd in SettingsProgram.TableBackgroundsDescriptions)
            {
                cbBackgrounds.Items.Add(bgd);
            }

            foreach (var item in SettingsProgram.TableBackgroundsFileName)
            {
                _tableBackgrounds.Add(item);
            }

            foreach (var tables in SettingsProgram.TableImagesDescriptions)
            {
                cbTables.Items.Add(tables);
            }

            foreach (var item in SettingsProgram.TableImagesFileName)
            {
                _tableImages.Add(item);
            }

            // If there is no setting, we select whatever the program uses
            if (SettingsUser.Current.TableBackground == null)
            {
                // A missing user choice gets the program default, written into
                // SettingsUser.Current.
                SettingsUser.Current.TableBackground = SettingsProgram.DefaultBackground;
            }
            if (SettingsUser.Current.TableImage == null)
            {
                SettingsUser.Current.TableImage = SettingsProgram.DefaultTable;
            }

            // Select the option
            cbBackgrounds.SelectedIndex = _tableBackgrounds.IndexOf(SettingsUser.Current.TableBackground);
            cbTables.SelectedIndex = _tableImages.IndexOf(SettingsUser.Current.TableImage);
        }

        /// <summary>
        /// Every handler that stores locally saves through here. Any exception is logged and
        /// swallowed, so the in-memory setting keeps the new value even when the write fails.
        /// </summary>
        private void SaveSettings()
        {
            try
            {
                SettingsUser.Current.Save();
            }
            catch (Exception ex)
            {
                ExceptionLog.Log("ERROR: Cannot save settings for user!", ex, false);
            }
        }

        private void chkAutoBlind_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            SettingsUser.Current.AutoBlind = chkAutoBlind.IsChecked.Value;
            SaveSettings();
        }

        private void chkAutoMuck_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            // Auto muck is only sent to the server as SetAutoMuck, with 1 or 0 from the checkbox
            // (null counts as unchecked); nothing is stored locally, and the box is initialised
            // from the server profile.
            OBROZO.Current.Send(new ClientMsg
            {
                Type = ClientMsgType.SetAutoMuck,
                Value = Util.BoolToInt(chkAutoMuck.IsChecked.GetValueOrDefault())
            });
        }

        private void chkMute_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            // Wired to both Checked and Unchecked; it enables or disables the per-sound panel to
            // match before saving.
            SettingsUser.Current.Mute = chkMute.IsChecked.Value;
            spMuteCertain.IsEnabled = !chkMute.IsChecked.Value;
            SaveSettings();
        }

        private void chkMuteApplause_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            SettingsUser.Current.MuteApplause = chkMuteApplause.IsChecked.Value;
            SaveSettings();
        }

        private void chkMuteCardSound_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            // Inverted: checking "mute card sounds" stores PlayCardsSound as false.
            SettingsUser.Current.PlayCardsSound = !chkMuteCardsSounds.IsChecked.Value;
            SaveSettings();
        }

        private void chkMuteYourTurnAlert_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            SettingsUser.Current.MuteYourTurnAlert = chkMuteYourTurnAlert.IsChecked.Value;
            SaveSettings();
        }

        private void chkMuteWinningSound_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            SettingsUser.Current.MuteWinningSound = chkMuteWinningSound.IsChecked.Value;
            SaveSettings();
        }

        private void chkMuteBiddingVoice_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            SettingsUser.Current.MuteBiddingVoice = chkMuteBiddingVoice.IsChecked.Value;
            SaveSettings();
        }

        private void chkHideFoldedCards_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            SettingsUser.Current.HideFoldedCards = chkHideFoldedCards.IsChecked.Value;
            SaveSettings();
        }

        private void cbBackground_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isBinding) return;
            // The combo index picks the file name at the same position in _tableBackgrounds; the
            // file name, not the description, is stored.
            SettingsUser.Current.TableBackground = _tableBackgrounds[cbBackgrounds.SelectedIndex];
            SaveSettings();
        }

        private void cbTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isBinding) return;
            SettingsUser.Current.TableImage = _tableImages[cbTables.SelectedIndex];
            SaveSettings();
        }

        /// <summary>
        /// Turning ring auto rebuy on rebuilds the trigger from the selected trigger radio button,
        /// using the fall-under combo index plus two for a threshold.
        /// Turning it off first copies the current trigger into AutoRebuyTriggerChoiceOld for the
        /// constructor to show later, then stores Off. Either way the add-chips buttons are
        /// refreshed and OBROZO updates its auto-reload option before the result is saved.
        /// </summary>
        private void chkAutoRebuyRing_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;

            if (chkAutoRebuyRing.IsChecked == true)
            {
                SettingsUser.Current.AutoRebuyTriggerChoice = rbIfIAmOutOfChips.IsChecked == true ? AutoRebuyTrigger.OutOfChips : (AutoRebuyTrigger)cbIfIFallUnder.SelectedIndex + 2;
            }
            else
            {
                // The order matters: copying before overwriting keeps the previous trigger instead
                // of Off.
                SettingsUser.Current.AutoRebuyTriggerChoiceOld = SettingsUser.Current.AutoRebuyTriggerChoice;
                SettingsUser.Current.AutoRebuyTriggerChoice = AutoRebuyTrigger.Off;
            }

            RefreshRadioButtonsAddChipsTo();

            OBROZO.Current.UpdateAutoReloadOption();

            SaveSettings();
        }

        /// <summary>
        /// Shared by both trigger radio buttons and wired to Checked only, so it runs once for the
        /// newly selected button, which is identified by Name.
        /// </summary>
        private void rbIfIAmOutOfChips_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;

            if ((sender as RadioButton).Name == rbIfIAmOutOfChips.Name)
            {
                SetTriggerChoice(AutoRebuyTrigger.OutOfChips);
                // RefreshRadioButtonsAddChipsTo has no case for OutOfChips, so the three targets
                // are re-enabled here, after an earlier fall-under choice may have disabled them.
                rbTableMinimum.IsEnabled = true;
                rbTableDefault.IsEnabled = true;
                rbTableMaximum.IsEnabled = true;
            }
            else
            {
                // This reverses the constructor's arithmetic: combo index 0 becomes trigger value
                // 2.
                SetTriggerChoice((AutoRebuyTrigger)cbIfIFallUnder.SelectedIndex + 2);
                RefreshRadioButtonsAddChipsTo();
            }

            OBROZO.Current.UpdateAutoReloadOption();

            SaveSettings();
        }

        /// <summary>
        /// Shared by the three add-chips-to buttons; the newly checked one is matched by Name and
        /// its value is stored. It also runs when RefreshRadioButtonsAddChipsTo moves the check, so
        /// a trigger change can store a new target before the trigger handler saves.
        /// </summary>
        private void rbAddChipsTo_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;

            var rb = sender as RadioButton;

            if (rb.Name == rbTableDefault.Name)
            {
                SettingsUser.Current.AutoRebuyAddChipsToChoice = AutoRebuyAddChipsTo.TableDefault;
            }
            if (rb.Name == rbTableMaximum.Name)
            {
                SettingsUser.Current.AutoRebuyAddChipsToChoice = AutoRebuyAddChipsTo.TableMaximum;
            }
            if (rb.Name == rbTableMinimum.Name)
            {
                SettingsUser.Current.AutoRebuyAddChipsToChoice = AutoRebuyAddChipsTo.TableMinimum;
            }

            OBROZO.Current.UpdateAutoReloadOption();

            SaveSettings();
        }

        /// <summary>
        /// With ring auto rebuy on, the chosen trigger takes effect; with it off, the choice is kept in
        /// AutoRebuyTriggerChoiceOld, from which reopening the options sets the trigger buttons.
        /// </summary>
        private void SetTriggerChoice(AutoRebuyTrigger trigger)
        {
            if (chkAutoRebuyRing.IsChecked == true) SettingsUser.Current.AutoRebuyTriggerChoice = trigger;
            else SettingsUser.Current.AutoRebuyTriggerChoiceOld = trigger;
        }

        private void cbIfIFallUnder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isBinding) return;
            if (rbIfIFallUnder.IsChecked != true) return;
            // Picking a new threshold, for example index 2 ("Table maximum"), stores trigger value
            // 4 and then narrows the allowed targets.
            SetTriggerChoice((AutoRebuyTrigger)cbIfIFallUnder.SelectedIndex + 2);

            RefreshRadioButtonsAddChipsTo();

            OBROZO.Current.UpdateAutoReloadOption();

            SaveSettings();
        }

        /// <summary>
        /// Keeps the rebuy target from falling below the trigger threshold. Under the table
        /// minimum, all three targets are allowed. Under the default, minimum is disabled and a
        /// checked minimum moves to default. Under the maximum, only maximum stays enabled and a
        /// lower check moves to it. Off and OutOfChips match no case and leave the buttons as they
        /// are.
        /// </summary>
        private void RefreshRadioButtonsAddChipsTo()
        {
            if (SettingsUser.Current.AutoRebuyTriggerChoice != null)
            {
                switch (SettingsUser.Current.AutoRebuyTriggerChoice)
                {
                    case AutoRebuyTrigger.UnderTableMin:
                        rbTableMinimum.IsEnabled = true;
                        rbTableDefault.IsEnabled = true;
                        rbTableMaximum.IsEnabled = true;
                        break;
                    case AutoRebuyTrigger.UnderTableDefault:
                        rbTableMinimum.IsEnabled = false;
                        rbTableDefault.IsEnabled = true;
                        rbTableMaximum.IsEnabled = true;
                        if (rbTableMinimum.IsChecked == true) rbTableDefault.IsChecked = true;
                        break;
                    case AutoRebuyTrigger.UnderTableMax:
                        rbTableMinimum.IsEnabled = false;
                        rbTableDefault.IsEnabled = false;
                        rbTableMaximum.IsEnabled = true;
                        if (rbTableMinimum.IsChecked == true || rbTableDefault.IsChecked == true) rbTableMaximum.IsChecked = true;
                        break;
                }
            }
        }

        private void chkAutoRebuyTour_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            // The setting is assigned before SendTournamentAutoRebuyToServer is called; the 2x
            // handler below follows the same order.
            SettingsUser.Current.AutoRebuyTournament = chkAutoRebuyTour.IsChecked.Value;
            OBROZO.Current.SendTournamentAutoRebuyToServer();
            SaveSettings();
        }

        private void chkAuto2xRebuy_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            SettingsUser.Current.AutoRebuy2XTournament = chkAutoRebuy2XTour.IsChecked.Value;
            OBROZO.Current.SendTournamentAutoRebuyToServer();
            SaveSettings();
        }

        private void chkAutoAddOn_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            SettingsUser.Current.AutoAddOnTournament = chkAutoAddOn.IsChecked.Value;
            // Unlike tournament rebuy, add-on is sent directly as a SetMTTAutoAddOn message
            // carrying 1 or 0 from the stored value.
            OBROZO.Current.Send(new ClientMsg
            {
                Type = ClientMsgType.SetMTTAutoAddOn,
                Value = SettingsUser.Current.AutoAddOnTournament ? 1 : 0
            });
            SaveSettings();
        }

        private void cbCards_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isBinding) return;
            // Index plus one gives the enum value; CardExt.ClearCache runs after the new theme is
            // stored.
            SettingsUser.Current.CardsTheme = cbCardsTheme.SelectedIndex + 1;
            CardExt.ClearCache();
            SaveSettings();
        }

        private void cbCardBacks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isBinding) return;
            SettingsUser.Current.CardsBack = cbCardsBack.SelectedIndex + 1;
            // The image path is "/Theme;component/Images/Cards/" plus the CardBack member name
            // plus ".png", so each member needs a PNG of exactly that name; CardExt.ImageBack is
            // replaced at once.
            CardExt.ImageBack = new BitmapImage(Util.PathToAppUri("/Theme;component/Images/Cards/" + Enum.GetName(typeof(CardBack), SettingsUser.Current.CardsBack) + ".png"));
            SaveSettings();
        }

        private void chkTakeFocus_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            // Jump-to-table is sent as SetJumpToTable; SaveSettings still runs, although no
            // SettingsUser property changes here.
            OBROZO.Current.Send(new ClientMsg
            {
                Type = ClientMsgType.SetJumpToTable,
                Value = Util.BoolToInt(chkTakeFocus.IsChecked.GetValueOrDefault())
            });
            SaveSettings();
        }

        private void chkShowWinningAnimation_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            SettingsUser.Current.ShowWinningAnimation = chkShowWinningAnimation.IsChecked.Value;
            SaveSettings();
        }

        private void chkDisableBiddingHotkeys_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            SettingsUser.Current.DisableBiddingHotkeys = chkDisableBiddingHotkeys.IsChecked.Value;
            SaveSettings();
        }

        private void chkAskConfirmtionBeforeAllIn_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            SettingsUser.Current.AskConfirmationBeforeAllIn = chkAskConfirmtionBeforeAllIn.IsChecked.Value;
            SaveSettings();
        }

        private void chkAskConfirmtionBeforeTableClosing_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            SettingsUser.Current.AskConfirmationBeforeTableClosing = chkAskConfirmtionBeforeTableClosing.IsChecked.Value;
            SaveSettings();
        }

        private void chkAskConfirmtionBeforeLobbyClosing_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            SettingsUser.Current.AskConfirmationBeforeAppClosing = chkAskConfirmtionBeforeAppClosing.IsChecked.Value;
            SaveSettings();
        }

        private void chkRunItTwice_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            // As with auto muck, run it twice is only sent to the server and nothing is saved
            // locally.
            OBROZO.Current.Send(new ClientMsg
            {
                Type = ClientMsgType.SetRunItTwice,
                Value = Util.BoolToInt(chkRunItTwice.IsChecked.GetValueOrDefault())
            });
        }

        private void rbRacetrack_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;
            // Both shape radio buttons share this Checked-only handler, so the newly checked one
            // decides the value: true for racetrack, false for oval.
            SettingsUser.Current.IsRacetrackTable = (sender as RadioButton).Name == rbRacetrack.Name;
            SaveSettings();
        }

        private void HandleExpanderCollapsed(object sender, RoutedEventArgs e)
        {
            // Expander.Collapsed is a bubbling routed event; marking it handled stops it there,
            // including the collapses that ExpandExculsively causes.
            e.Handled = true;
        }

        private void HandleExpanderExpanded(object sender, RoutedEventArgs e)
        {
            ExpandExculsively(sender as Expander);
        }

        /// <summary>
        /// Gives accordion behaviour: when one expander opens, every other Expander directly inside
        /// spExpanders is collapsed. Collapsing the open one by hand leaves all of them closed.
        /// </summary>
        private void ExpandExculsively(Expander expander)
        {
            foreach (var item in spExpanders.Children)
            {
                if (item is Expander && (item as Expander) != expander)
                {
                    (item as Expander).IsExpanded = false;
                }
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only hides the panel; each change was already saved or sent by its handler, so there
            // is nothing to roll back.
            Visibility = Visibility.Collapsed;
        }
    }
}
