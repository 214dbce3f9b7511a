/*
 * Yields every k-element subset of a sequence in original order by pairing each element with
 * combinations of the later ones; k of zero yields one empty set.
 */
using System.Collections.Generic;
using System.Linq;

namespace CyneNor.Server
{
    internal static class Combinator
    {
        public static IEnumerable<IEnumerable<T>> Combinations<T>(this IEnumerable<T> elements, int k)
        {
            if (k == 0)
                return new[] { new T[0] };
            return elements.SelectMany((e, i) =>
                elements.Skip(i + 1).Combinations(k - 1).Select(c => new[] { e }.Concat(c)));
        }
    }
}
