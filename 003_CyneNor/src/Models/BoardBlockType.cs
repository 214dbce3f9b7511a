/*
 * Lists the states a board cell can show, with Hidden as the default value 0.
 */
namespace CyneNor.Models
{
    public enum BoardBlockType
    {
        Hidden,
        OneBlockShip,
        TwoBlocksShip,
        ThreeBlocksShip,
        Watter,
        Rock
    }
}
