namespace TalbeVia.Tests.CardConverter
{
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Generator;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Providers;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;
    using Xunit;

    public class ProcessorTests
    {
        /// <summary>
        /// Every read returns a fresh empty model, except the live schema, which the test fills.
        /// The model passed to SaveMetadataModel is kept, so the test can see whether a save
        /// happened.
        /// </summary>
        private sealed class Provider : IMetadataProvider
        {
            public DatabaseSchema Live = new DatabaseSchema();
            public MetadataModel Saved;

            public DatabaseSchema GetDatabaseSchema() { return Live; }
            public MetadataModel GetMetadataModel() { return new MetadataModel(); }
            public MetadataModel GetMetadataModelForCustomSchema(DatabaseSchema customSchema) { return new MetadataModel(); }
            public void SaveMetadataModel(MetadataModel metadata) { Saved = metadata; }
        }

        private sealed class Console : IConsole
        {
            public readonly List<string> Lines = new List<string>();
            public void WriteLine(string text) { Lines.Add(text); }
        }

        [Fact]
        public void ImportedMetadataIsNotSavedWhenItsTableIsMissingFromTheDatabase()
        {
            var provider = new Provider();
            provider.Live.DBTable.AddDBTableRow("dbo", "LDTABLE");
            var imported = new DatabaseSchema();
            // The imported schema lists CARD_15 and the metadata has an LDTABLE row for it. The
            // live schema holds only LDTABLE, so this table is missing from the database.
            imported.DBTable.AddDBTableRow("dbo", "CARD_15");
            var metadata = new MetadataModel();
            var table = metadata.LDTABLE.NewLDTABLERow();
            table.ID = 15;
            table.Name = "CARD_15";
            table.Type = "T";
            metadata.LDTABLE.AddLDTABLERow(table);
            var file = Path.GetTempFileName();
            using (var writer = new XmlTextWriter(File.CreateText(file)))
            {
                new XmlExporter().SaveToXml(writer, imported, metadata);
            }
            var console = new Console();
            // Options gets the same Console as Processor, so messages from both end up in
            // console.Lines.
            var processor = new Processor(new Options(new[] { "-provider", "mssql", "-i", file, "-no-patches" }, console), provider, null,
                                          new XmlExporter(), new Analyzer(new TestRepository()), new ReportBuilder(), console, null);

            processor.Execute();

            File.Delete(file);
            Assert.Null(provider.Saved);
            Assert.Contains("Сохранение метаданных в базе данных отменено", console.Lines);
        }
    }
}
