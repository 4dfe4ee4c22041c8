/*
 * Describes one metadata check: its ID, its category, which inputs it needs (schema, metadata,
 * repository), and Check, which returns results for a context.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// The metadata test.
    /// </summary>
    public interface IMetadataTest
    {
        string ID { get; }

        TestCategory Category { get; }

        bool RequireDatabaseSchema { get; }

        bool RequireMetadata { get; }

        bool RequireRepository { get; }

        IList<TestResult> Check(TestContext context);
    }
}
