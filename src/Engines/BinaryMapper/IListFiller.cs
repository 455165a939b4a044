/*
 * Replaces a list's contents with the loaded items: it clears the list, adds each item in array
 * order, and returns the same list.
 */
using System.Collections;

namespace UseFullFunctions.Engines.BinaryMapper
{
    public class IListFiller : IEnumerableFiller<IList>
    {
        public IList FillEnumerable(IList enumerable, object[] data)
        {
            enumerable.Clear();

            for (int i = 0; i < data.Length; i++)
                enumerable.Add(data[i]);

            return enumerable;
        }
    }
}
