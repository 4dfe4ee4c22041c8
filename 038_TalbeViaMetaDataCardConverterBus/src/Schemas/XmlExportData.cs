/*
 * Pairs a database schema with a metadata model under one namespaced XML root, each serialized as
 * its own child element.
 */
using System.Xml.Serialization;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas
{
  [XmlRoot("MetadataPackage", Namespace = "http://schemas.vendor.example/MetaData/201101/Exchange")]
  public sealed class XmlExportData
  {
    [XmlElement]
    public DatabaseSchema DatabaseSchema { get; set; }

    [XmlElement]
    public MetadataModel Metadata { get; set; }
  }
}
