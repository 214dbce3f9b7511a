/*
 * Shows the user's poker client options in an options panel and writes each change back to the
 * settings as soon as it is made. The constructor fills the combo boxes, fills in defaults for
 * unset settings and sets every control from SettingsUser.Current while _isBinding is true. Every
 * change handler returns early while _isBinding is true, so setting up the controls cannot write
 * anything back. After setup, each handler copies one control's value into the settings. Most
 * handlers then call SaveSettings, and some also notify OBROZO.Current so the server or the open
 * tables pick up the change. The auto-rebuy handlers share RefreshRadioButtonsAddChipsTo to keep
 * the "add chips to" radio buttons in line with the chosen trigger.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using CyneNorServer;

namespace CyneNor.uc
{
    public partial class ucOptions
    {
        /// <summary>
        /// Background file names, kept in the same order as the descriptions added to
        /// cbBackgrounds, so a combo index is also an index into this list.
        /// </summary>
        private readonly List<string> _tableBackgrounds = new List<string>();
        /// <summary>
        /// Table image file names, kept in the same order as cbTables items, so the two are read by
        /// the same index.
        /// </summary>
        private readonly List<string> _tableImages = new List<string>();
        /// <summary>
        /// True from construction until the constructor finishes loading settings into the
        /// controls. Every handler returns while it is set. If the second design-mode check fails,
        /// it stays true and the handlers never save anything.
        /// </summary>
        private readonly bool _isBinding = true;

        public ucOptions()
        {
            InitializeComponent();

            // Translate and FillBackgroundsAndTables run only outside the designer. They fill the
            // combo boxes that the code below selects into by index.
            if(!DesignerProperties.GetIsInDesignMode(this))
            {
                Translate();
                FillBackgroundsAndTables();
            }
                
            if (!Util.IsDesignMode())
            {
                chkAutoBlind.IsChecked = SettingsUser.Current.AutoBlind;

                // A null trigger is stored as Never here, so the comparisons below never see null.
                if (SettingsUser.Current.AutoRebuyTriggerChoice == null)
                    SettingsUser.Current.AutoRebuyTriggerChoice = AutoRebuyTrigger.Never;
                chkAutoRebuyRing.IsChecked = SettingsUser.Current.AutoRebuyTriggerChoice != AutoRebuyTrigger.Never;
                if (SettingsUser.Current.AutoRebuyAddChipsToChoice == null)
                    SettingsUser.Current.AutoRebuyAddChipsToChoice = AutoRebuyAddChipsTo.Table_Max_Buy_In;
                // When the ring rebuy is off (Never), the radio buttons show the trigger kept in
                // AutoRebuyTriggerChoiceOld, so turning rebuy back on finds the last choice. With
                // no saved old value, they fall back to "out of chips".
                if (SettingsUser.Current.AutoRebuyTriggerChoice == AutoRebuyTrigger.Never && (SettingsUser.Current.AutoRebuyTriggerChoiceOld == null || SettingsUser.Current.AutoRebuyTriggerChoiceOld==AutoRebuyTrigger.When_they_are_out_of_chips))
                {
                    rbIfIAmOutOfChips.IsChecked = true;
                } else if(SettingsUser.Current.AutoRebuyTriggerChoice == AutoRebuyTrigger.Never)
                {
                    rbIfIFallUnder.IsChecked = true;
                    // Combo index 0 stands for trigger value 2, so the index is the enum value
                    // minus 2. For example, an old trigger of 3 selects index 1. The handlers
                    // below reverse this with SelectedIndex + 2.
                    cbIfIFallUnder.SelectedIndex = (int)SettingsUser.Current.AutoRebuyTriggerChoiceOld - 2;
                }
                else if (SettingsUser.Current.AutoRebuyTriggerChoice == AutoRebuyTrigger.When_they_are_out_of_chips)
                {
                    rbIfIAmOutOfChips.IsChecked = true;
                }
                else {
                    rbIfIFallUnder.IsChecked = true;
                    cbIfIFallUnder.SelectedIndex = (int)SettingsUser.Current.AutoRebuyTriggerChoice - 2;
                }

                // If AddChipsTo holds some other value, none of the three radio buttons is
                // checked.
                if (SettingsUser.Current.AutoRebuyAddChipsToChoice == AutoRebuyAddChipsTo.Table_Min_Buy_In)
                {
                    rbTableMinimum.IsChecked = true;
                }
                else if (SettingsUser.Current.AutoRebuyAddChipsToChoice == AutoRebuyAddChipsTo.Table_Default_Buy_In)
                {
                    rbTableDefault.IsChecked = true;
                }
                else if (SettingsUser.Current.AutoRebuyAddChipsToChoice == AutoRebuyAddChipsTo.Table_Max_Buy_In)
                {
                    rbTableMaximum.IsChecked = true;
                }
                // Run after the add-chips radio button is checked, so the refresh can move an
                // option that is now disabled to an allowed one. Because _isBinding is still true,
                // any handler raised by that move returns early.
                RefreshRadioButtonsAddChipsTo();


                chkAutoRebuyTour.IsChecked = SettingsUser.Current.AutoRebuyTournament;
                chkAutoRebuy2XTour.IsChecked = SettingsUser.Current.AutoRebuy2XTournament;
                chkAutoAddOn.IsChecked = SettingsUser.Current.AutoAddOnTournament;

                chkMute.IsChecked = SettingsUser.Current.Mute;
                chkMuteCardsSound.IsChecked = !SettingsUser.Current.PlayCardsSound;
                // Several settings are nullable. When unset, the checkbox shows the default given
                // after ?? but nothing is written back to the settings.
                chkMuteApplause.IsChecked = SettingsUser.Current.MuteApplause ?? true;
                chkMuteYourTurnAlert.IsChecked = SettingsUser.Current.MuteYourTurnAlert;
                chkMuteWinningSound.IsChecked = SettingsUser.Current.MuteWinningSound ?? true;
                chkMuteBiddingVoice.IsChecked = SettingsUser.Current.MuteBiddingVoice ?? false;

                chkHideFoldedCards.IsChecked = SettingsUser.Current.HideFoldedCards??true;
                chkAutoMuck.IsChecked = SettingsUser.Current.AutoMuck ?? true ;
                // Reflects the process-wide render mode in effect now, not a stored value. Default
                // counts as accelerated and SoftwareOnly as not.
                chkAcceleration.IsChecked = RenderOptions.ProcessRenderMode == System.Windows.Interop.RenderMode.Default;
                chkTakeFocus.IsChecked = !SettingsUser.Current.PreventApplicationTakeFocus;
                chkShowWinningAnimation.IsChecked = SettingsUser.Current.ShowWinningAnimatioin ?? true;
                chkAskConfirmtionBeforeAllIn.IsChecked = SettingsUser.Current.AskConfirmationBeforeAllIn ?? false;
                chkAskConfirmtionBeforeTableClosing.IsChecked = SettingsUser.Current.AskConfirmationBeforeTableClosing ?? false;
                chkAskConfirmtionBeforeAppClosing.IsChecked = SettingsUser.Current.AskConfirmationBeforeAppClosing ?? false;


                // Unset card theme, card back and table shape get defaults written into the
                // settings object. They are not saved here; they are saved with the next change a
                // handler makes.
                if (SettingsUser.Current.CardsTheme == null)
                {
                    SettingsUser.Current.CardsTheme = CardsTheme.Classic_Cards;
                }
                if (SettingsUser.Current.CardsBack == null)
                {
                    SettingsUser.Current.CardsBack = CardBack.ModernBackCard;
                }
                if (SettingsUser.Current.IsRacetrackTable == null)
                {
                    SettingsUser.Current.IsRacetrackTable = true;
                }
                // Both enums map to combo items starting at value 1, so enum value 1 is index 0.
                // The Translate item order must follow the enum order.
                cbCardsTheme.SelectedIndex = (int)SettingsUser.Current.CardsTheme - 1;
                cbCardsBack.SelectedIndex = (int)SettingsUser.Current.CardsBack - 1;
                rbRacetrack.IsChecked = SettingsUser.Current.IsRacetrackTable;
                rbOval.IsChecked = !SettingsUser.Current.IsRacetrackTable;
                // Run-it-twice is read from the server profile, not from the local user settings.
                chkRunItTwice.IsChecked = OBROZO.Current.Profile.RunItTwice;


                // From here on, control changes made by the user are written to the settings.
                _isBinding = false;
            }
        }

        /// <summary>
        /// Sets the translated captions from Dic. It also rebuilds the card theme and card back
        /// combo items, whose positions are later read as enum values.
        /// </summary>
        private void Translate()
        {
            chkAutoBlind.Content = Dic.Get("OptionAutoBlind");
            chkAutoMuck.Content = Dic.Get("OptionAutoMuck");
            chkAutoRebuyRing.Content = Dic.Get("OptionAutoRebuy");
            chkAutoRebuyTour.Content = Dic.Get("OptionAutoRebuy");
            chkAutoRebuy2XTour.Content = Dic.Get("OptionAutoRebuy2X");
            chkAutoAddOn.Content = Dic.Get("OptionAutoAddOn");

            chkMute.Content = Dic.Get("OptionMuteSound");
            chkMuteApplause.Content = Dic.Get("OptionMuteSoundApplause");

            chkHideFoldedCards.Content = Dic.Get("OptionHideFoldedCards");

            gbCards.Header = Dic.Get("OptionCards");
            lblCards.Text = Dic.Get("OptionFace") + ":";
            lblCardBacks.Text = Dic.Get("OptionBack") + ":";

            gbBackgroundsAndTables.Header = Dic.Get("OptionBackgroundsAndTables");
            rbRacetrack.Content  = Dic.Get("OptionRacetrack");
            rbOval.Content  = Dic.Get("OptionOval");
            lblBG.Text = Dic.Get("OptionBackground")+":";
            lblTable.Text = Dic.Get("OptionTable") + ":";

            // Seven theme items. Item i stands for CardsTheme value i + 1, so adding or reordering
            // items changes which theme each index selects.
            cbCardsTheme.Items.Clear();
            cbCardsTheme.Items.Add(Dic.Get("OptionClassicBoldCards"));
            cbCardsTheme.Items.Add(Dic.Get("OptionBigCards"));
            cbCardsTheme.Items.Add(Dic.Get("Option4ColorCards"));
            cbCardsTheme.Items.Add(Dic.Get("OptionModernCards"));
            cbCardsTheme.Items.Add(Dic.Get("OptionClassicCards"));
            cbCardsTheme.Items.Add(Dic.Get("Option4ColorClassicCards"));
            cbCardsTheme.Items.Add(Dic.Get("OptionOldSchoolCards"));
            cbCardsBack.Items.Clear();
            // Card back captions are fixed text and are not translated. Item i stands for CardBack
            // value i + 1.
            cbCardsBack.Items.Add("Card Back 1");
            cbCardsBack.Items.Add("Card Back 2");
            cbCardsBack.Items.Add("Card Back 3");
            cbCardsBack.Items.Add("Card Back 4");
            cbCardsBack.Items.Add("Card Back 5");
            cbCardsBack.Items.Add("Card Back 6");
            cbCardsBack.Items.Add("Card Back 7");


            chkRunItTwice.Content = string.Format("{0} ({1})", Dic.Get("OptionRunItTwice"), Dic.Get("OptionGlobal"));
            chkRunItTwice.ToolTip = Dic.Get("OptionRunItTwiceTooltip");
            chkAcceleration.Content = Dic.Get("OptionHardwareAccelaration");
            chkTakeFocus.Content = Dic.Get("OptionPopWindowOnYourTurn");

            
        }
        /// <summary>
        /// Fills the background and table combos from SettingsProgram and fills the parallel file
        /// name lists. It then selects the user's current choices, writing the "RedCarpet" and
        /// "Golden" defaults first if none are set.
        /// </summary>
        private void FillBackgroundsAndTables()
        {
            foreach (var d in SettingsProgram.TableBackgroundsDescriptions)
                cbBackgrounds.Items.Add(d);
            
            foreach(var filename in SettingsProgram.TableBackgroundsFileName)
                _tableBackgrounds.Add(filename);

            foreach (var d in SettingsProgram.TableImagesDescriptions)
                cbTables.Items.Add(d);
            
            foreach (var filename in SettingsProgram.TableImagesFileName)
                _tableImages.Add(filename);

            if (SettingsUser.Current.TableBackground == null)
            {
                SettingsUser.Current.TableBackground = "RedCarpet";
            }
            if (SettingsUser.Current.TableImage == null)
            {
                SettingsUser.Current.TableImage = "Golden";
            }

            // IndexOf returns -1 for a name missing from the list, which leaves the combo with no
            // selection. This runs while _isBinding is true, so the SelectionChanged handlers
            // ignore it.
            cbBackgrounds.SelectedIndex = _tableBackgrounds.IndexOf(SettingsUser.Current.TableBackground);
            cbTables.SelectedIndex = _tableImages.IndexOf(SettingsUser.Current.TableImage);
        }


        /// <summary>
        /// Any exception from Save is caught and dropped. The in-memory setting stays changed and
        /// the handler goes on.
        /// </summary>
        private void SaveSettings()
        {
            try { SettingsUser.Current.Save(); }
            catch { }
        }

        #region general

        /// <summary>
        /// Reads IsChecked rather than assuming the box was just checked, so the same handler gives
        /// the right value whether the box is being checked or cleared.
        /// </summary>
        private void chkAutoBlind_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;

            SettingsUser.Current.AutoBlind = chkAutoBlind.IsChecked.Value;
            SaveSettings();
        }

        private void chkAutoMuck_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;

            SettingsUser.Current.AutoMuck = chkAutoMuck.IsChecked.Value;
            SaveSettings();
        }

        private void chkMute_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;

            SettingsUser.Current.Mute = chkMute.IsChecked.Value;
            // While everything is muted, the panel of separate mute options is disabled.
            spMuteCertain.IsEnabled = !SettingsUser.Current.Mute;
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

            // The checkbox shows "mute", while the setting stores "play", so the value is inverted
            // both here and in the constructor.
            SettingsUser.Current.PlayCardsSound = !chkMuteCardsSound.IsChecked.Value;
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
            if(_isBinding) return;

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

            // Turns the selected description back into its file name through the parallel list. A
            // SelectedIndex of -1 would not be a valid list index.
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
        /// Turns ring-game auto rebuy on or off. Turning it off stores the current trigger in
        /// AutoRebuyTriggerChoiceOld and sets Never. Turning it on rebuilds the trigger from the
        /// current radio and combo choices rather than from the old value.
        /// </summary>
        private void chkAutoRebuyRing_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;

            if (chkAutoRebuyRing.IsChecked.GetValueOrDefault())
                SettingsUser.Current.AutoRebuyTriggerChoice = rbIfIAmOutOfChips.IsChecked.GetValueOrDefault()
                    ? AutoRebuyTrigger.When_they_are_out_of_chips
                    : (AutoRebuyTrigger)(cbIfIFallUnder.SelectedIndex + 2);
            else {
                SettingsUser.Current.AutoRebuyTriggerChoiceOld = SettingsUser.Current.AutoRebuyTriggerChoice;
                SettingsUser.Current.AutoRebuyTriggerChoice = AutoRebuyTrigger.Never;
            }

            // After a change, the add-chips options are refreshed, the tables are told through
            // UpdateAutoReloadOption, and the settings are saved.
            RefreshRadioButtonsAddChipsTo();
            OBROZO.Current.UpdateAutoReloadOption();
            SaveSettings();
        }

        /// <summary>
        /// Shared by both trigger radio buttons and told apart by the sender's Name. "Out of chips"
        /// allows every add-chips option. Any other sender is the "falls under" choice, which takes
        /// its trigger from the combo (index + 2) and limits the options.
        /// </summary>
        private void rbIfIAmOutOfChips_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;

            if ((sender as RadioButton).Name == rbIfIAmOutOfChips.Name)
            {
                SettingsUser.Current.AutoRebuyTriggerChoice = AutoRebuyTrigger.When_they_are_out_of_chips;
                rbTableMinimum.IsEnabled = true;
                rbTableDefault.IsEnabled = true;
                rbTableMaximum.IsEnabled = true;
            }
            else
            {
                SettingsUser.Current.AutoRebuyTriggerChoice = (AutoRebuyTrigger)(cbIfIFallUnder.SelectedIndex + 2);
                RefreshRadioButtonsAddChipsTo();
            }
            OBROZO.Current.UpdateAutoReloadOption();
            SaveSettings();
        }
        /// <summary>
        /// Maps the sender to the matching AutoRebuyAddChipsTo value. A sender that matches none of
        /// the three names leaves the setting as it was.
        /// </summary>
        private void rbAddChipsTo_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;

            RadioButton rb = (RadioButton)sender;
            if (rb.Name == rbTableDefault.Name)
                SettingsUser.Current.AutoRebuyAddChipsToChoice = AutoRebuyAddChipsTo.Table_Default_Buy_In;
            else if (rb.Name == rbTableMaximum.Name)
                SettingsUser.Current.AutoRebuyAddChipsToChoice = AutoRebuyAddChipsTo.Table_Max_Buy_In;
            else if (rb.Name == rbTableMinimum.Name)
                SettingsUser.Current.AutoRebuyAddChipsToChoice = AutoRebuyAddChipsTo.Table_Min_Buy_In;

            OBROZO.Current.UpdateAutoReloadOption();
            SaveSettings();
        }
        /// <summary>
        /// Index 0 becomes trigger value 2. For example, index 2 stores value 4.
        /// </summary>
        private void cbIfIFallUnder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isBinding) return;

            SettingsUser.Current.AutoRebuyTriggerChoice = (AutoRebuyTrigger)(cbIfIFallUnder.SelectedIndex + 2);
            RefreshRadioButtonsAddChipsTo();

            OBROZO.Current.UpdateAutoReloadOption();
            SaveSettings();
        }
        /// <summary>
        /// Enables only the add-chips amounts that suit a "falls under" trigger. Under the table
        /// default, all three are allowed. Under the table max, minimum is disabled and moves to
        /// default. Under Max_Choice, only maximum is left. Other triggers, such as Never or out of
        /// chips, leave the buttons as they are.
        /// </summary>
        private void RefreshRadioButtonsAddChipsTo()
        {
            if (SettingsUser.Current.AutoRebuyTriggerChoice != null)
            {
                switch ((AutoRebuyTrigger)SettingsUser.Current.AutoRebuyTriggerChoice)
                {
                    case AutoRebuyTrigger.When_they_fall_under_Table_default:
                        rbTableMinimum.IsEnabled = true;
                        rbTableDefault.IsEnabled = true;
                        rbTableMaximum.IsEnabled = true;
                        break;
                    case AutoRebuyTrigger.When_they_fall_under_Table_max:
                        rbTableMinimum.IsEnabled = false;
                        rbTableDefault.IsEnabled = true;
                        rbTableMaximum.IsEnabled = true;
                        // Moves a selection that is now disabled to the nearest allowed option.
                        // Checking the radio button here can raise its Checked handler, which then
                        // stores the new amount if _isBinding is false.
                        if (rbTableMinimum.IsChecked == true) rbTableDefault.IsChecked = true;
                        break;
                    case AutoRebuyTrigger.When_they_fall_under_Max_Choice:
                        rbTableMinimum.IsEnabled = false;
                        rbTableDefault.IsEnabled = false;
                        rbTableMaximum.IsEnabled = true;
                        if (rbTableMinimum.IsChecked == true || rbTableDefault.IsChecked == true)
                            rbTableMaximum.IsChecked = true;
                        break;
                }
            }
        }

        private void chkAutoRebuyTour_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;

            // The 2x rebuy and normal rebuy handlers both call SendTournamentAutoRebuyToServer
            // after updating their own flag, so the server gets the current flags.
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
            // The add-on flag goes to the server as 1 or 0 in the ClientMsg value, then it is
            // saved locally.
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.Tournament_Auto_AddOn, Value = (SettingsUser.Current.AutoAddOnTournament ? 1 : 0) });
            SaveSettings();
        }

        #endregion

        #region appearance

        private void cbCards_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isBinding) return;

            // Index 0 becomes theme value 1. The card image cache is cleared so cards drawn later
            // use the new theme.
            SettingsUser.Current.CardsTheme = (CardsTheme)(cbCardsTheme.SelectedIndex + 1);
            CardExt.ClearCache();
            SaveSettings();
        }

        private void cbCardBacks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isBinding) return;

            SettingsUser.Current.CardsBack = (CardBack)(cbCardsBack.SelectedIndex + 1);
            // Loads the new back image at once from a pack URI in the theme assembly. The file
            // name is the CardBack enum member name, for example Images/Cards/ModernBackCard.png
            // for that member.
            CardExt.ImageBack = new BitmapImage(Util.PathToAppUri(string.Format("/{0};component/Images/Cards/{1}.png", CardExt.ThemeAssemblyName, Enum.GetName(typeof(CardBack), SettingsUser.Current.CardsBack))));
            SaveSettings();
        }

        private void chkAcceleration_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;

            // RenderOptions.ProcessRenderMode applies to the whole process. Default lets WPF use
            // hardware rendering, and SoftwareOnly forces software rendering.
            if(chkAcceleration.IsChecked.Value)
                RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.Default;
            else
                RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            
            // This value is stored in SettingsLocal.Current, not in SettingsUser.Current, which
            // SaveSettings saves.
            SettingsLocal.Current.HardwareAcceleration = chkAcceleration.IsChecked.Value;
            SaveSettings();
        }
        #endregion

        #region other

        private void chkTakeFocus_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;

            // The checkbox means "take focus", and the setting stores the opposite,
            // PreventApplicationTakeFocus.
            SettingsUser.Current.PreventApplicationTakeFocus  = !chkTakeFocus.IsChecked.Value;
            SaveSettings();
        }
        private void chkShowWinningAnimation_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;

            SettingsUser.Current.ShowWinningAnimatioin = chkShowWinningAnimation.IsChecked.Value;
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
        /// <summary>
        /// The checkbox and setting refer to closing the application, even though the handler's
        /// name says lobby.
        /// </summary>
        private void chkAskConfirmtionBeforeLobbyClosing_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;

            SettingsUser.Current.AskConfirmationBeforeAppClosing = chkAskConfirmtionBeforeAppClosing.IsChecked.Value;
            SaveSettings();
        }

        /// <summary>
        /// Run-it-twice is only sent to the server as 1 or 0. It is not stored in SettingsUser and
        /// not saved locally. A null IsChecked counts as off.
        /// </summary>
        private void chkRunItTwice_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;

            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.Run_It_Twice_Setting, Value = (chkRunItTwice.IsChecked ?? false ? 1 : 0) });
        }

        private void rbRacetrack_Checked(object sender, RoutedEventArgs e)
        {
            if (_isBinding) return;

            // Both shape radio buttons can share this handler. The racetrack setting is true only
            // when the sender is rbRacetrack, so checking rbOval stores false.
            SettingsUser.Current.IsRacetrackTable = (sender as RadioButton).Name == rbRacetrack.Name;
            SaveSettings();
        }


        #endregion


        #region general
        /// <summary>
        /// Marks Collapsed as handled so the routed event stops at this expander and does not
        /// bubble to its parents.
        /// </summary>
        private void HandleExpanderCollapsed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void HandleExpanderExpanded(object sender, RoutedEventArgs e)
        {
            ExpandExculsively(sender as Expander);
        }
        /// <summary>
        /// Keeps one expander open: every other Expander in spExpanders is collapsed. Children that
        /// are not Expanders are skipped.
        /// </summary>
        private void ExpandExculsively(Expander expander)
        {
            foreach (var child in spExpanders.Children)
            {
                if (child is Expander && child != expander)
                    ((Expander)child).IsExpanded = false;
            }
        }

        /// <summary>
        /// Only hides the control. Every change has already been applied and saved by its own
        /// handler, so nothing is undone here.
        /// </summary>
        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }
        #endregion
    }
}
