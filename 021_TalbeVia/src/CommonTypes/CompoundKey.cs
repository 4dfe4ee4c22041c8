using System;
using System.Runtime.Serialization;
using System.Text;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Сложный ключ объекта: значения ключевых атрибутов в порядке модельных ключей сущности.
    /// Два ключа равны, когда равны (по типу и значению) все их части.
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class CompoundKey : IEquatable<CompoundKey>, IComparable<CompoundKey>, IFormattable
    {
        /// <summary>
        /// Ключ глобального контейнера (списки, не принадлежащие объекту).
        /// </summary>
        public static readonly CompoundKey Global = new CompoundKey(0L);

        [DataMember]
        private object[] keys;

        public CompoundKey(params object[] keys)
        {
            if (keys == null)
            {
                throw new ArgumentNullException("keys");
            }

            this.keys = (object[])keys.Clone();
        }

        public CompoundKey(params long[] keys)
            : this(Array.ConvertAll(keys, k => (object)k))
        {
        }

        public CompoundKey(params Guid[] keys)
            : this(Array.ConvertAll(keys, k => (object)k))
        {
        }

        /// <summary>
        /// Ключ из строковых частей: каждая часть - целое число или GUID.
        /// </summary>
        /// <exception cref="FormatException">часть не является ни числом, ни GUID</exception>
        public CompoundKey(params string[] keys)
            : this(Array.ConvertAll(keys, ParseSubkey))
        {
        }

        /// <summary>
        /// Число частей ключа
        /// </summary>
        public int Length
        {
            get { return keys.Length; }
        }

        /// <summary>
        /// Ключ пуст: нет частей, или все части - пустой идентификатор (0, Guid.Empty)
        /// </summary>
        public bool IsEmpty
        {
            get { return Array.TrueForAll(keys, k => GuidHelper.GetGuid(k) == Guid.Empty); }
        }

        /// <summary>
        /// Часть ключа в том виде, в каком она задана
        /// </summary>
        public object this[int index]
        {
            get { return keys[index]; }
        }

        /// <summary>
        /// Часть ключа как целое число
        /// </summary>
        public long At(int index)
        {
            return GuidHelper.ConvertToLong(keys[index]);
        }

        /// <summary>
        /// Часть ключа как GUID
        /// </summary>
        public Guid GuidAt(int index)
        {
            return GuidHelper.GetGuid(keys[index]);
        }

        /// <summary>
        /// Копия частей ключа
        /// </summary>
        public object[] ToArray()
        {
            return (object[])keys.Clone();
        }

        /// <summary>
        /// Разбирает один ключ, записанный в виде s-val1[#s-val2[#...]]
        /// </summary>
        /// <exception cref="FormatException">строка не содержит ровно одного ключа</exception>
        public static CompoundKey Parse(string source)
        {
            var keys = CompoundKeyUtils.Parse(source);
            if (keys.Count != 1)
            {
                throw new FormatException(string.Format("'{0}' is not a compound key", source));
            }

            return keys[0];
        }

        public static bool TryParse(string source, out CompoundKey key)
        {
            try
            {
                key = Parse(source);
                return true;
            }
            catch (FormatException)
            {
                key = null;
                return false;
            }
        }

        private static object ParseSubkey(string subkey)
        {
            long number;
            if (long.TryParse(subkey, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out number))
            {
                return number;
            }

            return Guid.Parse(subkey);
        }

        public bool Equals(CompoundKey other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            if (other.keys.Length != keys.Length)
            {
                return false;
            }

            for (int i = 0; i < keys.Length; i++)
            {
                if (!Equals(keys[i], other.keys[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Сравнивает ключи по частям в порядке модельных ключей; более короткий ключ с тем же началом меньше.
        /// </summary>
        public int CompareTo(CompoundKey other)
        {
            if (ReferenceEquals(other, null))
            {
                return 1;
            }

            for (int i = 0; i < keys.Length && i < other.keys.Length; i++)
            {
                int result = System.Collections.Comparer.Default.Compare(keys[i], other.keys[i]);
                if (result != 0)
                {
                    return result;
                }
            }

            return keys.Length.CompareTo(other.keys.Length);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CompoundKey);
        }

        public override int GetHashCode()
        {
            int hash = keys.Length;
            foreach (object key in keys)
            {
                hash = hash * 31 + (key == null ? 0 : key.GetHashCode());
            }

            return hash;
        }

        public static bool operator ==(CompoundKey x, CompoundKey y)
        {
            return ReferenceEquals(x, null) ? ReferenceEquals(y, null) : x.Equals(y);
        }

        public static bool operator !=(CompoundKey x, CompoundKey y)
        {
            return !(x == y);
        }

        public static implicit operator CompoundKey(long key)
        {
            return new CompoundKey(key);
        }

        /// <summary> Идентификаторы сервера приходят и как decimal; ключ хранит их как long </summary>
        public static implicit operator CompoundKey(decimal key)
        {
            return new CompoundKey((long)key);
        }

        public static implicit operator CompoundKey(Guid key)
        {
            return new CompoundKey(key);
        }

        /// <exception cref="InvalidCastException">ключ состоит не из одной части</exception>
        public static implicit operator long(CompoundKey key)
        {
            if (key.Length != 1)
            {
                throw new InvalidCastException("Only a single-part key converts to a number");
            }

            return key.At(0);
        }

        /// <exception cref="InvalidCastException">ключ состоит не из одной части</exception>
        public static explicit operator Guid(CompoundKey key)
        {
            if (key.Length != 1)
            {
                throw new InvalidCastException("Only a single-part key converts to an identifier");
            }

            return key.GuidAt(0);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(keys.Length * CompoundKeyUtils.SingleKeySize);
            CompoundKeyUtils.ToString(this, sb);
            return sb.ToString();
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            StringBuilder sb = new StringBuilder(keys.Length * CompoundKeyUtils.SingleKeySize);
            CompoundKeyUtils.ToString(this, sb, format, formatProvider);
            return sb.ToString();
        }
    }
}
