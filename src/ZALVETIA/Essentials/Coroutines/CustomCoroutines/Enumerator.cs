/*
 * Flattens nested coroutine enumerators into one sequence, depth first, using an explicit stack
 * instead of recursion.
 */
using System.Collections;
using System.Collections.Generic;

namespace ZALVETIA.Essentials.Coroutines.CustomCoroutines
{
    public static class Enumerator
    {
        public static readonly IEnumerable Enumerable_DoNothing = new object[0];
        public static readonly IEnumerator Enumerator_DoNothing = Enumerable_DoNothing.GetEnumerator();

        /// <summary>
        /// Lazy: nothing runs until the result's first MoveNext. Any yielded IEnumerator, or
        /// IEnumerable through GetEnumerator, runs in place of its parent until exhausted, and
        /// other values, null included, are passed out. Example: outer yields 1, then an inner
        /// yielding 2 and 3, then 4, giving 1, 2, 3, 4.
        /// </summary>
        public static IEnumerator Recursive(IEnumerator enumerator)
        {
            Stack<IEnumerator> _RecursiveStack = new Stack<IEnumerator>();
            while (true)
            {
                if (enumerator.MoveNext())
                {
                    var current = enumerator.Current;
                    // Compared by reference, so only these two shared instances are skipped.
                    if (current == Enumerable_DoNothing || current == Enumerator_DoNothing)
                    {
                        continue; //Do nothing, dont error, saves time
                    }
                    var currentEnumerable = current as IEnumerable;
                    if (currentEnumerable != null)
                        current = currentEnumerable.GetEnumerator();
                    var currentEnumerator = current as IEnumerator;
                    if (currentEnumerator != null)
                    {
                        _RecursiveStack.Push(enumerator);
                        enumerator = currentEnumerator;
                    }
                    else
                    {
                        yield return current;
                    }
                }
                else
                {
                    //include logic to use the same enumerator multiple times. Therefore at the end of every enumeration
                    //reset current enumerator
                    if (enumerator is ReuseableEnumerable)
                        enumerator.Reset();
                    if (_RecursiveStack.Count <= 0)
                        yield break;
                    // The parent resumes right after the value that started the child; an empty
                    // stack above meant the outermost enumerator had finished.
                    enumerator = _RecursiveStack.Pop();
                }
            }
        }
    }
}
