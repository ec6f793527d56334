/*
 * Serializable rule that tests one integer against inspector-set bounds in the way the selector
 * mode chooses.
 */
using System;
using UnityEngine;

partial class IntBindingVisibility
{
    [Serializable]
    public class IntSelector
    {
        [SerializeField]
        private SelectorEnum selector;
        [SerializeField]
        private int value1;
        [SerializeField]
        private int value2;

        public enum SelectorEnum
        {
            Exact,
            GreaterEquals,
            SmallerEquals,
            Range,
        }

        /// <summary>
        /// Every bound is inclusive: Range with value1 3 and value2 5 matches 3, 4 and 5, and
        /// matches nothing if value1 exceeds value2. Only Range reads value2.
        /// </summary>
        public bool Match(int value)
        {
            switch (selector)
            {
                case SelectorEnum.Exact:
                    return value1 == value;
                case SelectorEnum.GreaterEquals:
                    return value >= value1;
                case SelectorEnum.SmallerEquals:
                    return value <= value1;
                case SelectorEnum.Range:
                    return value >= value1 && value <= value2;
            }
            // A selector value outside the four cases never matches.
            return false;
        }
    }
}
