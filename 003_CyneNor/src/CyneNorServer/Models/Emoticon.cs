/*
 * Emoticons, jackpot info and jackpot winners are plain get/set holders with no logic. The
 * emoticon package is a view model that raises change notifications through its base class. Its
 * Price text has no backing field and is rebuilt on every read. Cost is first converted to a
 * decimal amount for the current Currency, then formatted with that currency's unit in DisplayZero
 * mode.
 */
using CyneNor.Common;

namespace CyneNorServer.Models
{
    /// <summary> Emoticon that can be bought </summary>
    public class Emoticon
    {
        /// <summary> Id </summary>
        public int Id { get; set; }
        /// <summary> Title </summary>
        public string Title { get; set; }
        /// <summary> Type </summary>
        public string Type { get; set; }
        /// <summary> Text </summary>
        public string Text { get; set; }
        /// <summary> ImageUrl </summary>
        public string ImageUrl { get; set; }
        /// <summary> SoundUrl </summary>
        public string SoundUrl { get; set; }
        /// <summary> Cost </summary>
        public int Cost { get; set; }
        /// <summary> IsLocked </summary>
        public int IsLocked { get; set; }
        /// <summary> AchievementDescription </summary>
        public string AchievementDescription { get; set; }
    }

    /// <summary> JackPot </summary>
    public class JackPotInfo
    {
        /// <summary> Id </summary>
        public int Id { get; set; }
        /// <summary> Name </summary>
        public string Name { get; set; }
        /// <summary> Description </summary>
        public string Description { get; set; }
        /// <summary> Url </summary>
        public string Url { get; set; }
        /// <summary> Type </summary>
        public string Type { get; set; }
        /// <summary> PrizePool </summary>
        public long PrizePool { get; set; }
    }

    /// <summary> Represent the winner of a Jackpot </summary>
    public class JackPotWinner
    {
        /// <summary> Name of winner </summary>
        public string Name { get; set; }
        /// <summary> Prize of winner </summary>
        public long Prize { get; set; }
    }

    /// <summary>Emoticons package that can be bought</summary>
    public class EmotikensPackageClient : CyneNor.Common.BaseViewModel
    {
        private int id;
        private string title;
        private int emotikensCount;
        /// <summary>
        /// Kept as the raw number. It is turned into a decimal amount for the currency only when
        /// Price is read.
        /// </summary>
        private long cost;
        /// <summary>
        /// Price formatting reads this field as well as cost, so both must be set before Price text
        /// is meaningful.
        /// </summary>
        private Currency currency;
        /// <summary> Id </summary>
        public int Id
        {
            get { return id; }
            // The setter has no equality check, so assigning the same value still raises a change
            // notification.
            set { id = value; OnPropertyChanged(nameof(Id)); }
        }
        /// <summary> Title </summary>
        public string Title
        {
            get { return title; }
            set { title = value; OnPropertyChanged(nameof(Title)); }
        }

        /// <summary> EmoticensCount </summary>
        public int EmoticensCount
        {
            get { return emotikensCount; }
            set { emotikensCount = value; OnPropertyChanged(nameof(EmoticensCount)); }
        }
        /// <summary> Cost </summary>
        public long Cost
        {
            get { return cost; }
            // Price is computed from Cost, so it is notified here too; without this, a binding to
            // Price keeps showing the old text after Cost changes.
            set { cost = value; OnPropertyChanged(nameof(Cost)); OnPropertyChanged(nameof(Price)); }
        }
        /// <summary> Currency </summary>
        public Currency Currency
        {
            get { return currency; }
            // Price also depends on Currency, for both the decimal conversion and the unit, so it
            // is notified alongside Currency.
            set { currency = value; OnPropertyChanged(nameof(Currency)); OnPropertyChanged(nameof(Price)); }
        }
        /// <summary> Price </summary>
        public string Price => Formatting.FormatNumberWithUnit(Formatting.RawNumberToDecimalForCurrency(Cost, Currency), Currency, FormatingMode.DisplayZero);
    }
}
