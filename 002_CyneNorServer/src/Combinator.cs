/*
 * Lazily yields every k-element combination of a sequence in source order; e.g. {a,b,c} with k = 2
 * gives ab, ac, bc, and k = 0 gives one empty combination.
 */
using System.Collections.Generic;
using System.Linq;

namespace CyneNorServer
{
    internal static class Combinator
    {
        public static IEnumerable<IEnumerable<T>> Combinations<T>(
            this IEnumerable<T> elements, int k)
        {
            if (k == 0)
            {
                return new[] { new T[0] };
            }
            return elements.SelectMany((e, i) =>
                elements.Skip(i + 1).Combinations(k - 1).Select(c => new[] { e }.Concat(c)));
        }
    }
}
