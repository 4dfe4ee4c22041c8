using System.Collections.Generic;
using TalbeVia.MetaData.CardConverter.BusinessLogic;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using static TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas.MetadataModel;


namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
    /// <summary>
    /// Проверка на то, что документы связаны иерархией наследования с типом Документ (100).
    /// </summary>
    public sealed class M001 : IMetadataTest
    {
        #region implementation IMetadataTest

        /// <summary>Код теста.</summary>
        public const string ID = "M001";

        /// <summary>Категория теста.</summary>
        public const TestCategory Category = TestCategory.MetadataBasic;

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
            get { return false; }
        }

        /// <summary>
        /// Требуется ли проверке загруженная модель метаданных.
        /// </summary>
        public bool RequireMetadata
        {
            get { return true; }
        }

        /// <summary>
        /// Требуется ли проверке подключение к Repository.
        /// </summary>
        public bool RequireRepository
        {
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
            var result = new List<TestResult>();

            // Only object types with category 3 are checked; rows with a null category are
            // skipped.
            foreach (LDOBJECTTYPERow row in context.MetadataModel.LDOBJECTTYPE)
            {
                if (!row.IsObjTpCategoryIDNull() && row.ObjTpCategoryID == Constants.DocumentTypeCategory)
                {
                    LDOBJECTTYPERow objectTypeRow = row;
                    // Walks up ParentID until ID 100 is reached or the chain ends in a null parent
                    // or a ParentID with no row. A type whose own ID is 100 passes at once. A
                    // cycle that never reaches 100 loops forever, since visited rows are not
                    // tracked.
                    while (objectTypeRow != null && objectTypeRow.ID != Constants.DocumentEntityID)
                    {
                        LDOBJECTTYPERow parentObjectTypeRow = objectTypeRow.IsParentIDNull()
                            ? null
                            : context.MetadataModel.LDOBJECTTYPE.FindByID(objectTypeRow.ParentID);
                        objectTypeRow = parentObjectTypeRow;
                    }
                    // A null here means the chain ended without reaching 100; reaching 100 leaves
                    // the row non-null.
                    if (objectTypeRow == null)
                    {
                        result.Add(
                            TestResult.AttributeTestResult(
                                ID,
                                Severity.Error,
                                null,
                                null,
                                null,
                                null,
                                "Не удалось проследить иерархию наследования документа до базового класса документа",
                                "Документ не унаследован от LDERC: objectType.ID=" + row.ID));
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
