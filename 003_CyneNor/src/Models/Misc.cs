/*
 * Plain data classes with no behavior. They model a question with four image slots, an answer id
 * and a skip count, and a yes/no prompt tied to a table or tournament with callback, timeout and
 * button texts. They also describe the state of a ship-and-grid board game for a tournament: its
 * settings, a grid of blocks, the ships and a battle log. Block values, ship values and log fields
 * are stored as strings.
 */
using CyneNor.Server;
using System;
using System.Collections.Generic;
using System.Windows;

namespace CyneNor.Models
{
    public class AntiBotQuestion
    {
        public int Id { get; set; }
        public string QuestionId { get; set; }
        public string Text { get; set; }
        public string QuestionText { get; set; }
        public string Image1 { get; set; }
        public string Image2 { get; set; }
        public string Image3 { get; set; }
        public string Image4 { get; set; }
        public int AnswerId { get; set; }
        public int SkippedCount { get; set; }
        public bool ForcePopup { get; set; }
    }

    public class AskQuestion
    {

        public QuestionType QuestionType { get; set; }
        public int IdTable { get; set; }
        public int IdTournament { get; set; }
        public string Text { get; set; }
        public int Callback { get; set; }
        public int Timeout { get; set; }
        public string YesText { get; set; }
        public string NoText { get; set; }
        public DisplayMode DisplayMode { get; set; }
        

        
    }

    public class BattleShipBoardInfo
    {
        public int IdTournament { get; set; }
        public BoardSettings Settings { get; set; }
        public BattleShipBoardState BoardState { get; set; }
        /// <summary>
        /// Each log entry holds the time, player, field, hit status and win amount, all except the
        /// time as text.
        /// </summary>
        public List<BattleLogModel> BattleLog { get; set; }
    }

    public class BoardBlockInfo
    {
        public int BlockId { get; set; }
        public BoardBlockType Type { get; set; }
        public string Value { get; set; }
        public int HitByIdPlayer { get; set; }
        public string HitByName { get; set; }
    }

    public class ShipInfo
    {
        public int Size { get; set; }
        public int HitFields { get; set; }
        /// <summary>
        /// Like the value fields in BoardSettings, these are strings, so any arithmetic on them
        /// needs parsing first.
        /// </summary>
        public string HitValue { get; set; }
        public string TotalValue { get; set; }
        public ShipPosition Position { get; set; }
    }

    public class BattleShipBoardState
    {
        /// <summary>
        /// A rectangular two-dimensional array; nothing here ties its size to
        /// BoardSettings.Dimension.
        /// </summary>
        public BoardBlockInfo[,] Board { get; set; }

        public List<ShipInfo> Ships { get; set; }
    }

    public class ShipPosition
    {
        public int Id { get; set; }
        public int Row { get; set; }
        public int Column { get; set; }
        public ShipOrientation Orientation { get; set; }
        /// <summary>
        /// Lists block ids alongside the ship's starting row, column and orientation; nothing here
        /// checks that the two agree.
        /// </summary>
        public List<int> BlockIds { get; set; }
    }

    public class BoardSettings
    {
        public int Dimension { get; set; }
        public int OneBlockShipCount { get; set; }
        public int TwoBlockShipCount { get; set; }
        public int ThreeBlockShipCount { get; set; }
        public int WaterCount { get; set; }
        public int RockCount { get; set; }

        public string WaterValue { get; set; }
        public string OneBlockShipValue { get; set; }
        public string TwoBlockShipValue {get;set;}
        public string ThreeBlockShipValue { get; set; }

        public int MaxWaitingForBattleShipHit { get; set; }

    }
    public class BattleLogModel
    {
        public DateTime m_DateTime { get; set; }
        public string m_Player { get; set; }
        public string m_Field { get; set; }
        public string m_HitStatus { get; set; }
        public string m_WinAmount { get; set; }
    }

   
}
