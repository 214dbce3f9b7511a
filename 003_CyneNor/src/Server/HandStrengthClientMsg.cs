/*
 * Carries a hand-strength query and its answer. The request holds card strings, variant, a hi-lo
 * flag and the player count under a fixed message type. The response returns the hand type, its
 * cards and an integer win chance.
 */
using System;

namespace CyneNor.Server
{
    [Serializable]
    public class HandStrengthRequest
    {
        public ClientMsgType Type { get { return ClientMsgType.HandStrength; } }
        public string PlayerCards { get; set; }
        public string PublicCards { get; set; }

        [Obsolete("use the Variant2")]
        public VariantType Variant { get; set; }
        public VariantType2 Variant2 { get; set; }
        public bool HiLo { get; set; }
        public int NbPlayers { get; set; }
    }

    public class HandStrengthResponse
    {
        public HandType Type;
        public string Cards;
        public int ChanceToWin;
    }
}
