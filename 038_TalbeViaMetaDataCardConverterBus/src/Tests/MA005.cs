using System.Collections.Generic;
using TalbeVia.MetaData.CardConverter.BusinessLogic;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using static TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas.MetadataModel;

using System;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
    /// <summary>Проверка наличия первичного ключа у таблиц.</summary>
    /// <remarks>
    /// <para>У всех неудалённых таблиц с LDTable.Type=’T’ должен быть описан как минимум один неудалённый столбец первичного ключа в LDColumn (LDColumn.TableID = LDTable.ID).</para>
    /// </remarks>
    public sealed class MA005 : IMetadataTest
    {
        #region implementation IMetadataTest

        /// <summary>Код теста.</summary>
        public const string ID = "005";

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

            // Only live tables with Type "T" are checked; other types and deleted tables need no
            // key.
            foreach (LDTABLERow tableRow in context.MetadataModel.LDTABLE)
            {
                if (!tableRow.IsDeleted && tableRow.Type == "T")
                {
                    bool foundKey = false;
                    // A full scan of LDCOLUMN for each table; the first live primary-key column of
                    // this table is enough. Deleted key columns do not count.
                    foreach (LDCOLUMNRow columnRow in context.MetadataModel.LDCOLUMN)
                    {
                        if (columnRow.IsPrimaryKey && !columnRow.IsDeleted && columnRow.TableID == tableRow.ID)
                        {
                            foundKey = true;
                            break;
                        }
                    }

                    // A missing key is reported as a warning, not an error, and carries the table
                    // name but no details text.
                    if (!foundKey)
                    {
                        result.Add(
                            TestResult.AttributeTestResult(
                                ID,
                                Severity.Warning,
                                tableRow.Name,
                                null,
                                null,
                                null,
                                "В таблице не описан первичный ключ",
                                null));
                    }
                }
            }
            return result;
        }

        #endregion
    }
}
