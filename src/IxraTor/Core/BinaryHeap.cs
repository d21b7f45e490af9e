/*
 * Array-backed min-heap over IComparable items, kept in a List. The children of index i sit at
 * 2i+1 and 2i+2, and its parent at (i-1)/2. Add sifts the new item up, and GetFather takes the
 * root, moves the last item to the root and sifts it down. ModifyMember re-sorts one item after
 * its comparison key has changed outside the heap. It finds that item by a linear IndexOf, so
 * finding it relies on Equals.
 */
using System;
using System.Collections.Generic;

namespace IxraTor.Core
{
    /// <summary>
    /// 二叉小根堆：堆顶（父节点）为最小的成员
    /// </summary>
    public class BinaryHeap<T> where T : IComparable<T>
    {
        private readonly List<T> _items = new List<T>();

        public int Count()
        {
            return _items.Count;
        }

        public void Add(T item)
        {
            _items.Add(item);
            SiftUp(_items.Count - 1);
        }

        /// <summary>
        /// 取出堆顶（最小）的成员
        /// </summary>
        public T GetFather()
        {
            // Requires a non-empty heap; reading _items[0] from an empty list throws.
            T top = _items[0];
            int last = _items.Count - 1;
            _items[0] = _items[last];
            _items.RemoveAt(last);
            if (_items.Count > 0)
            {
                SiftDown(0);
            }
            return top;
        }

        /// <summary>
        /// 成员的值变化后重新调整它在堆中的位置
        /// </summary>
        public void ModifyMember(T item)
        {
            // An item not in the heap is ignored.
            int index = _items.IndexOf(item);
            if (index < 0)
            {
                return;
            }
            SiftUp(index);
            // SiftUp may have moved the item, so its index is looked up again before sifting down.
            SiftDown(_items.IndexOf(item));
        }

        private void SiftUp(int index)
        {
            while (index > 0)
            {
                // For example, index 4 has parent (4-1)/2 = 1.
                int parent = (index - 1) / 2;
                // Equal items are not swapped, so the sift stops at the first parent that is not
                // larger.
                if (_items[index].CompareTo(_items[parent]) >= 0)
                {
                    break;
                }
                Swap(index, parent);
                index = parent;
            }
        }

        private void SiftDown(int index)
        {
            while (true)
            {
                int smallest = index;
                // For example, index 1 has children 3 and 4.
                int left = index * 2 + 1;
                int right = left + 1;
                if (left < _items.Count && _items[left].CompareTo(_items[smallest]) < 0)
                {
                    smallest = left;
                }
                if (right < _items.Count && _items[right].CompareTo(_items[smallest]) < 0)
                {
                    smallest = right;
                }
                if (smallest == index)
                {
                    return;
                }
                Swap(index, smallest);
                index = smallest;
            }
        }

        private void Swap(int a, int b)
        {
            T temp = _items[a];
            _items[a] = _items[b];
            _items[b] = temp;
        }
    }
}
