/*
 * Checks that the attribute-related tables of the loaded metadata model point at rows that exist,
 * and reports each broken reference as an Error-severity TestResult. Check makes a fixed series of
 * passes over LDCOLUMN, LDTABLELINK, LDADDOBJECTREFTABLES, LD30Attribute, LD30LinkedAttribute,
 * LD30DetailAttribute and LD30ReplacedColumn. Each pass looks up every foreign key with the typed
 * tables' FindBy methods and treats a null result as a missing target. A last pass works the other
 * way and requires each LD30Attribute of type R, D or L to have a matching child row. All findings
 * go into one list, so a single faulty row can produce several entries.
 */
using System.Collections.Generic;

using TalbeVia.MetaData.CardConverter.BusinessLogic;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using static TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas.MetadataModel;



namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
    /// <summary>
    /// Проверки связности таблиц метаданных, описывающих атрибуты.
    /// </summary>
    /// <remarks>
    /// <para>Проверки:</para>
    /// <para>-	LDCOLUMN.TableID ссылается на существующую запись в LDTABLE;</para>
    /// <para>-	LDTABLELINK.FromTableID ссылается на существующую запись в LDTABLE;</para>
    /// <para>-	LDTABLELINK.ToTableID ссылается на существующую запись в LDTABLE;</para>
    /// <para>-	LDADDOBJECTREFTABLES.ObjectTypeID ссылается на существующую запись в LDOBJECTTYPE;</para>
    /// <para>-	LDADDOBJECTREFTABLES.TableID ссылается на существующую запись в LDTABLE;</para>
    /// <para>-	LDADDOBJECTREFTABLES.ColumnID ссылается на существующую запись в LDCOLUMN;</para>
    /// <para>-	LD30Attribute.TableID ссылается на существующую запись в LDTABLE;</para>
    /// <para>-	LD30ReplacedColumn.AttributeID ссылается на существующую запись в LD30Attribute;</para>
    /// <para>-	LD30ReplacedColumn.ColumnID ссылается на существующую запись в LDCOLUMN;</para>
    /// <para>-	LD30DetailAttribute.AttributeID ссылается на существующую запись в LD30Attribute;</para>
    /// <para>-	LD30DetailAttribute (ObjectTypeID, RefTableID, RefColumnID) ссылается на существующую запись в LDADDOBJECTREFTABLES;</para>
    /// <para>-	LD30LinkedAttribute.AttributeID ссылается на существующую запись в LD30Attribute;</para>
    /// <para>-	LD30LinkedAttribute.TableLinkID ссылается на существующую запись в LDTABLELINK, а если он не задан, то LD30LinkedAttribute.ColumnLinkID ссылается на существующую запись в LDCOLUMN; одно из них должно быть задано;</para>
    /// <para>-	LD30LinkedAttribute.ToColumnID ссылается на существующую запись в LDCOLUMN;</para>
    /// <para>-	для всех атрибутов с AttributeType=’R’ в таблице LD30ReplacedColumn должна существовать соответствующая запись.</para>
    /// <para>-	для всех атрибутов с AttributeType=’D’ в таблице LD30DetailAttribute должна существовать соответствующая запись.</para>
    /// <para>-	для всех атрибутов с AttributeType=’L’ в таблице LD30LinkedAttribute должна существовать соответствующая запись.</para>
    /// </remarks>
    public sealed class D005 : IMetadataTest
    {
        #region implementation IMetadataTest

        /// <summary>Код теста.</summary>
        public const string ID = "D005";

        /// <summary>Категория теста.</summary>
        public const TestCategory Category = TestCategory.DatabaseBasic;

        /// <summary>
        /// Explicit interface members return the class constants, so callers can read ID and
        /// Category without an instance and through the interface alike.
        /// </summary>
        string IMetadataTest.ID
        {
            get { return ID; }
        }

        TestCategory IMetadataTest.Category
        {
            get { return Category; }
        }

        /// <summary>
        /// Требуется ли проверке загруженная схема базы данных.
        /// </summary>
        public bool RequireDatabaseSchema
        {
            // False, because Check never touches the database schema and reads only
            // context.MetadataModel.
            get { return false; }
        }

        /// <summary>
        /// Требуется ли проверке загруженная модель метаданных.
        /// </summary>
        public bool RequireMetadata
        {
            // True, because every pass in Check enumerates or searches tables of
            // context.MetadataModel.
            get { return true; }
        }

        /// <summary>
        /// Требуется ли проверке подключение к Repository.
        /// </summary>
        public bool RequireRepository
        {
            // False, because Check makes no Repository calls.
            get { return false; }
        }

        /// <summary>
        /// Выполняет проверку.
        /// </summary>
        /// <param name="context">
        /// Контекст тестов, через него передаётся доступ к ресурсам, необходимым для выполнения тестов.
        /// </param>
        /// <returns>
        /// Список результатов проверки.
        /// </returns>
        public IList<TestResult> Check(TestContext context)
        {
            // Results are only appended, never removed, so an empty list means every reference
            // resolved; the method never returns null.
            var result = new List<TestResult>();
            // The LDTABLE table is kept in a local because almost every pass below resolves a
            // TableID against it.
            var tablesRows = context.MetadataModel.LDTABLE;

            // First pass: each LDCOLUMN row must name an existing table; the column name fills the
            // column slot of the result because the table has no name to report.
            foreach (LDCOLUMNRow columnRow in context.MetadataModel.LDCOLUMN)
            {
                if (tablesRows.FindByID(columnRow.TableID) == null)
                {
                    result.Add(TestResult.AttributeTestResult(
                        ID,
                        Severity.Error,
                        null,
                        columnRow.Name,
                        null,
                        null,
                        "Отсутствует таблица для столбца",
                        string.Format("Столбец `{0}`, TableID={1}", columnRow.Name, columnRow.TableID)));
                }
            }

            // Both ends of a link are checked on their own, so a link whose FromTableID and
            // ToTableID are both missing yields two results with the same link ID.
            foreach (LDTABLELINKRow tableLinkRow in context.MetadataModel.LDTABLELINK)
            {
                if (tablesRows.FindByID(tableLinkRow.FromTableID) == null)
                {
                    result.Add(TestResult.AttributeTestResult(
                        ID,
                        Severity.Error,
                        null,
                        null,
                        null,
                        null,
                        "Отсутствует таблица для LDTABLELINK.FromTableID",
                        string.Format("ID={0}, FromTableID={1}", tableLinkRow.ID, tableLinkRow.FromTableID)));
                }

                if (tablesRows.FindByID(tableLinkRow.ToTableID) == null)
                {
                    result.Add(TestResult.AttributeTestResult(
                        ID,
                        Severity.Error,
                        null,
                        null,
                        null,
                        null,
                        "Отсутствует таблица для LDTABLELINK.ToTableID",
                        string.Format("ID={0}, ToTableID={1}", tableLinkRow.ID, tableLinkRow.ToTableID)));
                }
            }

            // These locals are declared once and reassigned at the top of every iteration, so no
            // value from an earlier row leaks into a later one.
            LDTABLERow refTableRow;
            LDCOLUMNRow refColumnRow;
            string refTableName;
            string refColumnName;
            foreach (LDADDOBJECTREFTABLESRow refRow in context.MetadataModel.LDADDOBJECTREFTABLES)
            {
                // The table and column are resolved before any check so that their names, or null
                // when a lookup fails, can go into the table and column slots of all three
                // possible results for this row, including the object-type one.
                refTableRow = tablesRows.FindByID(refRow.TableID);
                refColumnRow = context.MetadataModel.LDCOLUMN.FindByID(refRow.ColumnID);
                refTableName = refTableRow == null ? null : refTableRow.Name;
                refColumnName = refColumnRow == null ? null : refColumnRow.Name;

                // The three checks on a reference row are independent; a row with a bad object
                // type, table and column yields three results that share the same XMLName and
                // DisplayLabel detail.
                if (context.MetadataModel.LDOBJECTTYPE.FindByID(refRow.ObjectTypeID) == null)
                {
                    result.Add(TestResult.AttributeTestResult(
                        ID,
                        Severity.Error,
                        refTableName,
                        refColumnName,
                        null,
                        null,
                        "Отсутствует LDOBJECTTYPE для LDADDOBJECTREFTABLES",
                        string.Format("XMLName `{0}`, DisplayLabel `{1}`", refRow.XMLName, refRow.DisplayLabel)));
                }

                if (refTableRow == null)
                {
                    result.Add(TestResult.AttributeTestResult(
                        ID,
                        Severity.Error,
                        refTableName,
                        refColumnName,
                        null,
                        null,
                        "Отсутствует таблица для LDADDOBJECTREFTABLES",
                        string.Format("XMLName `{0}`, DisplayLabel `{1}`", refRow.XMLName, refRow.DisplayLabel)));
                }

                if (refColumnRow == null)
                {
                    result.Add(TestResult.AttributeTestResult(
                        ID,
                        Severity.Error,
                        refTableName,
                        refColumnName,
                        null,
                        null,
                        "Отсутствует столбец для LDADDOBJECTREFTABLES",
                        string.Format("XMLName `{0}`, DisplayLabel `{1}`", refRow.XMLName, refRow.DisplayLabel)));
                }
            }

            // Each attribute must name an existing table; the attribute name goes in the sixth
            // argument, and the table slot stays null because that table cannot be named.
            foreach (LD30AttributeRow attributeRow in context.MetadataModel.LD30Attribute)
            {
                if (tablesRows.FindByID(attributeRow.TableID) == null)
                {
                    result.Add(TestResult.AttributeTestResult(
                        ID,
                        Severity.Error,
                        null,
                        null,
                        null,
                        attributeRow.AttributeName,
                        "Отсутствует таблица для атрибута",
                        string.Format("ID={0}, TableID={1}", attributeRow.AttributeID, attributeRow.TableID)));
                }
            }

            // Reporting locals for the linked-attribute pass, reassigned for every row before use.
            LD30AttributeRow linkedToAttributeRow;
            string linkedToAttributeName;
            LDTABLERow linkedToTableRow;
            string linkedToTableName;
            foreach (LD30LinkedAttributeRow linkedRow in context.MetadataModel.LD30LinkedAttribute)
            {
                // The owning attribute and its table are resolved only to label results; if the
                // attribute is missing, the table lookup is skipped and both names stay null.
                linkedToAttributeRow = context.MetadataModel.LD30Attribute.FindByAttributeID(linkedRow.AttributeID);
                linkedToAttributeName = linkedToAttributeRow == null ? null : linkedToAttributeRow.AttributeName;
                linkedToTableRow = linkedToAttributeRow == null ? null : tablesRows.FindByID(linkedToAttributeRow.TableID);
                linkedToTableName = linkedToTableRow == null ? null : linkedToTableRow.Name;

                // TableLinkID takes precedence: ColumnLinkID is consulted only when TableLinkID is
                // null. For example, TableLinkID=7 with no link 7 reports an error even if
                // ColumnLinkID=3 names a valid column.
                if (!linkedRow.IsTableLinkIDNull())
                {
                    if (context.MetadataModel.LDTABLELINK.FindByID(linkedRow.TableLinkID) == null)
                    {
                        result.Add(TestResult.AttributeTestResult(
                            ID,
                            Severity.Error,
                            linkedToTableName,
                            null,
                            null,
                            linkedToAttributeName,
                            "Отсутствует LDTABLELINK для присоединённого атрибута",
                            string.Format("ID={0}, TableLinkID={1}", linkedRow.AttributeID, linkedRow.TableLinkID)));
                    }
                }
                else if (!linkedRow.IsColumnLinkIDNull())
                {
                    // Reached only when TableLinkID is null, so this is the sole target of the
                    // link and it must exist in LDCOLUMN.
                    if (context.MetadataModel.LDCOLUMN.FindByID(linkedRow.ColumnLinkID) == null)
                    {
                        result.Add(TestResult.AttributeTestResult(
                            ID,
                            Severity.Error,
                            linkedToTableName,
                            null,
                            null,
                            linkedToAttributeName,
                            "Отсутствует LDCOLUMN (ссылка) для присоединённого атрибута",
                            string.Format("ID={0}, ColumnLinkID={1}", linkedRow.AttributeID, linkedRow.ColumnLinkID)));
                    }
                }
                else
                {
                    // Neither link field is set, which the rule forbids; one result is added, with
                    // only the AttributeID as detail.
                    result.Add(TestResult.AttributeTestResult(
                        ID,
                        Severity.Error,
                        linkedToTableName,
                        null,
                        null,
                        linkedToAttributeName,
                        "У присоединённого атрибута не заданы ни TableLinkID ни ColumnLinkID",
                        string.Format("ID={0}", linkedRow.AttributeID)));
                }

                // The missing-attribute check comes after the link check, so for one row the
                // results appear in the order link, attribute, target column.
                if (linkedToAttributeRow == null)
                {
                    result.Add(TestResult.AttributeTestResult(
                        ID,
                        Severity.Error,
                        linkedToTableName,
                        null,
                        null,
                        linkedToAttributeName,
                        "Отсутствует LD30Attribute для LD30LinkedAttribute",
                        string.Format("ID={0}", linkedRow.AttributeID)));
                }

                // ToColumnID is checked on every linked row, whichever link field was used.
                if (context.MetadataModel.LDCOLUMN.FindByID(linkedRow.ToColumnID) == null)
                {
                    result.Add(TestResult.AttributeTestResult(
                        ID,
                        Severity.Error,
                        linkedToTableName,
                        null,
                        null,
                        linkedToAttributeName,
                        "Отсутствует столбец присоединённого атрибута",
                        string.Format("ID={0}, ToColumnID={1}", linkedRow.AttributeID, linkedRow.ToColumnID)));
                }
            }

            // Reporting locals for the detail-attribute pass, reassigned for every row before use.
            LD30AttributeRow attributeRow2;
            string attributeName2;
            LDTABLERow tableRow2;
            string tableName2;
            // The loop variable here holds LD30DetailAttribute rows despite its name.
            foreach (LD30DetailAttributeRow linkedRow in context.MetadataModel.LD30DetailAttribute)
            {
                // As in the linked pass, the attribute and its table are looked up only to name
                // them in results; a missing attribute leaves both names null.
                attributeRow2 = context.MetadataModel.LD30Attribute.FindByAttributeID(linkedRow.AttributeID);
                attributeName2 = attributeRow2 == null ? null : attributeRow2.AttributeName;
                tableRow2 = attributeRow2 == null ? null : tablesRows.FindByID(attributeRow2.TableID);
                tableName2 = tableRow2 == null ? null : tableRow2.Name;

                if (attributeRow2 == null)
                {
                    result.Add(TestResult.AttributeTestResult(
                        ID,
                        Severity.Error,
                        tableName2,
                        null,
                        null,
                        attributeName2,
                        "Отсутствует LD30Attribute для LD30DetailAttribute",
                        string.Format("ID={0}", linkedRow.AttributeID)));
                }

                // The detail row must match one reference row on all three fields together:
                // ObjectTypeID, RefTableID and RefColumnID. A row that matches two of them still
                // counts as missing.
                if (context.MetadataModel.LDADDOBJECTREFTABLES
                    .FindByObjectTypeIDTableIDColumnID(
                        linkedRow.ObjectTypeID,
                        linkedRow.RefTableID,
                        linkedRow.RefColumnID) == null)
                {
                    result.Add(TestResult.AttributeTestResult(
                        ID,
                        Severity.Error,
                        tableName2,
                        null,
                        null,
                        attributeName2,
                        "Отсутствует LDADDOBJECTREFTABLES для LD30DetailAttribute",
                        string.Format("ID={0}", linkedRow.AttributeID)));
                }
            }

            // Reporting locals for the replaced-column pass, reassigned for every row before use.
            LD30AttributeRow attributeRow3;
            string attributeName3;
            LDTABLERow tableRow3;
            string tableName3;
            // Each replaced-column row must point to an existing attribute and an existing column;
            // both checks run even if the first fails.
            foreach (LD30ReplacedColumnRow replRow in context.MetadataModel.LD30ReplacedColumn)
            {
                attributeRow3 = context.MetadataModel.LD30Attribute.FindByAttributeID(replRow.AttributeID);
                attributeName3 = attributeRow3 == null ? null : attributeRow3.AttributeName;
                tableRow3 = attributeRow3 == null ? null : tablesRows.FindByID(attributeRow3.TableID);
                tableName3 = tableRow3 == null ? null : tableRow3.Name;

                if (attributeRow3 == null)
                {
                    result.Add(TestResult.AttributeTestResult(
                        ID,
                        Severity.Error,
                        tableName3,
                        null,
                        null,
                        attributeName3,
                        "Отсутствует LD30Attribute для LD30ReplacedColumn",
                        string.Format("ID={0}", replRow.AttributeID)));
                }

                // The detail text reports the AttributeID of the replaced-column row, not the
                // ColumnID that failed to resolve.
                if (context.MetadataModel.LDCOLUMN.FindByID(replRow.ColumnID) == null)
                {
                    result.Add(TestResult.AttributeTestResult(
                        ID,
                        Severity.Error,
                        tableName3,
                        null,
                        null,
                        attributeName3,
                        "Отсутствует столбец для LD30ReplacedColumn",
                        string.Format("ID={0}", replRow.AttributeID)));
                }
            }

            // isFound is declared outside the loop, so each case that uses it resets it before
            // scanning.
            bool isFound;
            LDTABLERow tableRow4;
            string tableName4;
            // Reverse pass: instead of checking that a child row points at a parent, it checks
            // that each typed attribute has its required child row.
            foreach (LD30AttributeRow attributeRow4 in context.MetadataModel.LD30Attribute)
            {
                tableRow4 = tablesRows.FindByID(attributeRow4.TableID);
                tableName4 = tableRow4 == null ? null : tableRow4.Name;

                // The match is on exact, case-sensitive strings; attributes of any other type, or
                // of lowercase r, d or l, fall through the switch and get no check.
                switch (attributeRow4.AttributeType)
                {
                    // Type R needs at least one LD30ReplacedColumn row with the same AttributeID.
                    case "R":
                        isFound = false;
                        // LD30ReplacedColumn is scanned in full for each R attribute, stopping at
                        // the first match, so the cost grows with attributes times replaced rows.
                        foreach (LD30ReplacedColumnRow replRow in context.MetadataModel.LD30ReplacedColumn)
                        {
                            if (replRow.AttributeID == attributeRow4.AttributeID)
                            {
                                isFound = true;
                                break;
                            }
                        }

                        // A missing match is reported against the attribute's own table name,
                        // which is null if that table was not found.
                        if (!isFound)
                        {
                            result.Add(TestResult.AttributeTestResult(
                                ID,
                                Severity.Error,
                                tableName4,
                                null,
                                null,
                                attributeRow4.AttributeName,
                                "Отсутствует LD30ReplacedColumn для LD30Attribute(AttributeType=’R’)",
                                string.Format("ID={0}", attributeRow4.AttributeID)));
                        }

                        break;

                    // Type D needs at least one LD30DetailAttribute row with the same AttributeID.
                    case "D":
                        isFound = false;
                        // Same linear scan as for R, this time over the detail table.
                        foreach (LD30DetailAttributeRow linkedRow in context.MetadataModel.LD30DetailAttribute)
                        {
                            if (linkedRow.AttributeID == attributeRow4.AttributeID)
                            {
                                isFound = true;
                                break;
                            }
                        }

                        if (!isFound)
                        {
                            result.Add(TestResult.AttributeTestResult(
                                ID,
                                Severity.Error,
                                tableName4,
                                null,
                                null,
                                attributeRow4.AttributeName,
                                "Отсутствует LD30DetailAttribute для LD30Attribute(AttributeType=’D’)",
                                string.Format("ID={0}", attributeRow4.AttributeID)));
                        }

                        break;

                    // Type L uses a keyed lookup by AttributeID instead of a scan, and reports
                    // when it returns null.
                    case "L":
                        if (context.MetadataModel.LD30LinkedAttribute.FindByAttributeID(attributeRow4.AttributeID)
                            == null)
                        {
                            result.Add(TestResult.AttributeTestResult(
                                ID,
                                Severity.Error,
                                tableName4,
                                null,
                                null,
                                attributeRow4.AttributeName,
                                "Отсутствует LD30LinkedAttribute для LD30Attribute(AttributeType=’L’)",
                                string.Format("ID={0}", attributeRow4.AttributeID)));
                        }

                        break;
                }
            }

            // Returns results from all passes in the order they were found, grouped by pass and
            // not sorted by severity or table.
            return result;
        }

        #endregion
    }
}
