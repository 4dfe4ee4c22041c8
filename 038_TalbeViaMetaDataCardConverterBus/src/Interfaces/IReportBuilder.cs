/*
 * Writes a sequence of test results to a report file at the given file name.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// The report builder.
    /// </summary>
    public interface IReportBuilder
    {
        void CreateReport(IEnumerable<TestResult> results, string fileName);
    }
}
