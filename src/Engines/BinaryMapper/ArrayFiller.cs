/*
 * Fills an array with loaded items by copying them in from index 0, and returns that same array
 * instance.
 */
using System;

namespace UseFullFunctions.Engines.BinaryMapper
{
    public class ArrayFiller : IEnumerableFiller<Array>
    {
        public Array FillEnumerable(Array enumerable, object[] data)
        {
            Array.Copy(data, enumerable, data.Length);
            return enumerable;
        }
    }
}
