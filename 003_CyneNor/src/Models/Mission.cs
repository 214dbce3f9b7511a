/*
 * Models the missions and campaigns feature. Plain classes carry campaign, mission definition,
 * reward and player progress data, and MissionViewModel wraps one MissionDefinition together with
 * its MissionPlayerState to expose display texts and flags for binding. Apply and Update replace
 * that state and raise a change for every property, MarkStale flags it as out of date until the
 * next Apply, and Tick re-raises only the time-based properties. Countdowns come from a seconds
 * value plus the Stopwatch timestamp at which it arrived, so they keep falling between updates.
 * MissionsText turns keys and values into localized strings through Dic.
 */
using CyneNor.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace CyneNor.Models
{
	/// <summary>
	/// Type decides how MissionsText formats the reward: Cash and TournamentTicket show Value in
	/// Currency, and a ticket also shows Name. Emoji looks up IdReward among the current emoticons.
	/// Any other Type gives the unknown-reward text, and a null reward gives an empty string.
	/// </summary>
	public sealed class MissionReward
	{
		public string Type { get; set; }

		public decimal Amount { get; set; }

		public int IdReward { get; set; }

		public long Value { get; set; }

		public int Currency { get; set; }

		public string Name { get; set; }
	}

	/// <summary>
	/// Status is compared in this file against NotStarted, Locked, Active, Completed, Expired and
	/// Stopped; MissionViewModel treats a missing state as NotStarted.
	/// </summary>
	public class CampaignPlayerState
	{
		public string Status { get; set; }

		public DateTime StartDate { get; set; }

		public DateTime? EndDate { get; set; }

		public bool RewardWon { get; set; }
	}

	/// <summary>
	/// DeadlineIn and DayEndsIn are seconds remaining at the moment the state was received, not
	/// absolute times. PartsDealt holds zero-based indexes into the comma-separated parts of the
	/// mission's CardPattern.
	/// </summary>
	public sealed class MissionPlayerState : CampaignPlayerState
	{
		public int IdMission { get; set; }

		public int Progress { get; set; }

		public int Target { get; set; }

		public DateTime? Deadline { get; set; }

		public int? DeadlineIn { get; set; }

		public int[] PartsDealt { get; set; }

		public int? HandsToday { get; set; }

		public int? DayEndsIn { get; set; }
	}

	public sealed class CampaignProgress : CampaignPlayerState
	{
		public int IdPlayer { get; set; }

		public int IdTable { get; set; }

		public int IdCampaign { get; set; }

		public List<MissionPlayerState> Missions { get; set; }
	}

	public sealed class ActiveCampaign
	{
		public int Id { get; set; }

		public string Title { get; set; }

		public string ScheduleMode { get; set; }

		public string MissionOrder { get; set; }

		public int? Duration { get; set; }

		public DateTime? StartDate { get; set; }

		public DateTime? EndDate { get; set; }

		public DateTime? LastStartDate { get; set; }

		public int? LastStartIn { get; set; }

		public int? EndIn { get; set; }

		public MissionReward Reward { get; set; }

		public List<MissionDefinition> Missions { get; set; }

		public CampaignPlayerState Player { get; set; }
	}

	/// <summary>
	/// TournamentTypes, GameTypes and BountyTypes are bit flags read by MissionsText.Flags, and a
	/// value of zero adds no requirement text. A BuyInMax of 0 or a null StakeMax is shown as no
	/// upper limit. Description maps language codes to text.
	/// </summary>
	public sealed class MissionDefinition
	{
		public int Id { get; set; }

		public string Type { get; set; }

		public string Title { get; set; }

		public int? SequenceNumber { get; set; }

		public int? Duration { get; set; }

		public int Target { get; set; }

		public MissionReward Reward { get; set; }

		public Dictionary<string, string> Description { get; set; }

		public int? GameVariant { get; set; }

		public int HandCount { get; set; }

		public bool RakeRequired { get; set; }

		public int TournamentCount { get; set; }

		public int TournamentTypes { get; set; }

		public int BuyInMin { get; set; }

		public int BuyInMax { get; set; }

		public string CardPattern { get; set; }

		public int OccuranceCount { get; set; }

		public int GameTypes { get; set; }

		public int WinCount { get; set; }

		public string ShowdownMode { get; set; }

		public long? StakeMin { get; set; }

		public long? StakeMax { get; set; }

		public int? StakeCurrency { get; set; }

		public int? MinPlayers { get; set; }

		public int? HandStrength { get; set; }

		public bool OrBetter { get; set; }

		public int DayCount { get; set; }

		public int HandsPerDay { get; set; }

		public int KnockoutCount { get; set; }

		public int BountyTypes { get; set; }

		public int ItmCount { get; set; }

		public int MinFieldSize { get; set; }

		public MissionPlayerState Player { get; set; }
	}

	/// <summary>
	/// Every display property is computed on read from Definition, Player and the fields below.
	/// Nothing is cached, so raising PropertyChanged is enough to refresh the view.
	/// </summary>
	public sealed class MissionViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Stopwatch timestamp of when Player arrived; RemainingSeconds and DaySeconds subtract the
		/// time elapsed since then.
		/// </summary>
		private long _receivedAt;
		/// <summary>
		/// False from MarkStale until the next Apply. While false, an active mission shows the
		/// updating text and IsRunning is false.
		/// </summary>
		private bool _synchronized = true;
		/// <summary>
		/// Set by Apply when a ConsecutiveDays mission falls from some progress back to zero, so
		/// that StreakText can report the broken streak.
		/// </summary>
		private bool _streakBroken;
		/// <summary>
		/// Together with a Number above 1, makes a waiting mission say that it opens after the
		/// previous one.
		/// </summary>
		private bool _sequential;

		public int Number { get; private set; }

		public MissionDefinition Definition { get; private set; }

		public MissionPlayerState Player { get; private set; }

		public int Id { get { return Definition.Id; } }
		public string Name { get { return MissionsText.Get("MissionType" + Definition.Type); } }
		public string RewardText { get { return MissionsText.Reward(Definition.Reward); } }
		public string RewardImage { get { return MissionsText.RewardImage(Definition.Reward); } }
		public string RewardSummary { get { return MissionsText.RewardSummary(Definition.Reward); } }
		public string CardTitle
		{
			get
			{
				// Only WinXHands keys carry a showdown suffix, which defaults to Either. For
				// example, Type WinXHands with no ShowdownMode uses the key
				// MissionCardWinXHandsEither. The pattern receives the target, the card pattern
				// and the hand strength text as arguments 0 to 2.
				var showdown = Definition.Type == "WinXHands" ? Definition.ShowdownMode ?? "Either" : "";
				return MissionsText.Format("MissionCard" + Definition.Type + showdown, Target, Definition.CardPattern, Definition.HandStrength.HasValue ? MissionsText.Get("MissionsHand" + Definition.HandStrength.Value) + (Definition.OrBetter ? MissionsText.Get("MissionsOrBetter") : "") : "");
			}
		}
		public bool IsExpanded { get { return Status == "Active"; } }
		public bool IsWaiting { get { return Status == "NotStarted" || IsLocked; } }
		public string ProgressLabel { get { return MissionsText.Get("MissionsProgressLabel"); } }
		public string DetailsLabel { get { return MissionsText.Get("MissionsDetails"); } }
		public string CompactStatusText
		{
			get
			{
				// A started, unlocked mission shows the won text, the closed-with-progress text or
				// its plain status. Otherwise the text says when it opens; for example, mission 3
				// in a sequential campaign reads as opening after mission 2.
				if (Status != "NotStarted" && !IsLocked)
				{
					return Player?.RewardWon == true ? MissionsText.Get("MissionsCompletedWon") : Status == "Expired" || Status == "Stopped" ? MissionsText.Format("MissionsClosedProgress", StatusText, ProgressText) : StatusText;
				}
				return _sequential && Number != 1 ? MissionsText.Format("MissionsOpensAfter", Number - 1) : MissionsText.Get("MissionsOpensAtStart");
			}
		}
		public string TargetText { get { return MissionsText.Format("MissionsTarget", Target); } }
		public string DailyRequirement { get { return Definition.Type == "ConsecutiveDays" ? MissionsText.Format("MissionsHandsPerDay", Definition.HandsPerDay) : ""; } }
		public string DurationText { get { return Definition.Duration == null ? "" : MissionsText.Days(Definition.Duration.Value); } }
		/// <summary>
		/// With no player state the mission counts as NotStarted, so any other Status implies that
		/// Player is not null. IsRunning and IsAwaitingState rely on this when they read
		/// Player.DeadlineIn without a null check.
		/// </summary>
		public string Status { get { return Player?.Status ?? "NotStarted"; } }
		/// <summary>
		/// An active mission shows the updating text instead of its status while stale, or while
		/// its countdown is missing or used up.
		/// </summary>
		public string StatusText { get { return MissionsText.Get(Status == "Active" && (!_synchronized || IsAwaitingState) ? "MissionsUpdating" : "MissionStatus" + Status); } }
		public bool IsLocked { get { return Status == "Locked"; } }
		/// <summary>
		/// Urgent means under an hour left; for example, 3599 remaining seconds counts as urgent.
		/// </summary>
		public bool IsUrgent { get { return IsRunning && RemainingSeconds < 3600d; } }
		public bool IsRunning { get { return _synchronized && Status == "Active" && Player.DeadlineIn != null && RemainingSeconds > 0; } }
		/// <summary>
		/// True for an active mission that has no deadline or whose countdown has reached zero;
		/// StatusText then shows the updating text.
		/// </summary>
		public bool IsAwaitingState { get { return Status == "Active" && (Player.DeadlineIn == null || RemainingSeconds <= 0); } }
		public bool ShowProgress { get { return Player != null && !IsLocked; } }
		public int Progress { get { return Player?.Progress ?? 0; } }
		/// <summary>
		/// The player's target, when player state exists, takes precedence over the definition's
		/// target.
		/// </summary>
		public int Target { get { return Player?.Target ?? Definition.Target; } }
		public bool IsConsecutiveDays { get { return Definition.Type == "ConsecutiveDays" && Status == "Active"; } }
		public string CountdownText { get { return IsRunning ? MissionsText.Format("MissionsTimeLeft", MissionsText.Countdown(RemainingSeconds)) : ""; } }
		public string DailyText { get { return !IsConsecutiveDays || !IsRunning ? "" : MissionsText.Format("MissionsDailyProgress", Player.HandsToday.GetValueOrDefault(), Definition.HandsPerDay, MissionsText.Countdown(DaySeconds)); } }
		public string StreakText { get { return _streakBroken ? MissionsText.Get("MissionsStreakBroken") : ""; } }
		/// <summary>
		/// For example, DeadlineIn 120 received 30 seconds ago gives 90. The result never drops
		/// below 0 and is 0 when there is no deadline.
		/// </summary>
		public double RemainingSeconds { get { return MissionsText.Remaining(Player?.DeadlineIn, _receivedAt); } }
		public double DaySeconds { get { return MissionsText.Remaining(Player?.DayEndsIn, _receivedAt); } }
		public string ProgressText { get { return MissionsText.Format("MissionProgress" + Definition.Type, Progress, Target); } }
		public string LockedText { get { return IsLocked ? MissionsText.Get("MissionsUnlockPrevious") : ""; } }
		public string RewardStatusText { get { return Player?.RewardWon == true ? MissionsText.Get("MissionsRewardWon") : Status == "Expired" || Status == "Stopped" ? MissionsText.Get("MissionsRewardNotWon") : ""; } }
		public string DeadlineText { get { return Player?.Deadline == null ? "" : MissionsText.Format("MissionsDeadline", Player.Deadline.Value.ToLocalTime().ToString("g")); } }
		public string DescriptionHtml
		{
			get
			{
				var descriptions = Definition.Description;
				if (descriptions == null || descriptions.Count == 0)
				{
					return "";
				}
				// Tries the current language first, then en, matching keys case-insensitively and
				// skipping blank texts. If neither matches, it uses the first non-blank value in
				// dictionary order, or else an empty string.
				foreach (var language in new[] { Dic.Lang, "en" })
				{
					foreach (var description in descriptions)
					{
						if (string.Equals(description.Key, language, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(description.Value))
						{
							return description.Value;
						}
					}
				}
				return descriptions.Values.FirstOrDefault(value => !string.IsNullOrWhiteSpace(value)) ?? "";
			}
		}
		public string CardPatternText
		{
			get
			{
				if (string.IsNullOrEmpty(Definition.CardPattern))
				{
					return "";
				}
				// A pattern with a single part is shown as it is. Otherwise each comma-separated
				// part gets a marker: with PartsDealt [1], A,B,C becomes "[ ] A   [+] B   [ ] C",
				// and a completed mission marks every part.
				if (!Definition.CardPattern.Contains(","))
				{
					return Definition.CardPattern;
				}
				var dealt = Player?.PartsDealt ?? new int[0];
				return string.Join("   ", Definition.CardPattern.Split(',').Select((part, index) => (Status == "Completed" || dealt.Contains(index) ? "[+] " : "[ ] ") + part.Trim()));
			}
		}
		public string RequirementsText
		{
			get
			{
				var items = new List<string>();
				// A set GameVariant names that variant. Without one, WinWithHandStrength,
				// WinXHands and ConsecutiveDays fall back to a general variant text, and other
				// types add nothing here.
				if (Definition.GameVariant != null)
				{
					items.Add(Server.VariantTypeUtil.TypeToString((Server.VariantType2)Definition.GameVariant.Value));
				}
				else if (Definition.Type == "WinWithHandStrength")
				{
					items.Add(MissionsText.Get("MissionsHighHandVariants"));
				}
				else if (Definition.Type == "WinXHands" || Definition.Type == "ConsecutiveDays")
				{
					items.Add(MissionsText.Get("MissionsAllCashVariants"));
				}
				if (Definition.RakeRequired)
				{
					items.Add(MissionsText.Get("MissionsRakeRequired"));
				}
				if (Definition.TournamentTypes != 0)
				{
					items.Add(MissionsText.Flags(Definition.TournamentTypes, new[] { 2, 4, 16 }, new[] { "MissionsSng", "MissionsMtt", "MissionsSpin" }));
				}
				if (Definition.GameTypes != 0)
				{
					items.Add(MissionsText.Flags(Definition.GameTypes, new[] { 1, 2 }, new[] { "MissionsCashGames", "MissionsTournaments" }));
				}
				if (Definition.BountyTypes != 0)
				{
					items.Add(MissionsText.Flags(Definition.BountyTypes, new[] { 1, 2, 4, 8 }, new[] { "MissionsBounty", "MissionsProgressive", "MissionsMystery", "MissionsMighty" }));
				}
				// A BuyInMax of 0 reads as no limit; for example, a minimum of 10 and a maximum of
				// 0 gives a range from 10 to the no-limit text.
				if (Definition.BuyInMin != 0 || Definition.BuyInMax != 0)
				{
					items.Add(MissionsText.Format("MissionsBuyInRange", Definition.BuyInMin, Definition.BuyInMax == 0 ? MissionsText.Get("MissionsNoLimit") : Definition.BuyInMax.ToString(CultureInfo.CurrentCulture)));
				}
				if (!string.IsNullOrEmpty(Definition.ShowdownMode))
				{
					items.Add(MissionsText.Get("MissionsShowdown" + Definition.ShowdownMode));
				}
				// Needs a currency and at least one bound. A missing minimum is formatted as 0 and
				// a missing maximum as the no-limit text.
				if (Definition.StakeCurrency != null && (Definition.StakeMin != null || Definition.StakeMax != null))
				{
					items.Add(MissionsText.Format("MissionsStakeRange", Server.Formatting.FormatNumberWithUnit(
						Definition.StakeMin ?? 0, (Server.Currency)Definition.StakeCurrency.Value, Server.FormatingMode.DisplayZero), Definition.StakeMax == null ? MissionsText.Get("MissionsNoLimit") : Server.Formatting.FormatNumberWithUnit(Definition.StakeMax.Value, (Server.Currency)Definition.StakeCurrency.Value, Server.FormatingMode.None)));
				}
				if (Definition.MinPlayers != null)
				{
					items.Add(MissionsText.Format("MissionsMinimumPlayers", Definition.MinPlayers.Value));
				}
				// MinPlayers and MinFieldSize share one text key, so both can appear in the list.
				if (Definition.MinFieldSize > 0)
				{
					items.Add(MissionsText.Format("MissionsMinimumPlayers", Definition.MinFieldSize));
				}
				if (Definition.HandStrength != null)
				{
					items.Add(MissionsText.Get("MissionsHand" + Definition.HandStrength.Value) + (Definition.OrBetter ? MissionsText.Get("MissionsOrBetter") : ""));
				}
				// Gives an empty string when no requirement applies.
				return string.Join(" | ", items);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Ends by calling Apply, so a new view model starts synchronized with the player state
		/// embedded in the definition.
		/// </summary>
		public MissionViewModel(MissionDefinition definition, long receivedAt, int number, bool sequential)
		{
			Definition = definition;
			Number = number;
			_sequential = sequential;
			Apply(definition.Player, receivedAt);
		}

		/// <summary>
		/// Compares the incoming progress with the old Player before replacing it. For
		/// ConsecutiveDays, a drop from above 0 to 0 marks the streak broken. Any nonzero progress
		/// or a null state clears the mark, and a steady 0 keeps it. It then clears staleness,
		/// stores the receive time and refreshes all bindings.
		/// </summary>
		public void Apply(MissionPlayerState player, long receivedAt)
		{
			if (Definition.Type == "ConsecutiveDays" && player?.Progress == 0 && Player?.Progress > 0)
			{
				_streakBroken = true;
			}
			else if (player?.Progress != 0)
			{
				_streakBroken = false;
			}
			Player = player;
			_synchronized = true;
			_receivedAt = receivedAt;
			Notify();
		}

		/// <summary>
		/// Only flags the view as out of date; Player stays as it is, and the next Apply clears the
		/// flag.
		/// </summary>
		public void MarkStale()
		{
			_synchronized = false;
			Notify();
		}

		/// <summary>
		/// Lets a view model be reused for another slot. When the mission id changes, the old
		/// player state and streak mark are dropped first, so Apply never compares progress across
		/// different missions.
		/// </summary>
		public void Update(MissionDefinition definition, long receivedAt, int number, bool sequential)
		{
			if (definition.Id != Definition.Id)
			{
				_streakBroken = false;
				Player = null;
			}
			Definition = definition;
			Number = number;
			_sequential = sequential;
			Apply(definition.Player, receivedAt);
		}

		/// <summary>
		/// An empty property name tells bindings that every property has changed.
		/// </summary>
		public void Notify()
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
		}

		/// <summary>
		/// Re-raises only the time-based properties and changes no state. The names are literal
		/// strings, so renaming one of these properties needs the same change here.
		/// </summary>
		public void Tick()
		{
			foreach (var property in new[] { "CountdownText", "IsUrgent", "IsRunning", "IsAwaitingState", "StatusText", "CompactStatusText", "DailyText" })
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
			}
		}
	}

	internal static class MissionsText
	{
		public static string Get(string key)
		{
			return Dic.Get(key);
		}

		/// <summary>
		/// Formats the localized pattern with the current culture; string.Format throws
		/// FormatException when the pattern references more placeholders than there are values.
		/// </summary>
		public static string Format(string key, params object[] values)
		{
			return string.Format(CultureInfo.CurrentCulture, Get(key), values);
		}

		public static string Days(int days)
		{
			// Uses the singular key only for exactly 1 day.
			return Format(days == 1 ? "MissionsOneDay" : "MissionsDays", days);
		}

		public static double Remaining(int? seconds, long receivedAt)
		{
			// Elapsed time is Stopwatch ticks divided by Stopwatch.Frequency, and null seconds
			// give 0.
			return seconds == null ? 0 : Math.Max(0, seconds.Value - (double)(Stopwatch.GetTimestamp() - receivedAt) / Stopwatch.Frequency);
		}

		public static string Flags(int flags, int[] values, string[] keys)
		{
			// Lists the texts for the set bits in the order of values. For example, flags 6 with
			// values 2, 4, 16 gives the first two keys' texts joined by a comma. keys must be at
			// least as long as values.
			return string.Join(", ", values.Select((value, index) => (flags & value) == 0 ? null : Get(keys[index])).Where(value => value != null));
		}

		public static string Countdown(double seconds)
		{
			// Picks the largest unit. For example, 90061 seconds gives 1 day and 1 hour, and 3700
			// gives 1 hour and 1 minute. 59 gives the under-a-minute text, and 0 or less gives the
			// updating text.
			return seconds <= 0 ? Get("MissionsUpdating") : seconds >= 86400 ? Format("MissionsTimeDays", (int)(seconds / 86400), (int)(seconds / 3600) % 24) : seconds >= 3600 ? Format("MissionsTimeHours", (int)(seconds / 3600), (int)(seconds / 60) % 60) : seconds >= 60 ? Format("MissionsTimeMinutes", (int)(seconds / 60)) : Get("MissionsTimeLessMinute");
		}

		public static string Reward(MissionReward reward)
		{
			if (reward == null)
			{
				return "";
			}
			switch (reward.Type)
			{
				case "Cash":
					return Format("MissionsCashReward", Server.Formatting.FormatNumberWithUnit(reward.Value, (Server.Currency)reward.Currency, Server.FormatingMode.DisplayZero));
				case "TournamentTicket":
					return Format("MissionsTicketReward", reward.Name, Server.Formatting.FormatNumberWithUnit(reward.Value, (Server.Currency)reward.Currency, Server.FormatingMode.DisplayZero));
				case "Emoji":
					// Uses the emoticon's title when the current list holds IdReward, and
					// otherwise shows the id as a number.
					return Format("MissionsEmojiReward", OBROZO.Current.Emoticons?.FirstOrDefault(emoji => emoji.Id == reward.IdReward)?.Title ?? reward.IdReward.ToString(CultureInfo.CurrentCulture));
				default:
					return Get("MissionsUnknownReward");
			}
		}

		public static string RewardImage(MissionReward reward)
		{
			// Null unless the reward is an Emoji that is found in the current emoticon list.
			return reward?.Type == "Emoji" ? OBROZO.Current.Emoticons?.FirstOrDefault(emoji => emoji.Id == reward.IdReward)?.ImageUrl : null;
		}

		/// <summary>
		/// Covers the same cases as Reward, but uses the summary keys.
		/// </summary>
		public static string RewardSummary(MissionReward reward)
		{
			if (reward == null)
			{
				return "";
			}
			switch (reward.Type)
			{
				case "Cash":
					return Format("MissionsCashSummary", Server.Formatting.FormatNumberWithUnit(reward.Value, (Server.Currency)reward.Currency, Server.FormatingMode.DisplayZero));
				case "TournamentTicket":
					return Format("MissionsTicketSummary", reward.Name, Server.Formatting.FormatNumberWithUnit(reward.Value, (Server.Currency)reward.Currency, Server.FormatingMode.DisplayZero));
				case "Emoji":
					return Format("MissionsEmojiSummary", OBROZO.Current.Emoticons?.FirstOrDefault(emoji => emoji.Id == reward.IdReward)?.Title ?? reward.IdReward.ToString(CultureInfo.CurrentCulture));
				default:
					return Get("MissionsUnknownReward");
			}
		}
	}
}
