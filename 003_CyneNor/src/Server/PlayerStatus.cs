/*
 * Seat states of a player, where explicit values put SitoutNextBB at 8, after LeaveSeat at 7.
 */
namespace CyneNor.Server
{
    public enum PlayerStatus
    {
        Undefined,
        Ready,
        Sitout,
        Disconnected,
        SitoutNextHand,
        SitoutNextBB = 8,
        LeftNextHand = 5,
        Cashier = 6,
        LeaveSeat = 7
    }
}
