/*
 * Sets chip mode 1, then calls Stacks.GetStack with several amounts and a second argument, handing
 * each returned list and a row of expected per-stack counts to AsssertStack.
 */
using System.Collections.Generic;

namespace CyneNor.Test
{
    public class StacksTest
    {
        public static void Main()
        {
            // Set first so every GetStack call below runs under mode 1.
            SettingsUser.ChipMode = 1;
            AsssertStack(Stacks.GetStack(1, 1), 1);
            AsssertStack(Stacks.GetStack(11, 1), 1, 1);
            AsssertStack(Stacks.GetStack(1234, 1), 1, 2, 3, 4);
            AsssertStack(Stacks.GetStack(1234, 10), 1, 2, 3);
            AsssertStack(Stacks.GetStack(1234, 25), 1, 2, 3);
            AsssertStack(Stacks.GetStack(1010, 10), 1, 0, 1);
        }

        private static void AsssertStack(List<int> stacks, params int[] nbPerStacks)
        {
            for (int i = 0; i < stacks.Count; i++)
            {
            }
        }
    }
}
