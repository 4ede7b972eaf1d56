using System;

namespace CodeDefence.Pathfinding
{
    /// <summary>
    /// This interface essentially acts as a type that allows the use of HeapItem to be of value to type T only
    /// </summary>
    public interface IHeapItem<T> : IComparable<T>
    {
        /// <summary>
        /// Holds the item's position, while CompareTo from IComparable&lt;T&gt; decides ordering.
        /// </summary>
        int HeapIndex
        {
            get;
            set;
        }
    }
}
