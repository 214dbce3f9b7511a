/*
 * Pairs a level number and StartWith value with its variant and limit type.
 */
namespace CyneNorServer
{
    public class Level
    {
        public int LevelNumber { get; set; }
        public int StartWith { get; set; }
        public VariantType2 Variant { get; set; }
        public LimitType LimitType { get; set; }
    }
}
