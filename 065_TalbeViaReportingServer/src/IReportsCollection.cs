/*
 * Declares a store of reports keyed by Guid, with add, lookup and removal, enumeration of all
 * reports, and filtering by user id.
 */
using System;
using System.Collections.Generic;

namespace TalbeVia.Reporting.Server
{
    public interface IReportsCollection
    {
        void Add(IReport report);

        IReport Retrieve(Guid id);
        
        void Remove(Guid id);

        IEnumerable<IReport> Reports();

        IEnumerable<IReport> ReportsByUser(long userId);
    }
}
