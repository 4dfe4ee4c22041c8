/*
 * Reads the database schema and the metadata model, optionally for a supplied schema, and writes a
 * metadata model back.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces
{
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;

    /// <summary>
    /// The low level metamodel interface.
    /// </summary>
    public interface IMetadataProvider
    {
        DatabaseSchema GetDatabaseSchema();

        MetadataModel GetMetadataModel();

        MetadataModel GetMetadataModelForCustomSchema(DatabaseSchema customSchema);

        void SaveMetadataModel(MetadataModel metadata);
    }
}
