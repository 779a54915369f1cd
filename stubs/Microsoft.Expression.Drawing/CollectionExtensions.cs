// Stand-in for the Blend SDK's Microsoft.Expression.Drawing: the AddRange extension that
// Common/AnchorViewModel.cs calls on its ObservableCollections.
using System.Collections.Generic;

namespace Microsoft.Expression.Drawing.Core
{
    public static class CollectionExtensions
    {
        /// <summary>Adds each item in order.</summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
