/*
 * Builds a StackPanel describing each jackpot attached to a table, in the order of
 * TableSummary.JackPotIds. Each jackpot contributes a name block and an optional description
 * block, and a thin separator line goes between jackpots. Fonts and the brush come from
 * application resources. A fresh element tree is created on every call, so results are never
 * shared between bindings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;
using CyneNor.Models;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;
using CyneNor.Server;
using System.Globalization;

namespace CyneNor.Converters
{
    public class JackPotIdsToDescriptionConverter : IValueConverter
    {
        /// <summary>
        /// The (double) casts unbox directly, so both font size resources must exist as doubles
        /// when the type initializes, or type initialization fails.
        /// </summary>
        private static readonly double _smallFontSize = (double)Application.Current.Resources["SmallFontSize"];
        private static readonly double _extraLargeFontSize = (double)Application.Current.Resources["ExtraLargeFontSize"];
        private static readonly Brush _textBrush = Application.Current.Resources["TextBrush"] as Brush;
        private static readonly Brush _separatorBrush = _textBrush;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TableSummary table = value as TableSummary;
            // A null, missing or empty id list gives null, so nothing is shown.
            if (table == null || table.JackPotIds == null || table.JackPotIds.Count == 0) return null;
            Dictionary<int, JackPotInfo> JackPotsInfo = OBROZO.Current.JackPotsInfo;
            int jPacksN = table.JackPotIds.Count;
            StackPanel result = new StackPanel { Margin = new Thickness(10, 0, 10, 0) };
            for (int i = 0; i < jPacksN; i++)
            {
                int jId = table.JackPotIds[i];
                JackPotInfo jInfo;
                // A single unknown or null jackpot discards the whole panel and returns null,
                // unlike the command converter, which skips such ids.
                if (!JackPotsInfo.TryGetValue(jId, out jInfo) || jInfo == null) return null;

                StackPanel jNamePanel = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(0, 10, 0, 10) };

                TextBlock lblJPName = new TextBlock { Text = "JackPot name:  ", FontSize = _smallFontSize, Opacity = 0.5 };
                jNamePanel.Children.Add(lblJPName);

                TextBlock lblJPValue = new TextBlock { Text = jInfo.Name, FontSize = _extraLargeFontSize };
                jNamePanel.Children.Add(lblJPValue);

                // A prize pool of zero is left out. Other amounts are formatted with the table's
                // currency through Formatting.FormatNumberWithUnit.
                if (jInfo.PrizePool != 0)
                {
                    TextBlock lblJPPrizePool = new TextBlock { Text = Formatting.FormatNumberWithUnit(jInfo.PrizePool, table.Currency, FormatingMode.None), FontSize = _extraLargeFontSize };
                    jNamePanel.Children.Add(lblJPPrizePool);
                }

                result.Children.Add(jNamePanel);

                if (!string.IsNullOrEmpty(jInfo.Description))
                {
                    StackPanel jDescPanel = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(0, 0, 0, 10) };
                    TextBlock lblDescription = new TextBlock { Text = "Description:  ", FontSize = _smallFontSize, Opacity = 0.5 };
                    jDescPanel.Children.Add(lblDescription);
                    // Long descriptions wrap at 200 units wide instead of widening the panel.
                    TextBlock lblText = new TextBlock { Text = jInfo.Description, TextWrapping = TextWrapping.Wrap, MaxWidth = 200, Margin = new Thickness(0, 4, 0, 0) };
                    jDescPanel.Children.Add(lblText);
                    result.Children.Add(jDescPanel);
                }

                // Separators go only between entries: three jackpots give two separators, after
                // the first and the second.
                if (i < jPacksN - 1)
                {
                    Border separator = new Border { BorderThickness = new Thickness(0, 0, 0, 1), BorderBrush = _separatorBrush };
                    result.Children.Add(separator);
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
