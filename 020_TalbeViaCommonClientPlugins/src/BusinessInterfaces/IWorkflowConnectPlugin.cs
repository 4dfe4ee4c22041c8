/*
 * Declares what a workflow plug-in provides to the client: it creates, starts and cancels jobs for
 * an ITask, reads a job's state or opens its form by job Guid, and picks a workflow by Int64 ID.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;
using TalbeVia.Common.Client.Interfaces.Workflow;

namespace TalbeVia.Common.Client.Plugins.BusinessInterfaces
{
	public interface IWorkflowConnectPlugin
	{
		bool CreateJob(IWin32Window owner, ITask task, Int64 workflowID, JobCreateOptions options, IDictionary<string, Object> arguments);
		bool StartJob(IWin32Window owner, ITask task, JobStartOptions options, IDictionary<string, Object> arguments);
		JobStates GetJobState(Guid jobID);
		IForm ShowJobForm(IWin32Window owner, Guid jobID);
		Int64 SelectWorkflow(IWin32Window owner, Int64 currentWorkflowID);
		bool CancelJob(IWin32Window owner, ITask task, string reason, bool displayWaitForm);
	}
}
