/*
 * Adapts the IWorkflowConnect interface onto a workflow-connect plugin, forwarding each call with
 * the owner form held at construction. Business objects are reduced to their numeric IDs on the
 * way in, and a selected workflow ID is loaded back into an object through the object manager on
 * the way out. Calls that take a task check it for null first and throw a logged exception.
 */
using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;
using TalbeVia.Common.Client.Interfaces.Workflow;
using TalbeVia.Common.Client.Plugins.BusinessInterfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;

namespace TalbeVia.SmartControls
{
    public class WorkflowProxy : IWorkflowConnect
    {
        private readonly IWorkflowConnectPlugin _workflowConnect;
        /// <summary>
        /// Passed as the parent window to every plugin call except GetJobState, so any dialogs the
        /// plugin shows belong to this form.
        /// </summary>
        private readonly System.Windows.Forms.Form _owner;
        /// <summary>
        /// Used only by SelectWorkflow, to turn the chosen workflow ID back into an object.
        /// </summary>
        private readonly IObjectManager _objectManager;

        public WorkflowProxy(IWorkflowConnectPlugin workflowConnect, System.Windows.Forms.Form owner, IObjectManager objectManager)
        {
            _workflowConnect = workflowConnect;
            _owner = owner;
            _objectManager = objectManager;
        }

        public bool Enabled
        {
            // Always true, whatever the plugin's state.
            get { return true; }
        }

        public bool CreateJob(ITask task, IRegularBusinessObject workflow, JobCreateOptions options,
            IDictionary<string, object> arguments)
        {
            // A null task throws here, before the plugin is reached; StartJob and CancelJob use
            // the same guard.
            if (task == null)
                throw new LoggedArgumentNullException("CreateJob. task argument is required", log);
            // A missing workflow is sent to the plugin as ID 0.
            var workflowID = workflow == null ? 0 : workflow.ID;
            return _workflowConnect.CreateJob(_owner, task, workflowID, options, arguments);
        }

        public bool StartJob(ITask task, JobStartOptions options, IDictionary<string, object> arguments)
        {
            if (task == null)
                throw new LoggedArgumentNullException("StartJob. task argument is required", log);
            return _workflowConnect.StartJob(_owner, task, options, arguments);
        }

        public JobStates GetJobState(Guid jobID)
        {
            return _workflowConnect.GetJobState(jobID);
        }

        public IForm ShowJobForm(Guid jobID)
        {
            return _workflowConnect.ShowJobForm(_owner, jobID);
        }

        public IRegularBusinessObject SelectWorkflow(IRegularBusinessObject currentWorkflow)
        {
            var currentID = currentWorkflow == null ? 0 : currentWorkflow.ID;
            var selectedID = _workflowConnect.SelectWorkflow(_owner, currentID);
            // Any ID of zero or less means nothing was chosen and gives null; an ID such as 5 is
            // loaded through WorkflowInfo.
            return selectedID <= 0 ? null : WorkflowInfo.GetWorkflowObject(_objectManager, selectedID);
        }

        public bool CancelJob(ITask task, string reason, bool displayWaitForm)
        {
            if (task == null)
                throw new LoggedArgumentNullException("CancelJob. task argument is required", log);
            return _workflowConnect.CancelJob(_owner, task, reason, displayWaitForm);
        }

        /// <summary>
        /// Class-wide logger that the null-task guards hand to LoggedArgumentNullException.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().
                                                                    DeclaringType);
    }
}
