/*
 * Tournament states in an obsolete and a current form, plus filter choices; in each enum the first
 * member is 0, the default.
 */
using System;

namespace CyneNor.Server {
	[Obsolete("use TournamentStatus2")]
	public enum TournamentStatus {
		RegistrationOpen,
		Running,
		Completed,
		Canceled
	}

	public enum TournamentStatus2 {
		Hidden,
		Announced,
		RegistrationOpen,
		RunningWithLateRegistration,
		RunningRegistrationClosed,
		Completed,
		Canceled
	}

	public enum TournamentStautsFilters {
		Undefined,
		Completed,
		Announced,
		Registering,
		LateRegistration,
		Running,
		All
	}
}
