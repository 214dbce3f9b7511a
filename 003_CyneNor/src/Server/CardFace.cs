namespace CyneNor.Server
{
    /// <summary>Card ranks as Card.Number holds them.</summary>
    public enum CardFace
    {
        Two = 2,
    }
}
