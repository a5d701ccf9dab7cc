/*
 * Generic tree node contract: a parent property plus enumerable children.
 */
using System.Collections.Generic;

namespace AppMarket.Helpers
{
    public interface ILinqTree<T>
    {
        T Parent { get; }
        IEnumerable<T> Children();
    }
}
