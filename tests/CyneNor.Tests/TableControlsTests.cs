using Xunit;

namespace CyneNor.Tests
{
    public class TableControlsTests
    {
        [Fact]
        public void ChipStacksCountEachDenominationFromTheLargestInUnitsOfTheBlind()
        {
            Assert.Equal(new[] { 1 }, Stacks.GetStack(1, 1));
            Assert.Equal(new[] { 1, 1 }, Stacks.GetStack(11, 1));
            Assert.Equal(new[] { 1, 2, 3, 4 }, Stacks.GetStack(1234, 1));
            Assert.Equal(new[] { 1, 2, 3 }, Stacks.GetStack(1234, 10));
            Assert.Equal(new[] { 1, 2, 3 }, Stacks.GetStack(1234, 25));
            Assert.Equal(new[] { 1, 0, 1 }, Stacks.GetStack(1010, 10));
            Assert.Empty(Stacks.GetStack(0, 10));
        }
    }
}
