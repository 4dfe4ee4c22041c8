/*
 * Task contract: nullable activation, creation and start dates with the objects tied to them, a
 * settable completion percentage, auditor, main document, name and type, read-only state and
 * workflow info, attached document sheafs, and an enumerable executor list.
 */
using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Client.Interfaces.Workflow;

namespace TalbeVia.BusinessObjects.Interfaces
{
    public interface ITask : IRegularBusinessObject
    {
        /// <summary>
        /// The dates are nullable, so an unset date is null rather than a sentinel value.
        /// </summary>
        DateTime? ActivateDate { get; }
        IRegularBusinessObject Activator { get; }
        int CompletionPercentage { get; set; }
        DateTime? CreateDate { get; }
        IRegularBusinessObject Creator { get; }
        IModifiableList<ITaskDocumentSheaf> DocumentSheafs { get; }
        IRegularBusinessObject ExecutionAuditor { get; set; }
        IEnumerable<ITaskExecutor> Executors { get; }
        IRegularBusinessObject Initiator { get; }
        IDocument MainDocument { get; set; }
        DateTime? StartDate { get; }
        string TaskName { get; set; }
        TalbeVia.Common.Interfaces.CommonTypes.TaskState TaskState { get; }
        IRegularBusinessObject TaskType { get; set; }
        /// <summary>
        /// Takes an executor id and an ordinal and returns the matching ITaskExecutor entry.
        /// </summary>
        ITaskExecutor AddExecutor(long executorId, int ordinal);
        IWorkflowInfo Workflow { get; }
    }
}
