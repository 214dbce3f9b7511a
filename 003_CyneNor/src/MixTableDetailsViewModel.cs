/*
 * Turns a mixed-game rotation description into rows that a view can bind to. The constructor only
 * calls Refresh, which copies the rotation interval and rebuilds Tables, one MixTableInfo of
 * preformatted strings per table entry. It then raises change notifications for both properties,
 * so a bound view re-reads them after each call.
 */
using CyneNor.Server;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CyneNor
{
    public class MixTableDetailsViewModel : INotifyPropertyChanged
    {
        public MixTableDetailsViewModel(MixTableVariantDetails details, Currency currency)
        {
            Refresh(details, currency);
        }

        public int RotateEvery { get; set; }
        public List<MixTableInfo> Tables { get; set; }

        public void Refresh(MixTableVariantDetails details, Currency currency)
        {
            RotateEvery = details.RotateEvery;
            // When details.Tables is null the previous list is kept, or stays null on the first
            // call, but both notifications are still raised below.
            if (details.Tables != null)
            {
                int i = 0;
                Tables = new List<MixTableInfo>();
                foreach (var t in details.Tables)
                {
                    var blind = t.Blind;
                    // The big blind is twice the stored blind, and fixed limit doubles both
                    // values: with Blind 5 the row shows 5/10, but under FixedLimit it shows
                    // 10/20.
                    var blind2 = t.Blind * 2;

                    if (t.Limit == LimitType.FixedLimit)
                    {
                        blind = t.Blind * 2;
                        blind2 = t.Blind * 2 * 2;
                    }

                    string optBB = t.OptionDoubleBoard ? ", DB" : "";
                    // Labels are numbered from 1 in enumeration order, with ", DB" added for
                    // double-board tables. A zero ante or bring-in shows "-", and a null
                    // formatting result becomes an empty string.
                    Tables.Add(new MixTableInfo
                    {
                        Variant = $"{++i}. {t.Variant.TypeToString(null)}{optBB}",
                        Limit = Util.GetLimitString(t.Limit),
                        Blinds = $"{Formatting.FormatNumberWithUnit(blind, currency, FormatingMode.SkipDecimalIfZero)}/{Formatting.FormatNumberWithUnit(blind2, currency, FormatingMode.SkipDecimalIfZero)}",
                        Ante = t.Ante != 0 ? Formatting.FormatNumberWithUnit(t.Ante, currency, FormatingMode.SkipDecimalIfZero) ?? "" : "-",
                        BringIn = t.BringIn != 0 ? Formatting.FormatNumberWithUnit(t.BringIn, currency, FormatingMode.SkipDecimalIfZero) ?? "" : "-"
                    });
                }
            }

            OnPropertyChanged(nameof(RotateEvery));
            OnPropertyChanged(nameof(Tables));
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// One preformatted display row per table in the rotation.
    /// </summary>
    public class MixTableInfo
    {
        public string Variant { get; set; }
        public string Limit { get; set; }
        public string Blinds { get; set; }
        public string Ante { get; set; }
        public string BringIn { get; set; }
    }
}
