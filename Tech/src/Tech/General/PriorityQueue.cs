/*
 * Min-priority queue stored as a binary heap in a list: index 0 holds the entry with the smallest
 * priority under the comparer, and the children of index i sit at 2i + 1 and 2i + 2. Enqueue
 * appends the entry and sifts it up. Any deletion moves the last entry into the freed slot and
 * sifts it down and then up. Contains and Remove match values by reference, and entries with equal
 * priorities come out in no guaranteed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tech.General
{
    public class PriorityQueue<TPriority, TValue> : ICloneable where TValue : class
    {
        private List<KeyValuePair<TPriority, TValue>> _baseHeap;
        private IComparer<TPriority> _comparer;

        public bool IsEmpty => _baseHeap.Count == 0;

        public PriorityQueue()
            : this(Comparer<TPriority>.Default) { }

        public PriorityQueue(IComparer<TPriority> comparer)
        {
            if (comparer == null)
                throw new ArgumentNullException();

            _baseHeap = new List<KeyValuePair<TPriority, TValue>>();
            _comparer = comparer;
        }

        public object Clone()
        {
            // The clone reuses the comparer and refills itself entry by entry; it holds the same
            // value objects, not copies.
            var clone = new PriorityQueue<TPriority, TValue>(_comparer);
            for (var i = 0; i < _baseHeap.Count; i++)
            {
                clone.Enqueue(_baseHeap[i].Key, _baseHeap[i].Value);
            }
            return clone;
        }

        public void Enqueue(TPriority priority, TValue value)
        {
            Insert(priority, value);
        }

        public TValue DequeueValue()
        {
            return Dequeue().Value;
        }

        public KeyValuePair<TPriority, TValue> Dequeue()
        {
            if (!IsEmpty)
            {
                // The root is read before DeleteRoot overwrites index 0.
                var pair = _baseHeap[0];
                DeleteRoot();
                return pair;
            }
            throw new InvalidOperationException("Priority Queue is empty");
        }

        public TValue PeekValue()
        {
            return Peek().Value;
        }

        public KeyValuePair<TPriority, TValue> Peek()
        {
            if (!IsEmpty)
                return _baseHeap[0];
            throw new InvalidOperationException("Priority Queue is empty");
        }

        public bool Contains(TValue value)
        {
            for (var i = 0; i < _baseHeap.Count; i++)
            {
                // On a type parameter constrained to class, == compares references, so an equal
                // but distinct object is not found.
                if (_baseHeap[i].Value == value)
                    return true;
            }
            return false;
        }

        public void Remove(TValue value)
        {
            for (var i = 0; i < _baseHeap.Count; i++)
            {
                // The entries moved by a deletion are unchecked, so the search starts over.
                if (_baseHeap[i].Value == value)
                {
                    DeleteItem(i);
                    // Setting i to -1 lets the loop increment restart at 0, so every entry holding
                    // the value is removed.
                    i = -1;
                }
            }
        }

        private void Insert(TPriority priority, TValue value)
        {
            var val = new KeyValuePair<TPriority, TValue>(priority, value);
            _baseHeap.Add(val);
            HeapifyFromEndToBeginning(_baseHeap.Count - 1);
        }

        private void DeleteItem(int index)
        {
            if (_baseHeap.Count > 1)
            {
                // The last entry fills the hole. It may be larger than its new children or smaller
                // than its new parent, so both sifts run and at most one moves it. If index was
                // the last slot, it now equals Count and both sifts return at once.
                _baseHeap[index] = _baseHeap[_baseHeap.Count - 1];
                _baseHeap.RemoveAt(_baseHeap.Count - 1);
                HeapifyFromBeginningToEnd(index);
                HeapifyFromEndToBeginning(index);
            }
            else
            {
                // A one-entry heap is simply cleared.
                _baseHeap.Clear();
            }
        }

        private void DeleteRoot()
        {
            DeleteItem(0);
        }

        private void ExchangeElements(int posA, int posB)
        {
            var temp = _baseHeap[posA];
            _baseHeap[posA] = _baseHeap[posB];
            _baseHeap[posB] = temp;
        }

        private int HeapifyFromEndToBeginning(int pos)
        {
            // Returns the entry's final position, or -1 when pos is out of range.
            if (pos >= _baseHeap.Count) return -1;
            while (pos > 0)
            {
                // The parent index rounds down: positions 5 and 6 both have parent 2.
                int parentPos = (pos - 1) / 2;
                // Only a strictly larger parent is swapped, so equal priorities stop the climb.
                if (_comparer.Compare(_baseHeap[parentPos].Key, _baseHeap[pos].Key) > 0)
                {
                    ExchangeElements(parentPos, pos);
                    pos = parentPos;
                }
                else break;
            }
            return pos;
        }

        private void HeapifyFromBeginningToEnd(int pos)
        {
            if (pos >= _baseHeap.Count) return;
            while (true)
            {
                // on each iteration exchange element with its smallest child
                int smallest = pos;
                int leftChild = 2 * pos + 1;
                int rightChild = 2 * pos + 2;
                // The smaller child wins: with children 4 and 2 under a 7, the 7 swaps with the 2,
                // so neither child is smaller than its new parent.
                if (leftChild < _baseHeap.Count &&
                    _comparer.Compare(_baseHeap[smallest].Key, _baseHeap[leftChild].Key) > 0)
                    smallest = leftChild;
                if (rightChild < _baseHeap.Count &&
                    _comparer.Compare(_baseHeap[smallest].Key, _baseHeap[rightChild].Key) > 0)
                    smallest = rightChild;
                if (smallest != pos)
                {
                    ExchangeElements(smallest, pos);
                    pos = smallest;
                }
                else break;
            }
        }
    }
}
