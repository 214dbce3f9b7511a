/*
 * Shows a small preview of the players seated at a table. FillContent stores the summary and
 * currency, lays the ten seat controls out for the table size and fills the buy-in text. While
 * loaded, the control handles InfoTable server messages on its Dispatcher: ProcessTableInfo hides
 * every seat, then shows the name and money for each occupied rank. GetPositionFromRank maps a
 * server rank to a seat control by rotating for the user's preferred seat and skipping seats
 * unused at that size. FillContent must run first; until then, table info leaves all seats hidden.
 */
using CyneNor.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace CyneNor.uc
{
    public partial class ucTablePreview
    {
        private readonly List<ucPlayerPreview> _playersUi = new List<ucPlayerPreview>();
        private Currency _currency;
        private TableSummary _tableSummary;
        
        public ucTablePreview()
        {
            this.InitializeComponent();
            // Detaching before attaching keeps a single subscription if Loaded fires again, and
            // Unloaded removes it so the shared OBROZO.Current stops calling this control.
            Loaded += (s, e) =>
            {
                OBROZO.Current.OnServerMsg -= OnServerMessage;
                OBROZO.Current.OnServerMsg += OnServerMessage;
            };
            Unloaded += (s, e) => OBROZO.Current.OnServerMsg -= OnServerMessage;
            
            if (_playersUi.Count == 0)
            {
                // The list index is the seat position 0–9 that GetPositionFromRank returns.
                _playersUi.Add(ucPlayer0);
                _playersUi.Add(ucPlayer1);
                _playersUi.Add(ucPlayer2);
                _playersUi.Add(ucPlayer3);
                _playersUi.Add(ucPlayer4);
                _playersUi.Add(ucPlayer5);
                _playersUi.Add(ucPlayer6);
                _playersUi.Add(ucPlayer7);
                _playersUi.Add(ucPlayer8);
                _playersUi.Add(ucPlayer9);
            }
        }

        private void SetPlayersPositions(TableSummary tableSummary)
        {
            // Base coordinates for all ten seats are written on every call, so the size-specific
            // nudges below start from the same layout and never build up across calls.
            Canvas.SetLeft(ucPlayer0, 30);
            Canvas.SetTop(ucPlayer0, 30); 

            Canvas.SetLeft(ucPlayer1, 84);
            Canvas.SetTop(ucPlayer1, 0);  

            Canvas.SetLeft(ucPlayer2, 174); 
            Canvas.SetTop(ucPlayer2, 0); 

            Canvas.SetLeft(ucPlayer3, 230);
            Canvas.SetTop(ucPlayer3, 30);  

            Canvas.SetLeft(ucPlayer4, 260);
            Canvas.SetTop(ucPlayer4, 70);

            Canvas.SetLeft(ucPlayer5, 240);
            Canvas.SetTop(ucPlayer5, 110);    

            Canvas.SetLeft(ucPlayer6, 180);
            Canvas.SetTop(ucPlayer6, 140);  

            Canvas.SetLeft(ucPlayer7, 80);
            Canvas.SetTop(ucPlayer7, 140); 

            Canvas.SetLeft(ucPlayer8, 20);
            Canvas.SetTop(ucPlayer8, 110);

            Canvas.SetLeft(ucPlayer9, 0);   
            Canvas.SetTop(ucPlayer9, 70);
      
            // Only sizes 3, 5, 6, 7 and 9 are adjusted; other sizes keep the base layout. Each
            // nudge reads the base value just set, e.g. seat 7 at a 7-player table moves from left
            // 80 to 96.
            if (tableSummary.MaxPlayers == 3 || tableSummary.MaxPlayers == 7)
            {
                Canvas.SetLeft(ucPlayer7, Canvas.GetLeft(ucPlayer7) + 16);
            }
            else if (tableSummary.MaxPlayers == 5)
            {
                Canvas.SetLeft(ucPlayer0, Canvas.GetLeft(ucPlayer0) + 12);
                Canvas.SetTop(ucPlayer0, Canvas.GetTop(ucPlayer0) - 4);

                Canvas.SetLeft(ucPlayer3, Canvas.GetLeft(ucPlayer3) - 12);
                Canvas.SetTop(ucPlayer3, Canvas.GetTop(ucPlayer3) - 4);

                Canvas.SetLeft(ucPlayer7, Canvas.GetLeft(ucPlayer7) + 16);
            }
            else if (tableSummary.MaxPlayers == 6)
            {
                Canvas.SetLeft(ucPlayer1, Canvas.GetLeft(ucPlayer1) - 10);
                Canvas.SetLeft(ucPlayer2, Canvas.GetLeft(ucPlayer2) + 10);

                Canvas.SetLeft(ucPlayer6, Canvas.GetLeft(ucPlayer6) + 10);
                Canvas.SetLeft(ucPlayer7, Canvas.GetLeft(ucPlayer7) - 10);
            }
            else if (tableSummary.MaxPlayers == 9)
            {
                Canvas.SetLeft(ucPlayer8, Canvas.GetLeft(ucPlayer8) + 10);
                Canvas.SetLeft(ucPlayer7, Canvas.GetLeft(ucPlayer7) + 16);
                Canvas.SetLeft(ucPlayer5, Canvas.GetLeft(ucPlayer5) - 10);
            }
        }

        private void OnServerMessage(OBROZO sender, ServerMsg msg)
        {
            try
            {
                // The message is queued onto this control's Dispatcher so the UI work runs on its
                // thread; message types other than InfoTable are ignored.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (msg.Type == ServerMsgType.InfoTable)
                    {
                        ProcessTableInfo(msg.Info);
                    }
                }));
            }
            catch (Exception e)
            {
                Logger.Log("Error in processing server msg " + msg, e);
            }
        }

        private void ProcessTableInfo(TableInfo info)
        {
            // All seats are hidden first, so seats emptied since the last update disappear.
            foreach (var player in _playersUi)
            {
                player.Visibility = System.Windows.Visibility.Hidden;
            }

            if (_tableSummary == null)
            {
                return;
            }

            // The rank indexes the server's player list; null entries are empty seats and stay
            // hidden.
            for (int rank = 0; rank < info.Players.Count; rank++)
            {
                var pos = GetPositionFromRank(rank);

                if (info.Players[rank] != null)
                {
                    _playersUi[pos].Visibility = System.Windows.Visibility.Visible;
                    _playersUi[pos].lblName.Text = info.Players[rank].Name;
                    // Money is formatted in the currency saved by the last FillContent.
                    _playersUi[pos].lblMoney.Text = Formatting.FormatNumberWithUnit(info.Players[rank].Money, _currency, FormatingMode.SkipDecimalIfZero);
                }
            }
        }

        public void FillContent(TableSummary tableSummary)
        {
            // A null summary is stored too, which makes later table info hide every seat.
            _tableSummary = tableSummary;
            if (tableSummary == null)
            {
                lblBuyInRange.Text = string.Empty;
                txtBuyInRange.Text = string.Empty;
                return;
            }

            SetPlayersPositions(tableSummary);
            _currency = tableSummary.Currency;
            lblBuyInRange.Text = "Buy-In Range";
            // The range runs from Blind to twice Blind, e.g. a Blind of 50 gives 50 and 100
            // formatted in the table currency, followed by its ISO code in parentheses.
            txtBuyInRange.Text = Formatting.FormatNumber(tableSummary.Blind, tableSummary.Currency, FormatingMode.SkipDecimalIfZero) + " - " + Formatting.FormatNumber(tableSummary.Blind * 2, tableSummary.Currency, FormatingMode.SkipDecimalIfZero) + " (" + Formatting.CurrencyIsoCode(tableSummary.Currency) + ")";
        }

        public int GetPositionFromRank(int rank)
        {
            // Subtracts the preferred seat and wraps within MaxPlayers: with 6 players and
            // preferred seat 2, rank 2 becomes 0 and rank 0 becomes 4.
            rank = ((rank - SeatRankOffsetBecauseOfPreferedSeat()) + _tableSummary.MaxPlayers) % _tableSummary.MaxPlayers;

            // Walks positions 0–9 and returns the rank-th (zero-based) one not in the disabled
            // set. For 6 players the set is {0,3,5,8}, leaving 1,2,4,6,7,9, so rank 0 maps to 1
            // and rank 2 maps to 4.
            var deadPlaces = DisabledSeatOval[_tableSummary.MaxPlayers - 2];
            for (var i = 0; i < 10; i++)
            {
                if (deadPlaces.Contains(i) == false)
                {
                    rank--;
                }
                if (rank < 0)
                {
                    return i;
                }
            }
            // Not reached for a rank below MaxPlayers, since every size leaves exactly MaxPlayers
            // usable positions.
            throw new Exception("Doesn't make sense");
        }

        private int SeatRankOffsetBecauseOfPreferedSeat()
        {
            int offset = 0;
            // With no stored preferred seat for this table size, the offset is 0 and ranks are not
            // rotated.
            var preferedSeat = SettingsUser.Current.GetPreferredSeat(_tableSummary.MaxPlayers);
            if (preferedSeat != null)
            {
                offset = preferedSeat.Value;
            }
            return offset;
        }

        /// <summary>
        /// Entry k lists the positions unused at a table of k + 2 players, so MaxPlayers 2 to 10
        /// are supported. Each set has 10 − (k + 2) members, which leaves exactly MaxPlayers usable
        /// seats.
        /// </summary>
        private static readonly HashSet<int>[] DisabledSeatOval = new HashSet<int>[]
        {
            new HashSet<int>{ 0, 1, 2, 3, 5, 6, 7, 8 },
            new HashSet<int>{ 1, 2, 4, 5, 6, 8, 9 },
            new HashSet<int>{ 1, 2, 4, 6, 7, 9 },
            new HashSet<int>{ 1, 2, 4, 6, 9 },
            new HashSet<int>{ 0, 3, 5, 8 },
            new HashSet<int>{ 1, 2, 6 },
            new HashSet<int>{ 4, 9 },
            new HashSet<int>{ 6 },
            new HashSet<int>{}
        };
    }
}
