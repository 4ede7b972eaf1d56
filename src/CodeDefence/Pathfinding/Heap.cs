/*
 * Array-backed priority queue in which each item stores its own array slot in HeapIndex, so
 * Contains and UpdateItem find it without searching. Add places an item at the end and sifts it
 * up. RemoveFirst moves the last item to the root and sifts it down. Swap keeps the array and the
 * HeapIndex values in step. Capacity is fixed at construction, and adding past it throws.
 */
namespace CodeDefence.Pathfinding
{
    // Binary min-heap: RemoveFirst gives the item that CompareTo puts first.
    public class Heap<T> where T : IHeapItem<T>
    {
        private readonly T[] items;

        public Heap(int maxHeapSize)
        {
            items = new T[maxHeapSize];
        }

        public int Count { get; private set; }

        public void Add(T item)
        {
            // The index is set before SortUp, which reads it to find the item's parent.
            item.HeapIndex = Count;
            items[Count] = item;
            Count++;
            SortUp(item);
        }

        public T RemoveFirst()
        {
            T firstItem = items[0];
            // Moving the last item into the root keeps the array contiguous; SortDown then
            // restores the order.
            Count--;
            items[0] = items[Count];
            items[0].HeapIndex = 0;
            SortDown(items[0]);
            return firstItem;
        }

        // After the item's cost fell.
        public void UpdateItem(T item)
        {
            SortUp(item);
        }

        public bool Contains(T item)
        {
            int index = item.HeapIndex;
            // A removed item keeps its old HeapIndex, so both checks are needed: that slot may now
            // lie past Count or hold another item.
            return index >= 0 && index < Count && Equals(items[index], item);
        }

        private void SortDown(T item)
        {
            while (true)
            {
                int left = item.HeapIndex * 2 + 1;
                int right = left + 1;
                if (left >= Count)
                {
                    return;
                }

                // Picks the smaller child, the left one on a tie; the children of index 2 are 5
                // and 6.
                int swapIndex = right < Count && items[right].CompareTo(items[left]) < 0 ? right : left;
                if (items[swapIndex].CompareTo(item) >= 0)
                {
                    return;
                }

                Swap(item, items[swapIndex]);
            }
        }

        private void SortUp(T item)
        {
            while (item.HeapIndex > 0)
            {
                // The parent of index i is (i - 1) / 2, so indices 3 and 4 share parent 1.
                T parentItem = items[(item.HeapIndex - 1) / 2];
                if (item.CompareTo(parentItem) >= 0)
                {
                    return;
                }

                Swap(item, parentItem);
            }
        }

        private void Swap(T a, T b)
        {
            items[a.HeapIndex] = b;
            items[b.HeapIndex] = a;
            int aIndex = a.HeapIndex;
            a.HeapIndex = b.HeapIndex;
            b.HeapIndex = aIndex;
        }
    }
}
