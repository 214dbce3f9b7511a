/*
 * Carries a hand-strength query (card strings, variant, hi-lo flag, player count) and its reply;
 * the request Type is fixed to HandStrength.
 */
using System;

namespace CyneNorServer
{
  [Serializable]
  public class HandStrengthRequest
  {
    public ClientMsgType Type { get { return ClientMsgType.HandStrength; } }
    public string PlayerCards { get; set; }
    public string PublicCards { get; set; }
    public VariantType Variant { get; set; }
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
