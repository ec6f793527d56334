/*
 * A pooled list that is its own enumerator. Callers take an instance from a shared static stack,
 * Add values and yield it, and Reset empties it and returns it to that pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZALVETIA.Essentials.Coroutines.CustomCoroutines
{
    /// <summary>
    /// An object that encapsulate an iterable collection of objects and allows to reset and iterate
    /// the collection once.
    /// </summary>
    public class ReuseableEnumerable : IEnumerable, IEnumerator
    {
        private static readonly Stack<ReuseableEnumerable> _Cache = new Stack<ReuseableEnumerable>();

        public static ReuseableEnumerable GetInstance()
        {
            if (_Cache.Count > 0)
                return _Cache.Pop();
            return new ReuseableEnumerable();
        }

        private List<object> _list = new List<object>(10);
        private int _index = -1;

        public ReuseableEnumerable()
        {
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public void Add(object obj)
        {
            // Adding is allowed only before the first MoveNext; index -1 marks "not started".
            if (_index != -1)
                throw new InvalidOperationException("Already started to enumerate.");
            _list.Add(obj);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this;
        }

        object IEnumerator.Current
        {
            get
            {
                // There is no current value before the first MoveNext or after the end.
                if (_index < 0 || _index >= _list.Count)
                    throw new InvalidOperationException();
                return _list[_index];
            }
        }
        bool IEnumerator.MoveNext()
        {
            ++_index;
            if (_index < _list.Count)
                return true;
            return false;
        }
        /// <summary>
        /// Enumerator.Recursive calls this when the sequence ends, which puts the instance back in
        /// the pool, so the caller should not keep using it.
        /// </summary>
        public void Reset()
        {
            _list.Clear();
            _index = -1;
            _Cache.Push(this);
        }
    }
}
