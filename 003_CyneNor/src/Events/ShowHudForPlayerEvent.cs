/*
 * Declares Prism pub/sub events for showing a player's HUD or note, for picking a bounty player by
 * id, and for flagging whether a casino game is running. Publishers and subscribers exchange these
 * events through Prism's event aggregator. The payload classes only carry the player id, name and
 * avatar that subscribers need.
 */
using Prism.Events;

namespace CyneNor.Events
{
    public class ShowHudForPlayerPayload
    {
        public int PlayerId { get; set; }
        public CachedImage AvatarImage { get; set; }

        public ShowHudForPlayerPayload(int playerId, CachedImage avatarImage)
        {
            PlayerId = playerId;
            AvatarImage = avatarImage;
        }
    }

    public class ShowHudForPlayerEvent : PubSubEvent<ShowHudForPlayerPayload>
    {
    }

    public class BountyPlayerSelectedEvent : PubSubEvent<int>
    { }

    public class IsCasinoGameRunningEvent : PubSubEvent<bool> { }
}


namespace CyneNor.Events
{
    public class ShowPlayerNotePayload
    {
        public int PlayerId { get; set; }
        public string PlayerName { get; set; }
        public CachedImage AvatarImage { get; set; }

        public ShowPlayerNotePayload(int playerId, 
            string playerName, CachedImage avatarImage)
        {
            PlayerId = playerId;
            PlayerName = playerName;
            AvatarImage = avatarImage;
        }
    }

    public class ShowPlayerNoteEvent : PubSubEvent<ShowPlayerNotePayload>
    {
    }
}
