/*
 * Contract for writing a database schema and its metadata model to XML, and reading both back
 * together.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces
{
    using System.Xml;
    using Schemas;

    public interface IXmlExporter
    {
        void SaveToXml(XmlWriter output, DatabaseSchema dbSchema, MetadataModel metadata);
        void LoadFromXml(XmlReader input, out DatabaseSchema dbSchema, out MetadataModel metadata);
    }
}
