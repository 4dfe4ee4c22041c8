using System;
using System.Text;

namespace TalbeVia.Server.DataLayer.Interfaces
{
    /// <summary>
    /// Двойное значение
    /// </summary>
    public struct Long2 : IEquatable<Long2>, IComparable<Long2>, IFormattable
    {

        /// <summary>
        /// Создает экземпляр Long2
        /// </summary>
        /// <param name="first">Первое значение</param>
        /// <param name="second">Второй значение</param>
        public Long2(long first, long second)
        {
            // Immutable pair; the fields are only assigned here.
            _first = first;
            _second = second;
        }

        /// <summary>
        /// Первое значение
        /// </summary>
        public long First
        {
            get { return _first; }
        }

        /// <summary>
        /// Второе значение
        /// </summary>
        public long Second
        {
            get { return _second; }
        }

        #region .   IComparable   .

        /// <summary>
        /// Сравнивает этот экземпляр Long2 с указанным объектом и указывает, имеет ли этот экземпляр более раннее, такое же или более позднее расположение при сортировке в сравнении с указанным объектом.
        /// </summary>
        /// <param name="other">Объект, с которым следует выполнить сравнение</param>
        public int CompareTo(Long2 other)
        {
            // Orders by First, then by Second: (1,9) sorts before (2,0), and (2,0) before (2,1).
            var r = First.CompareTo(other.First);
            return r != 0 ? r : Second.CompareTo(other.Second);
        }

        #endregion

        #region .   IEquatable   .

        /// <summary>
        /// Определяет, совпадает ли значение этого объекта с значением параметра объекта
        /// </summary>
        /// <param name="l">Объект для сравнения с текущим объектом</param>
        public bool Equals(Long2 l)
        {
            // Equality is field by field and agrees with CompareTo returning zero.
            return (l.First == this.First) && (l.Second == this.Second);
        }

        /// <summary>
        /// Определяет, совпадает ли экземпляр с указанным объектом.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Boxed values of other types, and null, are never equal.
            if (!(obj is Long2)) return false;
            var l = (Long2)obj;
            return (l.First == this.First) && (l.Second == this.Second);
        }

        #endregion

        #region .   HashCode   .

        /// <summary>
        /// Хэш
        /// </summary>
        public override int GetHashCode()
        {
            // XOR of both hashes, so (a,b) and (b,a) collide, as do all (x,x) pairs for a given
            // hash of equal parts.
            return First.GetHashCode() ^ Second.GetHashCode();
        }

        #endregion

        #region .   IFormattable   .

        /// <summary>
        /// Возвращает строку, представляющую текущий объект
        /// </summary>
        public override string ToString()
        {
            // Invariant form is "First/Second", for example (12,-3) gives "12/-3".
            var sb = new StringBuilder(48);
            sb.Append(First);
            sb.Append('/');
            sb.Append(Second);
            return sb.ToString();
        }

        /// <summary>
        /// Возвращает строку, представляющую текущий объект
        /// </summary>
        /// <param name="format">Строка форматирования</param>
        /// <param name="formatProvider">Объект предоставляющий специфику язика<see cref="System.IFormatProvider"/></param>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // The format argument is ignored; only the provider affects the number text.
            var sb = new StringBuilder(48);
            sb.Append(First.ToString(formatProvider));
            sb.Append('/');
            sb.Append(Second.ToString(formatProvider));
            return sb.ToString();
        }

        #endregion

        #region .   operator==()   .

        /// <summary>
        /// Определяет равенство экземпляров типа Long2
        /// </summary>
        /// <param name="l1">Левый операнд</param>
        /// <param name="l2">Правый операнд</param>
        public static bool operator ==(Long2 l1, Long2 l2)
        {
            // Same result as Equals, through the lexicographic comparison.
            return l1.CompareTo(l2) == 0;
        }
        /// <summary>
        /// Определяет неравенство экземпляров типа Long2
        /// </summary>
        /// <param name="l1">Левый операнд</param>
        /// <param name="l2">Правый операнд</param>
        public static bool operator !=(Long2 l1, Long2 l2)
        {
            return l1.CompareTo(l2) != 0;
        }
        #endregion

        private long _first;
        private long _second;
    }
}
