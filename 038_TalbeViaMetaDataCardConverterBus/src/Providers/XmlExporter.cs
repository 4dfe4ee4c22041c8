/*
 * Writes a database schema and a metadata model together as one XmlExportData document and reads
 * them back. One static XmlSerializer serves both directions, and each transfer is logged with its
 * table counts.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using log4net;

using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;


namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Providers
{
	public sealed class XmlExporter : IXmlExporter
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// This serializer is built once and reused by every call, because constructing an
		/// XmlSerializer generates code for the type.
		/// </summary>
		private static readonly XmlSerializer serializer = new XmlSerializer( typeof(XmlExportData) );


		public void SaveToXml(XmlWriter output, DatabaseSchema dbSchema, MetadataModel metadata)
		{
			var data = new XmlExportData {DatabaseSchema = dbSchema, Metadata = metadata};
			// Either part may be null, and the log then shows "(null)" in place of a count.
			log.DebugFormat("SaveToXml: Схема базы данных: {0}. Метаданные: {1}.",
				data.DatabaseSchema == null ? "(null)" : "DBTable.Count=" + data.DatabaseSchema.DBTable.Count,
				data.Metadata       == null ? "(null)" : "LDTABLE.Count=" + data.Metadata.LDTABLE.Count);

			serializer.Serialize(output, data);
		}

		public void LoadFromXml(XmlReader input, out DatabaseSchema dbSchema, out MetadataModel metadata)
		{
			// Deserialize throws InvalidOperationException when the input does not fit the
			// XmlExportData layout.
			var data = (XmlExportData)serializer.Deserialize(input);
			log.DebugFormat("LoadFromXml: Схема базы данных: {0}. Метаданные: {1}.",
				data.DatabaseSchema == null ? "(null)" : "DBTable.Count=" + data.DatabaseSchema.DBTable.Count,
				data.Metadata       == null ? "(null)" : "LDTABLE.Count=" + data.Metadata.LDTABLE.Count);

			dbSchema = data.DatabaseSchema;
			metadata = data.Metadata;
		}

	}
}
