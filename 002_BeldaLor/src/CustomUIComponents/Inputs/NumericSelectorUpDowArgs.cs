/*
 * Holds an old and a new integer, both set by the constructor and read-only outside the class.
 */
namespace BeldaLor.CustomUIComponents.Inputs
{
    public class NumericSelectorUpDowArgs
    {
        /// <summary>
        /// Both parameters are int, so swapping old and new at a call site still compiles.
        /// </summary>
        public NumericSelectorUpDowArgs(int pOldValue, int pNewValue)
        {
            oldValue = pOldValue;
            newValue = pNewValue;
        }

        public int newValue { private set; get; }

        public int oldValue { private set; get; }
    }
}
