namespace CyneNor.Server
{
    public enum CardSuit
    {
        Heart,
        Diamond,
        Club,
        Spade
    }
}
