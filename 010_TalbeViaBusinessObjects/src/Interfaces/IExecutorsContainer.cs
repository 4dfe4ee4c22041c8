/*
 * Reads executors as SubjectInfo items and updates them from such a sequence.
 */
using System.Collections.Generic;

namespace TalbeVia.BusinessObjects.Interfaces
{
    public interface IExecutorsContainer
    {
        IEnumerable<SubjectInfo> GetExecutorsSubjectInfo();

        void UpdateExecutorsBySubjectInfo(IEnumerable<SubjectInfo> exSubjectInfo);
    }
}
