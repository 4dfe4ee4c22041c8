/*
 * Returns the metadata tests that belong to a given test category.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// The test repository.
    /// </summary>
    public interface ITestRepository
    {
        IList<IMetadataTest> GetTests(TestCategory category);
    }
}
