/*
 * Runs the metadata tests of one TestCategory against a TestContext and returns their results.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// The analyze interface.
    /// </summary>
    public interface IAnalyzer
    {
        IList<TestResult> Analyze(TestCategory category, TestContext context);
    }
}
