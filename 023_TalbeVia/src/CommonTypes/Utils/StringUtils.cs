using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using TalbeVia.Common.Interfaces;
using log4net;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Some utility methods for handling string and string builders
	/// </summary>
	public static class StringUtils
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private const string CalcAttributePattern = "%Attribute=";
		private const char Space = ' ';

		private const string AttributeMacro = "%Attribute=";
		private const string EntityMacro = "%Entity=";

		private static IEnumerable<char> _invalidChars;

		private static IEnumerable<char> InvalidChars
		{
			get
			{
				if ( _invalidChars == null )
				{
					// The set is the union of invalid file name and path characters. It is built
					// on first use and reused afterwards.
					HashSet<char> invalids = new HashSet<char>();
					invalids.UnionWith( Path.GetInvalidFileNameChars() );
					invalids.UnionWith( Path.GetInvalidPathChars() );
					_invalidChars = invalids;
				}
				return _invalidChars;
			}
		}

		/// <summary>
		/// Извлекает из строки имя атрибута.
		/// Метод ищет вхождение подстроки "%Attribute=", затем ищется следующий
		/// символ "%" , за которым уже идет имя атрибута, заканчивающееся символом "%".
		/// </summary>
		public static string ExtractAttribute(string source)
		{
			log.Debug("Метод ExtractAttribute(), вход");

			if ( source == null )
				return null;

			// смотрим позицию помощью макровызова
			int pos0 = source.IndexOf(AttributeMacro);
			if ( pos0 < 0 )
				return null;

			// начало подстроки с именем атрибута
			pos0 += AttributeMacro.Length;

			// +------+---  +------+------+
			// |%Attr | .... |%Naim%|%Naim%|
			// +------+------+------+------+
			//        ^      ^      ^      ^	
			int pos1 = source.IndexOf('%', pos0);
			// Returns empty rather than null when the macro is present but no pair of '%' follows
			// it. Any text between the macro and the first '%' is ignored. For example,
			// "%Attribute=%Code%" gives "Code".
			if ( pos1 < 0 )
				return string.Empty;

			int pos2 = source.IndexOf('%', pos1 + 1);
			if ( pos2 < 0 )
				return string.Empty;

			return source.Substring(pos1 + 1, pos2 - pos1 - 1);
		}

		public static bool IsDependedAttribute(object attributeValue)
		{
			var s = attributeValue as string;
			// Non-string values are never dependent. Either macro anywhere in the text makes it
			// dependent.
			if ( s == null )
				return false;

			if ( s.IndexOf(AttributeMacro) >= 0 || s.IndexOf(EntityMacro) >= 0 )
				return true;

			return false;
		}


		/// <summary>
		/// Метод замещает строку вызова атрибута, его новым значением.
		/// </summary>
		/// <param name="source">Редактируемая строка</param>
		/// <param name="attributeName">Имя атрибута</param>
		/// <param name="attributeValue">Значение атрибута</param>
		/// <returns>измененная строка</returns>
		public static string ReplaceCalculatedAttribute(string source, string attributeName, string attributeValue)
		{
			// Only the first "%Attribute=" is handled, and source must not be null. The pattern
			// text is always dropped, and the first '%' after the replaced name is removed too.
			// For example, "a%Attribute=%Code%%b" with name "Code" and value "X" gives "aXb".
			int pos0 = source.IndexOf(CalcAttributePattern);
			if ( pos0 < 0 )
				return source;

			StringBuilder builder = new StringBuilder();

			//--------- Source -------------
			//      [pos0]
			//        |
			//+-------+------+--------------+
			//| before|%Atrr=|ReplaceString|
			//+-------+------+--------------+
			//
			// добавляем строку, предшествующую вызову атрибута
			builder.Append(source, 0, pos0);

			// стартовая позиция с именем макроса
			pos0 += CalcAttributePattern.Length;

			// ReplaceString :: %Name% description
			string attrMacroName = "%" + attributeName + "%";

			// считаем, что далее должно быть имя макроса догоняемого атрибута
			int pos1 = source.IndexOf(attrMacroName, pos0);

			// если такое имя не найдено - просто возращаем строку
			if ( pos1 < 0 )
				return RemoveNextMarchChar(builder, source, pos0);

			//            [pos1]=startReqAttrPos 
			//              |
			//+------+-------+------------+
			//|%Atrr=| Code  | ..........

			// было найдено; добавляем промежуточную подстроку
			builder.Append(source, pos0, pos1 - pos0);

			// добавляем целевое атрибутное значение
			builder.Append(attributeValue);

			// выделяем позицию конца целевого кода атрибута
			//                pos0 = pos1+len
			//                    |
			// +-------+------+---+---+
			// |before |%Atrr=|%Name%%|.....
			// +-------+------+---+---+
			pos0 = pos1 + attrMacroName.Length;

			// возвращаем измененную строку
			return RemoveNextMarchChar(builder, source, pos0);
		}

		/// <summary>
		/// Добавляет в строку sb символы из source, начиная с startPos,
		/// пропуская первое найденное после startPos вхождение "%".
		/// </summary>
		private static string RemoveNextMarchChar(StringBuilder sb, string source, int startPos)
		{
			// Only one '%' is skipped. Any later '%' characters are copied unchanged.
			int endEntity = source.IndexOf('%', startPos);

			// если не нашли - заканчиваем
			if ( endEntity < 0 )
			{
				sb.Append(source, startPos, source.Length - startPos);
				return sb.ToString();
			}

			// нашли - добавляем строку
			sb.Append(source, startPos, endEntity - startPos);

			// найденную позицию смещаем для пропуска %
			startPos = endEntity + 1; // skip 1 symbol

			// добавляем строку до конца
			sb.Append(source, startPos, source.Length - startPos);

			return sb.ToString();
		}

		/// <summary>
		/// Возвращает значение 'value', если строка 'value' не пустая.
		/// В противном случае возвращает значение 'defaultValue'.
		/// </summary>
		/// <param name="value">Проверяемая строка</param>
		/// <param name="defaultValue">Значение по умолчанию</param>
		public static string GetValue(string value, string defaultValue)
		{
			// An empty value falls back to the default just as null does.
			if ( !string.IsNullOrEmpty(value) )
				return value;

			return defaultValue;
		}

		public static string AddPrefix(string prefix, string value)
		{
			if ( prefix == null )
				return value;

			if ( string.IsNullOrEmpty(value) )
				return prefix;

			// The prefix is never doubled. A null prefix returns value, and an empty or null value
			// returns the prefix alone.
			return value.StartsWith(prefix) ? value : prefix + value;
		}

		public static string StripPrefix(string prefix, string value)
		{
			if ( string.IsNullOrEmpty(prefix) )
				return value;

			if ( string.IsNullOrEmpty(value) )
				return value;

			// Only one leading occurrence of the prefix is removed.
			return value.StartsWith(prefix) ? value.Substring(prefix.Length) : value;
		}

		/// <summary>
		/// Метод добавляет пробелы с двух сторон переданного строкового
		/// аргумента.
		/// </summary>
		/// <param name="identifier">Аргумент, к которому следует добавить
		/// пробелы.</param>
		public static string AddSpace(string identifier)
		{
			log.Debug("Метод AddSpace()");
			return Space + identifier + Space;
		}

		/// <summary>
		/// Convert the byte array to a string where byte presented as 2-chars hexadecimal number
		/// </summary>
		public static string ToHexString(byte[] data)
		{
			StringBuilder sb = new StringBuilder(data.Length * 2);
			foreach ( var b in data )
			{
				// Each byte becomes two uppercase hex digits, so { 10, 255 } gives "0AFF". A null
				// array throws.
				sb.AppendFormat("{0:X2}", b);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Объединяет список строк в одну; каждая строка начнется с новой строки
		/// </summary>
		public static string Join(IEnumerable<string> strings)
		{
			StringBuilder sb = new StringBuilder();

			foreach ( var s in strings )
			{
				// Null and empty entries are skipped. Every kept entry, including the last, ends
				// with a line break.
				if ( string.IsNullOrEmpty(s) )
					continue;

				sb.AppendLine(s);
			}

			return sb.ToString();
		}

		public static string EscapeFileName(string name)
		{
			if ( string.IsNullOrEmpty(name) )
				return name;

			foreach ( var invalid in InvalidChars )
				name = name.Replace(invalid, '_');

			return name;
		}

		/// <summary>
		/// Appends file name extension to the end with one dot
		/// </summary>
		public static string AppendExtension(string name, string extension)
		{
			// With an empty name the extension is returned as given, without adding a dot.
			if ( string.IsNullOrEmpty(name) )
				return extension;

			if ( string.IsNullOrEmpty(extension) )
				return name;

			StringBuilder sb = new StringBuilder(name);
			char lastChar = name[name.Length - 1];
			char firstChar = extension[0];

			// This keeps exactly one dot at the joint. "a." + ".txt" and "a" + "txt" both give
			// "a.txt". When only one side has the dot, the two are simply joined.
			if ( lastChar == '.' && firstChar == '.' )
			{
				sb.Append(extension, 1, extension.Length - 1);
			}
			else if ( lastChar != '.' && firstChar != '.' )
			{
				sb.Append('.').Append(extension);
			}
			else
			{
				sb.Append(extension);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Встречается ли в тексте макрос
		/// </summary>
		public static MacroCheckResult DetectMacros(string text)
		{
			// Any two '%' count as a macro, not just the attribute or entity forms. EntireString
			// depends only on the second '%' being the last character, so "ab%X%" is EntireString
			// too. A null text throws.
			int p1 = text.IndexOf('%');
			if ( p1 < 0 )
				return MacroCheckResult.No;

			int p2 = text.IndexOf('%', p1 + 1);
			if ( p2 < 0 )
				return MacroCheckResult.No;

			if ( p2 == text.Length - 1 )
			{
				// второй знак % стоит в конце text, поэтому макрос занимает 
				// все значение атрибута 
				return MacroCheckResult.EntireString;
			}

			return MacroCheckResult.Embedded;
		}

		/// <summary>
		/// Если строка null, или пустая, или содержит только пробелы, то возвр. true
		/// </summary>
		public static bool IsNullOrEmpty(string str)
		{
			if ( string.IsNullOrEmpty(str) )
				return true;

			for ( int i = 0; i < str.Length; i++ )
			{
				// Only the space character counts as blank, so a string of tabs or newlines
				// returns false.
				if ( str[i] != Space )
					return false;
			}

			return true;
		}

		public static object ToLog<T>(this T? obj) where T : struct
		{
			if ( !obj.HasValue )
				return "[null]";

			return obj.Value;
		}

		/// <summary>
		/// Сравнить строки с игнорированием регистра и возможных null значений. 
		/// </summary>
		public static bool EqualsIgnoringCase(this string x, string y)
		{
			// Null is treated as empty, so null and "" compare equal.
			return string.Compare((x ?? string.Empty), (y ?? string.Empty), StringComparison.OrdinalIgnoreCase) == 0;
		}

		/// <summary>
		/// Возвращает хэш-код с возможной обработкой null значения. 
		/// Если объект null, то возвр. null
		/// </summary>
		public static object LogHashCode( this object obj )
		{
			if ( obj == null )
				return null;

			return Delayed.ToString( new Delayed.Function( () => obj.GetHashCode() ) );
		}

		public static bool IsNotEmpty(this string text)
		{
			return !string.IsNullOrEmpty(text);
		}

		/// <summary>
		/// Читает дату из текста так же, как CommonUtils.StringToDate.
		/// </summary>
		public static DateTime StringToDate(this string value)
		{
			return CommonUtils.StringToDate(value);
		}

	}
}
