using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces
{
    /// <summary>
    /// Testing context
    /// </summary>
    public sealed class TestContext
    {
        /// <summary>
        /// Database schema
        /// </summary>
        public DatabaseSchema DatabaseSchema { get; private set; }

        /// <summary>
        /// Model from the card meta
        /// </summary>
        public MetadataModel MetadataModel { get; private set; }

        /// <summary>
        /// Template source
        /// </summary>
        public IServerRepository Repository { get; private set; }

        /// <summary>
        /// All severities only or the highest one
        /// </summary>
        public Severity TargetSeverity { get; private set; }
        
        /// <summary>
        /// See conversion options
        /// </summary>
        public string[] OnlyTables { get; private set; }

        /// <summary> .ctor </summary>
        public TestContext(DatabaseSchema databaseSchema, MetadataModel metadataModel, IServerRepository repository, Severity targetSeverity, string[] onlyTables)
        {
            // The context only stores what it is given. None of the arguments are checked, so any
            // of them may be null.
            DatabaseSchema = databaseSchema;
            MetadataModel = metadataModel;
            Repository = repository;
            // TargetSeverity decides whether a test reports every severity or only the highest
            // one.
            TargetSeverity = targetSeverity;
            // OnlyTables is kept as passed. A null or empty array is not turned into a default
            // here.
            OnlyTables = onlyTables;
        }
    }
}
