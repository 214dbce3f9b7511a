/*
 * Numbers the places a feature banner can appear, explicitly from 1 to 12, which leaves 0 unnamed.
 */
namespace CyneNor.Models
{
    public enum FeatureBannerLocation
    {
        RingLobbyInfo = 1,
        RingTableInfo = 2,
        TournamentMainLobbyInfo = 3,
        TournamentInfo = 4,
        TournamentTableInfo = 5,
        SpecificSpellInfo = 6,
        RAFBonusInfo = 7,
        RakebackInfo = 8,
        FirstDepositBonusInfo = 9,
        /// <summary>
        /// Besides info panels, this covers a popup and an error slot.
        /// </summary>
        NewFeatureDescriptionPopup = 10,
        ErrorInfo = 11,
        TrueRakebackInfo = 12
    }
}
