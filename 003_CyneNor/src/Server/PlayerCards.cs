/*
 * Each value is a distinct bit for one card position, from the first to the fifth.
 */
namespace CyneNor.Server
{
    public enum PlayerCards
    {
        First = 0x1,
        Second = 0x2,
        Third = 0x4,
        Fourth = 0x8,
        Fifth = 0x10
    }
}
