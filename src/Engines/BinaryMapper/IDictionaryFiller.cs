/*
 * Adds loaded key/value items to a dictionary, with one Add per item in array order, and returns
 * the same dictionary without clearing entries it already holds. An item may be a DictionaryEntry,
 * a KeyValuePair<object, object>, or any other object with readable Key and Value properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UseFullFunctions.Engines.BinaryMapper
{
    public class IDictionaryFiller : IEnumerableFiller<IDictionary>
    {
        public IDictionary FillEnumerable(IDictionary enumerable, object[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] is DictionaryEntry)
                {
                    DictionaryEntry kv = (DictionaryEntry)data[i];
                    enumerable.Add(kv.Key, kv.Value);
                }
                else if (data[i] is KeyValuePair<object, object>)
                {
                    KeyValuePair<object, object> kv = (KeyValuePair<object, object>)data[i];
                    enumerable.Add(kv.Key, kv.Value);
                }
                else
                {
                    // Typed pairs such as KeyValuePair<string, int> do not match the object/object
                    // pattern, so Key and Value are read by reflection.
                    System.Type typ = data[i].GetType();
                    object key = typ.GetProperty("Key").GetValue(data[i], null);
                    object val = typ.GetProperty("Value").GetValue(data[i], null);
                    enumerable.Add(key, val);
                }
            }
            return enumerable;
        }
    }
}
