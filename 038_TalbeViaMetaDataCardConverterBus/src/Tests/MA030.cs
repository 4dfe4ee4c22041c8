/*
 * Reports object types whose names repeat, ignoring case. The first occurrence of a name is
 * accepted and every later one gives an error. For example, "Doc", "DOC" and "doc" give two
 * errors, for "DOC" and "doc".
 */
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using static TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas.MetadataModel;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Tests
{
    /// <summary>Все идентификаторы типов уникальны.</summary>
    public sealed class MA030 : IMetadataTest
    {
        public const string ID = "030";

        public const TestCategory Category = TestCategory.MetadataBasic;

        string IMetadataTest.ID { get { return ID; } }

        TestCategory IMetadataTest.Category { get { return Category; } }

        /// <summary>
        /// Only the metadata model is read.
        /// </summary>
        public bool RequireDatabaseSchema { get { return false; } }

        public bool RequireMetadata { get { return true; } }

        public bool RequireRepository { get { return false; } }



        public System.Collections.Generic.IList<TestResult> Check(TestContext context)
        {
            var list = new System.Collections.Generic.List<TestResult>();
            var set = new System.Collections.Generic.HashSet<string>();
            foreach (LDOBJECTTYPERow objectType in context.MetadataModel.LDOBJECTTYPE)
            {
                // Upper-casing with the invariant culture makes names that differ only in case
                // collide.
                string name = objectType.Name.ToUpperInvariant();
                if (set.Contains(name))
                {
                    list.Add(TestResult.AttributeTestResult(
                        ID, Severity.Error, null, null, null, null,
                        "Строковый идентификатор типа объекта не уникален", objectType.Name));
                    // The duplicate is already in the set, so adding it is skipped.
                    continue;
                }
                set.Add(name);
            }
            return list;
        }
    }
}
