/*
 * Packs table-list filter choices into one int bit mask with limit, stake, type, speed and variant
 * bits plus display switches, so callers OR options together and test them with bitwise AND. Any
 * use draws an obsolete warning naming ClientMsg.TableFilters.
 */
using System;

namespace CyneNor.Server {

	[Obsolete("Use the new ClientMsg.TableFilters to filter tables")]
	[Flags]
	public enum RefreshTableOption {
		LimitNo				= 1 << 0,
		LimitPot			= 1 << 1,
		LimitFixed			= 1 << 2,
		/// <summary>
		/// LimitAny is 7, the three limit bits together.
		/// </summary>
		LimitAny			= LimitNo | LimitPot | LimitFixed,

		StakeMicro			= 1 << 4,
		StakeLow			= 1 << 5,
		StakeMed			= 1 << 6,
		StakeHigh			= 1 << 7,
		/// <summary>
		/// StakeAny is 240, bits 4 to 7; bit 3 below it belongs to VariantHoldemRock.
		/// </summary>
		StakeAny			= StakeMicro | StakeLow | StakeMed | StakeHigh,

		HideFull			= 1 << 8,
		HideEmpty			= 1 << 9,
		ShowPrivate			= 1 << 10,
		ShowOnlyWithTip		= 1 << 11,
		TypeRing			= 1 << 12,
		TypeSitnGo			= 1 << 13,
		TypeTournament		= 1 << 14,
		TypePlayNow			= 1 << 15,
		TypeSpinNGo			= 1 << 18,
		SpeedNormal			= 1 << 16,
		SpeedFast			= 1 << 17,
		SpeedAny			= SpeedNormal | SpeedFast,

        VariantHoldem = 1 << 20,
        VariantOmaha = 1 << 21,
		Variant7Stud = 1 << 22,
		VariantOmaha5 = 1 << 23,
		VariantMixTable = 1 << 24,
		VariantOmahaHiLow = 1 << 25,
		VariantOmaha5HiLow = 1 << 26,
		VariantTriOmaha = 1 << 27,
		VariantOmaha6 = 1 << 29,
		VariantOmaha6HiLow = 1 << 30,
		VariantHoldemRock = 1 << 3,
		VariantTripleDraw = 1 << 19,
		VariantBadeucey = 1 << 19 | 1 << 12,
		VariantAny = VariantHoldem | VariantOmaha | Variant7Stud | VariantOmaha5 | VariantMixTable
			| VariantOmahaHiLow | VariantOmaha5HiLow | VariantTriOmaha | VariantOmaha6 | VariantOmaha6HiLow
			| VariantHoldemRock | VariantTripleDraw | VariantBadeucey
		,
		/// <summary>
		/// FreerollOnly takes bit 28, between variant bits; bit 31 is never used, so every value
		/// stays positive.
		/// </summary>
		FreerollOnly = 1 << 28
		,
	}
}
