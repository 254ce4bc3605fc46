// Stands in for the maker's Telnoren.Collections compare helper: reconciles a stored list with an
// incoming one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telnoren.Collections
{
    public class CompareResult<T>
    {
        public CompareResult()
        {
            Added = new List<T>();
            Deleted = new List<T>();
        }

        /// <summary>
        /// Incoming items that match no stored item.
        /// </summary>
        public List<T> Added { get; private set; }

        /// <summary>
        /// Stored items that no incoming item matches.
        /// </summary>
        public List<T> Deleted { get; private set; }
    }

    public static class CompareExtensions
    {
        /// <summary>
        /// Pairs each incoming item with the first stored item that match(stored, incoming)
        /// accepts and calls onMatch(stored, incoming) for the pair. Both sides are read into lists
        /// first, so the callbacks may use the source of either (e.g. the same data context). A
        /// null side counts as empty.
        /// </summary>
        public static CompareResult<T> Compare<T>(this IEnumerable<T> stored, IEnumerable<T> incoming, Func<T, T, bool> match, Action<T, T> onMatch = null)
        {
            if (match == null)
            {
                throw new ArgumentNullException("match");
            }
            var storedItems = stored == null ? new List<T>() : stored.ToList();
            var incomingItems = incoming == null ? new List<T>() : incoming.ToList();
            var matched = new bool[storedItems.Count];
            var result = new CompareResult<T>();

            foreach (var item in incomingItems)
            {
                var index = storedItems.FindIndex(i => match(i, item));
                if (index < 0)
                {
                    result.Added.Add(item);
                    continue;
                }
                matched[index] = true;
                if (onMatch != null)
                {
                    onMatch(storedItems[index], item);
                }
            }

            for (var i = 0; i < storedItems.Count; i++)
            {
                if (!matched[i])
                {
                    result.Deleted.Add(storedItems[i]);
                }
            }
            return result;
        }
    }
}
