/*
 * Client link to workflow jobs with an Enabled flag: creates and starts jobs for a task under flag
 * options with named arguments, reports a job's state by GUID, shows a job form, lets a workflow
 * be chosen, and cancels a task's job with a reason.
 */
using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.Workflow;

namespace TalbeVia.Common.Client.Interfaces.FlexibleCardApi
{
    public interface IWorkflowConnect
    {
        bool Enabled { get; }

        bool CreateJob(ITask task, IRegularBusinessObject workflow, JobCreateOptions options, IDictionary<string, object> arguments);
        bool StartJob(ITask task, JobStartOptions options, IDictionary<string, object> arguments);
        JobStates GetJobState(Guid jobID);
        IForm ShowJobForm(Guid jobID);
        IRegularBusinessObject SelectWorkflow(IRegularBusinessObject currentWorkflow);
        bool CancelJob(ITask task, string reason, bool displayWaitForm);
    }
}
