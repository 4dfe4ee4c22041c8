using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.GuiBase.Interfaces
{
    /// <summary>
    /// Czasami wybrana wartość może być dostępna bezpośrednio w kontroli - oznacza to, że nie ma potrzeby wczesniejszego pobierania wartości
    /// w trakcie ładowania formy
    /// </summary>
    public struct ParamWithValue
    {
        private readonly string _key;
        private readonly object _value;

        public ParamWithValue(string name, object value)
        {
            _key = name;
            _value = value;
        }

        /// <summary>
        /// Klucz do zmiennej, która będzie podmieniona
        /// </summary>
        public string Key
        {
            get { return _key; }
        }

        /// <summary>
        /// Wartość zmiennej, która nas interesuje
        /// </summary>
        public object Value
        {
            get { return _value; }
        }
        
        /// <summary>
        /// Hashes by Key only, while Equals also compares Value; equal values therefore always
        /// share a hash. A null Key throws here.
        /// </summary>
        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ParamWithValue))
            {
                return false;
            }

            var toCompare = (ParamWithValue) obj;
            // Static object.Equals, so null keys or values compare without throwing and values use
            // their own Equals.
            return Equals(Key, toCompare.Key) && Equals(Value, toCompare.Value);
        }
    }
}
