/*
 * Shows the lobby window for one tournament and keeps it current while it is open. After
 * construction, Init supplies the tournament, password and reconnect flag. It fills the static
 * labels, subscribes to the tournament, its summary and the OBROZO singleton, requests the blind
 * schedule and a view of the tournament, and starts a one-second countdown timer unless the
 * tournament is a sit-and-go. Later notifications are posted to the window dispatcher to rebind
 * the prize pool, the registered counts, the table listing, the stack statistics and the blind
 * structure grid. Window_Unloaded removes the same six handlers, stops the timer and sends the
 * closing MTTView message.
 */
using CyneNor.Converters;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.uc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace CyneNor
{
    public partial class WinTournamentLobby : Window
    {
        /// <summary>
        /// Created only in Init and only for tournaments that are not sit-and-go, so it stays null
        /// otherwise; Window_Unloaded checks for null before stopping it.
        /// </summary>
        private DispatcherTimer _timerWaitingMtt;
        /// <summary>
        /// One converter instance formats the blind value of every structure row; it is called
        /// directly rather than through a binding, so the target type, parameter and culture
        /// arguments are passed as null.
        /// </summary>
        private BlindToBlindsStringConverter _blindsConverter = new BlindToBlindsStringConverter();
        /// <summary>
        /// Set by Init; while true, every UpdateTableListing call also tries to open the table the
        /// current player sits at.
        /// </summary>
        private bool _reconnect;
        /// <summary>
        /// Seven spells, each with ShowSpell set, exposed read-only through MightyBountySpells so
        /// the XAML can bind to them through the window DataContext.
        /// </summary>
        private List<PlayerSpell> _MightyBountySpells;
        /// <summary>
        /// Null until Init runs; the handlers that read it are only subscribed after it is
        /// assigned, but Window_Unloaded can run without Init and so checks it for null.
        /// </summary>
        public Tournament Tour { get; private set; }
        public List<PlayerSpell> MightyBountySpells { get { return _MightyBountySpells; } }
        

        #region init


        /// <summary>
        /// DataContext is the window itself, so XAML bindings resolve against Tour and
        /// MightyBountySpells; the background and logo visibility is read once from program
        /// settings and not updated afterwards.
        /// </summary>
        public WinTournamentLobby()
        {
            InitializeComponent();
            DataContext = this;
            this.Loaded += WinTournamentLobby_Loaded;
            Util.SetVisible(this.mainBackground, SettingsProgram.ShowImagesOnTournamentLobby);
            Util.SetVisible(this.imgTourLogo, SettingsProgram.ShowImagesOnTournamentLobby);
            _MightyBountySpells = new List<PlayerSpell>()
            {
                new PlayerSpell() { ShowSpell = true, SpellVariant = BountySpellVariant.ScanSpells },
                new PlayerSpell() { ShowSpell = true, SpellVariant = BountySpellVariant.SkipBlindOnce },
                new PlayerSpell() { ShowSpell = true, SpellVariant = BountySpellVariant.Immunity },
                new PlayerSpell() { ShowSpell = true, SpellVariant = BountySpellVariant.Resurrection },
                new PlayerSpell() { ShowSpell = true, SpellVariant = BountySpellVariant.RobAPlayer },
                new PlayerSpell() { ShowSpell = true, SpellVariant = BountySpellVariant.RotateSeats },
                new PlayerSpell() { ShowSpell = true, SpellVariant = BountySpellVariant.SuddenDeath }
            };
        }


        /// <summary>
        /// Runs when the window is loaded and uses nothing set by Init, so it works whether or not
        /// Init has run yet; the banner explainer is shown with false here, whereas the button
        /// handler passes true.
        /// </summary>
        private void WinTournamentLobby_Loaded(object sender, RoutedEventArgs e)
        {
            Util.SubscribeWindowToAutoLogoff(this);
            Util.ApplyAlternateRowBackgrounds(gInfoNotStarted);
            this.ucBannerExplainer.ShowExplainer(FeatureBannerLocation.TournamentInfo, false);
            // The explainer button is shown only when a local feature banner exists for the
            // tournament info location; a null banner list makes the ?. chain yield null, which
            // hides the button.
            Util.SetVisible(this.btnShowBannerExplainer, 
                SettingsLocal.Current.FeatureBanners?.FirstOrDefault(x => x.Location == FeatureBannerLocation.TournamentInfo) != null);
        }

        //need to be careful of chained windows, the new window may be closed first
        public void Init(Tournament tour, string password, bool reconnect)
        {
            // Tour must be assigned before HookEvents, because every handler hooked there
            // dereferences Tour without a null check.
            _reconnect = reconnect;
            Tour = tour;
            // The register button binding is repeated in Summary_PropertyChanged whenever
            // ImRegistered changes, so the button follows the registration state.
            Util.BindRegistration(btnRegister, tour.Summary, ucRegisterTourConfirm);
          
            HookEvents();
            // The Mighty Bounty tab is shown only when a spell configuration exists and its
            // template id is not -1; a null configuration falls back to -1 through ?? and hides
            // the tab.
            Util.SetVisible(this.tabMightyBounty, (tour.Summary.BountySpellConfiguration?.IdBountySpellTemplate ?? -1) != -1);
            Util.SetVisible(this.ucMultiDayTourInfo, tour.Summary.IsMultiDayTournament);
            
            if (tour.Summary.IsMultiDayTournament)
            {
                // Only multi-day tournaments pass the tournament to the multi-day info control,
                // matching the visibility set on the line above.
                this.ucMultiDayTourInfo.SetMtt(tour);
            }
            

            ((this.FindResource("MoneyConverterPlayer") as MoneyConverter)).Currency = Tour.Summary.Currency;

            // The structure grid stays empty until a BlindInformation custom message reaches
            // Current_OnCustomMessage.
            OBROZO.Current.Send(new ClientMsg() { Type = ClientMsgType.RequestBlindSchedule, IdTournament = Tour.Id });
            // Opens the view with the password; Window_Unloaded sends the matching MTTView with
            // false for the same tournament id.
            OBROZO.Current.Send(ClientMsg.MTTView(Tour.Id, true, password));
            ucWinMTTDetails1.Init(tour);

            lblInfoMin.Content = tour.Summary.MinPlayers.ToString();
            lblInfoMax.Text = tour.Summary.MaxPlayers.ToString();
            lblInfoMax2.Content = tour.Summary.MaxPlayers.ToString();
            lblName.Text = tour.Summary.Name;
            string extractedTourUrl;
            // The description shown is the extracted text, not the raw DescriptionExt; the rich
            // text box is hidden when that text is null or empty.
            var sDesc = Util.ExctractTourDescription(tour.Summary.DescriptionExt, out extractedTourUrl);
            Util.SetVisible(lblLongDescription, !string.IsNullOrEmpty(sDesc));
            Util.PopulateRichTextBoxWithLinks(lblLongDescription, sDesc);
            Title = Dic.Get("GlobalTournament") + " - " + tour.Summary.Name + " #" + tour.Id.ToString();
            var dateS = tour.Summary.DateStarting.ToLocalTime();
            // DateTime.MinValue stands for no start date and leaves the label empty instead of
            // printing a formatted minimum date.
            lblDateStart.Content = dateS == DateTime.MinValue ? "" : Utility.TourDateTimeToString(dateS);
            lblActiveTables.Text = Dic.Get("Tables");
            lblActiveTablesTitle.Text = Dic.Get("TournamentActiveTables");
            lblStructure.Text = Dic.Get("GlobalStructure");
            lblTourneyInfo.Text = Dic.Get("GlobalInfo");
            lblMightyDescription.Text = Dic.Get("MightyBountySpells");
            lblSpellsDesc.Text = Dic.Get("MightyBountySpellDescriptions");
            lblPrizesInfo.Text = Dic.Get("TournamentPrizesInfo");
            lblPayouts.Text = Dic.Get("PayoutTitle");
            lblPlayers.Text = Dic.Get("GlobalPlayers");
            lblRunningTime.Text = Dic.Get("LobbyRegistrationRunning") + " " + Dic.Get("GlobalTime").ToLower();
            lblNextBlindLevel.Text = Dic.Get("TournamentNextBlindLevel");
            lblTimeRegistrationEnds.Text = Dic.Get("TournamentLobbyLateRegistrationCountdown");
            cmdViewMyTable.Content = Dic.Get("GoToTable");
            lblAllPlayers.Text = Dic.Get("TournamentAllPlayers");
            lblMTTDetails.Content = Dic.Get("TournamentMTTDetails");
            colChips.Header = Dic.Get("GlobalChips");
            colPlayers.Header = Dic.Get("GlobalPlayers");
            colPlayerName.Header = Dic.Get("LobbyPlayerName");
            colLow.Header = Dic.Get("LobbyStakesLow");
            colHigh.Header = Dic.Get("LobbyStakesHigh");
            colBlinds.Header = Dic.Get("GlobalBlinds");
            colAnte.Header = Dic.Get("GlobalAnte");
            colBlindDuration.Header = Dic.Get("BlindDuration");
            lblMyPositionTitle.Content = Dic.Get("TournamentLobbyMyPosition");
            lblInfoPlayersRemainingTitle.Content = Dic.Get("TournamentLobbyPlayersRemaining");
            lblTournamentStacks.Content = Dic.Get("TournamentLobbyTournamentStacks");
            lblInfoStackHighestTitle.Content = Dic.Get("TournamentLobbyHighestStack");
            lblInfoStackAverageTitle.Content = Dic.Get("TournamentLobbyAverageStack");
            lblInfoStackLowestTitle.Content = Dic.Get("TournamentLobbyLowestStack");
            lblDateStarting.Content = Dic.Get("GlobalDate");
            lblRegisteredPlayers.Content = Dic.Get("TournamentLobbyRegisteredPlayers");
            lblMinimum.Content = Dic.Get("TournamentLobbyMinimumRegistrations");
            lblMaximum.Content = Dic.Get("TournamentLobbyMaximumRegistrations");
            lblReBuysAllowed.Content = tour.Summary.OptionReEntry ? Dic.Get("TournamentReEntriesAllowed") : Dic.Get("TournamentRebuysAllowed");
            lblStartingChips.Content = Dic.Get("TournamentLobbyStartingChips");
            lblChipAddon.Content = Dic.Get("TournamentLobbyAddonChips");
            lblBlindIncrease.Content = Dic.Get("TournamentLobbyBlindIncrease");
            lblNbSatelliteTokenGiven.Content = Dic.Get("TournamentLobbySatelliteTokenNb");
            lblSatelliteTokenValue.Content = Dic.Get("TournamentLobbySatelliteTokenValue");


            // Late registration is described only for a positive duration in minutes; for zero or
            // less the whole panel is collapsed rather than showing "0 minutes".
            if (tour.Summary.LateRegistrationDuration > 0)
            {
                lblLateRegistrationTime.Content = string.Format("{0} {1}", tour.Summary.LateRegistrationDuration, Dic.Get("GlobalMinutes"));
            }
            else
            {
                panelLateRegistration.Visibility = Visibility.Collapsed;
            }
            lblLateRegistration.Content = Dic.Get("TournamentLobbyLateRegistration");
            lblBuyInInfo.Text = tour.Summary.EntryFeeStr;
            lblBuyInInfo.ToolTip = Dic.Get("GlobalBuyIn") + " " + Dic.Get("GlobalCost").ToLower();
            // The extra buy-in row appears only when the rebuy fee string is not null or empty,
            // and then shows that string.
            Util.SetVisible(panelBuyIn, !string.IsNullOrEmpty(tour.Summary.RebuyFeeStr));
            lblBuyIn2.Content = Dic.Get("GlobalBuyIn");
            lblBuyInValue.Content = tour.Summary.RebuyFeeStr;

            // This makes the rebuy or re-entry cost panel visible for free initial buy-ins, but
            // the later SetVisible on the same panel from HasAddOn runs afterwards and decides its
            // final visibility.
            if (tour.Summary.InitialBuyFree)
            {
                panelRebuyAddon.Visibility = Visibility.Visible;
                lblRebuyAddOn.Content = (tour.Summary.OptionReEntry ? Dic.Get("GlobalReEntry") : Dic.Get("GlobalRebuy")) + " " + Dic.Get("GlobalCost").ToLower() + ": " + tour.Summary.RebuyFeeStr;
            }

            lblInfoStartingChips.Content = tour.Summary.TournamentStartupChips;
            // Add-on chips are displayed as twice the starting chips, for example 5000 starting
            // chips show 10000.
            lblInfoAddonChips.Content = tour.Summary.TournamentStartupChips * 2;
            lblInfoBlindIncrease.Content = string.Format("{0} {1}", tour.Summary.PeriodDuration, Dic.Get("GlobalMinutes"));
            lblBreakEvery.Content = Dic.Get("Break");
            
            // With synchronized breaks the value is the local BreakMinute inserted into the
            // localized "on Xth minute" text. Otherwise it is BreakEvery levels times
            // PeriodDuration minutes, for example 4 levels of 15 minutes show "Every 60 minutes",
            // and a BreakEvery of zero shows the lowercased no-add-on text.
            if (tour.Summary.OptionSyncronizedBreak)
            {
                lblBreakEvery.Content += " (" + Dic.Get("Synchronized") + ")";
                lblBreakEveryValue.Content = string.Format(Dic.Get("OnXthMinute"), SettingsLocal.Current.BreakMinute);
            }
            else
            {
                lblBreakEveryValue.Content = tour.Summary.BreakEvery > 0 ?
                        string.Format("{0} {1} {2}", Dic.Get("Every"), tour.Summary.BreakEvery * tour.Summary.PeriodDuration, Dic.Get("GlobalMinutes")) :
                        Dic.Get("TournamentLobbyNoAddon").ToLower();
            }

            lblBreakAddon.Content = Dic.Get("AddOnBreak") + " " + Dic.Get("After");
            // A zero AddonBreakOn means no add-on break; otherwise the level number goes through
            // Util.ToOrdinal followed by the lowercased blind level word.
            lblBreakAddonValue.Content = tour.Summary.AddonBreakOn > 0 ?
              Util.ToOrdinal(tour.Summary.AddonBreakOn) + " " + Dic.Get("TableBlindLevel").ToLower()
              : Dic.Get("TournamentLobbyNoAddon").ToLower();
            // The rebuy row is shown when a rebuy limit is set or an add-on exists. Its value
            // reads "limit/addons", for example a limit of 2 with an add-on gives "2/1".
            Util.SetVisible(panelInfoRebuy, tour.Summary.ReBuyNbLimit != 0 || tour.Summary.HasAddOn);
            lblInfoRebuy.Content = tour.Summary.ReBuyNbLimit == 0 && !tour.Summary.HasAddOn ?
                                       Dic.Get("TournamentLobbyNoAddon").ToLower() :
                                       string.Format("{0}/{1}", tour.Summary.ReBuyNbLimit, tour.Summary.HasAddOn ? 1 : 0);
            Util.SetVisible(panelAddon, tour.Summary.HasAddOn);
            Util.SetVisible(panelBreakAddon, tour.Summary.HasAddOn);
            Util.SetVisible(panelRebuyAddon, tour.Summary.HasAddOn);

            // The satellite panel is shown only for a positive satellite amount, with the number
            // of tokens given and the amount formatted in the tournament currency.
            if (tour.Summary.SatelliteAmount > 0)
            {
                panelSatelliteTokenGiven.Visibility = Visibility.Visible;
                lblSatelliteNb.Content = tour.NbTokensGiven.ToString();
                lblSatelliteAmount.Content = Formatting.FormatNumberWithUnit(tour.Summary.SatelliteAmount, tour.Summary.Currency);
            }
            else
            {
                panelSatelliteTokenGiven.Visibility = Visibility.Collapsed;
            }

            // Registered counts and the prize pool are bound once here; the summary and server
            // handlers rebind them later.
            BindNbRegisteredPlayer();
            UpdatePrizePoolLabel(tour);
            ucPrizePool.BindPrizePool(tour);
            // These small indicators each follow one summary option; an indicator stays hidden
            // when its value is zero or its flag is false.
            Util.SetVisible(spLateReg, tour.Summary.LateRegistrationPeriod > 0);
            Util.SetVisible(spRebuy, tour.Summary.ReBuyNbLimit > 0);
            Util.SetVisible(spReEntry, tour.Summary.OptionReEntry);
            Util.SetVisible(spAnte, tour.Summary.IsAnte);
            Util.SetVisible(spBounty, tour.Summary.Bounty > 0);

            // BindIsStarted chooses between the not-started and started layouts before
            // OpenMyTableIfPossible, which acts only for a running tournament the player is seated
            // in.
            BindIsStarted();
            OpenMyTableIfPossible();
            DisplayAdd();
            // Sit-and-go tournaments get a static layout and no timer. Other tournaments clear
            // lblTimeRemaining so no stale text remains until the first tick, which comes one
            // second later.
            if (tour.Summary.IsSnGOrSpinnG)
            {
                AdaptViewForSitnGo();
            }
            else
            {
                lblTimeRemaining.Text = null;
                _timerWaitingMtt = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
                _timerWaitingMtt.Tick += _timerWaitingMTT_Tick;
                _timerWaitingMtt.Start();
            }
        }



        /// <summary>
        /// Sums the chip amounts of all Prizes2 entries; a null list or a null Chips counts as 0,
        /// so prizes of 100, null and 50 give 150, and DisplayZero is passed so an empty pool still
        /// produces a formatted value.
        /// </summary>
        void UpdatePrizePoolLabel(Tournament tour)
        {
            var sum = tour.Prizes2?.Sum(p => p.Chips?.Amount ?? 0) ?? 0;           
            lblPrizePool.Text = Formatting.FormatNumberWithUnit(sum, tour.Summary.Currency, FormatingMode.DisplayZero);         
        }


        /// <summary>
        /// Hides the start date, countdown, maximum, rebuy and starting chips rows and relabels the
        /// minimum as the players required to start. The prizes info label depends on the prize
        /// grid row count at this moment, which in Init is after BindPrizePool has run.
        /// </summary>
        private void AdaptViewForSitnGo()
        {
            this.panelTournamentBegins.Visibility = Visibility.Visible;
            lblDateStart.Visibility = Visibility.Collapsed;
            lblCountdownContext.Visibility = Visibility.Collapsed;
            lblTimeRemaining.Visibility = Visibility.Collapsed;
            lblMinimum.Content = Dic.Get("TournamentLobbyRequiredPlayersToStart");
            panelMaximum.Visibility = Visibility.Collapsed;
            panelInfoRebuy.Visibility = Visibility.Collapsed;
            panelStartingChips.Visibility = Visibility.Collapsed;
            Util.SetVisible(lblPrizesInfo, ucPrizePool.prizesDataGrid.Items.Count == 0);
        }

        /// <summary>
        /// Needs three conditions: the tournament is running, the summary says the player is
        /// registered, and the tournament reports the player as playing. It is called from Init,
        /// after an ImRegistered change, and from every UpdateTableListing while _reconnect is
        /// true.
        /// </summary>
        private void OpenMyTableIfPossible()
        {
            //open the table I'am playing.
            if (Tour.Summary.IsRunning() && Tour.Summary.ImRegistered)
            {
                if (Tour.IsPlayerPlaying(OBROZO.Current.MyId))
                {
                    Util.ShowTableWindow(null, Tour, Tour.GetIdTableOf(OBROZO.Current.MyId),false);
                }
            }
        }

        /// <summary>
        /// Three subscriptions are on the tournament and its summary and three are on the OBROZO
        /// singleton; Window_Unloaded removes exactly these six.
        /// </summary>
        void HookEvents()
        {
            Tour.PropertyChanged += MTT_PropertyChanged;
            Tour.OnDataChange += MTT_OnDataChange;
            Tour.Summary.PropertyChanged += Summary_PropertyChanged;
            OBROZO.Current.OnServerMsg += Current_OnServerMsg;
            OBROZO.Current.OnSettingChanged += Current_OnSettingChanged;
            OBROZO.Current.OnCustomMessage += Current_OnCustomMessage;
        }

        /// <summary>
        /// Only BlindInformation is handled; it rebuilds the whole structure list, adding marker
        /// rows between the blind levels.
        /// </summary>
        private void Current_OnCustomMessage(OBROZO sender, CustomMessageType type, object msg)
        {
            if(type== CustomMessageType.BlindInformation)
            {
                // The message object is cast with as and its Blinds list is read straight away.
                List<Server.Models.BlindAndTime> blinds = (msg as Server.Models.BlindInformation).Blinds;
                List<TourStruct> originalStructs = new List<TourStruct>();
                // Each blind level becomes one row: Period is shown 1-based (server period 0
                // displays "1"), and Duration repeats the tournament's PeriodDuration on every
                // row.
                blinds.ForEach(x => originalStructs.Add(new TourStruct()
                {
                    Period = (x.Period + 1).ToString(),
                    GameVariant = VariantTypeUtil.TypeToString((VariantType2)x.Variant, null),
                    Blind = _blindsConverter.Convert(x.Blind, null, null, null).ToString(),
                    Ante = x.Ante.ToString(),
                    Duration = Tour.Summary.PeriodDuration.ToString(),
                    ItemBrush = Application.Current.Resources["TextBrush"] as Brush
                }));

                // Marker rows use the green text brush; blind level rows use the normal TextBrush.
                Brush greenBrush = Application.Current.Resources["GreenTextBrush"] as Brush;

                // Each marker row is a single instance, so a break inserted after several levels
                // is the same object added several times to the list.
                var breakStruct = new TourStruct()
                {
                    Period = Dic.Get("Break"),
                    Duration = SettingsLocal.Current.BreakDuration.ToString(),
                    ItemBrush = greenBrush
                };

                var addOnBreakStruct = new TourStruct()
                {
                    Period = Dic.Get("AddOnBreak"),
                    Duration = SettingsLocal.Current.AddOnBreakDuration.ToString(),
                    ItemBrush = greenBrush
                };

                // Used only with synchronized breaks: one summary row combining the local break
                // duration and the minute past the hour, appended after all levels.
                var synchronizedBrekStruct = new TourStruct()
                {
                    Period = $"{SettingsLocal.Current.BreakDuration} {Dic.Get("MinutesBreakEvery")} " +
                              $"{SettingsLocal.Current.BreakMinute} {Dic.Get("MinutesPastTheHour")}",
                    ItemBrush = greenBrush
                };

                var endOfLateRegistrationStruct = new TourStruct()
                {
                    Period = Dic.Get("EndOfLateRegistration"),
                    ItemBrush = greenBrush
                };

                var reBuyPeriodStruct = new TourStruct()
                {
                    Period = Dic.Get("EndOfRebuyPeriod"),
                    ItemBrush = greenBrush
                };

                var lateReEntystruct = new TourStruct()
                {
                    Period = Dic.Get("EndOfLateRegistrationReEntry"),
                    ItemBrush = greenBrush
                };
                
                // The summary values are read once, so the whole list is built from one consistent
                // set of values.
                var structs = new List<TourStruct>();
                var breakEvery = Tour.Summary.BreakEvery;
                var addOnBreakOn = Tour.Summary.AddonBreakOn;
                var lateRegistrationPeriod = Tour.Summary.LateRegistrationPeriod;
                var rebuyPeriod = Tour.Summary.ReBuyPeriod;

                // After level i+1 the loop adds markers in a fixed order: break, add-on break, end
                // of rebuy, end of late registration. For example, 6 levels with breakEvery 2 get
                // breaks after levels 2 and 4 but not after the last level. A setting larger than
                // the number of levels never matches, so it adds no marker.
                for (int i = 0; i < originalStructs.Count; i++)
                {
                    structs.Add(originalStructs[i]);

                    if (!Tour.Summary.OptionSyncronizedBreak && breakEvery != 0 && ((i + 1) % breakEvery == 0) && i != originalStructs.Count - 1)
                    {
                        structs.Add(breakStruct);
                    }

                    if (addOnBreakOn != 0 &&   i + 1 == addOnBreakOn )
                    {
                        structs.Add(addOnBreakStruct);
                    }

                    if(rebuyPeriod != 0 && i + 1 == rebuyPeriod)
                    {
                        structs.Add(reBuyPeriodStruct);
                    }

                    if (lateRegistrationPeriod != 0 && i + 1 == lateRegistrationPeriod)
                    {
                        // Tournaments with re-entry get the late-registration re-entry wording
                        // instead of the plain end of late registration row.
                        if (Tour.Summary.OptionReEntry)
                        {
                            structs.Add(lateReEntystruct);
                        }
                        else
                        {
                            structs.Add(endOfLateRegistrationStruct);
                        }
                    }
                }

                // Synchronized breaks are not inserted between levels; one description row is
                // appended at the end instead.
                if(Tour.Summary.OptionSyncronizedBreak)
                {
                    structs.Add(synchronizedBrekStruct);
                }


                // The list is built where the event is raised, and only the grid assignment is
                // posted to the window dispatcher; Tag carries the summary along with the new
                // ItemsSource.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    gStructure.Tag = this.Tour.Summary;
                    gStructure.ItemsSource = structs;

                }));
            }
        }
        /// <summary>
        /// Undoes what Init set up. The tournament handlers and the closing MTTView message are
        /// skipped when Init never assigned Tour, but the three OBROZO handlers are always removed.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Tour != null)
            {

                Tour.PropertyChanged -= MTT_PropertyChanged;
                Tour.OnDataChange -= MTT_OnDataChange;
                Tour.Summary.PropertyChanged -= Summary_PropertyChanged;
            }
            OBROZO.Current.OnServerMsg -= Current_OnServerMsg;
            OBROZO.Current.OnSettingChanged -= Current_OnSettingChanged;
            OBROZO.Current.OnCustomMessage -= Current_OnCustomMessage;
            if (_timerWaitingMtt != null)
            {
                _timerWaitingMtt.Stop();
                _timerWaitingMtt.Tick -= _timerWaitingMTT_Tick;
            }
            if (Tour != null)
            {
                // The counterpart of the MTTView message sent with true and the password in Init.
                OBROZO.Current.Send(ClientMsg.MTTView(Tour.Id, false));
            }
        }

        #endregion

        /// <summary>
        /// Animates the tournament name with a typewriter effect lasting 70 ms per character, so a
        /// 20-character name takes 1.4 seconds.
        /// </summary>
        private void DisplayAdd()
        {
            TimeSpan duration = TimeSpan.FromMilliseconds(70 * lblName.Text.Length);
            AnimationUtil.TypewriteTextblock(lblName.Text, lblName, duration);
        }

        private void Current_OnSettingChanged()
        {
            // Setting changes replay the name animation, posted to the dispatcher rather than run
            // on the raising thread.
            this.Dispatcher.BeginInvoke(new Action(DisplayAdd));
        }


        #region bind




        /// <summary>
        /// Refreshes the running-tournament figures: my position, stack statistics over players
        /// with a positive chip count, players remaining, and the table listing. For example,
        /// stacks of 1000, 1500 and 2200 show a low of 1000, an average of 1566 (truncated from
        /// 1566.67) and a high of 2200.
        /// </summary>
        void BindStatsRunning()
        {
            BindMyPosition();
            List<PositionPlayerChips> players = Tour.Where(p => p.Chips > 0).ToList();
            // Enumerable Min and Max throw on an empty sequence, so with no players holding chips
            // the labels are cleared instead.
            if (players.Any())
            {
                lblInfoStackLowest.Content = players.Min(p => p.Chips);
                lblInfoStackAverage.Content = (int)players.Average(p => p.Chips);
                lblInfoStackHighest.Content = players.Max(p => p.Chips);
            }
            else
            {
                lblInfoStackLowest.Content = null;
                lblInfoStackAverage.Content = null;
                lblInfoStackHighest.Content = null;
            }
            lblInfoPlayersRemaining.Content = this.Tour.Summary.PlayerCountLobby;
            UpdateTableListing();
        }

        void BindMyPosition()
        {
            // A position of 0 means no position and leaves the label empty.
            lblMyPosition.Content = Tour.MyPosition == 0 ? null : Tour.MyPosition.ToString();
        }

        /// <summary>
        /// Switches between the started and not-started info grids according to IsRunning. It runs
        /// from Init and whenever BlindLevel, Status2 or DateStarting changes on the summary.
        /// </summary>
        void BindIsStarted()
        {
            if (Tour.Summary.IsRunning())
            {
                lblPrizesInfo.Visibility = Visibility.Collapsed;
                gInfoNotStarted.Visibility = Visibility.Collapsed;
                gInfoStarted.Visibility = Visibility.Visible;
                lblTimeRemaining.Visibility = System.Windows.Visibility.Collapsed; //running time is already being display
                divMyPositionAndPlayersRemaining.Visibility = Visibility.Visible;
                if (!Tour.Summary.ImRegistered)
                {
                    // Players who are not registered have no position to show, so both the title
                    // and the value are collapsed.
                    lblMyPositionTitle.Visibility = lblMyPosition.Visibility = Visibility.Collapsed;
                }
                BindStatsRunning();
                Util.SetVisible(cmdViewMyTable, Tour.IsPlayerPlaying(Tour.MyId));
                UpdateTableListing();
            }
            else
            {
                divMyPositionAndPlayersRemaining.Visibility = Visibility.Collapsed;
                gInfoNotStarted.Visibility = Visibility.Visible;
                gInfoStarted.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Runs every second for tournaments that are not sit-and-go and updates the countdowns
        /// according to Status2. Each case sets only the panels relevant to that status, so panels
        /// changed by an earlier status stay as they were unless a later case collapses them.
        /// </summary>
        private void _timerWaitingMTT_Tick(object sender, EventArgs e)
        {
            switch (Tour.Summary.Status2)
            {
                case TournamentStatus2.Hidden:
                // Before registration opens, the countdown targets DateRegisterAt and the register
                // button is visible but disabled.
                case TournamentStatus2.Announced:
                    cmdViewMyTable.Visibility = Visibility.Collapsed;
                    this.lblCountdownContext.Content = Dic.Get("TournamentRegistrationBegin");
                    this.lblTimeRemaining.Text = Util.TimeRemainingSinceDate(this.Tour.Summary.DateRegisterAt);
                    btnRegister.Visibility = Visibility.Visible;
                    btnRegister.IsEnabled = false;
                    break;
                case TournamentStatus2.RegistrationOpen:
                    cmdViewMyTable.Visibility = Visibility.Collapsed;
                  
                    this.lblCountdownContext.Content = Dic.Get("TournamentBegin");
                    // During open registration, the countdown targets the start date and
                    // registration is enabled.
                    this.lblTimeRemaining.Text = Util.TimeRemainingSinceDate(this.Tour.Summary.DateStarting);
                    this.btnRegister.IsEnabled = true;
                    break;
                case TournamentStatus2.RunningWithLateRegistration:
                    spCountdown.Visibility = Visibility.Collapsed;               
                    panelNextBlindLevel.Visibility = Visibility.Visible;
                    // The time to the next blind change is recomputed from DateTime.Now on every
                    // tick.
                    txtNextBlindLevel.Text = Util.TimeSpanToString(this.Tour.Summary.DateNextBlindChange.Subtract(DateTime.Now));
                    lblCountdownContext.Content = Dic.Get("TournamentLobbyLateRegistrationCountdown");
                    // The late registration countdown is shown only while DateRegisterUntil is
                    // still in the future; afterwards its text is cleared and the panel hidden.
                    if (Tour.Summary.DateRegisterUntil > DateTime.Now)
                    {
                        txtTimeRegistrationEnds.Text = Util.TimeSpanToString(this.Tour.Summary.DateRegisterUntil.Subtract(DateTime.Now));
                        panelLateRegistrationEnds.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        txtTimeRegistrationEnds.Text = null;
                        panelLateRegistrationEnds.Visibility = Visibility.Collapsed;
                    }
                    break;


                case TournamentStatus2.RunningRegistrationClosed:
                    spCountdown.Visibility = Visibility.Collapsed;
                    spCountdown.Visibility = Visibility.Collapsed;
                    panelLateRegistrationEnds.Visibility = Visibility.Collapsed;
                    panelRunningTime.Visibility = Visibility.Visible;
                    panelNextBlindLevel.Visibility = Visibility.Visible;
                    Util.SetVisible(cmdViewMyTable, Tour.IsPlayerPlaying(Tour.MyId));
                    lblCountdownContext.Content = Dic.Get("LobbyRegistrationRunning") + " " + Dic.Get("GlobalTime").ToLower();
                    // Running time is the time elapsed since the start date, converted to local
                    // time, for example a start 1h05 ago shows 1h05.
                    txtRunningTime.Text = Util.TimeSpanToString(DateTime.Now.Subtract(Tour.Summary.DateStarting.ToLocalTime()));
                    txtNextBlindLevel.Text = Util.TimeSpanToString(this.Tour.Summary.DateNextBlindChange.Subtract(DateTime.Now));
                    break;
                case TournamentStatus2.Completed:
                    spCountdown.Visibility = Visibility.Collapsed;
                    panelRunningTime.Visibility = Visibility.Collapsed;
                    panelNextBlindLevel.Visibility = Visibility.Collapsed;
                    cmdViewMyTable.Visibility = Visibility.Collapsed;
                    lblCountdownContext.Content = Dic.Get("LobbyRegistrationCompleted");
                    lblTimeRemaining.Text = null;
                    break;
                case TournamentStatus2.Canceled:
                    spCountdown.Visibility = Visibility.Collapsed;
                    panelRunningTime.Visibility = Visibility.Collapsed;
                    panelNextBlindLevel.Visibility = Visibility.Collapsed;
                    cmdViewMyTable.Visibility = Visibility.Collapsed;
                    lblCountdownContext.Content = Dic.Get("LobbyRegistrationCanceled");
                    lblTimeRemaining.Text = null;
                    break;
                default:
                    break;
            }
        }




        /// <summary>
        /// The registered count is written to two labels, and the minimum turns red while
        /// registrations are below the minimum, for example 7 registered against a minimum of 10.
        /// </summary>
        void BindNbRegisteredPlayer()
        {
            lblInfoRegistered.Text = Tour.Summary.NbPlayerRegistered.ToString();
            lblInfoRegistered2.Content = Tour.Summary.NbPlayerRegistered.ToString();
            lblInfoMin.Foreground = Tour.Summary.NbPlayerRegistered < Tour.Summary.MinPlayers ? new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red) : new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
        }
        #endregion 


        #region Control events


        /// <summary>
        /// When unregistering is not allowed and the player is not yet registered, a Yes/No
        /// question with No as default must be confirmed before anything else happens.
        /// </summary>
        private void cmdRegister_Click(object sender, RoutedEventArgs e)
        {
            if (Tour.Summary.OptionCannotUnregister && !Tour.Summary.ImRegistered)
            {
                if (MessageBoxResult.Yes != WPFMessageBox.Show(this, Dic.Get("LobbyRegisterQuestion"), Dic.Get("LobbyRegister"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
                {
                    return;
                }
            }
            // A re-entry requires a running tournament with the re-entry option and a positive
            // late registration duration.
            var isReEntry = Tour.Summary.IsRunning() && Tour.Summary.OptionReEntry && Tour.Summary.LateRegistrationDuration > 0;
            // A new registration or a re-entry goes through the confirmation control; only a
            // registered player outside the re-entry case reaches the direct call below.
            if (!Tour.Summary.ImRegistered || isReEntry) //a registration ask for password
            {
                this.ucRegisterTourConfirm.Show(Tour.Summary, TournamentRegistrationRequestSource.WinTournamentLobby);
                return;
            }
            OBROZO.TournamentRegister(Tour.Id, false);
        }

        /// <summary>
        /// Replacing ItemsSource can lose the selection, so the previous index is restored when it
        /// is still in range; if the grid then has no selection but has rows, the first row is
        /// selected. For example, row 3 selected and a new list of 2 tables ends on row 0.
        /// </summary>
        void UpdateTableListing()
        {
            var lTables = Tour.GetTablesChips();
            lblActiveTablesTitle.Text = string.Format("{0}: {1}", Dic.Get("TournamentActiveTables"), lTables.Count);
            var selectedIndex = gTables.SelectedIndex;
            gTables.ItemsSource = lTables;
            if (gTables.Items.Count > selectedIndex)
            {
                gTables.SelectedIndex = selectedIndex;
            }
            if (gTables.SelectedIndex == -1 && gTables.Items.Count > 0)
            {
                gTables.SelectedIndex = 0;
            }
            UpdateListPlayerOfSelectedTable();
            // While reconnecting, each table refresh retries opening the player's own table, since
            // the player may have been seated since the last refresh.
            if (_reconnect)
            {
                OpenMyTableIfPossible();
            }
        }


        private void gTables_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateListPlayerOfSelectedTable();
        }

        /// <summary>
        /// Nothing changes when no table is selected. The player grid is made visible even if the
        /// selected item is not a TableChips, in which case it keeps its previous items.
        /// </summary>
        private void UpdateListPlayerOfSelectedTable()
        {
            if (gTables.SelectedIndex == -1) return;
            var sel = gTables.Items[gTables.SelectedIndex] as TableChips;
            if (sel != null)
            {
                gPlayers.ItemsSource = Tour.GetPlayersAtTable(sel.IdTable);
            }
            gPlayers.Visibility = Visibility.Visible;
        }


        private void gTables_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The table opens only when the helper returns an index other than -1; the table
            // itself comes from the grid's selected item.
            var i = Util.GetSelectedIndexFromDoubleClick(sender as DataGrid, e.OriginalSource as DependencyObject);
            if (i != -1)
            {
                TableChips tl = gTables.SelectedItem as TableChips;
                if (tl != null)
                {
                    Util.ShowTableWindow(null, Tour, tl.IdTable, false);
                }
            }
        }


        private void cmdViewTable_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            if (b != null)
            {
                // The clicked button's DataContext is the table row; that row is selected first,
                // so the player list follows, and then its window is opened.
                TableChips tl = b.DataContext as TableChips;
                if (tl != null)
                {
                    gTables.SelectedItem = tl;
                    Util.ShowTableWindow(null, Tour, tl.IdTable,false);
                }
            }
        }


        private void cmdViewMyTable_Click(object sender, RoutedEventArgs e)
        {
            // A table id of 0 means the player is not seated, and nothing is opened.
            var idTable = Tour.GetIdTableOf(Tour.MyId);
            if (idTable != 0)
            {
                Util.ShowTableWindow(null, Tour, idTable,false);
            }
        }

        #endregion


        private void MTT_OnDataChange(Tournament sender, TournamentChange change)
        {
            // Only chip changes are handled; they refresh the stack statistics and, through
            // BindStatsRunning, the table listing.
            if (change == TournamentChange.Chips)
            {
                this.Dispatcher.BeginInvoke(new Action(() => { BindStatsRunning(); }));
            }
        }

        private void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
        {
            // Messages for another tournament are ignored; messages whose tournament id is 0 are
            // processed as well.
            if (msg.IdTournament != Tour.Id && msg.IdTournament != 0)
            {
                return;
            }
            switch (msg.Type)
            {
                case CyneNor.Server.ServerMsgType.MTTTableAssigned:
                    // When the assigned player is the current user, msg.Value is used as the table
                    // id and that table is opened; the table listing is refreshed for every
                    // assignment.
                    if (msg.IdPlayer == sender.MyId)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Util.ShowTableWindow(null, Tour, (int)msg.Value, false);
                        }));
                    }
                    this.Dispatcher.BeginInvoke(new Action(() => { UpdateTableListing(); }));
                    break;

                case CyneNor.Server.ServerMsgType.Info:
                // Info and chip purchases both change the prize pool, so the label and the prize
                // pool control are rebound together.
                case CyneNor.Server.ServerMsgType.PlayerBuyChips:               
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        UpdatePrizePoolLabel(Tour);
                        ucPrizePool.BindPrizePool(Tour);
                    }));
                    break;
                case CyneNor.Server.ServerMsgType.Error:
                    // An error already marked handled is skipped; after TryHandle the cursor is
                    // reset only when TryHandle returned true and the message is now marked
                    // handled.
                    if (msg.IsHandled())
                    {
                        break;
                    }

                    if (
                        TournamentRegistrationErrorHandler.TryHandle(
                            this,
                            msg,
                            Tour.Summary,
                            TournamentRegistrationRequestSource.WinTournamentLobby
                        ) && msg.IsHandled()
                    )
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.Cursor = null;
                        }));
                    }

                    break;

            }
        }

        private void Summary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Dispatches on property name strings, so these cases must match the summary's
            // property names exactly; names not listed are ignored.
            switch (e.PropertyName)
            {
                case "BlindLevel":
                case "Status2":
                case "DateStarting":
                    this.Dispatcher.BeginInvoke(new Action(() => { BindIsStarted(); }));
                    break;
                case "NbPlayerRegistered":
                case "NbRebuyUsed":
                case "NbAddonUsed":
                    // Registration, rebuy and add-on counts change the prize pool, so it is
                    // rebound along with the registered counts, as two separate dispatcher posts.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        UpdatePrizePoolLabel(Tour);
                        ucPrizePool.BindPrizePool(Tour);
                    }));
                    this.Dispatcher.BeginInvoke(new Action(BindNbRegisteredPlayer));
                    break;
                case "NbPlayersActive":
                    this.Dispatcher.BeginInvoke(new Action(BindNbRegisteredPlayer));
                    break;
                case "ImRegistered":
                    // The request tracker is cleared on the raising thread before the UI work is
                    // posted; the cursor is reset, the register button rebound and the player's
                    // table opened if possible.
                    TournamentRegistrationRequestTracker.ClearIfMatch(Tour.Id);
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        this.Cursor = null;
                        Util.BindRegistration(btnRegister, Tour.Summary, ucRegisterTourConfirm);
                        OpenMyTableIfPossible();
                    }));
                    
                    break;
                default:
                    break;
            }
        }

        private void MTT_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Every tournament property change resets the cursor, and only TableCount, MyPosition
            // and Prizes2 trigger a refresh, all on the dispatcher.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Cursor = null;
                if (e.PropertyName == "TableCount")
                {
                    UpdateTableListing();
                }
                else if (e.PropertyName == "MyPosition")
                {
                    BindMyPosition();
                }
                else if(e.PropertyName == "Prizes2")
                {
                    UpdatePrizePoolLabel(Tour);
                }
            }));
        }

        private void btnShowBannerExplainer_Click(object sender, RoutedEventArgs e)
        {
            // Passes true here, whereas the Loaded handler passes false when showing the same
            // explainer.
            this.ucBannerExplainer.ShowExplainer(FeatureBannerLocation.TournamentInfo, true);
        }
    }

}
