/*
 * Per-member user preferences are kept in a data-contract object that is saved to and loaded from
 * a JSON file named after the member id. A helper also splits a chip amount into counts per
 * denomination for drawing stacks. Load reads the file, falls back to a fresh default object on
 * any failure, and publishes the result through the static Current property. Save writes the
 * instance back under the id of OBROZO.Current and then raises SettingsUserSaving. Stacks scales
 * an amount by the largest power of ten not above the blind and splits the result into decimal
 * digits, largest first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Configuration;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using CyneNor.Models;
using CyneNor.Server;
using Color = System.Windows.Media.Color;
using FontStyle = System.Drawing.FontStyle;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace CyneNor
{
    /// <summary>
    /// Only members marked DataMember are persisted. Order sets the sequence in which members are
    /// written to the JSON, and nullable members stay null when absent from a loaded file, so an
    /// unset option can be told apart from false or zero.
    /// </summary>
    [DataContract]
    public class SettingsUser
    {
        [DataMember(Order=7)]
        public string Lang { get; set; }

        [DataMember(Order=11)]
        public bool? Mute { get; set; }

        [DataMember(Order=12)]
        public bool? AutoMuck { get; set; }

        [DataMember(Order=13)]
        public bool? AlwaysBringIn { get; set; }

        [DataMember(Order=14)]
        public bool? NeverRabbitHunt { get; set; }

        [DataMember(Order=15)]
        public bool? HideFoldedCards { get; set; }

        [DataMember(Order=16)]
        public int? CardsTheme { get; set; }

        [DataMember(Order=17)]
        public int? CardsBack { get; set; }

        [DataMember(Order=47)]
        public bool? HandHistorySimplifiedCards { get; set; }

        [DataMember(Order=18)]
        public bool? MuteWinningSound { get; set; }

        /// <summary>
        /// Unlike the nullable flags around it, a value missing from the file loads as false rather
        /// than null.
        /// </summary>
        [DataMember(Order=19)]
        public bool MuteYourTurnAlert { get; set; }

        [DataMember(Order=20)]
        public bool? MuteApplause { get; set; }

        [DataMember(Order=21)]
        public bool PlayCardsSound { get; set; }

        [DataMember(Order=22)]
        public bool? IsRacetrackTable { get; set; }

        /// <summary>
        /// Without an explicit Order, this member is written ahead of every member that has one.
        /// </summary>
        [DataMember]
        public bool? ShowHandStrength { get; set; }

        [DataMember(Order=14)]
        public bool? AlwaysShowStandPat { get; set; }

        [DataMember(Order=24)]
        public string TableImage { get; set; }

        [DataMember(Order=25)]
        public string TableBackground { get; set; }

        [DataMember(Order=30)]
        public bool? MuteBiddingVoice { get; set; }

        [DataMember(Order = 31)]
        public bool? ShowWinningAnimation { get; set; }

        [DataMember(Order=32)]
        public bool? DisableBiddingHotkeys { get; set; }

        [DataMember(Order=33)]
        public SortCards? SortCards { get; set; }

        [DataMember(Order=34)]
        public bool StacksInBBs { get; set; }

        [DataMember(Order=36)]
        public bool DontShowEmoticons { get; set; }

        [DataMember(Order=37)]
        public bool DontShowTextBubbles { get; set; }

        [DataMember(Order=38)]
        public bool MuteEmoticons { get; set; }

        [DataMember(Order=39)]
        public bool MuteTextBubbles { get; set; }

        [DataMember(Order=40)]
        public List<string> TransferNames { get; set; }

        /// <summary>
        /// Maps a table's seat count to the saved seat rank. It stays null until SetPreferredSeat
        /// runs or a loaded file supplies it, so the seat methods below check for null first.
        /// </summary>
        [DataMember(Order=42)]
        public Dictionary<int, int> PreferredSeatPerSeatCount { get; set; }

        [DataMember(Order=43)]
        public bool? AskConfirmationBeforeAllIn { get; set; }

        [DataMember(Order=45)]
        public bool? AskConfirmationBeforeTableClosing { get; set; }

        [DataMember(Order=46)]
        public bool? AskConfirmationBeforeAppClosing { get; set; }

        // Bank card setting
        [DataMember(Order=51)]
        public string BankAccountHolderNameFirst { get; set; }

        [DataMember(Order=52)]
        public string BankAccountHolderNameLast { get; set; }

        [DataMember(Order=53)]
        public string BankAccountHolderFullName { get; set; }

        [DataMember(Order=54)]
        public string BankName { get; set; }

        [DataMember(Order=55)]
        public string BankAccountNumber { get; set; }

        [DataMember(Order=56)]
        public string BankCardNumber { get; set; }

        [DataMember(Order=57)]
        public string BankAddress { get; set; }

        [DataMember(Order=58)]
        public string BankAccountType { get; set; }

        [DataMember(Order=59)]
        public string IFSCCode { get; set; }

        [DataMember(Order=60)]
        public string ShebaNumber { get; set; }

        [DataMember(Order=61)]
        public string BitCoinAddress { get; set; }

        [DataMember(Order=62)]
        public string WMZ { get; set; }

        [DataMember(Order=63)]
        public string ShetabNumber { get; set; }

        [DataMember(Order = 64)]
        public string CPF { get; set; }

        [DataMember(Order=70)]
        public AutoRebuyTrigger? AutoRebuyTriggerChoice { get; set; }

        [DataMember(Order=71)]
        public AutoRebuyAddChipsTo? AutoRebuyAddChipsToChoice { get; set; }

        [DataMember(Order=72)]
        public AutoRebuyTrigger? AutoRebuyTriggerChoiceOld { get; set; }

        [DataMember(Order=73)]
        public bool AutoRebuyTournament { get; set; }

        [DataMember(Order=74)]
        public bool AutoAddOnTournament { get; set; }

        [DataMember]
        public bool AutoBlind { get; set; }

        [DataMember(Order=75)]
        public bool AutoRebuy2XTournament { get; set; }

        // hand filters
        [DataMember(Order=77)]
        public List<string> CustomFilters { get; set; }

        // custom theme name
        [DataMember(Order=80)]
        public string ThemeName { get; set; }

        // slider shortcuts buttons order / values config
        [DataMember(Order=90)]
        public SliderShortcutButtons SliderShortcutButtonsConfig { get; set; }

        [DataMember(Order=92)]
        public bool AdjustBetSizeWithBB { get; set; }

        [DataMember(Order=95)]
        public Int32? TimeBankAutoStartThresholdBB { get; set; }

        /// <summary>
        /// Configure “Remind me later” on the banner locations
        /// </summary>
        [DataMember(Order=100)]
        public Dictionary<FeatureBannerLocation, string> DontShowBannerLocations { get; set; }

        /// <summary>
        /// Returns null both when no map exists and when the seat count has no entry; for example,
        /// a rank saved for 6 seats gives nothing for a 9-seat table.
        /// </summary>
        public int? GetPreferredSeat(int nbSeats)
        {
            if (PreferredSeatPerSeatCount == null) return null;
            if (PreferredSeatPerSeatCount.TryGetValue(nbSeats, out int rankInRealSeats))
            {
                return rankInRealSeats;
            }
            return null;
        }

        /// <summary>
        /// Creates the map on first use and overwrites any earlier rank for the same seat count.
        /// </summary>
        public void SetPreferredSeat(int nbSeats, int rank)
        {
            if (PreferredSeatPerSeatCount == null)
                PreferredSeatPerSeatCount = new Dictionary<int, int>();

            PreferredSeatPerSeatCount[nbSeats] = rank;
        }

        /// <summary>
        /// Does nothing when the map is missing or the seat count has no entry.
        /// </summary>
        public void ClearPreferredSeat(int nbSeats)
        {
            if (PreferredSeatPerSeatCount == null)
                return;
            if (!PreferredSeatPerSeatCount.ContainsKey(nbSeats))
                return;

            PreferredSeatPerSeatCount.Remove(nbSeats);

        }


        public static int ChipMode = 2;
        /// <summary>
        /// Starts as an all-default instance and is replaced by every Load call, so reads made
        /// before Load see defaults.
        /// </summary>
        public static SettingsUser Current { get; private set; } = new SettingsUser();

        public static SettingsUser Load(int idMember)
        {
            SettingsUser settings = null;
            string filename = GetFilename(idMember);

            // Any failure while opening or parsing, such as malformed JSON, is swallowed and
            // leaves settings null so defaults are used below. The as cast also yields null if the
            // stream holds another type.
            try
            {
                if (File.Exists(filename))
                {
                    using (FileStream file = File.OpenRead(filename))
                        // Do not use BinaryFormatter, not serializable...
                        settings = new DataContractJsonSerializer(typeof(SettingsUser),
                            new DataContractJsonSerializerSettings()).ReadObject(file) as SettingsUser;
                }
            }
            catch { }

            if (settings == null)
                settings = new SettingsUser();

            // Current is replaced even when defaults were substituted, so an unreadable file
            // results in a fresh default object becoming active.
            Current = settings;

            return settings;
        }

        private static string GetFilename(int idMember)
        {
            // The member id is appended directly to Util.FolderData with no separator added here;
            // for example, id 42 gives FolderData followed by 42.txt.
            return Util.FolderData + idMember
                + ".txt";
        }

        /// <summary>
        /// Raised only after the file has been written, with null sender and null arguments.
        /// </summary>
        public event SettingsSavingEventHandler SettingsUserSaving;

        public void Save()
        {
            // Without OBROZO.Current there is no id to name the file, so nothing is written and
            // the event is not raised.
            if (OBROZO.Current == null)
                return;

            string filename = GetFilename(OBROZO.Current.MyId);

            Utility.CreateFolderIfNeeded(filename);
            // File.Create replaces any existing file. An exception from it or from the serializer
            // propagates to the caller, and the event below is then not raised.
            using (FileStream file = File.Create(filename))
                // Do not use BinaryFormatter, not serializable...
                new DataContractJsonSerializer(typeof(SettingsUser), new DataContractJsonSerializerSettings()
                    ).WriteObject(file, this);

            SettingsUserSaving?.Invoke(null, null);
        } // Save
    } // class SettingsUser

    public static class Stacks
    {
        public static decimal[] FixValueChips = { 0.01M, 0.05M, 0.1M, 0.5M, 1M, 5M, 10M, 50M, 100M, 500M, 1000M, 5000M, 10000M, 50000M, 100000M, 500000M, 1000000M, 10000000M, 100000000M, 100000000M, 1000000000M, 10000000000M, 100000000000M, 1000000000000M };

        /// <summary>
        /// Twelve ascending powers of ten from 1 to 10^11. Both methods below walk this array from
        /// the end to find the largest value that fits.
        /// </summary>
        static long[] ChipsValue = new long[]{ 1, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100_000_000, 1000000000, 10000000000, 100000000000 };

        /// <summary>
        /// Divides amount by the largest power of ten not above blind, truncating; amount 12345
        /// with blind 250 picks 100 and returns 123. A blind below 1 matches no entry, and the
        /// amount comes back unchanged.
        /// </summary>
        public static long NormalizedChipStackWithBlind(long amount, long blind)
        {
            if (amount == 0)
                return amount;

            for (int i = ChipsValue.Length - 1; i >= 0; i--)
            {
                if (ChipsValue[i] <= blind)
                {
                    return amount / ChipsValue[i];
                }
            }

            return amount;
        }

        /// <summary>
        /// Returns the decimal digits of the normalized amount, most significant first, with each
        /// digit used as the chip count for one denomination; 12345 with blind 250 normalizes to
        /// 123 and yields [1, 2, 3].
        /// </summary>
        public static List<int> GetStack(long amount, long blind)
        {
            List<int> stack = new List<int>();

            if (amount == 0)
                return stack;

            // Forces the divisor to 1, so a zero or negative blind leaves the amount unscaled
            // instead of returning it through the no-match path.
            if (blind <= 0)
                blind = 1;

            amount = NormalizedChipStackWithBlind(amount, blind);

            for (int i = (ChipsValue.Length - 1); i >= 0; i--)
            {
                long chipValue = ChipsValue[i];

                // Denominations larger than the amount are skipped at the top, but once the first
                // count is added, every smaller denomination gets an entry, zeros included; 1050
                // with blind 1 yields [1, 0, 5, 0]. A normalized amount of zero or less adds
                // nothing and returns an empty list.
                if (amount >= chipValue)
                {
                    // Below the top denomination, the remainder is always under ten times the chip
                    // value, so counts are 0 to 9. Only the 10^11 entry can exceed 9, and
                    // long.MaxValue divided by 10^11 still fits in an int.
                    int numberOfchip = (int)(amount / chipValue);
                    stack.Add(numberOfchip);
                    amount -= numberOfchip * chipValue;
                }
                else if (stack.Count > 0)
                    stack.Add(0);
            }
            return stack;
        }

    }
}
