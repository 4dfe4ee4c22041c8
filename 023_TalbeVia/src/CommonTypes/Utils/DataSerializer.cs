using System.Data;
using System.IO;
using System.Text;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Набор данных в XML (DiffGram не используется): строка или поток, со схемой или без неё
	/// </summary>
	public static class DataSerializer
	{
		public static string SerializeDataSet(DataSet dataSet, bool writeSchema)
		{
			using (var writer = new StringWriter())
			{
				dataSet.WriteXml(writer, writeSchema ? XmlWriteMode.WriteSchema : XmlWriteMode.IgnoreSchema);
				return writer.ToString();
			}
		}

		/// <summary> Набор со схемой строкой XML, как SerializeDataSet(dataSet, true) </summary>
		public static string AsString(DataSet dataSet)
		{
			return SerializeDataSet(dataSet, true);
		}

		/// <summary> Записывает набор со схемой в поток (UTF-8), оставляя поток открытым </summary>
		public static void SerializeDataSet(Stream stream, DataSet dataSet)
		{
			using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, true))
			{
				dataSet.WriteXml(writer, XmlWriteMode.WriteSchema);
			}
		}

		/// <summary> Набор из XML; без встроенной схемы типы столбцов выводятся из данных </summary>
		public static DataSet DeserializeDataSet(string xml)
		{
			var dataSet = new DataSet();
			using (var reader = new StringReader(xml))
			{
				dataSet.ReadXml(reader, XmlReadMode.Auto);
			}
			return dataSet;
		}
	}
}
