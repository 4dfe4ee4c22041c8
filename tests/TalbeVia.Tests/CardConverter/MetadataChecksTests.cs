/*
 * Builds a small metadata model and database schema by hand and runs the MA040 check on them
 * through a TestContext. The model holds the LDERC table and a Contract object type whose table
 * DOC15 is linked to AUX through an additional reference-table row. Two foreign keys make DOC15
 * and AUX point at each other. The check runs on a worker task with a ten-second limit, so a check
 * that does not finish on this cycle fails the test instead of hanging the run.
 */
namespace TalbeVia.Tests.CardConverter
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Tests;
    using Xunit;

    public class MetadataChecksTests
    {
        /// <summary>
        /// Adds an LDTABLE row of type T with the given id and name. The ids matter because object
        /// types and reference rows point at tables by id.
        /// </summary>
        private static void AddTable(MetadataModel metadata, int id, string name)
        {
            var table = metadata.LDTABLE.NewLDTABLERow();
            table.ID = id;
            table.Name = name;
            table.Type = "T";
            metadata.LDTABLE.AddLDTABLERow(table);
        }

        [Fact]
        public void TablesThatReferToEachOtherButNotToLdercAreReportedByName()
        {
            var metadata = new MetadataModel();
            AddTable(metadata, 38, "LDERC");
            AddTable(metadata, 200, "DOC15");
            AddTable(metadata, 201, "AUX");
            var root = metadata.LDOBJECTTYPE.NewLDOBJECTTYPERow();
            root.ID = 100;
            root.Name = "Document";
            metadata.LDOBJECTTYPE.AddLDOBJECTTYPERow(root);
            var type = metadata.LDOBJECTTYPE.NewLDOBJECTTYPERow();
            type.ID = 15;
            type.Name = "Contract";
            // Contract sits under the Document root, ID 100, and keeps its cards in table 200,
            // which is DOC15.
            type.ParentID = 100;
            type.TableID = 200;
            type.ObjTpCategoryID = 3;
            metadata.LDOBJECTTYPE.AddLDOBJECTTYPERow(type);
            // Links object type 15 to table 201, AUX, as an additional reference table.
            var refTable = metadata.LDADDOBJECTREFTABLES.NewLDADDOBJECTREFTABLESRow();
            refTable.ObjectTypeID = 15;
            refTable.TableID = 201;
            refTable.ColumnID = 1;
            metadata.LDADDOBJECTREFTABLES.AddLDADDOBJECTREFTABLESRow(refTable);
            var schema = new DatabaseSchema();
            // Together the two keys form a cycle between DOC15 and AUX, and neither key leads to
            // LDERC.
            schema.ForeignKey.AddForeignKeyRow("FK_DOC15_AUX", "dbo", "AUX", "ID", "dbo", "DOC15", "AUXID");
            schema.ForeignKey.AddForeignKeyRow("FK_AUX_DOC15", "dbo", "DOC15", "ID", "dbo", "AUX", "DOCID");

            var check = Task.Run(() => new MA040().Check(new TestContext(schema, metadata, null, Severity.Warning, null)));

            Assert.True(check.Wait(TimeSpan.FromSeconds(10)), "MA040 did not finish");
            // The report names both tables of the cycle. The names are sorted before comparing, so
            // the order of the results does not matter.
            Assert.Equal(new[] { "AUX", "DOC15" }, check.Result.Select(r => r.TableName).OrderBy(n => n));
        }
    }
}
