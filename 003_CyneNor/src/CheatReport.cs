using System;
using System.Drawing;
using CyneNor.Models;
using CyneNor.Server;
using Newtonsoft.Json;

namespace CyneNor
{
    /// <summary>
    /// Reports to the server a player whose clicks on the bidding buttons look automated.
    /// </summary>
    public static class CheatReport
    {
        public static void Send(Player player, int clickCount, Point mousePosition, Size tableSize, Point tablePoint, int tablePosition,
            int sliderUsedCount, int minMaxClickCount, int minusPlusClickCount, int valueEnteredFromKeyboardCount)
        {
            var report = new CheatReportModel
            {
                Date = DateTime.UtcNow,
                IdMember = player.Id,
                NbClickCount = clickCount,
                ClickCoordinate = mousePosition,
                SeatIndex = tablePosition,
                WindowSize = tableSize,
                WindowPosition = tablePoint,
                SliderUsedCount = sliderUsedCount,
                MinMaxClickCount = minMaxClickCount,
                MinusPlusClickCount = minusPlusClickCount,
                ValueEnteredFromKeyboardCount = valueEnteredFromKeyboardCount
            };
            OBROZO.Current.Send(new ClientMsg { Type = ClientMsgType.CheatReport, IdTable = player.IdTable, Str1 = JsonConvert.SerializeObject(report) });
        }
    }
}
