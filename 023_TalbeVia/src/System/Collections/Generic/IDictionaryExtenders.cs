using System.Collections.Generic;

namespace System.Collections.Generic
{
	/// <summary>
	/// Extension methods for the <see cref="IDictionary"/> type.
	/// </summary>
    public static class IDictionaryExtenders
    {
        /// <summary>
        /// Utility method. Get by key
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dictionary">The dictionary from which to get a value.</param>
        /// <param name="key">The key of the value to get.</param>
        /// <returns>The value, or the default value for the type if the key is not found.</returns>
        public static TValue GetByKey<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            // A null dictionary yields default(TValue) instead of throwing, which is the same
            // result as a missing key.
            if (dictionary == null)
            {
                return default(TValue);
            }

            TValue value;
            // The return value is ignored because TryGetValue already sets value to default on a
            // miss.
            dictionary.TryGetValue(key, out value);

            return value;
        }
    }
}
