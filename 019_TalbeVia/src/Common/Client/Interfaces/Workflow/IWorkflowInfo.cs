/*
 * Workflow and job GUID attached to a task, with a boolean Refresh.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.Common.Client.Interfaces.Workflow
{
    public interface IWorkflowInfo
    {
        IRegularBusinessObject Workflow { get; }
        Guid JobID { get; }
        bool Refresh();
    }
}
