using System.Collections.Generic;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.Server.Models;

namespace CyneNor.GameServer
{
    /// <summary>A player's account, created at the first login: password, profile, balances and records.</summary>
    public sealed class Account
    {
        private readonly Dictionary<(Currency, AccountType), long> _balances = new Dictionary<(Currency, AccountType), long>();

        public Account(MemberProfile profile, string password)
        {
            Profile = profile;
            Password = password;
            profile.Preferences = new MemberPreference { PlayerNotes = new Dictionary<int, string>(), PlayerColor = new Dictionary<int, string>() };
        }

        public MemberProfile Profile { get; }

        public string Password { get; set; }

        public int Id => Profile.Id;

        public string Name => Profile.Username;

        public List<Session> Sessions { get; } = new List<Session>();

        public List<TransactionsHistory> Transactions { get; } = new List<TransactionsHistory>();

        public List<HandPlayed> Hands { get; } = new List<HandPlayed>();

        public List<Gift> Gifts { get; } = new List<Gift>();

        /// <summary>Tournament tickets; the stand-in grants none.</summary>
        public List<TicketInfo> Tickets { get; } = new List<TicketInfo>();

        public long this[Currency currency, AccountType type]
        {
            get => _balances.GetValueOrDefault((currency, type));
            set => _balances[(currency, type)] = value;
        }

        public IEnumerable<(Currency, AccountType)> BalanceKeys => _balances.Keys;

        public ServerMsg Balance(Currency currency, AccountType type)
        {
            return new ServerMsg(ServerMsgType.PlayerBalance, Id, this[currency, type], (long)currency) { Values = new List<long> { (long)type } };
        }

        public void Send(params ServerMsg[] msgs)
        {
            foreach (var session in Sessions)
                session.Send(msgs);
        }

        public void Send(CustomMessageType type, object payload)
        {
            foreach (var session in Sessions)
                session.Send(type, payload);
        }
    }
}
