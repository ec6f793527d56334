using System;
using System.Collections.Generic;
using System.Linq;

namespace ZALVETIA.Essentials.Dependency
{
    /// <summary>
    /// Added items are held back until the next Dequeue and then merged in sorted order. The handle
    /// returned by Add is the node itself, which goes back into a reuse pool.
    /// </summary>
    public class SimplePriorityQueue<T> where T : IComparable<T>
    {
        private readonly LinkedList<T> _list = new LinkedList<T>();
        private readonly List<LinkedListNode<T>> _nodeCache = new List<LinkedListNode<T>>(512);
        private readonly LinkedList<T> _delayedAdded = new LinkedList<T>();
        private readonly List<LinkedListNode<T>> _sortList = new List<LinkedListNode<T>>();

        public object Add(T item)
        {
            LinkedListNode<T> node;
            if (_nodeCache.Count > 0)
            {
                var index = _nodeCache.Count - 1;
                node = _nodeCache[index];
                _nodeCache.RemoveAt(index);
                node.Value = item;
            }
            else
                node = new LinkedListNode<T>(item);
            _delayedAdded.AddLast(node);
            return node;
        }

        /// <summary>
        /// The handle must still be in one of the lists; a node that was already dequeued or
        /// removed has a null List and this throws.
        /// </summary>
        public void Remove(object handle)
        {
            var node = (LinkedListNode<T>)handle;
            node.List.Remove(node);
            _nodeCache.Add(node);
        }

        public bool IsEmpty { get { return _list.Count == 0 && _delayedAdded.Count == 0; } }

        public T Dequeue()
        {
            MergeAdded();
            if (_list.Count == 0)
                throw new InvalidOperationException();
            var first = _list.First;
            var value = first.Value;
            _list.RemoveFirst();
            // The value is cleared so the pooled node keeps no reference to the dequeued item,
            // such as a delegate target.
            first.Value = default(T);
            _nodeCache.Add(first);
            return value;
        }

        private void MergeAdded()
        {
            if (_delayedAdded.Count == 0)
                return;
            while (_delayedAdded.Count > 0)
            {
                _sortList.Add(_delayedAdded.Last);
                _delayedAdded.RemoveLast();
            }
            // The new items are sorted in descending order so that one backward pass from the tail
            // can insert them all. Each insert goes after the list's items that compare equal. New
            // ties are taken newest first and the sort is stable, so each goes in before the tie
            // inserted just before it, and all ties keep FIFO order.
            var sortedNodes = _sortList.OrderByDescending(n => n.Value).ToList();
            var position = _list.Last;
            for (int i = 0; i < sortedNodes.Count; i++)
            {
                var node = sortedNodes[i];
                for (; position != null && position.Value.CompareTo(node.Value) > 0; position = position.Previous)
                {
                }

                if (position == null)
                {
                    _list.AddFirst(node);
                }
                else
                {
                    _list.AddAfter(position, node);
                }
            }
            _sortList.Clear();
        }
    }
}
