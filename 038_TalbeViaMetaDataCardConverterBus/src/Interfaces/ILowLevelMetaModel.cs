namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces
{
    using System.Data;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;

    /// <summary>
    /// The low level metamodel interface.
    /// </summary>
    /// <typeparam name="TDataSet">
    /// the type of dataset
    /// </typeparam>
    public interface ILowLevelMetaModel<TDataSet> where TDataSet : DataSet
    {
        /// <summary>
        /// Fills the metadata dataset from the given database schema.
        /// </summary>
        void Fill(DatabaseSchema dbSchema);

        void FillForCustomSchema(DatabaseSchema dbSchema);

        /// <summary>
        /// The save.
        /// </summary>
        /// <param name="dbSchema">
        /// The db schema.
        /// </param>
        void Save(DatabaseSchema dbSchema);

        MetadataModel Export();

        /// <summary>
        /// Import and Export move metadata between this dataset and a MetadataModel.
        /// </summary>
        void Import(MetadataModel metadata);

        void Synchronize(TDataSet metadata);

        IDatabaseProvider DatabaseProvider { set; }
    }
}
