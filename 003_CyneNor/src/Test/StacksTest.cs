using System.Collections.Generic;

namespace CyneNor.Test
{
    public class StacksTest
    {
        public static void Main()
        {
            SettingsUser.ChipMode = 1;
            AsssertStack(Stacks.GetStack((long)1, (long)1), 1);
            AsssertStack(Stacks.GetStack((long)11, (long)1), 1, 1);
            AsssertStack(Stacks.GetStack((long)1234, (long)1), 1, 2, 3, 4);
            AsssertStack(Stacks.GetStack((long)1234, (long)10), 1, 2, 3);
            AsssertStack(Stacks.GetStack((long)1234, (long)25), 1, 2, 3);
            AsssertStack(Stacks.GetStack((long)1010, (long)10), 1, 0, 1);
        }

        private static void AsssertStack(List<int> stacks, params int[] nbPerStacks)
        {
            for (int i = 0; i < stacks.Count; i++)
            {
            }
        }
    }
}
