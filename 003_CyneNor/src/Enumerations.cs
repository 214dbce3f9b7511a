/*
 * Numbered choices for the client's card look: seven card-back designs and nine card-face themes,
 * each counted from 1.
 */
namespace CyneNor
{
    /// <summary>
    /// Specifies the card backs design.
    /// </summary>
    public enum CardBack
    {
        /// <summary>
        /// No member is 0, so a default or unset CardBack matches no design.
        /// </summary>
        card_back_1 = 1,
        card_back_2 = 2,
        card_back_3 = 3,
        card_back_4 = 4,
        card_back_5 = 5,
        card_back_6 = 6,
        card_back_7 = 7
    }

    /// <summary>
    /// Specifies the cards design.
    /// </summary>
    public enum CardsTheme
    {
        ClassicBold = 1,
        BigCard = 2,
        FourColor = 3,
        FourColorLight = 4,
        Modern = 5,
        Classic = 6,
        Slick = 7,
        OldSchool = 8,
        BlackRed = 9
    }
}
