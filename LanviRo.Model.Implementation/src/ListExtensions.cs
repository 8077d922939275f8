using System.Collections.Generic;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// Small helpers on lists.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Exchanges the items at the two positions.
        /// </summary>
        public static void SwapElements<T>(this IList<T> list, int first, int second)
        {
            T item = list[first];
            list[first] = list[second];
            list[second] = item;
        }
    }
}
