/*
 * Bit flags for creating and starting workflow jobs, plus the job state values.
 */
using System;

namespace TalbeVia.Common.Client.Interfaces.Workflow
{
    [Flags]
    public enum JobCreateOptions
    {
        EnableSelectWorkflowForm = 1,
        ShowSelectWorkflowForm = 2,
        EnableParameterForm = 4,
        ShowParameterForm = 8,
        DisplayOptionalParameters = 16,
        DoNotStart = 32,
        KeepAnyWorkflowProjects = 64,
        DisplayWaitWindow = 128,
        /// <summary>
        /// Default = 1 | 4 | 128 = 133: selection and parameter forms enabled, wait window shown,
        /// both Show flags unset.
        /// </summary>
        Default = EnableSelectWorkflowForm | EnableParameterForm | DisplayWaitWindow
    }

    [Flags]
    public enum JobStartOptions
    {
        EnableParameterForm = 1,
        ShowParameterForm = 2,
        DisplayOptionalParameters = 4,
        DisplayWaitWindow = 8,
        /// <summary>
        /// Default = 1 | 8 = 9: parameter form enabled and wait window shown.
        /// </summary>
        Default = EnableParameterForm | DisplayWaitWindow
    }

    /// <summary>
    /// Not a flags enum: implicit values run 0 for Absent to 5 for Deleted.
    /// </summary>
    public enum JobStates
    {
        Absent,
        Created,
        Active,
        Paused,
        Completed,
        Deleted
    }
}
