/*
 * Screen layout of a game view, with Unknown as the zero default.
 */
namespace CyneNor.Server
{
    public enum GameLayoutTypes
    {
        Unknown,
        Desktop,
        Landscape,
        Portrait
    }
}
