/*
 * Kinds of transaction lines with fixed numbers grouped by range: cash movement below 10, betting
 * 10s, rake 20s, chips 30s, tournaments 40 to 55, gifts and promos 60s, payouts 70s, transfers
 * 80s, Rounding 100.
 */
using System;

namespace CyneNor.Server {
	public enum TransactionLineType {
		Undefined = 0,
		Deposit = 1,
		Withdraw = 2,
		/// <summary>
		/// Numbers are explicit, so declaration order does not matter: WithdrawCanceled is 4 though
		/// listed before Transfer at 3.
		/// </summary>
		WithdrawCanceled = 4,
		Transfer = 3,
		TransferFrom = 5, //money which was transfered to this user
		Bet = 10,
		Won = 11,
		Rake = 20,
		RakeExpense = 21,
		RakePoints = 22,
		Tip = 23,
		PotDonation = 24,
		BuyChips = 30,
		BuyChipsReload = 31,
		BuyChipsReloadAuto = 32,
		SellChips = 35,
		SellChipsRecovery = 36,
		RabbitHunting = 39,

		TournamentEntryFee = 40,
		TournamentEntryFeeRefund = 41,
		TournamentEntryFeeRefundCancel = 42,
		TournamentEntryFeeRefundReboot = 43,
		TournamentWinner = 45,
		TournamentHouseFee = 46,
		TournamentHouseFeeExpense = 47,
		TournamentHouseFeePoints = 48,
		/// <summary>
		/// Using TournamentOther draws an obsolete warning pointing to Rounding; its number 49
		/// stays reserved.
		/// </summary>
		[Obsolete("Use Rounding")]
		TournamentOther = 49,
		TournamentFreeRoll = 50,
		TournamentGuaranteed = 51,
		TournamentSatellite = 54,
		TournamentRebuy = 52,
		TournamentAddon = 53,
		

		SpinNGo = 55,

		GiftSignupBonus = 60,
		GiftDepositBonus = 61,
		GiftReferAFriendRegister = 62,
		GiftRakeBackBonus = 63,
		GiftReferAFriendReferrer = 64,
		GiftOther = 69,

		PromoCode = 65,

		Ticket = 66,

		IncomePayout = 70,
		Rakeback = 71,

		TDSTransfer = 80,
		TDSTransferRetain = 81,

		Rounding = 100
	}
}
