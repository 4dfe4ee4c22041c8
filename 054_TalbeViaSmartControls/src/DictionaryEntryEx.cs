using System.Collections;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// An immutable key/value pair with value equality. It can be used as a list item whose
    /// displayed text is its Value.
    /// </summary>
    public class DictionaryEntryEx
    {
        // Key and Value are the names given to the members of
        // a DictionaryEntry so they will be used here.
        //

        #region Private Fields

        private readonly object entryKey;
        private readonly object entryValue;

        #endregion // Private Fields

        #region Public Properties

        /// <summary>
        /// Gets the key in the key/value pair.
        /// </summary>
        public object Key { get { return this.entryKey; } }

        /// <summary>
        /// Gets the value in the key/value pair.
        /// </summary>
        public object Value { get { return this.entryValue; } }

        #endregion // Public Properties

        #region Construction

        /// <summary>
        /// Construct a DictionaryEntryEx object from the given
        /// separate Key and Value parameters. 
        /// </summary>
        /// <param name="initKey">
        /// The value to be mapped to the Key field of
        /// the resulting DictionaryEntryEx object.
        /// </param>
        /// <param name="initValue">
        /// The value to be mapped to the Value field of the
        /// resulting DictionaryEntryEx object.
        /// </param>
        public DictionaryEntryEx(object initKey, object initValue)
        {
            this.entryKey = initKey;
            this.entryValue = initValue;
        }

        /// <summary>
        /// Construct a DictionaryEntryEx object from the given
        /// dictionaryEntry object. 
        /// </summary>
        /// <param name="entry">
        /// The DictionaryEntry object to be used to construct
        /// a new DictionaryEntryEx object.
        /// </param>
        public DictionaryEntryEx(DictionaryEntry entry)
        {
            this.entryKey = entry.Key;
            this.entryValue = entry.Value;
        }

        #endregion // Construction

        #region As Base Override

        /// <summary>
        /// Returns a System.String that represents the current System.Object.
        /// </summary>
        /// <returns>The Value property cast into a System.String.</returns>
        public override string ToString()
        {
            // A null Value is shown as an empty string, not as null.
            if (this.Value == null)
                return "";
            else
                return this.Value.ToString();
        }

        #endregion // As Base override

        #region Equality, Hashcode and EqualityComparer override

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">
        /// The object to compare with the current object.
        /// </param>
        /// <returns>
        /// true if the specified object is equal to the current object.
        /// otherwise false.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Two entries are equal only when both the Key and the Value match. An entry of any
            // other type, or null, never equals this one.
            if (obj is DictionaryEntryEx)
            {
                DictionaryEntryEx other = obj as DictionaryEntryEx;

                // Check if the Key and Value match. 
                //
                if (object.Equals(this.Key, other.Key))
                {
                    if (this.Value == null)
                        return (null == other.Value);
                    else
                        return (this.Value.Equals(other.Value));
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current System.Object.
        /// </returns>
        public override int GetHashCode()
        {
            int hashKey = (this.Key != null ? this.Key.GetHashCode() : 0);
            int hashValue = (this.Value != null ? this.Value.GetHashCode() : 0);

            // Null parts hash to 0, so an entry with both parts null has hash 0. XOR also gives
            // swapped key and value the same hash, which stays correct because Equals still
            // compares them by position.
            return (hashKey ^ hashValue);
        }

        #endregion // Equality, Hashcode and EqualityComparer override
    }
}
