/*
 * Defines a disposable report that has a Guid id, an owning user id and a state, and that can be
 * prepared, cancelled and read as a stream.
 */
using System;
using System.IO;
using TalbeVia.Common.Interfaces.CommonTypes.Reports;

namespace TalbeVia.Reporting.Server
{
    public interface IReport : IDisposable
    {
        Guid Id { get; }

        long UserId { get; }

        ReportState State { get; }

        void Prepare();

        void Cancel();

        Stream GetReportStream();
    }
}
