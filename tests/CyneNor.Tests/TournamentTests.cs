using System;
using CyneNor.Server;
using Xunit;

namespace CyneNor.Tests
{
    public class TournamentRegistrationRuleTests
    {
        private static TournamentSummary Summary(TournamentStatus2 status, bool registered = false) =>
            new TournamentSummary { Id = 5, Status2 = status, ImRegistered = registered, DateStarting = DateTime.UtcNow.AddHours(3), TimeBeforeRegistration = 4 };

        [Fact]
        public void RegisterOnlyInsideTheRegistrationWindowOrLateRegistration()
        {
            Assert.True(Summary(TournamentStatus2.RegistrationOpen).CanRegister());
            Assert.False(Summary(TournamentStatus2.RegistrationOpen, registered: true).CanRegister());
            Assert.False(Summary(TournamentStatus2.Announced).CanRegister());

            var notYet = Summary(TournamentStatus2.RegistrationOpen);
            notYet.TimeBeforeRegistration = 1;
            Assert.False(notYet.CanRegister()); // opens one hour before a start three hours away
            notYet.Freeroll = true;
            Assert.True(notYet.CanRegister()); // freerolls ignore the window

            var late = Summary(TournamentStatus2.RunningWithLateRegistration);
            Assert.False(late.CanRegister()); // no late registration period
            late.LateRegistrationPeriod = 3;
            late.DateRegisterUntil = DateTime.Now.AddMinutes(5);
            Assert.True(late.CanRegister());
            late.DateRegisterUntil = DateTime.Now.AddMinutes(-1);
            Assert.False(late.CanRegister());
        }

        [Fact]
        public void UnregisterOnlyBeforeTheStart()
        {
            Assert.True(Summary(TournamentStatus2.RegistrationOpen, registered: true).CanUnRegister());
            Assert.False(Summary(TournamentStatus2.RegistrationOpen).CanUnRegister());
            Assert.False(Summary(TournamentStatus2.RunningWithLateRegistration, registered: true).CanUnRegister());
        }

        [Fact]
        public void RegistrationErrorGoesToTheWindowThatAsked()
        {
            TournamentRegistrationRequestTracker.SetPending(5, TournamentRegistrationRequestSource.WinTournamentLobby);
            Assert.False(TournamentRegistrationRequestTracker.ShouldHandle(5, TournamentRegistrationRequestSource.WinLobby));
            Assert.True(TournamentRegistrationRequestTracker.ShouldHandle(5, TournamentRegistrationRequestSource.WinTournamentLobby));
            Assert.True(TournamentRegistrationRequestTracker.ShouldHandle(6, TournamentRegistrationRequestSource.WinLobby));

            TournamentRegistrationRequestTracker.ClearIfMatch(6);
            Assert.False(TournamentRegistrationRequestTracker.ShouldHandle(5, TournamentRegistrationRequestSource.WinLobby));
            TournamentRegistrationRequestTracker.ClearIfMatch(5);
            Assert.True(TournamentRegistrationRequestTracker.ShouldHandle(5, TournamentRegistrationRequestSource.WinLobby));
        }
    }
}
