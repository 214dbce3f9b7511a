/*
 * Wraps a Gift as a bindable model for a bonus progress display. It derives the claimed, ready and
 * locked amounts, whether the bonus can be claimed, and the expiry details from the gift, the
 * available points and local settings. All properties are computed on every read from
 * _pointsAvailable and _now, and those two values are captured only by Refresh. Call Refresh after
 * the points, the setting or the time changes. Properties read straight from Gift, such as Name,
 * AmountTotal and Claimed, are not among the names Refresh announces.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using CyneNor.Server;

namespace CyneNor.Models
{
    public class DepositBonus : INotifyPropertyChanged
    {
        long _pointsAvailable;
        DateTime _now;

        public DepositBonus(Gift gift, long pointsAvailable)
        {
            Gift = gift;
            Refresh(pointsAvailable);
        }

        public Gift Gift { get; }

        public int Id { get { return Gift.Id; } }
        public string Name { get { return string.IsNullOrWhiteSpace(Gift.Name) ? Gift.Type.ToString() : Gift.Name; } }
        public long AmountTotal { get { return Gift.AmountTotal; } }
        public long PointsRequired { get { return Gift.PointsRequired; } }
        public long Claimed { get { return Math.Max(0, Gift.AmountTotal - Gift.AmountRemaining); } }

        public bool UseTrb { get { return SettingsLocal.Current.FirstDepositBonusUnlockWithTrb; } }
        public Visibility PointsVisibility { get { return UseTrb ? Visibility.Collapsed : Visibility.Visible; } }

        public long ReadyToClaim
        {
            get
            {
                // A set AmountUnlocked always wins. Otherwise, when TRB is off and the points
                // suffice, a zero-point requirement unlocks the whole remaining amount. A nonzero
                // requirement unlocks PointsToMoney(PointsRequired) when an exchange rate is set,
                // and 0 when it is not. The result is clamped to between 0 and AmountRemaining.
                // For example, with 500 remaining and PointsToMoney(200) = 300, ready is 300 and
                // locked is 200.
                long locked = Gift.AmountUnlocked ?? (!UseTrb && _pointsAvailable >= PointsRequired
                    ? (PointsRequired == 0 ? Gift.AmountRemaining : (SettingsLocal.Current.SettingPointExchangeRatePoints > 0 ? Util.PointsToMoney(PointsRequired) : 0))
                    : 0);
                return Math.Max(0, Math.Min(Gift.AmountRemaining, locked));
            }
        }

        public long StillLocked { get { return Math.Max(0, Gift.AmountRemaining - ReadyToClaim); } }
        /// <summary>
        /// Expiry is checked against the _now captured by Refresh, not the current clock.
        /// </summary>
        public bool CanClaim { get { return ReadyToClaim > 0 && (!HasExpiration || ExpirationUtc > _now) && (UseTrb || _pointsAvailable >= PointsRequired); } }
        /// <summary>
        /// MinValue and MaxValue both mean that the gift has no expiration.
        /// </summary>
        public bool HasExpiration { get { return Gift.Expiration != DateTime.MinValue && Gift.Expiration != DateTime.MaxValue; } }
        /// <summary>
        /// An Unspecified kind is taken as UTC as-is; a Local kind is converted.
        /// </summary>
        DateTime ExpirationUtc { get { return Gift.Expiration.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(Gift.Expiration, DateTimeKind.Utc) : Gift.Expiration.ToUniversalTime(); } }
        public Visibility ExpirationVisibility { get { return HasExpiration ? Visibility.Visible : Visibility.Collapsed; } }
        /// <summary>
        /// Partial days round up, so 2.1 days left shows as 3; past expiry shows 0.
        /// </summary>
        public int DaysLeft { get { return HasExpiration ? Math.Max(0, (int)Math.Ceiling((ExpirationUtc - _now).TotalDays)) : 0; } }
        /// <summary>
        /// The warning also holds after expiry, because DaysLeft is then 0.
        /// </summary>
        public bool ExpirationWarning { get { return HasExpiration && DaysLeft <= 3; } }
        /// <summary>
        /// The localized format receives the day count as argument 0 and the local expiry time as
        /// argument 1.
        /// </summary>
        public string ExpirationText { get { return HasExpiration ? string.Format(Dic.Get("BonusDaysLeft", null), DaysLeft, ExpirationUtc.ToLocalTime().ToString("g")) : string.Empty; } }
        /// <summary>
        /// Star widths split a bar in proportion: for example, 100 claimed, 300 ready and 200
        /// locked give a 1:3:2 split.
        /// </summary>
        public GridLength ClaimedWidth { get { return new GridLength(Claimed, GridUnitType.Star); } }
        public GridLength ReadyWidth { get { return new GridLength(ReadyToClaim, GridUnitType.Star); } }
        public GridLength LockedWidth { get { return new GridLength(StillLocked, GridUnitType.Star); } }

        public void Refresh(long pointsAvailable)
        {
            _pointsAvailable = pointsAvailable;
            _now = DateTime.UtcNow;
            foreach (string name in new[] {
                "UseTrb", "PointsVisibility", "ReadyToClaim", "StillLocked", "CanClaim", "DaysLeft", "ExpirationWarning",
                "ExpirationText", "ClaimedWidth", "ReadyWidth", "LockedWidth"
            }) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
