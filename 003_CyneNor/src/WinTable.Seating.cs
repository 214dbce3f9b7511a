/*
 * Lays out the ten seats of the table window on a canvas: a player panel, a bet amount, a dealer
 * button image and a rock image for each. SetDefaultSeatingPlacement puts every element at fixed
 * coordinates. It moves seats 2 and 8 for 4- and 8-seat tables and pulls the corner seats inward
 * on an oval table. On its first run it records each seat's top and left into lists.
 * Set6HSeatingPlacement later reuses those recorded slots to rotate the enabled seats by a rank
 * distance, then re-places the dealer button and rock markers. It depends on those lists, so
 * SetDefaultSeatingPlacement must have run before it.
 */
using CustomChromeLibrary;
using Newtonsoft.Json;
using CyneNor.Common;
using CyneNor.Server;
using CyneNor.uc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CyneNor
{
    public partial class WinTable : CustomChromeWindow, IWinTable
    {
        /// <summary>
        /// Puts every seat element at its default slot, records the slots on first use, applies the
        /// table-shape offsets, then re-places the dealer button and rock for the seated players.
        /// </summary>
        private void SetDefaultSeatingPlacement()
        {
            // Seats 6 to 9 get Flip = true and seats 0 to 5 get false; Set6HSeatingPlacement keeps
            // the same split by flipping any seat moved into slot 6 or higher.
            AnimateElementPosition(ucPlayer0, new Point { X = PotLeft, Y = -50 }); ucPlayer0.Flip = false;
            AnimateElementPosition(ucPlayer1, new Point { X = 570, Y = -40 }); ucPlayer1.Flip = false;
            AnimateElementPosition(ucPlayer2, new Point { X = 690, Y = 70 }); ucPlayer2.Flip = false;
            AnimateElementPosition(ucPlayer3, new Point { X = 690, Y = 210 }); ucPlayer3.Flip = false;
            AnimateElementPosition(ucPlayer4, new Point { X = 570, Y = PotLeft }); ucPlayer4.Flip = false;
            AnimateElementPosition(ucPlayer5, new Point { X = PotLeft, Y = 340 }); ucPlayer5.Flip = false;
            AnimateElementPosition(ucPlayer6, new Point { X = 50, Y = PotLeft }); ucPlayer6.Flip = true;
            AnimateElementPosition(ucPlayer7, new Point { X = -80, Y = 210 }); ucPlayer7.Flip = true;
            AnimateElementPosition(ucPlayer8, new Point { X = -80, Y = 70 }); ucPlayer8.Flip = true;
            AnimateElementPosition(ucPlayer9, new Point { X = 50, Y = -40 }); ucPlayer9.Flip = true;

            AnimateElementPosition(ucAmount0, new Point { X = PotLeft, Y = 90 }); ucAmount0.Flip = false;
            AnimateElementPosition(ucAmount1, new Point { X = 500, Y = 110 }); ucAmount1.Flip = false;
            AnimateElementPosition(ucAmount2, new Point { X = 540, Y = 160 }); ucAmount2.Flip = false;
            AnimateElementPosition(ucAmount3, new Point { X = 540, Y = 250 }); ucAmount3.Flip = false;
            AnimateElementPosition(ucAmount4, new Point { X = 500, Y = 310 }); ucAmount4.Flip = false;
            AnimateElementPosition(ucAmount5, new Point { X = 280, Y = 310 }); ucAmount5.Flip = false;
            AnimateElementPosition(ucAmount6, new Point { X = 150, Y = 310 }); ucAmount6.Flip = false;
            AnimateElementPosition(ucAmount7, new Point { X = 80, Y = 250 }); ucAmount7.Flip = false;
            AnimateElementPosition(ucAmount8, new Point { X = 80, Y = 160 }); ucAmount8.Flip = false;
            AnimateElementPosition(ucAmount9, new Point { X = 150, Y = 110 }); ucAmount9.Flip = false;

            // The same coordinates are also written straight into Canvas.Left/Top, so the
            // GetTop/GetLeft reads further down, including the recorded slots, start from these
            // values.
            Canvas.SetLeft(ucPlayer0, PotLeft); Canvas.SetTop(ucPlayer0, -50); ucPlayer0.Flip = false;
            Canvas.SetLeft(ucPlayer1, 570); Canvas.SetTop(ucPlayer1, -40); ucPlayer1.Flip = false;
            Canvas.SetLeft(ucPlayer2, 690); Canvas.SetTop(ucPlayer2, 70); ucPlayer2.Flip = false;
            Canvas.SetLeft(ucPlayer3, 690); Canvas.SetTop(ucPlayer3, 210); ucPlayer3.Flip = false;
            Canvas.SetLeft(ucPlayer4, 570); Canvas.SetTop(ucPlayer4, PotLeft); ucPlayer4.Flip = false;
            Canvas.SetLeft(ucPlayer5, PotLeft); Canvas.SetTop(ucPlayer5, 340); ucPlayer5.Flip = false;
            Canvas.SetLeft(ucPlayer6, 50); Canvas.SetTop(ucPlayer6, PotLeft); ucPlayer6.Flip = true;
            Canvas.SetLeft(ucPlayer7, -80); Canvas.SetTop(ucPlayer7, 210); ucPlayer7.Flip = true;
            Canvas.SetLeft(ucPlayer8, -80); Canvas.SetTop(ucPlayer8, 70); ucPlayer8.Flip = true;
            Canvas.SetLeft(ucPlayer9, 50); Canvas.SetTop(ucPlayer9, -40); ucPlayer9.Flip = true;

            Canvas.SetLeft(ucAmount0, PotLeft); Canvas.SetTop(ucAmount0, 90); ucAmount0.Flip = false;
            Canvas.SetLeft(ucAmount1, 500); Canvas.SetTop(ucAmount1, 110); ucAmount1.Flip = false;
            Canvas.SetLeft(ucAmount2, 540); Canvas.SetTop(ucAmount2, 160); ucAmount2.Flip = false;
            Canvas.SetLeft(ucAmount3, 540); Canvas.SetTop(ucAmount3, 250); ucAmount3.Flip = false;
            Canvas.SetLeft(ucAmount4, 500); Canvas.SetTop(ucAmount4, 310); ucAmount4.Flip = false;
            Canvas.SetLeft(ucAmount5, 280); Canvas.SetTop(ucAmount5, 310); ucAmount5.Flip = false;
            Canvas.SetLeft(ucAmount6, 150); Canvas.SetTop(ucAmount6, 310); ucAmount6.Flip = false;
            Canvas.SetLeft(ucAmount7, 80); Canvas.SetTop(ucAmount7, 250); ucAmount7.Flip = false;
            Canvas.SetLeft(ucAmount8, 80); Canvas.SetTop(ucAmount8, 160); ucAmount8.Flip = false;
            Canvas.SetLeft(ucAmount9, 150); Canvas.SetTop(ucAmount9, 110); ucAmount9.Flip = false;

            // Dealer button images are only positioned directly here; the dealer button for the
            // current dealer is handled at the end of the method.
            Canvas.SetLeft(imgDealer0, 340); Canvas.SetTop(imgDealer0, 110);
            Canvas.SetLeft(imgDealer1, 550); Canvas.SetTop(imgDealer1, 110);
            Canvas.SetLeft(imgDealer2, 670); Canvas.SetTop(imgDealer2, 230);
            Canvas.SetLeft(imgDealer3, 650); Canvas.SetTop(imgDealer3, 320);
            Canvas.SetLeft(imgDealer4, 550); Canvas.SetTop(imgDealer4, 380);
            Canvas.SetLeft(imgDealer5, PotLeft); Canvas.SetTop(imgDealer5, 380);
            Canvas.SetLeft(imgDealer6, 240); Canvas.SetTop(imgDealer6, 380);
            Canvas.SetLeft(imgDealer7, 120); Canvas.SetTop(imgDealer7, 320);
            Canvas.SetLeft(imgDealer8, 100); Canvas.SetTop(imgDealer8, 230);
            Canvas.SetLeft(imgDealer9, 250); Canvas.SetTop(imgDealer9, 110);

            Canvas.SetLeft(imgRock0, 320); Canvas.SetTop(imgRock0, 70);
            Canvas.SetLeft(imgRock1, 570); Canvas.SetTop(imgRock1, 80);
            Canvas.SetLeft(imgRock2, 680); Canvas.SetTop(imgRock2, 170);
            Canvas.SetLeft(imgRock3, 690); Canvas.SetTop(imgRock3, PotLeft);
            Canvas.SetLeft(imgRock4, 570); Canvas.SetTop(imgRock4, 450);
            Canvas.SetLeft(imgRock5, PotLeft); Canvas.SetTop(imgRock5, 460);
            Canvas.SetLeft(imgRock6, 210); Canvas.SetTop(imgRock6, 450);
            Canvas.SetLeft(imgRock7, 80); Canvas.SetTop(imgRock7, PotLeft);
            Canvas.SetLeft(imgRock8, 80); Canvas.SetTop(imgRock8, 190);
            Canvas.SetLeft(imgRock9, 210); Canvas.SetTop(imgRock9, 80);

            // On 4- and 8-seat tables the side seats 2 and 8 sit lower. The player panel goes down
            // 80 (70 to 150), the amount 60 (160 to 220), and each rock 80, e.g. imgRock2 from 170
            // to 250.
            if (Table.NbSeats == 4 || Table.NbSeats == 8)
            {
                AnimateElementPosition(ucPlayer2, new Point { X = 690, Y = 150 });
                AnimateElementPosition(ucAmount2, new Point { X = 540, Y = 220 });
                AnimateElementPosition(ucPlayer8, new Point { X = -80, Y = 150 });
                AnimateElementPosition(ucAmount8, new Point { X = 70, Y = 220 });

                Canvas.SetTop(ucPlayer2, Canvas.GetTop(ucPlayer2) + 80);
                Canvas.SetTop(ucAmount2, Canvas.GetTop(ucAmount2) + 60);

                Canvas.SetTop(ucPlayer8, Canvas.GetTop(ucPlayer8) + 80);
                Canvas.SetTop(ucAmount8, Canvas.GetTop(ucAmount8) + 60);

                Canvas.SetTop(imgRock2, Canvas.GetTop(imgRock2) + 80);
                Canvas.SetTop(imgRock8, Canvas.GetTop(imgRock8) + 80);
            }

            // Runs once per window. Each recorded entry is {top, left}, so later readers use [0]
            // as Y and [1] as X. Because it runs only the first time, the recorded slots keep
            // whatever seat count applied then.
            if (!_positionSavedRT)
            {
                _positionSavedRT = true;
                availableIndexes = new List<int>(_playersUi.Count);
                playersPlacement = new List<double[]>(_playersUi.Count);
                bidsPlacement = new List<double[]>(_playersUi.Count);
                dealersPlacement = new List<double[]>(_playersUi.Count);
                rocksPlacement = new List<double[]>(_playersUi.Count);

                for (int i = 0; i < _playersUi.Count; i++)
                {
                    playersPlacement.Add(new[] { Canvas.GetTop(_playersUi[i]), Canvas.GetLeft(_playersUi[i]) });
                    bidsPlacement.Add(new[] { Canvas.GetTop(_bidsUi[i]), Canvas.GetLeft(_bidsUi[i]) });
                    dealersPlacement.Add(new[] { Canvas.GetTop(_dealerUi[i]), Canvas.GetLeft(_dealerUi[i]) });
                    rocksPlacement.Add(new[] { Canvas.GetTop(_rockUi[i]), Canvas.GetLeft(_rockUi[i]) });
                }
            }

            // Temporarily moves the corner seats 1, 4, 6 and 9 by 10 toward the table centre to
            // get the oval-table slots, e.g. ucPlayer1 from (570, -40) to (560, -30).
            Canvas.SetLeft(ucPlayer1, Canvas.GetLeft(ucPlayer1) - 10); Canvas.SetTop(ucPlayer1, Canvas.GetTop(ucPlayer1) + 10);
            Canvas.SetLeft(ucPlayer4, Canvas.GetLeft(ucPlayer4) - 10); Canvas.SetTop(ucPlayer4, Canvas.GetTop(ucPlayer4) - 10);
            Canvas.SetLeft(ucPlayer6, Canvas.GetLeft(ucPlayer6) + 10); Canvas.SetTop(ucPlayer6, Canvas.GetTop(ucPlayer6) - 10);
            Canvas.SetLeft(ucPlayer9, Canvas.GetLeft(ucPlayer9) + 10); Canvas.SetTop(ucPlayer9, Canvas.GetTop(ucPlayer9) + 10);

            // Records the oval-table player slots once, while the corner seats are shifted; only
            // player panels have an oval variant.
            if (!_positionSavedOval)
            {
                _positionSavedOval = true;
                playersPlacementOval = new List<double[]>(_playersUi.Count);
                for (int i = 0; i < _playersUi.Count; i++)
                {
                    playersPlacementOval.Add(new[] { Canvas.GetTop(_playersUi[i]), Canvas.GetLeft(_playersUi[i]) });
                }
            }

            // Undoes the shift above so the canvas holds the race-track coordinates again before
            // the shape-specific step.
            Canvas.SetLeft(ucPlayer1, Canvas.GetLeft(ucPlayer1) + 10); Canvas.SetTop(ucPlayer1, Canvas.GetTop(ucPlayer1) - 10);
            Canvas.SetLeft(ucPlayer4, Canvas.GetLeft(ucPlayer4) + 10); Canvas.SetTop(ucPlayer4, Canvas.GetTop(ucPlayer4) + 10);
            Canvas.SetLeft(ucPlayer6, Canvas.GetLeft(ucPlayer6) - 10); Canvas.SetTop(ucPlayer6, Canvas.GetTop(ucPlayer6) + 10);
            Canvas.SetLeft(ucPlayer9, Canvas.GetLeft(ucPlayer9) - 10); Canvas.SetTop(ucPlayer9, Canvas.GetTop(ucPlayer9) - 10);

            // A race-track table keeps the unshifted corners. Otherwise the corner players are
            // animated to the oval slots and shifted again directly, and their rocks get the same
            // inward 10-unit move.
            if (IsRaceTrack)
            {
                AnimateElementPosition(imgStripDealer, new Point { X = 350, Y = -10 });
            }
            else
            {
                AnimateElementPosition(imgStripDealer, new Point { X = 350, Y = -15 });
                AnimateElementPosition(ucPlayer1, new Point { X = 560, Y = -30 });
                AnimateElementPosition(ucPlayer4, new Point { X = 560, Y = 320 });
                AnimateElementPosition(ucPlayer6, new Point { X = 60, Y = 320 });
                AnimateElementPosition(ucPlayer9, new Point { X = 60, Y = -30 });

                Canvas.SetLeft(ucPlayer1, Canvas.GetLeft(ucPlayer1) - 10); Canvas.SetTop(ucPlayer1, Canvas.GetTop(ucPlayer1) + 10);
                Canvas.SetLeft(ucPlayer4, Canvas.GetLeft(ucPlayer4) - 10); Canvas.SetTop(ucPlayer4, Canvas.GetTop(ucPlayer4) - 10);
                Canvas.SetLeft(ucPlayer6, Canvas.GetLeft(ucPlayer6) + 10); Canvas.SetTop(ucPlayer6, Canvas.GetTop(ucPlayer6) - 10);
                Canvas.SetLeft(ucPlayer9, Canvas.GetLeft(ucPlayer9) + 10); Canvas.SetTop(ucPlayer9, Canvas.GetTop(ucPlayer9) + 10);

                Canvas.SetLeft(imgRock1, Canvas.GetLeft(imgRock1) - 10); Canvas.SetTop(imgRock1, Canvas.GetTop(imgRock1) + 10);
                Canvas.SetLeft(imgRock4, Canvas.GetLeft(imgRock4) - 10); Canvas.SetTop(imgRock4, Canvas.GetTop(imgRock4) - 10);
                Canvas.SetLeft(imgRock6, Canvas.GetLeft(imgRock6) + 10); Canvas.SetTop(imgRock6, Canvas.GetTop(imgRock6) - 10);
                Canvas.SetLeft(imgRock9, Canvas.GetLeft(imgRock9) + 10); Canvas.SetTop(imgRock9, Canvas.GetTop(imgRock9) + 10);
            }

            // Every pot control is put back at the shared _potTop height.
            foreach (var uc in _potsUi)
            {
                Canvas.SetTop(uc, _potTop);
            }

            // Without table info there are no players to look up, so the dealer and rock markers
            // are left at the default slots.
            if (Table.Info == null)
            {
                return;
            }

            // Looks up the player sitting at each panel's position and moves the dealer button and
            // rock marker by that player's rank.
            for (int index = 0; index < _playersUi.Count; index++)
            {
                Player player = Table.GetPlayerAtPosition(_playersUi[index].Position);

                if (player != null)
                {
                    if (player.IsDealer)
                    {
                        AnimationDealerButton(player.Rank);
                    }

                    if (player.IsRock)
                    {
                        AnimationRock(player.Rank);
                    }
                }
            }
        }

        /// <summary>
        /// Rotates the enabled seats over the slots recorded by SetDefaultSeatingPlacement, by the
        /// rank distance between value and the rank at position 5. It does nothing unless the 6h
        /// seating setting is on.
        /// </summary>
        private void Set6HSeatingPlacement(long value)
        {
            if (!SettingsProgram.Is6hSeating)
            {
                return;
            }
            // The target is the rank at position 5 and the current rank is the passed value, e.g.
            // target 5 and value 2 give a rotation of 3.
            int targetRank = GetPlayerTargetRank();
            int currentRank = (int)value;
            int difference = GetPlayerRankDifference(targetRank, currentRank);
            // availableIndexes and the recorded slot lists are created only in
            // SetDefaultSeatingPlacement, so that method must have run first.
            availableIndexes.Clear();

            // Disabled seats are skipped, so availableIndexes holds only enabled seat indexes, in
            // ascending order, and disabled seats keep their current spot.
            for (int index = 0; index < _playersUi.Count; index++)
            {
                if (Table.IsSeatDisable(index))
                {
                    continue;
                }

                availableIndexes.Add(index);
            }

            // The enabled control availableIndexes[index] is moved to the recorded slot of seat
            // rotatedList[index]. Every target is an enabled seat index, so it is always a valid
            // index into the slot lists.
            var rotatedList = Util.Rotate(availableIndexes, difference);
            for (int index = 0; index < rotatedList.Count; index++)
            {
                int target = rotatedList[index];
                // Slots 6 to 9 are the mirrored ones in the default layout, so the flip follows
                // the destination slot and not the seat.
                _playersUi[availableIndexes[index]].Flip = target > 5;
                AnimateElementPosition(_bidsUi[availableIndexes[index]], new Point { X = bidsPlacement[target][1], Y = bidsPlacement[target][0] });
                // Only the player panel has separate race-track and oval slots; bets, dealer
                // buttons and rocks use one recorded set for both shapes.
                if (Table.IsRaceTrack)
                {
                    AnimateElementPosition(_playersUi[availableIndexes[index]], new Point { X = playersPlacement[target][1], Y = playersPlacement[target][0] });
                }
                else
                {
                    AnimateElementPosition(_playersUi[availableIndexes[index]], new Point { X = playersPlacementOval[target][1], Y = playersPlacementOval[target][0] });
                }

                // Dealer and rock images jump to their new slot without animation, unlike the
                // player panels and bets.
                Canvas.SetTop(_dealerUi[availableIndexes[index]], dealersPlacement[target][0]);
                Canvas.SetLeft(_dealerUi[availableIndexes[index]], dealersPlacement[target][1]);

                Canvas.SetTop(_rockUi[availableIndexes[index]], rocksPlacement[target][0]);
                Canvas.SetLeft(_rockUi[availableIndexes[index]], rocksPlacement[target][1]);
            }

            // With no table info, markers are left where the rotation put them.
            if (Table.Info == null)
            {
                return;
            }

            // Same marker pass as at the end of SetDefaultSeatingPlacement, so the dealer button
            // and rock follow the rotated seats.
            for (int index = 0; index < _playersUi.Count; index++)
            {
                Player player = Table.GetPlayerAtPosition(_playersUi[index].Position);

                if (player != null)
                {
                    if (player.IsDealer)
                    {
                        AnimationDealerButton(player.Rank);
                    }

                    if (player.IsRock)
                    {
                        AnimationRock(player.Rank);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the forward distance from currentRank to targetRank, wrapping around the table
        /// size. With 10 seats, target 5 and current 2 give 3, and target 2 and current 5 give 10 -
        /// 3 = 7. Equal ranks fall into the else branch and give NbSeats, not 0.
        /// </summary>
        private int GetPlayerRankDifference(int targetRank, int currentRank)
        {
            int difference;

            if (targetRank > currentRank)
            {
                difference = targetRank - currentRank;
            }
            else
            {
                difference = Table.NbSeats - (currentRank - targetRank);
            }

            return difference;
        }

        /// <summary>
        /// Looks up the rank of the seat at position 5, which Set6HSeatingPlacement uses as the
        /// reference point for its rotation.
        /// </summary>
        private int GetPlayerTargetRank()
        {
            const int TargetPosition = 5;
            int targetRank = Table.GetRankFromPosition(TargetPosition, true);
            return targetRank;
        }
    }

}
