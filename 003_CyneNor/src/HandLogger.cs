/*
 * Records the current hand's table state from the local player's point of view and writes it as
 * JSON to a text file in a HandFiles folder beside the assembly. Each HandLogger holds one
 * TableDetails snapshot, whose per-seat lists have ten slots. LogHand fills the snapshot from the
 * table and remaps seat positions. When the message comes from the local player, it writes the
 * file and resets the snapshot. DeleteLog removes the file for the last table and player that were
 * logged, and DeleteLogFolder removes the whole folder. Both act only while EnableHandLogging is
 * set and show failures in a message box.
 */
using Newtonsoft.Json;
using Formatting = CyneNor.Server.Formatting;
using CyneNor.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;

namespace CyneNor
{
    public class HandLogger
    {
        /// <summary>
        /// Static switch checked by both delete methods; it is false by default.
        /// </summary>
        public static bool EnableHandLogging = false;

        private const string DIR_NAME = "HandFiles";
        private static string DIR_PATH = Util.AssemblyDirectory + "\\" + DIR_NAME;

        private const int MAX_SEATS = 10;
        private TableDetails _td;
        private string _fileName;

        public HandLogger()
        {
            SetEmptyValues();
        }

        /// <summary>
        /// Builds a fresh snapshot. Every seat list gets MAX_SEATS entries (no bet, empty, not in
        /// game, zero stack, blank name) so LogHand can assign by index, and Cards starts as seven
        /// blanks.
        /// </summary>
        private void SetEmptyValues()
        {
            _td = new TableDetails();
            _td.Bets = new List<decimal>(MAX_SEATS);
            _td.EmptySeats = new List<bool>(MAX_SEATS);
            _td.InGame = new List<bool>(MAX_SEATS);
            _td.Stacks = new List<decimal>(MAX_SEATS);
            _td.Names = new List<string>(MAX_SEATS);
            _td.Cards = new List<string> { "", "", "", "", "", "", "" };

            for (int i = 0; i < MAX_SEATS; i++)
            {
                _td.Bets.Add(decimal.Zero);
                _td.EmptySeats.Add(true);
                _td.InGame.Add(false);
                _td.Stacks.Add(decimal.Zero);
                _td.Names.Add("");
            }
        }

        internal void LogHand(Table table, ServerMsg msg, OBROZO obrozo, IList<Player> playersPlayingHand)
        {
            // Nothing is recorded when no one is playing the hand or when the local player is not
            // at the table.
            if (playersPlayingHand == null || playersPlayingHand.Count == 0)
                return;

            Player me = table.Info.Players.FirstOrDefault(player => player?.Id == obrozo.MyId);
            if (me == null)
                return;

            // Puts each present player at the table position derived from their rank, so the array
            // index equals the table position; positions with no player stay null.
            Player[] players = new Player[MAX_SEATS];
            for (int i = 0; i < table.Info.Players.Count; i++)
                if (table.Info.Players[i] != null)
                    players[table.GetPositionFromRank(table.Info.Players[i].Rank)] = table.Info.Players[i];

            // Gives one file per table and local player name, so later writes for the same pair
            // overwrite it.
            _fileName = Util.CleanString($"{table.SummaryRing.Id}") + "_" + string.Join("_", (me.Name ?? "").Split(Path.GetInvalidFileNameChars()));

            _td.HandID = table.Info.HandNumber;
            // FindIndex returns -1 when no player is the dealer, and GetMappedIndex passes -1
            // through unchanged.
            _td.DealerID = GetMappedIndex(players.ToList().FindIndex(player => player?.IsDealer ?? false), table.IsRaceTrack);
            _td.Pot = Formatting.RawNumberToDecimalForCurrency(table.Total, table.CurrencyPlay);

            // Replaces the seven placeholder slots with the local player's own cards, followed by
            // the public cards, each formatted by GetCardName.
            _td.Cards.Clear();
            if (me.Cards != null)
                _td.Cards.AddRange(GetCardStrings(me.Cards));
            if (table.Info.PublicCards != null)
                _td.Cards.AddRange(GetCardStrings(table.Info.PublicCards));

            for (int i = 0; i < players.Length; i++)
            {
                if (table.IsSeatDisable(i))
                    continue;

                Player player = players[i];

                int mappedIndex = GetMappedIndex(i, table.IsRaceTrack);
                // A seat is filled only if its player holds cards, is not sitting out and is among
                // those playing the hand; disabled seats were already skipped above.
                if (player != null && player.Cards != null && player.Status != PlayerStatus.Sitout && playersPlayingHand.Contains(player) && mappedIndex != -1)
                {
                    _td.InGame[mappedIndex] = true;
                    _td.Bets[mappedIndex] = Formatting.RawNumberToDecimalForCurrency(player.MoneyBid, table.CurrencyPlay);
                    _td.Stacks[mappedIndex] = Formatting.RawNumberToDecimalForCurrency(player.Money, table.CurrencyPlay);
                    _td.EmptySeats[mappedIndex] = false;
                    _td.Names[mappedIndex] = player.Name;
                }
            }

            // The snapshot is written and reset only for a message from the local player.
            // Otherwise the filled values stay in place for the next call.
            if (msg.IdPlayer == obrozo.MyId)
            {
                Serialize();

                SetEmptyValues();
            }
        }

        private List<string> GetCardStrings(List<Card> cards)
        {
            List<string> list = new List<string>();

            foreach (Card card in cards)
            {
                string cardName = GetCardName(card.Number, card.Suit);
                list.Add(cardName);
            }

            return list;
        }

        /// <summary>
        /// Converts a table position to a compact index. Racetrack tables map positions 1, 2, 4, 6,
        /// 7, 9 to 0 through 5, and other tables map 0, 1, 3, 5, 7, 8 to 0 through 5. Positions not
        /// in the list come back unchanged: position 5 on a racetrack stays 5, while position 5 on
        /// another table becomes 3.
        /// </summary>
        private int GetMappedIndex(int index, bool isRacetrack)
        {
            List<int> nameMapper;
            if (isRacetrack)
                nameMapper = new List<int>(MAX_SEATS) { 1, 2, 4, 6, 7, 9 };
            else
                nameMapper = new List<int>(MAX_SEATS) { 0, 1, 3, 5, 7, 8 };

            int mapped = nameMapper.FindIndex(i => i == index);

            if (mapped == -1)
                return index;

            return mapped;
        }

        private void Serialize()
        {
            string json = JsonConvert.SerializeObject(_td);
            Directory.CreateDirectory(DIR_PATH);
            File.WriteAllText(DIR_PATH + "\\" + _fileName + ".txt", json);
        }

        internal void DeleteLog()
        {
            try
            {
                // Checking that the file exists first means a file that was never written is
                // simply skipped instead of raising an error.
                if (EnableHandLogging && File.Exists(DIR_PATH + "\\" + _fileName + ".txt"))
                    File.Delete(DIR_PATH + "\\" + _fileName + ".txt");
            }
            catch (Exception ex)
            {
                WPFMessageBox.Show("Cannot delete file " + DIR_PATH + "\\" + _fileName + ".txt " + Environment.NewLine + Environment.NewLine + "More details: "
                    + Environment.NewLine + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public static void DeleteLogFolder()
        {
            try
            {
                if (EnableHandLogging)
                    DeleteDirectory(DIR_PATH);
            }
            catch (Exception ex)
            {
                WPFMessageBox.Show("Cannot delete folder HandFiles " + Environment.NewLine + Environment.NewLine + "More details: "
                    + Environment.NewLine + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }

        public static void LogError(string errorDescription, object errorContent)
        {
        }

        /// <summary>
        /// Numbers 11 to 14 become J, Q, K and A, and other numbers stay as digits. The lowercase
        /// first letter of the suit's enum name is then appended, so 14 with a suit named Spades
        /// gives "As".
        /// </summary>
        private static string GetCardName(int nb, CardSuit suit)
        {
            string str;
            switch (nb)
            {
                case 11:
                    str = "J";
                    break;
                case 12:
                    str = "Q";
                    break;
                case 13:
                    str = "K";
                    break;
                case 14:
                    str = "A";
                    break;
                default:
                    str = nb.ToString();
                    break;
            }

            return str + suit.ToString().Substring(0, 1).ToLower();
        }

        /// <summary>
        /// Clears each file's attributes so read-only files can be deleted, and empties subfolders
        /// recursively. The directory is empty by the last step, so the non-recursive delete
        /// succeeds.
        /// </summary>
        private static void DeleteDirectory(string targetPath)
        {
            if (!Directory.Exists(targetPath))
                return;

            string[] files = Directory.GetFiles(targetPath);
            string[] dirs = Directory.GetDirectories(targetPath);

            foreach (string file in files)
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            Directory.Delete(targetPath, false);
        }
    }
}
