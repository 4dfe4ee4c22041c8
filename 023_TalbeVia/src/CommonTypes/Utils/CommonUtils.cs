/*
 * Provides static helpers in two classes. CommonUtils is mostly a thin facade: most of its
 * conversion, parsing, XML, date, version and null-check members forward directly to CommonTools
 * (aliased oldTools), while value comparison, locale setup, NameValueCollection conversion and
 * wait-handle signalling are implemented here. DataMergeHelper merges DataSets, tables and rows
 * into a destination, adding missing columns first so that merges with MissingSchemaAction.Ignore
 * keep their data, and reconciles column types and primary keys between external and target
 * tables. Its single-row updates find the row through a CompoundKey and rely on
 * CommonUtils.ConvertTo and CompareByValue to coerce values to the destination column types and to
 * skip writes of equal values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using log4net;
using System.Collections.Specialized;
using System.Collections;
using System.Reflection;
using System.Runtime;
using System.Xml.Linq;
using JetBrains.Annotations;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using oldTools = TalbeVia.Common.Interfaces.CommonTypes.Utils.CommonTools;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Client.Interfaces;

namespace TalbeVia.CommonTypes.Utils
{
	public static class CommonUtils
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#region Bool

		/// <summary>
		///   Преобразует строку в bool. Если строка не может быть преобразована в bool, возвращается default(bool) - false
		/// </summary>
		public static Boolean TryConvertToBool(String str, out Boolean result)
		{
			return oldTools.TryConvertToBool(str, out result);
		}

		/// <summary>
		///   Преобразует строку в bool
		/// </summary>
		public static Boolean ParseBoolean(this String str)
		{
			return oldTools.ParseBoolean(str);
		}

		public static Boolean ConvertToBool(String str, Boolean defaultValue)
		{
			return oldTools.ConvertToBool(str, defaultValue);
		}

		/// <summary>
		///   Преобразует строку в bool. Если строка не может быть преобразована в bool, возвращается default(bool) - false
		/// </summary>
		public static Boolean ConvertToBool(String str)
		{
			return ConvertToBool(str, false);
		}

		#endregion

		#region XML

		/// <summary>
		/// Возвращает признак того, что данный атрибут считается пустым
		/// </summary>
		/// <param name="attr">XmlAttribute</param>
		/// <returns></returns>
		public static Boolean IsEmptyAttribute(XmlAttribute attr)
		{
			return oldTools.IsEmptyAttribute(attr);
		}

		public static Boolean MoveToNextElement(XmlReader reader)
		{
			return oldTools.MoveToNextElement(reader);
		}

		/// <summary>
		/// Метод читает атрибуты текущей ноды в Hashtable
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="result"></param>
		public static void ReadAttributes(XmlReader reader, Hashtable result)
		{
			oldTools.ReadAttributes(reader, result);
		}


		#endregion

		#region DataRow
		//вытаскивает значение находящегося в ячейке dr по имени столбца
		public static object GetCell(DataRow dr, string cellName)
		{
			// Returns null rather than throwing when the row is null or the table has no such
			// column. DataColumnCollection.Contains matches names case-insensitively. A DBNull
			// cell also comes back as null, so callers need only one null check.
			if(null == dr || !dr.Table.Columns.Contains(cellName))
				return null;
			var res = dr[cellName];
			return res is DBNull ? null : res;
		}

		public static T? GetCell<T>(DataRow dr, string cellName) where T : struct
		{
			if(null == dr || !dr.Table.Columns.Contains(cellName))
				return null;
			object res = dr[cellName];
			// Same lookup as the object overload, but a non-null cell goes through ConvertTo<T>
			// instead of a direct unbox, so whatever coercion ConvertTo<T> performs applies here
			// too.
			return res is DBNull ? null : new T?(ConvertTo<T>(res));
		}
		#endregion

		#region Dates

		public static IEnumerable<DataTable> AsEnumerable(this DataSet ds)
		{
			// ds.Tables is read at the call, so a null ds throws immediately, while the Cast
			// itself runs lazily as the sequence is enumerated.
			return ds.Tables.Cast<DataTable>();
		}

		public static String DateToString(DateTime value)
		{
			return oldTools.DateToString(value);
		}

		public static String DateTimeToString(DateTime value)
		{
			return oldTools.DateTimeToString(value);
		}
		/// <summary>
		/// Преобразует строку в DateTime
		/// </summary>
		/// <param name="value"></param>
		/// <param name="result"></param>
		public static Boolean TryStringToDate(String value, out DateTime result)
		{
			return oldTools.TryStringToDate(value, out result);
		}

		/// <summary>
		/// Преобразует строку в DateTime
		/// </summary>
		public static DateTime StringToDate(String value)
		{
			return oldTools.StringToDate(value);
		}

		/// <summary>
		/// Сравнивает две даты
		/// </summary>
		/// <param name="t1"></param>
		/// <param name="t2"></param>
		/// <returns>Результат сравнения</returns>
		public static Boolean DatesEqual(DateTime t1, DateTime t2)
		{
			return oldTools.DatesEqual(t1, t2);
		}

		/// <summary>
		/// Сравнивает две даты с повышенной точностью
		/// </summary>
		/// <param name="t1"></param>
		/// <param name="t2"></param>
		/// <param name="accuracy">требуемая точность</param>
		/// <returns>Результат сравнения</returns>
		public static Boolean DatesEqual(DateTime t1, DateTime t2, TimeSpan accuracy)
		{
			return oldTools.DatesEqual(t1, t2, accuracy);
		}
		#endregion

		/// <summary>
		///   Convert object to given type
		/// </summary>
		/// <typeparam name="T">type to convert</typeparam>
		/// <param name="data">object to convert</param>
		/// <returns>converted object</returns>
		public static T ConvertTo<T>(object data)
		{
			return oldTools.ConvertTo<T>(data);
		}
		
		public static T ConvertTo<T>(object data, Boolean allowDefault) where T : struct
		{
			return oldTools.ConvertTo<T>(data, allowDefault);
		}

		/// <summary>
		///   Convert object to given type
		/// </summary>
		/// <param name="data">object to convert</param>
		/// <param name="targetType">type to convert</param>
		/// <returns>converted object</returns>
		public static object ConvertTo(object data, Type targetType)
		{
			return oldTools.ConvertTo(data, targetType);
		}

		#region Numeric Conversions

		public static Int64 ConvertToLong(object value)
		{
			return oldTools.ConvertToLong(value);
		}
		#endregion

		#region DoubleConversion and Comparison

		public static String DoubleToString(Double d)
		{
			return oldTools.DoubleToString(d);
		}

		public static Double StringToDouble(String s)
		{
			return oldTools.StringToDouble(s);
		}

		public static Boolean TryStringToDouble(String s, out Double d)
		{
			return oldTools.TryStringToDouble(s, out d);
		}

		public static Boolean DoubleEquals(Double d1, Double d2)
		{
			return oldTools.DoubleEquals(d1,d2);
		}

		public static Boolean DoubleEquals(Double d1, Double d2, Double precision)
		{
			return oldTools.DoubleEquals(d1, d2, precision);
		}

		#endregion

		#region CastOperations

		public static T Cast<T>(object obj) where T : class
		{
			return oldTools.Cast<T>(obj);
		}

		public static T Cast<T>(object obj, Boolean allowNull) where T : class
		{
			return oldTools.Cast<T>(obj, allowNull);
		}

		public static T CastValue<T>(object obj) where T : struct
		{
			return oldTools.CastValue<T>(obj);
		}
		#endregion

		#region Decimal

		/// <summary>
		/// Преобразует строку в decimal
		/// </summary>
		/// <param name="value"></param>
		/// <param name="result"></param>
		public static Boolean TryStringToDecimal(String value, out Decimal result)
		{
			return oldTools.TryStringToDecimal(value, out result);
		}

		/// <summary>
		/// Преобразует строку в decimal
		/// </summary>
		public static Decimal StringToDecimal(String value)
		{
			return oldTools.StringToDecimal(value);
		}
		#endregion

		public static byte[] HexToBytes(string data)
		{
			return oldTools.HexToBytes(data);
		}

		#region Application Information

		public static String CompanyName
		{
			get { return oldTools.CompanyName; }
		}

		private const string DefaultProductName = "TalbeVia";
		public static String ProductName
		{
			get
			{
				// Reads the product attribute of the assembly that contains CommonUtils, not of
				// the entry assembly, and falls back to DefaultProductName when that gives null or
				// an empty string.
				var result = GetAssemblyProductName(typeof(CommonUtils).Assembly);
				return string.IsNullOrEmpty(result)
				       	? DefaultProductName
				       	: result;
			}
		}

		/// <summary>
		/// Метод возвращает версию ядра СОИ TalbeVia
		/// </summary>
		public static string GetKernelVersion()
		{
			return oldTools.GetKernelVersion();
		}

		/// <summary>
		/// Метод возвращает версию приложения текущей сборки лиц. библиотеки
		/// </summary>
		public static String ApplicationVersion
		{
			get
			{
				// Uses the assembly holding CommonUtils, so the same version string comes back
				// whichever application loads it.
				var assembly = typeof(CommonUtils).Assembly;
				var result = assembly.GetName().Version;
				return result.ToString();
			}
		}

		public static Version GetAssemblyVersion(Assembly assembly)
		{
			var version = assembly.GetName().Version;
			return version;
		}

		/// <summary>
		/// Метод возвращает версию .Net Framework
		/// </summary>
		/// <returns>Строку с версией .Net Framework</returns>
		public static String GetDotNetVersion()
		{
			return oldTools.GetDotNetVersion();
		}

		/// <summary>
		///   Метод возвращает версию для заданной сборки
		/// </summary>
		/// <param name="assembly"></param>
		/// <returns></returns>
		public static string GetAssemblyBuildVersion(Assembly assembly)
		{
			// The build version is always requested with the IIS flag off.
			var isIis = false;
			return oldTools.GetAssemblyBuildVersion(assembly, isIis);
		}

		/// <summary>
		/// Метод возвращает название компании-разработчика приложения
		/// </summary>
		/// <returns></returns>
		public static string GetAssemblyCompanyName(Assembly assembly)
		{
			return oldTools.GetAssemblyCompanyName(assembly);
		}

		/// <summary>
		/// Метод возвращает название как такового приложения
		/// </summary>
		/// <returns></returns>
		public static string GetAssemblyProductName(Assembly assembly)
		{
			return oldTools.GetAssemblyProductName(assembly);
		}

		#endregion

		#region [  Object equality  ]

		[TargetedPatchingOptOut("Performance-critical")]
		public static bool ObjectsEqual(object x, object y)
		{
			// This is CompareByValue with the wider OBJECT_COMPARE_OPTIONS. That set adds DbNull
			// conversion, empty table and collection handling and deep comparison to the
			// EmptyStringIsNull default used by the two-argument overload.
			return CompareByValue(x, y, OBJECT_COMPARE_OPTIONS);
		}

		[TargetedPatchingOptOut("Performance-critical")]
		public static bool CompareByValue(object obj1, object obj2)
		{
			return CompareByValue(obj1, obj2, ValueCompareOptions.EmptyStringIsNull);
		}

		[TargetedPatchingOptOut("Performance-critical")]
		public static bool CompareByValue(object obj1, object obj2, ValueCompareOptions options)
		{
			// The checks run in a fixed order: real nulls, then DateTime, then plain Equals, then
			// null-like values, and deep comparison last. A real null equals the other value only
			// when IsNullValue says that value counts as null under options.
			if (obj1 == null)
			{
				if (obj2 == null)
					return true;

				return IsNullValue(obj2, options);
			}
			if (obj2 == null)
			{
				return IsNullValue(obj1, options);
			}
			// Two DateTimes are settled here and never reach Equals or DeepCompare. Unless
			// PreciseMs is set, both pass through TimeUtils.TruncateMs before they are compared.
			if (obj1 is DateTime && obj2 is DateTime && !options.HasFlag(ValueCompareOptions.PreciseMs))
			{
				var dt1 = TimeUtils.TruncateMs((DateTime)obj1);
				var dt2 = TimeUtils.TruncateMs((DateTime)obj2);
				return dt1.Equals(dt2);
			}
			if (obj1.Equals(obj2))
				return true;
			// If the first value counts as null, the result is whether the second does too. If
			// only the second does, they differ. Only after both checks, and only with
			// DeepCompare, is EqualityComparer.ObjectsEqual consulted.
			if (IsNullValue(obj1, options))
				return IsNullValue(obj2, options);
			if (IsNullValue(obj2, options))
				return false;
			if (options.IsSet(ValueCompareOptions.DeepCompare))
				return EqualityComparer.ObjectsEqual(obj1, obj2);
			return false;

		}

		public const ValueCompareOptions OBJECT_COMPARE_OPTIONS = ValueCompareOptions.ConvertDbNull | ValueCompareOptions.EmptyStringIsNull | ValueCompareOptions.EmptyTableIsNull | ValueCompareOptions.DeepCompare | ValueCompareOptions.EmptyCollectionIsNull;
		/// <summary>
		/// Differs from OBJECT_COMPARE_OPTIONS by leaving out ConvertDbNull and
		/// EmptyCollectionIsNull.
		/// </summary>
		public const ValueCompareOptions NONREF_COMPARE_OPTIONS = ValueCompareOptions.EmptyStringIsNull | ValueCompareOptions.EmptyTableIsNull | ValueCompareOptions.DeepCompare;

		[TargetedPatchingOptOut("Performance-critical")]
		public static bool IsNullValue(object obj, ValueCompareOptions options)
		{
			return oldTools.IsNullValue(obj, options);
		}
		#endregion

		public static void SetLocale(String culture)
		{
			// A null or empty culture leaves the thread cultures untouched. CreateSpecificCulture
			// turns a neutral name such as "ru" into a specific one such as "ru-RU".
			if (!String.IsNullOrEmpty(culture))
			{
				var info = CultureInfo.CreateSpecificCulture(culture);
				// Both short and long date patterns are forced to dd.MM.yyyy whatever the culture,
				// so long-date formatting prints the same as short-date formatting.
				info.DateTimeFormat.ShortDatePattern = "dd.MM.yyyy";
				info.DateTimeFormat.LongDatePattern = "dd.MM.yyyy";

				// Only the calling thread gets this culture, for both formatting and UI resources;
				// other threads keep their own.
				Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = info;
			}
		}

		[Obsolete("HACK. Migrate from NameValueCollection to IDictionary<string, string>")]
		public static Dictionary<string, string> NameValueCollectionToDictionary(NameValueCollection nvc)
		{
			// The indexer returns a key's values joined by commas when it has several. A null key
			// in nvc makes Dictionary.Add throw ArgumentNullException.
			var result = new Dictionary<string, string>(nvc.Count);
			for (var i = 0; i < nvc.Count; i++)
			{
				result.Add(nvc.GetKey(i), nvc[nvc.GetKey(i)]);
			}
			return result;
		}

		[Obsolete("HACK. Migrate from NameValueCollection to IDictionary<string, object>")]
		public static Dictionary<string, object> NameValueCollectionToDictionary2(NameValueCollection nvc)
		{
			// Same copy as NameValueCollectionToDictionary, with the string values stored as
			// object.
			var result = new Dictionary<string, object>(nvc.Count);
			for (var i = 0; i < nvc.Count; i++)
			{
				result.Add(nvc.GetKey(i), nvc[nvc.GetKey(i)]);
			}
			return result;
		}

		public static String ObjectToString(object valueAttribute)
		{
			return oldTools.ObjectToString(valueAttribute);
		}

		public static bool TryConvertTo<T>(string text, out T parameterValue)
		{
			return oldTools.TryConvertTo(text, out parameterValue);
		}

		public static bool TryConvertTo(string text, Type type, out object parameterValue)
		{
			return oldTools.TryConvertTo(text, type, out parameterValue);
		}

		public static void CopyStream(this Stream source, Stream target)
		{
			source.CopyTo(target);
		}

		public static object Format(object obj)
		{
			return oldTools.Format(obj);
		}

		public static IDictionary<string, ChildLoadMode> IgnoreCase(this IDictionary<string, ChildLoadMode> modes)
		{
			// Null and empty inputs both yield null rather than an empty dictionary, so callers
			// must handle null.
			if (modes == null || modes.Count == 0)
				return null;

			// The copy uses an ordinal case-insensitive comparer, so lookups such as "Items" and
			// "items" hit the same entry.
			var result = new Dictionary<string, ChildLoadMode>(StringComparer.OrdinalIgnoreCase);
			result.SetAll(modes);

			return result;
		}

		public static bool TryParseVersion(string text, out Version version)
		{
			return oldTools.TryParseVersion(text, out version);
		}

		public static bool ListsEqual<T>(ICollection<T> listX, ICollection<T> listY)
		{
			return oldTools.ListsEqual(listX, listY);
		}

		public static void SafeSet(this EventWaitHandle manualResetEvent)
		{
			// A null handle is silently ignored. A disposed handle is logged as a warning instead
			// of letting ObjectDisposedException escape, so callers can signal during shutdown
			// without guarding.
			try
			{
				if(manualResetEvent != null)
					manualResetEvent.Set();
			}
			catch(ObjectDisposedException)
			{
				log.Warn("SafeSet. WaitHandle was disposed and not set to null");
			}
		}

		/// <summary>
		/// Returns true only when Set was actually called without the handle being disposed.
		/// setResult carries Set's own result and is false whenever the method returns false.
		/// </summary>
		public static bool TrySetSafely(this EventWaitHandle manualResetEvent, out bool setResult)
		{
			try
			{
				if(manualResetEvent != null)
				{
					setResult = manualResetEvent.Set();
					return true;
				}
				setResult = false;
				return false;
			}
			catch(ObjectDisposedException)
			{
				log.Warn("SafeSet. WaitHandle was disposed and not set to null");
				setResult = false;
				return false;
			}
		}
	}

	public static class DataMergeHelper
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static void Merge(DataSet sourceDataSet, DataSet destinationDataSet)
		{
			// A null destination is an error, but a null source is treated as nothing to merge.
			// Each source table is merged separately so that its columns are added first.
			if(destinationDataSet == null)
				throw new ArgumentNullException("destinationDataSet");
			if(sourceDataSet == null)
				return;

			foreach(DataTable sourceTable in sourceDataSet.Tables)
			{
				Merge(sourceTable, destinationDataSet);
			}
		}

		public static void Merge(DataTable sourceTable, DataSet destinationDataSet)
		{
			if(destinationDataSet == null)
				throw new ArgumentNullException("destinationDataSet");
			if(sourceTable == null)
				return;

			// DataTableCollection falls back to a case-insensitive name match, so the table found
			// may differ from the source name in case only.
			var destinationTable = destinationDataSet.Tables[sourceTable.TableName];
			if(destinationTable != null)
			{
				// Missing columns are added before merging because the merge below ignores unknown
				// columns and would otherwise drop their values.
				MergeColumns(sourceTable, destinationTable);

				if(sourceTable.TableName != destinationTable.TableName)
				{
					// The source table is renamed in place so that Merge matches it to the
					// destination table. The caller's table keeps the new name afterwards.
					sourceTable.TableName = destinationTable.TableName;
				}

				// preserveChanges false lets incoming values overwrite the destination's current
				// values, and MissingSchemaAction.Ignore keeps the destination schema, which
				// MergeColumns has already widened.
				destinationDataSet.Merge(sourceTable, false, MissingSchemaAction.Ignore);
				return;
			}

			// With no matching table, the default merge adds the source table and its schema to
			// the destination.
			destinationDataSet.Merge(sourceTable);
		}

		public static void Merge(DataTable sourceTable, DataTable destinationTable)
		{
			if(destinationTable == null)
				throw new ArgumentNullException("destinationTable");
			if(sourceTable == null)
				return;

			MergeColumns(sourceTable, destinationTable);

			destinationTable.Merge(sourceTable, false, MissingSchemaAction.Ignore);
		}

		/// <summary>
		/// A row whose table is absent from the destination, or that has no table, is merged with
		/// the default schema action, which adds its table.
		/// </summary>
		public static void Merge(DataRow sourceRow, DataSet destinationDataSet)
		{
			if(destinationDataSet == null)
				throw new ArgumentNullException("destinationDataSet");
			if(sourceRow == null)
				return;

			var sourceTable = sourceRow.Table;
			if(sourceTable != null)
			{
				var destinationTable = destinationDataSet.Tables[sourceTable.TableName];
				if(destinationTable != null)
				{
					MergeColumns(sourceTable, destinationTable);
					destinationDataSet.Merge(new[] { sourceRow }, false, MissingSchemaAction.Ignore);
					return;
				}
			}

			destinationDataSet.Merge(new[] { sourceRow });
		}

		public static void MergeColumns(DataTable sourceTable, DataTable destinationTable)
		{
			// Only name and data type are copied. Expressions, constraints and defaults of the
			// source column are not carried over, and columns already present keep their own type
			// even if it differs.
			foreach (DataColumn srcColumn in sourceTable.Columns)
			{
				var dstColumn = destinationTable.Columns[srcColumn.ColumnName];
				if(dstColumn == null)
				{
					destinationTable.Columns.Add(srcColumn.ColumnName, srcColumn.DataType);
				}
			}
		}

		public static void AdjustExternalColumnTypes(DataSet externalData, DataSet targetData)
		{
			foreach (DataTable dt in externalData.Tables)
			{
				AdjustExternalColumnTypes(dt, targetData);
			}
		}

		public static void AdjustExternalColumnTypes(DataTable externalTable, DataSet targetData)
		{
			var targetTable = targetData.Tables[externalTable.TableName];
			if(targetTable == null)
				return;
			AdjustExternalColumnTypes(externalTable, targetTable);
		}

		public static void AdjustExternalColumnTypes(DataTable externalTable, DataTable targetTable)
		{
			// A key-length mismatch is logged and then repaired by widening the shorter key with
			// the longer one's columns. Either table may be the one altered.
			if(externalTable.PrimaryKey.Length != targetTable.PrimaryKey.Length)
			{
				var text = string.Format("AdjustExternalColumnTypes: {0}: target {1} rows {2} keys {3}, external {4} rows {5} keys {6}", "разная длина ключей исходной и результирующей таблиц!",
					targetTable.TableName, targetTable.Rows.Count, targetTable.PrimaryKey.Select(c => c.ColumnName).LogList(100),
					externalTable.TableName, externalTable.Rows.Count, externalTable.PrimaryKey.Select(c => c.ColumnName).LogList(100));
				log.Error(text);
				if(externalTable.PrimaryKey.Length > targetTable.PrimaryKey.Length)
				{
					FixPrimaryKey(externalTable, targetTable);
				}
				else
				{
					FixPrimaryKey(targetTable, externalTable);
				}
			}

			// Changes are collected first and applied after the loop, because ChangeColumnType
			// adds and removes columns of externalTable while its Columns are being enumerated.
			var changes = new Dictionary<string, Type>();
			foreach (DataColumn extColumn in externalTable.Columns)
			{
				var tgtColumn = targetTable.Columns[extColumn.ColumnName];
				if(tgtColumn != null
					 && tgtColumn.DataType != extColumn.DataType)
				{
					//тип bytes[] или guid и строчка - спокойно, пересоздать только внешнюю колонку
					if(tgtColumn.DataType == typeof(Guid) || extColumn.DataType == typeof(Guid))
					{
						changes[extColumn.ColumnName] = tgtColumn.DataType;
					}
					if((tgtColumn.DataType == typeof(byte[]) || extColumn.DataType == typeof(byte[])) &&
						 (tgtColumn.DataType == typeof(string) || extColumn.DataType == typeof(string)))
					{
						changes[extColumn.ColumnName] = tgtColumn.DataType;
					}
				}
			}

			foreach (var change in changes)
			{
				ChangeColumnType(externalTable, change.Key, change.Value);
			}
		}

		/// <summary>
		/// Расширяет ключ destination-таблицы так как это нужно.
		/// Проблема с пробрасываением бэкдата для коллекций второго и третьего уровней,
		/// когда primary key не соответствует тому что нам с сервера пришло
		/// </summary>
		private static void FixPrimaryKey(DataTable sourceTable, DataTable targetTable)
		{
			// Guard step: every target key column must also be in the source key. Otherwise the
			// error is logged and neither table is touched.
			foreach(var tarColumn in targetTable.PrimaryKey)
			{
				if(sourceTable.PrimaryKey.Count(x => x.ColumnName == tarColumn.ColumnName) <= 0)
				{
					log.Error("не сходятся ключи исходной и результирующей таблиц!");
					return;
				}
			}
			// Each source key column is found or created in the target with the same type and
			// expression, then appended to the target key if it is missing. Source key (A, B, C)
			// against target key (A) gives a target key (A, B, C).
			foreach(var srcColumn in sourceTable.PrimaryKey)
			{
				DataColumn dataColumn;
				if(targetTable.Columns.Contains(srcColumn.ColumnName))
					dataColumn = targetTable.Columns[srcColumn.ColumnName];
				else
				{
					dataColumn = new DataColumn(srcColumn.ColumnName, srcColumn.DataType, srcColumn.Expression);
					targetTable.Columns.Add(dataColumn);
				}
				if(targetTable.PrimaryKey.Count(x => x.ColumnName == srcColumn.ColumnName) <= 0)
				{
					var keys = new DataColumn[targetTable.PrimaryKey.Length + 1];
					Array.Copy(targetTable.PrimaryKey, 0, keys, 0, targetTable.PrimaryKey.Length);
					keys[keys.Length - 1] = dataColumn;
					// Assigning PrimaryKey replaces the key and its unique constraint, so existing
					// target rows must be unique on the widened key or this assignment throws.
					targetTable.PrimaryKey = keys;
				}
			}
		}

		private static void ChangeColumnType(DataTable table, string columnName, Type columnType)
		{
			var oldColumn = table.Columns[columnName];

			//нельзя менять тип первичного ключа, в принципе
			var primaryKeyList = new List<DataColumn>(table.PrimaryKey);
			// Key columns are refused outright, since rebuilding one would drop it from
			// PrimaryKey.
			if (primaryKeyList.Contains(oldColumn))
			{
				throw new NotSupportedException("Изменение первичного ключа не поддерживается");
			}

			// Values are copied into a temporary column, then the old column is removed and the
			// temporary one renamed. The rebuilt column therefore moves to the end of the column
			// order.
			var newColumn = table.Columns.Add("$$TempColumn$$", columnType);

			table.BeginLoadData();
			foreach (DataRow row in table.Rows)
			{
				// A null result from ConvertTo is stored as DBNull, because a DataRow cell cannot
				// hold a CLR null.
				row[newColumn] = CommonUtils.ConvertTo(row[oldColumn], columnType) ?? Convert.DBNull;
			}
			table.EndLoadData();

			// AcceptChanges commits every pending change in the table, not just the conversion, so
			// all rows end up Unchanged before the old column is removed.
			table.AcceptChanges();

			table.Columns.Remove(columnName);
			newColumn.ColumnName = columnName;
		}

		/// <summary>
		/// Copies the matching columns of sourceRow into the row of table found by oldID, and
		/// creates and inserts that row when it is missing and addRow is true. The row is accepted
		/// at the end, so the update leaves it in the Unchanged state.
		/// </summary>
		public static void UpdateTable([NotNull] DataTable table, [NotNull] DataRow sourceRow, [NotNull] CompoundKey oldID, [NotNull] bool addRow)
		{
			if(table == null)
				throw new ArgumentNullException("table");
			if(sourceRow == null)
				throw new ArgumentNullException("sourceRow");
			if(oldID == null)
				throw new ArgumentNullException("oldID");

			log.DebugFormat("UpdateTable: {0}, {1}, {2}, addRow {3}", table.TableName, sourceRow.Table.TableName, oldID, addRow);

			//определяем ключ
			var key = oldID.ToArray(table);

			//если ключ не определен - то считаем что ничего делать не надо, и выходим
			//потому что у таблиц 3-го уровня бэкдата сейчас нет, да и не предполагается
			if(key.Length != table.PrimaryKey.Length)
				return;

			// Rows.Find needs a primary key on table and the values in key order, which ToArray
			// has already converted to the column types.
			var dataRow = table.Rows.Find(key);

			if(dataRow == null) //строка не найдена, возможно, надо добавить
			{
				if(addRow)
				{
					//строчка должна быть новой, если её нету - то остальные вещи не так важны
					dataRow = table.NewRow();
				}
				else
				{
					return;
				}
			}

			// BeginLoadData suspends notifications, index maintenance and constraints until
			// EndLoadData below.
			table.BeginLoadData();

			dataRow.BeginEdit();
			foreach (DataColumn column in sourceRow.Table.Columns)
			{
				var destinationColumn = table.Columns[column.ColumnName];
				if(destinationColumn != null)
				{
					// Values are converted to the destination column type and a null conversion
					// becomes DBNull. Source columns missing from table are skipped.
					var value = CommonUtils.ConvertTo(sourceRow[column], destinationColumn.DataType) ?? DBNull.Value;
					// Equal values are not written, so an unchanged cell is not marked as
					// modified.
					if(!CommonUtils.CompareByValue(dataRow[destinationColumn], value))
					{
						dataRow[destinationColumn] = value;
					}
				}
			}
			dataRow.EndEdit();

			//теперь добавляем строчку в таблицу, так как в таблице после этого считается строчкой
			if(addRow && dataRow.RowState == DataRowState.Detached){
				table.Rows.InsertAt(dataRow, 0);
			}

			// Accepting the row clears its Added or Modified state, so these writes do not show up
			// later as pending changes.
			dataRow.AcceptChanges();
			table.EndLoadData();
		}

		/// <summary>
		/// Same row update as UpdateTable, but the table is touched only when something differs.
		/// prolog runs once, just before the first change, and epilog runs once, after the row is
		/// accepted. A found row whose values all compare equal leaves the table untouched and runs
		/// neither callback.
		/// </summary>
		public static void SmartUpdateTable([NotNull] DataTable table, [NotNull] DataRow sourceRow, [NotNull] CompoundKey oldID, bool addRow, [CanBeNull] Action prolog, [CanBeNull] Action epilog)
		{
			if(table == null)
				throw new ArgumentNullException("table");
			if(sourceRow == null)
				throw new ArgumentNullException("sourceRow");
			if(oldID == null)
				throw new ArgumentNullException("oldID");

			log.DebugFormat("SmartUpdateTable: {0}, {1}, {2}, addRow {3}", table.TableName, sourceRow.Table.TableName, oldID, addRow);

			//определяем прологи и эпилоги
			prolog = prolog ?? (() => { });
			// Empty lambdas stand in for null callbacks, so the body can call them without checks.
			epilog = epilog ?? (() => { });

			//  признак того что мы начали редактирование таблицы, прологов и эпилогов
			var hadChanges = false;

			//определяем ключ
			var key = oldID.ToArray(table);

			//если ключ не определен - то считаем что ничего делать не надо, и выходим
			//потому что у таблиц 3-го уровня бэкдата сейчас нет, да и не предполагается
			if(key.Length != table.PrimaryKey.Length)
				return;

			var dataRow = table.Rows.Find(key);

			if(dataRow == null) //строка не найдена, возможно, надо добавить
			{
				if(addRow)
				{
					//строчка должна быть новой, если её нету - то остальные вещи не так важны
					prolog();
					dataRow = table.NewRow();
					table.BeginLoadData();
					dataRow.BeginEdit();
					// A new row counts as a change at once, so the column loop and the insert step
					// below do not run prolog again.
					hadChanges = true;                    
				}
				else
				{
					return;
				}
			}

			foreach (DataColumn column in sourceRow.Table.Columns)
			{
				var destinationColumn = table.Columns[column.ColumnName];
				if(destinationColumn != null)
				{
					var value = CommonUtils.ConvertTo(sourceRow[column], destinationColumn.DataType) ?? DBNull.Value;
					if (!CommonUtils.CompareByValue(dataRow[destinationColumn], value))
					{
						// hadChanges ensures prolog, BeginLoadData and BeginEdit happen at most
						// once, and only for the first cell that actually differs.
						if (!hadChanges)
						{
							prolog();
							table.BeginLoadData();
							dataRow.BeginEdit();
							hadChanges = true;
						}
						dataRow[destinationColumn] = value;
					}
				}
			}

			//теперь добавляем строчку в таблицу, так как в таблице после этого считается строчкой
			if(addRow && dataRow.RowState == DataRowState.Detached)
			{
				// Reached with hadChanges already true in practice, because a Detached row only
				// comes from the addRow branch above. The guard keeps the edit bracket balanced
				// all the same.
				if(!hadChanges)
				{
					prolog();
					table.BeginLoadData();
					dataRow.BeginEdit();
					hadChanges = true;
				}
				table.Rows.InsertAt(dataRow, 0);
			}

			// Returning early also skips EndEdit and EndLoadData, which is consistent because
			// their Begin calls never ran.
			if(!hadChanges)
				return;  //ничего не делать если нет изменений

			dataRow.EndEdit();
			dataRow.AcceptChanges();
			table.EndLoadData();

			epilog();
		}

		/// <summary>
		/// Converts the key parts to the types of table's primary key columns so that Rows.Find can
		/// match them. The key array is returned unchanged when there is no table, no primary key,
		/// or counts and types already agree.
		/// </summary>
		[NotNull]
		public static object[] ToArray(this CompoundKey key, DataTable table)
		{
			var keyArray = key.ToArray();
			if(table == null)
				return keyArray;

			var columns = table.PrimaryKey;
			if(columns.Length == 0)
				return keyArray;

			// Types are compared part by part. For example, a key {"5"} against an int key column
			// forces conversion, while {5} is returned as is.
			if(keyArray.Length == columns.Length)
			{
				var needConvert = false;
				for (int i = 0; i < keyArray.Length; i++)
				{
					if(keyArray[i].GetType() != columns[i].DataType)
					{
						needConvert = true;
						break;
					}
				}
				if(!needConvert)
					return keyArray;
			}

			var result = new List<object>(keyArray.Length);
			// Converts only as many parts as both the key and the primary key have. A shorter key
			// gives a shorter array, which the length check in UpdateTable and SmartUpdateTable
			// turns into a no-op.
			for (int i = 0; i < Math.Min(key.Length, columns.Length); i++)
			{
				result.Add(CommonUtils.ConvertTo(keyArray[i], columns[i].DataType));
			}
			return result.ToArray();
		}
	}
}
