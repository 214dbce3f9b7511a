using System.Collections.Generic;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.Server.Models;
using Newtonsoft.Json.Linq;

namespace CyneNor.GameServer
{
    /// <summary>What lobby.json holds: the settings, cashier, tables and tournaments the stand-in starts from.</summary>
    public sealed class LobbyData
    {
        public Dictionary<string, string> Settings { get; set; }

        public int HandDelaySeconds { get; set; } = 2;

        public int TurnSeconds { get; set; } = 20;

        public List<StartingBalance> StartingBalances { get; set; }

        /// <summary>Deposit and withdrawal limits per currency, in whole units, laid over the client's CurrencyInfo.</summary>
        public Dictionary<Currency, JObject> Cashier { get; set; }

        public GatewaysInfo Gateways { get; set; }

        /// <summary>The variants each mixed table rotates among, by table id.</summary>
        public Dictionary<int, MixTableVariantDetails> MixTables { get; set; }

        public List<Gift> Gifts { get; set; }

        public List<TableSummary> Tables { get; set; }

        public List<TourneyData> Tournaments { get; set; }

        /// <summary>The fields the account window shows, with their rules: those the profile update copies.</summary>
        public List<ProfileFormElement> ProfileForm { get; set; }

        public SkinsInfo SkinsInfo { get; set; }

        /// <summary>The casino's categories and games as v1/casino/games answers them (kept as JSON: the client's model holds a WPF view).</summary>
        public JObject Casino { get; set; }
    }

    public sealed class StartingBalance
    {
        public Currency Currency { get; set; }

        public AccountType Type { get; set; }

        public long Amount { get; set; }
    }

    public sealed class TourneyData
    {
        /// <summary>Summary.StartIn is read as seconds after the server starts.</summary>
        public TournamentSummary Summary { get; set; }

        public List<BlindAndTime> Blinds { get; set; }
    }
}
