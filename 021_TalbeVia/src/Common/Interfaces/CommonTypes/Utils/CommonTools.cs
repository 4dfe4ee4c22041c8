/*
 * Static helpers that convert values to and from strings in the invariant culture, cast with
 * descriptive InvalidCastException messages, parse booleans, numbers, dates and hex, read XML
 * attributes, handle collections and read assembly attributes. Most conversion paths
 * (ConvertTo<T>, ConvertToLong, ConvertToNLong, TryConvertTo, ToArray) end in ConvertTo(object,
 * Type), which hands strings to ObjectToString, ParseBoolean and StringToDate. Boolean parsing
 * always goes through TryConvertToBool. The only mutable state involved is the field that callers
 * pass by reference to GetObjectSafe.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils {
    /// <summary>
    /// Общие преобразования значений (инвариантная культура), приведения типов, разбор строк и XML,
    /// сведения о сборках. CommonUtils передаёт сюда большинство своих вызовов.
    /// </summary>
    public static class CommonTools {
        /// <summary>
        /// Date-only layout with year, month and day separated by dashes, used by DateToString.
        /// </summary>
        private const string DateFormat = "yyyy-MM-dd";
        /// <summary>
        /// Fixed, sortable date-time layout that keeps milliseconds, used by DateTimeToString and
        /// therefore by ObjectToString.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fff";
        /// <summary>
        /// Tolerance for DoubleEquals: values closer than this compare equal.
        /// </summary>
        private const double DefaultDoublePrecision = 1e-10;
        private static readonly TimeSpan DefaultDateAccuracy = TimeSpan.FromSeconds(1);

        #region Bool

        /// <summary> true/false (без учёта регистра) или число: 0 - false, иначе true </summary>
        public static bool TryConvertToBool(string str, out bool result) {
            // Reset first so that every failure path, including the one after a failed
            // bool.TryParse, leaves result false.
            result = false;
            if (string.IsNullOrEmpty(str)) return false;
            str = str.Trim();
            if (bool.TryParse(str, out result)) return true;
            long number;
            // Numeric fallback: "0" gives false and "-5" gives true, but "1.0" fails because the
            // integer style accepts no decimal point.
            if (long.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)) {
                result = number != 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Throws FormatException for null, empty or unrecognised text such as "yes".
        /// </summary>
        public static bool ParseBoolean(string str) {
            bool result;
            if (!TryConvertToBool(str, out result))
                throw new FormatException(string.Format("'{0}' is not a boolean value", str));
            return result;
        }

        public static bool ConvertToBool(string str, bool defaultValue) {
            bool result;
            return TryConvertToBool(str, out result) ? result : defaultValue;
        }

        #endregion

        #region XML

        /// <summary>
        /// A missing attribute and an empty value both count as empty, but a whitespace-only value
        /// does not.
        /// </summary>
        public static bool IsEmptyAttribute(XmlAttribute attr) {
            return attr == null || string.IsNullOrEmpty(attr.Value);
        }

        /// <summary> Переходит к следующему элементу; false - элементов больше нет </summary>
        public static bool MoveToNextElement(this XmlReader reader) {
            // Read first advances past the current node, so a reader already positioned on an
            // element moves on to the next element. Attributes are not visited.
            while (reader.Read()) {
                if (reader.NodeType == XmlNodeType.Element) return true;
            }
            return false;
        }

        /// <summary>
        /// Existing keys in result are overwritten by attributes of the same name.
        /// </summary>
        public static void ReadAttributes(XmlReader reader, Hashtable result) {
            if (reader.MoveToFirstAttribute()) {
                do {
                    result[reader.Name] = reader.Value;
                } while (reader.MoveToNextAttribute());
                // Returns the reader from its last attribute to the owning element so that further
                // reading continues from the element; with no attributes the reader is left as it
                // was.
                reader.MoveToElement();
            }
        }

        #endregion

        #region Dates

        public static string DateToString(DateTime value) {
            return value.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        public static string DateTimeToString(DateTime value) {
            return value.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        public static bool TryStringToDate(string value, out DateTime result) {
            // Returns false instead of throwing, and accepts what DateToString and
            // DateTimeToString produce.
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
        }

        public static DateTime StringToDate(string value) {
            return DateTime.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary> Даты равны, если различаются меньше чем на секунду </summary>
        public static bool DatesEqual(DateTime t1, DateTime t2) {
            return DatesEqual(t1, t2, DefaultDateAccuracy);
        }

        public static bool DatesEqual(DateTime t1, DateTime t2, TimeSpan accuracy) {
            // Duration makes the difference absolute, so argument order is irrelevant; the
            // comparison is strict, so values exactly one accuracy apart are unequal.
            return (t1 - t2).Duration() < accuracy;
        }

        #endregion

        #region Conversions

        /// <summary>
        /// null и DBNull дают значение по умолчанию; GUID идентификатора и числа переводятся друг в друга
        /// через GuidHelper; строки разбираются в инвариантной культуре.
        /// </summary>
        public static T ConvertTo<T>(object data) {
            // The unboxing cast works for empty input because ConvertTo returns a default instance
            // for non-nullable value types and null for nullable or reference types.
            return (T)ConvertTo(data, typeof(T));
        }

        /// <exception cref="InvalidCastException">значение пустое, а allowDefault = false</exception>
        public static T ConvertTo<T>(object data, bool allowDefault) where T : struct {
            // Treats null and DBNull alike; with allowDefault they yield default(T), for example 0
            // for int.
            if ((data == null || data is DBNull) && !allowDefault)
                throw new InvalidCastException(string.Format("Empty value can not be converted to {0}", typeof(T)));
            return ConvertTo<T>(data);
        }

        public static object ConvertTo(object data, Type targetType) {
            // For Nullable<int> the conversion works on int, so "5" becomes a boxed 5, which
            // unboxes as int?.
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            // Non-nullable value types get their default instance (0, false), while nullable and
            // reference targets get null.
            if (data == null || data is DBNull)
                return targetType.IsValueType && type == targetType ? Activator.CreateInstance(targetType) : null;
            // A value that already has the target type is returned without conversion.
            if (targetType.IsInstanceOfType(data))
                return data;
            if (type == typeof(CompoundKey))
                return new CompoundKey(data);
            if (type == typeof(Guid))
                return GuidHelper.GetGuid(data);
            // A Guid or CompoundKey converted to any other type first becomes a long through
            // GuidHelper.ConvertToLong, then is changed to the target.
            if (data is Guid || data is CompoundKey)
                return Convert.ChangeType(GuidHelper.ConvertToLong(data), type, CultureInfo.InvariantCulture);
            // Enum names are parsed case-insensitively; other values go through Int64, so 2 maps
            // to the member with value 2 even if no such member is declared.
            if (type.IsEnum)
                return data is string ? Enum.Parse(type, (string)data, true) : Enum.ToObject(type, Convert.ToInt64(data, CultureInfo.InvariantCulture));
            // Targets of type string use ObjectToString so that dates and doubles get the
            // invariant formats.
            if (type == typeof(string))
                return ObjectToString(data);
            // Uses ParseBoolean so that "1" and "0" are accepted, not only "true" and "false".
            if (type == typeof(bool) && data is string)
                return ParseBoolean((string)data);
            // Strings are parsed in invariant form such as "01:30:00"; numbers are ticks, so
            // 10000000 becomes one second.
            if (type == typeof(TimeSpan))
                return data is string ? TimeSpan.Parse((string)data, CultureInfo.InvariantCulture) : TimeSpan.FromTicks(Convert.ToInt64(data, CultureInfo.InvariantCulture));
            if (type == typeof(DateTime) && data is string)
                return StringToDate((string)data);
            // A comma is always read as the decimal separator: "1,5" becomes 1.5.
            if (data is string && (type == typeof(double) || type == typeof(float) || type == typeof(decimal)))
                data = ((string)data).Replace(',', '.');
            // All remaining cases fall to Convert.ChangeType, which can throw
            // InvalidCastException, FormatException or OverflowException, for example for "300" to
            // byte.
            return Convert.ChangeType(data, type, CultureInfo.InvariantCulture);
        }

        public static long ConvertToLong(object value) {
            return ConvertTo<long>(value);
        }

        public static long? ConvertToNLong(object value) {
            return ConvertTo<long?>(value);
        }

        public static bool TryConvertTo<T>(this string text, out T parameterValue) {
            object value;
            var result = TryConvertTo(text, typeof(T), out value);
            // On failure the out value is default(T), not the partial result.
            parameterValue = result ? (T)value : default(T);
            return result;
        }

        public static bool TryConvertTo(this string text, Type type, out object parameterValue) {
            try {
                // Null text does not fail: ConvertTo returns the default, so TryConvertTo(null,
                // typeof(int)) succeeds with 0.
                parameterValue = ConvertTo(text, type);
                return true;
            }
            catch (Exception ex) {
                // Only conversion-type exceptions mean failure; any other exception is rethrown
                // with its stack kept.
                if (!(ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException))
                    throw;
                parameterValue = null;
                return false;
            }
        }

        /// <summary> Части ключа, приведённые к T </summary>
        public static T[] ToArray<T>(CompoundKey key) {
            // Each part of the key goes through ConvertTo, so a part that cannot be converted
            // throws.
            return key.ToArray().Select(ConvertTo<T>).ToArray();
        }

        /// <summary> Ключ строки: значения первичного ключа таблицы, а без него - столбца ID </summary>
        public static CompoundKey ExtractKey(this DataRow row) {
            // With no primary key the row's "ID" value is used, and a table without that column
            // throws ArgumentException from the DataRow indexer. Otherwise the key holds the
            // primary-key values in column order.
            var columns = row.Table.PrimaryKey;
            return columns.Length == 0
                ? new CompoundKey(row["ID"])
                : new CompoundKey(columns.Select(c => row[c]).ToArray());
        }

        /// <summary> Строка значения: null и DBNull - null, даты и числа - в инвариантной культуре </summary>
        public static string ObjectToString(this object value) {
            if (value == null || value is DBNull) return null;
            if (value is DateTime) return DateTimeToString((DateTime)value);
            if (value is double) return DoubleToString((double)value);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary> Значение для записи в лог: коллекции - перечнем элементов </summary>
        public static object Format(object obj) {
            // Strings are enumerable, so they are excluded here. Nested collections are formatted
            // recursively, so a list of lists gives "[[1, 2], [3]]", and null is returned
            // unchanged.
            var items = obj as IEnumerable;
            if (items == null || obj is string) return obj;
            return "[" + string.Join(", ", items.Cast<object>().Select(i => Convert.ToString(Format(i), CultureInfo.InvariantCulture))) + "]";
        }

        #endregion

        #region Double and decimal

        public static string DoubleToString(double d) {
            // The "R" format round-trips, so parsing the text back with StringToDouble yields the
            // same double.
            return d.ToString("R", CultureInfo.InvariantCulture);
        }

        public static double StringToDouble(string s) {
            // A comma is read as the decimal point; unlike TryStringToDouble, this overload needs
            // non-null input.
            return double.Parse(s.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static bool TryStringToDouble(string s, out double d) {
            d = 0;
            return s != null && double.TryParse(s.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        public static bool DoubleEquals(double d1, double d2) {
            return DoubleEquals(d1, d2, DefaultDoublePrecision);
        }

        public static bool DoubleEquals(double d1, double d2, double precision) {
            // The absolute difference must be strictly below precision, so with the default
            // tolerance 1.0 and 1.0 + 1e-11 are equal.
            return Math.Abs(d1 - d2) < precision;
        }

        public static bool TryStringToDecimal(string value, out decimal result) {
            result = 0;
            return value != null && decimal.TryParse(value.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out result);
        }

        public static decimal StringToDecimal(string value) {
            return decimal.Parse(value.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Casts

        /// <exception cref="InvalidCastException">obj равен null или не является T</exception>
        public static T Cast<T>(object obj) where T : class {
            return Cast<T>(obj, false);
        }

        public static T Cast<T>(object obj, bool allowNull) where T : class {
            // Null is allowed only when allowNull is set; otherwise the message says null cannot
            // be cast.
            if (obj == null) {
                if (allowNull) return null;
                throw new InvalidCastException(string.Format("null can not be cast to {0}", typeof(T)));
            }
            // as yields null for an object of another type, so that case throws with both type
            // names in the message.
            var result = obj as T;
            if (result == null)
                throw new InvalidCastException(string.Format("{0} can not be cast to {1}", obj.GetType(), typeof(T)));
            return result;
        }

        public static T CastValue<T>(object obj) where T : struct {
            // Requires the exact boxed type with no numeric widening: a boxed int passed as long
            // throws.
            if (!(obj is T))
                throw new InvalidCastException(string.Format("{0} can not be cast to {1}", obj == null ? "null" : obj.GetType().ToString(), typeof(T)));
            return (T)obj;
        }

        /// <summary>
        /// The constraint makes TResult derive from TSource, so only downcasts compile; null
        /// throws.
        /// </summary>
        public static TResult CastDown<TResult, TSource>(this TSource obj) where TResult : class, TSource {
            return Cast<TResult>(obj);
        }

        public static TResult CastDown<TResult, TSource>(this TSource obj, bool allowNull) where TResult : class, TSource {
            return Cast<TResult>(obj, allowNull);
        }

        #endregion

        #region Bytes

        public static string ToHex(this byte[] data) {
            var sb = new StringBuilder(data.Length * 2);
            // Two uppercase hex digits per byte: {0x0A, 0xFF} gives "0AFF".
            foreach (var b in data) sb.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            return sb.ToString();
        }

        public static byte[] HexToBytes(string data) {
            // An odd trailing character is ignored, so "ABC" gives one byte 0xAB; non-hex pairs
            // throw FormatException.
            var result = new byte[data.Length / 2];
            for (int i = 0; i < result.Length; i++)
                result[i] = byte.Parse(data.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return result;
        }

        #endregion

        #region Collections

        /// <summary> Делит последовательность на части не длиннее size, сохраняя порядок </summary>
        public static IEnumerable<T[]> Split<T>(IEnumerable<T> source, int size) {
            // Because this is an iterator, nothing runs until enumeration. With 5 items and size 2
            // it yields [a,b], [c,d], [e]. ToArray copies each part, so Clear does not alter
            // arrays already yielded.
            var part = new List<T>(size);
            foreach (var item in source) {
                part.Add(item);
                if (part.Count == size) {
                    yield return part.ToArray();
                    part.Clear();
                }
            }
            // Emits the last, shorter part; an empty source yields no parts at all.
            if (part.Count > 0) yield return part.ToArray();
        }

        public static void AddAll<T>(this ICollection<T> target, IEnumerable<T> items) {
            foreach (var item in items) target.Add(item);
        }

        public static void AddAll<T>(this ICollection<T> target, params T[] items) {
            foreach (var item in items) target.Add(item);
        }

        /// <summary> Записывает в словарь все пары источника (существующие ключи получают новые значения) </summary>
        public static void SetAll<TKey, TValue>(this IDictionary<TKey, TValue> target, IEnumerable<KeyValuePair<TKey, TValue>> items) {
            // Uses the indexer instead of Add, so duplicate keys never throw and the last value
            // for a key wins.
            foreach (var item in items) target[item.Key] = item.Value;
        }

        /// <summary> Списки равны, если оба null или содержат равные элементы в том же порядке </summary>
        public static bool ListsEqual<T>(ICollection<T> listX, ICollection<T> listY) {
            // Two null lists are equal; a null list and a non-null list are not.
            if (listX == null || listY == null) return listX == null && listY == null;
            // The Count check short-circuits before the element-by-element comparison.
            return listX.Count == listY.Count && listX.SequenceEqual(listY);
        }

        #endregion

        #region Values

        /// <summary> Считается ли значение пустым при заданных правилах (null - всегда) </summary>
        public static bool IsNullValue(object obj, ValueCompareOptions options) {
            if (obj == null) return true;
            // DBNull counts as empty only when ConvertDbNull is set.
            if (obj is DBNull) return options.IsSet(ValueCompareOptions.ConvertDbNull);
            var text = obj as string;
            // With EmptyStringIsNull only "" is empty; with TreatWhitespaceAsNull "" and strings
            // of only whitespace also are.
            if (text != null)
                return (text.Length == 0 && options.IsSet(ValueCompareOptions.EmptyStringIsNull))
                       || (text.Trim().Length == 0 && options.IsSet(ValueCompareOptions.TreatWhitespaceAsNull));
            var table = obj as DataTable;
            // A table counts as empty by having no rows, and only when EmptyTableIsNull is set.
            if (table != null) return table.Rows.Count == 0 && options.IsSet(ValueCompareOptions.EmptyTableIsNull);
            var collection = obj as ICollection;
            if (collection != null) return collection.Count == 0 && options.IsSet(ValueCompareOptions.EmptyCollectionIsNull);
            // Only DateTime.MinValue counts as empty, and only when IgnoreMinDate is set.
            if (obj is DateTime) return (DateTime)obj == DateTime.MinValue && options.IsSet(ValueCompareOptions.IgnoreMinDate);
            // With IgnoreZero, numeric zero in any type is empty: 0.0 and 0L both give true. bool
            // and char are excluded; strings and dates never reach this check.
            if (options.IsSet(ValueCompareOptions.IgnoreZero) && (obj is IConvertible) && !(obj is bool) && !(obj is char))
                return Convert.ToDecimal(obj, CultureInfo.InvariantCulture) == 0;
            return false;
        }

        public static bool IsSet(this ValueCompareOptions options, ValueCompareOptions flag) {
            // Every bit of flag must be set, so a combined flag passes only when all of its parts
            // are present.
            return (options & flag) == flag;
        }

        /// <summary>
        /// Возвращает объект из поля, если он годен; иначе закрывает прежний, создаёт новый и запоминает его
        /// </summary>
        public static T GetObjectSafe<T>(ref T field, Func<T, bool> isValid, Func<T> create, Action<T> close) where T : class {
            // The field is read once without the lock for the fast path.
            var current = field;
            if (current != null && isValid(current)) return current;
            // It is checked again under the lock because another thread may have replaced it
            // meanwhile. Locking on typeof(T) serialises every caller using the same T, even with
            // different fields.
            lock (typeof(T)) {
                if (field != null && isValid(field)) return field;
                // close runs only on an existing object that failed isValid, before its
                // replacement is created.
                if (field != null) close(field);
                field = create();
                return field;
            }
        }

        /// <summary>
        /// Отмечает ошибку задачи источника как обработанную, чтобы она не считалась незамеченной;
        /// возвращает тот же источник
        /// </summary>
        public static TaskCompletionSource<T> IgnoreExceptions<T>(this TaskCompletionSource<T> source) {
            // Reading Exception in the continuation marks a fault as observed, so
            // TaskScheduler.UnobservedTaskException is not raised for it.
            source.Task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
            return source;
        }

        /// <summary> Задача, завершающаяся через delay </summary>
        public static Task Delayed(TimeSpan delay) {
            return Task.Delay(delay);
        }

        public static bool TryParseVersion(string text, out Version version) {
            return Version.TryParse(text, out version);
        }

        #endregion

        #region Application Information

        public static string CompanyName {
            // Null when the assembly has no AssemblyCompanyAttribute.
            get { return GetAssemblyCompanyName(typeof(CommonTools).Assembly); }
        }

        /// <summary> Версия ядра - версия сборки с общими типами </summary>
        public static string GetKernelVersion() {
            // The four-part version from the assembly name, not the file version.
            return typeof(CommonTools).Assembly.GetName().Version.ToString();
        }

        public static string GetDotNetVersion() {
            return Environment.Version.ToString();
        }

        /// <summary>
        /// Версия файла сборки и номер билда из AssemblyBuildNumberAttribute. Под IIS сборка
        /// выполняется из теневой копии, поэтому файл берётся по CodeBase.
        /// </summary>
        public static string GetAssemblyBuildVersion(Assembly assembly, bool isIis) {
            // CodeBase is a URI, so it is converted to a local path before the file version is
            // read.
            var path = isIis ? new Uri(assembly.CodeBase).LocalPath : assembly.Location;
            // An empty path, as for an assembly loaded from bytes, falls back to the assembly-name
            // version.
            var fileVersion = string.IsNullOrEmpty(path) ? null : FileVersionInfo.GetVersionInfo(path).FileVersion;
            var version = fileVersion ?? assembly.GetName().Version.ToString();
            var build = (AssemblyBuildNumberAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyBuildNumberAttribute));
            // With file version F, no InternalVersion and build B, the result is "F (F.B)";
            // without the attribute it is just F.
            return build == null ? version : string.Format("{0} ({1}.{2})", version, build.InternalVersion ?? version, build.Build);
        }

        public static string GetAssemblyCompanyName(Assembly assembly) {
            // Null when the assembly has no AssemblyCompanyAttribute.
            var attribute = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute));
            return attribute == null ? null : attribute.Company;
        }

        public static string GetAssemblyProductName(Assembly assembly) {
            // Null when the assembly has no AssemblyProductAttribute.
            var attribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
            return attribute == null ? null : attribute.Product;
        }

        #endregion
    }
}
