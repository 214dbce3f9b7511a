using System;
using System.Collections.Generic;
using System.Linq;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.Server.Models;
using Newtonsoft.Json.Linq;

namespace CyneNor.GameServer
{
    /// <summary>
    /// A tournament from lobby.json: registrations take the buy-in, and at start time the registered
    /// players sit at one table that plays until one of them holds all the chips and wins the pool.
    /// </summary>
    public sealed class Tourney
    {
        public Tourney(TournamentSummary summary, List<BlindAndTime> blinds)
        {
            Summary = summary;
            Blinds = blinds ?? new List<BlindAndTime>();
        }

        public TournamentSummary Summary { get; }

        public List<BlindAndTime> Blinds { get; }

        public List<Account> Registered { get; } = new List<Account>();

        public HashSet<Session> Watchers { get; } = new HashSet<Session>();

        /// <summary>The bounty spells of each player, by player id: in a tournament with a spell template, each holds the rotate-seats spell.</summary>
        public Dictionary<int, PlayerSpells> Spells { get; } = new Dictionary<int, PlayerSpells>();

        /// <summary>Finishing position by player id.</summary>
        public Dictionary<int, int> Positions { get; } = new Dictionary<int, int>();

        public RingTable Table { get; set; }

        public DateTime StartedAt { get; set; }

        /// <summary>One table holds the whole field.</summary>
        public int Capacity => Math.Min(Summary.MaxPlayers, Summary.TournamentNbSeatsPerTable);

        public long Pool => Math.Max(Summary.PrizeGuaranteed, Registered.Count * Summary.EntryFee);

        public int Level => Blinds.Count == 0 || Table == null ? 0
            : Math.Min(Blinds.Count - 1, (int)((DateTime.UtcNow - StartedAt).TotalMinutes / Math.Max(1, Summary.PeriodDuration)));

        public long Blind => Blinds.Count == 0 ? Summary.BlindStart : Blinds[Level].Blind;

        public Error Register(Account account)
        {
            if (Summary.Status2 != TournamentStatus2.RegistrationOpen)
                return Error.TournamentRegistrationClose;
            // the same player asking again, which the client reads as a second registration from this computer
            if (Registered.Contains(account))
                return Error.SameComputer;
            if (Registered.Count >= Capacity)
                return Error.TournamentRegistrationFull;
            if (account[Summary.Currency, AccountType.CashAvailable] < Summary.EntryFeeWithHouseFee)
                return Error.TournamentRegistrationNotEnoughFund;

            account[Summary.Currency, AccountType.CashAvailable] -= Summary.EntryFeeWithHouseFee;
            Registered.Add(account);
            Summary.NbPlayerRegistered = Registered.Count;
            if (Summary.BountySpellConfiguration?.IdBountySpellTemplate > 0)
                Spells[account.Id] = new PlayerSpells
                {
                    BountySpell = new PlayerSpell { SpellVariant = BountySpellVariant.RotateSeats, ShowSpell = true },
                    EarnedSpells = new List<PlayerSpell>()
                };
            return Error.NoError;
        }

        public Error Unregister(Account account)
        {
            if (!Registered.Contains(account) || Summary.Status2 != TournamentStatus2.RegistrationOpen || Summary.OptionCannotUnregister)
                return Error.TournamentRegistrationCannotUnregister;

            Refund(account);
            return Error.NoError;
        }

        public void Refund(Account account)
        {
            account[Summary.Currency, AccountType.CashAvailable] += Summary.EntryFeeWithHouseFee;
            Registered.Remove(account);
            Spells.Remove(account.Id);
            Summary.NbPlayerRegistered = Registered.Count;
        }

        public TournamentInformation Information()
        {
            return new TournamentInformation
            {
                IdTournament = Summary.Id,
                NbPlayerRegistered = Registered.Count,
                TotalPrizePool = Pool,
                Prizes2 = new List<Prize> { new Prize { Position = 1, Chips = new ChipsStruct { Percentage = 100, Amount = Pool } } },
                Players = Registered.Select(a =>
                {
                    var seat = Table?.SeatOf(a);
                    return new PlayerInfo
                    {
                        IdPlayer = a.Id,
                        Name = a.Name,
                        NbChips = Table == null ? Summary.TournamentStartupChips : seat?.Money ?? 0,
                        IdTable = seat == null ? 0 : Table.Id,
                        PositionEnded = Positions.GetValueOrDefault(a.Id),
                        PlayerSpells = Spells.GetValueOrDefault(a.Id),
                        EndingPrice = Positions.GetValueOrDefault(a.Id) == 1 ? Pool : 0
                    };
                }).ToList()
            };
        }

        /// <summary>The summary as the given player sees it.</summary>
        public JObject SummaryFor(Account account)
        {
            Summary.StartIn = Math.Max(0, (int)(Summary.DateStarting - DateTime.UtcNow).TotalSeconds);
            var summary = JObject.FromObject(Summary);
            summary["ImRegistered"] = Registered.Contains(account);
            return summary;
        }
    }
}
