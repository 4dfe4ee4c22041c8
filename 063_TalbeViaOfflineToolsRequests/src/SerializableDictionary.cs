using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalbeVia.Offline.Tools.Requests
{
    /// <summary>
    /// Dictionary that travels inside a request: the serializer writes it as a list of key/value
    /// pairs and reads it back into a new dictionary.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public SerializableDictionary()
        {
        }

        protected SerializableDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Copies the given dictionary; null gives null, so a request without members stays without them.
        /// </summary>
        public static SerializableDictionary<TKey, TValue> FromDictionary(IDictionary<TKey, TValue> source)
        {
            if (source == null)
                return null;
            var result = new SerializableDictionary<TKey, TValue>();
            foreach (var pair in source)
                result.Add(pair.Key, pair.Value);
            return result;
        }
    }
}
