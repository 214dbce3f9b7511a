/*
 * Per-player HUD statistics: the inherited HudStatistic values plus a player id.
 */
namespace CyneNor.Models
{
    public class PlayerHudStatistic:HudStatistic
    {
        public int PlayerId { get; set; }
    }
}
