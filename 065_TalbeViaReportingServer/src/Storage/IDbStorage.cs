/*
 * Declares database storage that is initialized from InitInfo. It loads the template path and the
 * report titles keyed by int, saves, loads and removes reports by Guid, and exposes the connection
 * string and a FastReport connection-string strategy.
 */
using System;
using System.Collections.Generic;
using TalbeVia.Reporting.Common;

namespace TalbeVia.Reporting.Server.Storage
{
    public interface IDbStorage
    {
        void Initialize(InitInfo initInfo);

        string LoadTemplatePath();

        Dictionary<int, string> LoadReportTitles();

        void Save(IReport report);

        IReport Load(Guid id);

        void Remove(Guid id);

        string ConnectionString { get; }

        IFastReportConnectionStringStrategy FastReportConnectionStringStrategy { get; }
    }
}
