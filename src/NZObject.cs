using System;
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK
{
    /// <summary>
    /// Base of the SDK's data objects: the values the platform sent, kept as a dictionary and read
    /// through the typed properties of the subclasses.
    /// </summary>
    [Serializable]
    public class NZObject<TKey, TValue>
    {
        private Dictionary<TKey, TValue> dictionary;

        public NZObject()
            : this(new Dictionary<TKey, TValue>())
        { }

        public NZObject(Dictionary<TKey, TValue> dic)
        {
            dictionary = dic;
        }

        public TValue this[TKey key]
        {
            get { return dictionary[key]; }
            set { dictionary[key] = value; }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return dictionary.TryGetValue(key, out value);
        }

        public Dictionary<TKey, TValue> AsDictionary()
        {
            return dictionary;
        }

        public virtual string AsJson(bool detailed = true)
        {
            return NZJson.ObjectToJson(dictionary);
        }

        /// <summary>
        /// NZObjectExt.GetValueOrDefault for subclasses that call it without "this.".
        /// </summary>
        internal T GetValueOrDefault<T>(TKey key, T defaultValue)
        {
            return NZObjectExt.GetValueOrDefault((NZObject<TKey, object>)(object)this, key, defaultValue);
        }
    }
}
